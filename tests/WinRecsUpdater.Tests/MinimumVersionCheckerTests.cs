/*
 * Runs MinimumVersionChecker with the installed version fixed by FixedVersion. It checks that
 * passing versions leave the notifier without an error, and that a failing version both throws and
 * records the same exception on the notifier.
 */
using System;
using WinRecs.Updater.Model;
using WinRecs.Updater.Tasks;
using Xunit;

namespace WinRecsUpdater.Tests
{
    public class MinimumVersionCheckerTests
    {
        /// <summary>
        /// 2017.0.0.0 is the starting version of a new database (see QuietModeTests), and
        /// 2017.3.335.0 is exactly the minimum.
        /// </summary>
        [Theory]
        [InlineData("2017.0.0.0")]
        [InlineData("2017.3.335.0")]
        public void NewDatabaseAndMinimumVersionPass(string installed)
        {
            var notifier = new TaskProgressNotifier(1);

            new MinimumVersionChecker(new MinimumVersionQuery(), new FixedVersion(installed)).Run(notifier);

            Assert.False(notifier.IsError);
        }

        [Fact]
        public void OlderVersionFailsAndIsReported()
        {
            var notifier = new TaskProgressNotifier(1);

            // 2017.3.334.0 is one build below the minimum.
            var x = Assert.Throws<ApplicationException>(() => new MinimumVersionChecker(new MinimumVersionQuery(), new FixedVersion("2017.3.334.0")).Run(notifier));

            Assert.Contains("at least 2017.03 build 335", x.Message);
            Assert.True(notifier.IsError);
            // The thrown exception and the one held by the notifier must be the same object.
            Assert.Same(x, notifier.Exception);
        }
    }
}
