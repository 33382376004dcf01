/*
 * Holds the per-document UI state: the page data model, the property page that shows it and the
 * feature organizer, all fixed at construction. The two view model getters reach through the page
 * model, so they return whatever view models its login and analysis pages hold at that moment.
 */
using Xarial.XCad.UI.PropertyPage;
using Xarial.XCad.UI.PropertyPage.Attributes;
using SolidWorksAddIn.UI;
using SolidWorksAddIn.UI.ViewModels;
using SolidWorksAddIn.Framework.SolidWorks;

namespace SolidWorksAddIn.Controller
{
    public class Context : IContext
    {
        public Context(BrivodexPageDataModel brivodexPageModel, IXPropertyPage<BrivodexPageDataModel> brivodexPropertyPage, SolidworksFeatureOrganizer solidworksFeatureOrganizer)
        {
            BrivodexPageModel = brivodexPageModel;
            BrivodexPropertyPage = brivodexPropertyPage;
            FeatureOrganizer = solidworksFeatureOrganizer;
        }

        public SolidworksFeatureOrganizer FeatureOrganizer { get; }
        public BrivodexPageDataModel BrivodexPageModel { get; }
        public IXPropertyPage<BrivodexPageDataModel> BrivodexPropertyPage { get; }

        public LoginViewModel GetLoginViewModel() => BrivodexPageModel.LoginPage.LoginViewModel;
        public IAnalysisViewModel GetAnalysisViewModel() => BrivodexPageModel.AnalysisPage.AnalysisViewModel;
    }
}
