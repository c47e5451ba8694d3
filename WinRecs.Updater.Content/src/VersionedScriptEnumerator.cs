/*
 * Adds version structure to a plain ScriptEnumerator. At construction its Initializer groups part
 * keys by the build read from each key and numbers the keys in each group to form full script
 * versions. It also records the distinct releases and builds. Queries read these snapshots, while
 * script text is loaded lazily through the wrapped enumerator only when Scripts is enumerated.
 * GetScriptFilesFiltered picks the files still to run after a caller's current version.
 */
using LORLANIX.Zipper;  //version extensions
using System;
using System.Collections.Generic;
using System.Linq;

namespace WinRecs.Updater.Content
{
    public class VersionedScriptEnumerator : IVersionedScriptEnumerator
    {
        private readonly ScriptEnumerator scriptEnumerator;
        private readonly IEnumerable<Version> releases;
        private readonly IEnumerable<Version> builds;
        private readonly IEnumerable<VersionedScriptFile> files;

        public VersionedScriptEnumerator(ScriptEnumerator scriptEnumerator)
        {
            this.scriptEnumerator = scriptEnumerator;

            var initializer = new Initializer();
            initializer.Initialize(scriptEnumerator);
            releases = initializer.Releases;
            builds = initializer.Builds;
            files = initializer.Files;
        }
        public IEnumerable<Version> Versions
        {
            get
            {
                // Projected and sorted anew on every access, so each read allocates a new array.
                return Sorted(ScriptFiles().Select(f => f.Version));
            }
        }

        public IEnumerable<Version> Builds()
        {
            return builds;
        }

        public IEnumerable<Version> Builds(Version release)
        {
            var query = release.ToRelease();
            return Sorted(Builds().Where(b => b.ReleaseEquals(query)));
        }

        public Version GetMaxScriptVersion()
        {
            // Max returns null for an empty sequence of reference types, so an enumerator with no
            // versioned files reports 0.0.
            return ScriptFiles().Max()?.Version ?? new Version(0, 0);
        }
        public IEnumerable<Version> Releases()
        {
            return releases;
        }
        public IEnumerable<VersionedScriptFile> ScriptFiles()
        {
            return files;
        }
        public IEnumerable<VersionedScriptFile> ScriptFilesNewerThan(Version query)
        {
            return Sorted(ScriptFiles().Where(f => f.Version > query));
        }
        /// <summary>
        /// A null currentVersion, or one with Major 0 or below, yields every file's scripts. Each
        /// file's entries are yielded in full before the next file starts.
        /// </summary>
        public IEnumerable<VersionedScriptEntry> Scripts(Version currentVersion = null)
        {
            foreach (var file in GetScriptFilesFiltered(currentVersion))
            {
                foreach (var entry in Scripts(file))
                {
                    yield return entry;
                }
            }
        }
        public IEnumerable<VersionedScriptEntry> Scripts(VersionedScriptFile file)
        {
            foreach (var script in scriptEnumerator.Scripts(file))
            {
                yield return new VersionedScriptEntry(file.Version, script);
            }
        }
        protected static T[] Sorted<T>(IEnumerable<T> items)
        {
            var result = items.ToArray();
            Array.Sort(result);
            return result;
        }

        private IEnumerable<VersionedScriptFile> GetScriptFilesFiltered(Version query)
        {
            // Convert enumerable to array so that we can take a snapshot.
            var files = ScriptFiles().ToArray();
            // Note: "filter nothing" iff query == null || query.Major <= 0
            if (query == null || query.Major <= 0)
            {
                return files;
            }
            return Sorted(files.Select(f => new { f, build = f.Version.ToBuild() })
                .Select(b => new { b, revision = b.f.Version })
                .Select(b => new { b, omitrevision = -1 == query.Revision })
                .Where(b =>
                    (b.omitrevision && b.b.b.build > query) ||
                    (!b.omitrevision && b.b.revision > query)
                )
                .Select(b => b.b.b.f));
        }

        /// <summary>
        /// Runs once per enumerator and derives all version data from the wrapped enumerator's
        /// keys, which are already sorted.
        /// </summary>
        private class Initializer
        {
            internal IEnumerable<Version> Releases
            {
                get; private set;
            }

            internal IEnumerable<Version> Builds
            {
                get; private set;
            }

            internal IEnumerable<PartKey> Keys
            {
                get; private set;
            }
            internal IEnumerable<VersionedScriptFile> Files
            {
                get; private set;
            }

            public Initializer()
            { /* no-op */ }

            internal void Initialize(ScriptEnumerator scriptEnumerator)
            {
                var releases = new HashSet<Version>();
                var builds = new HashSet<Version>();
                var files = new List<VersionedScriptFile>();
                // Keys with no readable build are skipped below, so those files never become
                // versioned files or appear in any list here.
                var keys = scriptEnumerator.Keys;

                // first group by build number
                foreach (var buildGroup in keys
                    .Select(part => new { part, build = part.GetWinRecsBuild() })
                    .Where(b => b.build != null)
                    .GroupBy(b => b.build, b => b.part))
                {
                    var release = buildGroup.Key.ToRelease();
                    var build = buildGroup.Key;
                    // Hash sets keep each release and each build once, however many groups produce
                    // it.
                    releases.Add(release);
                    builds.Add(build);
                    // Now order the group by zip file name to take into account zip file naming conventions
                    var ordered = Sorted(buildGroup);
                    // Positions are 1-based. For a group holding keys a, b and c in sorted order,
                    // ToRevision receives 1, 2 and 3. A file's version therefore depends on how
                    // its key sorts among keys with the same build.
                    ordered.Each((item, index) =>
                    {
                        var revision = build.ToRevision(index + 1);
                        var f = new VersionedScriptFile(item, revision);
                        files.Add(f);
                    });
                }

                // Sorted once here; Releases() and Builds() return these arrays directly.
                Releases = Sorted(releases);
                Builds = Sorted(builds);
                Keys = keys;
                Files = Sorted(files);
            }
        }
    }
}
