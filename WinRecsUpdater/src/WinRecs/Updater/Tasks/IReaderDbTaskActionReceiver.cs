/*
 * Receives a reader-based database job and acts on it through PerformAction.
 */
namespace WinRecs.Updater.Tasks
{
	public interface IReaderDbTaskActionReceiver
	{
		void PerformAction(IReaderDbTaskJob task);
	}
}
