/*
 * Two interchangeable stores for a single saved login. One keeps the user and SecureString in
 * fields for the object's lifetime. The other writes a generic entry to the Windows Credential
 * Manager through AdysTech.CredentialManager. Both return the pair as a NetworkCredential, and an
 * empty store still yields a NetworkCredential object rather than null.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using AdysTech.CredentialManager;
using Microsoft.Extensions.Logging;
using Brivodex.AddIn.Core.Framework.Extensions;
using Brivodex.AddIn.Core.Framework.Logging;
using Resources = Brivodex.AddIn.Core.Properties.Resources;
using ConstantResources = Brivodex.AddIn.Core.Properties.ConstantResources;

namespace Brivodex.AddIn.Core.Framework.Auth
{
    public class InMemoryCredentialsRepository : ICredentialsRepository
    {
        private string _user = string.Empty;
        private SecureString? _password;

        public void SaveCredential(string user, SecureString password)
        {
            _user = user;
            // Keeps a reference to the caller's SecureString instance, so disposing that instance
            // elsewhere affects what GetCredential later returns.
            _password = password;
        }

        public NetworkCredential GetCredential()
        {
            return new NetworkCredential(_user, _password);
        }

        public void ClearCredentials()
        {
            _user = string.Empty;
            // ReSharper disable once RedundantAssignment
            _password = default;
        }
    }

    public class WindowsCredentialsRepository : ICredentialsRepository
    {
        /// <summary>
        /// Each instance reads, writes and removes only the entry stored under this name.
        /// </summary>
        private readonly string _credentialName;
        private readonly ILogger _logger;

        public WindowsCredentialsRepository(ILogger logger, string credentialName = "APIUserAuthentication")
        {
            // Construction fails on any platform other than Windows, because the Credential
            // Manager exists only there.
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                throw new InvalidOperationException(ConstantResources.Error_OSNotSupported);

            _credentialName = credentialName;
            _logger = logger;
        }

        public void SaveCredential(string user, SecureString password)
        {
            var credential = new NetworkCredential(user, password);
            CredentialManager.SaveCredentials(_credentialName, credential, CredentialType.Generic, false);
        }

        public NetworkCredential GetCredential()
        {
            return CredentialManager.GetCredentials(_credentialName, CredentialType.Generic) ?? new NetworkCredential();
        }

        public void ClearCredentials()
        {
            var success = CredentialManager.RemoveCredentials(_credentialName, CredentialType.Generic);
            // A failed removal is only logged as a warning; the caller receives no exception or
            // result.
            if (!success)
            {
                _logger.LogWarning(ConstantResources.LogMessage_ClearingSavedCredentialsFailed, MessageId.LogoutError);
            }
        }
    }
}
