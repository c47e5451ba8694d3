/*
 * Brings a WinRecs database schema to its current layout by running a fixed sequence of named
 * steps inside one transaction. Run opens the connection and transaction and lets PerformUpdates
 * build the steps in order. Each step runs a scalar check query returning a bit, and executes its
 * commands only when that bit is true, so completed steps are skipped on later runs. The first
 * failing step is logged and rethrown, and Run rolls back the whole sequence and reports to the
 * notifier. The version table must exist and have its MajorNum layout before the column steps
 * alter W3_Version.
 */
using System;
using System.Data;
using WinRecs.Updater.Tasks;
using LORLANIX.Utils.Logging;

namespace WinRecs.Updater.Model
{
    public class VersionSchemaUpdater : DatabaseConnector, ITaskJob
    {
        public VersionSchemaUpdater(IDbConnector connector)
            : base(connector)
        {
        }

        public void Run(ITaskProgressNotifier notifier)
        { 
            using (var connection = this.CreateConnection())
            using (var transaction = connection.BeginTransaction())
            {
                try
                {
                    this.PerformUpdates(connection, transaction);
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // A failure is reported to the notifier rather than rethrown, so a caller sees
                    // it only through the notifier. An error that aborts the batch has already
                    // rolled the transaction back on the server, which leaves it no connection.
                    if (transaction.Connection != null)
                        transaction.Rollback();
                    notifier.NotifyFailed(ex, "Failed to run the version schema updates");
                }
            }
        }

        private void PerformUpdates(IDbConnection connection, IDbTransaction transaction)
        {
            // Order matters. Creation builds the current layout directly, so a fresh database then
            // fails the upgrade check. The upgrade step converts an older table, and only after
            // that do the column steps find MajorNum, MinorNum, BuildNum and Revision to fill
            // from.
            var updaters = new[]
            {
                this.GetUpdaterVersionTableCreation(),
                this.GetUpdaterVersionTableUpgrade(),
                this.GetUpdaterClientTable(),
                this.GetUpdaterVersionColumn(),
                this.GetUpdaterFullVersionColumn(),
                this.GetUpdaterBuildColumn(),
                this.GetUpdaterDbUpdateLogTable()
            };
            // The loop stops at the first exception; changes from earlier steps share the
            // transaction and are undone by Run's rollback.
            foreach (var updater in updaters)
            {
                try
                {
                    updater.CheckOrUpdate(connection, transaction);
                }
                catch (Exception ex)
                {
                    Log.Exception(ex, $"{updater} failed");
                    throw;
                }
            }
        }

        /// <summary>
        /// Each factory method only logs its call and returns a step; nothing touches the database
        /// until CheckOrUpdate.
        /// </summary>
        private Updater GetUpdaterVersionTableCreation()
        {
            Log.Message($"{nameof(GetUpdaterVersionTableCreation)}()");
            return new Updater
                ( name: "Version Table Creation"
                , isRequiredQuery: QUERY_VERSION_TABLE_NOT_EXISTS
                , updateCommands: new []
                  { QUERY_CREATE_VERSION_TABLE
                  , QUERY_INITIALIZE_VERSION_TABLE_DATA
                  }
                );
        }

        private Updater GetUpdaterVersionTableUpgrade()
        {
            Log.Message($"{nameof(GetUpdaterVersionTableUpgrade)}()");
            return new Updater
                ( name: "Version Table Upgrade"
                , isRequiredQuery: QUERY_IS_TABLE_SCHEMA_NOT_CURRENT
                , updateCommands: new []
                  { QUERY_CLEANUP_PARTIAL_UPDATE
                  , QUERY_CREATE_TEMP_VERSION_TABLE
                  , QUERY_CONVERT_OLD_VERSION_TABLE_DATA
                  , QUERY_BACKUP_ORIGINAL_VERSION_TABLE
                  , QUERY_RENAME_NEW_VERSION_TABLE
                  }
                );
        }

