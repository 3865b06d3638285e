// Stand-in of the Unity engine: PNG files of 8-bit RGBA pixels for Texture2D, bottom row first as the engine keeps them.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    static class Png
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static readonly uint[] crcTable = new uint[256];

        static Png()
        {
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                crcTable[n] = c;
            }
        }

        internal static byte[] Encode(int width, int height, byte[] pixels)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                for (int y = height - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    z.Write(pixels, y * width * 4, width * 4);
                }
            var header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            var file = new MemoryStream();
            file.Write(Signature);
            Chunk(file, "IHDR", header);
            Chunk(file, "IDAT", raw.ToArray());
            Chunk(file, "IEND", new byte[0]);
            return file.ToArray();
        }

        /// <summary>Reads an 8-bit RGBA PNG; anything else gives no pixels.</summary>
        internal static (int width, int height, byte[] pixels) Decode(byte[] data)
        {
            if (data == null || data.Length < 8 || !data.AsSpan(0, 8).SequenceEqual(Signature)) return (0, 0, null);
            int width = 0, height = 0;
            var idat = new MemoryStream();
            for (int at = 8; at + 8 <= data.Length;)
            {
                int length = ReadInt(data, at);
                string type = Encoding.ASCII.GetString(data, at + 4, 4);
                if (type == "IHDR")
                {
                    width = ReadInt(data, at + 8);
                    height = ReadInt(data, at + 12);
                    if (data[at + 16] != 8 || data[at + 17] != 6) return (0, 0, null);
                }
                else if (type == "IDAT") idat.Write(data, at + 8, length);
                at += length + 12;
            }
            idat.Position = 0;
            var rows = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(rows);
            byte[] raw = rows.ToArray();
            int stride = width * 4;
            var pixels = new byte[stride * height];
            var previous = new byte[stride];
            for (int row = 0; row < height; row++)
            {
                int filter = raw[row * (stride + 1)];
                var line = new byte[stride];
                Array.Copy(raw, row * (stride + 1) + 1, line, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= 4 ? line[i - 4] : 0, b = previous[i], c = i >= 4 ? previous[i - 4] : 0;
                    int add = filter switch { 1 => a, 2 => b, 3 => (a + b) / 2, 4 => Paeth(a, b, c), _ => 0 };
                    line[i] = (byte)(line[i] + add);
                }
                Array.Copy(line, 0, pixels, (height - 1 - row) * stride, stride);
                previous = line;
            }
            return (width, height, pixels);
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        static void Chunk(Stream file, string type, byte[] body)
        {
            var head = new byte[8];
            WriteInt(head, 0, body.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            file.Write(head);
            file.Write(body);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8; i++) crc = crcTable[(crc ^ head[i]) & 0xFF] ^ (crc >> 8);
            foreach (byte b in body) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            var tail = new byte[4];
            WriteInt(tail, 0, (int)~crc);
            file.Write(tail);
        }

        static void WriteInt(byte[] buffer, int at, int value)
        {
            buffer[at] = (byte)(value >> 24);
            buffer[at + 1] = (byte)(value >> 16);
            buffer[at + 2] = (byte)(value >> 8);
            buffer[at + 3] = (byte)value;
        }

        static int ReadInt(byte[] buffer, int at) => buffer[at] << 24 | buffer[at + 1] << 16 | buffer[at + 2] << 8 | buffer[at + 3];
    }
}
