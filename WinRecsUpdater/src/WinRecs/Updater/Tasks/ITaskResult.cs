/*
 * Outcome of one named task: whether it succeeded, plus a status message.
 */
namespace WinRecs.Updater.Tasks
{

	public interface ITaskResult
	{
		string Name
		{
			get;
		}

		bool IsSuccessful
		{
			get;
		}

		string StatusMessage
		{
			get;
		}
	}
}
