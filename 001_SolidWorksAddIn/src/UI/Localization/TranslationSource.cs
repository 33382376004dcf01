using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace SolidWorksAddIn.UI.Localization
{
    /// <summary>
    /// One shared instance serves all localized bindings through its string indexer.
    /// </summary>
    public class TranslationSource : INotifyPropertyChanged
    {
        public static TranslationSource Instance { get; } = new TranslationSource();

        private readonly ResourceManager _resManager = Properties.Resources.ResourceManager;

        private CultureInfo _currentCulture;

        public CultureInfo CurrentCulture
        {
            get => _currentCulture;
            set
            {
                // An empty property name tells the bindings that every value, the indexer's too,
                // changed, so the texts follow the new culture.
                if (_currentCulture != value)
                {
                    _currentCulture = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
                }
            }
        }

        /// <summary>
        /// With a null culture, ResourceManager uses the current UI culture. An unknown key yields
        /// null.
        /// </summary>
        public string this[string key] =>
            _resManager.GetString(key, _currentCulture);

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
