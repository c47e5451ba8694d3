/*
 * Builds the updater's named tasks from one shared properties object. Each task wraps a job and,
 * for the installer tasks, a progress notifier sized to that job. All jobs take the connector from
 * the properties and share one script enumerator, which is created on first use. As a result,
 * every task built by one Factory reads the same script set. Create-new-database mode swaps in a
 * "newly installed" version query and enables the real database creator. Otherwise the no-op
 * creator is used and the installed version is read through the connector.
 */
using System;
using System.Linq;
using WinRecs.Updater.Content;
using WinRecs.Updater.Tasks;

namespace WinRecs.Updater.Model
{
	public class Factory
	{
		private IDatabaseUpdaterProperties properties;
		private Lazy<IVersionedScriptEnumerator> _scriptEnumerator;

		public Factory(IDatabaseUpdaterProperties properties)
		{
			this.properties = properties;
			// Lazy defers choosing the script source until a script-based job is first built, so
			// the properties are read at that moment rather than here.
			this._scriptEnumerator = new Lazy<IVersionedScriptEnumerator>(this._CreateScriptEnumerator);
		}

		private IDbConnector Connector => properties.Connector;

		private IVersionedScriptEnumerator ScriptEnumerator => this._scriptEnumerator.Value;

		public ITask CreateSqlServerInfoGetterTask()
		{
			return CreateTask("Gather SQL Server information", CreateSqlServerInfoGetter);
		}

		public ITask CreateVersionSchemaUpdaterTask()
		{
			return CreateTask("Update version schema", CreateVersionSchemaUpdater);
		}

		public ITask CreateDatabaseCreatorTask()
		{
			return CreateTask("Create new WinRecs 3 database (if required)", CreateDatabaseCreator);
		}

		public ITask CreateHouseKeepingUpdaterTask()
		{
			return CreateTask("Perform house keeping tasks", CreateHouseKeepingUpdater);
		}

		public ITask CreateMinimumVersionCheckerTask()
		{
			return CreateTask("Check for minimum version requirements", CreateMinimumVersionChecker);
		}

		public ITask CreateUpdateInstallerTask()
		{
			var installedVersionQuery = CreateInstalledVersionQuery();
			var updateVersionQuery = CreateUpdateVersionQuery();
			var scriptFileRunner = CreateUpdateScriptFileRunner();
			var taskJob = new Tasks.UpdateInstaller(scriptFileRunner, installedVersionQuery, updateVersionQuery);
			// The notifier's cost is the number of scripts newer than the installed version, with
			// the default increment of 1. For example, 12 newer scripts give a cost of 12, and
			// each script advances the notifier by one. The installed version is queried here,
			// when the task is built.
			var totalIncrements = scriptFileRunner.ScriptFilesNewerThan(installedVersionQuery.GetVersion()).Count();
			var notifier = new TaskProgressNotifier(totalIncrements);
			return new Task("Install database updates", taskJob, notifier);
		}

		public ITask CreateBinaryInstallerTask()
		{
			ITaskJob job = CreateBinaryInstaller();
			// A cost of 20 with an increment of 5 means four NotifyProgress calls reach the full
			// cost: 5, 10, 15, 20.
			TaskProgressNotifier pn = new TaskProgressNotifier(20, 5);
			return new Task("Upload WinRecs 3 binaries", job, pn);
		}

		private ITask CreateTask(string name, Func<ITaskJob> createJob)
		{
			// The job is created now, when the task is built, not when it runs.
			return new Task(name, createJob());
		}

		public IVersionQuery CreateInstalledVersionQuery()
		{
			IVersionQuery versionQuery;
			// Create mode never reads the version through the connector, because the database does
			// not exist yet.
			if (properties.IsCreateNewDatabaseMode)
			{
				versionQuery = InstalledVersionQuery.NewlyInstalled();
			}
			else
			{
				versionQuery = InstalledVersionQuery.CurrentlyInstalled(Connector);
			}
			return versionQuery;
		}

		public IVersionQuery CreateUpdateVersionQuery()
		{
			return new UpdateVersionQuery(this.CreateMaximumScriptVersionQuery());
		}

		private IVersionQuery CreateMaximumScriptVersionQuery()
		{
			return new MaximumScriptVersionQuery(this.ScriptEnumerator);
		}

		private IVersionQuery CreateMinimumVersionQuery()
		{
			return new MinimumVersionQuery();
		}

		private ITaskJob CreateSqlServerInfoGetter()
		{
			return new SqlServerInfoTask(Connector, new SqlServerInfoTaskActionReceiver());
		}

		private ITaskJob CreateVersionSchemaUpdater()
		{
			return new VersionSchemaUpdater(Connector);
		}

		private ITaskJob  CreateDatabaseCreator()
		{
			// Outside create mode the shared no-op creator is returned, so the creation task still
			// runs but does nothing.
			if (!properties.IsCreateNewDatabaseMode)
				return DatabaseCreator.Empty;

			return new RealDatabaseCreator(Connector, properties.DatabaseName);
		}

		private ITaskJob CreateHouseKeepingUpdater()
		{
			return new HouseKeepingUpdater(Connector);
		}

		private ITaskJob CreateMinimumVersionChecker()
		{
			return new MinimumVersionChecker(CreateMinimumVersionQuery(), CreateInstalledVersionQuery());
		}

		private ITaskJob CreateBinaryInstaller()
		{
			// Four binary updaters are passed in, one each for the client, AutoBatch, the HL7
			// listener and the HL7 queue. Each pairs the connector with its own binary source and
			// ID.
			return new BinaryInstaller(CreateInstalledVersionQuery(), CreateUpdateVersionQuery(), CreateWinRecsClientUpdater(), CreateAutoBatchUpdater(), CreateHl7ListenerUpdater(), CreateHl7QueueUpdater());
		}

		private BinaryUpdater CreateWinRecsClientUpdater()
		{
			return new BinaryUpdater(Connector, BinarySource.WinRecsClientBinarySource(), BinaryUpdater.IDs.wrclient);
		}

		private BinaryUpdater CreateAutoBatchUpdater()
		{
			return new BinaryUpdater(Connector, BinarySource.AutoBatchBinarySource(), BinaryUpdater.IDs.autobatch);
		}

		private BinaryUpdater CreateHl7ListenerUpdater()
		{
			return new BinaryUpdater(Connector, BinarySource.Hl7ListenerBinarySource(), BinaryUpdater.IDs.hl7listener);
		}

		private BinaryUpdater CreateHl7QueueUpdater()
		{
			return new BinaryUpdater(Connector, BinarySource.Hl7QueueBinarySource(), BinaryUpdater.IDs.hl7queue);
		}

		private UpdateScriptFileRunner CreateUpdateScriptFileRunner()
		{
			// The continue-on-error flag is copied once here; changing the properties afterwards
			// does not affect this runner.
			return new UpdateScriptFileRunner(Connector, ScriptEnumerator) { IsContinueOnError = properties.IsContinueOnError };
		}

		private IVersionedScriptEnumerator _CreateScriptEnumerator()
		{
			// Order of preference: an enumerator supplied in the properties, then a repository
			// over ScriptDirectory, then the repository's default source when the directory is
			// blank.
			if (properties.ScriptEnumerator != null)
				return properties.ScriptEnumerator;

			var repository = new ScriptRepository();
			if (string.IsNullOrWhiteSpace(properties.ScriptDirectory))
			{
				return repository.GetScriptEnumerator();
			}

			return repository.GetScriptEnumerator(this.properties.ScriptDirectory);
		}
	}
}
