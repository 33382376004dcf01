/*
 * Reads settings through AppSettingsAccessor by environment name. "local" must yield its own
 * values over the base file's, and a name with no settings file must give FallbackAppSettings
 * instead of failing.
 */
using Brivodex.AddIn.Core.Framework.Config;
using Brivodex.AddIn.Core.Framework.Util;
using Xunit;

namespace Brivodex.AddIn.Core.Tests;

public class AppSettingsTests
{
    [Fact]
    public void LocalSettingsOverrideTheBaseFile()
    {
        var settings = new AppSettingsAccessor("local").GetAppSettings();

        Assert.Equal("local", settings.Environment);
        // The local API URL is a fixed loopback port; LoginTests builds its services from these
        // same local settings.
        Assert.Equal("http://127.0.0.1:5089", settings.BrivodexApiUrl);
        Assert.Equal(400, settings.Ui.BrivodexPropertyManager.DefaultWidth);
        Assert.Equal("#0073FF", settings.Ui.FeatureColors.RepairedBody.Color);
        Assert.Equal(0.5, settings.Ui.FeatureColors.RepairedBody.Transparency);
        Assert.Equal("", settings.Sentry.Dsn);
    }

    [Fact]
    public void MissingSettingsFileGivesFallback()
    {
        var settings = new AppSettingsAccessor("missing").GetAppSettings();

        Assert.IsType<FallbackAppSettings>(settings);
        Assert.Equal("fallback", settings.Environment);
    }
}
