namespace Miromex.MWF.Business.Entities
{
    /// <summary>
    /// The login response.
    /// </summary>
    public class LoginResponse : ResponseBase
    {
       
        /// <summary>
        /// Stored in SessionHelper after login and sent as the BellatrixToken header on later
        /// requests.
        /// </summary>
        public string BellatrixToken { get; set; }
    }
}
