// Stand-in for the Unity engine's API (not the engine): looks without rendering, physics without
// dynamics, cameras and ray picking, image files and resources, written from what this project's
// scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }
    public enum RigidbodyConstraints { None, FreezePosition }
    public enum TextureFormat { RGBA32, ARGB32, DXT5 }

    public class Shader : Object
    {
        static Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            // Any name gives a shader here, made on the first request and reused after that.
            // Unity's Shader.Find returns null for a name it does not know.
            if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    /// <summary>A shader and a bag of properties.</summary>
    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color> { { "_Color", Color.white } };
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            floats = new Dictionary<string, float>(source.floats);
        }
        internal override Object Copy() => new Material(this);

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetColor(string property, Color c) => colors[property] = c;
        public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : Color.clear;
        public void SetTexture(string property, Texture t) => textures[property] = t;
        public Texture GetTexture(string property) => textures.TryGetValue(property, out Texture t) ? t : null;
        public void SetFloat(string property, float f) => floats[property] = f;
    }

    /// <summary>A material handed to a renderer is copied for it when it is first read back, so that a
    /// material several renderers are given stays as it was.</summary>
    public class Renderer : Component
    {
        Material handed, own;
        public Material material
        {
            get => own ??= handed == null ? null : new Material(handed);
            set { handed = value; own = null; }
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Cubemap : Texture { }

    /// <summary>A texture with real pixels, row 0 at the bottom.</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        Color[] Pixels => pixels ??= new Color[width * height];

        public Color GetPixel(int x, int y) => Pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = c; }
        public Color[] GetPixels() => (Color[])Pixels.Clone();
        /// <summary>
        /// The mip level is ignored here and the full-size pixels are read or written. In Unity,
        /// these overloads work on the pixels of that level.
        /// </summary>
        public Color[] GetPixels(int mipLevel) => GetPixels();
        public void SetPixels(Color[] colors) => Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length));
        public void SetPixels(Color[] colors, int mipLevel) => SetPixels(colors);
        /// <summary>
        /// Does nothing here; Unity's Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        /// <summary>
        /// Only the format changes here and the pixels stay exact, whereas Unity's Compress
        /// re-encodes the pixel data into a lossy compressed format.
        /// </summary>
        public void Compress(bool highQuality) => format = TextureFormat.DXT5;

        public void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = null;
        }

        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color bottom = GetPixel(x0, y0) * (1 - fx) + GetPixel(x0 + 1, y0) * fx;
            Color top = GetPixel(x0, y0 + 1) * (1 - fx) + GetPixel(x0 + 1, y0 + 1) * fx;
            return bottom * (1 - fy) + top * fy;
        }

        public byte[] EncodeToPNG()
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = GetPixel(x, y);
                    int i = ((height - 1 - y) * width + x) * 4;
                    data[i] = Byte(c.r); data[i + 1] = Byte(c.g); data[i + 2] = Byte(c.b); data[i + 3] = Byte(c.a);
                }
            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        static byte Byte(float f) => (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255);

        internal static Texture2D Decode(byte[] file, string name)
        {
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(file, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return null; }
            var t = new Texture2D(img.Width, img.Height) { name = name };
            for (int y = 0; y < img.Height; y++)
                for (int x = 0; x < img.Width; x++)
                {
                    int i = ((img.Height - 1 - y) * img.Width + x) * 4;
                    t.SetPixel(x, y, new Color(img.Data[i] / 255f, img.Data[i + 1] / 255f, img.Data[i + 2] / 255f, img.Data[i + 3] / 255f));
                }
            return t;
        }
    }

    /// <summary>
    /// A read of a local file. As on the phone, the read has not finished until the game waits for
    /// it (asks isDone): till then texture is a dummy 8x8 image and LoadImageIntoTexture leaves the
    /// texture as it is. Each texture asked for is a new copy.
    /// </summary>
    public class WWW : IDisposable
    {
        readonly string path;
        Texture2D image;
        bool done;

        public WWW(string url) { path = url.StartsWith("file://") ? url.Substring(7) : url; }

        public bool isDone
        {
            get
            {
                if (!done && File.Exists(path)) image = Texture2D.Decode(File.ReadAllBytes(path), Path.GetFileName(path));
                return done = true;
            }
        }

        /// <summary>The decoded image, null when the file is missing.</summary>
        public Texture2D texture
        {
            get
            {
                if (!done) return new Texture2D(8, 8) { name = "dummy" };
                if (image == null) return null;
                var copy = new Texture2D(image.width, image.height) { name = image.name };
                copy.SetPixels(image.GetPixels());
                return copy;
            }
        }

        public void LoadImageIntoTexture(Texture2D t)
        {
            if (!done || image == null) return;
            t.Resize(image.width, image.height);
            t.SetPixels(image.GetPixels());
        }

        public void Dispose() { }
    }

    /// <summary>What the host registered under a path; any other path loads as a blank placeholder texture.</summary>
    public static class Resources
    {
        static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Register(string path, Object asset)
        {
            assets[path] = asset;
            if (asset is GameObject g) { g.isAsset = true; PlayerLoop.roots.Remove(g); }
        }

        public static Object Load(string path)
        {
            // Unity's Resources.Load returns null for a path with no asset. Here a blank 1x1
            // texture is stored instead, so later loads of the same path return the same object.
            if (!assets.TryGetValue(path, out Object a)) assets[path] = a = new Texture2D(1, 1) { name = path };
            return a;
        }

        public static void UnloadUnusedAssets() { }
    }

    /// <summary>No dynamics: a body never moves by itself.</summary>
    public class Rigidbody : Component
    {
        public bool isKinematic, useGravity = true;
        public RigidbodyConstraints constraints;
        public float drag, angularDrag;
        /// <summary>
        /// Reads zero even right after being set, whereas Unity keeps the velocity and moves the
        /// body by it.
        /// </summary>
        public Vector3 velocity { get => Vector3.zero; set { } }
        public Vector3 angularVelocity { get => Vector3.zero; set { } }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void AddForce(Vector3 force, ForceMode mode) { }
        public void AddTorque(Vector3 torque, ForceMode mode) { }
    }

    /// <summary>A sphere around the object, its radius half its largest scale.</summary>
    public class Collider : Component
    {
        internal float radius { get { Vector3 s = transform.lossyScale; return 0.5f * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
    }

    public class Collision
    {
        public Transform transform;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Transform transform;
        public Rigidbody rigidbody;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        /// <summary>The nearest collider along the ray among active objects.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float best = float.MaxValue;
            foreach (GameObject g in PlayerLoop.Objects())
            {
                var c = g.GetComponent<Collider>();
                if (c == null) continue;
                Vector3 oc = ray.origin - g.transform.position;
                float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - c.radius * c.radius, disc = b * b - q;
                if (disc < 0) continue;
                float t = -b - Mathf.Sqrt(disc);
                // With the origin inside the sphere, the near root is negative, so the far root,
                // where the ray leaves, counts as a hit. Unity's Raycast does not report a
                // collider that contains the ray's origin.
                if (t < 0) t = -b + Mathf.Sqrt(disc);
                if (t < 0 || t >= best) continue;
                best = t;
                hit.transform = g.transform;
                Transform body = g.transform;
                while (body != null && body.rigidbody == null) body = body.parent;
                hit.rigidbody = body?.rigidbody;
            }
            return hit.transform != null;
        }
    }

    /// <summary>A full-screen camera looking along its forward axis.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public bool orthographic;
        public float orthographicSize = 5;

        public static Camera main => PlayerLoop.Objects().Where(g => g.tag == "MainCamera")
            .Select(g => g.camera).FirstOrDefault(c => c != null && c.enabled);

        float aspect => (float)Screen.width / Screen.height;
        float HalfHeight(float depth) => orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Math.PI / 360);

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Quaternion r = transform.rotation;
            float hh = HalfHeight(v.z);
            return transform.position + r * new Vector3((v.x - 0.5f) * 2 * hh * aspect, (v.y - 0.5f) * 2 * hh, v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float hh = HalfHeight(l.z);
            return new Vector3(l.x / (2 * hh * aspect) + 0.5f, l.y / (2 * hh) + 0.5f, l.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 v = ScreenToViewportPoint(p);
            if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, 0)), transform.rotation * Vector3.forward);
            return new Ray(transform.position, ViewportToWorldPoint(new Vector3(v.x, v.y, 1)) - transform.position);
        }
    }
}
