/*
 * A script file identified by its part key and comparable with other script files for ordering.
 */
using LORLANIX.Zipper;
using System;

namespace WinRecs.Updater.Content
{
    public interface IScriptFile : IComparable<IScriptFile>
    {
        PartKey PartKey
        {
            get;
        }
    }
}
