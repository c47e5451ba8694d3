/*
 * A wizard page's view, which can be exposed as a WPF UserControl, with a flag saying whether it
 * is one.
 */
namespace WinRecsUpdater.ViewModels
{
	using System.Windows.Controls;

	public interface IWizardView
	{
		bool IsUserControl { get; }

		UserControl AsUserControl();
	}
}
