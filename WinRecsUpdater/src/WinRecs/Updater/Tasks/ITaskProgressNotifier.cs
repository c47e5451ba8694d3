/*
 * Reports a task's lifecycle: its start and finish, progress and plain messages, and failures
 * given as an exception, a message, a task, or a combination of these. It also exposes its current
 * state and raises ProgressChanged.
 */
namespace WinRecs.Updater.Tasks
{
	using System;

	public interface ITaskProgressNotifier : ITaskProgressState
	{
		event EventHandler<TaskProgressChangedEventArgs> ProgressChanged;

		void NotifyStarted(Task task);

		void NotifyFinished(Task task);

		void NotifyProgress(string messsage);

		void NotifyMessage(string messsage);

		void NotifyFailed(Exception x);

		void NotifyFailed(Exception x, string message);

		void NotifyFailed(Exception x, Task task);

		void NotifyFailed(Task task);

		void NotifyFailed(string message);
	}
}
