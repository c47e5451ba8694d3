/*
 * Reports SQL Server details to the log. The task runs a batch that returns one text column of
 * lines, and the receiver writes each line, tab-indented, into a single log message.
 */
using System;
using System.Data;
using System.Text;
using WinRecs.Updater.Tasks;
using LORLANIX.Utils.Logging;

namespace WinRecs.Updater.Model
{
    public class SqlServerInfoTask : ReaderDbTask
    {
        private static string commandText
        {
            get
            {
                // The temp table is dropped first so the batch can run again in the same session.
                // The service name and server name lines come first. Each xp_msver row then
                // becomes 'Name: value', using Character_Value, else Internal_Value, else an empty
                // string.
                return @"
if object_id('tempdb..#xp_msver_results') is not null
    drop table #xp_msver_results; 
create table #xp_msver_results
( [Index] int
, [Name] nvarchar(250)
, Internal_Value nvarchar(500)
, Character_Value nvarchar(500)
);
insert #xp_msver_results([Index], [Name], Internal_Value, Character_Value)
EXEC xp_msver;

select 'ServiceName: ' + @@SERVICENAME union all
select 'ServerName: ' + @@SERVERNAME union all
select [Name] + ': ' + isnull(Character_Value, isnull(Internal_Value, '')) 
from #xp_msver_results;
";
            }
        }

        public SqlServerInfoTask(
            IDbConnector connector
            , IReaderDbTaskActionReceiver receiver
            )
            : base(connector, commandText, receiver)
        {

        }
    }

    public class SqlServerInfoTaskActionReceiver : ReaderDbTaskActionReceiver
    {
        public override void PerformAction(IReaderDbTaskJob task)
        {

            StringBuilder sb = new StringBuilder();
            IDataReader reader = task.Reader;
            while (reader.Read())
            {
                sb.AppendLine(string.Format("\t{0}", reader.GetString(0)));
            }

            Log.Message(sb.ToString());
        }
    }
}
