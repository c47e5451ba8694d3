/*
 * Collects the update wizard's settings and turns them into database access. Every connection
 * string is rebuilt from the current server, database, authentication and credential properties.
 * It feeds either a server-wide WinRecsDatabaseFinder or a Factory and DatabaseUpdater bound to
 * the selected database. The target version comes lazily from the script version query. The
 * installed version is read into StartingDatabaseVersion and FinishingDatabaseVersion each time
 * the matching Determine method runs. Virtual members let a derived class change the test, preview
 * and quiet flags, the first step, the credentials and the script source.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using WinRecs.Updater.Content;
using WinRecs.Updater.Tasks;
using WinRecsUpdater.ViewModels;
using LORLANIX.Utils.Logging;

namespace WinRecs.Updater.Model
{
    /// <summary>
    /// Holds the wizard's choices. Each setter writes a log line only when the value actually
    /// changes.
    /// </summary>
    public class WizardModel
    {
        /// <summary>
        /// Its factory lambda reads this.scriptDirectory and calls the overridable
        /// GetScriptEnumerator only on first access, not during construction, so a derived class's
        /// override is in place by then.
        /// </summary>
        private System.Lazy<System.Version> updateVersion;
        private bool _IsLicenseAgreementAccepted;
        private string _ServerName;
        private string _DatabaseName;
        private AuthenticationType _Authentication;
        private string _UserName;
        private string _Password;
        /// <summary>
        /// Null when the parameterless constructor is used. It is passed unchanged into every
        /// DatabaseUpdaterProperties this model builds.
        /// </summary>
        protected string scriptDirectory;

        public WizardModel()
            : this (null)
        {
        }

        public WizardModel(string scriptDirectory)
        {
            this.scriptDirectory = scriptDirectory;
            // Lazy, so the script version is computed once, on first use.
            this.updateVersion = new Lazy<System.Version>
                ( valueFactory: () => new Factory(new DatabaseUpdaterProperties { ScriptDirectory = this.scriptDirectory, ScriptEnumerator = this.GetScriptEnumerator() }).CreateUpdateVersionQuery().GetVersion()
                );
        }

        /// <summary>
        /// All three flags are false in this class, and only an override changes them.
        /// </summary>
        public virtual bool IsTestMode => false;

        public virtual bool IsPreviewMode => false;

        public virtual bool IsQuietMode => false;

        /// <summary>
        /// ToString(3) shows major.minor.build, for example 2016.5.12.
        /// </summary>
        public virtual string WizardCaption => $"LORLANIX WinRecs {this.FullVersion} Update ({this.UpdateVersion.ToString(3)})";

        /// <summary>
        /// Lazy in its default mode caches an exception thrown by the factory, so a failed script
        /// version query is not retried. The same exception comes back from this getter,
        /// WizardCaption, FullVersion and BuildAsString.
        /// </summary>
        public System.Version UpdateVersion => this.updateVersion.Value;

        /// <summary>
        /// For example, 2016.5 gives "2016.05", matching the FullVersion format in the database.
        /// </summary>
        public string FullVersion => $"{this.UpdateVersion.Major}.{this.UpdateVersion.Minor:00}";

        /// <summary>
        /// Build 12 gives "012", matching the Build column.
        /// </summary>
        public string BuildAsString => $"{this.UpdateVersion.Build:000}";

        /// <summary>
        /// Null until DetermineStartingDatabaseVersion runs, because the private setter is used
        /// nowhere else.
        /// </summary>
        public System.Version StartingDatabaseVersion { get; private set; }

        public System.Version FinishingDatabaseVersion { get; private set; }

        public virtual IWizardStep GetFirstStep(WizardStepFactory factory)
            => factory.WelcomeStep();

        /// <summary>
        /// Both comparisons treat a null starting version as neither newer nor equal, so
        /// DetermineStartingDatabaseVersion must run first.
        /// </summary>
        public bool IsNewerVersionInstalled() => this.StartingDatabaseVersion > this.UpdateVersion;

        /// <summary>
        /// Version equality compares all four parts, so 2016.5.12 (Revision -1) and 2016.5.12.0
        /// (Revision 0) are not equal.
        /// </summary>
        public bool IsAlreadyUpToDate() => this.StartingDatabaseVersion == this.UpdateVersion;

        public bool SelectedDatabaseExists() => this.WinRecs3DatabaseExists(this.DatabaseName);

        public bool SelectedDatabaseIsWinRecs() => this.DatabaseIsWinRecs3(this.DatabaseName);

        public virtual void DetermineStartingDatabaseVersion()
        {
            // A new factory is created here, so the query uses the server and database selected at
            // the time of the call.
            var version = this.CreateFactory().CreateInstalledVersionQuery().GetVersion();
            // The log line is skipped when the version has not changed.
            if (this.StartingDatabaseVersion == version)
            {
                return;
            }

            this.StartingDatabaseVersion = version;
            this.LogPropertyChanged(nameof(this.StartingDatabaseVersion), version);
        }

        /// <summary>
        /// The flag only reaches the updater when CreateDatabaseUpdateProperties copies it. Set it
        /// before calling CreateFactory or GetDatabaseUpdater.
        /// </summary>
        public void SetCreateNewDatabaseMode(bool value)
        {
            this.IsCreateNewDatabaseMode = value;
        }

        public void DetermineFinishingDatabaseVersion()
        {
            // Runs the same installed-version query as DetermineStartingDatabaseVersion. The two
            // properties are kept separately, so a later read does not overwrite the starting
            // value.
            var version = this.CreateFactory().CreateInstalledVersionQuery().GetVersion();
            if (this.FinishingDatabaseVersion == version)
            {
                return;
            }

            this.FinishingDatabaseVersion = version;
            this.LogPropertyChanged(nameof(this.FinishingDatabaseVersion), version);
        }

        public virtual bool IsLicenseAgreementAccepted
        {
            get => this._IsLicenseAgreementAccepted;
            set
            {
                if (this._IsLicenseAgreementAccepted == value)
                {
                    return;
                }

                this._IsLicenseAgreementAccepted = value;
                this.LogPropertyChanged(nameof(this.IsLicenseAgreementAccepted), value);
            }
        }

        public virtual string ServerName
        {
            get => this._ServerName;
            set
            {
                if (this._ServerName == value)
                {
                    return;
                }

                this._ServerName = value;
                this.LogPropertyChanged(nameof(this.ServerName), value);
            }
        }

        public virtual string DatabaseName
        {
            get => this._DatabaseName;
            set
            {
                if (this._DatabaseName == value)
                {
                    return;
                }

                this._DatabaseName = value;
                this.LogPropertyChanged(nameof(this.DatabaseName), value);
            }
        }

        /// <summary>
        /// Nothing in this class clears FailedState once it is set. A later call replaces the
        /// stored exception.
        /// </summary>
        internal void SetFailedState(Exception exception)
        {
            this.FailedState = exception;
            Log.Exception(exception, "Failed state");
        }

        public virtual AuthenticationType Authentication
        {
            get => this._Authentication;
            set
            {
                if (this._Authentication == value)
                {
                    return;
                }

                this._Authentication = value;
                // The enum's name is logged instead of its number. Enum.GetName returns null for
                // an undefined value, so the logged value is then empty.
                this.LogPropertyChanged(nameof(this.Authentication), Enum.GetName(typeof(AuthenticationType), value));
            }
        }

        public virtual string UserName
        {
            get => this._UserName;
            set
            {
                if (this._UserName == value)
                {
                    return;
                }

                this._UserName = value;
                // Credentials are logged as a fixed mask, so their values never reach the log.
                this.LogPropertyChanged(nameof(this.UserName), "##########");
            }
        }

        public virtual string Password
        {
            get => this._Password;
            set
            {
                if (this._Password == value)
                {
                    return;
                }

                this._Password = value;
                this.LogPropertyChanged(nameof(this.Password), "##########");
            }
        }

        /// <summary>
        /// Null until SetFailedState is called.
        /// </summary>
        public Exception FailedState { get; private set; }

        public bool IsCreateNewDatabaseMode { get; private set; }

        /// <summary>
        /// Unlike the other settings, this setter writes no log line. Its value is copied into each
        /// new DatabaseUpdaterProperties.
        /// </summary>
        public bool IsContinueOnError { get; set; }

        private void LogPropertyChanged(string propertyName, object value)
            => LORLANIX.Utils.Logging.Log.Message($"{nameof(WizardModel)}.{propertyName} changed to {value}.");

        /// <summary>
        /// Any exception from building or opening the connection turns into false after it is
        /// logged. A bad server name and a rejected login therefore look the same to the caller.
        /// </summary>
        public bool TestConnection()
        {
            try
            {
                // The connection leaves out the database, so it tests only the server and the
                // login.
                using (var con = this.GetDatabaseConnection(false))
                {
                    con.Open();
                    con.Close();
                    Log.Message("Test connection succeeded.");
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex, "Test connection failed.");
            }
            return false;
        }

        /// <summary>
        /// Returns an unopened connection, and the caller owns its disposal. Passing false leaves
        /// the database out of the connection string.
        /// </summary>
        protected IDbConnection GetDatabaseConnection(bool includeDb = true)
        {
            var cnstr = this.GetConnectionString(includeDb);
            var cn = new SqlConnection(cnstr);
            return cn;
        }

        /// <summary>
        /// Commands get a 60-second timeout. The as cast gives the command a null connection when
        /// cn is not a SqlConnection.
        /// </summary>
        private IDbCommand GetCommand(string command, IDbConnection cn) =>
            new SqlCommand(command, cn as SqlConnection)
            {
                CommandTimeout = 60
            };

        /// <summary>
        /// Each of these wrappers builds a new finder, so every call picks up the current server
        /// and credentials.
        /// </summary>
        public IEnumerable<DatabaseName> GetWinRecs3Databases()
        {
            return this.CreateWinRecsDatabaseFinder().GetWinRecs3Databases();
        }

        public bool WinRecs3DatabaseExists(string name)
        {
            return this.CreateWinRecsDatabaseFinder().WinRecs3DatabaseExists(name);
        }

        public bool DatabaseIsWinRecs3(string name)
        {
            return this.CreateWinRecsDatabaseFinder().DatabaseIsWinRecs3(name);
        }

        /// <summary>
        /// The finder connects without a database, because it queries sys.databases across the
        /// server.
        /// </summary>
        private WinRecsDatabaseFinder CreateWinRecsDatabaseFinder()
            => new WinRecsDatabaseFinder(new DbTaskConnector(this.GetConnectionString(false)));

        private string GetConnectionString(bool includeDb = true) =>
            this.CreateConnectionStringBuilder().BuildConnectionString(includeDb);

        /// <summary>
        /// Built fresh on every call, so a connection always reflects the current property values.
        /// </summary>
        private ConnectionStringBuilder CreateConnectionStringBuilder() => new ConnectionStringBuilder()
        {
            ServerName = this.ServerName,
            DatabaseName = this.DatabaseName,
            Authentication = this.Authentication,
            UserName = this.UserName,
            Password = this.Password,
        };

        /// <summary>
        /// The same properties object goes to both the Factory and the DatabaseUpdater, so both see
        /// one connector and one script enumerator.
        /// </summary>
        public virtual IDatabaseUpdater GetDatabaseUpdater()
        {
            var properties = this.CreateDatabaseUpdateProperties();
            // The run reads the scripts through an enumerator of its own.
            properties.ScriptEnumerator = this.GetScriptEnumerator();
            var factory = new Factory(properties);
            return new DatabaseUpdater(properties, factory);
        }

        /// <summary>
        /// Unlike GetDatabaseUpdater, this leaves ScriptEnumerator unset on the properties.
        /// </summary>
        public Factory CreateFactory()
        {
            return new Factory(this.CreateDatabaseUpdateProperties());
        }

        private IDatabaseUpdaterProperties CreateDatabaseUpdateProperties()
        {
            // The updater connection includes the selected database, unlike the finder's.
            var connector = new DbTaskConnector(this.GetConnectionString());
            // The mode flags are copied as values at this moment. Changing IsCreateNewDatabaseMode
            // or IsContinueOnError later does not affect an updater or factory that was already
            // created.
            return new DatabaseUpdaterProperties
            {
                Connector = connector,
                DatabaseName = this.DatabaseName,
                IsCreateNewDatabaseMode = this.IsCreateNewDatabaseMode,
                IsContinueOnError = this.IsContinueOnError,
                ScriptDirectory = this.scriptDirectory,
            };
        }

        /// <summary>
        /// Null, so the scripts come from the script directory or the embedded updates.
        /// </summary>
        protected virtual IVersionedScriptEnumerator GetScriptEnumerator() => null;
    }
}
