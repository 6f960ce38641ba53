// Plain stand-in for the Unity engine: renderers, materials, textures, meshes, cameras, lights and particles (state only, nothing drawn).
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int lightmapIndex = -1;
        public Vector4 lightmapTilingOffset = new Vector4(1f, 1f, 0f, 0f);
        Material[] mats = new Material[0];

        public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); } }
        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set { mats = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1]; mats[0] = value; }
        }
        // This renderer's own copies: the first access clones each shared material, like the engine.
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < mats.Length; i++)
                    if (mats[i] != null && mats[i].owner != this) { mats = (Material[])mats.Clone(); mats[i] = new Material(mats[i]) { owner = this }; }
                return (Material[])mats.Clone();
            }
            set { sharedMaterials = value; }
        }
        public Material material { get { var m = materials; return m.Length > 0 ? m[0] : null; } set { sharedMaterial = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        public Shader shader;
        internal Renderer owner;
        readonly Dictionary<string, Color> colors;
        readonly Dictionary<string, float> floats;
        readonly Dictionary<string, Texture> textures;

        public Material(Shader shader)
        {
            this.shader = shader;
            colors = new Dictionary<string, Color>(); floats = new Dictionary<string, float>(); textures = new Dictionary<string, Texture>();
        }
        public Material(Material source)
        {
            name = source.name.EndsWith(" (Instance)") ? source.name : source.name + " (Instance)";
            shader = source.shader;
            colors = new Dictionary<string, Color>(source.colors); floats = new Dictionary<string, float>(source.floats); textures = new Dictionary<string, Texture>(source.textures);
        }

        public Color color { get { return colors.TryGetValue("_Color", out var c) ? c : Color.white; } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
        // Property id 0 stands for the main texture.
        public void SetTexture(int nameID, Texture texture) { SetTexture(nameID == 0 ? "_MainTex" : "#" + nameID, texture); }
        public Texture GetTexture(string propertyName) { return textures.TryGetValue(propertyName, out var t) ? t : null; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        Shader() { }
        // Any name gives a shader of that name, the same one each time.
        public static Shader Find(string name)
        {
            // Unlike Unity, where Shader.Find gives null for a name it cannot find, this stub
            // makes and caches a shader for any name, including misspelled ones.
            if (!found.TryGetValue(name, out var s)) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public enum TextureFormat { ARGB32 = 5, RGB24 = 3 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    // Pixels run row by row from the bottom left, as in the engine.
    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        /// <summary>
        /// Empty in this stub, while Unity uploads the set pixels to the GPU here. The pixels set
        /// here are already what EncodeToPNG reads.
        /// </summary>
        public void Apply() { }

        // Copies a screen rectangle to (destX, destY); nothing is drawn, so the screen reads as opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    if (sx >= 0 && sy >= 0 && sx < Screen.width && sy < Screen.height) SetPixel(destX + x, destY + y, Color.black);
                }
        }

        // A real PNG of the pixels: 8-bit RGB for RGB24, RGBA otherwise.
        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24;
            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.Optimal, true))
                for (int y = height - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < width; x++)
                    {
                        Color32 c = pixels[y * width + x];
                        z.WriteByte(c.r); z.WriteByte(c.g); z.WriteByte(c.b);
                        if (alpha) z.WriteByte(c.a);
                    }
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var head = new MemoryStream();
            Int(head, (uint)width); Int(head, (uint)height);
            head.Write(new byte[] { 8, (byte)(alpha ? 6 : 2), 0, 0, 0 });
            Chunk(png, "IHDR", head.ToArray()); Chunk(png, "IDAT", data.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void Int(Stream s, uint v) { s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }); }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            data.CopyTo(body, 4);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1))); }
            Int(s, (uint)data.Length); s.Write(body); Int(s, ~crc);
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
    }

    public class MeshFilter : Component { public Mesh sharedMesh; }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
        public bool isOrthoGraphic;
        public int cullingMask = -1;
        Matrix4x4? _projection;

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get { foreach (var c in Physics.Scene<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c; return null; }
        }
        // Width over height of the screen.
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        // Built from the field of view (or orthographic size) unless set.
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (_projection.HasValue) return _projection.Value;
                float n = nearClipPlane, f = farClipPlane;
                if (isOrthoGraphic)
                    return new Matrix4x4 { m00 = 1f / (orthographicSize * aspect), m11 = 1f / orthographicSize, m22 = -2f / (f - n), m23 = -(f + n) / (f - n), m33 = 1f };
                float k = 1f / (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                return new Matrix4x4 { m00 = k / aspect, m11 = k, m22 = -(f + n) / (f - n), m23 = -2f * f * n / (f - n), m32 = -1f };
            }
            set { _projection = value; }
        }

        // Viewport x, y in 0..1 through the projection matrix; z is the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var p = projectionMatrix;
            float z = -v.z, w = p.m30 * v.x + p.m31 * v.y + p.m32 * z + p.m33;
            float x = (p.m00 * v.x + p.m01 * v.y + p.m02 * z + p.m03) / w, y = (p.m10 * v.x + p.m11 * v.y + p.m12 * z + p.m13) / w;
            return new Vector3((x + 1f) * 0.5f, (y + 1f) * 0.5f, v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        // The inverse: the world point at viewport (x, y) and distance z in front of the camera.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var p = projectionMatrix;
            float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f, z = -position.z;
            float a = p.m00 - nx * p.m30, b = p.m01 - nx * p.m31, e = nx * (p.m32 * z + p.m33) - p.m02 * z - p.m03;
            float c = p.m10 - ny * p.m30, d = p.m11 - ny * p.m31, g = ny * (p.m32 * z + p.m33) - p.m12 * z - p.m13;
            float det = a * d - b * c;
            var local = new Vector3((e * d - b * g) / det, (a * g - e * c) / det, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class LensFlare : Behaviour
    {
        public float brightness = 1f;
    }

    // Plays for its duration (or until stopped when looping); alive while emitting or while its last particles live.
    public class ParticleSystem : Component
    {
        public float duration = 5f, startLifetime = 5f;
        public bool loop = true, playOnAwake = true;
        bool playing, emission = true;
        float started, ended = float.NegativeInfinity;

        public bool isPlaying { get { return playing && (loop || Time.time < started + duration); } }
        public bool enableEmission { get { return emission; } set { if (emission && !value && isPlaying) ended = Time.time; emission = value; } }
        public void Play(bool withChildren = true) { playing = true; started = Time.time; }
        public void Stop(bool withChildren = true) { if (isPlaying && emission) ended = Time.time; playing = false; }
        public bool IsAlive(bool withChildren = true)
        {
            float end = isPlaying ? (emission ? float.PositiveInfinity : ended) : playing && emission ? started + duration : ended;
            return Time.time < end + startLifetime;
        }
        void Awake() { if (playOnAwake) Play(); }
    }
}
