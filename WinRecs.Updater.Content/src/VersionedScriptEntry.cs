/*
 * A script batch tagged with the version of the file it came from.
 */
using System;

namespace WinRecs.Updater.Content
{
    public class VersionedScriptEntry : ScriptEntry
    {
        public VersionedScriptEntry(Version version, int index, string script)
            : base(index, script)
        {
            Version = version;
        }

        public VersionedScriptEntry(Version version, ScriptEntry entry)
            : base(entry)
        {
            Version = version;
        }

        public Version Version
        {
            get;
        }

        public override string ToString()
        {
            // Shows the version where the base shows the index, or UNSPECIFIED when the version is
            // null.
            return string.Format("File-{0}: {1}", Version?.ToString() ?? "UNSPECIFIED", Text);
        }
    }
}
