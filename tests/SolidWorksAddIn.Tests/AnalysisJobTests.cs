using Brivodex.AddIn.Core.Framework.Api.Dtos;
using Brivodex.AddIn.Core.Model.Analysis;
using Brivodex.AddIn.Core.Model.Material;
using SolidWorks.Interop.sldworks;
using SolidWorksAddIn.Controller;
using SolidWorksAddIn.Framework.SolidWorks;
using SolidWorksAddIn.Properties;
using SolidWorksAddIn.UI.Commands;
using SolidWorksAddIn.UI.ViewModels;
using Xunit;

namespace SolidWorksAddIn.Tests;

/// <summary>
/// The page's jobs on the stand-in SolidWorks and the stand-in service, reached from the objects
/// the start created. The commands' Execute names WPF types, so what they call is called here.
/// </summary>
[Collection(StartedAddIn.Collection)]
public class AnalysisJobTests : IDisposable
{
    private readonly StartedAddIn _host = new();

    /// <summary>
    /// Read by reflection on each access from the private field named here; renaming that field
    /// breaks every test.
    /// </summary>
    private AnalysisController Controller => _host.Field<AnalysisController>("_analysisController");
    /// <summary>
    /// Taken from the active context each time, so once another part is opened it returns that
    /// part's view model. Tests keep a reference when they need the earlier one.
    /// </summary>
    private IAnalysisViewModel ViewModel => _host.ActiveContext.GetAnalysisViewModel();

    public void Dispose() => _host.Dispose();

    /// <summary>
    /// Reads the feature's material property values, which the tests compare with the colour
    /// provider's values for a feature colour.
    /// </summary>
    private static double[] Color(IFeature feature) => (double[])feature.GetMaterialPropertyValues2(1, null);

    [Fact]
    public void SigningInFillsTheProfilesAndSigningOutEmptiesThem()
    {
        _host.OpenPart("Bracket");

        _host.Login("alice@example.com");
        Assert.Equal(["Standard", "Laser cutting only"], ViewModel.PartInputViewModel.AnalysisProfileInfos.Select(p => p.ProfileName));
        Assert.Equal("standard", ViewModel.PartInputViewModel.SelectedAnalysisProfileInfo.ProfileId);

        // Clicked while a user is signed in, the button signs the user out.
        _host.ClickLoginButton();
        Assert.Empty(ViewModel.PartInputViewModel.AnalysisProfileInfos);
    }

    [Fact]
    public void AnalysisLoadsItsResultsIntoThePart()
    {
        // The extra text gives the part a material, which the assertion below expects to map to
        // aluminium.
        var doc = _host.OpenPart("Bracket", "material: Aluminium Alloy|custom materials");
        _host.Login("bob@example.com", "cost-calculation", "analysis");
        Assert.True(Controller.CanAnalyze());

        Controller.AnalyzeDocument().Wait();

        var analysis = ViewModel.Analysis;
        Assert.Equal(AnalysisState.Finished, analysis.AnalysisState);
        Assert.False(ViewModel.IsLoading);
        Assert.True(ViewModel.CostCalculationViewModel.DisplayCostCalculation);
        Assert.Equal(2, analysis.Feasibility.Warnings.Count);
        Assert.Equal(BrivodexMaterial.AllMaterialsTranslated[BrivodexMaterial.Aluminium], ViewModel.PartInputViewModel.MappedMaterial);
        // AnalyzeDocument alone is expected to leave a successful optimization as well.
        Assert.Equal(OptimizationResultState.Success, analysis.Optimization.State);

        var folder = doc.GetFeaturesInFolder().Select(f => f.Name).ToList();
        Assert.Contains(Resources.Analysis_SwRepairedBodyName, folder);
        // The folder holds three features, among them the repaired body and the first warning's
        // issue feature.
        Assert.Equal(3, folder.Count);

        // Built from the same local settings to obtain the expected colours.
        var colors = new SolidworksColorProvider(new Brivodex.AddIn.Core.Framework.Util.AppSettingsAccessor("local").GetAppSettings(), new ListLogger());
        var warning = analysis.Feasibility.Warnings[0];
        var issueFeature = doc.GetFeatureById(warning.ModelId);
        Assert.Contains(issueFeature.Name, folder);
        Assert.Equal(colors.GetSolidWorksColor(FeatureColor.IssueArea), Color(issueFeature));
        Assert.Equal(colors.GetSolidWorksColor(FeatureColor.RepairedBody), Color(doc.GetFeatureByName(Resources.Analysis_SwRepairedBodyName)));

        // Toggling a warning's visibility recolours its feature at once, to the invisible colour
        // and back again.
        warning.IsVisible = false;
        Assert.Equal(colors.GetSolidWorksColor(FeatureColor.Invisible), Color(issueFeature));
        warning.IsVisible = true;
        Assert.Equal(colors.GetSolidWorksColor(FeatureColor.IssueArea), Color(issueFeature));
    }

