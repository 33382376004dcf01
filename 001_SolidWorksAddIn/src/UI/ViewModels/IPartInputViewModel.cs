/*
 * Declares the view model of the part input form: the materials offered as a dictionary from
 * material to display text, the selected pair, a mapped material name, the batch size and analysis
 * profiles, and commands to analyse, discard results and export.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Brivodex.AddIn.Core.Model.AnalysisProfile;
using Brivodex.AddIn.Core.Model.Material;
using Core = Brivodex.AddIn.Core;

namespace SolidWorksAddIn.UI.ViewModels
{
    public interface IPartInputViewModel
    {
        Dictionary<BrivodexMaterial, string> Materials { get; }
        KeyValuePair<BrivodexMaterial, string> SelectedMaterial { get; set; }
        string MappedMaterial { get; set; }
        int BatchSize { get; set; }
        ObservableCollection<AnalysisProfileInfo> AnalysisProfileInfos { get; }
        AnalysisProfileInfo SelectedAnalysisProfileInfo { get; set; }
        Core.Model.Analysis.Analysis Analysis { get; set; }
        ICommand AnalysisCommand { get; }
        ICommand DiscardResultsCommand { get; }
        ICommand ExportCommand { get; }
        void UpdateAnalysisProfileInfos(List<AnalysisProfileInfo> analysisProfileInfos);
        void OnPartInputChanged();
    }
}
