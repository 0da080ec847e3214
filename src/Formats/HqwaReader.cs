/*
 * Opens the stream as a zip archive and loads the first entry whose extension is .hqf, in any
 * letter case, as ASCII text through the inherited Load; an archive without one loads nothing.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace BravoRa.Formats
{
    internal class HqwaReader : HqfReader
    {
        public HqwaReader(Stream fs)
        {
            ZipArchive archive = new ZipArchive(fs);
            foreach(ZipArchiveEntry entry in archive.Entries)
            {
                if (Path.GetExtension(entry.Name).ToLower() == ".hqf")
                {
                    using(var s = entry.Open())
                    using(var buffer = new MemoryStream())
                    {
                        s.CopyTo(buffer);
                        this.Load(Encoding.ASCII.GetString(buffer.GetBuffer(), 0, (int)buffer.Length));
                        break;
                    }
                }
            }
        }
    }
}
