/*
 * Event args that forward every progress property to the state object they wrap. They show that
 * object's values at the time they are read, not a copy taken when the event was raised.
 */
using System;

namespace WinRecs.Updater.Tasks
{
	public class TaskProgressChangedEventArgs : EventArgs, ITaskProgressState
	{
		private readonly ITaskProgressState progressState;

		public TaskProgressChangedEventArgs(ITaskProgressState progressState)
		{
			this.progressState = progressState;
		}

		public int ProgressCost => progressState.ProgressCost;

		public int ProgressValue => progressState.ProgressValue;

		public string ProgressMessage => progressState.ProgressMessage;

		public bool IsError => progressState.IsError;

		public Exception Exception => progressState.Exception;

		public bool IsException => progressState.IsException;

		public int ProgressIncrement => progressState.ProgressIncrement;
	}
}
