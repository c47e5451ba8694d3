/*
 * Supplies script files from a zip archive. During base construction the initializer lists the
 * archive's parts as keys. LoadFile later unzips one part into the buffer that ScriptEnumerator
 * parses.
 */
using LORLANIX.Zipper;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WinRecs.Updater.Content
{
    public class ZippedScriptEnumerator : ScriptEnumerator
    {
        private ZipFileReader zipper;


        public ZippedScriptEnumerator(ZipFileReader reader)
            : base(new ZippedInitializer(reader))
        {
            // Kept after construction because every later LoadFile call reads from this same
            // reader.
            zipper = reader;
        }

        protected override void LoadFile(ScriptFile file, MemoryStream output)
        {
            zipper.Unzip(file.PartKey, output);
        }

        private class ZippedInitializer : Initializer
        {
            private ZipFileReader zipper;

            public ZippedInitializer(ZipFileReader zipper)
            {
                this.zipper = zipper;
            }

            protected override List<PartKey> GetPartKeys()
            {
                return zipper.GetParts().ToList();
            }
        }
    }
}
