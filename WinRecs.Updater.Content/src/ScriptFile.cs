/*
 * Wraps a part key, which the constructor rejects when null, and orders script files by that key.
 */
using LORLANIX.Zipper;
using System;

namespace WinRecs.Updater.Content
{
    public class ScriptFile : IScriptFile
    {
        public ScriptFile(PartKey partKey)
        {
            CheckParams(partKey);
            PartKey = partKey;
        }
        public PartKey PartKey
        {
            get;
        }

        private static void CheckParams(PartKey partKey)
        {
            if (partKey == null)
            {
                throw new ArgumentNullException("partKey");
            }
        }

        /// <summary>
        /// A null other sorts before this file (returns 1). Otherwise ordering is left entirely to
        /// PartKey.CompareTo.
        /// </summary>
        public int CompareTo(IScriptFile other)
        {
            if (other == null)
            {
                return 1;
            }
            return PartKey.CompareTo(other.PartKey);
        }
    }
}
