using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace LORLANIX.Zipper
{
    /// <summary>
    /// Reads the entries of a zip stream, which stays open for every later Unzip.
    /// </summary>
    public class ZipFileReader
    {
        private readonly ZipArchive archive;

        public ZipFileReader(Stream stream)
        {
            this.archive = new ZipArchive(stream, ZipArchiveMode.Read, true);
        }

        /// <summary>
        /// The file entries; folder entries, whose names end in '/', are left out.
        /// </summary>
        public IEnumerable<PartKey> GetParts()
        {
            return this.archive.Entries
                .Where(entry => !entry.FullName.EndsWith("/"))
                .Select(entry => new PartKey(entry.FullName))
                .ToList();
        }

        /// <summary>
        /// Writes the entry to the output and rewinds the output to its start.
        /// </summary>
        public void Unzip(PartKey part, Stream output)
        {
            using (var entry = this.archive.GetEntry(part.Uri).Open())
            {
                entry.CopyTo(output);
            }
            output.Position = 0;
        }
    }
}
