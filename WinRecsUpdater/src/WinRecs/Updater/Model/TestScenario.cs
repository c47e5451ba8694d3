/*
 * Prepares the database a test run starts from, as described by a TestWizardModel. Unless the
 * model reuses an existing database, it drops and recreates the database over the server
 * connection. It then optionally adds a version table with one version row, and adds an audit
 * table, over the database connection. Every scenario batch from the model then runs on the
 * database connection. All statements go through ExecuteNonQuery, which logs the SQL and opens a
 * connection only when it is not already open.
 */
using WinRecs.Updater.Content;
using System;
using System.Data;
using WinRecs.Updater.Model;
using WinRecs.Updater.Tasks;
using LORLANIX.Utils.Logging;

namespace WinRecs.Updater.Model
{
    public class TestScenario
    {
        private readonly IDbConnection serverConnection;
        private readonly IDbConnection databaseConnection;
        private readonly TestWizardModel testModel;

        public TestScenario(IDbConnection serverConnection, IDbConnection databaseConnection, TestWizardModel testModel)
        {
            this.serverConnection = serverConnection;
            this.databaseConnection = databaseConnection;
            this.testModel = testModel;
        }

        public void InitializeTestScenario()
        {
            // Database setup must come first, since the scenario batches run against the database
            // it creates.
            SetUpDatabase();
            CreateScenario();
        }

        private void SetUpDatabase()
        {
            if (!testModel.UseExistingDatabase)
            {
                DropTestDatabaseIfExists();
                CreateTestDatabase();
                CreateVersionTable();
                CreateAuditTable();
            }
        }

        private void CreateScenario()
        {
            foreach (string scriptEntry in testModel.Scenario)
            {
                ExecuteNonQuery(databaseConnection, scriptEntry);
            }
        }

        private void DropTestDatabaseIfExists()
        {
            string databaseName = testModel.DatabaseName;
            // The name is escaped two ways: quotes are doubled for the N'...' literal, and closing
            // brackets are doubled for the [...] identifier. For example, ab'c]d becomes
            // N'ab''c]d' and [ab'c]]d].
            string quotedName = databaseName.Replace("'", "''");
            string bracketedName = databaseName.Replace("]", "]]");

            // Switching to single-user mode with rollback immediate ends other sessions, so open
            // connections do not block the drop.
            string sql = string.Format(@"use master;
if exists(select * from sys.databases where name = N'{0}') begin
    alter database [{1}] set single_user with rollback immediate;
    drop database [{2}]
end", quotedName, bracketedName, bracketedName);

            ExecuteNonQuery(serverConnection, sql);
        }

        private void CreateTestDatabase()
        {
            string databaseName = testModel.DatabaseName;
            string sql = string.Format("create database [{0}]", databaseName.Replace("]", "]]"));
            ExecuteNonQuery(serverConnection, sql);
        }

        private void CreateVersionTable()
        {
            // When CreateVersionTable is false, neither the table nor its version row is created.
            if (!testModel.CreateVersionTable)
                return;

            string sql;
            // Only Old selects the string-column layout; New and None both get the numeric layout.
            if (testModel.VersionTableSchema == TestWizardModel.VersionTableSchemaType.Old)
            {
                sql = @"
CREATE TABLE [dbo].[W3_Version](
	[FullVersion] [varchar](50) NULL,
	[Grouper] [varchar](50) NULL,
	[codeSmart] [varchar](50) NULL,
	[Build] [varchar](50) NULL
) ON [PRIMARY]
";
            }
            else
            {
                // Computed columns build the text forms. For 3, 5, 12, -1, Version is '3.5.12'
                // because '.-1' is stripped, and FullVersion pads the minor to give '3.05'. Build
                // pads to '012' and becomes null when BuildNum is -1.
                sql = @"
create table dbo.W3_Version
( MajorNum int not null
, MinorNum int not null
, BuildNum int not null
, Revision int not null
, Grouper varchar(25) null
, codeSmart varchar(25) null
, Version AS (replace(replace(replace(replace(replace('a.b.c.d', 'a', MajorNum), 'b', MinorNum), 'c', BuildNum), 'd', Revision), '.-1', ''))
, FullVersion AS (convert(varchar(4), MajorNum) + '.' + right('00' + convert(varchar(2), MinorNum), 2))
, Build AS (right('000'+convert(varchar(3), nullif(BuildNum, -1)), 3))
) 
";
            }

            ExecuteNonQuery(databaseConnection, sql);

            // A missing or unparsable DatabaseVersion arrives as 0.0, whose Build and Revision are
            // -1. In the numeric layout this gives a Version of '0.0'.
            Version version = testModel.DatabaseVersion;
            string insertVersionSql;
            if (testModel.VersionTableSchema == TestWizardModel.VersionTableSchemaType.Old)
            {
                // {1:00} pads the minor to two digits, so 3 and 5 give '3.05', the same shape as
                // FullVersion in the numeric layout.
                insertVersionSql = string.Format(@"
INSERT [dbo].[W3_Version]
([FullVersion]
,[Grouper]
,[codeSmart]
,[Build])
VALUES
('{0}.{1:00}'
,'2.9.2.1'
,'2.0.0.1'
,'')
", version.Major, version.Minor
                );
            }
            else
            {
                insertVersionSql = string.Format(@"
INSERT [dbo].[W3_Version]
(MajorNum
,MinorNum
,BuildNum
,Revision
,Grouper
,codeSmart)
VALUES
({0}
,{1}
,{2}
,{3}
,'2.9.2.1'
,'2.0.0.1')
", version.Major, version.Minor, version.Build, version.Revision
                );
            }

            ExecuteNonQuery(databaseConnection, insertVersionSql);
        }

        private void CreateAuditTable()
        {
            string sql = @"
CREATE TABLE [dbo].[AUD_DatabaseUpdate](
	[UpdateID] [varchar](50) NULL,
	[UpdateName] [varchar](50) NULL,
	[UpdateDescription] [varchar](250) NULL,
	[SystemVersion] [varchar](50) NULL,
	[ExecutionDate] [datetime] NULL,
	[UserID] [int] NULL,
	[FilePath] [varchar](250) NULL
) ON [PRIMARY]
";
            ExecuteNonQuery(databaseConnection, sql);
        }

        private void ExecuteNonQuery(IDbConnection connection, string sql)
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                if (connection.State != ConnectionState.Open) connection.Open();

                Log.Details(sql);
                command.ExecuteNonQuery();
            }
        }
    }
}
