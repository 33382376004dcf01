/*
 * View models for an analysis result. Feedback collects document titles, a general error, and the
 * Feasibility, Optimization and CostCalculation sections plus aspect warnings, and each of its
 * reference properties starts non-null. Feasibility and Warning raise PropertyChanged only for
 * their visibility and model-id members, so other changes are not announced. A model id of -1
 * marks that no model is attached.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Brivodex.AddIn.Core.Models.Analysis.Feedback
{
    public class Feedback
    {
        public string DocumentTitle { get; set; } = "";

        public string Title { get; set; } = "";

        /// <summary>
        /// Derived from GeneralError, so an error text of only whitespace counts as no error.
        /// </summary>
        public bool HasError => !string.IsNullOrWhiteSpace(GeneralError);

        public string GeneralError { get; set; } = "";

        public bool IsFreemiumResult { get; set; }

        /// <summary>
        /// Material settings styles used by the backend.
        /// </summary>
        public List<string> Styles { get; set; } = new List<string>();

        /// <summary>
        /// Data about the document
        /// </summary>
        public AnalysisData AnalysisData { get; set; } = new AnalysisData();

        /// <summary>
        /// Analysis results about the part manufacturability.
        /// </summary>
        public Feasibility Feasibility { get; set; } = new Feasibility();

        /// <summary>
        /// Analysis results about the part cost optimization.
        /// </summary>
        public Optimization Optimization { get; set; } = new Optimization();

        /// <summary>
        /// Analysis results about the part cost optimization.
        /// </summary>
        public CostCalculation CostCalculation { get; set; } = new CostCalculation();

        /// <summary>
        /// List of the aspects parsed from the remote server response.
        /// </summary>
        public List<Warning> Aspects { get; set; } = new List<Warning>();

        /// <summary>
        /// Some parts (e.g. assemblies) will be analyzed per body.
        /// In such cases, the batch size equals the amount of bodies in the part.
        /// </summary>
        public int BatchSize { get; set; }
    }

    /// <summary>
    /// Only IsDesignAdviceModelVisible raises a notification. Replacing Warnings or
    /// DesignAdviceDescription does not announce HasWarnings, HasDesignAdvice or WarningsTextColor.
    /// </summary>
    public class Feasibility : INotifyPropertyChanged
    {
        public string Title { get; set; } = Properties.Resources.Feasibility_Title;
        public string Description { get; set; } = Properties.Resources.Feasibility_Description;
        public string FreemiumDescription { get; set; } = Properties.Resources.Feasibility_FreemiumDescription;
        public string WarningsText { get; set; } = "";
        /// <summary>
        /// Recomputed from the Warnings count on every read: "#000000" with no warnings, the other
        /// hex value otherwise.
        /// </summary>
        public string WarningsTextColor
        {
            get
            {
                if (HasWarnings is false)
                    return "#000000";
                else
                    return "#ECA05B";
            }
        }
        public byte[]? Icon { get; set; }
        public string WarningsTitle { get; set; } = Properties.Resources.Feasibility_WarningTitle;
        public string DesignAdviceTitle { get; set; } = Properties.Resources.Feasibility_DesignAdviceTitle;
        public string Base64Icon { get; set; } = "";
        public List<Warning> Warnings { get; set; } = new List<Warning>();
        public string DesignAdviceDescription { get; set; } = "";
        public bool HasWarnings => Warnings.Count > 0;
        /// <summary>
        /// Advice text of only whitespace counts as no design advice.
        /// </summary>
        public bool HasDesignAdvice => !string.IsNullOrWhiteSpace(DesignAdviceDescription);
        private bool _isDesignAdviceModelVisible = true;
        public bool IsDesignAdviceModelVisible
        {
            get => _isDesignAdviceModelVisible;
            set
            {
                _isDesignAdviceModelVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsDesignAdviceModelVisible)));
            }
        }
        /// <summary>
        /// A public field that raises no notification and starts at -1, the same no-model value
        /// Warning.ModelId uses.
        /// </summary>
        public int DesignAdviceModelId = -1;
        public event PropertyChangedEventHandler? PropertyChanged;
    }
    /// <summary>
    /// Optimization section with plain properties and no change notification. HasError is true only
    /// when Error is not blank.
    /// </summary>
    public class Optimization
    {
        public string Title { get; set; } = Properties.Resources.Optimization_Title;
        public string Base64Icon { get; set; } = string.Empty;
        public string PotentialText { get; set; } = string.Empty;
        /// <summary>
        /// Starts as "#000000", the same value Feasibility uses when it has no warnings.
        /// </summary>
        public string PotentialTextColor { get; set; } = "#000000";
        public string PotentialExplanation { get; set; } = string.Empty;
        public List<Suggestion> Suggestions { get; set; } = new List<Suggestion>();

        public string Error { get; set; } = string.Empty;

        public byte[]? Icon { get; set; }
        public byte[]? PotentialIcon { get; set; }
        public bool IsAutomaticallyOptimizable { get; set; }
        public bool HasError => !string.IsNullOrWhiteSpace(Error);
    }
    /// <summary>
    /// One warning entry. Its setters notify on every assignment, even when the value does not
    /// change.
    /// </summary>
    public class Warning : INotifyPropertyChanged
    {
        public string Description { get; set; } = "";
        public string Explanation { get; set; } = "";
        private bool _isVisible = true;
        private int _modelId = -1;
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisible)));
            }
        }
        public int ModelId
        {
            get => _modelId;
            set
            {
                _modelId = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ModelId)));
                // HasWarningModel is computed from ModelId, so it is announced here as well for
                // dependent bindings to refresh.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasWarningModel)));
            }
        }
        /// <summary>
        /// -1 is both the initial value of _modelId and the value that means no model.
        /// </summary>
        public bool HasWarningModel => ModelId != -1;
        public event PropertyChangedEventHandler? PropertyChanged;
    }
}
