using System.Windows.Controls;

namespace SolidWorksAddIn.UI.Controls
{
    /// <summary>
    /// Interaction logic for AnalysisControl.xaml
    /// </summary>
    public partial class AnalysisControl : UserControl
    {
        public AnalysisControl()
        {
            InitializeComponent();
        }
    }
}
