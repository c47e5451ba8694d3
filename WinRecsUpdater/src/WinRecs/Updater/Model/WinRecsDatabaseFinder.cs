/*
 * Looks up WinRecs databases on a SQL Server instance. It can list those holding both W3_Version
 * and W3_ImageData with display names, test whether a database name exists, and test whether a
 * named database has W3_Version. Each method opens its own connection from the connector and logs
 * any exception instead of throwing it. On an exception, listing returns whatever rows were read
 * and the tests return false.
 */
using System;
using System.Collections.Generic;
using WinRecs.Updater.Tasks;
using System.Data;
using LORLANIX.Utils.Logging;

namespace WinRecs.Updater.Model
{
    public class WinRecsDatabaseFinder
    {
        private readonly IDbConnector connector;

        public WinRecsDatabaseFinder(IDbConnector connector)
        {
            this.connector = connector;
        }

        const string sql_is_winrecs_database = @"
--declare @db_name nvarchar(250); -- parameter name
--set @db_name = 'w3test'
declare @find nvarchar(max);
set @find = N'select count(*) from ' + quotename(@db_name) + '.sys.tables where name = ''W3_Version''';
exec sp_executesql @find;";

        /// <summary>
        /// Lists user databases that hold both W3_Version and W3_ImageData, shown as 'name
        /// (version)', or as the name alone when the version table has no row.
        /// </summary>
        const string sql_find_databases = @"
set nocount on
declare @sql nvarchar(max)
declare @name sysname
declare @version varchar(20)
declare @exists bit
declare @result table (name varchar(255), displayName varchar(255))


declare @cur cursor
set @cur = cursor local fast_forward for
	select name 
	from sys.databases
	where name not in 
	( 'master'
	, 'tempdb'
	, 'model'
	, 'msdb'
	, 'ReportServer'
	, 'ReportServerTempDB')

open @cur

while 1=1 begin
	fetch next from @cur into @name
	if @@fetch_status <> 0 break

	begin try

		set @sql = N'select @exists = case count(*) when 2 then 1 else 0 end from ' + quotename(@name) + '.INFORMATION_SCHEMA.TABLES where TABLE_NAME in (''W3_Version'', ''W3_ImageData'');'
		exec sp_executesql @sql, N'@exists bit out', @exists out

		if @exists = 0 continue

		set @version = null
		set @sql = N'select top 1 @version = Version from ' + quotename(@name) + '.dbo.W3_Version;'
		exec sp_executesql @sql, N'@version varchar(20) out', @version out

		insert @result (name,displayName) values (@name, @name + isnull(' (' + @version + ')', '') )

	end try
	begin catch
	end catch
end

close @cur
deallocate @cur

select name, displayName from @result order by displayName
";

        /// <summary>
        /// Runs the cursor script and returns its rows in display-name order. A failure partway
        /// through reading still returns the rows already added.
        /// </summary>
        public IEnumerable<DatabaseName> GetWinRecs3Databases()
        {
            var result = new List<DatabaseName>();
            try
            {
                using (var conn = this.connector.CreateConnection())
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql_find_databases;
                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            // Column 0 is the raw database name; column 1 is the display text,
                            // such as 'name (2016.1.5)'.
                            result.Add(new DatabaseName(rdr.GetString(0), rdr.GetString(1)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Counts databases with this name in sys.databases; it does not check their tables.
        /// </summary>
        const string sql_database_exists = @"select count(*) from sys.databases where name = @name";

        /// <summary>
        /// True for any database with this name, WinRecs or not. A null or non-int scalar counts as
        /// 0.
        /// </summary>
        public bool WinRecs3DatabaseExists(string name)
        {
            int result = 0;
            try
            {
                using (var conn = this.connector.CreateConnection())
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql_database_exists;
                    var paramName = cmd.CreateParameter();
                    paramName.ParameterName = "@name";
                    paramName.DbType = DbType.String;
                    paramName.Value = name;
                    cmd.Parameters.Add(paramName);
                    result = (cmd.ExecuteScalar() as int?) ?? 0;
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
            return result > 0;
        }

        /// <summary>
        /// True only when the named database has a W3_Version table; W3_ImageData is not required
        /// here, unlike in the listing.
        /// </summary>
        public bool DatabaseIsWinRecs3(string name)
        {
            int result = 0;
            try
            {
                using (var conn = this.connector.CreateConnection())
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql_is_winrecs_database;
                    var paramName = cmd.CreateParameter();
                    paramName.ParameterName = "@db_name";
                    paramName.DbType = DbType.String;
                    // Size 250 matches the nvarchar(250) width the script expects for @db_name.
                    paramName.Size = 250;
                    paramName.Value = name;
                    cmd.Parameters.Add(paramName);
                    // The scalar is the count from the dynamic select that sp_executesql runs.
                    result = (cmd.ExecuteScalar() as int?) ?? 0;
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
            return result > 0;
        }
    }
}
