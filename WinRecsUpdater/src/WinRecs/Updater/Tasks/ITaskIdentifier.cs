/*
 * Read-only identity of a task: an id, a display name and a description.
 */
namespace WinRecs.Updater.Tasks
{

	public interface ITaskIdentifier
	{
		string Id
		{
			get;
		}

		string Name
		{
			get;
		}

		string Description
		{
			get;
		}
	}
}
