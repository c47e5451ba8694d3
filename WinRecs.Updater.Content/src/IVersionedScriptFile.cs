/*
 * A script file that also carries its full version, together with the release and build derived
 * from that version.
 */
using LORLANIX.Zipper;
using System;

namespace WinRecs.Updater.Content
{
    public interface IVersionedScriptFile : IScriptFile, IComparable<IVersionedScriptFile>
    {
        Version Version { get; }
        Version Release { get; }
        Version Build { get; }
    }
}
