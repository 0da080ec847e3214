using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace BravoRa.Tests
{
    /// <summary>
    /// Small design files of every format, each the same leaning peak: from the bottom-left corner
    /// up to a point a fifth of the way across the top, then down to the bottom-right corner.
    /// </summary>
    static class Designs
    {
        public static readonly string[] Extensions = { ".hqv", ".hqf", ".qli", ".hqwa", ".pes", ".dst", ".pcs", ".jef" };

        /// <summary>
        /// Writes the design with a mark of its own where the reader skips it, so that its hash,
        /// and so its keywords, are its own.
        /// </summary>
        public static string Write(string folder, string name, string ext)
        {
            string mark = Guid.NewGuid().ToString("N");
            byte[] data;
            if (ext == ".hqv" || ext == ".hqf")
                data = Ascii(":" + mark + "\n").Concat(Build(ext)).ToArray();
            else if (ext == ".qli")
                data = Ascii("REM " + mark + "\n").Concat(Build(ext)).ToArray();
            else if (ext == ".hqwa")
                data = Zip("design.hqf", Ascii(":" + mark + "\n").Concat(Build(".hqf")).ToArray());
            else if (ext == ".dst")
                data = Ascii(mark).Concat(Build(ext).Skip(mark.Length)).ToArray();
            else
                data = Build(ext).Concat(Ascii(mark)).ToArray();
            string path = Path.Combine(folder, name + ext);
            File.WriteAllBytes(path, data);
            return path;
        }

        public static byte[] Build(string ext)
        {
            switch (ext)
            {
                case ".hqv": return Ascii("J,0,0\nL,20,100\nL,100,0\n");
                case ".hqf": return Ascii("0,0\n20,100\n100,0\n");
                case ".qli": return Ascii("VP 0,0\nVP 20,100\nVP 100,0\n");
                case ".hqwa": return Zip("design.hqf", Build(".hqf"));
                // Y grows downwards: a jump to the bottom-left corner first.
                case ".pes": return Pes(new byte[] { 5 }, new byte[] { 0 }.Concat(Long(100, 0x10)).Concat(Repeat(10, 2, 118)).Concat(Repeat(10, 8, 10)));
                // The first record of DST and JEF is a start at the origin. (+2, +9) is x+3, x-1 and
                // y+9; (+7, -9) is x+9, x+1, x-3 and y-9.
                case ".dst": return Dst(Repeat(1, 0, 0, 0x03).Concat(Repeat(11, 0x22, 0x01, 0x03)).Concat(Repeat(11, 0x15, 0x02, 0x03)));
                case ".pcs": return Pcs(Enumerable.Range(0, 6).Select(i => (4 * i, 20 * i, 0)).Concat(Enumerable.Range(1, 5).Select(i => (20 + 16 * i, 100 - 20 * i, 0))));
                case ".jef": return Jef(1, Repeat(1, 0, 0).Concat(Repeat(10, 2, 10)).Concat(Repeat(10, 8, 0xF6)));
            }
            throw new ArgumentException(ext);
        }

        public static byte[] Ascii(string text) => Encoding.ASCII.GetBytes(text);

        public static IEnumerable<byte> Repeat(int count, params byte[] record) => Enumerable.Repeat(record, count).SelectMany(r => r);

        /// <summary>
        /// A PES long value of 12 bits with the flag bits of its first byte.
        /// </summary>
        public static byte[] Long(int value, int flags) => new[] { (byte)(0x80 | flags | ((value >> 8) & 0x0F)), (byte)(value & 0xFF) };

        public static byte[] Zip(string entryName, byte[] content)
        {
            using (MemoryStream buffer = new MemoryStream())
            {
                using (ZipArchive archive = new ZipArchive(buffer, ZipArchiveMode.Create))
                using (Stream entry = archive.CreateEntry(entryName).Open())
                    entry.Write(content, 0, content.Length);
                return buffer.ToArray();
            }
        }

        /// <summary>
        /// The PES header and a PEC section with the colour bytes and the stitch data (ended here).
        /// </summary>
        public static byte[] Pes(byte[] colors, IEnumerable<byte> stitches)
        {
            byte[] pec = new byte[532];
            Encoding.ASCII.GetBytes("LA:corner          ").CopyTo(pec, 0);
            pec[48] = (byte)(colors.Length - 1);
            colors.CopyTo(pec, 49);
            return Ascii("#PES0001").Concat(BitConverter.GetBytes(12)).Concat(pec).Concat(stitches).Concat(new byte[] { 0xFF, 0x00 }).ToArray();
        }

        /// <summary>
        /// DST records after the 512-byte header, then the end record and one that is not read.
        /// </summary>
        public static byte[] Dst(IEnumerable<byte> records)
        {
            return new byte[512].Concat(records).Concat(new byte[] { 0, 0, 0xF3, 0, 0, 0 }).ToArray();
        }

        /// <summary>
        /// PCS with one blue thread and absolute stitches (x, y, flags).
        /// </summary>
        public static byte[] Pcs(IEnumerable<(int x, int y, int flags)> stitches)
        {
            var list = stitches.ToList();
            var data = new List<byte> { 0x32, 0x02, 1, 0, 0, 0, 255, 0 };
            data.AddRange(BitConverter.GetBytes((ushort)list.Count));
            foreach (var s in list)
            {
                data.Add(0);
                data.AddRange(BitConverter.GetBytes(s.x).Take(3));
                data.Add(0);
                data.AddRange(BitConverter.GetBytes(s.y).Take(3));
                data.Add((byte)s.flags);
            }
            return data.ToArray();
        }

        /// <summary>
        /// JEF with the colour count, the colour table and the stitch pairs, then the end code.
        /// </summary>
        public static byte[] Jef(int colorCount, IEnumerable<byte> stitches)
        {
            var data = new List<byte>(new byte[0x18]);
            data.AddRange(BitConverter.GetBytes(colorCount));
            data.AddRange(BitConverter.GetBytes(stitches.Count() / 2));
            data.AddRange(new byte[0x54 + 4 * Math.Max(6, colorCount)]);
            data.AddRange(stitches);
            data.AddRange(new byte[] { 0x80, 0x10 });
            return data.ToArray();
        }
    }
}
