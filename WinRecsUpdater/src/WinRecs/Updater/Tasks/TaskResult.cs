/*
 * The immutable outcome of a task: its name, a success flag and a status message, created only
 * through the Pass and Fail factories. Failing with an exception uses a private subclass that
 * keeps the exception and takes its message as the status.
 */
using System;

namespace WinRecs.Updater.Tasks
{
	public class TaskResult : ITaskResult
	{
		private class ExceptionTaskResult : TaskResult
		{
			public Exception Exception { get; }

			public ExceptionTaskResult(string name, bool success, Exception x)
				: base(name, success, x.Message)
			{
				Exception = x;
			}
		}

		public static ITaskResult Pass(ITask task)
		{
			// A pass carries an empty status message.
			return new TaskResult(task.Name, true, "");
		}

		public static ITaskResult Fail(ITask task, string message)
		{
			return new TaskResult(task.Name, false, message);
		}

		public static ITaskResult Fail(ITask task, Exception x)
		{
			return new ExceptionTaskResult(task.Name, false, x);
		}

		private TaskResult(string name, bool success, string message)
		{
			Name = name;
			IsSuccessful = success;
			StatusMessage = message;
		}

		public string Name { get; }

		public bool IsSuccessful { get; }

		public string StatusMessage { get; }
	}
}
