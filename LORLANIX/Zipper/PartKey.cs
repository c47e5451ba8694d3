using System;
using System.Text.RegularExpressions;

namespace LORLANIX.Zipper
{
    /// <summary>
    /// Names one part: a zip entry's name or a file's path. Parts order by that name.
    /// </summary>
    public class PartKey : IComparable<PartKey>
    {
        private static readonly Regex BuildPattern = new Regex(@"(\d+)\.(\d+)\.(\d+)");

        public PartKey(string name)
        {
            this.Uri = name;
        }

        /// <summary>
        /// The name exactly as given.
        /// </summary>
        public string Uri { get; }

        public static PartKey FromFileSystemPath(string path)
        {
            return new PartKey(path);
        }

        /// <summary>
        /// The last major.minor.build in the name, read left to right, so "2017.03.336/01.sql"
        /// gives 2017.3.336; null when the name holds none.
        /// </summary>
        public Version GetWinRecsBuild()
        {
            Version build = null;
            foreach (Match match in BuildPattern.Matches(this.Uri))
            {
                if (int.TryParse(match.Groups[1].Value, out var major)
                    && int.TryParse(match.Groups[2].Value, out var minor)
                    && int.TryParse(match.Groups[3].Value, out var number))
                {
                    build = new Version(major, minor, number);
                }
            }
            return build;
        }

        public int CompareTo(PartKey other)
        {
            return other == null ? 1 : string.CompareOrdinal(this.Uri, other.Uri);
        }

        public override string ToString()
        {
            return this.Uri;
        }
    }
}
