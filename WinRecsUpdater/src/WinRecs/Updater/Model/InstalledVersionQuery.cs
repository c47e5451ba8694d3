/*
 * Reads the installed database version, either as a fixed value for a freshly created database or
 * from W3_Version on an existing one. The private constructor and the nested subclasses make the
 * two static factory methods the only way to get instances. The existing-database query tries the
 * Version column first. For older schemas it falls back to a string built from FullVersion and
 * Build. It then fills in a missing build or revision part with zeros.
 */
namespace WinRecs.Updater.Model
{
	using LORLANIX.Utils.Logging;
	using LORLANIX.Zipper;
	using System;
	using System.Data;
	using WinRecs.Updater.Tasks;


	public abstract class InstalledVersionQuery : IVersionQuery
	{
		private readonly IDbConnector connector;

		public abstract Version GetVersion();

		public static InstalledVersionQuery NewlyInstalled()
		{
			return new NewlyInstalledVersionQuery();
		}

		public static InstalledVersionQuery CurrentlyInstalled(IDbConnector connector)
		{
			return new CurrentlyInstalledVerionQuery(connector);
		}

		private InstalledVersionQuery(IDbConnector connector)
		{
			this.connector = connector;
		}

		private class NewlyInstalledVersionQuery : InstalledVersionQuery
		{
			private const string NewDatabaseVersion = "2017.0.0.0";

			/// <summary>
			/// Needs no connector, because its version is fixed.
			/// </summary>
			public NewlyInstalledVersionQuery() : base(null)
			{
			}

			public override Version GetVersion()
			{
				return new Version(NewDatabaseVersion);
			}
		}

		private class CurrentlyInstalledVerionQuery : InstalledVersionQuery
		{
			public const string QUERY_GET_DATABASE_VERSION = "select Version from W3_Version";

			public CurrentlyInstalledVerionQuery(IDbConnector connector) : base(connector)
			{
			}

			public override Version GetVersion()
			{
				Version result = QueryDatabseForVersion();

				if (result == null)
					return null;

				// A two-part value such as 2017.3 has Build and Revision equal to -1; these steps
				// pass it through ToRevision with zeros for the missing parts.
				if (result.Build == -1)
					result = result.ToRevision(0, 0);

				if (result.Revision == -1)
					result = result.ToRevision(0);

				return result;
			}

			private Version QueryDatabseForVersion()
			{
				try
				{
					return QueryVersionNewSchema();
				}
				catch (Exception)
				{
					// Reached on any failure of the first query, including a value that will not
					// parse, not only a missing column; a second failure is logged and rethrown.
					Log.Warning($"Database schema is pre-2016.02 release. Attempting to get version using old schema.");

					try
					{
						return QueryVersionOldSchema();
					}
					catch (Exception x)
					{
						Log.Exception(x, $"Unable read version from WinRecs database.");
						throw;
					}
				}
			}

			private Version QueryVersionNewSchema()
			{
				return QueryVersion(QUERY_GET_DATABASE_VERSION);
			}

			private Version QueryVersionOldSchema()
			{
				// Example: FullVersion "2015.09" with Build "123" gives "2015.9.123"; a null or
				// empty Build becomes "0".
				return QueryVersion("select Version = replace(FullVersion, '.0', '.') + '.' + isnull(nullif(Build, ''), '0') from W3_Version");
			}

			private Version QueryVersion(string query)
			{
				using (IDbConnection connection = connector.CreateConnection())
				{
					using (IDbCommand cmd = connection.CreateCommand())
					{
						cmd.CommandText = query;
						object version = cmd.ExecuteScalar();
						// A null or DBNull result becomes an empty string, which the Version
						// constructor rejects with an exception, so the caller either falls back
						// or rethrows.
						return new Version(Convert.ToString(version));
					}
				}
			}
		}
	}
}
