namespace Miromex.MWF.Business.Entities
{
    /// <summary>
    /// WebServiceUrl must be an absolute URL, because ServiceHelper builds a new Uri from it on
    /// each request. WebServiceToken and WebServiceRequestTimeoutMinutes here are separate from the
    /// same-named fields in ConfigurationHelper, which are the ones ServiceHelper reads.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// The WebServiceUrl.
        /// </summary>
        public string WebServiceUrl { get; set; }

        /// <summary>
        /// The WebServiceToken.
        /// </summary>
        public string WebServiceToken { get; set; }

        /// <summary>
        /// The WebServiceRequestTimeoutMinutes.
        /// </summary>
        public int WebServiceRequestTimeoutMinutes { get; set; }

        /// <summary>
        /// The Idle.
        /// </summary>
        public string Idle { get; set; }

        /// <summary>
        /// The Encrypt.
        /// </summary>
        public bool Encrypt { get; set; }

        public string DeviceToken { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
    }
}
