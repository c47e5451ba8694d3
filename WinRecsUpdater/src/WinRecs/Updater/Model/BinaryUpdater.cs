/*
 * Replaces one row of W3_ImageData with the contents of a binary source, but only when the version
 * stored for this updater's ID is older than the requested version. UploadBinary opens one
 * connection and one transaction and opens the resource stream before the version check. If
 * CanPostFile allows the upload, it replaces the row, then calls UpdateDatabaseVersion and
 * UpdateAuditTable, and commits. Any exception rolls everything back. Every query is keyed by the
 * ID passed to the constructor.
 */
using System;
using System.Data;
using System.IO;
using WinRecs.Updater.Content;
using WinRecs.Updater.Tasks;
using LORLANIX.Utils.Logging;
using LORLANIX.Zipper;

namespace WinRecs.Updater.Model
{
    public class BinaryUpdater : DatabaseConnector
    {
        private readonly BinarySource binarySource;
        private readonly string id;

        /// <summary>
        /// Yields the stored Version text for the ID, or no value at all when the ID has no row
        /// yet.
        /// </summary>
        const string GET_BINARY_VERSION = @"select [Version] from W3_ImageData where ID = @id";

        public BinaryUpdater(IDbConnector connector, BinarySource binarySource, string id)
            : base(connector)
        {
            this.binarySource = binarySource;
            this.id = id;
        }

        public void UploadBinary(Version upgradeVersion)
        {
            using (var connection = this.CreateConnection())
            using (var transaction = connection.BeginTransaction())
            {
                try
                {
                    // The stream is opened before the check, so it is disposed after the if
                    // whether or not anything was posted.
                    using (var file = this.binarySource.GetResourceStream())
                    if (this.CanPostFile(connection, transaction, upgradeVersion))
                    {
                        this.PostFile(connection, transaction, upgradeVersion, file);
                        this.UpdateDatabaseVersion(connection, transaction, upgradeVersion);
                        this.UpdateAuditTable(connection, transaction, upgradeVersion);
                    }

                    // Commit also runs when the stored version was current; the transaction then
                    // simply has no changes.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    throw Log.Exception(ex);
                }
            }
        }

        private bool CanPostFile(IDbConnection connection, IDbTransaction transaction, Version upgradeVersion)
        {
            using (var command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = GET_BINARY_VERSION;
                this.AddStringParameter(command, "@id", 50, this.id);
                try
                {
                    Log.Message($"Checking for current version of {this.id}");
                    // A missing row or NULL gives an empty string from Convert.ToString, and text
                    // that does not parse also fails TryParse; all of these count as 0.0, so the
                    // first upload of an ID always proceeds.
                    if (!Version.TryParse(Convert.ToString(command.ExecuteScalar()), out var currentVersion))
                    {
                        currentVersion = new Version(0, 0);
                    }
                    Log.Message($"Current version of {this.id} is {currentVersion}");
                    // The comparison is strict, so an equal version is skipped. Undefined parts
                    // compare as -1, so stored 2016.1 counts as older than 2016.1.0.
                    return currentVersion < upgradeVersion;
                }
                catch (Exception ex)
                {
                    Log.Exception(ex, $"Cannot determine version of {this.id}");
                    throw;
                }
            }
        }

        private void PostFile(IDbConnection connection, IDbTransaction transaction, Version version, Stream file)
        {
            try
            {
                // The row is deleted and reinserted rather than updated, which also covers the
                // case where no row exists. Both statements use the caller's transaction, so a
                // failed insert leaves the old row after rollback.
                using (var command = CreateCommand(connection, @"delete W3_ImageData where ID = @ID", null))
                {
                    this.AddStringParameter(command, "@ID", 50, this.id);
                    command.Transaction = transaction;
                    command.ExecuteNonQuery();
                }

                var filedata = ReadFully(file);

                using (var command = CreateCommand(connection, @"insert into W3_ImageData(ID, [Version], ImageData) values (@ID, @Version, @ImageData)", null))
                {
                    this.AddStringParameter(command, "@ID", 50, this.id);
                    // Size 12 matches the varchar(12) Version column of W3_ImageData.
                    this.AddStringParameter(command, "@Version", 12, version.ToBuildString());
                    this.AddBinaryParameter(command, "@ImageData", filedata.Length, filedata);
                    command.Transaction = transaction;
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                throw;
            }
        }

        /// <summary>
        /// Copies in 16 KB chunks from the stream's current position until Read returns 0. It then
        /// returns the whole content as one array and leaves disposing the input to the caller.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Each constant equals its own identifier through nameof, for example IDs.wrclient is
        /// "wrclient", the ID the schema migration gives to rows copied from W3_Client.
        /// </summary>
        public static class IDs
        {
            public const string wrclient = nameof(wrclient);

            public const string autobatch = nameof(autobatch);

            public const string hl7listener = nameof(hl7listener);
            
            public const string hl7queue = nameof(hl7queue);
        }
    }
}
