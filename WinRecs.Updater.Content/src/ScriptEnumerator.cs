/*
 * Base for script sources. A source-specific Initializer lists part keys once, in the constructor,
 * and each key becomes a ScriptFile. Scripts(file) asks the subclass to load that file's bytes
 * into a memory buffer. It then splits the decoded text into numbered batches with
 * ScriptFileContentEnumerator. Subclasses supply only GetPartKeys and LoadFile.
 */
using LORLANIX.Zipper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace WinRecs.Updater.Content
{
    public abstract class ScriptEnumerator : IScriptEnumerator
    {
        private readonly IEnumerable<PartKey> keys;
        private readonly IEnumerable<ScriptFile> files;

        public IEnumerable<PartKey> Keys
        {
            get
            {
                return keys;
            }
        }

        protected abstract void LoadFile(ScriptFile file, MemoryStream output);

        /// <summary>
        /// Runs inside the base constructor, before any subclass constructor body. The initializer
        /// must therefore carry its own inputs rather than read fields of the subclass.
        /// </summary>
        protected ScriptEnumerator(Initializer initializer)
        {
            initializer.Initialize();
            files = initializer.Files;
            keys = initializer.Keys;
        }

        public IEnumerable<ScriptFile> ScriptFiles()
        {
            return Sorted(files);
        }

        /// <summary>
        /// This is an iterator, so LoadFile does not run until enumeration starts. The buffer and
        /// reader are disposed when enumeration finishes or is abandoned. Indexes restart at 0 for
        /// every file.
        /// </summary>
        public IEnumerable<ScriptEntry> Scripts(ScriptFile file)
        {

            using (var output = new MemoryStream())
            {
                LoadFile(file, output);
                // Text is decoded as UTF-8 unless a byte-order mark says otherwise.
                using (var reader = new StreamReader(output, Encoding.UTF8, true))
                {
                    var index = 0;
                    var fileEnumerator = new ScriptFileContentEnumerator(reader);
                    foreach (var script in fileEnumerator.Enumerate())
                    {
                        yield return new ScriptEntry(index++, script);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new array sorted with the default comparer, so callers never share the source
        /// list. If the element type is not comparable, Array.Sort throws
        /// InvalidOperationException.
        /// </summary>
        protected static T[] Sorted<T>(IEnumerable<T> items)
        {
            var result = items.ToArray();
            Array.Sort(result);
            return result;
        }

        protected abstract class Initializer
        {
            internal IEnumerable<PartKey> Keys
            {
                get; private set;
            }
            internal IEnumerable<ScriptFile> Files
            {
                get; private set;
            }
            protected abstract List<PartKey> GetPartKeys();

            internal void Initialize()
            {
                var files = new List<ScriptFile>();
                var partKeys = Sorted(GetPartKeys());
                foreach (var key in partKeys)
                {
                    var srcFile = new ScriptFile(key);
                    files.Add(srcFile);
                }
                Keys = partKeys;
                Files = Sorted(files);
            }
        }
    }
}
