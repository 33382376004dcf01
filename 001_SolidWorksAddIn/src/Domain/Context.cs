/*
 * Bundles one document's UI state: the property page, its data model and the feature organizer,
 * all fixed at construction. The two getters reach into the model's login and analysis groups so
 * callers need not walk the page structure.
 */
using SolidWorksAddIn.UI;
using SolidWorksAddIn.UI.ViewModels;
using Xarial.XCad.UI.PropertyPage;

namespace SolidWorksAddIn.Domain
{
    public class Context
    {
        public Context(
            BrivodexPageDataModel brivodexPageModel,
            IXPropertyPage<BrivodexPageDataModel> brivodexPropertyPage,
            SolidworksFeatureOrganizer solidworksFeatureOrganizer)
        {
            BrivodexPageModel = brivodexPageModel;
            BrivodexPropertyPage = brivodexPropertyPage;
            FeatureOrganizer = solidworksFeatureOrganizer;
        }

        public SolidworksFeatureOrganizer FeatureOrganizer { get; }
        public BrivodexPageDataModel BrivodexPageModel { get; }
        public IXPropertyPage<BrivodexPageDataModel> BrivodexPropertyPage { get; }

        /// <summary>
        /// Returns whatever view model the login group holds at call time; nothing is cached here.
        /// </summary>
        public LoginViewModel GetLoginViewModel()
        {
            return BrivodexPageModel.LoginGroup.Login;
        }
        public AnalysisViewModel GetAnalysisViewModel()
        {
            return BrivodexPageModel.AnalysisGroup.Analysis;
        }
    }
}
