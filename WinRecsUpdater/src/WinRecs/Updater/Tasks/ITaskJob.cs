/*
 * The work a task performs, reporting progress through the notifier passed to Run.
 */
namespace WinRecs.Updater.Tasks
{
	public interface ITaskJob
	{
		void Run(ITaskProgressNotifier notifier);
	}
}
