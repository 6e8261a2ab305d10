/*
 * Builds die textures from image files in the app's persistent data folder. createTexture reads
 * one PNG per face, scales each into its place on a transparent 256-pixel atlas through combineT
 * and ScaleTexture, and writes the atlas and a normal map from NormalMap back to disk. addCustomBG
 * shrinks a background so its longer side is at most 512 and writes it back to the same file.
 * createNormalMap writes a normal map for an existing image. Each file read waits in a busy loop
 * until its WWW request is done.
 */
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

public class newfaceloader {
    /// <summary>
    /// Corners of each face. combineT divides them by 4 and createTexture halves the face size, so
    /// {348, 6} places an 85-pixel face at (87, 1).
    /// </summary>
    int[][] d6faces = new int[][]{ new int[2]{ 6, 334},
        new int[2]{ 685, 335},
        new int[2]{ 348, 336},
        new int[2]{ 348, 6},
        new int[2]{ 6, 6},
        new int[2]{ 682, 6}};
    int d6faceSize = 170;

    int[][] d2faces = new int[][]{ new int[2]{ 108, 546},
        new int[2]{ 530, 124} }; 
    int d2faceSize = 185;

    int[][] d4faces = new int[][]{ new int[2]{582, 16},
        new int[2]{ 282, 224},
        new int[2]{ 282, 494},
        new int[2]{ 582, 694},};
    int d4faceSize = 125;

    public string[] createTexture(string dName, int size)
    {
        WWW db;
        Texture2D dTexture = new Texture2D(256, 256);
        int[][] faceSet;
        int fSize;

        // Only 2, 4 and 6 faces are supported; any other count returns "false" and a message
        // without touching the disk.
        switch (size)
        {
            case 6:
                fSize = d6faceSize;
                faceSet = d6faces;
                break;
            case 2:
                fSize = d2faceSize;
                faceSet = d2faces;
                break;
            case 4:
                fSize = d4faceSize;
                faceSet = d4faces;
                break;
            default:
                return new string[] { "false", "not right dice type", string.Empty };
        }



        // Starts from a fully transparent atlas, so empty areas and missing faces stay clear.
        for (int u = 0; u < dTexture.height; u++)
            for (int v = 0; v < dTexture.width; v++)
                dTexture.SetPixel(u, v, new Color(0, 0, 0, 0));

        // Faces are read from files named dName1.png up to dName plus the face count.
        for (int n = 1; n < size + 1; n++)
        {

            // The read is waited for; a face whose texture comes back null is skipped.
            db = new WWW("file://" + Application.persistentDataPath+"/"+dName + n + ".png");
            while (!db.isDone) { }
            if (db.texture != null)
            {
                dTexture = combineT(
                    dTexture,
                    db.texture,
                    new int[] { 256, 256 },
                    new int[] { fSize/2, fSize/2 },
                    faceSet[n - 1]);
            }
        }

        byte[] bytes = dTexture.EncodeToPNG();
        File.WriteAllBytes(Application.persistentDataPath + "/" + dName + "_black.png", bytes);

        // The normal map is built from the finished atlas with strength 3.
        Texture2D normals = NormalMap(dTexture, 3.0f);
        bytes = normals.EncodeToPNG();
        File.WriteAllBytes(Application.persistentDataPath + "/" + dName + "_NM.png", bytes);

        // Both textures are destroyed once written, then unused assets are unloaded.
        Object.Destroy(dTexture);
        Object.Destroy(normals);
        normals = null;
        dTexture = null;
        db = null;
        Resources.UnloadUnusedAssets();

        // Status first, then the atlas path and the normal map path.
        return new string[] { "ok", Application.persistentDataPath + "/" + dName + "_black.png", Application.persistentDataPath + "/" + dName + "_NM.png" };
    }

    public void addCustomBG(string tName, string tPath)
    {
        Texture2D resized;
        WWW ddb = new WWW("file://" + tPath);
        while (!ddb.isDone) { }
        int w = ddb.texture.width;
        int h = ddb.texture.height;

        //запилим текстуру
        if ((w >= h) && (w > 512))
        {
            resized = ScaleTexture(ddb.texture, 512, h * 512 / w);
        }
        else if ((w < h) && (h > 512))
        {
            resized = ScaleTexture(ddb.texture, w * 512 / h, 512);
        }
        else
            resized = ddb.texture;

        byte[] bytes = resized.EncodeToPNG();
        // Overwrites the source file with the resized image.
        File.WriteAllBytes(tPath, bytes);
        
        resized = null;
        ddb = null;
        Resources.UnloadUnusedAssets();
    }

