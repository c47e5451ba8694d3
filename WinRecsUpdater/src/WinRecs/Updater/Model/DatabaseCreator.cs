/*
 * Wraps database creation as a task job. Run calls the subclass's CheckForOrCreateDatabase,
 * reports any exception to the notifier and then rethrows it. Empty is a single shared creator
 * whose check does nothing; it is built with a null connector.
 */
using System;
using WinRecs.Updater.Tasks;

namespace WinRecs.Updater.Model
{
	public abstract class DatabaseCreator : DatabaseConnector, ITaskJob
	{
		public static DatabaseCreator Empty = new EmptyDatabaseCreator();

		public abstract void CheckForOrCreateDatabase();

		public DatabaseCreator(IDbConnector connector)
			: base(connector)
		{
		}

		public void Run(ITaskProgressNotifier notifier)
		{
			try
			{
				CheckForOrCreateDatabase();
			}
			catch (Exception x)
			{
				notifier.NotifyFailed(x);
				// The rethrow lets the caller see the failure after the notifier has already been
				// put into its error state.
				throw;
			}
		}

		private class EmptyDatabaseCreator : DatabaseCreator
		{
			public EmptyDatabaseCreator()
				: base(null)
			{
			}

			public override void CheckForOrCreateDatabase()
			{
			}
		}
	}
}
