using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WinRecs.Updater.Model;
using Xunit;

namespace WinRecsUpdater.Tests
{
    public class UpdateRunTests
    {
        [Fact]
        public void CreateModeRunInstallsTheNewerScriptsAndUploadsThePackages()
        {
            using (var server = new StandIn())
            {
                var dir = TestFiles.NewFolder();
                var settings = TestFiles.Write(dir, "Quiet.xml", "<settings><add key=\"ServerName\" value=\"SQL01\"/><add key=\"DatabaseName\" value=\"WR3\"/>"
                    + "<add key=\"Authentication\" value=\"SqlServer\"/><add key=\"UserName\" value=\"sa\"/><add key=\"Password\" value=\"secret\"/></settings>");
                // Relative, as an absolute path here starts with '/' like a switch.
                var scripts = TestFiles.ScriptFolder(Path.GetRandomFileName());
                var model = new QuietWizardModel(settings, new[] { "/quiet", settings, "/ServerName", server.ServerName, "/Create", "true", "/ScriptDirectory", scripts });

                Assert.Equal(new Version(2017, 3, 337, 1), model.UpdateVersion);

                var progress = Run(model.GetDatabaseUpdater());

                Assert.All(progress, e => Assert.Null(e.Exception));
                Assert.Equal(100, progress.Last().ProgressPercentage);
                var expected = new List<string> { "create database [WR3]" };
                expected.AddRange(Installed("2017.3.336.1", "create table T (A int)", "insert T values (1)"));
                expected.AddRange(Installed("2017.3.336.2", "update T set A = 2"));
                expected.AddRange(Installed("2017.3.337.1", "update T set A = 3"));
                // Each of the four packages is inserted with its ID and with the update version
                // cut to three parts, 2017.3.337.
                foreach (var id in new[] { "wrclient", "autobatch", "hl7listener", "hl7queue" })
                    expected.AddRange(new[] { "insert into W3_ImageData", "@ID = " + id, "@Version = 2017.3.337", "@ImageData = (22 bytes)" });
                TestFiles.AssertInOrder(server.Journal, expected.ToArray());
            }
        }

        [Fact]
        public void RunOnADatabaseWithoutAVersionFailsAndInstallsNothing()
        {
            using (var server = new StandIn())
            {
                var model = new WizardModel { ServerName = server.ServerName, DatabaseName = "WR3", Authentication = AuthenticationType.SqlServer, UserName = "sa", Password = "secret" };

                var progress = Run(model.GetDatabaseUpdater());

                // Progress of -1 marks the failure. The journal shows that the version was queried
                // but no log row was written and no package was uploaded.
                Assert.Equal(-1, progress.Last().ProgressPercentage);
                Assert.NotNull(progress.Last().Exception);
                Assert.Contains("select Version from W3_Version", server.Journal);
                Assert.DoesNotContain("DBUpdatelog", server.Journal);
                Assert.DoesNotContain("W3_ImageData", server.Journal);
            }
        }

        /// <summary>
        /// Handlers add to the list as events arrive, and the list is returned once Run returns, so
        /// it holds what Run raised before returning.
        /// </summary>
        internal static List<UpdaterProgressChangedEventArgs> Run(IDatabaseUpdater updater)
        {
            var progress = new List<UpdaterProgressChangedEventArgs>();
            updater.ProgressChanged += (sender, e) => progress.Add(e);
            updater.Run();
            return progress;
        }

        /// <summary>
        /// A file's batches, then its log row and the version update, both carrying its version.
        /// </summary>
        internal static IEnumerable<string> Installed(string version, params string[] batches)
        {
            // For example, Installed("2017.3.336.2", "update T set A = 2") yields the update, the
            // log insert, its @version, the W3_Version update, its @version again and commit
            // transaction.
            return batches.Concat(new[] { "insert into DBUpdatelog", "@version = " + version, "update W3_Version", "@version = " + version, "commit transaction" });
        }
    }
}
