using System.Net.Http;

namespace Miromex.MWF.Business.Services
{
    /// <summary>
    /// HTTP message handler placed in front of the HttpClient handler.
    /// It passes requests through to the inner handler unchanged.
    /// </summary>
    public class LoggingHandler : DelegatingHandler
    {
        /// <summary>
        /// The given handler becomes InnerHandler and is disposed with this one when the owning
        /// HttpClient is disposed.
        /// </summary>
        public LoggingHandler(HttpMessageHandler innerHandler)
            : base(innerHandler)
        {

        }
    }
}
