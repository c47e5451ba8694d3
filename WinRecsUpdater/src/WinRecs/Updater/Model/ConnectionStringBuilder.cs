/*
 * Builds a SQL Server connection string from a server, an optional database and one of three
 * authentication modes, and ends every result with a 60-second connection timeout. Callers set the
 * properties first and then call BuildConnectionString. A blank server name or an unrecognised
 * authentication value is logged and thrown.
 */
using LORLANIX.Utils.Logging;
using System;

namespace WinRecs.Updater.Model
{
	public class ConnectionStringBuilder
	{
		private const string LorlanixUserName = "LORLANIXMain";

		private const string LorlanixPassword = "<PASSWORD>";

		public string ServerName { get; set; }

		public string DatabaseName { get; set; }

		public string UserName { get; set; }

		public string Password { get; set; }

		public AuthenticationType Authentication { get; set; }

		public string BuildConnectionString(bool includeDb = true)
		{
			if (string.IsNullOrWhiteSpace(ServerName))
				throw Log.Exception(new InvalidOperationException("Server name must have a valid value."));
			string connectionString = $"Server={ServerName};";
			// With includeDb false the Database key is left out. For example, Windows mode then
			// yields "Server=s;Trusted_Connection=True;Connection Timeout=60".
			if (includeDb)
				connectionString += $"Database={DatabaseName};";

			switch (Authentication)
			{
				case AuthenticationType.Lorlanix:
					// The Lorlanix case uses the fixed class constants and ignores the UserName
					// and Password properties.
					connectionString += $"User Id={LorlanixUserName};Password={LorlanixPassword};";
					break;
				case AuthenticationType.SqlServer:
					connectionString += $"User Id={UserName};Password={Password};";
					break;
				case AuthenticationType.Windows:
					connectionString += "Trusted_Connection=True;";
					break;
				default:
					throw Log.Exception(new InvalidOperationException());
			}

			connectionString += "Connection Timeout=60";
			return connectionString;
		}
	}
}
