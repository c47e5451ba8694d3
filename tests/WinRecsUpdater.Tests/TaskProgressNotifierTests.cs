/*
 * Checks a task's own progress notifier: repeated progress calls climb by a fixed step and stop at
 * a ceiling, and once failed it ignores later calls.
 */
using System;
using System.Collections.Generic;
using WinRecs.Updater.Tasks;
using Xunit;

namespace WinRecsUpdater.Tests
{
    public class TaskProgressNotifierTests
    {
        [Fact]
        public void ProgressRisesByTheIncrementAndHoldsAtTheCost()
        {
            var notifier = new TaskProgressNotifier(20, 5);
            var values = new List<int>();
            notifier.ProgressChanged += (sender, e) => values.Add(e.ProgressValue);

            for (var step = 0; step < 5; step++)
                notifier.NotifyProgress("step");

            // With 20 and 5, the five calls give 5, 10, 15 and 20, and then 20 again, so the fifth
            // step is held at 20.
            Assert.Equal(new[] { 5, 10, 15, 20, 20 }, values);
        }

        [Fact]
        public void FailureHoldsTheErrorState()
        {
            var notifier = new TaskProgressNotifier(20, 5);
            var x = new Exception("broken");

            notifier.NotifyFailed(x, "failed");
            notifier.NotifyProgress("later");
            notifier.NotifyMessage("later");

            Assert.True(notifier.IsError);
            Assert.Equal(-1, notifier.ProgressValue);
            Assert.Equal("failed", notifier.ProgressMessage);
            Assert.Same(x, notifier.Exception);
        }
    }
}
