/*
 * Drives the login screen: it fills its labels from the localized resource table, pre-fills saved
 * credentials when a web service URL is configured, and sends users to settings when one is not.
 * On login it builds a LoginModel with a prefixed push device token and authenticates on a worker
 * thread behind a progress dialog. After a successful login it stores the credentials in the
 * shared settings, writes them to a JSON file, starts the idle timer and opens the home page.
 */
using Android.Util;
using Miromex.MWF.Business.Data;
using Miromex.MWF.Business.Entities;
using Miromex.MWF.Business.Helpers;
using Newtonsoft.Json;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Miromex.MWF.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class LoginPage : ContentPage

    {
        /// <summary>
        /// Holds a fresh Settings object until CheckConfigurations replaces it with the shared
        /// ConfigurationHelper.Settings instance. The login handler then writes credentials into
        /// this object and reads its idle value.
        /// </summary>
        Settings settings = new Settings();
        public LoginPage()
        {         
            InitializeComponent();
            SetResourceText();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Runs each time the page becomes visible, so coming back from SettingsPage re-checks the
        /// configuration and refreshes the pre-filled fields.
        /// </summary>
        protected override void OnAppearing()
        {
            CheckConfigurations();
        }

        public async void requestForPermissions()
        {
            try
            {
                // Asks for permission only when storage access is not already granted, and shows
                // the rationale alert first when the platform says one should be shown.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (status != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                    {
                        await DisplayAlert("Need Storage Permission", "For, write and read external storage file", "OK");
                    }
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);

                    // The request returns a dictionary keyed by permission, so the storage entry
                    // gives the new status for the second check below.
                    status = results[Permission.Storage];
                }
                if (status != PermissionStatus.Granted)
                {
                    await DisplayAlert("Storage Permission Denied", "Can not continue, try again.", "OK");

                }
            }
            catch (Exception ex)
            {
                // Failures are logged with the message only and end the method without telling the
                // user.
                Log.Debug("", ex.Message);
            }
        }

        private bool CheckConnection()
        {
            var networkConnection = DependencyService.Get<Interface.INetworkConnection>();
            // The service refreshes its state here, so IsConnected is read only after this call.
            networkConnection.CheckNetworkConnection();

            return networkConnection.IsConnected;
        }
        private async void CheckConfigurations()
        {
            // The login button is enabled only when shared settings exist and contain a web
            // service URL.
            if (ConfigurationHelper.Settings != null && !string.IsNullOrEmpty(ConfigurationHelper.Settings.WebServiceUrl))
            {
                settings = ConfigurationHelper.Settings;
                LoginButton.IsEnabled = true;

                UserNameEntry.Text = settings.User == null ? string.Empty : settings.User;
                if (settings.Password != null)
                {
                    // Saved passwords are Base64 of their UTF-8 bytes, as written by
                    // SetSettingsFile, so they are decoded back to text here.
                    var pwdByte = Convert.FromBase64String(settings.Password);
                    PasswordEntry.Text = Encoding.UTF8.GetString(pwdByte, 0, pwdByte.Length);
                }
                else
                {
                    PasswordEntry.Text = string.Empty;
                }
            }
            else
            {
                LoginButton.IsEnabled = false;

                // DisplayAlert returns true when the accept button, labelled with the GoToSettings
                // text, is tapped.
                if (await DisplayAlert(ResourceTextHelper.ResourceData["LoginPage"]["InvalidHost"], ResourceTextHelper.ResourceData["LoginPage"]["EnterValidHost"], ResourceTextHelper.ResourceData["LoginPage"]["GoToSettings"], ResourceTextHelper.ResourceData["Common"]["Cancel"]))
                {
                    await Navigation.PushAsync(new SettingsPage());
                }
            }
        }

        private void SetResourceText()
        {
            // The UserName, Password, Settings and Login keys are read only inside this check.
            if (ResourceTextHelper.ResourceData["LoginPage"].Keys != null)
            {
                UserNameEntry.Placeholder = ResourceTextHelper.ResourceData["LoginPage"]["UserName"];
                PasswordEntry.Placeholder = ResourceTextHelper.ResourceData["LoginPage"]["Password"];
                UserNameEntry.Focus();
                SettingsButton.Text = ResourceTextHelper.ResourceData["LoginPage"]["Settings"];
                LoginButton.Text = ResourceTextHelper.ResourceData["LoginPage"]["Login"];
            }
        }

        protected async void OnLoginButtonClicked(object sender, EventArgs e)
        {
            // Login needs a push token, either the one obtained in this run
            // (App.FirebaseDeviceToken) or the one saved in settings. The current one is
            // preferred, both here and in SetSettingsFile.
            if (string.IsNullOrEmpty(App.FirebaseDeviceToken) && string.IsNullOrEmpty(ConfigurationHelper.Settings.DeviceToken))
            {
                await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], ResourceTextHelper.ResourceData["Common"]["ErrorConnectingFirebase"], ResourceTextHelper.ResourceData["Common"]["OK"]).ConfigureAwait(false);
                return;
            }
        
            var user = new LoginModel()
            {
                UserName = UserNameEntry.Text,
                Password = PasswordEntry.Text,
                DeviceToken = ResourceTextHelper.ResourceData["Common"]["AndroidPrefix"] + (!string.IsNullOrEmpty(App.FirebaseDeviceToken) ? App.FirebaseDeviceToken : ConfigurationHelper.Settings.DeviceToken)
            };

            // Both user name and password must be non-empty, otherwise the EmptyUserName alert is
            // shown and no request is sent.
            if (!AreCredentialsEntered(user))
            {
                await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Alert"], ResourceTextHelper.ResourceData["LoginPage"]["EmptyUserName"], ResourceTextHelper.ResourceData["Common"]["OK"]);
            }
            else
            {
                bool IsServiceCallCompleted = false;

                KeyValuePair<bool, string> isValid = default(KeyValuePair<bool, string>);
                var progressIndicator = DependencyService.Get<Interface.IProgressIndicator>();
                progressIndicator.ShowDialog("Loading...");
                // Login runs on a worker thread and its Result is waited on there, so the UI
                // thread stays free while the progress dialog is shown.
                await Task.Run(() =>
                {
                    var authenticateManager = new AuthenticateManager();
                    isValid = authenticateManager.Login(user).Result;
                    IsServiceCallCompleted = true;
                });
                // The flag is set only after Login returns, so the dialog is hidden only when the
                // call has completed.
                if (IsServiceCallCompleted)
                {
                    progressIndicator.HideDialog();
                }
                // Key reports success, and on failure Value carries the message shown to the user.
                if (isValid.Key)
                {
                    App.IsUserLoggedIn = true;
                    // Credentials are saved only after a successful login, so the next visit
                    // pre-fills only accepted values.
                    SetSettingsFile(settings);
                    SetIdleTimer(settings.Idle);
                    await Navigation.PushAsync(new HomePage());
                   
                }
                else
                {
                    await DisplayAlert(ResourceTextHelper.ResourceData["LoginPage"]["LoginFailed"], isValid.Value, ResourceTextHelper.ResourceData["Common"]["OK"]);
                }
            }
        }

        private void SetIdleTimer(string idleMin)
        {
            if (!string.IsNullOrEmpty(idleMin))
            {
                double idle = 0;
                // A value that does not parse leaves idle at 0, so no timer is started. The
                // setting is in minutes, so "1.5" gives 1.5 × 60 = 90 seconds.
                double.TryParse(idleMin, out idle);

                if (idle != 0)
                {
                    var idelTimer = DependencyService.Get<Interface.IIdelTimer>();
                    idelTimer.StartTimerWithSec(Convert.ToInt32(idle * 60));
                }
            }
        }

        private bool AreCredentialsEntered(LoginModel user)
        {
            return !string.IsNullOrEmpty(user.UserName) && !string.IsNullOrEmpty(user.Password);
        }

        protected async void OnSettingsButtonClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SettingsPage());
        }

        private void SetSettingsFile(Settings settings)
        {
            settings.User = UserNameEntry.Text;
            settings.Password = Convert.ToBase64String(Encoding.UTF8.GetBytes(PasswordEntry.Text));
            settings.DeviceToken = !String.IsNullOrEmpty(App.FirebaseDeviceToken) ? App.FirebaseDeviceToken : ConfigurationHelper.Settings.DeviceToken;
            // Publishes the updated object, so later reads of ConfigurationHelper.Settings see the
            // new user, password and token.
            ConfigurationHelper.Settings = settings;
            var fileName = ResourceTextHelper.ResourceData["Common"]["SettingsFile"];
            var fileContents = JsonConvert.SerializeObject(settings);
            var save = DependencyService.Get<Interface.ISaveAndLoadFile>();
            // The save is started without awaiting it, so the caller moves on to navigation while
            // the file is written.
            save.SaveTextAsync(fileName, fileContents);
        }
    }
}
