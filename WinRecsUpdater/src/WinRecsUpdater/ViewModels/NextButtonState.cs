/*
 * The three states of a wizard's Next button: Next, Confirm or Finish.
 */
namespace WinRecsUpdater.ViewModels
{

	public enum NextButtonState
	{
		Next, Confirm, Finish
	}
}
