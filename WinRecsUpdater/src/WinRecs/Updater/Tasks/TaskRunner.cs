/*
 * Runs a collection of tasks in order and converts their progress into an overall percentage. Run
 * first sums every task's progress cost, then runs the tasks one at a time. It subscribes to each
 * task's progress events only while that task runs and stops at the first task whose notifier is
 * in the error state. The percentage is the finished tasks' costs plus the running task's current
 * value, divided by the total cost.
 */
using System;
using WinRecs.Updater.Model;

namespace WinRecs.Updater.Tasks
{
	public class TaskRunner : ITaskRunner
	{
		public event EventHandler<UpdaterProgressChangedEventArgs> ProgressChanged;

		private ITask CurrentTask { get; set; }

		/// <summary>
		/// These totals are never reset, so a second Run on the same runner adds to the earlier
		/// values.
		/// </summary>
		private int totalTaskCost;
		private int finishedTasksValue;
		private int progressingTaskValue;

		public void Run(ITaskCollection tasks)
		{
			CalcuateTaskCost(tasks);
			RunTasks(tasks);
		}

		private void CalcuateTaskCost(ITaskCollection tasks)
		{
			foreach (var currentTask in tasks)
			{
				var pn = currentTask.ProgressNotifier;
				totalTaskCost += pn.ProgressCost;
			}
		}

		private void RunTasks(ITaskCollection tasks)
		{
			foreach (var task in tasks)
			{
				if (!this.RunTask(task))
					return;
			}
		}

		private bool RunTask(ITask task)
		{
			SetCurrentTask(task);
			SubscribeNotifications();
			OnStartingTask();
			RunTask();
			// Failure is judged from the notifier's error state. A job that reports failure
			// without throwing still halts the sequence.
			var isError = IsError();
			// A failed task adds nothing to finishedTasksValue and raises no "Finished" event.
			if (!isError) OnFinishedTask();
			UnsubscribeNotifications();
			SetCurrentTask(null);
			return !isError;
		}

		private bool IsError()
		{
			return CurrentTask.ProgressNotifier.IsError;
		}

		private void SetCurrentTask(ITask task)
		{
			CurrentTask = task;
		}

		private void SubscribeNotifications()
		{
			CurrentTask.ProgressChanged += Notifier_ProgressChanged;
		}

		private void UnsubscribeNotifications()
		{
			CurrentTask.ProgressChanged -= Notifier_ProgressChanged;
		}

		private void RunTask()
		{
			CurrentTask.Run();
		}

		private void OnStartingTask()
		{
			this.progressingTaskValue = 0;
			this.OnProgressChanged(new UpdaterProgressChangedEventArgs(this.CalculatePercentDone(), $"Starting {this.CurrentTask}"));
		}

		private void OnFinishedTask()
		{
			this.progressingTaskValue = 0;
			this.finishedTasksValue += this.CurrentTask.ProgressNotifier.ProgressCost;
			this.OnProgressChanged(new UpdaterProgressChangedEventArgs(this.CalculatePercentDone(), $"Finished {this.CurrentTask}"));
		}

		private void Notifier_ProgressChanged(object sender, TaskProgressChangedEventArgs e)
		{
			UpdaterProgressChangedEventArgs args;
			// An error sets the task value to -1, so an error without an exception is reported
			// with a percentage slightly below the finished total.
			this.progressingTaskValue = e.ProgressValue;
			if (e.IsException)
			{
				args = new UpdaterProgressChangedEventArgs(e.Exception, e.ProgressMessage);
			}
			else
			{
				args = new UpdaterProgressChangedEventArgs(CalculatePercentDone(), e.ProgressMessage);
			}
			OnProgressChanged(args);
		}

		private int TotalProgress()
		{
			return finishedTasksValue + progressingTaskValue;
		}

		private int CalculatePercentDone()
		{
			// Converting to double avoids integer division. For example, a total cost of 40,
			// finished costs of 20 and a running value of 6 give 26 / 40, which is 65%.
			double doubleTotalCost = totalTaskCost;
			return (int)Math.Round((TotalProgress() / doubleTotalCost) * 100d);
		}

		private void OnProgressChanged(UpdaterProgressChangedEventArgs e)
		{
			ProgressChanged?.Invoke(this, e);
		}
	}
}
