/*
 * Runs the whole update as a task pipeline. Seven tasks from Factory go into one collection, and a
 * TaskRunner runs it while its progress events are relayed through OnProgressChanged.
 * OnProgressChanged logs each event, then raises ProgressChanged with this updater as the sender.
 * An exception thrown while building or running the tasks is caught and reported as a failure
 * event.
 */
namespace WinRecs.Updater.Model
{
	using LORLANIX.Utils.Logging;
	using System;
	using WinRecs.Updater.Tasks;

	public class DatabaseUpdater : IDatabaseUpdater
	{
		public DatabaseUpdater(IDatabaseUpdaterProperties properties, Factory factory)
		{
			this.properties = properties;
			Factory = factory;
		}

		private Factory Factory
		{
			get;
		}

		public ITaskCollection InitTasks()
		{
			ITask sqlServerInfoGetter = Factory.CreateSqlServerInfoGetterTask();
			ITask minimumVersionCheck = Factory.CreateMinimumVersionCheckerTask();
			ITask dbCreator = Factory.CreateDatabaseCreatorTask();
			ITask updater = Factory.CreateVersionSchemaUpdaterTask();
			ITask houseKeepingUpdater = Factory.CreateHouseKeepingUpdaterTask();
			ITask updateInstaller = Factory.CreateUpdateInstallerTask();
			ITask binaryInstaller = Factory.CreateBinaryInstallerTask();

			// Tasks are added in the order written: server info, then the minimum-version check,
			// database creation, schema update, housekeeping, and finally the two installers.
			return new TaskCollection
			{
				sqlServerInfoGetter,
				minimumVersionCheck,
				dbCreator,
				updater,
				houseKeepingUpdater,
				updateInstaller,
				binaryInstaller
			};
		}

		public void Run()
		{
			TaskRunner runner = new TaskRunner();
			runner.ProgressChanged += Runner_ProgressChanged;

			try
			{
				ITaskCollection tasks = InitTasks();
				runner.Run(tasks);
			}
			catch (Exception x)
			{
				Log.Exception(x);
				// The percentage becomes -1. OnProgressChanged logs the exception a second time
				// because the event carries it.
				UpdaterProgressChangedEventArgs args = new UpdaterProgressChangedEventArgs(x, "Update failed.");
				OnProgressChanged(this, args);
			}

			// Detaches the relay once the run ends, whether or not the tasks failed.
			runner.ProgressChanged -= Runner_ProgressChanged;
		}

		private void Runner_ProgressChanged(object sender, UpdaterProgressChangedEventArgs e)
		{
			OnProgressChanged(this, e);
		}

		private void OnProgressChanged(object sender, UpdaterProgressChangedEventArgs e)
		{
			if (e.Exception != null)
				Log.Exception(e.Exception);
			else
				Log.Message($"{e.ProgressPercentage}%: {e.ProgressMessage}");

			ProgressChanged?.Invoke(this, e);
		}

		public event UpdaterProgressChangedEventHandler ProgressChanged;

		private IDatabaseUpdaterProperties properties;
	}
}
