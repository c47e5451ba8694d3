/*
 * Checks InstallabilityChecker.CanInstall, with both versions supplied by FixedVersion, a version
 * query that returns one parsed version.
 */
using System;
using WinRecs.Updater.Model;
using Xunit;

namespace WinRecsUpdater.Tests
{
    public class InstallabilityCheckerTests
    {
        /// <summary>
        /// By these rows, a newer update installs, except over the same build at revision 0: 336.0
        /// to 336.1 is refused. An equal or older update is refused too.
        /// </summary>
        [Theory]
        [InlineData("2017.3.335.0", "2017.3.336.1", true)]
        [InlineData("2017.3.336.1", "2017.3.336.2", true)]
        [InlineData("2017.3.336.0", "2017.3.336.1", false)]
        [InlineData("2017.3.336.1", "2017.3.336.1", false)]
        [InlineData("2017.3.336.2", "2017.3.336.1", false)]
        public void InstallsOnlyOverAnOlderVersion(string installed, string update, bool canInstall)
        {
            Assert.Equal(canInstall, new InstallabilityChecker().CanInstall(new FixedVersion(installed), new FixedVersion(update)));
        }
    }

    internal class FixedVersion : IVersionQuery
    {
        private readonly Version version;

        public FixedVersion(string version)
        {
            // new Version(string) throws on a malformed string. "2017.3.336.1" gives four parts.
            this.version = new Version(version);
        }

        public Version GetVersion()
        {
            return this.version;
        }
    }
}
