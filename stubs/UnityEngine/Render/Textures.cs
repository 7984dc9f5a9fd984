// Part of the engine stand-in: Texture, Texture2D, RenderTexture, Sprite and texture enums; pixels are kept, nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        DXT1 = 10,
        DXT5 = 12,
        RGBA4444 = 13,
        BGRA32 = 14,
        PVRTC_RGB2 = 30,
        PVRTC_RGBA2 = 31,
        PVRTC_RGB4 = 32,
        PVRTC_RGBA4 = 33,
        ETC_RGB4 = 34,
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }

    public class Texture : Object
    {
        public Texture()
        {
            filterMode = FilterMode.Bilinear;
            anisoLevel = 1;
        }

        public virtual int width { get; set; }

        public virtual int height { get; set; }

        public FilterMode filterMode { get; set; }

        public TextureWrapMode wrapMode { get; set; }

        public int anisoLevel { get; set; }
    }

    public class Texture2D : Texture
    {
        private static Texture2D white;

        // Pixels are made only when first read or written, so a large blank atlas costs nothing.
        private Color[] pixels;
        private byte[] loadedImage;

        // A blank texture (placeholder content) is 2x2.
        public Texture2D()
            : this(2, 2)
        {
        }

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            base.width = Math.Max(0, width);
            base.height = Math.Max(0, height);
            this.format = format;
        }

        public TextureFormat format { get; private set; }

        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null)
                {
                    white = new Texture2D(4, 4, TextureFormat.ARGB32, false) { name = "UnityWhite" };
                    Color[] all = white.Pixels();
                    for (int i = 0; i < all.Length; i++)
                        all[i] = Color.white;
                }
                return white;
            }
        }

        public Color GetPixel(int x, int y)
        {
            if (width == 0 || height == 0) return default(Color);
            // Coordinates are always clamped to the edge, whatever wrapMode is, while Unity
            // repeats them when the texture's wrap mode is Repeat.
            x = Math.Min(Math.Max(x, 0), width - 1);
            y = Math.Min(Math.Max(y, 0), height - 1);
            return pixels == null ? default(Color) : pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            Pixels()[y * width + x] = color;
            loadedImage = null;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[Math.Max(0, blockWidth) * Math.Max(0, blockHeight)];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    block[j * blockWidth + i] = GetPixel(x + i, y + j);
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, width, height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null) return;
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                {
                    int k = j * blockWidth + i;
                    if (k < colors.Length)
                        SetPixel(x + i, y + j, colors[k]);
                }
        }

        public Color32[] GetPixels32()
        {
            Color32[] result = new Color32[width * height];
            if (pixels != null)
                for (int i = 0; i < result.Length; i++)
                    result[i] = pixels[i];
            return result;
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null) return;
            Color[] all = Pixels();
            for (int i = 0; i < all.Length && i < colors.Length; i++)
                all[i] = colors[i];
            loadedImage = null;
        }

        /// <summary>
        /// Does nothing, while Unity uploads the pixels to the GPU and rebuilds mipmaps here; this
        /// stub keeps only the array that GetPixel already reads.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>
        /// Does nothing and leaves format unchanged, whereas Unity converts the texture to a
        /// compressed format.
        /// </summary>
        public void Compress(bool highQuality)
        {
        }

        // Keeps the bytes and takes the size from a PNG or JPEG header; the pixels are not decoded.
        public bool LoadImage(byte[] data)
        {
            if (data == null) return false;
            int w, h;
            if (ReadImageSize(data, out w, out h))
            {
                base.width = w;
                base.height = h;
            }
            // After this, GetPixel and GetPixels32 give zero colours rather than the image, unlike
            // Unity, which decodes it.
            pixels = null;
            loadedImage = (byte[])data.Clone();
            // Any non-null bytes give true, even ones with no readable size, which leave the size
            // unchanged; Unity returns false for data it cannot load.
            return true;
        }

        // The loaded bytes when they are a PNG and unchanged since; otherwise a PNG of the kept pixels.
        public byte[] EncodeToPNG()
        {
            if (loadedImage != null && IsPng(loadedImage))
                return (byte[])loadedImage.Clone();
            return PngWriter.Encode(width, height, pixels);
        }

        // Places the textures in rows, left to right, and returns each one's area in 0..1 units.
        public Rect[] PackTextures(Texture2D[] textures, int padding)
        {
            return PackTextures(textures, padding, 2048, false);
        }

        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
        {
            return PackTextures(textures, padding, maximumAtlasSize, false);
        }

        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
        {
            if (textures == null) textures = new Texture2D[0];
            int limit = Math.Max(1, maximumAtlasSize);
            var places = new List<RectInt4>();
            int x = 0, y = 0, rowHeight = 0, usedWidth = 0;
            foreach (Texture2D t in textures)
            {
                int w = t == null ? 0 : Math.Min(t.width, limit);
                int h = t == null ? 0 : Math.Min(t.height, limit);
                if (x > 0 && x + w > limit)
                {
                    x = 0;
                    y += rowHeight + padding;
                    rowHeight = 0;
                }
                places.Add(new RectInt4 { x = x, y = y, w = w, h = h });
                usedWidth = Math.Max(usedWidth, x + w);
                rowHeight = Math.Max(rowHeight, h);
                x += w + padding;
            }
            int usedHeight = y + rowHeight;
            // Too tall for the limit: everything is scaled down to fit, as Unity does.
            float scale = usedHeight > limit ? (float)limit / usedHeight : 1f;
            int atlasWidth = Math.Max(1, (int)Math.Ceiling(usedWidth * scale));
            int atlasHeight = Math.Max(1, (int)Math.Ceiling(usedHeight * scale));
            base.width = atlasWidth;
            base.height = atlasHeight;
            // The atlas only takes its new size and blank pixels, because the source textures are
            // not copied in and makeNoLongerReadable is ignored, whereas Unity fills the atlas
            // with them.
            pixels = null;
            loadedImage = null;
            Rect[] rects = new Rect[places.Count];
            for (int i = 0; i < places.Count; i++)
            {
                RectInt4 p = places[i];
                rects[i] = new Rect(p.x * scale / atlasWidth, p.y * scale / atlasHeight, p.w * scale / atlasWidth, p.h * scale / atlasHeight);
            }
            return rects;
        }

        private struct RectInt4
        {
            public int x, y, w, h;
        }

        private Color[] Pixels()
        {
            if (pixels == null)
                pixels = new Color[width * height];
            return pixels;
        }

        private static bool IsPng(byte[] data)
        {
            return data.Length >= 24 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47;
        }

        private static bool ReadImageSize(byte[] data, out int w, out int h)
        {
            w = h = 0;
            if (IsPng(data))
            {
                w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return w > 0 && h > 0;
            }
            if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    byte marker = data[i + 1];
                    if (marker == 0xFF) { i++; continue; }
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                    int length = (data[i + 2] << 8) | data[i + 3];
                    bool frame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                    if (frame)
                    {
                        h = (data[i + 5] << 8) | data[i + 6];
                        w = (data[i + 7] << 8) | data[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }
    }

    // Writes 8-bit RGBA PNG data (rows bottom-up in the texture, top-down in the file).
    internal static class PngWriter
    {
        private static uint[] crcTable;

        public static byte[] Encode(int width, int height, Color[] pixels)
        {
            width = Math.Max(1, width);
            height = Math.Max(1, height);
            var output = new MemoryStream();
            output.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);

            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;  // bit depth
            header[9] = 6;  // RGBA
            WriteChunk(output, "IHDR", header);

            var raw = new MemoryStream();
            using (var zlib = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + width * 4];
                for (int y = height - 1; y >= 0; y--)
                {
                    row[0] = 0;
                    for (int x = 0; x < width; x++)
                    {
                        int k = y * width + x;
                        Color c = pixels != null && k < pixels.Length ? pixels[k] : default(Color);
                        row[1 + x * 4] = ToByte(c.r);
                        row[2 + x * 4] = ToByte(c.g);
                        row[3 + x * 4] = ToByte(c.b);
                        row[4 + x * 4] = ToByte(c.a);
                    }
                    zlib.Write(row, 0, row.Length);
                }
            }
            WriteChunk(output, "IDAT", raw.ToArray());
            WriteChunk(output, "IEND", new byte[0]);
            return output.ToArray();
        }

        private static byte ToByte(float v)
        {
            if (v <= 0f) return 0;
            if (v >= 1f) return 255;
            return (byte)Math.Round(v * 255f);
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream output, string type, byte[] data)
        {
            byte[] head = new byte[8];
            WriteInt(head, 0, data.Length);
            for (int i = 0; i < 4; i++)
                head[4 + i] = (byte)type[i];
            output.Write(head, 0, 8);
            output.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFFu;
            crc = Crc(crc, head, 4, 4);
            crc = Crc(crc, data, 0, data.Length);
            crc = ~crc;
            byte[] tail = new byte[4];
            WriteInt(tail, 0, unchecked((int)crc));
            output.Write(tail, 0, 4);
        }

        private static uint Crc(uint crc, byte[] data, int offset, int count)
        {
            if (crcTable == null)
            {
                var table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                crcTable = table;
            }
            for (int i = offset; i < offset + count; i++)
                crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }

    public class RenderTexture : Texture
    {
        // A blank render texture (placeholder content) is 2x2.
        public RenderTexture()
            : this(2, 2, 0)
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            antiAliasing = 1;
        }

        public int depth { get; set; }

        public int antiAliasing { get; set; }

        public bool Create()
        {
            // Always true and allocates nothing, where Unity creates the render target on the GPU.
            return true;
        }
    }

    public class Sprite : Object
    {
        // A blank sprite (placeholder content) has no texture and an empty area.
        public Sprite()
        {
            pixelsPerUnit = 100f;
        }

        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public Rect textureRect { get { return rect; } }

        // In pixels from the rect's bottom-left corner.
        public Vector2 pivot { get; private set; }

        public float pixelsPerUnit { get; private set; }

        public Bounds bounds
        {
            get
            {
                float ppu = pixelsPerUnit == 0f ? 100f : pixelsPerUnit;
                Vector3 size = new Vector3(rect.width / ppu, rect.height / ppu, 0f);
                Vector3 center = new Vector3((rect.width * 0.5f - pivot.x) / ppu, (rect.height * 0.5f - pivot.y) / ppu, 0f);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
            };
        }
    }
}
