/*
 * A mutable settings holder for the updater: the connector, the target database, the script
 * source, and flags for creating a new database and for continuing past script errors.
 */
using WinRecs.Updater.Content;
using WinRecs.Updater.Tasks;

namespace WinRecs.Updater.Model
{
	public class DatabaseUpdaterProperties : IDatabaseUpdaterProperties
	{ 
		public DatabaseUpdaterProperties()
		{
		}

		public IDbConnector Connector { get; set; }

		public string DatabaseName { get; set; }

		public string ScriptDirectory { get; set; }

		public IVersionedScriptEnumerator ScriptEnumerator { get; set; }

		public bool IsCreateNewDatabaseMode { get; set; }

		public bool IsContinueOnError { get; set; }
	}
}
