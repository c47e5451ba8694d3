/*
 * Direction of a wizard move: forward, backward, or no move.
 */
namespace WinRecsUpdater.ViewModels
{
	public enum MoveDirection
	{
		Next, Back, None
	}
}
