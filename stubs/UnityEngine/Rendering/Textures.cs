// Stand-in for Unity's textures (Texture, Texture2D, Texture3D, Cubemap, RenderTexture) and their enums: sizes and pixels kept in memory, bottom row first; nothing is uploaded or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public enum TextureWrapMode { Repeat, Clamp }

    public enum CubemapFace { PositiveX, NegativeX, PositiveY, NegativeY, PositiveZ, NegativeZ }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width;
        [SerializeField] internal int m_Height;
        [SerializeField] private TextureWrapMode m_WrapMode;

        /// <summary>Bottom row first; null while every pixel is zero.</summary>
        internal Color[] pixels;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
        public TextureWrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

        internal Color[] Pixels { get { return pixels ?? (pixels = new Color[m_Width * m_Height]); } }

        internal override Object Clone()
        {
            var copy = (Texture)base.Clone();
            if (pixels != null) copy.pixels = (Color[])pixels.Clone();
            return copy;
        }
    }

    public class Texture2D : Texture
    {
        private Texture2D() { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// In this stub the format and mipChain are ignored. In Unity they set how the pixels are
        /// stored and whether mipmaps are made.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            name = "";
        }

        /// <summary>
        /// Coordinates outside the texture are neither clamped nor repeated here, unlike Unity,
        /// which follows wrapMode. An x past the width writes into a later row.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { Pixels[y * m_Width + x] = color; }

        public Color[] GetPixels() { return (Color[])Pixels.Clone(); }

        public void SetPixels(Color[] colors) { Array.Copy(colors, Pixels, m_Width * m_Height); }

        public Color32[] GetPixels32() { return Array.ConvertAll(Pixels, c => (Color32)c); }

        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) Pixels[(y + j) * m_Width + x + i] = colors[j * blockWidth + i];
        }

        /// <summary>Nothing to upload: the pixels are already in use.</summary>
        public void Apply() { }

        /// <summary>Takes the size of PNG or JPEG data; the pixels are not decoded (no caller reads them). False for other data.</summary>
        public bool LoadImage(byte[] data)
        {
            int w = 0, h = 0;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P')
            {
                w = BigEndian(data, 16, 4);
                h = BigEndian(data, 20, 4);
            }
            else if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length && data[i] == 0xFF; i += 2 + BigEndian(data, i + 2, 2))
                {
                    if (data[i + 1] < 0xC0 || data[i + 1] > 0xC3) continue;
                    h = BigEndian(data, i + 5, 2);
                    w = BigEndian(data, i + 7, 2);
                    break;
                }
            }
            if (w <= 0 || h <= 0) return false;
            m_Width = w;
            m_Height = h;
            pixels = null;
            return true;
        }

        private static int BigEndian(byte[] b, int at, int count)
        {
            int v = 0;
            for (int i = 0; i < count; i++) v = v << 8 | b[at + i];
            return v;
        }

        /// <summary>Copies the rectangle of the active render texture (else the screen, where nothing is drawn) to (destX, destY); what lies outside either is left.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var from = RenderTexture.active;
            int fw = from != null ? from.width : Screen.width, fh = from != null ? from.height : Screen.height;
            for (int j = 0; j < (int)source.height; j++)
            {
                for (int i = 0; i < (int)source.width; i++)
                {
                    int x = (int)source.x + i, y = (int)source.y + j, dx = destX + i, dy = destY + j;
                    if (x < 0 || y < 0 || x >= fw || y >= fh || dx < 0 || dy < 0 || dx >= m_Width || dy >= m_Height) continue;
                    Pixels[dy * m_Width + dx] = from != null && from.pixels != null ? from.pixels[y * fw + x] : default(Color);
                }
            }
        }
    }

    public class Texture3D : Texture
    {
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }

        public void Apply() { }
    }

    public class Cubemap : Texture
    {
        /// <summary>
        /// As in Texture2D, format and mipChain are ignored here.
        /// </summary>
        public Cubemap(int width, TextureFormat format, bool mipChain)
        {
            m_Width = m_Height = width;
            name = "";
        }

        /// <summary>The six faces lie one after another in the pixels.</summary>
        public void SetPixels(Color[] colors, CubemapFace face)
        {
            int n = m_Width * m_Width;
            if (pixels == null) pixels = new Color[6 * n];
            Array.Copy(colors, 0, pixels, (int)face * n, n);
        }

        /// <summary>
        /// This does nothing here, unlike Unity, where Apply uploads the pixels set so far to the
        /// GPU.
        /// </summary>
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> released = new List<RenderTexture>();

        static RenderTexture()
        {
            EngineLoop.OnReset += () => { released.Clear(); active = null; };
        }

        private RenderTexture(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            name = "";
        }

        /// <summary>The texture ReadPixels reads; null is the screen.</summary>
        public static RenderTexture active { get; set; }

        /// <summary>A released texture of that size, else a new one.</summary>
        public static RenderTexture GetTemporary(int width, int height)
        {
            var rt = released.Find(r => r.width == width && r.height == height);
            if (rt == null) return new RenderTexture(width, height);
            released.Remove(rt);
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (!released.Contains(temp)) released.Add(temp);
        }

        public void DiscardContents() { pixels = null; }
    }
}
