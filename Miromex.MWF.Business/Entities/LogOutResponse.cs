namespace Miromex.MWF.Business.Entities
{
    /// <summary>
    /// Does not derive from ResponseBase, so ErrorMessage here can be null, unlike in the other
    /// replies.
    /// </summary>
    public class LogOutResponse
    {
        /// <summary>
        /// The IsLogout.
        /// </summary>
        public bool IsLogout { get; set; }

        /// <summary>
        /// The ResponseStatus.
        /// </summary>
        public ResponseStatus ResponseStatus { get; set; }

        /// <summary>
        /// The ErrorMessage.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
