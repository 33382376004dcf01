/*
 * Runs the winget-based updater against a catalog file and checks version detection, update
 * installation now or at shutdown, and the versions shown by the about and update view models.
 * Each test writes the catalog and adjusts PATH before the updater is built, so the winget
 * executable found first is the one beside the test assembly. Without it, the error path and
 * default update info are used. PATH is restored on dispose.
 */
using Brivodex.AddIn.Core;
using Brivodex.AddIn.Core.Framework.ErrorTracking;
using Brivodex.AddIn.Core.Framework.Updater;
using Brivodex.AddIn.Core.Model;
using Microsoft.Extensions.Logging;
using SolidWorksAddIn.Framework.Winget;
using SolidWorksAddIn.Properties;
using SolidWorksAddIn.UI.ViewModels;
using Xunit;

namespace SolidWorksAddIn.Tests;

/// <summary>
/// The updater as the start joins it, running the winget stand-in from PATH on a catalog of its
/// own. The catalog's installed version is the add-in's assembly version.
/// </summary>
public class WingetUpdateTests : IDisposable
{
    /// <summary>
    /// The winget folder copied beside the test assembly.
    /// </summary>
    private static readonly string WingetFolder = Path.Combine(Path.GetDirectoryName(typeof(WingetUpdateTests).Assembly.Location)!, "winget");
    /// <summary>
    /// Saved so Dispose can put PATH back after StartUpdater prepends to it.
    /// </summary>
    private readonly string _path = Environment.GetEnvironmentVariable("PATH");
    private readonly string _catalog = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    private readonly ListLogger _logger = new();

    public WingetUpdateTests()
    {
        // Every test points the variable at its own catalog file, so installs in one test do not
        // affect another.
        Environment.SetEnvironmentVariable("WINGET_CATALOG", _catalog);
    }

    public void Dispose() => Environment.SetEnvironmentVariable("PATH", _path);

    private WingetUpdater StartUpdater(string installed, string available, bool wingetOnPath = true)
    {
        File.WriteAllLines(_catalog, [$"installed={installed}", $"available={available}"]);
        // Prepending makes this winget win over any other on PATH. With wingetOnPath false, PATH
        // stays as saved.
        Environment.SetEnvironmentVariable("PATH", wingetOnPath ? WingetFolder + Path.PathSeparator + _path : _path);
        var versionUtils = new VersionUtils();
        return new WingetUpdater(new WingetCliWrapper(_logger), new WingetVersionParser(versionUtils),
            new UpdateInfoFactory(_logger, versionUtils), _logger, new LoggingTracker(_logger));
    }

    [Fact]
    public void NewerAvailableVersionIsFound()
    {
        var updateInfo = StartUpdater("1.0.0", "1.1.0").UpdateInfo;

        Assert.True(updateInfo.HasNewerVersion);
        Assert.Equal("1.0.0", updateInfo.CurrentPluginVersion.ToString());
        Assert.Equal("1.1.0", updateInfo.NewPluginVersion.ToString());
    }

    [Fact]
    public void InstalledLatestVersionHasNoUpdate()
    {
        // Equal versions, 1.0.0 and 1.0.0, report no newer version.
        Assert.False(StartUpdater("1.0.0", "1.0.0").UpdateInfo.HasNewerVersion);
    }

    [Fact]
    public void WithoutWingetTheErrorIsLoggedAndTheDefaultBuilt()
    {
        var updateInfo = StartUpdater("1.0.0", "1.1.0", wingetOnPath: false).UpdateInfo;

        // When winget cannot be run, the update info must equal the factory's default, and the
        // error is logged.
        Assert.Equal(new UpdateInfoFactory(_logger, new VersionUtils()).BuildDefault(), updateInfo);
        Assert.Contains(_logger.Entries, entry => entry.Level == LogLevel.Error && entry.Message == "An error occurred while trying to check for plugin update");
    }

    [Fact]
    public void ApplyUpdateInstallsTheAvailableVersion()
    {
        var updater = StartUpdater("1.0.0", "1.1.0");

        Assert.True(updater.ApplyUpdate().Result);

        // A successful apply rewrites the catalog's installed line to the available version.
        Assert.Contains("installed=1.1.0", File.ReadAllLines(_catalog));
    }

    [Fact]
    public void UpdateOnCloseInstallsWhenTheAddInShutsDown()
    {
        var updater = StartUpdater("1.0.0", "1.1.0");

        // UpdateOnClose only schedules the install, so the catalog still shows 1.0.0 until the
        // updater is disposed.
        new UpdateViewModel(updater, null, new LoggingTracker(_logger), _logger, new ConstantResourceService()).UpdateOnClose();
        Assert.Contains("installed=1.0.0", File.ReadAllLines(_catalog));

        updater.Dispose();
        Assert.Contains("installed=1.1.0", File.ReadAllLines(_catalog));
    }

    [Fact]
    public void AboutAndUpdateViewModelsShowTheVersionsAndLinks()
    {
        var updater = StartUpdater("1.0.0", "1.1.0");
        var texts = new ConstantResourceService();

        // The current and new versions both come from the updater's update info, formatted into
        // the resource strings.
        var about = new AboutViewModel(null, new LoggingTracker(_logger), updater, _logger, texts);
        Assert.Equal(string.Format(Resources.About_CurrentVersion, "1.0.0"), about.CurrentVersion);
        Assert.Equal(string.Format(Resources.About_NewVersion, "1.1.0"), about.NewVersion);
        Assert.True(about.HasNewerVersion);
        Assert.Equal(texts.HelpUri, about.HelpUri);

        var update = new UpdateViewModel(updater, null, new LoggingTracker(_logger), _logger, texts);
        Assert.Equal(string.Format(Resources.Update_NewVersion, "1.1.0"), update.NewVersion);
        update.UpdateNow().Wait();
        // After UpdateNow, the status joins the success text and the message with a single space.
        Assert.Equal($"{Resources.Update_Successful} {Resources.Update_Message}", update.StatusMessage);
    }
}
