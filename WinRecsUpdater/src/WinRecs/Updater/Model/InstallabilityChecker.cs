/*
 * Decides whether an update may be installed by comparing the installed and update versions.
 * Installation is allowed only when the installed version is neither newer than nor equal to the
 * update. CanInstall stores both versions in fields that the two private checks then read, so it
 * must run before them.
 */
using LORLANIX.Utils.Logging;
using LORLANIX.Zipper;
using System;

namespace WinRecs.Updater.Model
{
	public class InstallabilityChecker : IInstallabilityChecker
	{
		private Version InstalledVersion;
		private Version UpdateVersion;

		public bool CanInstall(IVersionQuery installedVersionQuery, IVersionQuery updateVersionQuery)
		{
			InstalledVersion = installedVersionQuery.GetVersion();
			UpdateVersion = updateVersionQuery.GetVersion();
			// Both checks run only when the first returns false, because && short-circuits.
			return !IsInstalledNewer() && !IsInstalledCurrent();
		}

		private bool IsInstalledNewer()
		{
			// An installed version with no positive revision (Version reports -1 when unset) is
			// compared against UpdateVersion.ToBuild() instead, and nothing is logged on that
			// path.
			if (InstalledVersion.Revision <= 0)
				return InstalledVersion > UpdateVersion.ToBuild();
			bool isInstalledNewer = InstalledVersion > UpdateVersion;
			if (isInstalledNewer)
				Log.Error($"Installed Version ({InstalledVersion}) is newer than the Updater Version ({UpdateVersion}). Nothing to update.");
			return isInstalledNewer;
		}

		private bool IsInstalledCurrent()
		{
			if (InstalledVersion.Revision <= 0)
				return InstalledVersion == UpdateVersion.ToBuild();
			bool isInstalledCurrent = InstalledVersion == UpdateVersion;
			if (isInstalledCurrent)
				Log.Error($"Installed Version ({InstalledVersion}) is the same Updater Version ({UpdateVersion}). Nothing to update.");
			return isInstalledCurrent;
		}

	}
}
