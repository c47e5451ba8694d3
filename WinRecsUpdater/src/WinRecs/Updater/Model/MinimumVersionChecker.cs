/*
 * A task job that stops the run when the installed version is below the required minimum: it logs,
 * reports to the notifier and throws an ApplicationException. An installed version of exactly
 * 2017.0.0.0 is logged as a new database and skips the comparison.
 */
using System;
using LORLANIX.Utils.Logging;
using LORLANIX.Zipper;
using WinRecs.Updater.Tasks;

namespace WinRecs.Updater.Model
{
	public class MinimumVersionChecker : ITaskJob
	{
		private readonly IVersionQuery minimumVersionQuery;
		private readonly IVersionQuery installedVersionQuery;

		public MinimumVersionChecker(IVersionQuery minimumVersionQuery, IVersionQuery installedVersionQuery)
		{
			this.minimumVersionQuery = minimumVersionQuery;
			this.installedVersionQuery = installedVersionQuery;
		}

		public void Run(ITaskProgressNotifier notifier)
		{
			var installedVersion = installedVersionQuery.GetVersion();
			var minimumVersion = minimumVersionQuery.GetVersion();

		    // The new-database value returns before the minimum comparison, so that value can
		    // never fail this check.
		    if (installedVersion == new Version(2017, 0, 0, 0))
		    {
		        Log.Header("New database version.");
		        return;
		    }

		    if (installedVersion < minimumVersion)
			{
				// The :000 format pads the build number, so build 7 prints as "007".
				string message = $"The installed version of WinRecs must be at least {minimumVersion.ToReleaseString()} build {minimumVersion.Build:000} to run this updater.";
				Log.Error(message);
				ApplicationException x = new ApplicationException(message);
				notifier.NotifyFailed(x);
				throw x;
			}
		}
	}
}
