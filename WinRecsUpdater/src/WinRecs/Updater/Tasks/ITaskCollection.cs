namespace WinRecs.Updater.Tasks
{
	using System.Collections.Generic;

	/// <summary>
	/// The tasks of one update run, in the order they run.
	/// </summary>
	public interface ITaskCollection : ICollection<ITask>
	{
	}
}
