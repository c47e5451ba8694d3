/*
 * Creates the target database with a fixed Latin1 case-insensitive, accent-sensitive collation.
 */
using System;
using WinRecs.Updater.Tasks;

namespace WinRecs.Updater.Model
{
	public class RealDatabaseCreator : DatabaseCreator
	{
		private string databaseName;

		public RealDatabaseCreator(IDbConnector connector, string databaseName)
			: base(connector)
		{
			this.databaseName = databaseName;
		}

		public override void CheckForOrCreateDatabase()
		{
			// Doubling each ] keeps the name inside the bracketed identifier, so a]b becomes
			// [a]]b]. A null name yields empty brackets.
			string sql = $@"create database [{this.databaseName?.Replace("]", "]]")}] collate Latin1_General_CI_AS";
			this.ExecuteNonQuery(sql);
		}
	}

}
