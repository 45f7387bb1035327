/*
 * Sets up the application's root object. On construction it loads the embedded localization JSON,
 * writes it to local storage and reads it back into ResourceTextHelper.ResourceData. It then reads
 * the settings file named in that data into ConfigurationHelper.Settings, so settings loading
 * depends on resource loading finishing first. After that it subscribes to three MessagingCenter
 * messages: a session timer end that logs out, a Firebase token refresh that stores the token, and
 * notification data that may open a workflow detail page. LogOut and LoadHomeOrLoginPage swap
 * MainPage between pages based on the static IsUserLoggedIn flag.
 */
namespace Miromex.MWF
{
    using Miromex.MWF.Business.Data;
    using Miromex.MWF.Business.Entities;
    using Miromex.MWF.Business.Helpers;
    using Miromex.MWF.Interface;
    using Miromex.MWF.Views;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    /// <summary>
    /// Base Class For App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Gets or sets a value indicating whether IsUserLoggedIn.
        /// </summary>
        public static bool IsUserLoggedIn { get; set; }

        /// <summary>
        /// Gets or sets the Application Refrence Context.
        /// </summary>
        public static App context;

        /// <summary>
        /// Gets or sets FirebaseDeviceToken.
        /// </summary>
        public static string FirebaseDeviceToken { get; set; }

        /// <summary>
        /// Initializes a new instance of the App class.
        /// </summary>
        public App()
        {
            this.InitializeComponent();
            // The static reference is set before settings load and subscriptions, so other code
            // can reach this instance through App.context from then on.
            context = this;

            // Blocks the constructor until both the resource and settings files are read, so
            // ResourceData and Settings are filled before any page is built.
            _ = this.InitApplicationSettings().Result;

            // Log out when the session timer has finished.
            MessagingCenter.Subscribe<App>(this, "TimerFinish", (sender) =>
            {
                this.LogOut();
            });

            // Each refresh overwrites the static FirebaseDeviceToken, so only the latest token is
            // kept.
            MessagingCenter.Subscribe<App, string>(this, "OnTokenRefresh", (sender, arg) =>
            {
                Android.Util.Log.Debug("FirebaseDeviceToken", "Refreshed token received");
                FirebaseDeviceToken = arg;
            });

            // The argument is a JSON string, and it changes the page only when the user is logged
            // in and notificationType equals "NewDocumentToApprove".
            MessagingCenter.Subscribe<App, string>(this, "getNotificationData", (sender, arg) =>
            {
                List<KeyValuePair<string, string>> notificationData = null;

                try
                {
                    Android.Util.Log.Debug("TAG_DATA_NOTIFI", "getNotificationData : " + arg);
                    var notificationJson = JObject.Parse(arg);

                    // The payload must carry "msgparam" as a JSON array of Key/Value pairs; if it
                    // is missing, messageParameters is null and the catch below swallows the error.
                    var messageParameters = notificationJson["msgparam"];

                    notificationData = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(messageParameters.ToString());
                    if (notificationData != null && App.IsUserLoggedIn)
                    {

                        // Keys are matched case-insensitively under the current culture, and for a
                        // duplicate key only the first value is kept; for example
                        // [notificationType=A, NotificationType=B] yields one entry holding A.
                        Dictionary<string, string> dic = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
                        foreach (KeyValuePair<string, string> pair in notificationData)
                        {
                            if (!dic.ContainsKey(pair.Key))
                            {
                                dic.Add(pair.Key, pair.Value);
                            }
                        }

                        if (dic.ContainsKey("notificationType"))
                        {
                            // Unlike the key lookup, this value comparison is case-sensitive.
                            if (dic["notificationType"] == "NewDocumentToApprove")
                            {
                                //Load workflow Page
                                this.MainPage = new NavigationPage(new WorkflowDetailPage(dic));
                            }
                        }
                    }
                }
                catch
                {

                }
            });
        }

