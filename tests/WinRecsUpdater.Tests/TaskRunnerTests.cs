/*
 * Runs two tasks through the runner and records every overall percentage it reports. The small job
 * here just makes a set number of progress calls.
 */
using System.Collections.Generic;
using WinRecs.Updater.Tasks;
using Xunit;

namespace WinRecsUpdater.Tests
{
    public class TaskRunnerTests
    {
        [Fact]
        public void PercentagesFollowTheTasksCosts()
        {
            var tasks = new TaskCollection
            {
                new Task("A", new ProgressJob(2), new TaskProgressNotifier(2)),
                new Task("B", new ProgressJob(1), new TaskProgressNotifier(2))
            };
            var runner = new TaskRunner();
            var percentages = new List<int>();
            runner.ProgressChanged += (sender, e) => percentages.Add(e.ProgressPercentage);

            // Both notifiers take 2, so each task holds half the bar: A's two steps reach 25 and
            // 50, B's one step only reaches 75, and B's end fills the rest to 100.
            runner.Run(tasks);

            // Start, started, two steps, finished and done for A; then B's start, one step and end.
            Assert.Equal(new[] { 0, 0, 25, 50, 50, 50, 50, 50, 75, 100, 100 }, percentages);
        }

        private class ProgressJob : ITaskJob
        {
            private readonly int steps;

            public ProgressJob(int steps)
            {
                this.steps = steps;
            }

            public void Run(ITaskProgressNotifier notifier)
            {
                for (var step = 0; step < this.steps; step++)
                    notifier.NotifyProgress("step");
            }
        }
    }
}
