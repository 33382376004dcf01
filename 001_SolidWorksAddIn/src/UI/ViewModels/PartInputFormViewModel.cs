/*
 * Holds the inputs a user picks before running an analysis: material, mapped material name, batch
 * size and analysis profile. It also holds the three commands the caller supplies. Analysis and
 * MappedMaterial notify through SetField, and BatchSize notifies on its own. The two selection
 * properties raise nothing when set. OnPartInputChanged re-announces every input at once and runs
 * after the profile list is replaced. A second implementation of the same interface returns fixed
 * values and ignores writes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Brivodex.AddIn.Core.Model;
using Brivodex.AddIn.Core.Model.Analysis;
using Brivodex.AddIn.Core.Model.AnalysisProfile;
using Brivodex.AddIn.Core.Model.Material;
using Core = Brivodex.AddIn.Core;

namespace SolidWorksAddIn.UI.ViewModels
{
    public class PartInputFormViewModel : INotifyPropertyChanged, IPartInputViewModel
    {
        /// <summary>
        /// Read once per instance when the object is constructed.
        /// </summary>
        public Dictionary<BrivodexMaterial, string> Materials { get; } = BrivodexMaterial.AllMaterialsTranslated;
        public ObservableCollection<AnalysisProfileInfo> AnalysisProfileInfos { get; } = new();
        private string _mappedMaterial;
        private Core.Model.Analysis.Analysis _analysis;
        /// <summary>
        /// A batch of one is the starting value until the user changes it.
        /// </summary>
        private int _batchSize = 1;
        public PartInputFormViewModel(ICommand analysisButtonClick, ICommand exportButtonClick, ICommand clearResultsButtonClick)
        {
            // The first dictionary entry is the default selection. First throws if the dictionary
            // is empty.
            SelectedMaterial = Materials.First();
            DiscardResultsCommand = clearResultsButtonClick;
            AnalysisCommand = analysisButtonClick;
            ExportCommand = exportButtonClick;
        }
        public Core.Model.Analysis.Analysis Analysis
        {
            get => _analysis;
            set => SetField(ref _analysis, value);
        }
        public ICommand AnalysisCommand { get; }
        public ICommand DiscardResultsCommand { get; }
        public ICommand ExportCommand { get; }
        /// <summary>
        /// This is an auto-property, so setting it raises no notification; OnPartInputChanged
        /// announces it.
        /// </summary>
        public KeyValuePair<BrivodexMaterial, string> SelectedMaterial { get; set; }
        public string MappedMaterial
        {
            get => _mappedMaterial;
            set => SetField(ref _mappedMaterial, value);
        }
        /// <summary>
        /// There is no range check, so zero or negative values are stored and announced like any
        /// other.
        /// </summary>
        public int BatchSize
        {
            get => _batchSize;
            set
            {
                if (value == _batchSize) return;
                _batchSize = value;
                OnPropertyChanged(nameof(BatchSize));
            }
        }
        public AnalysisProfileInfo SelectedAnalysisProfileInfo { get; set; }

        #region INotify Boilerplate

        public event PropertyChangedEventHandler? PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        /// <summary>
        /// This returns false and raises nothing when the new value equals the old one under the
        /// default comparer.
        /// </summary>
        public bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        #endregion

        /// <summary>
        /// An empty list leaves the collection empty, keeps the previous
        /// SelectedAnalysisProfileInfo and raises no notifications.
        /// </summary>
        public void UpdateAnalysisProfileInfos(List<AnalysisProfileInfo> analysisProfileInfos)
        {
            AnalysisProfileInfos.Clear();
            if (analysisProfileInfos.Count < 1)
            {
                return;
            }
            foreach (var analysisProfileInfo in analysisProfileInfos)
                AnalysisProfileInfos.Add(analysisProfileInfo);
            // The first entry becomes the selection, and then every input is re-announced so the
            // view shows the new list and choice.
            SelectedAnalysisProfileInfo = AnalysisProfileInfos.First();
            OnPartInputChanged();
        }

        /// <summary>
        /// Selection properties are auto-properties, so this is the only path by which their
        /// changes reach bindings.
        /// </summary>
        public void OnPartInputChanged()
        {
            OnPropertyChanged(nameof(Materials));
            OnPropertyChanged(nameof(SelectedMaterial));
            OnPropertyChanged(nameof(MappedMaterial));
            OnPropertyChanged(nameof(BatchSize));
            OnPropertyChanged(nameof(AnalysisProfileInfos));
            OnPropertyChanged(nameof(SelectedAnalysisProfileInfo));
        }
    }
    public class DesignPartInputFormViewModel : IPartInputViewModel
    {
        public Dictionary<BrivodexMaterial, string> Materials => BrivodexMaterial.AllMaterialsTranslated;
        public KeyValuePair<BrivodexMaterial, string> SelectedMaterial { 
            get => Materials.First();
            set  { } }
        public string MappedMaterial { get; set; }
        public ObservableCollection<AnalysisProfileInfo> AnalysisProfileInfos { get; }
        public AnalysisProfileInfo SelectedAnalysisProfileInfo { get; set; }
        public Core.Model.Analysis.Analysis Analysis { get; set; }

        public ICommand AnalysisCommand => new Controller.EmptyCommand();
        public ICommand DiscardResultsCommand => new Controller.EmptyCommand();
        public ICommand ExportCommand => new Controller.EmptyCommand();
        public int BatchSize { get => 1; set {  } }
        /// <summary>
        /// Returns true without assigning the field.
        /// </summary>
        public bool SetField<T>(ref T field, T value, string propertyName = null)
        {
            return true;
        }

        public void UpdateAnalysisProfileInfos(List<AnalysisProfileInfo> analysisProfileInfos)
        {
        }

        public void OnPartInputChanged()
        {
        }
    }
}
