/*
 * Read-only progress snapshot: error and exception flags, the exception itself, cost, value,
 * increment and the current message.
 */
namespace WinRecs.Updater.Tasks
{
	using System;

	public interface ITaskProgressState
	{
		bool IsError
		{
			get;
		}

		bool IsException
		{
			get;
		}

		Exception Exception
		{
			get;
		}

		int ProgressCost
		{
			get;
		}

		int ProgressValue
		{
			get;
		}

		string ProgressMessage
		{
			get;
		}

		int ProgressIncrement
		{
			get;
		}
	}
}
