/*
 * Checks how ConnectionStringBuilder writes the server, database and login parts for each
 * authentication type, and that a blank server name is refused.
 */
using System;
using WinRecs.Updater.Model;
using Xunit;

namespace WinRecsUpdater.Tests
{
    public class ConnectionStringBuilderTests
    {
        [Theory]
        [InlineData(AuthenticationType.Lorlanix, "User Id=LORLANIXMain;")]
        [InlineData(AuthenticationType.SqlServer, "User Id=sa;Password=secret;")]
        [InlineData(AuthenticationType.Windows, "Trusted_Connection=True;")]
        public void EachAuthenticationHasItsLogin(AuthenticationType authentication, string login)
        {
            // UserName and Password are set in every row. The expected prefixes show that Lorlanix
            // uses its own user id and Windows a trusted connection instead of them.
            var builder = new ConnectionStringBuilder { ServerName = "SQL01", DatabaseName = "WR3", Authentication = authentication, UserName = "sa", Password = "secret" };

            Assert.StartsWith("Server=SQL01;Database=WR3;" + login, builder.BuildConnectionString());
            // With false, the Database part is left out and the login follows the server directly.
            Assert.StartsWith("Server=SQL01;" + login, builder.BuildConnectionString(false));
        }

        [Fact]
        public void EmptyServerNameFails()
        {
            // A name of only a space counts as empty, so building throws
            // InvalidOperationException.
            var builder = new ConnectionStringBuilder { ServerName = " ", DatabaseName = "WR3" };

            Assert.Throws<InvalidOperationException>(() => builder.BuildConnectionString());
        }
    }
}
