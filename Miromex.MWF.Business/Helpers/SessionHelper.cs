/*
 * Static session state shared by the whole process: the logged-in user and the token.
 */
using Miromex.MWF.Business.Entities;


namespace Miromex.MWF.Business.Helpers
{
	public class SessionHelper
	{
		public static LoginModel LoggedInUserInfo = new LoginModel();
		public static string BellatrixToken = string.Empty;

	}
}
