// Stand-in for UnityEngine's textures (Texture, Texture2D, Cubemap, RenderTexture, MovieTexture) and Sprite: sizes and pixels in memory.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        ARGB32 = 5
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        ARGBHalf = 2
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        internal Color[] m_Pixels;

        // For placeholders made by the engine (Resources.Load of a missing-file texture).
        internal Texture2D() : this(1, 1)
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = Math.Max(0, width);
            this.height = Math.Max(0, height);
            m_Pixels = new Color[this.width * this.height];
        }

        /// <summary>
        /// The format and mipmap arguments are ignored here, so pixels are always kept as Color,
        /// unlike Unity, which honours the format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                m_Pixels[y * width + x] = color;
            }
        }

        public void SetPixels(Color[] colors)
        {
            if (colors != null)
            {
                Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length));
            }
        }

        public Color[] GetPixels()
        {
            return (Color[])m_Pixels.Clone();
        }

        public Color32[] GetPixels32()
        {
            Color32[] result = new Color32[m_Pixels.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = m_Pixels[i];
            }
            return result;
        }

        // Nothing is rendered, so the pixels read are left as they are.
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        /// <summary>
        /// This stub does nothing here, unlike Unity, which uploads the pixels to the GPU. SetPixel
        /// changes show in GetPixels at once.
        /// </summary>
        public void Apply()
        {
        }

        // A real PNG (8-bit RGBA) of the pixels, rows from the top as PNG wants them.
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                for (int y = height - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < width; x++)
                    {
                        Color32 c = m_Pixels[y * width + x];
                        z.WriteByte(c.r);
                        z.WriteByte(c.g);
                        z.WriteByte(c.b);
                        z.WriteByte(c.a);
                    }
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            WriteInt(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                chunk[4 + i] = (byte)type[i];
            }
            Array.Copy(data, 0, chunk, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            WriteInt(chunk, data.Length + 8, (int)~crc);
            s.Write(chunk, 0, chunk.Length);
        }

        static void WriteInt(byte[] b, int at, int value)
        {
            b[at] = (byte)(value >> 24);
            b[at + 1] = (byte)(value >> 16);
            b[at + 2] = (byte)(value >> 8);
            b[at + 3] = (byte)value;
        }
    }

    public class Cubemap : Texture
    {
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// In this stub it is a plain field, unlike Unity, where setting it changes the active
        /// render target.
        /// </summary>
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth)
        {
        }
    }

    // Its duration is settable, as the movie files are not here.
    public class MovieTexture : Texture
    {
        public float duration = 1f;

        /// <summary>
        /// Play and Stop do nothing here, unlike Unity, which starts and halts playback.
        /// </summary>
        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    public class Sprite : Object
    {
    }
}
