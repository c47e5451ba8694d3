/*
 * Decides, from an installed-version query and an update-version query, whether installation may
 * go ahead.
 */
namespace WinRecs.Updater.Model
{
	public interface IInstallabilityChecker
	{
		bool CanInstall(IVersionQuery installedVersionQuery, IVersionQuery updateVersionQuery);
	}
}
