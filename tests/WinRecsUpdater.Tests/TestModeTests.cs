using System;
using System.IO;
using System.Linq;
using WinRecs.Updater.Model;
using Xunit;

namespace WinRecsUpdater.Tests
{
    public class TestModeTests
    {
        [Fact]
        public void TestFileBuildsTheScenarioAndTheRunInstallsItsFolder()
        {
            using (var server = new StandIn())
            {
                var dir = TestFiles.NewFolder();
                // The scripts sit in a folder beside the test file and named like it, as nothing
                // else points the model to them.
                TestFiles.ScriptFolder(Path.Combine(dir, "Scenario"));
                var testFile = TestFiles.Write(dir, "Scenario.xml", @"<test>
  <add key=""TestName"" value=""T1""/>
  <add key=""DatabaseVersion"" value=""2017.3.335.0""/>
  <add key=""CreateVersionTable"" value=""true""/>
  <add key=""VersionTableSchema"" value=""New""/>
  <setup><![CDATA[
create table TRAC_CurrentLogIn (ID int)
GO
insert TRAC_CurrentLogIn values (1)
]]></setup>
</test>");
                var model = new TestWizardModel(testFile) { ServerName = server.ServerName, Authentication = AuthenticationType.SqlServer, UserName = "sa", Password = "secret" };
                model.SetCreateNewDatabaseMode(true);

                model.DetermineStartingDatabaseVersion();

                // The database name is TEST_WR3DBU_ followed by the TestName T1. The setup text is
                // sent as two batches split at GO, after the 335 version row and the audit table.
                TestFiles.AssertInOrder(server.Journal,
                    "drop database [TEST_WR3DBU_T1]", "create database [TEST_WR3DBU_T1]", "create table dbo.W3_Version",
                    "INSERT [dbo].[W3_Version]", "335", "CREATE TABLE [dbo].[AUD_DatabaseUpdate]",
                    "create table TRAC_CurrentLogIn (ID int)", "insert TRAC_CurrentLogIn values (1)");
                Assert.Equal(new Version(2017, 0, 0, 0), model.StartingDatabaseVersion);
                // The update version comes from the newest script: folder 2017.03.337 with file
                // 01.sql gives 2017.3.337.1.
                Assert.Equal(new Version(2017, 3, 337, 1), model.UpdateVersion);

                var progress = UpdateRunTests.Run(model.GetDatabaseUpdater());

                Assert.Equal(100, progress.Last().ProgressPercentage);
                TestFiles.AssertInOrder(server.Journal, UpdateRunTests.Installed("2017.3.336.1", "create table T (A int)", "insert T values (1)")
                    .Concat(UpdateRunTests.Installed("2017.3.336.2", "update T set A = 2"))
                    .Concat(UpdateRunTests.Installed("2017.3.337.1", "update T set A = 3")).ToArray());
            }
        }
    }
}
