/*
 * Checks that a feature colour configured in YAML reaches a part feature's material values, and
 * that an entry whose colour cannot be parsed falls back to a default and logs an error. A
 * settings file is written, the settings are read, and they feed both the colour provider and the
 * feature organizer. Each colour is then applied to a feature of a freshly opened part and read
 * back as the nine material property values.
 */
using Brivodex.AddIn.Core.Framework.IO;
using Brivodex.AddIn.Core.Framework.Util;
using Microsoft.Extensions.Logging;
using SolidWorks.Interop.sldworks;
using SolidWorksAddIn.Framework.SolidWorks;
using Xunit;

namespace SolidWorksAddIn.Tests;

public class FeatureColorTests
{
    [Fact]
    public void ConfiguredColourReachesTheFeatureAndAnUnparsableOneFallsBack()
    {
        File.WriteAllText(Path.Combine(PathUtils.GetExecutingAssemblyPath(), "appsettings.colortest.yml"), """
            Ui:
              FeatureColors:
                WarningArea:
                  Color: "#00FF00"
                  Transparency: 0.25
                SuggestionBody:
                  Color: no-colour
                  Transparency: 0.5
            """);
        var settings = new AppSettingsAccessor("colortest").GetAppSettings();
        var logger = new ListLogger();
        var organizer = new SolidworksFeatureOrganizer(settings, new SolidworksColorProvider(settings, logger));
        // Each line of the part file names a body, so a file holding only "Bracket" gives a part
        // with one feature of that name, looked up by name below.
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sldprt");
        File.WriteAllText(file, "Bracket");
        var doc = new SldWorks().Open(file);
        var feature = doc.GetFeatureByName("Bracket");

        organizer.SetFeatureColor(doc, feature, FeatureColor.IssueArea);
        // "#00FF00" becomes red 0, green 1, blue 0 in the first three slots, and the configured
        // 0.25 transparency lands in the eighth slot. The IssueArea colour is therefore read from
        // the WarningArea entry.
        Assert.Equal([0, 1, 0, 0.8, 0.8, 0.9, 0.5, 0.25, 1], (double[])feature.GetMaterialPropertyValues2(1, null));

        organizer.SetFeatureColor(doc, feature, FeatureColor.OptimizationSuggestion);
        // With "no-colour" unparsable, the whole entry falls back to a default colour with
        // transparency 0, so the configured 0.5 transparency is not applied either.
        Assert.Equal([0, 155 / 255.0, 80 / 255.0, 0.8, 0.8, 0.9, 0.5, 0, 1], (double[])feature.GetMaterialPropertyValues2(1, null));
        Assert.Contains(logger.Entries, entry => entry.Level == LogLevel.Error && entry.Message.Contains("no-colour"));
    }
}
