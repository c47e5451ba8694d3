/*
 * A named, runnable unit with a replaceable job and progress notifier, which raises progress
 * events.
 */
namespace WinRecs.Updater.Tasks
{
	using System;


	public interface ITask
	{
		event EventHandler<TaskProgressChangedEventArgs> ProgressChanged;

		string Name { get; }

		ITaskProgressNotifier ProgressNotifier { get; set; }

		ITaskJob Job { get; set; }

		void Run();
	}
}
