/*
 * Property page whose view model is shown through the custom LoginForm.
 */
using SolidWorksAddIn.UI.Controls;
using SolidWorksAddIn.UI.ViewModels;
using Xarial.XCad.UI.PropertyPage.Attributes;

namespace SolidWorksAddIn.UI.Pages
{
    public class LoginPage
    {
        [CustomControl(typeof(LoginForm))]
        public LoginViewModel LoginViewModel { get; set; }
    }
}
