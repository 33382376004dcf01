/*
 * One optimization suggestion shown to the user: its total cost, formatted saving and title, an
 * optional model reference, and a visibility flag that is the only property raising
 * PropertyChanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Brivodex.AddIn.Core.Model.Analysis
{
    public class Suggestion : INotifyPropertyChanged
    {
        /// <summary>
        /// init allows setting only while the object is being created.
        /// </summary>
        public double TotalCosts { get; init; }
        public string CostSaving { get; set; } = "";
        public string Title { get; set; } = "";
        /// <summary>
        /// ModelId has no initializer and starts at 0, so this reads true unless ModelId is set to
        /// -1.
        /// </summary>
        public bool HasWarningModel => ModelId != -1;
        private bool _isVisible = true;
        public int ModelId { get; set; }
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisible)));
            }
        }

        /// <summary>
        /// Completes the <see cref="INotifyPropertyChanged"/> implementation for <see cref="Suggestion"/>.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
