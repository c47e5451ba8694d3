/*
 * Wraps a SqlException raised while running a script entry in an exception whose message names the
 * entry and includes its query text. A ScriptEntry is named by its index and a
 * VersionedScriptEntry by its version.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using WinRecs.Updater.Content;

namespace WinRecs.Updater.Model
{
    public class ScriptEntrySqlException : Exception
    {
        public ScriptEntrySqlException(ScriptEntry query, SqlException innerException)
            : base(GetMessage(query), innerException)
        {
        }

        public ScriptEntrySqlException(VersionedScriptEntry query, SqlException innerException)
            : base(GetMessage(query), innerException)
        {
        }

        private static string GetMessage(ScriptEntry query)
        {
            // Keeps at most the first 2000 characters, so a 5000-character script shows only its
            // start in the message.
            string text = new string(query.Text.Take(2000).ToArray());

            return string.Format(@"QUERY ERROR:
Script Index: {0}; 
Query Text:
{1} ", query.Index, text);
        }

        private static string GetMessage(VersionedScriptEntry query)
        {
            string text = new string(query.Text.Take(2000).ToArray());

            return string.Format(@"QUERY ERROR:
Script Version: {0}; 
Query Text:
{1} ", query.Version, text);
        }
    }
}
