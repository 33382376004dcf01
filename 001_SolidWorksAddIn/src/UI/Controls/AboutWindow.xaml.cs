using System.Windows;

namespace SolidWorksAddIn.UI.Controls
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            // Loads the markup from AboutWindow.xaml, so it must run before any element is used.
            InitializeComponent();
        }
    }
}
