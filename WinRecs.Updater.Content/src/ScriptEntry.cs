/*
 * One script batch and its position within its source file. The single-argument constructor marks
 * the position as unknown with -1.
 */
using System;

namespace WinRecs.Updater.Content
{
    public class ScriptEntry
    {
        /// <summary>
        /// Copies the index and text of an existing entry; VersionedScriptEntry uses this to attach
        /// a version.
        /// </summary>
        public ScriptEntry(ScriptEntry entry)
            : this(entry.Index, entry.Text)
        {
        }

        public ScriptEntry(string script)
            : this(-1, script)
        {
        }

        public ScriptEntry(int index, string script)
        {
            Index = index;
            Text = script;
        }

        public int Index
        {
            get;
        }

        public string Text
        {
            get;
        }

        public override string ToString()
        {
            return string.Format("File-{0}: {1}", Index, Text);
        }
    }
}
