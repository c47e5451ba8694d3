/*
 * Applies versioned update script files to a database, one file at a time. The enumerator lists
 * the files newer than a given version and yields the entries inside each file.
 * RunUpdateScriptFile opens a connection and a transaction, and RunFile runs every entry, then
 * writes a log row and the new version inside that same transaction. SQL errors from entries are
 * wrapped in ScriptEntrySqlException so the caller can tell them apart from other failures.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using WinRecs.Updater.Content;
using WinRecs.Updater.Tasks;
using LORLANIX.Utils.Logging;

namespace WinRecs.Updater.Model
{
    public class UpdateScriptFileRunner : DatabaseConnector
    {
        /// <summary>
        /// The same enumerator picks which files to run and supplies the script entries inside each
        /// one.
        /// </summary>
        private readonly IVersionedScriptEnumerator scripts;

        public UpdateScriptFileRunner(IDbConnector connector, IVersionedScriptEnumerator scripts) : base(connector)
        {
            this.scripts = scripts;
        }

        /// <summary>
        /// Only ScriptEntrySqlException honours this flag; any other exception is always rethrown.
        /// </summary>
        public bool IsContinueOnError { get; set; }

        public IEnumerable<VersionedScriptFile> ScriptFilesNewerThan(Version version)
        {
            return scripts.ScriptFilesNewerThan(version);
        }

        /// <summary>
        /// Each file runs in its own transaction, so a failure rolls back only that file's scripts,
        /// its log row and its version change.
        /// </summary>
        public void RunUpdateScriptFile(VersionedScriptFile file)
        {
            
           Log.Message(string.Format("Running Script File: {0}", file));

           // Used only to label log messages on failure.
           var fileName = file.PartKey.Uri;

            // The transaction is disposed before the connection, so any uncommitted work is
            // discarded when either catch rethrows.
            using (IDbConnection connection = CreateConnection())
            using(IDbTransaction transaction = connection.BeginTransaction())
            {
                try
                {
                    RunFile(connection, transaction, file);

                    transaction.Commit();
                }
                catch (ScriptEntrySqlException ex)
                {
                    // An error that aborts the batch has already rolled the transaction back.
                    if (transaction.Connection != null)
                        transaction.Rollback();

                    string message =
                        string.Format(@"Script File: {0}", fileName);

                   Log.Exception(ex, message);

                    // With continue-on-error the failed file stays rolled back and later files
                    // still run; otherwise the exception is rethrown.
                    if (!IsContinueOnError)
                    {
                        throw ex;
                    }

                }
                catch (Exception ex)
                {
                    // Same null check as above: the transaction may no longer have a connection to
                    // roll back.
                    if (transaction.Connection != null)
                        transaction.Rollback();
                    Log.Exception(ex, string.Format("EXCEPTION: script file: {0}", fileName));
                    
                    // A bare throw keeps the original stack trace.
                    throw;
                }
            }


        }

        private void RunFile(IDbConnection connection, IDbTransaction transaction, VersionedScriptFile file)
        {
            // All entries are read into a list before the first command runs, so an error while
            // reading them stops the file before anything executes.
            foreach (var query in scripts.Scripts(file).ToList())
            {
                RunCommand(connection, transaction, query);
            }

            // The log row and version update share the transaction, so a file counts as applied
            // only if everything in it succeeded.
            UpdateDatatabaseUpdateLog(connection, transaction, file);
            UpdateDatabaseVersion(connection, transaction, file.Version);
        }

        private void UpdateDatatabaseUpdateLog(IDbConnection connection, IDbTransaction transaction, VersionedScriptFile file)
        {
            string filename = file.PartKey.Uri.ToString();
            // Only the last 50 characters of the path are kept, e.g. a 70-character path keeps
            // characters 20 onward.
            int startIndex = Math.Max(filename.Length - 50, 0);
            filename = filename.Substring(startIndex);
            string version = file.Version.ToString();

            try
            {

                // The filename and version are passed as parameters rather than put into the SQL
                // text, and the time comes from the server's getdate().
                using (IDbCommand c = CreateCommand(connection,
                    @"insert into DBUpdatelog (filename, version , execdatetime) values (@filename, @version, getdate())"))
                {
                    AddParameter(c, "@filename", DbType.String, filename);
                    AddParameter(c, "@version", DbType.String, version);
                    c.Transaction = transaction;
                    c.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                string message =
                string.Format(@"DATABASE UPDATE LOG ERROR:
Script Version: {0}; 
Script File: {1}
Query Text: {2}", file.Version, file.PartKey.Uri, @"insert into DBUpdatelog (filename, version , execdatetime) values (@filename, @version, getdate())");

                Log.Exception(ex, message);
                // The exception is rethrown unwrapped, so a failing log insert reaches the general
                // catch and stops the run even with IsContinueOnError set.
                throw;
            }

        }

        protected void RunCommand(IDbConnection connection, IDbTransaction transaction, ScriptEntry query)
        {
            try
            {
                using (IDbCommand c = CreateCommand(connection, query.Text))
                {

                    c.Transaction = transaction;
                    c.ExecuteNonQuery();
                }
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
              Log.Exception(ex, string.Format("Error running query {0}", query.Index));
              // The wrapper carries the failing entry, and its type lets RunUpdateScriptFile apply
              // continue-on-error to entry failures only.
              throw new ScriptEntrySqlException(query, ex);
            }
            catch (Exception ex)
            {
                // Non-SQL errors are logged without the entry index and rethrown unchanged.
                Log.Exception(ex);
                throw;
            }
        }
    }
}
