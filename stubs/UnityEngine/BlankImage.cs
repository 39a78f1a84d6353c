// Part of the renderer stand-in: nothing is drawn, so a captured image is a blank (black) PNG.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    internal static class BlankImage
    {
        internal static void WritePng(string path, int width, int height)
        {
            using (FileStream file = File.Create(path))
            using (BinaryWriter writer = new BinaryWriter(file))
            {
                writer.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
                MemoryStream header = new MemoryStream();
                WriteBigEndian(header, width);
                WriteBigEndian(header, height);
                header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
                WriteChunk(writer, "IHDR", header.ToArray());
                MemoryStream pixels = new MemoryStream();
                using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Fastest, true))
                {
                    byte[] row = new byte[1 + width * 3];
                    for (int y = 0; y < height; y++)
                    {
                        zlib.Write(row, 0, row.Length);
                    }
                }
                WriteChunk(writer, "IDAT", pixels.ToArray());
                WriteChunk(writer, "IEND", new byte[0]);
            }
        }

        private static void WriteBigEndian(Stream stream, int value)
        {
            stream.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
        }

        private static void WriteChunk(BinaryWriter writer, string type, byte[] data)
        {
            MemoryStream chunk = new MemoryStream();
            WriteBigEndian(chunk, data.Length);
            byte[] typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            chunk.Write(typeBytes, 0, 4);
            chunk.Write(data, 0, data.Length);
            writer.Write(chunk.ToArray());
            uint crc = 0xFFFFFFFF;
            byte[] all = chunk.ToArray();
            for (int i = 4; i < all.Length; i++)
            {
                crc ^= all[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            crc ^= 0xFFFFFFFF;
            WriteBigEndian(writer.BaseStream, (int)crc);
        }
    }
}
