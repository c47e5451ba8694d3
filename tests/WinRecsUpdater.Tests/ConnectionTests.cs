using System.Net;
using System.Net.Sockets;
using WinRecs.Updater.Model;
using Xunit;

namespace WinRecsUpdater.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void ConnectionAndDatabaseChecksGoToTheServer()
        {
            using (var server = new StandIn())
            {
                var model = new WizardModel { ServerName = server.ServerName, DatabaseName = "WR3", Authentication = AuthenticationType.SqlServer, UserName = "sa", Password = "secret" };

                Assert.True(model.TestConnection());
                Assert.Empty(model.GetWinRecs3Databases());
                Assert.False(model.SelectedDatabaseExists());
                Assert.False(model.SelectedDatabaseIsWinRecs());
                // The journal must hold the sys.databases query, then the @name parameter and then
                // the @db_name parameter, in that order.
                TestFiles.AssertInOrder(server.Journal, "from sys.databases", "@name = WR3", "@db_name = WR3");
            }
        }

        [Fact]
        public void ConnectionToAPortNobodyListensOnFails()
        {
            // Port 0 lets the system pick a free port. Stopping the listener at once leaves that
            // port with no listener, so the connection is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var model = new WizardModel { ServerName = $"127.0.0.1,{port}", Authentication = AuthenticationType.SqlServer, UserName = "sa", Password = "secret" };

            Assert.False(model.TestConnection());
        }
    }
}
