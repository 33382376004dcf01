/*
 * Checks the add-in's start. It confirms that the command groups and context menu register, that
 * their enabled state follows open documents and login, and that closing a document drops its
 * context and analysis state. It also confirms the default start without an environment, and that
 * every view resource the start loads is compiled into the assembly's WPF resources.
 */
using System.Collections;
using System.Reflection;
using System.Resources;
using Brivodex.AddIn.Core.Model.Analysis;
using SolidWorksAddIn.Controller;
using SolidWorksAddIn.UI;
using Xunit;

namespace SolidWorksAddIn.Tests;

[Collection(StartedAddIn.Collection)]
public class StartTests
{
    [Fact]
    public void AddInRegistersItsCommandsAndFollowsTheDocuments()
    {
        using var host = new StartedAddIn();
        // Single requires exactly one group for each commands enum.
        var commands = host.AddIn.CommandManager.Groups.Single(g => g.CommandsType == typeof(SwAddin.Commands));
        var contextMenu = host.AddIn.CommandManager.Groups.Single(g => g.CommandsType == typeof(SwAddin.ContextMenuCommands));
        Assert.True(contextMenu.IsContextMenu);

        // Analysis needs an open document, while About is enabled without one.
        Assert.False(commands.ResolveState(SwAddin.Commands.BrivodexAnalysis).Enabled);
        Assert.True(commands.ResolveState(SwAddin.Commands.About).Enabled);
        var doc = host.OpenPart("Bracket");
        Assert.True(commands.ResolveState(SwAddin.Commands.BrivodexAnalysis).Enabled);

        Assert.False(contextMenu.ResolveState(SwAddin.ContextMenuCommands.ComponentAnalysis).Enabled);
        host.Login("alice@example.com");
        Assert.True(contextMenu.ResolveState(SwAddin.ContextMenuCommands.ComponentAnalysis).Enabled);

        // The title is read before closing, since it is the key for both the context and the
        // analysis state.
        var title = doc.GetTitle();
        var context = host.ActiveContext;
        host.Field<AnalysisController>("_analysisController").AnalyzeDocument().Wait();
        Assert.Equal(AnalysisState.Finished, host.AddIn.AnalysisService.GetAnalysisState(title));

        host.Sw.CloseDoc(title);
        // After closing, the manager must hand out a different context for the same title, and the
        // analysis state is reset to None.
        Assert.NotSame(context, host.ContextManager.GetContext(title));
        Assert.Equal(AnalysisState.None, host.AddIn.AnalysisService.GetAnalysisState(title));
    }

    [Fact]
    public void DefaultStartRegistersItsCommands()
    {
        // The start reads this variable process-wide, so it is saved and restored around the
        // default start.
        var environment = Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT");
        try
        {
            using var host = new StartedAddIn(environment: null);
            Assert.Contains(host.AddIn.CommandManager.Groups, g => g.CommandsType == typeof(SwAddin.Commands));
            Assert.Contains(host.AddIn.CommandManager.Groups, g => g.CommandsType == typeof(SwAddin.ContextMenuCommands) && g.IsContextMenu);
        }
        finally
        {
            Environment.SetEnvironmentVariable("DOTNET_ENVIRONMENT", environment);
        }
    }

    [Fact]
    public void ViewResourcesAreCompiledWhereTheStartLoadsThem()
    {
        // The private static list of resource paths the start loads.
        var paths = (List<string>)typeof(ApplicationResourceHelper)
            .GetField("ApplicationLevelResourcePaths", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        using var reader = new ResourceReader(typeof(SwAddin).Assembly.GetManifestResourceStream("SolidWorksAddIn.g.resources")!);
        var names = reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key).ToList();

        Assert.NotEmpty(paths);
        foreach (var path in paths)
        {
            // A path ending "component/UI/Styles.xaml" must appear as "ui/styles.baml", because
            // compiled entries are lowercase BAML.
            Assert.Contains(path.Substring(path.IndexOf("component/") + "component/".Length).ToLowerInvariant().Replace(".xaml", ".baml"), names);
        }
    }
}
