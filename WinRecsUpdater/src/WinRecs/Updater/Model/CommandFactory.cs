/*
 * Builds commands and transactions on a single connection given at construction.
 * UpdateBatchCommand returns a command holding DatabaseConnector's version-update SQL, with no
 * parameters attached yet.
 */
namespace WinRecs.Updater.Model
{
	using System.Data;

	public partial class CommandFactory
	{
		public CommandFactory(IDbConnection connection)
		{
			this.connection = connection;
		}

		public virtual IDbCommand UpdateBatchCommand()
		{
			return CreateCommand(DatabaseConnector.QUERY_UPDATE_DATABASE_VERSION);
		}

		public IDbTransaction CreateTransaction()
		{
			// ADO.NET providers generally need the connection to be open before a transaction can
			// begin on it.
			return connection.BeginTransaction();
		}

		protected IDbConnection connection;

		/// <summary>
		/// A new command with this text on the factory's connection.
		/// </summary>
		protected IDbCommand CreateCommand(string commandText)
		{
			IDbCommand command = connection.CreateCommand();
			command.CommandText = commandText;
			return command;
		}
	}
}
