/*
 * Holds one analysis suggestion, with files and costs read from JSON and a visibility flag that
 * notifies bound views when it changes.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace Brivodex.AddIn.Core.Models.Analysis
{
    public class Suggestion : INotifyPropertyChanged
    {
        [JsonProperty("files")]
        public SuggestionFiles Files { get; set; } = new SuggestionFiles();
        [JsonProperty("costs")]
        public Costs Costs { get; set; } = new Costs();
        public string CostSaving { get; set; } = "";
        public string Title { get; set; } = "";
        private bool _isVisible = true;
        /// <summary>
        /// ModelId defaults to 0, so this is true unless ModelId is set to exactly -1.
        /// </summary>
        public bool HasWarningModel => ModelId != -1;

        public bool IsVisible
        {
            get => _isVisible;
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set
            {
                _isVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisible)));
            }
        }
        public int ModelId { get; set; }
        public event PropertyChangedEventHandler? PropertyChanged;
    }
}
