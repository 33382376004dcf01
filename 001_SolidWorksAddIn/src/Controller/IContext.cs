/*
 * Per-document state of the Brivodex page: its feature organizer, page data model and property
 * page, and the login and analysis view models it hands out.
 */
using Xarial.XCad.UI.PropertyPage;
using SolidWorksAddIn.UI;
using SolidWorksAddIn.UI.ViewModels;
using SolidWorksAddIn.Framework.SolidWorks;

namespace SolidWorksAddIn.Controller
{
    public interface IContext
    {
        SolidworksFeatureOrganizer FeatureOrganizer { get; }
        BrivodexPageDataModel BrivodexPageModel { get; }
        IXPropertyPage<BrivodexPageDataModel> BrivodexPropertyPage { get; }
        LoginViewModel GetLoginViewModel();
        IAnalysisViewModel GetAnalysisViewModel();
    }
}
