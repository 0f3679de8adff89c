// Stand-in for the Unity engine (UnityEngine.Texture, Texture2D, RenderTexture and their enums): textures keep their pixels; nothing is uploaded or rendered.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGBAHalf = 17 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public class Texture : Object
    {
        internal int w, h;
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Color[] px; // null until written: every pixel is then white

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// mipChain is ignored and only one level of pixels is kept, whereas Unity allocates a full
        /// mipmap chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture2D size must not be negative");
            w = width; h = height; format = textureFormat;
        }
        /// <summary>
        /// The format is only stored: pixels stay full Color values, so an RGB24 texture keeps its
        /// alpha and 8-bit formats keep values finer than 1/255, unlike Unity, which reduces each
        /// pixel to what the format holds.
        /// </summary>
        public TextureFormat format { get; }

        Color[] P => px ??= Fill(w * h, Color.white);
        static Color[] Fill(int n, Color c) { var a = new Color[n]; Array.Fill(a, c); return a; }
        int Index(int x, int y) => Coord(y, h) * w + Coord(x, w);
        int Coord(int c, int n) => wrapMode == TextureWrapMode.Repeat ? ((c % n) + n) % n : Math.Clamp(c, 0, n - 1);

        public Color GetPixel(int x, int y) => w * h == 0 ? Color.white : px == null ? Color.white : px[Index(x, y)];
        public Color[] GetPixels() => (Color[])P.Clone();
        public void SetPixel(int x, int y, Color color) { if (w * h > 0) P[Index(x, y)] = color; }
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != w * h) throw new ArgumentException("SetPixels: array size does not match the texture");
            px = (Color[])colors.Clone();
        }
        /// <summary>
        /// Apply does nothing here, and with makeNoLongerReadable true the pixels stay readable,
        /// whereas Unity frees the CPU copy so that later GetPixel calls fail.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
        // Nothing was rendered, so there is nothing to copy from the active render target.
        public void ReadPixels(Rect source, int destX, int destY) { }

        // Shelf-packs the textures into this one (resized to fit, power-of-two sides) and returns each one's rectangle in UV units, in input order.
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
        {
            int maxw = 1; double area = 0;
            foreach (var t in textures) { maxw = Math.Max(maxw, t.w + padding); area += (double)(t.w + padding) * (t.h + padding); }
            int rowW = Math.Min(maximumAtlasSize, Pow2(Math.Max(maxw, (int)Math.Ceiling(Math.Sqrt(area)))));
            var pos = new (int x, int y)[textures.Length];
            int x = 0, y = 0, rowH = 0, usedW = 1;
            for (int i = 0; i < textures.Length; i++)
            {
                var t = textures[i];
                if (x > 0 && x + t.w > rowW) { x = 0; y += rowH; rowH = 0; }
                pos[i] = (x, y);
                usedW = Math.Max(usedW, x + t.w);
                x += t.w + padding; rowH = Math.Max(rowH, t.h + padding);
            }
            int aw = Math.Min(maximumAtlasSize, Pow2(usedW)), ah = Math.Min(maximumAtlasSize, Pow2(Math.Max(1, y + rowH)));
            float sx = Math.Max(1f, (float)Pow2(usedW) / aw), sy = Math.Max(1f, (float)Pow2(Math.Max(1, y + rowH)) / ah);
            w = aw; h = ah; px = Fill(w * h, new Color(0, 0, 0, 0));
            var rects = new Rect[textures.Length];
            for (int i = 0; i < textures.Length; i++)
            {
                var t = textures[i];
                for (int ty = 0; ty < t.h; ty++)
                    for (int tx = 0; tx < t.w; tx++)
                    {
                        int ax = (int)((pos[i].x + tx) / sx), ay = (int)((pos[i].y + ty) / sy);
                        if (ax < w && ay < h) px[ay * w + ax] = t.GetPixel(tx, ty);
                    }
                rects[i] = new Rect(pos[i].x / sx / aw, pos[i].y / sy / ah, t.w / sx / aw, t.h / sy / ah);
            }
            return rects;
        }

        // An 8-bit RGBA PNG of the pixels (top row first, as image files are stored).
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = h - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++)
                {
                    var c = GetPixel(x, y);
                    foreach (var f in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Math.Clamp((int)Math.Round(f * 255f), 0, 255));
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var hdr = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(hdr, w); BinaryPrimitives.WriteInt32BigEndian(hdr.AsSpan(4), h);
            hdr[8] = 8; hdr[9] = 6;
            PngChunk(png, "IHDR", hdr); PngChunk(png, "IDAT", z.ToArray()); PngChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void PngChunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[data.Length + 12];
            BinaryPrimitives.WriteInt32BigEndian(buf, data.Length);
            for (int i = 0; i < 4; i++) buf[4 + i] = (byte)type[i];
            data.CopyTo(buf, 8);
            uint crc = 0xffffffff;
            for (int i = 4; i < buf.Length - 4; i++)
            {
                crc ^= buf[i];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xedb88320 & (uint)-(int)(crc & 1));
            }
            BinaryPrimitives.WriteUInt32BigEndian(buf.AsSpan(buf.Length - 4), ~crc);
            s.Write(buf);
        }

        static int Pow2(int n) { int p = 1; while (p < n) p <<= 1; return p; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            w = width; h = height; this.depth = depth; this.format = format;
        }
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool autoGenerateMips { get; set; } = true;
        public bool useMipMap { get; set; }
    }
}
