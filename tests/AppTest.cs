extern alias server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using SysaVia.Data;
using SysaVia.Droid.Helpers;
using Store = server::SysaVia.Server.Store;
using ServerApp = server::SysaVia.Server.ServerApp;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SysaVia.Tests
{
    /// <summary>
    /// Every test gets the server replacement fresh from its seed on a free loopback port (API_URL
    /// points at it), a fresh HOME and a new database created by the app's own DBUpdate.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected WebApplication Server { get; }
        protected Store Store { get; }
        readonly string home;

        protected AppTest()
        {
            Server = ServerApp.Start("http://127.0.0.1:0");
            Store = Server.Services.GetRequiredService<Store>();
            Environment.SetEnvironmentVariable("API_URL", Server.Urls.First() + "/");

            home = Directory.CreateTempSubdirectory("sysavia-home-").FullName;
            // The app keeps its database in the Personal folder, which .NET maps to ~/Documents.
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            DbContext.connection?.Close();
            DbContext.connection = null;
            DbContext.SetSQLiteConnection();
            new DBUpdate().RunDBUpdates();
            userVars.serverUserId = 0;
            userVars.serverComapanyId = 0;
        }

        /// <summary>Points the app at a port where nothing listens.</summary>
        protected static void ServerUnreachable() => Environment.SetEnvironmentVariable("API_URL", "http://127.0.0.1:9/");

        /// <summary>Logs in through the app's own login; the seed's user with every right by default.</summary>
        protected static void LogIn(string username = "ola", string password = "ola123") =>
            Assert.Equal(Enums.LoginEnums.LoginOk, LoginHelper.LoginHelper.Login(username, password, true));

        public void Dispose()
        {
            DbContext.connection.Close();
            DbContext.connection = null;
            Server.DisposeAsync().AsTask().Wait();
            Directory.Delete(home, true);
        }
    }
}
