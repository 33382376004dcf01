/*
 * Checks a user name and password with HTTP Basic authentication by sending one GET to the API's
 * v3 analysis path, with the credentials set as the shared HTTP service's default authorization
 * header. The header stays on the service for later requests until Logout clears it. There is no
 * token to refresh, and this class never updates UserInfo.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Text;
using Brivodex.AddIn.Core.Config;
using Brivodex.AddIn.Core.Extensions;
using Brivodex.AddIn.Core.Logging;
using Brivodex.AddIn.Core.Models;
using Brivodex.AddIn.Core.Properties;
using Brivodex.AddIn.Core.ServiceCommunication;
using Brivodex.AddIn.Core.Util;

namespace Brivodex.AddIn.Core.Services
{
    public class BasicLoginService : ILoginService
    {
        private readonly IHttpService _httpService;
        private readonly UriBuilder _tryAuthUri;

        public BasicLoginService(IHttpService httpService, IAppSettings settings)
        {
            _httpService = httpService;
            _tryAuthUri = new UriBuilder(settings.BrivodexApiUrl).AddPathSegment("v3", "analysis");
        }
        public UserInfo UserInfo { get; } = new UserInfo();
        
        public bool TryLogin(string username, SecureString password, out string errorMessage)
        {
            // The header is set before the request so that the check carries it, and it is not
            // removed when the check fails. For user a and password b, the header value is YTpi,
            // the Base64 encoding of a:b.
            _httpService.DefaultAuthorizationHeader = new AuthenticationHeaderValue(
                "Basic",
                Convert.ToBase64String(
                    Encoding.UTF8.GetBytes($"{username}:{password.ToUnsecureString()}"))
            );

            bool loginSuccessful;

            //Call server to verify credentials
            try
            {
                var authResponse = _httpService.Get(_tryAuthUri.Uri);
                loginSuccessful = ValidateResponse(authResponse, out errorMessage);
            }
            catch (Exception e)
            {
                // Any exception thrown by the request is reported as a connection error.
                errorMessage = string.Format(Resources.Login_RequestError, $"\r\n{Resources.Login_ConnectionError}");
                loginSuccessful = false;

                CoreLogger.Log.Error($"{errorMessage}\r\n{e.GetAllExceptionMessages()}", MessageId.LoginError);
            }

            return loginSuccessful;
        }


        public void Logout()
        {
            _httpService.DefaultAuthorizationHeader = null;
        }
        
        public bool RefreshToken()
        {
            // Always reports success, because the credentials travel with every request instead of
            // being held as an expiring token.
            return true;
        }
        
        ///Handling of 'Basic' authentication is completely server dependent. The result may be an Unauthorized access, or a 200 response that carries no data.
        private bool ValidateResponse(HttpResponseMessage message, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (!message.IsSuccessStatusCode)
            {
                // A 401 means the credentials were rejected; every other non-success status is
                // reported as a server error.
                if (message.StatusCode == HttpStatusCode.Unauthorized)
                {
                    errorMessage = string.Format(Resources.Login_RequestError, $"\r\n{Resources.Login_CredentialError}");
                }
                else
                {
                    errorMessage = string.Format(Resources.Login_RequestError, $"\r\n{Resources.Login_ServerError}");
                }

                return false;
            }

            return true;
        }
    }
}
