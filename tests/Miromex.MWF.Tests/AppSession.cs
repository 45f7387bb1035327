using Android.StandIn;
using AndroidHost;

namespace Miromex.MWF.Tests
{
    /// <summary>
    /// The app on the stand-in phone (AndroidHost) with its own data folder, against a fresh
    /// workflow service on 127.0.0.1. Configured: the service's host is already saved in Settings.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public readonly TestService Service = new TestService();
        public readonly string Data = Directory.CreateTempSubdirectory("mwf-phone-").FullName;
        public readonly Host Host;
        public string Screen;

        public AppSession(bool configured = true, DeviceOptions options = null)
        {
            Host = new Host(Data, options);
            if (configured)
            {
                File.WriteAllText(Path.Combine(Host.Phone.FilesFolder, "Settings.json"), "{\"WebServiceUrl\":\"" + Service.Url + "/\",\"Idle\":\"5\"}");
            }
            Screen = Host.Launch();
        }

        /// <summary>Typed touches, one after another; returns the last screen.</summary>
        public string Do(params string[] commands)
        {
            foreach (var command in commands) Screen = Host.Do(command);
            return Screen;
        }

        public string Login(string user = "alice") => Do("type UserNameEntry " + user, "type PasswordEntry " + user + "123", "tap LoginButton");

        public string SettingsFile => File.ReadAllText(Path.Combine(Host.Phone.FilesFolder, "Settings.json"));

        public void Dispose()
        {
            Host.Dispose();
            Service.Dispose();
            Directory.Delete(Data, true);
        }
    }
}
