/*
 * Contract for a runnable updater whose progress events carry a percentage, a message and possibly
 * an exception.
 */
namespace WinRecs.Updater.Model
{
	public delegate void UpdaterProgressChangedEventHandler(object sender, UpdaterProgressChangedEventArgs args);

	public interface IDatabaseUpdater
	{
		event UpdaterProgressChangedEventHandler ProgressChanged;

		void Run();
	}
}
