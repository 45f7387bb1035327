using Miromex.MWF.Business.Entities;
using Miromex.MWF.Business.Helpers;
using Miromex.MWF.Interface;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Miromex.MWF.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            // InitializeComponent must run before SetResourceText, because it creates the named
            // labels and entries that SetResourceText writes to.
            InitializeComponent();
            // calling method for setting all the resource files text.
            SetResourceText();
        }

        /// <summary>
        /// Override message for Onappearing.
        /// </summary>
        protected override async void OnAppearing()
        {
            // If the file gives no settings, nothing below runs and the fields keep their empty
            // XAML state.
            Settings settings = await GetSettingsFile();
            if (settings != null)
            {
                // The timeout is always taken from ConfigurationHelper, so any timeout value
                // stored in the file is replaced.
                settings.WebServiceRequestTimeoutMinutes = ConfigurationHelper.WebServiceRequestTimeoutMinutes;
                // Url which server is  using from setting file.
                if (!string.IsNullOrEmpty(settings.WebServiceUrl))
                {

                    string url = settings.WebServiceUrl;
                    // Check the condition with both "http://" and "https://"
                    if (url.StartsWith("http://"))
                    {
                        url = url.Substring(7).Trim();
                    }
                    else if (url.StartsWith("https://"))
                    {
                        url = url.Substring(8).Trim();
                    }

                    EntryIPAddressEntry.Text = url.Trim();
                }
                // Switch Encrypt if true then Toggeling Encrypt switch
                // if Encrypt false then show default Untoggle condition
                if (settings.Encrypt)
                {
                    SwitchEncrypt.IsToggled = true;
                }
                else
                {
                    SwitchEncrypt.IsToggled = false;
                }
                // Idle session minutes is empty or null this puts time session or default session time
                if (!string.IsNullOrEmpty(settings.Idle))
                {
                    EntryIdleMinEntry.Text = settings.Idle;
                }
                else
                {
                    // An empty stored value shows 5 minutes, but that default is only written back
                    // if the page is left with the field still filled.
                    EntryIdleMinEntry.Text = "5";
                }
                // This save the server settings to configuration helper.
                ConfigurationHelper.Settings = settings;

            }
        }

        /// <summary>
        /// Override message for OnDisappearing.
        /// </summary>
        protected override void OnDisappearing()
        {
            // A fresh object is built, so only the fields set below reach the file; any other
            // stored value is not carried over.
            Settings settings = new Settings();
            // URL format incase if someone had entered when entering in entry field.
            string url = EntryIPAddressEntry.Text;
            // With an empty host, WebServiceUrl and Encrypt keep the defaults of a new Settings
            // object.
            if (!string.IsNullOrEmpty(url))
            {
                //Check the condition with both "http://" and "https://"
                if (url.StartsWith("http://"))
                {
                    url = url.Substring(7).ToLower().Trim();
                }
                else if (url.StartsWith("https://"))
                {
                    url = url.Substring(8).ToLower().Trim();
                }
                else
                {
                    // The host is lower-cased in every branch, so "SRV01" is saved as "srv01/".
                    url = url.ToLower().Trim();
                }

                // This ensures exactly one trailing slash is added, so repeated saves of "srv01/"
                // do not grow it.
                if (!url.EndsWith("/"))
                {
                    url = url.Trim() + "/";
                }
                // switch condition set for Encrypt it may be true or false,
                // depends on the requesting server.
                if (SwitchEncrypt.IsToggled)
                {
                    settings.Encrypt = true;
                    url = "https://" + url;
                }
                else
                {
                    settings.Encrypt = false;
                    url = "http://" + url;
                }
                settings.WebServiceUrl = url;

            }
            // Idle time which is null or empty then set the default Idle Session Min.
            if (!string.IsNullOrEmpty(EntryIdleMinEntry.Text))
            {
                settings.Idle = !string.IsNullOrEmpty(EntryIdleMinEntry.Text) ? EntryIdleMinEntry.Text : ConfigurationHelper.Settings.Idle;
            }

            // setting timeout for webservice timeout.
            if (settings != null)
            {
                // setting user and password and device token .
                settings.WebServiceRequestTimeoutMinutes = ConfigurationHelper.WebServiceRequestTimeoutMinutes;
                // The sign-in details come only from the in-memory settings loaded in OnAppearing;
                // if those are null, the saved file has none.
                if (ConfigurationHelper.Settings != null)
                {
                    settings.User = ConfigurationHelper.Settings.User;
                    settings.Password = ConfigurationHelper.Settings.Password;
                    settings.DeviceToken = ConfigurationHelper.Settings.DeviceToken;
                }

            }
            // setting all the settings entry credentials .
            SetSettingsFile(settings);
        }

        /// <summary>
        /// This method is for resource file text for all page which is coming from server.
        /// </summary>
        private void SetResourceText()
        {
            if (ResourceTextHelper.ResourceData["SettingsPage"].Keys != null)
            {
                //here restored all the resource file and here we update all the resoource in the .xaml page.
                lblSynergizeMobileWorkflow.Text = ResourceTextHelper.ResourceData["SettingsPage"]["SynergizeMobileWorkflow"];
                lblHost.Text = ResourceTextHelper.ResourceData["SettingsPage"]["Host"];
                EntryIPAddressEntry.Placeholder = ResourceTextHelper.ResourceData["SettingsPage"]["IPAddress"];
                lblEncrypt.Text = ResourceTextHelper.ResourceData["SettingsPage"]["Encrypt"];
                lblMin.Text = ResourceTextHelper.ResourceData["SettingsPage"]["IdleMin"];
                EntryIdleMinEntry.Placeholder = ResourceTextHelper.ResourceData["SettingsPage"]["IdleMinutes"];
            }
        }

        /// <summary>
        /// Method is for setting file. which is serialize & save in text
        /// </summary>
        /// <param name="settings">Its get the Settings Entity object.</param>
        private void SetSettingsFile(Settings settings)
        {
            //getting all the setting file and store the settings.
            ConfigurationHelper.Settings = settings;

            // Load and save must use the same "SettingsFile" resource key, or the page reads a
            // different file from the one it wrote.
            string fileName = ResourceTextHelper.ResourceData["Common"]["SettingsFile"];
            string content = JsonConvert.SerializeObject(settings);
            // The in-memory settings are updated before the file write, so the rest of the app
            // sees the new values straight away.
            DependencyService.Get<ISaveAndLoadFile>().SaveTextAsync(fileName, content);

        }

        /// <summary>
        /// Method is for Getting Settings FIle.
        /// </summary>
        /// <returns>Its return Setting Entity object.</returns>
        private async Task<Settings> GetSettingsFile()
        {
            string fileName = ResourceTextHelper.ResourceData["Common"]["SettingsFile"];
            string fileContent = string.Empty;
            if (DependencyService.Get<ISaveAndLoadFile>().FileExists(fileName))
            {
                // The content stays empty when the file does not exist.
                fileContent = DependencyService.Get<ISaveAndLoadFile>().LoadTextAsync(fileName);
            }
            return JsonConvert.DeserializeObject<Settings>(fileContent);
        }
    }
}
