/*
 * Builds QuietWizardModel from a settings file written for the test plus "/Key value" pairs, and
 * checks the settings that result. It also checks that an empty server name stops construction.
 */
using System;
using WinRecs.Updater.Model;
using Xunit;

namespace WinRecsUpdater.Tests
{
    public class QuietModeTests
    {
        [Fact]
        public void CommandLinePairsOverrideTheSettingsFile()
        {
            var settings = TestFiles.Write(TestFiles.NewFolder(), "Quiet.xml",
                "<settings><add key=\"ServerName\" value=\"SQL01\"/><add key=\"DatabaseName\" value=\"WR3\"/><add key=\"NoPrompt\" value=\"true\"/></settings>");

            // /ServerName overrides the file's SQL01. DatabaseName and NoPrompt keep the file's
            // values.
            var model = new QuietWizardModel(settings, new[] { "/ServerName", "SQL02", "/Create", "true" });

            Assert.Equal("SQL02", model.ServerName);
            Assert.Equal("WR3", model.DatabaseName);
            // Authentication is set neither in the file nor by the pairs, so this is its default.
            Assert.Equal(AuthenticationType.Lorlanix, model.Authentication);
            Assert.True(model.NoPrompt);
            Assert.True(model.IsCreateNewDatabaseMode);
            // "/Create true" turns on create-new-database mode, whose starting version is
            // 2017.0.0.0.
            Assert.Equal(new Version(2017, 0, 0, 0), model.StartingDatabaseVersion);
        }

        [Fact]
        public void AnEmptyServerNameFailsTheStart()
        {
            var settings = TestFiles.Write(TestFiles.NewFolder(), "Quiet.xml", "<settings><add key=\"ServerName\" value=\"\"/></settings>");

            // The failure comes from the constructor itself, before any step runs.
            Assert.Throws<InvalidOperationException>(() => new QuietWizardModel(settings, new string[0]));
        }
    }
}
