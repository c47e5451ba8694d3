/*
 * Builds versioned script enumerators over one of three sources: the embedded updates archive, a
 * caller-supplied zip stream, or a script directory. Each wraps a plain enumerator in
 * VersionedScriptEnumerator, which reads all part keys during construction.
 */
using LORLANIX.Zipper;
using System.IO;
using System.Reflection;

namespace WinRecs.Updater.Content
{
    public class ScriptRepository
    {
        private const string UPDATES_RESOURCE = "WinRecs.Updater.Content.Resources.updates.zip";

        public IVersionedScriptEnumerator GetScriptEnumerator()
        {
            var stream = Assembly.GetAssembly(typeof(ScriptRepository)).GetManifestResourceStream(UPDATES_RESOURCE);
            return GetScriptEnumerator(stream);
        }

        public IVersionedScriptEnumerator GetScriptEnumerator(Stream zippedStream)
        {
            // The stream is not disposed here. ZippedScriptEnumerator keeps the ZipFileReader and
            // calls it again whenever a file's scripts are loaded.
            return new VersionedScriptEnumerator(new ZippedScriptEnumerator(new ZipFileReader(zippedStream)));
        }

        public IVersionedScriptEnumerator GetScriptEnumerator(string scriptDirectory)
        {
            return new VersionedScriptEnumerator(new FileSystemScriptEnumerator(scriptDirectory));
        }
    }
}
