// Stand-in for the Unity engine (UnityEngine): Texture, Texture2D and RenderTexture. Nothing is drawn: a texture keeps
// its size and format, and a Texture2D its pixels (read back with GetPixel); the screen and render textures read as black.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13,
        BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, R8 = 63,
    }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGBFloat = 11, RFloat = 14, RHalf = 15, R8 = 16 }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        protected Texture() { }

        public virtual int width { get => m_Width; set => throw new NotSupportedException("The width of this texture cannot be set."); }
        public virtual int height { get => m_Height; set => throw new NotSupportedException("The height of this texture cannot be set."); }
    }

    public class Texture2D : Texture, IPlaceholderArt
    {
        Color[] m_Pixels;          // null while every pixel has the fill color
        Color m_Fill = Color.clear;
        TextureFormat m_Format = TextureFormat.RGBA32;

        // Placeholders for missing art are made by Resources.
        Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height, format, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions must not be negative.");
            m_Width = width; m_Height = height; m_Format = format;
        }

        /// <summary>A blank texture for missing art: the size of the image file when it is a PNG, else 100 x 100; white.</summary>
        void IPlaceholderArt.MakePlaceholder(string resourcePath)
        {
            m_Width = m_Height = 100;
            m_Fill = Color.white;
            var png = Path.Combine(Host.resourcesPath, resourcePath + ".png");
            try
            {
                if (File.Exists(png))
                {
                    var head = new byte[24];
                    using var s = File.OpenRead(png);
                    if (s.Read(head, 0, 24) == 24 && head[1] == 'P' && head[2] == 'N' && head[3] == 'G')
                    {
                        int w = (head[16] << 24) | (head[17] << 16) | (head[18] << 8) | head[19];
                        int h = (head[20] << 24) | (head[21] << 16) | (head[22] << 8) | head[23];
                        if (w > 0 && h > 0) { m_Width = w; m_Height = h; }
                    }
                }
            }
            catch (IOException) { }
        }

        bool HasAlpha => m_Format != TextureFormat.RGB24 && m_Format != TextureFormat.RGB565 && m_Format != TextureFormat.DXT1
            && m_Format != TextureFormat.R8 && m_Format != TextureFormat.R16 && m_Format != TextureFormat.RHalf && m_Format != TextureFormat.RFloat
            && m_Format != TextureFormat.RGHalf && m_Format != TextureFormat.RGFloat;
        bool EightBit => m_Format == TextureFormat.RGB24 || m_Format == TextureFormat.RGBA32 || m_Format == TextureFormat.ARGB32
            || m_Format == TextureFormat.BGRA32 || m_Format == TextureFormat.Alpha8 || m_Format == TextureFormat.R8;

        /// <summary>A color as this format stores it: 8-bit channels are rounded to 1/255, a format without alpha is opaque.</summary>
        Color Stored(Color c)
        {
            if (EightBit) c = (Color)(Color32)c;
            if (m_Format == TextureFormat.Alpha8) c = new Color(1f, 1f, 1f, c.a);
            else if (!HasAlpha) c.a = 1f;
            return c;
        }

        void Unshare()
        {
            if (m_Pixels != null) return;
            m_Pixels = new Color[m_Width * m_Height];
            if (m_Fill != default) Array.Fill(m_Pixels, m_Fill);
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null) throw new ArgumentNullException(nameof(colors));
            if (colors.Length != m_Width * m_Height) throw new ArgumentException("Array size must be at least width*height");
            m_Pixels = colors.Select(Stored).ToArray();
        }

        /// <summary>Fills a block with one color (also used when the screen or a render texture is read).</summary>
        void FillBlock(int x0, int y0, int w, int h, Color c)
        {
            int xs = Math.Max(0, x0), ys = Math.Max(0, y0), xe = Math.Min(m_Width, x0 + w), ye = Math.Min(m_Height, y0 + h);
            if (xs >= xe || ys >= ye) return;
            c = Stored(c);
            if (xs == 0 && ys == 0 && xe == m_Width && ye == m_Height) { m_Pixels = null; m_Fill = c; return; }
            Unshare();
            for (int y = ys; y < ye; y++)
                for (int x = xs; x < xe; x++) m_Pixels[y * m_Width + x] = c;
        }

        /// <summary>Reads a block of the active render target (the screen, or RenderTexture.active): nothing is drawn, so it reads black.</summary>
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            var rt = RenderTexture.active;
            int srcW = rt != null ? rt.width : Screen.width, srcH = rt != null ? rt.height : Screen.height;
            int x0 = (int)source.x, y0 = (int)source.y, w = (int)source.width, h = (int)source.height;
            if (x0 < 0 || y0 < 0 || x0 + w > srcW || y0 + h > srcH)
            {
                Debug.LogError("Trying to read pixel out of bounds");
                int cx = Math.Max(0, x0), cy = Math.Max(0, y0);
                destX += cx - x0; destY += cy - y0;
                w = Math.Min(srcW, x0 + w) - cx; h = Math.Min(srcH, y0 + h) - cy;
                if (w <= 0 || h <= 0) return;
            }
            FillBlock(destX, destY, w, h, Color.black);
        }

        /// <summary>Uploads the pixels to the graphics card: there is none, the pixels stay as they are.</summary>
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture s_Active;
        bool m_Created;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width; m_Height = height; this.format = format;
        }
        // Placeholders for missing art are made by Resources.
        RenderTexture() : this(256, 256, 24) { }

        public override int width
        {
            get => m_Width;
            set { if (m_Created) throw new InvalidOperationException("Setting the width of an already created render texture is not supported."); m_Width = value; }
        }
        public override int height
        {
            get => m_Height;
            set { if (m_Created) throw new InvalidOperationException("Setting the height of an already created render texture is not supported."); m_Height = value; }
        }
        public RenderTextureFormat format { get; set; }

        /// <summary>The render target that ReadPixels reads (null: the screen).</summary>
        public static RenderTexture active
        {
            get => Object.IsNull(s_Active) ? null : s_Active;
            set { s_Active = value; if (value != null) value.m_Created = true; }
        }

        internal static void Reset() => s_Active = null;
    }
}
