/*
 * Wraps the login and logout calls to the web service. Login posts the credentials through
 * ServiceHelper. On a non-error reply it stores the user name, device token and returned
 * BellatrixToken in SessionHelper's static fields, and ExecuteServiceRequest then sends that token
 * as a header on later requests. LogOff sends a GET and returns the raw reply, or null as soon as
 * any error entry was recorded.
 */
using Miromex.MWF.Business.Entities;
using Miromex.MWF.Business.Helpers;
using Miromex.MWF.Business.Services;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Miromex.MWF.Business.Data
{
	public class AuthenticateManager
	{
		/// <summary>
		/// Runs synchronously; the task is already complete when returned. A transport or parse
		/// error gives false with the generic message. A ResponseStatus other than Error counts as
		/// success, and Error means the credentials were rejected.
		/// </summary>
		public async Task<KeyValuePair<bool, string>> Login(LoginModel loginModel)
		{
			ServiceHelper helper = new ServiceHelper();
			ServiceRequest<LoginModel> serviceRequest = helper.CreateServiceRequest<LoginModel>(Constants.POST, Constants.LoginApi, loginModel);
			ServiceResponse<LoginResponse> response = helper.ExecuteServiceRequest<LoginModel, LoginResponse>(serviceRequest);
			if (response.ErrorCollection.Count > 0)
			{
				return new KeyValuePair<bool, string>(false, Constants.ErrorCommunicating);
			}
			else if (response.Response != null && response.Response.ResponseStatus != ResponseStatus.Error)
			{
				// The password is not copied, so SessionHelper.LoggedInUserInfo.Password reads
				// null after login.
				SessionHelper.LoggedInUserInfo = new LoginModel { UserName = loginModel.UserName, DeviceToken= loginModel.DeviceToken };
				SessionHelper.BellatrixToken = response.Response.BellatrixToken;
				return new KeyValuePair<bool, string>(true, response.Response.ErrorMessage);
			}
			else if (response.Response != null && response.Response.ResponseStatus == ResponseStatus.Error)
			{
				return new KeyValuePair<bool, string>(false, Constants.AuthenticationFailed);
			}
			else
			{
				return new KeyValuePair<bool, string>(false, Constants.ErrorCommunicating);
			}

		}
		public LogOutResponse LogOff()
		{
			Dictionary<string,string> queryStrings = new Dictionary<string, string>();
			ServiceHelper helper = new ServiceHelper();
			// The dictionary parameter of the second overload is not generic, so C# picks that
			// query-string overload here. The empty dictionary then adds no query string and
			// InputEntity stays null.
			ServiceRequest<Dictionary<string, string>> serviceRequest = helper.CreateServiceRequest<Dictionary<string, string>>(Constants.GET, Constants.LogOutApi, queryStrings);
			ServiceResponse<LogOutResponse> response = helper.ExecuteServiceRequest<Dictionary<string, string>, LogOutResponse>(serviceRequest);
			if (response.ErrorCollection.Count > 0)
			{
				return null;
			}
			else
			{
				return response.Response;

			}
		}
	}
}
