/*
 * Process-wide static configuration. ServiceHelper reads the base URL from Settings.WebServiceUrl
 * and its timeout from this class.
 */
using Miromex.MWF.Business.Entities;

namespace Miromex.MWF.Business.Helpers
{
    /// <summary>
    /// This Helper class holds Configuration parameters
    /// </summary>
    public class ConfigurationHelper
    {
        public static string WebServiceUrl = string.Empty;
        public static string WebServiceToken = "Unknown";
        /// <summary>
        /// A zero or negative value makes the HttpClient Timeout setter throw inside
        /// ExecuteServiceRequest's try, so every call then comes back as an error entry.
        /// </summary>
        public static int WebServiceRequestTimeoutMinutes = 1;
        public static string EncryptionKeypassword = "YOUR_ENCRYPTION_KEY_PASSWORD";
        public static Settings Settings = new Settings();

    }
}
