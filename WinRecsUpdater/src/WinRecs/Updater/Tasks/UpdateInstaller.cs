/*
 * A task job that runs the database update scripts newer than the installed version, in the order
 * the script runner returns them. It first asks InstallabilityChecker whether the update applies;
 * if not, it sends only the start and finish messages. For each script it sends a progress
 * notification, advancing the notifier by one increment, and then runs the script. Any exception
 * is logged and reported with the update version in the message but not rethrown, which leaves the
 * notifier in the error state that TaskRunner checks.
 */
using System;
using System.Linq;
using LORLANIX.Utils.Logging;
using LORLANIX.Zipper;
using WinRecs.Updater.Model;

namespace WinRecs.Updater.Tasks
{
	public class UpdateInstaller : ITaskJob
	{
		private ITaskProgressNotifier progressNotifier;
		private readonly UpdateScriptFileRunner scriptRunner;
		private readonly IVersionQuery installedVersionQuery;
		private readonly IVersionQuery updateVersionQuery;

		public UpdateInstaller(UpdateScriptFileRunner scriptRunner, IVersionQuery installedVersionQuery, IVersionQuery updateVersionQuery)
		{
			this.scriptRunner = scriptRunner;
			this.installedVersionQuery = installedVersionQuery;
			this.updateVersionQuery = updateVersionQuery;
		}

		/// <summary>
		/// Both versions are queried again on every read.
		/// </summary>
		private Version InstalledVersion => installedVersionQuery.GetVersion();

		private Version UpdateVersion => updateVersionQuery.GetVersion();

		public void Run(ITaskProgressNotifier notifier)
		{
			try
			{
				// The notifier must be stored first, because every Notify helper reads this field.
				progressNotifier = notifier;
				InstallUpdate();
			}
			catch (Exception x)
			{
				NotifyFailed(x);
			}
		}

		private void InstallUpdate()
		{
			NotifyStart();
			if (CanInstall())
			{
				UpdateWinRecsDatabase();
			}
			NotifyFinished();
		}

		private bool CanInstall()
		{
			var checker = new InstallabilityChecker();
			return checker.CanInstall(installedVersionQuery, updateVersionQuery);
		}

		private void UpdateWinRecsDatabase()
		{
			Log.Message(
				$"{nameof(DatabaseUpdater)}.{nameof(UpdateWinRecsDatabase)}(): starting to run database update scripts.");

			try
			{
				var installedVersion = installedVersionQuery.GetVersion();
				// Factory sized this task's notifier cost from the same newer-than count, so each
				// script's progress call moves the notifier one step toward that cost.
				var filesNewerThanCurrent = scriptRunner.ScriptFilesNewerThan(installedVersion);
				var count = filesNewerThanCurrent.Count();

				// The lambda runs once for each file, so an empty script set never divides by its
				// zero count.
				filesNewerThanCurrent.Each((file, index) =>
				{
					var percent = index * 80 / count;
					this.NotifyProgress(percent, file);
					scriptRunner.RunUpdateScriptFile(file);
				});
			}
			catch (Exception x)
			{
				Log.Exception(x);
				// The rethrow hands the exception back to Run, which reports it to the notifier.
				throw;
			}
		}

		private void NotifyStart()
		{
			string message = $"Beginning installation of updates for WinRecs {UpdateVersion.ToReleaseString()}";
			progressNotifier.NotifyMessage(message);
		}

		private void NotifyProgress(int percentDone, Content.VersionedScriptFile file)
		{
			// The message names this script file's version, not the overall update version.
			string message = $"Installing updates for WinRecs {file.Version.ToReleaseString()}";
			progressNotifier.NotifyProgress(message);
		}

		private void NotifyFinished()
		{
			string message = $"Finished installing updates for WinRecs {UpdateVersion.ToReleaseString()}";
			progressNotifier.NotifyMessage(message);
		}

		private void NotifyFailed()
		{
			const string FailedToFinishUpdate = "Failed to finish installing updates for WinRecs";
			string message = $"{FailedToFinishUpdate} {UpdateVersion.ToReleaseString()}";
			progressNotifier.NotifyFailed(message);
		}

		private void NotifyFailed(Exception x)
		{
			const string FailedToFinishUpdate = "Failed to finish installing updates for WinRecs";
			string message = $"{FailedToFinishUpdate} {UpdateVersion.ToReleaseString()}";
			progressNotifier.NotifyFailed(x, message);
		}
	}

}
