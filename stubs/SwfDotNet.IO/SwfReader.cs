// Stand-in for the SwfDotNet.IO library (no registry serves it): only the members the program calls,
// reading the frame size from a real SWF header ("FWS" plain, or "CWS" zlib-compressed after byte 8).
using System;
using System.IO;
using System.IO.Compression;

namespace SwfDotNet.IO
{
    public class SwfHeader
    {
        /// <summary>Frame width in pixels.</summary>
        public int Width;
        /// <summary>Frame height in pixels.</summary>
        public int Height;
    }

    public class SwfReader
    {
        private readonly string path;

        public SwfReader(string path, bool readAll)
        {
            this.path = path;
        }

        public SwfHeader ReadSwfHeader()
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                byte[] head = new byte[8];
                if (fs.Read(head, 0, 8) != 8 || head[1] != 'W' || head[2] != 'S' || (head[0] != 'F' && head[0] != 'C'))
                    throw new InvalidDataException("not an SWF file: " + path);
                Stream body = fs;
                if (head[0] == 'C')
                {
                    fs.ReadByte(); // the two bytes of the zlib header
                    fs.ReadByte();
                    body = new DeflateStream(fs, CompressionMode.Decompress);
                }
                byte[] rect = new byte[17]; // 5 bits of size and four fields of at most 31 bits
                int got = 0, n;
                while (got < rect.Length && (n = body.Read(rect, got, rect.Length - got)) > 0)
                    got += n;
                int bit = 0;
                int nbits = (int)ReadBits(rect, ref bit, 5, false);
                long xmin = ReadBits(rect, ref bit, nbits, true);
                long xmax = ReadBits(rect, ref bit, nbits, true);
                long ymin = ReadBits(rect, ref bit, nbits, true);
                long ymax = ReadBits(rect, ref bit, nbits, true);
                if ((5 + 4 * nbits + 7) / 8 > got)
                    throw new InvalidDataException("SWF header cut short: " + path);
                SwfHeader header = new SwfHeader();
                header.Width = (int)((xmax - xmin) / 20); // twips to pixels
                header.Height = (int)((ymax - ymin) / 20);
                return header;
            }
        }

        private static long ReadBits(byte[] data, ref int bit, int count, bool signed)
        {
            long value = 0;
            for (int i = 0; i < count; i++, bit++)
                value = (value << 1) | (uint)((data[bit / 8] >> (7 - bit % 8)) & 1);
            if (signed && count > 0 && (value & (1L << (count - 1))) != 0)
                value -= 1L << count;
            return value;
        }
    }
}
