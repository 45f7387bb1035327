/*
 * Login request body. SessionHelper keeps a copy of it without the password.
 */
namespace Miromex.MWF.Business.Entities
{
    public class LoginModel
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DeviceToken { get; set; }
    }
}
