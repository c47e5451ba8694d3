/*
 * A database task job that exposes a single scalar result, typed as object.
 */
namespace WinRecs.Updater.Tasks
{
	public interface IScalarDbTaskJob : IDbTaskJob, ITaskJob
	{
		object Scalar
		{
			get;
		}
	}
}