        private Updater GetUpdaterClientTable()
        {
            Log.Message($"{nameof(GetUpdaterClientTable)}()");
            return new W3ClientTableUpdater();
        }

        private Updater GetUpdaterVersionColumn()
        {
            Log.Message($"{nameof(GetUpdaterVersionColumn)}()");
            return new Updater
                ( name: "Update Version Column"
                , isRequiredQuery: VERSION_COLUMN_IS_COMPUTED
                , updateCommands: new []
                  { DROP_VERSION_COLUMN
                  , CREATE_VERSION_COLUMN
                  , UPDATE_VERSION_COLUMN
                  , ALTER_VERSION_COLUMN_NOT_NULL
                  }
                );
        }

        private Updater GetUpdaterFullVersionColumn()
        {
            Log.Message($"{nameof(GetUpdaterFullVersionColumn)}()");
            return new Updater
                ( name: "Update FullVersion Column"
                , isRequiredQuery: FULLVERSION_COLUMN_IS_COMPUTED
                , updateCommands: new []
                  { DROP_FULLVERSION_COLUMN
                  , CREATE_FULLVERSION_COLUMN
                  , UPDATE_FULLVERSION_COLUMN
                  , ALTER_FULLVERSION_COLUMN_NOT_NULL
                  }
                );
        }

        private Updater GetUpdaterBuildColumn()
        {
            Log.Message($"{nameof(GetUpdaterBuildColumn)}()");
            return new Updater
                ( name: "Update Build Column"
                , isRequiredQuery: BUILD_COLUMN_IS_COMPUTED
                , updateCommands: new []
                  { DROP_BUILD_COLUMN
                  , CREATE_BUILD_COLUMN
                  , UPDATE_BUILD_COLUMN
                  , ALTER_BUILD_COLUMN_NOT_NULL
                  }
                );
        }

        private Updater GetUpdaterDbUpdateLogTable()
        {
            Log.Message($"{nameof(GetUpdaterDbUpdateLogTable)}()");
            return new Updater
                ( name: "DBUpdateLog Table Creation"
                , isRequiredQuery: QUERY_DBUPDATELOG_TABLE_NOT_EXISTS
                , updateCommands: new[]
                    { QUERY_CREATE_DBUPDATELOG_TABLE
                    }
                );
        }

        /// <summary>
        /// One migration step. The connection and transaction are stored by CheckOrUpdate and used
        /// by the private methods, so CheckOrUpdate must come first and an instance is not meant to
        /// be shared between concurrent runs.
        /// </summary>
        private class Updater
        {
            readonly string name;
            readonly string isRequiredQuery;
            readonly string[] updateCommands;

            IDbConnection connection;
            IDbTransaction transaction;

            public Updater(string name, string isRequiredQuery, params string[] updateCommands)
            {
                this.name = name;
                this.isRequiredQuery = isRequiredQuery;
                // A null command list becomes empty, so such a step runs its check and then does
                // nothing.
                this.updateCommands = updateCommands ?? new string[0];
            }

            public void CheckOrUpdate(IDbConnection connection, IDbTransaction transaction)
            {
                Log.Message($"Running {this.name}");
                this.connection = connection;
                this.transaction = transaction;
                if (this.IsUpdateRequired())
                {
                    this.PerformUpdate();
                }
            }

            private bool IsUpdateRequired()
            {
                try
                {
                    using (var command = this.connection.CreateCommand())
                    {
                        command.Transaction = this.transaction;
                        command.CommandText = this.isRequiredQuery;
                        // Convert.ToBoolean turns a null result into false, so a check that
                        // returns no row skips the step.
                        var isRequired = Convert.ToBoolean(command.ExecuteScalar());
                        Log.Message($"{nameof(IsUpdateRequired)} == {isRequired}");
                        return isRequired;
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex, this.isRequiredQuery);
                    throw;
                }
            }

