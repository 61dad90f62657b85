// Stand-in for the engine's textures: pixels kept in memory.
using System;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        Default
    }

    public enum RenderTextureReadWrite
    {
        sRGB
    }

    public struct RenderBuffer
    {
    }

    public class Texture : Object
    {
        public int width { get; }
        public int height { get; }
        // Host-side: GPU-side pixels, row-major from the bottom row.
        public Color[] pixels;

        protected Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        /// <summary>
        /// Depth is ignored here and no depth buffer is made; the engine gives the texture a depth
        /// buffer of that many bits.
        /// </summary>
        public RenderTexture(int width, int height, int depth) : base(width, height)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth)
        {
        }

        public RenderBuffer depthBuffer => new RenderBuffer();

        /// <summary>
        /// Unlike the engine, which hands out textures from a reusable pool, this always allocates
        /// a new one, and ReleaseTemporary destroys it instead of returning it to a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            Destroy(temp);
        }
    }

    public class Texture2D : Texture
    {
        // CPU side; Apply uploads it to pixels.
        readonly Color[] m_Data;

        public Texture2D(int width, int height) : base(width, height)
        {
            m_Data = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => m_Data[Index(x, y)] = color;

        public void SetPixels(Color[] colors) => Array.Copy(colors, m_Data, m_Data.Length);

        public void Apply() => Array.Copy(m_Data, pixels, m_Data.Length);

        // From RenderTexture.active.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var src = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    m_Data[(destY + y) * width + destX + x] = src.pixels[((int)source.y + y) * src.width + (int)source.x + x];
                }
            }
        }

        // Quality 75, the engine's default.
        public byte[] EncodeToJPG()
        {
            var bytes = new byte[width * height * 3];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color32 c = m_Data[(height - 1 - y) * width + x];
                    var i = (y * width + x) * 3;
                    bytes[i] = c.r;
                    bytes[i + 1] = c.g;
                    bytes[i + 2] = c.b;
                }
            }
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(bytes, width, height, ColorComponents.RedGreenBlue, stream, 75);
                return stream.ToArray();
            }
        }

        // The default Repeat wrap mode: coordinates outside the texture wrap around.
        int Index(int x, int y)
        {
            x %= width;
            y %= height;
            return (y < 0 ? y + height : y) * width + (x < 0 ? x + width : x);
        }
    }

    public static class Graphics
    {
        // Nearest pixel when the sizes differ; dest becomes active.
        public static void Blit(Texture source, RenderTexture dest)
        {
            RenderTexture.active = dest;
            for (int y = 0; y < dest.height; y++)
            {
                for (int x = 0; x < dest.width; x++)
                {
                    dest.pixels[y * dest.width + x] = source.pixels[y * source.height / dest.height * source.width + x * source.width / dest.width];
                }
            }
        }
    }
}
