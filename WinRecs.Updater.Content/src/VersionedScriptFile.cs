/*
 * A script file whose full version must agree with the build read from its part key. Release and
 * Build are derived once from that version, and ordering is by Version rather than by key.
 */
using LORLANIX.Zipper;
using System;

namespace WinRecs.Updater.Content
{
    public class VersionedScriptFile : ScriptFile, IVersionedScriptFile
    {
        public VersionedScriptFile(PartKey partKey, Version scriptVersion)
            : base(partKey)
        {
            // Runs after the base constructor, so the part key is already known to be non-null
            // here.
            CheckParams(partKey, scriptVersion);
            Version = scriptVersion;
            Release = Version.ToRelease();
            Build = Version.ToBuild();
        }

        public Version Version
        {
            get;
        }

        public Version Release
        {
            get;
        }

        public Version Build
        {
            get;
        }

        public int CompareTo(IVersionedScriptFile other)
        {
            if (other == null)
            {
                return 1;
            }
            return Version.CompareTo(other.Version);
        }

        int IComparable<IScriptFile>.CompareTo(IScriptFile other)
        {
            // A plain ScriptFile becomes null after the cast, so this file compares greater than
            // it (returns 1).
            return CompareTo(other as IVersionedScriptFile);
        }

        private static void CheckParams(PartKey partKey, Version scriptVersion)
        {
            if (scriptVersion == null)
            {
                throw new ArgumentNullException("scriptVersion");
            }
            var partBuild = partKey.GetWinRecsBuild();
            if (partBuild == null)
            {
                throw new ArgumentException("Invalid part key spec. No version found.", "partKey");
            }
            // Version's value inequality is used: the key's build must equal the build of the
            // supplied version, so a version from another build is rejected.
            if (partBuild != scriptVersion.ToBuild())
            {
                throw new ArgumentOutOfRangeException("scriptVersion", "Version does not match part key spec");
            }
        }

        public override string ToString()
        {
            return string.Format("{0} : {1}", Version, PartKey);
        }
    }
}