            private void PerformUpdate()
            {
                // Each command is a separate batch, so a later command can use a table or column
                // that an earlier one created. SQL Server compiles a batch as a whole, so adding a
                // column and updating it in one batch would fail.
                foreach (var updateCommand in this.updateCommands)
                {
                    try
                    {
                        using (var command = this.connection.CreateCommand())
                        {
                            command.Transaction = this.transaction;
                            command.CommandText = updateCommand;
                            command.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Exception(ex, updateCommand);
                        throw;
                    }
                }
            }

            public override string ToString() => this.name;
        }

        /// <summary>
        /// The count is 0 or 1. ~cast(0 as bit) is 1, meaning the table is missing and must be
        /// created; when it exists, the result is 0.
        /// </summary>
        public const string QUERY_VERSION_TABLE_NOT_EXISTS = @"select ~cast(count(*) as bit) from sys.tables where name = N'W3_Version'";

        /// <summary>
        /// Also the template for the temporary table below, which is derived by replacing the table
        /// name in this text.
        /// </summary>
        public const string QUERY_CREATE_VERSION_TABLE = @"
create table dbo.W3_Version
( MajorNum int not null
, MinorNum int not null
, BuildNum int not null
, Revision int not null
, Grouper varchar(25) null
, codeSmart varchar(25) null
, Version varchar(16) not null
, FullVersion char(7) not null
, Build char(3) not null
); 
";

        /// <summary>
        /// The seed row's text columns are consistent with the numbers: Version 2016.0.0.0,
        /// FullVersion 2016.00, Build 000.
        /// </summary>
        public const string QUERY_INITIALIZE_VERSION_TABLE_DATA = @"
insert W3_Version (MajorNum, MinorNum, BuildNum, Revision, Grouper, codeSmart, Version, FullVersion, Build)
values (2016, 0, 0, 0, '', '', '2016.0.0.0', '2016.00', '000')
";

        /// <summary>
        /// True when W3_Version has no MajorNum column, which marks the older layout that stored
        /// only text versions.
        /// </summary>
        public const string QUERY_IS_TABLE_SCHEMA_NOT_CURRENT = @"select ~cast(count(*) as bit) from sys.columns where object_id = object_id(N'W3_Version') and name = N'MajorNum'";

        /// <summary>
        /// Drops a leftover W3_Version_new so the next command can create it without a name clash.
        /// </summary>
        public const string QUERY_CLEANUP_PARTIAL_UPDATE = @"if exists (select * from sys.tables where name = N'W3_Version_new') drop table W3_Version_new";

        /// <summary>
        /// Not a const because Replace runs at type initialization; it yields the same columns
        /// under the name W3_Version_new.
        /// </summary>
        public static string QUERY_CREATE_TEMP_VERSION_TABLE = QUERY_CREATE_VERSION_TABLE.Replace("dbo.W3_Version", "dbo.W3_Version_new");

        /// <summary>
        /// Rebuilds the numbers from the old text columns. Example: FullVersion '2016.03' with
        /// Build '' gives MajorNum 2016, MinorNum 3 and BuildNum -1. The template becomes
        /// '2016.3.-1', and removing '.-1' leaves '2016.3'. Build '007' would instead give
        /// '2016.3.7'. Revision is always -1.
        /// </summary>
        public const string QUERY_CONVERT_OLD_VERSION_TABLE_DATA = @"
insert W3_Version_new (MajorNum, MinorNum, BuildNum, Revision, Grouper, codeSmart, FullVersion, Build, Version)
select MajorNum, MinorNum, BuildNum, Revision, Grouper, codeSmart, FullVersion, Build
, Version = replace(replace(replace(replace(
	'aaaa.bb.ccc'
	, 'aaaa', MajorNum)
	, 'bb', MinorNum)
	, 'ccc', BuildNum)
	, '.-1', '')
from 
(
	select 
	  MajorNum = convert(int, substring(FullVersion, 1, 4))
	, MinorNum = convert(int, substring(FullVersion, 6, 2))
	, BuildNum = isnull(convert(int, nullif(Build, '')), -1)
	, Revision = -1
	, Grouper = Grouper
	, codeSmart = codeSmart
	, FullVersion
	, Build
	from W3_Version
) W3_Version;
";

