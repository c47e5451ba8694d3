/*
 * Contract for version-aware script access: releases, builds, versioned files, the highest script
 * version, and script entries either for one file or for every file past a given version.
 */
using System;
using System.Collections.Generic;

namespace WinRecs.Updater.Content
{
    public interface IVersionedScriptEnumerator
    {
        IEnumerable<Version> Releases();
        IEnumerable<Version> Builds();
        IEnumerable<Version> Builds(Version release);
        IEnumerable<VersionedScriptFile> ScriptFiles();
        IEnumerable<VersionedScriptFile> ScriptFilesNewerThan(Version query);
        IEnumerable<Version> Versions { get; }
        Version GetMaxScriptVersion();
        IEnumerable<VersionedScriptEntry> Scripts(Version currentVersion = null);
        IEnumerable<VersionedScriptEntry> Scripts(VersionedScriptFile file);
    }
}
