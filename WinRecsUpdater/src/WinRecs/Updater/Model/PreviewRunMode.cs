/*
 * A RunMode subtype that adds nothing beyond an empty public constructor.
 */
namespace WinRecs.Updater.Model
{
	public class PreviewRunMode : RunMode
	{
		public PreviewRunMode()
		{
		}
	}
}
