// Stand-in for Unity (rendering assets): Texture, Texture2D (pixels kept in memory), RenderTexture, Sprite, TextAsset. Not the real engine.
using System;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, R8 = 63, RG16 = 62 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, DefaultHDR = 9 }
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
        /// <summary>
        /// Always 1 in this stub, even for a texture made with a mip chain; in Unity it counts the
        /// mip levels the texture actually has.
        /// </summary>
        public int mipmapCount => 1;
    }

    /// <summary>A texture whose pixels are kept in memory (Color32, row by row from the bottom); Apply does nothing more.</summary>
    public class Texture2D : Texture
    {
        Color32[] _pixels;

        /// <summary>Stand-in: a blank 2x2 texture (placeholders).</summary>
        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        /// <summary>
        /// The linear flag is ignored here; in Unity it makes the texture hold linear rather than
        /// sRGB color data.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            Reinitialize(width, height, textureFormat, mipChain);
        }

        public TextureFormat format { get; private set; }
        /// <summary>
        /// Always true here, even after Apply with makeNoLongerReadable set; in Unity such a
        /// texture can no longer be read from script.
        /// </summary>
        public bool isReadable => true;
        public override int width { get => base.width; set => throw new NotSupportedException("Use Reinitialize to resize a Texture2D."); }
        public override int height { get => base.height; set => throw new NotSupportedException("Use Reinitialize to resize a Texture2D."); }
        /// <summary>
        /// Each read builds a new 4x4 texture in this stub, whereas Unity returns one shared
        /// built-in texture.
        /// </summary>
        public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); t.Fill(new Color32(255, 255, 255, 255)); return t; } }
        public static Texture2D blackTexture { get { var t = new Texture2D(4, 4); t.Fill(new Color32(0, 0, 0, 255)); return t; } }

        public bool Reinitialize(int width, int height) => Reinitialize(width, height, format, false);
        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture size must be positive.");
            base.width = width; base.height = height; this.format = format;
            _pixels = new Color32[width * height];
            return true;
        }

        void Fill(Color32 c) { for (int i = 0; i < _pixels.Length; i++) _pixels[i] = c; }

        public void SetPixels32(Color32[] colors) => SetPixels32(colors, 0);
        /// <summary>
        /// The mip level is ignored and the whole base image is replaced; Unity writes the given
        /// mip level.
        /// </summary>
        public void SetPixels32(Color32[] colors, int miplevel)
        {
            if (colors == null || colors.Length != _pixels.Length) throw new ArgumentException("Array size must be width * height.");
            Array.Copy(colors, _pixels, colors.Length);
        }
        public Color32[] GetPixels32() => (Color32[])_pixels.Clone();
        public Color32[] GetPixels32(int miplevel) => GetPixels32();
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != _pixels.Length) throw new ArgumentException("Array size must be width * height.");
            for (int i = 0; i < colors.Length; i++) _pixels[i] = colors[i];
        }
        public Color[] GetPixels() { var a = new Color[_pixels.Length]; for (int i = 0; i < a.Length; i++) a[i] = _pixels[i]; return a; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = color; }
        /// <summary>
        /// Out-of-range coordinates are always clamped here; Unity clamps or repeats them according
        /// to the texture's wrapMode.
        /// </summary>
        public Color GetPixel(int x, int y) => _pixels.Length == 0 ? new Color(0, 0, 0, 0) : (Color)_pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
    }

    public class RenderTexture : Texture
    {
        bool _created;
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
        }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool useMipMap { get; set; }
        public int antiAliasing { get; set; } = 1;
        public static RenderTexture active { get; set; }
        public bool Create() { _created = true; return true; }
        public bool IsCreated() => _created;
        public void Release() { _created = false; }
        public void DiscardContents() { }
        /// <summary>
        /// A new texture is made on every call, and ReleaseTemporary only clears its created flag,
        /// whereas Unity reuses textures from a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) => new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) => temp?.Release();
    }

    /// <summary>A sprite over a texture region. Create's pivot is normalized; Sprite.pivot is in pixels, as in Unity.</summary>
    public class Sprite : Object
    {
        /// <summary>Stand-in: a blank sprite (placeholders).</summary>
        public Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds => new Bounds(new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f),
                                           new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
        public Vector4 border { get; private set; }
        public bool packed => false;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            if (rect.x < 0 || rect.y < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
                throw new ArgumentException("Could not create sprite: the rectangle is outside the texture.");
            return new Sprite
            {
                texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit <= 0 ? 100f : pixelsPerUnit, border = border,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = "",
            };
        }
    }

    /// <summary>
    /// Text (or bytes) held in memory. In data files: {"$type": "TextAsset", "text": "..."} or {"$type": "TextAsset", "file": "path"},
    /// a file read (as UTF-8) from Resources.RootDirectory when the text is first asked for.
    /// </summary>
    public class TextAsset : Object
    {
        [SerializeField, JsonProperty("text")] private string _text;
        [SerializeField, JsonProperty("file")] private string _file;
        private byte[] _bytes;

        public TextAsset() { }
        public TextAsset(string text) { _text = text ?? ""; }
        /// <summary>Stand-in: a text asset over raw bytes.</summary>
        public TextAsset(byte[] bytes) { _bytes = bytes ?? Array.Empty<byte>(); }

        public string text => _text ?? (_bytes != null ? Encoding.UTF8.GetString(_bytes) : (_text = ReadFile() ?? ""));
        public byte[] bytes => _bytes ?? Encoding.UTF8.GetBytes(text);
        public long dataSize => bytes.LongLength;
        public override string ToString() => text;

        string ReadFile()
        {
            if (string.IsNullOrEmpty(_file)) return null;
            var path = System.IO.Path.IsPathRooted(_file) ? _file : System.IO.Path.Combine(Resources.RootDirectory, _file);
            return System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path) : null;
        }
    }
}
