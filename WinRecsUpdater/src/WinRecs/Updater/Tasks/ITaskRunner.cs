/*
 * Runs a collection of tasks and relays their progress as updater events.
 */
using System;
using WinRecs.Updater.Model;

namespace WinRecs.Updater.Tasks
{
	public interface ITaskRunner
	{
		event EventHandler<UpdaterProgressChangedEventArgs> ProgressChanged;

		void Run(ITaskCollection tasks);
	}
}