        /// <summary>
        /// The old table is renamed, not dropped. Style 120 gives 'yyyy-mm-dd hh:mi:ss' with the
        /// space turned into an underscore, so each backup gets a distinct timestamped name.
        /// </summary>
        public const string QUERY_BACKUP_ORIGINAL_VERSION_TABLE = @"
declare @bakup_name sysname = N'W3_Version_bak_' + replace(convert(varchar(25), getdate(), 120), ' ', '_');
exec sp_rename N'W3_Version', @bakup_name;
";

        /// <summary>
        /// Completes the swap; from here on, checks on W3_Version see the new MajorNum layout.
        /// </summary>
        public const string QUERY_RENAME_NEW_VERSION_TABLE = @"exec sp_rename N'W3_Version_new', N'W3_Version';";

        /// <summary>
        /// Moves client binaries into the generic W3_ImageData table and leaves W3_Client as a view
        /// over the wrclient row. Any existing W3_ImageData is dropped first, and the copy and the
        /// drops run through sp_executesql, so their text is compiled only when the W3_Client check
        /// succeeds.
        /// </summary>
        private class W3ClientTableUpdater : Updater
        {
            /// <summary>
            /// True when dbo.W3_ImageData lacks an ID column, which includes the table not existing
            /// at all.
            /// </summary>
            const string IsRequiredQuery = @"select ~cast(count(*) as bit) from INFORMATION_SCHEMA.COLUMNS where TABLE_SCHEMA = 'dbo' and TABLE_NAME = 'W3_ImageData' and COLUMN_NAME = 'ID'";

            static readonly string[] UpdateCommands = new[]
            { @"if exists(select * from INFORMATION_SCHEMA.TABLES where TABLE_SCHEMA = 'dbo' and TABLE_NAME = 'W3_ImageData')
    drop table dbo.W3_ImageData;"
            , @"if not exists(select * from INFORMATION_SCHEMA.TABLES where TABLE_SCHEMA = 'dbo' and TABLE_NAME = 'W3_ImageData')
    create table dbo.W3_ImageData
    ( ID varchar(50) not null
    , [Version] varchar(12) not null
    , ImageData image not null
    );"
            , @"if exists(select * from INFORMATION_SCHEMA.TABLES where TABLE_SCHEMA = 'dbo' and TABLE_NAME = 'W3_Client')
    exec sp_executesql N'insert dbo.W3_ImageData(ID, [Version], ImageData) 
    select ID = ''wrclient''
    , Version = replace(replace(replace(''{major}.{minor}.{build}'', ''{major}'', MajorNum), ''{minor}'', MinorNum), ''{build}'', BuildNum)
    , ImageData
    from dbo.W3_Client;';"
            , @"if exists(select * from INFORMATION_SCHEMA.TABLES where TABLE_SCHEMA = 'dbo' and TABLE_NAME = 'W3_Client' and TABLE_TYPE = 'BASE TABLE')
    exec sp_executesql N'drop table dbo.W3_Client';"
            , @"if exists(select * from INFORMATION_SCHEMA.TABLES where TABLE_SCHEMA = 'dbo' and TABLE_NAME = 'W3_Client' and TABLE_TYPE = 'VIEW')
    exec sp_executesql N'drop view dbo.W3_Client';"
            , @"create view dbo.W3_Client as select ID, [Version], ImageData from W3_ImageData where ID = 'wrclient'"
            };

            /// <summary>
            /// The base class runs the check and commands; this subclass only supplies them.
            /// </summary>
            public W3ClientTableUpdater()
                : base("Client Table Creation", IsRequiredQuery, UpdateCommands)
            {
            }
        }

