/*
 * Abstract base that runs SQL on connections from an IDbConnector and writes a new version into
 * the database. Overloads without a connection argument create their own and dispose it when done.
 * The list overload shares one connection across all its commands. Overloads that take a
 * connection leave it to the caller. Every command is built by CreateCommand.
 * UpdateDatabaseVersion and UpdateAuditTable run on the caller's connection and transaction, so
 * both writes commit or roll back with that transaction.
 */
namespace WinRecs.Updater.Model
{
	using LORLANIX.Utils.Logging;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.SqlClient;
	using WinRecs.Updater.Tasks;

	public abstract class DatabaseConnector
	{
		protected readonly IDbConnector connector;

		/// <summary>
		/// Has no where clause, so it rewrites every row of W3_Version; CommandFactory reuses this
		/// same text.
		/// </summary>
		public const string QUERY_UPDATE_DATABASE_VERSION =
"\r\nupdate W3_Version\r\nset MajorNum = @majorNum\r\n, MinorNum = @minorNum\r\n, BuildNum = @buildNum\r\n, Revision = @revision\r\n, Version = @version\r\n, FullVersion = @fullVersion\r\n, Build = @build\r\n";

		/// <summary>
		/// Adds one audit row with a new GUID id, the server's current time, user id 1 and an empty
		/// file path.
		/// </summary>
		public const string QUERY_UPDATE_AUDIT_TABLE =
"\r\ninsert into AUD_DatabaseUpdate (UpdateID, UpdateName, UpdateDescription, SystemVersion, ExecutionDate, UserID, FilePath)\r\nvalues (newid(), @UpdateName, @UpdateDescription, @SystemVersion, getdate(), 1, '')\r\n";

		public DatabaseConnector(IDbConnector connector)
		{
			this.connector = connector;
		}

		public IDbConnection CreateConnection()
		{
			return connector.CreateConnection();
		}

		public void ExecuteNonQuery(IDbConnection connection, string command)
		{
			using (IDbCommand cmd = CreateCommand(connection, command))
			{
				cmd.ExecuteNonQuery();
			}
		}

		public void ExecuteNonQuery(string command)
		{
			using (IDbConnection connection = CreateConnection())
			{
				using (IDbCommand cmd = CreateCommand(connection, command))
				{
					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Runs the commands in order on one connection with no transaction; if one throws, the
		/// rest are skipped and earlier ones are not undone here.
		/// </summary>
		public void ExecuteNonQuery(IEnumerable<string> commands)
		{
			using (IDbConnection connection = CreateConnection())
			{
				foreach (string command in commands)
				{
					ExecuteNonQuery(connection, command);
				}
			}
		}

		/// <summary>
		/// Convert.ToBoolean maps a scalar of 1 to true, 0 to false, and a null result (no rows) to
		/// false.
		/// </summary>
		public bool ExecuteBoolean(IDbConnection connection, string query)
		{
			using (IDbCommand cmd = CreateCommand(connection, query))
			{
				return Convert.ToBoolean(cmd.ExecuteScalar());
			}
		}

		public bool ExecuteBoolean(string query)
		{
			return Convert.ToBoolean(ExecuteScalar(query));
		}

		public object ExecuteScalar(string query)
		{
			using (IDbConnection connection = CreateConnection())
			{
				using (IDbCommand cmd = CreateCommand(connection, query))
				{
					return cmd.ExecuteScalar();
				}
			}
		}

		/// <summary>
		/// 3600 seconds allows long scripts up to an hour; with the default null transaction the
		/// command runs outside any transaction.
		/// </summary>
		protected IDbCommand CreateCommand(IDbConnection connection, string commandText, IDbTransaction transaction = null)
		{
			IDbCommand result = connection.CreateCommand();
			result.CommandTimeout = 3600;
			result.Transaction = transaction;
			result.CommandText = commandText;
			return result;
		}

		protected void AddParameter(IDbCommand cmd, string name, DbType type, object value)
		{
			IDbDataParameter param = cmd.CreateParameter();
			param.ParameterName = name;
			param.DbType = type;
			param.Value = value;
			cmd.Parameters.Add(param);
		}

		protected void AddBinaryParameter(IDbCommand cmd, string name, int size, object value)
		{
			IDbDataParameter param = cmd.CreateParameter();
			param.ParameterName = name;
			param.DbType = DbType.Binary;
			param.Size = size;
			param.Value = value;
			cmd.Parameters.Add(param);
		}

		protected void AddStringParameter(IDbCommand cmd, string name, int size, string value)
		{
			IDbDataParameter param = cmd.CreateParameter();
			param.ParameterName = name;
			param.DbType = DbType.String;
			param.Size = size;
			param.Value = value;
			cmd.Parameters.Add(param);
		}

		protected void UpdateDatabaseVersion(IDbConnection connection, IDbTransaction transaction, Version version)
		{
			using (IDbCommand command = CreateCommand(connection, QUERY_UPDATE_DATABASE_VERSION))
			{
				AddParameter(command, "@majorNum", DbType.Int32, version.Major);
				AddParameter(command, "@minorNum", DbType.Int32, version.Minor);
				AddParameter(command, "@buildNum", DbType.Int32, version.Build);
				AddParameter(command, "@revision", DbType.Int32, version.Revision);
				AddStringParameter(command, "@version", 16, version.ToString());
				AddStringParameter(command, "@fullVersion", 7, $"{version.Major}.{version.Minor:00}");
				AddStringParameter(command, "@build", 3, $"{version.Build:000}");
				command.Transaction = transaction;

				try
				{
					command.ExecuteNonQuery();
				}
				catch (SqlException x)
				{
					Log.Exception(x, "Error updating the database version");
					throw;
				}
			}
		}

		/// <summary>
		/// For 2017.3.335.0 the row gets UpdateName "2017.03 Build 335", description "Database
		/// Update for 2017.03 Build 335" and SystemVersion "2017.3.335.0". Any exception is logged
		/// without its details and then rethrown.
		/// </summary>
		public void UpdateAuditTable(IDbConnection connection, IDbTransaction transaction, Version version)
		{
			using (IDbCommand command = CreateCommand(connection, QUERY_UPDATE_AUDIT_TABLE))
			{
				string scriptVersion = $"{version.Major}.{version.Minor:00} Build {version.Build:000}";
				AddStringParameter(command, "@UpdateName", 50, scriptVersion);
				AddStringParameter(command, "@UpdateDescription", 250, $"Database Update for {scriptVersion}");
				AddStringParameter(command, "@SystemVersion", 50, $"{version}");

				try
				{
					command.Transaction = transaction;
					command.ExecuteNonQuery();
				}
				catch (Exception)
				{
					Log.Error($"ERROR Updating AUD_DatabaseUpdate table.");
					throw;
				}
			}
		}
	}
}
