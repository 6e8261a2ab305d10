// Stand-in for third-party sprite code that no registry serves: a small working replacement with
// only the members that demo and gallery call. Sprites are quads on their client objects, with
// UVs over the manager's texture; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class Sprite
{
    public GameObject client;
    public Transform clientTransform;
    public Vector2 lowerLeftUV;
    public Vector2 uvDimensions;
    public float width, height;
    public Vector3 v1, v2, v3, v4;

    /// <summary>Recomputes the four corners from clientTransform.</summary>
    public void Transform()
    {
        v1 = clientTransform.TransformPoint(new Vector3(-width / 2, height / 2, 0));
        v2 = clientTransform.TransformPoint(new Vector3(-width / 2, -height / 2, 0));
        v3 = clientTransform.TransformPoint(new Vector3(width / 2, -height / 2, 0));
        v4 = clientTransform.TransformPoint(new Vector3(width / 2, height / 2, 0));
    }
}

public class LinkedSpriteManager : MonoBehaviour
{
    public Material material;
    public readonly List<Sprite> sprites = new List<Sprite>();

    /// <summary>A sprite for the cell of the texture whose lower left corner is (left, bottom) in pixels.</summary>
    public Sprite AddSprite(GameObject client, float width, float height, int left, int bottom, int pixelWidth, int pixelHeight, bool billboarded)
    {
        var s = new Sprite { client = client, clientTransform = client.transform, width = width, height = height };
        s.lowerLeftUV = PixelCoordToUVCoord(left, bottom);
        s.uvDimensions = new Vector2((float)pixelWidth / material.mainTexture.width, (float)pixelHeight / material.mainTexture.height);
        s.Transform();
        sprites.Add(s);
        return s;
    }

    public void RemoveSprite(Sprite s) => sprites.Remove(s);

    /// <summary>Pixels, counted from the top left, to UV over the texture's size.</summary>
    public Vector2 PixelCoordToUVCoord(int x, int y) =>
        new Vector2((float)x / material.mainTexture.width, 1f - (float)y / material.mainTexture.height);
}
