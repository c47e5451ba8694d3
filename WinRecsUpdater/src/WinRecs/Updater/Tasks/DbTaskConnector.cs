/*
 * Builds SQL Server connections from a stored connection string and returns each one already
 * opened, ready for commands; the caller owns it and disposes it.
 */
using System.Data;
using System.Data.SqlClient;

namespace WinRecs.Updater.Tasks
{
  public class DbTaskConnector: IDbConnector
  {
    private readonly string connectionString;

    public DbTaskConnector(string connectionString)
    {
      this.connectionString = connectionString;
    }

    public IDbConnection CreateConnection()
    {
      var connection = new SqlConnection(this.connectionString);
      connection.Open();
      return connection;
    }
  }
}
