using System;
using System.Collections.Generic;

namespace Miromex.MWF.Business.Services
{
    /// <summary>
    /// This class encaspulates Service Error 
    /// It would contain the original Error/Exception strings, Error object
    /// In Addition to this it would also contain Service Interface, Class and Method Name where the error occured
    /// </summary>
    public class ServiceError
    {
        /// <summary>
        /// Strings start empty rather than null, so readers need no null checks. CreatedOn stays at
        /// DateTime.MinValue and IsException at false unless a caller sets them.
        /// </summary>
        public ServiceError()
        {
            ErrorMessage = string.Empty;
            FriendlyErrorMessage = string.Empty;
            ExceptionStackTrace = string.Empty;
            ExceptionSource = string.Empty;

            ServerName = string.Empty;
            ServiceInterface = string.Empty;
            ExceptionMessage = string.Empty;

            ValidationErrors = new List<string>();
        }

        /// <summary>
        /// ServiceHelper puts the HTTP status code here, cast to int.
        /// </summary>
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// This message would be visible to the users
        /// </summary>
        public string FriendlyErrorMessage { get; set; }

        public string ExceptionMessage { get; set; }

        public string ExceptionStackTrace { get; set; }

        public string ExceptionSource { get; set; }

        public string ServiceInterface { get; set; }

        public string ServerName { get; set; }

        public DateTime CreatedOn { get; set; }

        public bool IsException { get; set; }

        /// <summary>
        /// Starts as an empty list, so messages can be added without a null check.
        /// </summary>
        public List<string> ValidationErrors { get; set; }
    }

}
