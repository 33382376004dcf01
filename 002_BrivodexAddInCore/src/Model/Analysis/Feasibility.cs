/*
 * Presentation model for the feasibility section: fixed localized titles, a warning list with a
 * derived colour and flag, and design advice text. Only IsDesignAdviceModelVisible raises
 * PropertyChanged. Changing other properties, including adding warnings, notifies no listener.
 */
using System.Collections.Generic;
using Brivodex.AddIn.Core.Models.Analysis;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Brivodex.AddIn.Core.Model.Analysis
{
    public class Feasibility: INotifyPropertyChanged
    {
        public string Title => Properties.Resources.Feasibility_Title;
        public string Description => Properties.Resources.Feasibility_Description;

        public string ObfuscatedDescription => Properties.Resources.Feasibility_ObfuscatedDescription;
        public string WarningsTitle { get; set; } = Properties.Resources.Feasibility_WarningTitle;
        public string DesignAdviceTitle { get; set; } = Properties.Resources.Feasibility_DesignAdviceTitle;

        /// <summary>
        /// Derived from HasWarnings on every read, so the colour switches as soon as the list is
        /// non-empty.
        /// </summary>
        public string WarningsTextColor => !HasWarnings ? "#000000" : "#ECA05B";
        public bool HasWarnings => Warnings.Count > 0;

        public string WarningsText { get; set; } = "";

        private bool _isDesignAdviceModelVisible = true;

        /// <summary>
        /// Whitespace-only advice counts as no advice.
        /// </summary>
        public bool HasDesignAdvice => !string.IsNullOrWhiteSpace(DesignAdviceDescription);
        public bool IsDesignAdviceModelVisible
        {
            get => _isDesignAdviceModelVisible;
            set
            {
                _isDesignAdviceModelVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsDesignAdviceModelVisible)));
            }
        }
        public List<Warning> Warnings { get; set; } = new List<Warning>();
        public string DesignAdviceDescription { get; set; } = "";
        /// <summary>
        /// Starts at -1, the same value Suggestion treats as having no model.
        /// </summary>
        public int DesignAdviceModelId = -1;

        /// <summary>
        /// Completes the <see cref="INotifyPropertyChanged"/> implementation for <see cref="Feasibility"/>.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
