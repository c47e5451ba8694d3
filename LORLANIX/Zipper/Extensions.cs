/*
 * Helpers for version numbers, an indexed loop and stream copying. The version helpers cut a
 * Version down to its release (Major.Minor) or build (Major.Minor.Build), attach a revision,
 * compare releases and format the two string forms.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace LORLANIX.Zipper
{
    public static class VersionExtensions
    {
        /// <summary>
        /// Version(int, int) leaves Build and Revision undefined (-1), so 2017.3.336.1 becomes
        /// 2017.3.
        /// </summary>
        public static Version ToRelease(this Version version) => new Version(version.Major, version.Minor);

        public static Version ToBuild(this Version version) => new Version(version.Major, version.Minor, version.Build);

        /// <summary>
        /// Version rejects negative parts, so this throws ArgumentOutOfRangeException on a version
        /// whose Build is undefined, such as one from ToRelease.
        /// </summary>
        public static Version ToRevision(this Version version, int revision) => new Version(version.Major, version.Minor, version.Build, revision);

        public static Version ToRevision(this Version version, int build, int revision) => new Version(version.Major, version.Minor, build, revision);

        /// <summary>
        /// Only Major and Minor count, so 2017.3.336 and 2017.3.337 are the same release.
        /// </summary>
        public static bool ReleaseEquals(this Version version, Version other) => version.Major == other.Major && version.Minor == other.Minor;

        /// <summary>
        /// The FullVersion form, e.g. "2017.03".
        /// </summary>
        public static string ToReleaseString(this Version version) => $"{version.Major}.{version.Minor:00}";

        /// <summary>
        /// The W3_ImageData form, e.g. "2017.3.336".
        /// </summary>
        public static string ToBuildString(this Version version) => $"{version.Major}.{version.Minor}.{version.Build}";
    }

    public static class EnumerableExtensions
    {
        /// <summary>
        /// Calls the action for each item with its zero-based index.
        /// </summary>
        public static void Each<T>(this IEnumerable<T> items, Action<T, int> action)
        {
            // The index starts at zero and goes up by one after each call, so it follows the
            // enumeration order.
            var index = 0;
            foreach (var item in items)
            {
                action(item, index++);
            }
        }
    }

    public static class StreamExtensions
    {
        public static void CopyStream(this Stream input, Stream output)
        {
            // Copies from the input's current position to its end, and leaves both streams open.
            input.CopyTo(output);
        }
    }
}