        /// <summary>
        /// Without the ~, this is true only when the column exists and is computed. A missing or
        /// already stored column skips the step.
        /// </summary>
        public const string VERSION_COLUMN_IS_COMPUTED = "select cast(count(*) as bit) from sys.columns where object_id = object_id(N'W3_Version') and name = N'Version' and is_computed = 1";

        public const string DROP_VERSION_COLUMN = "alter table W3_Version drop column [Version];";

        /// <summary>
        /// Added as nullable and made NOT NULL only after being filled, because adding a NOT NULL
        /// column without a default fails on a table that already has rows.
        /// </summary>
        public const string CREATE_VERSION_COLUMN = "alter table W3_Version add [Version] varchar(16);";

        /// <summary>
        /// Example: 2016, 1, 5, -1 gives '2016.1.5.-1' and then '2016.1.5'. With BuildNum and
        /// Revision both -1, every '.-1' is removed, leaving '2016.1'.
        /// </summary>
        public const string UPDATE_VERSION_COLUMN = @"
update W3_Version 
set Version = convert(varchar(16), replace(replace(replace(replace(replace(
	convert(varchar(16), 'xxxx.yy.zzz.rrr')
	, 'xxxx', convert(varchar(4), MajorNum))
	, 'yy',   convert(varchar(2), MinorNum))
	, 'zzz',  convert(varchar(3), BuildNum))
	, 'rrr',  convert(varchar(3), Revision))
	, '.-1', convert(varchar(3), '')));
";

        public const string ALTER_VERSION_COLUMN_NOT_NULL = "alter table W3_Version alter column [Version] varchar(16) not null;";

        public const string FULLVERSION_COLUMN_IS_COMPUTED = "select cast(count(*) as bit) from sys.columns where object_id = object_id(N'W3_Version') and name = N'FullVersion' and is_computed = 1";

        public const string DROP_FULLVERSION_COLUMN = "alter table W3_Version drop column [FullVersion];";

        public const string CREATE_FULLVERSION_COLUMN = "alter table W3_Version add [FullVersion] char(7);";

        /// <summary>
        /// The minor part is padded to two digits: MajorNum 2016 with MinorNum 3 gives '2016.03',
        /// fitting char(7).
        /// </summary>
        public const string UPDATE_FULLVERSION_COLUMN = "update W3_Version set FullVersion = replace(replace('xxxx.yy', 'xxxx', MajorNum), 'yy', right('00' + convert(varchar(2), MinorNum), 2));";

        public const string ALTER_FULLVERSION_COLUMN_NOT_NULL = "alter table W3_Version alter column [FullVersion] char(7) not null;";

        public const string BUILD_COLUMN_IS_COMPUTED = "select cast(count(*) as bit) from sys.columns where object_id = object_id(N'W3_Version') and name = N'Build' and is_computed = 1";

        public const string DROP_BUILD_COLUMN = "alter table W3_Version drop column [Build];";

        public const string CREATE_BUILD_COLUMN = "alter table W3_Version add [Build] char(3);";

        /// <summary>
        /// Pads to three characters: BuildNum 7 gives '007'.
        /// </summary>
        public const string UPDATE_BUILD_COLUMN = "update W3_Version set Build = right('000' + convert(varchar(3), BuildNum), 3);";

        public const string ALTER_BUILD_COLUMN_NOT_NULL = "alter table W3_Version alter column [Build] char(3) not null;";

        /// <summary>
        /// Matches the table by name only, in any schema.
        /// </summary>
        public const string QUERY_DBUPDATELOG_TABLE_NOT_EXISTS = "select ~cast(count(*) as bit) from sys.tables where name = N'DBUpdatelog'";

        public const string QUERY_CREATE_DBUPDATELOG_TABLE = @"
create table [dbo].[DBUpdatelog]
( [filename] nvarchar(50) NULL
, [version] nvarchar(50) NULL
, [execdatetime] datetime NOT NULL
);
";
    }
}