        /// <summary>
        /// Logout User
        /// </summary>
        private async void LogOut()
        {
            // Set only after LogOff returns inside the worker task, so the dialog is hidden only
            // once the call has finished.
            bool IsServiceCallCompleted = false;
            LogOutResponse logOutResponse = new LogOutResponse();

            IProgressIndicator indicator = DependencyService.Get<IProgressIndicator>();
            indicator.ShowDialog("Loading...");
            // LogOff runs on a thread pool thread so the UI thread can keep showing the progress
            // dialog; the method resumes here after it returns.
            await Task.Run(() =>
            {
                AuthenticateManager authobj = new AuthenticateManager();
                logOutResponse = authobj.LogOff();
                IsServiceCallCompleted = true;
            });

            if (IsServiceCallCompleted)
            {
                indicator.HideDialog();
            }

            // A successful logout needs a non-null response, a status other than Error, and
            // IsLogout true.
            if (logOutResponse != null && logOutResponse.ResponseStatus != Business.Entities.ResponseStatus.Error && logOutResponse.IsLogout)
            {
                App.IsUserLoggedIn = false;
                SessionHelper.BellatrixToken = string.Empty;

                this.MainPage = new NavigationPage(new LoginPage());
            }
            else if (logOutResponse != null && logOutResponse.ErrorMessage != null && logOutResponse.ErrorMessage.Contains("Session does not exist"))
            {
                // A reply saying the session no longer exists gets the same local reset as a
                // successful logout; any other failure leaves the current page in place.
                App.IsUserLoggedIn = false;
                SessionHelper.BellatrixToken = string.Empty;

                this.MainPage = new NavigationPage(new LoginPage());
            }
        }

        /// <summary>
        /// Initializes application settings.
        /// </summary>
        private async Task<object> InitApplicationSettings()
        {
            // Order matters, because LoadApplicationSettings reads the settings file name from the
            // resource data this call fills.
            await this.LoadResourceFile();

            await this.LoadApplicationSettings();
            return Task.FromResult<int>(0);
        }

        /// <summary>
        /// Loads Login or Home.
        /// </summary>
        public void LoadHomeOrLoginPage()
        {
            // The start page is chosen from IsUserLoggedIn alone, which LogOut resets to false.
            if (!App.IsUserLoggedIn)
            {
                this.MainPage = new NavigationPage(new LoginPage());
            }
            else
            {
                this.MainPage = new NavigationPage(new HomePage());
            }
        }

        /// <summary>
        /// Loads the localization string resources.
        /// </summary>
        private async Task<object> LoadResourceFile()
        {
            // The manifest name is the "Miromex.MWF." prefix plus the file name; if no such
            // resource exists, stream is null and an empty string is saved.
            Stream stream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("Miromex.MWF." + Constants.ResourceFile);
            string text = string.Empty;

            if (stream != null)
            {
                using (var reader = new System.IO.StreamReader(stream))
                {
                    text = reader.ReadToEnd();
                }
            }

            var filename = Constants.ResourceFile;
            string resourceJson = string.Empty;

            // The embedded text is written to local storage and then read back, so ResourceData is
            // built from the stored copy.
            DependencyService.Get<ISaveAndLoadFile>().SaveTextAsync(filename, text);

            if (DependencyService.Get<ISaveAndLoadFile>().FileExists(filename))
            {
                resourceJson = DependencyService.Get<ISaveAndLoadFile>().LoadTextAsync(filename);
            }

            // The data maps a section name to key-to-text pairs, for example
            // ResourceData["Common"]["SettingsFile"].
            ResourceTextHelper.ResourceData = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(resourceJson);

            return Task.FromResult<int>(0);
        }

        /// <summary>
        /// Load Application Settings
        /// </summary>
        private async Task<object> LoadApplicationSettings()
        {
            // Throws if the resource data lacks the "Common" section or its "SettingsFile" key.
            var settingsFileName = ResourceTextHelper.ResourceData["Common"]["SettingsFile"];

            string settingsJson = string.Empty;

            if (DependencyService.Get<ISaveAndLoadFile>().FileExists(settingsFileName))
            {
                settingsJson = DependencyService.Get<ISaveAndLoadFile>().LoadTextAsync(settingsFileName);
            }

            // When the settings file is absent, deserialization still runs, on an empty string,
            // instead of being skipped.
            ConfigurationHelper.Settings = JsonConvert.DeserializeObject<Settings>(settingsJson);

            return Task.FromResult<int>(0);
        }
    }
}