    Texture2D combineT( Texture2D t1, Texture2D t2, int[] t1Size, int[] t2Size, int[] t2LUCorner )
    {
        t2 = ScaleTexture(t2,t2Size[0],t2Size[1]);

        int tx = t2LUCorner[0]/4;
        int ty = t2LUCorner[1]/4;
        Color tc1, tc2;

        for( int  i=0; i<t2.height; i++)
        {
            for (int j = 0; j < t2.width; j++)
            {
                tc1 = t1.GetPixel(tx + j, ty + i);
                tc2 = t2.GetPixel(j, i);
                // Colour is c1 * a1 + c2 * a2 and alpha is a1 + a2. On the cleared atlas a1 is 0,
                // so each face pixel stores its colour times its own alpha, plus that alpha.
                t1.SetPixel(tx + j, ty + i, new Color(tc1.r * tc1.a + tc2.r * tc2.a, tc1.g * tc1.a + tc2.g * tc2.a, tc1.b * tc1.a + tc2.b * tc2.a, tc1.a + tc2.a));
            }
        }
        // Apply uploads the changed pixels after each face.
        t1.Apply();
        return t1;
    }

    public Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
        Color[] rpixels = result.GetPixels(0);

        // Both factors reduce to 1 / target size, so the sample coordinate runs from 0 toward 1
        // across the new texture.
        float incX = (1.0f / source.width) * ((float)source.width / targetWidth);
        float incY = (1.0f / source.height) * ((float)source.height / targetHeight);


        for (int px = 0; px < rpixels.Length; px++)
        {
            // Flat index px gives column px % targetWidth and row px / targetWidth. Example: width
            // 85 and px 170 give column 0, row 2, sampled at v = 2 / 85.
            rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth), incY * Mathf.Floor(px / targetWidth));
        }
        result.SetPixels(rpixels, 0);
        result.Apply();
        return result;
    }
    public string createNormalMap(string path, string dieName)
    {
        WWW normalSource = new WWW("file://" + path);
        while (!normalSource.isDone) { }
        // Uses the same strength of 3 as createTexture and writes the map next to the other die
        // files.
        Texture2D normals = NormalMap(normalSource.texture, 3.0f);
        byte[] bytes = normals.EncodeToPNG();
        File.WriteAllBytes(Application.persistentDataPath + "/" + dieName + "_NM.png", bytes);
        return Application.persistentDataPath + "/" + dieName + "_NM.png";
    }
    Texture2D NormalMap(Texture2D source, float strength)
    {
        // Strength is held between 0 and 10.
        strength = Mathf.Clamp(strength, 0.0F, 10.0F);
        Texture2D normalTexture = new Texture2D(source.width, source.height, TextureFormat.ARGB32, true);
        float xLeft;
        float xRight;
        float yUp;
        float yDown;
        float yDelta;
        float xDelta;

        for (int y = 0; y < normalTexture.height; y++)
        {
            for (int x = 0; x < normalTexture.width; x++)
            {
                xLeft = source.GetPixel(x - 1, y).grayscale * strength;
                xRight = source.GetPixel(x + 1, y).grayscale * strength;
                yUp = source.GetPixel(x, y - 1).grayscale * strength;
                yDown = source.GetPixel(x, y + 1).grayscale * strength;
                xDelta = ((xLeft - xRight) + 1) * 0.5f;
                // Each slope is scaled grey difference, mapped so flat gives 0.5. Example: left
                // 0.6 and right 0.3 at strength 3 give ((1.8 - 2.7) ... ) wait, ((1.8 - 0.9) + 1)
                // * 0.5 = 0.95.
                yDelta = ((yUp - yDown) + 1) * 0.5f;

                // Blue is always 1, and alpha repeats the y slope.
                normalTexture.SetPixel(x, y, new Color(xDelta, yDelta, 1.0f, yDelta));
            }
        }
        normalTexture.Apply();

        return normalTexture;
    }
}
