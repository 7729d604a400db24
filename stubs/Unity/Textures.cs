// Stand-in for Unity's images (UnityEngine: Sprite, Texture, Texture2D, RenderTexture, ImageConversion): only what the game calls.
// Cameras draw nothing, so read pixels are blank (transparent black); EncodeToPNG writes a real PNG.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public sealed class Sprite : Object { }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        /// <summary>RGBA32, rows from the bottom up as in Unity.</summary>
        internal byte[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = Math.Max(0, width);
            this.height = Math.Max(0, height);
            pixels = new byte[this.width * this.height * 4];
        }

        /// <summary>Reads from RenderTexture.active, which no camera draws into: the pixels stay blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture { width = width, height = height };
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class ImageConversion
    {
        static readonly uint[] crcTable = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        /// <summary>An 8-bit RGBA PNG of the texture (empty for no texture or no pixels).</summary>
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            if (tex == null || tex.width == 0 || tex.height == 0) return new byte[0];
            int w = tex.width, h = tex.height, stride = w * 4;
            var raw = new byte[h * (stride + 1)];
            for (int y = 0; y < h; y++) Buffer.BlockCopy(tex.pixels, (h - 1 - y) * stride, raw, y * (stride + 1) + 1, stride);
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, w);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), h);
            header[8] = 8; header[9] = 6;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[data.Length + 12];
            BinaryPrimitives.WriteInt32BigEndian(buf, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, buf, 4);
            data.CopyTo(buf, 8);
            uint c = ~0u;
            foreach (var b in buf.AsSpan(4, data.Length + 4)) c = crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
            BinaryPrimitives.WriteUInt32BigEndian(buf.AsSpan(8 + data.Length), ~c);
            s.Write(buf);
        }
    }
}
