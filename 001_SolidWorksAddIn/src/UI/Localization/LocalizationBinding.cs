/*
 * Binds a WPF target one-way to the indexer of the shared TranslationSource.
 */
using System.Windows.Data;

namespace SolidWorksAddIn.UI.Localization
{
    public class LocalizationBinding : Binding
    {
        public LocalizationBinding(string name) : base($"[{name}]")
        {
            this.Mode = BindingMode.OneWay;
            this.Source = TranslationSource.Instance;
        }
    }
}
