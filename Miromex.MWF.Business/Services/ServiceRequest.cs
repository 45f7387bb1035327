using System;
using System.Collections.Generic;

namespace Miromex.MWF.Business.Services
{

    /// <summary>
    /// This class encaspulates Service Request attributes. It would be used by the services to
    /// process the incoming / outgoing requests
    /// </summary>
    /// <typeparam name="T">Entity Type</typeparam>
    /// 
    public class ServiceRequest<T>
    {
        /// <summary>
        /// Service URI of the corresponding service
        /// </summary>
        public Uri ServiceLocation { get; set; }
        /// <summary>
        /// Secure token passed to the service during service invocation
        /// </summary>
        public string SecureToken { get; set; }

        /// <summary>
        /// Defaults to POST. ServiceHelper sends GET only when this equals GET ignoring case, and
        /// POST for every other value, PUT and DELETE included.
        /// </summary>
        string actionVerb = "POST";

        /// <summary>
        /// Sets the Service Request Action Verb (GET, POST, PUT, DELETE)
        /// </summary>
        public string ActionVerb
        {
            get { return actionVerb; }
            set { actionVerb = value; }
        }

        /// <summary>
        /// When true, a 200 reply is returned as raw bytes in BinaryResponse and no JSON is parsed.
        /// </summary>
        public bool IsDocument { get; set; }

        /// <summary>
        /// Entity Type, on which the operations have to be performed
        /// </summary>
        public T InputEntity { get; set; }

        /// <summary>
        /// Appended to ApiRequest as key=value pairs; null or empty adds nothing.
        /// </summary>
        public Dictionary<string, string> QueryStringParams { get; set; }


        public string ApiRequest { get; set; }
    }
}
