/*
 * Tracks one task's progress as a value from 0 up to a fixed cost, plus a message, and raises
 * ProgressChanged after every change. NotifyStarted resets the value to 0, each NotifyProgress
 * adds the increment, and NotifyFinished jumps to the cost. Any NotifyFailed sets the value to -1,
 * the error flag, and after that NotifyProgress and NotifyMessage are ignored. Every NotifyFailed
 * overload logs and ends in SetErrorState; only the overloads taking an exception record it.
 */
using LORLANIX.Utils.Logging;
using System;

namespace WinRecs.Updater.Tasks
{
	public class TaskProgressNotifier : ITaskProgressNotifier, ITaskProgressState
	{
		/// <summary>
		/// This is a single static instance with cost 1 and increment 1, so state set through it is
		/// seen by every later reader of Default.
		/// </summary>
		public static ITaskProgressNotifier Default = new TaskProgressNotifier();

		public event EventHandler<TaskProgressChangedEventArgs> ProgressChanged;

		private TaskProgressNotifier()
		{
			this.ProgressCost = 1;
			this.ProgressIncrement = 1;
			this.ProgressValue = 0;
			this.ProgressMessage = "";
		}

		public TaskProgressNotifier(int cost, int increment = 1)
		{
			this.ProgressCost = cost;
			this.ProgressIncrement = increment;
			this.ProgressValue = 0;
			this.ProgressMessage = "";
		}

		public bool IsError => ProgressValue == -1;

		public bool IsException => Exception != null;

		public Exception Exception { get; private set; }

		public int ProgressCost { get; }

		public int ProgressIncrement { get; }

		public int ProgressValue { get; private set; }

		public string ProgressMessage { get; private set; }

		public void NotifyStarted(Task task)
		{
			Log.Header($"STARTED: {task}");
			// Setting the value to 0 also clears the error flag, although any recorded Exception
			// stays set.
			this.ProgressValue = 0;
			this.ProgressMessage = $"Starting {task}";
			this.OnProgressChanged();
		}

		public void NotifyFinished(Task task)
		{
			Log.Header($"FINISHED: {task}");
			this.ProgressValue = this.ProgressCost;
			this.ProgressMessage = $"Finished {task}";
			this.OnProgressChanged();
		}

		public void NotifyProgress(string message)
		{
			if (this.IsError)
				return;
			Log.Message(message);
			// The value is compared before the increment is added, so it can pass the cost once.
			// For example, cost 20, increment 3 and value 18 give 21; the next call then clamps it
			// back to 20.
			if (this.ProgressValue < this.ProgressCost)
				this.ProgressValue += this.ProgressIncrement;
			else
				this.ProgressValue = this.ProgressCost;
			this.ProgressMessage = message;
			this.OnProgressChanged();
		}

		public void NotifyMessage(string message)
		{
			if (this.IsError)
				return;
			Log.Message(message);
			this.ProgressMessage = message;
			this.OnProgressChanged();
		}

		public void NotifyFailed(Exception x)
		{
			this.NotifyFailed(x, x.Message);
		}

		public void NotifyFailed(Exception x, Task task)
		{
			string message = $"FAILED: {task}";
			this.NotifyFailed(x, message);
		}

		public void NotifyFailed(Exception x, string message)
		{
			Log.Exception(x, message);
			Exception = x;
			this.SetErrorState(message);
		}

		public void NotifyFailed(Task task)
		{
			string message = $"FAILED: {task}";
			this.NotifyFailed(message);
		}

		public void NotifyFailed(string message)
		{
			Log.Error(message);
			SetErrorState(message);
		}

		private void SetErrorState(string message)
		{
			// -1 is the value IsError tests, and TaskRunner stops after a task whose notifier ends
			// in this state.
			this.ProgressValue = -1;
			this.ProgressMessage = message;
			this.OnProgressChanged();
		}

		private void OnProgressChanged()
		{
			this.ProgressChanged?.Invoke(this, new TaskProgressChangedEventArgs(this));
		}

	}
}
