/*
 * Property page whose view model is shown through the custom AnalysisControl.
 */
using SolidWorksAddIn.UI.Controls;
using SolidWorksAddIn.UI.ViewModels;
using Xarial.XCad.UI.PropertyPage.Attributes;

namespace SolidWorksAddIn.UI.Pages
{
    public class AnalysisPage
    {
        [CustomControl(typeof(AnalysisControl))]
        public IAnalysisViewModel AnalysisViewModel { get; set; }
    }
}
