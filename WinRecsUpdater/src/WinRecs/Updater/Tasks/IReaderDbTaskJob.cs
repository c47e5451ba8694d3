/*
 * A database task job that exposes its results as a data reader.
 */
namespace WinRecs.Updater.Tasks
{
	using System.Data;


	public interface IReaderDbTaskJob : IDbTaskJob, ITaskJob
	{
		IDataReader Reader { get; }
	}
}
