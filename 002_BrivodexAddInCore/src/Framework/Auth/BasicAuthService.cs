/*
 * Validates a login with HTTP Basic authentication. TryLogin sets the encoded username and
 * password as the default header on the shared HTTP service, then sends a GET to the v3 analysis
 * endpoint and treats a success status as a valid login. Logout removes that header. With no
 * tokens involved, RefreshToken always reports success. UserInfo remains the empty instance
 * created with the service.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Text;
using Microsoft.Extensions.Logging;
using Brivodex.AddIn.Core.Framework.Api;
using Brivodex.AddIn.Core.Framework.Config;
using Brivodex.AddIn.Core.Framework.Extensions;
using Brivodex.AddIn.Core.Framework.Logging;
using Brivodex.AddIn.Core.Framework.Util;
using Brivodex.AddIn.Core.Model;
using UserInfo = Brivodex.AddIn.Core.Model.UserInfo;
using Resources = Brivodex.AddIn.Core.Properties.Resources;

namespace Brivodex.AddIn.Core.Framework.Auth
{
    public class BasicAuthService : IAuthService
    {
        private readonly IHttpService _httpService;
        private readonly ILogger _logger;
        /// <summary>
        /// Built once in the constructor from the API base URL. For example, a base path of /api/
        /// becomes /api/v3/analysis after AddPathSegment trims and joins the segments.
        /// </summary>
        private readonly UriBuilder _tryAuthUri;

        public UserInfo UserInfo { get; } = new UserInfo();

        public BasicAuthService(IHttpService httpService,
            IAppSettings settings,
            ILogger logger)
        {
            _httpService = httpService;
            _logger = logger;
            _tryAuthUri = new UriBuilder(settings.BrivodexApiUrl).AddPathSegment("v3", "analysis");
        }

        public bool TryLogin(string username, SecureString password, out string errorMessage)
        {
            // Standard Basic form: the base64 of the UTF-8 bytes of "username:password". It is set
            // before the probe, because the probe request is what carries it.
            _httpService.DefaultAuthorizationHeader = new AuthenticationHeaderValue(
                "Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes($"{username}:{password.ToUnsecureString()}")));

            try
            {
                var message = _httpService.Get(_tryAuthUri.Uri);
                return ValidateResponse(message, out errorMessage);
            }
            catch (Exception e)
            {
                // Any exception from the request, whatever its type, is reported to the user as a
                // connection error and logged as an error.
                errorMessage = string.Format(Resources.Login_RequestError, $"\r\n{Resources.Login_ConnectionError}");
                _logger.LogError(errorMessage + "\r\n" + e.GetAllExceptionMessages(), MessageId.LoginError);
                return false;
            }
        }

        public void Logout()
        {
            _httpService.DefaultAuthorizationHeader = null;
        }

        public bool RefreshToken()
        {
            return true;
        }

        private bool ValidateResponse(HttpResponseMessage message, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (!message.IsSuccessStatusCode)
            {
                // A 401 status means bad credentials. Any other non-success status is reported as
                // a server error.
                errorMessage = message.StatusCode == HttpStatusCode.Unauthorized
                    ? string.Format(Resources.Login_RequestError, $"\r\n{Resources.Login_CredentialError}")
                    : string.Format(Resources.Login_RequestError, $"\r\n{Resources.Login_ServerError}");
                return false;
            }

            return true;
        }
    }
}
