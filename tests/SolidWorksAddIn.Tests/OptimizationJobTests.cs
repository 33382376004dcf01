/*
 * Drives the optimization flow through a started add-in. It checks when optimization becomes
 * possible, that the first suggestion is imported into the part, named, filed and coloured, and
 * that a run ending without an import leaves the page idle.
 */
using Brivodex.AddIn.Core.Framework.Util;
using SolidWorksAddIn.Controller;
using SolidWorksAddIn.Framework.SolidWorks;
using SolidWorksAddIn.Properties;
using Xunit;

namespace SolidWorksAddIn.Tests;

/// <summary>
/// The collection makes these tests run one after another with the other classes that start the
/// add-in.
/// </summary>
[Collection(StartedAddIn.Collection)]
public class OptimizationJobTests : IDisposable
{
    private readonly StartedAddIn _host = new();

    /// <summary>
    /// Read on each access from the add-in's private field, so it always reflects the running
    /// instance.
    /// </summary>
    private OptimizationController Optimization => _host.Field<OptimizationController>("_optimizationController");

    public void Dispose() => _host.Dispose();

    [Fact]
    public void OptimizeImportsTheFirstSuggestionIntoThePart()
    {
        var doc = _host.OpenPart("Bracket");
        // Neither an open part alone nor a login alone is enough; the assertions require login
        // with the "optimization" group plus a finished analysis.
        Assert.False(Optimization.CanOptimize());

        _host.Login("erin@example.com", "optimization");
        Assert.False(Optimization.CanOptimize());
        _host.Field<AnalysisController>("_analysisController").AnalyzeDocument().Wait();
        Assert.True(Optimization.CanOptimize());

        // Under Mono the call ends at the move beside the part, which needs WPF's Vector3D.
        Record.Exception(() => Optimization.OptimizePart());

        // Suggestion bodies are named from the resource format with their index, so index 1 is the
        // first suggestion.
        var name = string.Format(Resources.Optimization_SuggestionBodyName, 1);
        var suggestion = doc.GetFeatureByName(name);
        Assert.NotNull(suggestion);
        Assert.Contains(name, doc.GetFeaturesInFolder(Resources.Optimization_SwOptimizationFolderName).Select(f => f.Name));
        // The "local" settings are the same ones the add-in was started with, so the expected
        // colour matches what the organizer applied.
        var colors = new SolidworksColorProvider(new AppSettingsAccessor("local").GetAppSettings(), new ListLogger());
        Assert.Equal(colors.GetSolidWorksColor(FeatureColor.OptimizationSuggestion), (double[])suggestion.GetMaterialPropertyValues2(1, null));
    }

    [Fact]
    public void OptimizeWithoutSuggestionsLeavesThePageIdle()
    {
        _host.OpenPart("Bracket");
        _host.Login("alice@example.com");
        _host.Field<AnalysisController>("_analysisController").AnalyzeDocument().Wait();

        // OptimizePart runs synchronously here, so the flag can be read directly afterwards. It
        // must be back to false.
        Optimization.OptimizePart();

        Assert.False(_host.ActiveContext.GetAnalysisViewModel().OptimizationViewModel.IsOptimizing);
    }
}
