/*
 * Checks ScriptRepository on two sources: a test folder of script files, and the embedded scripts.
 * For the folder it covers file order, splitting a file into statements, filtering by version and
 * the highest version. For the embedded scripts it covers the highest version and the single
 * script.
 */
using System;
using System.IO;
using System.Linq;
using WinRecs.Updater.Content;
using Xunit;

namespace WinRecsUpdater.Tests
{
    public class ScriptRepositoryTests
    {
        [Fact]
        public void FolderScriptsComeInVersionOrderSplitOnGo()
        {
            var dir = TestFiles.ScriptFolder();

            var scripts = new ScriptRepository().GetScriptEnumerator(dir);

            // The file versions come out in ascending order.
            Assert.Equal(new[] { "2017.3.336.1", "2017.3.336.2", "2017.3.337.1" },
                scripts.ScriptFiles().Select(f => f.Version.ToString()));
            // The first file yields two statements, without the GO separator between them.
            Assert.Equal(new[] { "create table T (A int)", "insert T values (1)" },
                scripts.Scripts(scripts.ScriptFiles().First()).Select(s => s.Text));
            // The filter is strict: 2017.3.336.1 itself is left out.
            Assert.Equal(new[] { "2017.3.336.2", "2017.3.337.1" },
                scripts.ScriptFilesNewerThan(new Version(2017, 3, 336, 1)).Select(f => f.Version.ToString()));
            // This is the highest file version, 2017.3.337.1.
            Assert.Equal(new Version(2017, 3, 337, 1), scripts.GetMaxScriptVersion());
        }

        [Fact]
        public void EmbeddedUpdatesOpenAtTheShippedBuild()
        {
            // With no folder given, the embedded scripts are read.
            var scripts = new ScriptRepository().GetScriptEnumerator();

            Assert.Equal(new Version(2017, 3, 336, 1), scripts.GetMaxScriptVersion());
            // Single() requires exactly one embedded script, and its text must begin with "--".
            Assert.StartsWith("--", scripts.Scripts().Single().Text);
        }
    }
}
