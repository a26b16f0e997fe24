// Stands in for the engine's textures (Texture, Texture2D, RenderTexture, TextureFormat): plain
// pixel arrays in memory, row 0 at the bottom as in the engine. EncodeToPNG writes a real PNG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine {

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12 }

    public class Texture : Object {
        internal int w, h;
        internal Color[] pixels;
        internal bool hasAlpha = true;

        public int width { get { return w; } }
        public int height { get { return h; } }

        internal void Alloc(int width, int height) {
            w = width;
            h = height;
            pixels = new Color[w * h];
            // A new array is already clear black; an opaque format is opaque black.
            if (!hasAlpha) Array.Fill(pixels, new Color(0f, 0f, 0f, 1f));
        }

        // 8 bits a channel, as the formats used here store them.
        internal Color Store(Color c) {
            return new Color(Q(c.r), Q(c.g), Q(c.b), hasAlpha ? Q(c.a) : 1f);
        }
        static float Q(float v) {
            int i = (int)(v * 255f + .5f);
            return (i < 0 ? 0 : i > 255 ? 255 : i) / 255f;
        }

        // Point sample at normalised coordinates u,v in [0,1).
        internal Color Sample(float u, float v) {
            int x = Math.Clamp((int)(u * w), 0, w - 1);
            int y = Math.Clamp((int)(v * h), 0, h - 1);
            return pixels[y * w + x];
        }
    }

    public class Texture2D : Texture {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) {
        }

        /// <summary>
        /// The mipmap argument is ignored and only one level of pixels is kept, whereas Unity
        /// builds a mip chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
            hasAlpha = format != TextureFormat.RGB24 && format != TextureFormat.RGB565 && format != TextureFormat.DXT1;
            Alloc(width, height);
        }

        // Out-of-range coordinates repeat, the default wrap mode.
        public Color GetPixel(int x, int y) {
            x = ((x % w) + w) % w;
            y = ((y % h) + h) % h;
            return pixels[y * w + x];
        }

        public void SetPixel(int x, int y, Color color) {
            // Coordinates outside the texture are dropped here, whereas Unity clamps or repeats
            // them by the texture's wrap mode.
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            pixels[y * w + x] = Store(color);
        }

        public Color[] GetPixels() {
            return (Color[])pixels.Clone();
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {
            Color[] result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) {
                Array.Copy(pixels, (y + j) * w + x, result, j * blockWidth, blockWidth);
            }
            return result;
        }

        public void SetPixels(Color[] colors) {
            SetPixels(0, 0, w, h, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) {
            for (int j = 0; j < blockHeight; j++) {
                for (int i = 0; i < blockWidth; i++) {
                    pixels[(y + j) * w + x + i] = Store(colors[j * blockWidth + i]);
                }
            }
        }

        // Pixels live in memory only; there is no GPU copy to upload.
        public void Apply() {
        }

        // Copies the source rectangle of RenderTexture.active (none: nothing to read) to destX,destY.
        public void ReadPixels(Rect source, int destX, int destY) {
            ReadPixels(source, destX, destY, true);
        }

        /// <summary>
        /// The recalculateMipMaps argument is ignored because no mip levels exist here.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) {
            RenderTexture src = RenderTexture.active;
            if (src == null) return;
            int sx = (int)source.x, sy = (int)source.y;
            int rw = (int)source.width, rh = (int)source.height;
            for (int j = 0; j < rh; j++) {
                for (int i = 0; i < rw; i++) {
                    int x = sx + i, y = sy + j, dx = destX + i, dy = destY + j;
                    if (x < 0 || y < 0 || x >= src.w || y >= src.h || dx >= w || dy >= h) continue;
                    pixels[dy * w + dx] = Store(src.pixels[y * src.w + x]);
                }
            }
        }

        public byte[] EncodeToPNG() {
            int channels = hasAlpha ? 4 : 3;
            byte[] raw = new byte[h * (1 + w * channels)];
            int p = 0;
            for (int y = h - 1; y >= 0; y--) {
                raw[p++] = 0;
                for (int x = 0; x < w; x++) {
                    Color c = pixels[y * w + x];
                    raw[p++] = B(c.r);
                    raw[p++] = B(c.g);
                    raw[p++] = B(c.b);
                    if (hasAlpha) raw[p++] = B(c.a);
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) {
                zs.Write(raw, 0, raw.Length);
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] ihdr = new byte[13];
            BE(ihdr, 0, w);
            BE(ihdr, 4, h);
            ihdr[8] = 8;
            ihdr[9] = (byte)(hasAlpha ? 6 : 2);
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte B(float v) {
            return (byte)Math.Clamp((int)MathF.Round(v * 255f), 0, 255);
        }

        static void BE(byte[] b, int at, int v) {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data) {
            byte[] head = new byte[8];
            BE(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
            foreach (byte b in data) crc = Crc(crc, b);
            byte[] tail = new byte[4];
            BE(tail, 0, (int)(crc ^ 0xFFFFFFFFu));
            s.Write(tail, 0, 4);
        }

        static uint Crc(uint crc, byte b) {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            return crc;
        }
    }

    public class RenderTexture : Texture {
        public static RenderTexture active;

        /// <summary>
        /// The depth argument is ignored, whereas Unity creates a depth buffer with that many bits.
        /// </summary>
        public RenderTexture(int width, int height, int depth) {
            Alloc(width, height);
        }
    }
}
