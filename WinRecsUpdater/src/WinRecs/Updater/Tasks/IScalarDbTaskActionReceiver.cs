/*
 * Counterpart of the reader receiver, acting on jobs that yield a single scalar value.
 */
namespace WinRecs.Updater.Tasks
{
	public interface IScalarDbTaskActionReceiver
	{
		void PerformAction(IScalarDbTaskJob task);
	}
}
