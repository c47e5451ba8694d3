/*
 * Supplies script files from a directory tree. When the base constructor runs, the nested
 * initializer lists every file under the directory as a part key. LoadFile later copies one file's
 * bytes into the buffer that ScriptEnumerator parses.
 */
using LORLANIX.Zipper;
using System.Collections.Generic;
using System.IO;

namespace WinRecs.Updater.Content
{
    public class FileSystemScriptEnumerator : ScriptEnumerator
    {
        private string scriptDirectory;

        public FileSystemScriptEnumerator(string scriptDirectory)
            : base(new FileSystemInitializer(scriptDirectory))
        {
            this.scriptDirectory = scriptDirectory;
        }

        protected override void LoadFile(ScriptFile file, MemoryStream output)
        {
            // Opens the path taken from the part key's Uri string, so a file that disappears after
            // construction only fails here, when its scripts are enumerated.
            using (FileStream stream = File.OpenRead(file.PartKey.Uri.ToString()))
            {
                stream.CopyStream(output);
            }
            // Rewinds after copying; otherwise the reader in ScriptEnumerator.Scripts would start
            // at the end of the buffer and find no text.
            output.Position = 0;
        }

        private class FileSystemInitializer : Initializer
        {
            private string scriptDirectory;

            public FileSystemInitializer(string scriptDirectory)
            {
                this.scriptDirectory = scriptDirectory;
            }

            protected override List<PartKey> GetPartKeys()
            {
                var results = new List<PartKey>();
                var di = new DirectoryInfo(scriptDirectory);
                // Matches every file at any depth, whatever its extension. A missing directory
                // throws DirectoryNotFoundException during construction. Listing order does not
                // matter because the base initializer sorts the keys.
                foreach(var fi in di.GetFiles("*", SearchOption.AllDirectories))
                {
                    var path = fi.FullName;
                    results.Add(PartKey.FromFileSystemPath(path));
                }
                return results;
            }
        }
    }
}
