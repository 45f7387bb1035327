using System;
using System.Collections.Generic;

namespace Miromex.MWF.Business.Services
{
    /// <summary>
    /// This class encaspulates Service response. Eevery Service method returns an instance
    /// of this class. Service response would be inherited by all response objects
    /// The class can accept an Input Entity Type, and a List of this Type
    /// </summary>
    /// <typeparam name="T">Entity Type</typeparam>
    /// 
    public class ServiceResponse<T>
    {
        /// <summary>
        /// The error list starts empty; callers treat a count above zero as failure.
        /// </summary>
        public ServiceResponse()
        {
            errorCollection = new List<ServiceError>();
        }

        private List<ServiceError> errorCollection;

        /// <summary>
        /// Assigning null here would make the Count checks in callers throw.
        /// </summary>
        public List<ServiceError> ErrorCollection
        {
            get { return this.errorCollection; }
            set { this.errorCollection = value; }
        }


        /// <summary>
        /// Success of a Service Call
        /// This value is determined by the calling service itself. The CLient
        /// can check the error collection based on a boolean response as well
        /// </summary>
        public bool IsResultTrue { get; set; }
        /// <summary>
        /// Operation Response as set by the calling service. The Outcome of the calling service. 
        /// This is a Single object
        /// </summary>
        public T Response { get; set; }

        /// <summary>
        /// Filled only for document requests that get a 200 reply; Response then stays at its
        /// default.
        /// </summary>
        public Byte[] BinaryResponse { get; set; }

    }
}
