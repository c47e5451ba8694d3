/*
 * Wizard view that shows install progress as a percentage and a message, optionally flagged as an
 * error.
 */
namespace WinRecsUpdater.ViewModels
{

	public interface IInstallProgressWizardView : IWizardView
	{
		void NotifyProgress(int progressPercent, string progressMessage, bool isError = false);
	}
}
