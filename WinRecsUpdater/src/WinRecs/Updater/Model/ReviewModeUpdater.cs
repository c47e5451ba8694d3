/*
 * A simulated updater that does no database work. It raises up to 20 progress events, 5% apart
 * with 250 ms between them. Given errorAtPercent, it raises one error event at the first step that
 * reaches that percent, then stops. For example, 30 gives 5% through 25% and then an error.
 */
using System;
using System.Threading;

namespace WinRecs.Updater.Model
{
	public class ReviewModeUpdater : IDatabaseUpdater
	{
		/// <summary>
		/// int.MaxValue means no step ever reaches the error threshold.
		/// </summary>
		private int errorAtPercent = int.MaxValue;
		private bool isError;

		public event UpdaterProgressChangedEventHandler ProgressChanged;

		public ReviewModeUpdater()
		{
		}

		public ReviewModeUpdater(int errorAtPercent)
		{
			this.errorAtPercent = errorAtPercent;
		}

		public Version InstalledVersion { get; set; }

		public void Run()
		{
			for (int iteration = 1; iteration <= 20; iteration++)
			{
				int percent = iteration * 5;
				isError = percent >= errorAtPercent;
				OnProgressChanged(percent);
				if (isError)
					break;
				Thread.Sleep(250);
			}
		}

		private void OnProgressChanged(int percentDone)
		{
			UpdaterProgressChangedEventArgs args;
			if (isError)
			{
				args = new UpdaterProgressChangedEventArgs(new Exception("Error"), "Error.");
			}
			else
			{
				args = new UpdaterProgressChangedEventArgs(percentDone, $"Review mode {percentDone}% done.");
			}
			ProgressChanged?.Invoke(this, args);
		}
	}
}
