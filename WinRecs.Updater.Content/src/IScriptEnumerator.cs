/*
 * Contract for listing script files and for splitting one file into its numbered script batches.
 */
using System.Collections.Generic;

namespace WinRecs.Updater.Content
{
    public interface IScriptEnumerator
    {
        IEnumerable<ScriptFile> ScriptFiles();
        IEnumerable<ScriptEntry> Scripts(ScriptFile file);
    }
}
