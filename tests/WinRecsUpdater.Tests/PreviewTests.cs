/*
 * Checks the progress that the simulated updaters report: a full preview run, and a run stopped by
 * a simulated error.
 */
using System.Linq;
using WinRecs.Updater.Model;
using Xunit;

namespace WinRecsUpdater.Tests
{
    public class PreviewTests
    {
        [Fact]
        public void PreviewSimulatesTheRunInStepsOfFive()
        {
            var model = new PreviewWizardModel();

            var progress = UpdateRunTests.Run(model.GetDatabaseUpdater());

            // Range(1, 20) times 5 gives 5, 10, …, 100, so twenty steps of five end at 100.
            Assert.Equal(Enumerable.Range(1, 20).Select(i => i * 5), progress.Select(e => e.ProgressPercentage));
            Assert.EndsWith("- PREVIEW MODE", model.WizardCaption);
        }

        [Fact]
        public void SimulatedErrorStopsTheRunThere()
        {
            var progress = UpdateRunTests.Run(new ReviewModeUpdater(15));

            // The run reports 5 and 10, then -1 with an exception where 15 would be, and nothing
            // after it.
            Assert.Equal(new[] { 5, 10, -1 }, progress.Select(e => e.ProgressPercentage));
            Assert.NotNull(progress.Last().Exception);
        }
    }
}
