/*
 * Saves, reads and removes one generic credential under a configurable target name in the Windows
 * Credential Manager through the AdysTech library.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using AdysTech.CredentialManager;
using Brivodex.AddIn.Core.Logging;
using Brivodex.AddIn.Core.Properties;

namespace Brivodex.AddIn.Core.Services
{
    public class WindowsCredentialsRepository : ICredentialsRepository
    {
        private readonly string _credentialName;

        public WindowsCredentialsRepository(string credentialName = "APIUserAuthentication")
        {
            // Construction fails with InvalidOperationException on non-Windows platforms, before
            // the name is stored.
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                throw new InvalidOperationException(ConstantResources.Error_OSNotSupported);
            }

            _credentialName = credentialName;
        }

        public void SaveCredential(string user, SecureString password)
        {
            var networkCredential = new NetworkCredential(user, password);
            CredentialManager.SaveCredentials(_credentialName, networkCredential, CredentialType.Generic, false);
        }

        public NetworkCredential GetCredential()
        {
            // A missing entry yields an empty NetworkCredential, so callers never receive null.
            return CredentialManager.GetCredentials(_credentialName, CredentialType.Generic) ?? new NetworkCredential();
        }

        public void ClearCredentials()
        {
            // A failed removal is only logged as a warning; the method does not throw.
            if (!CredentialManager.RemoveCredentials(_credentialName, CredentialType.Generic))
            {
                CoreLogger.Log.Warn(ConstantResources.LogMessage_ClearingSavedCredentialsFailed, MessageId.LogoutError);
            }
        }
    }
}
