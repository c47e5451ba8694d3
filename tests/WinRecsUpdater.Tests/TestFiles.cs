using System;
using System.IO;
using Stubs;
using Xunit;

// The simple update tasks share one static notifier, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WinRecsUpdater.Tests
{
    /// <summary>
    /// Writes the files the tests read into a new temp folder.
    /// </summary>
    internal static class TestFiles
    {
        public static string NewFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Write(string dir, string name, string text)
        {
            var path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Two builds above 2017.3.335: build 336 with two files, the first of them two GO batches,
        /// and build 337 with one; a file that names no build is no script.
        /// </summary>
        public static string ScriptFolder(string dir = null)
        {
            dir = dir ?? NewFolder();
            Write(dir, "2017.03.336/01.sql", "\ncreate table T (A int)\ngo\ninsert T values (1)\nGO\n");
            Write(dir, "2017.03.336/02.sql", "update T set A = 2");
            Write(dir, "2017.03.337/01.sql", "update T set A = 3");
            Write(dir, "readme.txt", "no script");
            return dir;
        }

        /// <summary>
        /// Each part must follow the one before it in the text.
        /// </summary>
        public static void AssertInOrder(string text, params string[] parts)
        {
            var position = 0;
            foreach (var part in parts)
            {
                var found = text.IndexOf(part, position, StringComparison.Ordinal);
                Assert.True(found >= 0, $"\"{part}\" does not follow in:\n{text.Substring(position)}");
                position = found + part.Length;
            }
        }
    }

    /// <summary>
    /// The SQL Server stand-in on a free port, and its journal.
    /// </summary>
    internal sealed class StandIn : IDisposable
    {
        private readonly StringWriter journal = new StringWriter();
        private readonly SqlServerStandIn server;

        public StandIn()
        {
            this.server = new SqlServerStandIn(0, this.journal);
            this.server.Start();
        }

        public string ServerName => $"127.0.0.1,{this.server.Port}";

        public string Journal => this.journal.ToString();

        public void Dispose()
        {
            this.server.Dispose();
        }
    }
}
