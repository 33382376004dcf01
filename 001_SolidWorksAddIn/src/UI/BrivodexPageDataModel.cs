using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using Brivodex.AddIn.Core;
using Xarial.XCad.Base.Attributes;
using Xarial.XCad.SolidWorks.UI.PropertyPage;
using SolidWorksAddIn.Framework.XCad;
using SolidWorksAddIn.Properties;
using SolidWorksAddIn.UI.Pages;
using SolidWorksAddIn.UI.ViewModels;

namespace SolidWorksAddIn.UI
{
    /// <summary>
    /// PropertyManagerPage of the addin
    /// </summary>
    [Title(typeof(Resources), nameof(Resources.Brivodex_PageTitle))]
    [Icon(typeof(ConstantResources), nameof(ConstantResources.brivodex_128))]
    [HelpAttributeExtension(typeof(ConstantResources), nameof(ConstantResources.Brivodex_HelpLink), "")]
    [Guid("08bb7a45-65ce-4ebf-a663-af739af9d316")]
    [ComVisible(true)]
    public class BrivodexPageDataModel : SwPropertyManagerPageHandler
    {
        /// <summary>
        /// PropertyManagerPage group to login into Brivodex
        /// </summary>
        [Title(typeof(Resources), nameof(Resources.Login_GroupTitle))]
        public LoginPage LoginPage { get; set; }

        /// <summary>
        /// PropertyManagerPage group to initiate the analysis and control some post-processing 
        /// in the 3D geometry.
        /// </summary>
        [Title(typeof(Resources), nameof(Resources.Analysis_GroupTitle))]
        public AnalysisPage AnalysisPage { get; set; }

        /// <summary>
        /// Prefills the Login credentials in the command group, based on the previous user session.
        /// </summary>
        /// <param name="credential">Stored credential from a previous login</param>
        public void PrefillCredentials(NetworkCredential credential)
        {
            // A null credential leaves the current fields unchanged.
            if (credential != null)
            {
                LoginPage.LoginViewModel.Username = credential.UserName;
                // The password is passed on as a SecureString, never as a plain string.
                LoginPage.LoginViewModel.Password = credential.SecurePassword;
            }
        }

        /// <summary>
        /// Clears any stored credentials from the WindowsCredentialManager
        /// </summary>
        public void ClearCredentials()
        {
            LoginPage.LoginViewModel.Username = string.Empty;
            // A new empty SecureString replaces the previous one instead of the old instance being
            // cleared.
            LoginPage.LoginViewModel.Password = new SecureString();

            // This is a workaround since without it the previous credential value isn't overwritten in the textbox
            LoginPage.LoginViewModel.RaisePropertyChanged(nameof(LoginViewModel.Username));
            // Both notifications are raised only after both values are set, so the bound textboxes
            // refresh to the cleared state.
            LoginPage.LoginViewModel.RaisePropertyChanged(nameof(LoginViewModel.Password));
        }
    }
}
