/*
 * Source of new database connections; the callers shown dispose each connection they get.
 */
using System.Data;

namespace WinRecs.Updater.Tasks
{
	public interface IDbConnector
	{
		IDbConnection CreateConnection();
	}
}
