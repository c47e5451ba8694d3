using System.IO;
using System.IO.Compression;

namespace LORLANIX.Zipper
{
    public class ZipPackager
    {
        /// <summary>
        /// Zips every file under the folder, each named by its path relative to the folder with '/'
        /// between parts. The output stream stays open.
        /// </summary>
        public void ZipDirectory(string directory, Stream output)
        {
            var root = new DirectoryInfo(directory);
            using (var archive = new ZipArchive(output, ZipArchiveMode.Create, true))
            {
                foreach (var file in root.GetFiles("*", SearchOption.AllDirectories))
                {
                    var name = file.FullName.Substring(root.FullName.Length)
                        .TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                        .Replace(Path.DirectorySeparatorChar, '/');
                    using (var source = file.OpenRead())
                    using (var target = archive.CreateEntry(name).Open())
                    {
                        source.CopyTo(target);
                    }
                }
            }
        }
    }
}
