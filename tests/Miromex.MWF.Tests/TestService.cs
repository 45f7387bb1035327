using Microsoft.AspNetCore.Builder;
using System.Net;
using System.Net.Sockets;
using Miromex.MWF.Business.Data;
using Miromex.MWF.Business.Entities;
using Miromex.MWF.Business.Helpers;
using MwfServer;

namespace Miromex.MWF.Tests
{
    /// <summary>
    /// Starts the workflow service stand-in in-process on 127.0.0.1 (a free port) with fresh data,
    /// points the business library at it and clears the library's session. Dispose stops it.
    /// </summary>
    public sealed class TestService : IDisposable
    {
        readonly WebApplication app;

        public string Url { get; }

        public TestService()
        {
            Url = $"http://127.0.0.1:{FreePort()}";
            app = ServiceApp.Create(new[] { "--urls", Url, "--Logging:LogLevel:Default=Warning" });
            app.StartAsync().GetAwaiter().GetResult();
            ConfigurationHelper.Settings = new Settings { WebServiceUrl = Url + "/" };
            SessionHelper.BellatrixToken = string.Empty;
            SessionHelper.LoggedInUserInfo = new LoginModel();
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Logs in as the login page does.</summary>
        public static KeyValuePair<bool, string> Login(string user, string password) =>
            new AuthenticateManager().Login(new LoginModel { UserName = user, Password = password, DeviceToken = "Android-test-device" }).Result;

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }
}