    [Fact]
    public void AnalysisResultReachesTheAnalyzedPartWhenTheUserSwitchesParts()
    {
        _host.OpenPart("Bracket");
        _host.Login("alice@example.com");
        var analyzed = ViewModel;

        // The task is started but not awaited, so the part switch below happens before the test
        // waits for it.
        var analyzing = Controller.AnalyzeDocument();
        _host.OpenPart("Gusset");
        var other = ViewModel;
        analyzing.Wait();

        // The result lands on the view model captured before the switch, and the part opened in
        // the meantime gets none.
        Assert.Null(other.Analysis);
        Assert.False(analyzed.IsLoading);
        Assert.Equal(AnalysisState.Finished, analyzed.Analysis.AnalysisState);
    }

    [Fact]
    public void AnalysisIsRefusedWithItsReason()
    {
        _host.OpenPart("Bracket");
        // No user is signed in yet, so analysis is refused.
        Assert.False(Controller.CanAnalyze());

        _host.Login("alice@example.com");
        // Given two names, the part is refused as multibody with its own message.
        _host.OpenPart("Bracket", "Gusset");
        Assert.False(Controller.CanAnalyze());
        Assert.Equal(Resources.Analysis_MultibodyPartAnalysisNotSupported, Controller.GetUserMessage());

        // A 5 MiB part is refused with a message naming 5 and the title with a .stp extension, and
        // its analysis state stays None.
        var large = _host.OpenPart(new string('x', 5 * 1024 * 1024));
        Controller.AnalyzeDocument().Wait();
        Assert.False(ViewModel.IsLoading);
        Assert.False(Controller.CanAnalyze());
        Assert.Equal(string.Format(Resources.Analysis_FileSizeNotSupportedMessage, 5, Path.ChangeExtension(large.GetTitle(), ".stp")), Controller.GetUserMessage());
        Assert.Equal(AnalysisState.None, _host.AddIn.AnalysisService.GetAnalysisState(large.GetTitle()));

        // The size refusal holds for the large part alone.
        var part = _host.OpenPart("Bracket");
        Assert.True(Controller.CanAnalyze());
        // Writes an assembly file beside the part whose single line is the part's file name. Open
        // makes that assembly active and raises the open event.
        var assembly = Path.ChangeExtension(part.GetPathName(), ".sldasm");
        File.WriteAllText(assembly, Path.GetFileName(part.GetPathName()));
        _host.Sw.Open(assembly);
        Controller.AnalyzeDocument().Wait();
        // The assembly refusal reaches the user through SendMsgToUser, which the stub records in
        // Messages.
        Assert.Contains($"This is an assembly: {assembly}", _host.Sw.Messages);
    }

    [Fact]
    public void FinishedAnalysisOffersItsExport()
    {
        var doc = _host.OpenPart("Bracket");
        _host.Login("alice@example.com");
        Controller.AnalyzeDocument().Wait();

        Assert.True(ViewModel.PartInputViewModel.ExportCommand.CanExecute(null));
        Assert.Equal(Path.ChangeExtension(doc.GetTitle(), ".stp"), ViewModel.Analysis.Export.FileName);
        // The export is JSON that starts with the sheet-metal type followed by its issues.
        Assert.StartsWith("{\"type\":\"sheet_metal\",\"issues\":", ViewModel.Analysis.Export.Content);
    }

    [Fact]
    public void FailedAnalysisIsDiscarded()
    {
        var doc = _host.OpenPart("Bracket");
        _host.Login("alice@example.com");
        var discard = (DiscardResultsCommand)ViewModel.PartInputViewModel.DiscardResultsCommand;
        // No analysis has run yet, so there is nothing to discard.
        Assert.False(discard.CanExecute(null));

        // The service fails the optimization of laser cutting alone, so the analysis ends failed.
        ViewModel.PartInputViewModel.SelectedAnalysisProfileInfo = ViewModel.PartInputViewModel.AnalysisProfileInfos.Single(p => p.ProfileId == "laser-only");
        Controller.AnalyzeDocument().Wait();
        Assert.Equal(AnalysisState.Error, ViewModel.Analysis.AnalysisState);
        // A failed analysis still leaves its folder in the part, which is why discarding is
        // offered.
        Assert.NotNull(doc.GetFeatureByName(Resources.Analysis_SwBrivodexFolderName));
        Assert.True(discard.CanExecute(null));
        Assert.False(ViewModel.PartInputViewModel.ExportCommand.CanExecute(null));

        // ExecuteCommand is non-public, so it is called by reflection in place of Execute.
        typeof(DiscardResultsCommand).GetMethod("ExecuteCommand", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(discard, null);
        Assert.Null(doc.GetFeatureByName(Resources.Analysis_SwBrivodexFolderName));
        // Discarding removes the folder and the repaired body feature, and clears the analysis
        // from the view model.
        Assert.DoesNotContain(doc.GetAllFeatures(), f => f.Name == Resources.Analysis_SwRepairedBodyName);
        Assert.Null(ViewModel.Analysis);
    }
}
