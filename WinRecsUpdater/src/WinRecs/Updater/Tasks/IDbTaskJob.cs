namespace WinRecs.Updater.Tasks
{
	/// <summary>
	/// A job that runs one command on a fresh database connection.
	/// </summary>
	public interface IDbTaskJob : ITaskJob
	{
	}
}
