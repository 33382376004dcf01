/*
 * Checks how the material service resolves a part's material against a small material database
 * written to a temporary folder. A material chosen explicitly is returned as is. Automapped is
 * resolved from the part's "name|database" material string, first by database entry and then by
 * keyword similarity, and falls back to Steel with a log message.
 */
using Brivodex.AddIn.Core.Framework.Config;
using Brivodex.AddIn.Core.Framework.Util;
using Brivodex.AddIn.Core.Model.Material;
using SolidWorks.Interop.sldworks;
using SolidWorksAddIn.Application.Material;
using SolidWorksAddIn.Framework.SolidWorks.Material;
using Xunit;

namespace SolidWorksAddIn.Tests;

public class MaterialServiceTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own folder and database
    /// copy.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    private readonly ListLogger _logger = new();
    private readonly MaterialService _materialService;

    public MaterialServiceTests()
    {
        Directory.CreateDirectory(_folder);
        var database = Path.Combine(_folder, "solidworks materials.sldmat");
        File.WriteAllText(database, """
            <?xml version="1.0" encoding="UTF-8"?>
            <mstns:materials xmlns:mstns="http://www.solidworks.com/sldmaterials" version="2008.03">
              <classification name="Steel">
                <material name="AISI 304" matid="3" />
                <material name="Galvanized Steel" matid="77" />
              </classification>
            </mstns:materials>
            """);
        var repository = new SolidWorksMaterialRepository(new MaterialDatabaseReader([database]));
        // The default mapping config supplies the id and keyword tables the automapped cases
        // depend on. The logger is kept so the fallback test can read its entries.
        _materialService = new MaterialService(new MaterialMappingConfig(), repository, new WagnerFischerSubstringSimilarity(), _logger);
    }

    /// <summary>
    /// The second line gives the part's material as "material name|database name". This is the
    /// string the service splits.
    /// </summary>
    private PartDoc Part(string material)
    {
        var file = Path.Combine(_folder, Guid.NewGuid().ToString("N") + ".sldprt");
        File.WriteAllLines(file, ["Bracket", $"material: {material}"]);
        return (PartDoc)new SldWorks().Open(file);
    }

    [Fact]
    public void SelectedMaterialIsKept()
    {
        // Any selection other than Automapped wins over the part's own material, even when that
        // material would map to something else.
        Assert.Equal(BrivodexMaterial.Aluminium, _materialService.GetCurrentMaterial(BrivodexMaterial.Aluminium, Part("AISI 304|solidworks materials")));
    }

    [Fact]
    public void AutomappedTakesTheMaterialOfTheDatabaseId()
    {
        // Automapped looks the name up in the database; "AISI 304" has id 3 there, and the
        // expected result ties that entry to StainlessSteel.
        Assert.Equal(BrivodexMaterial.StainlessSteel, _materialService.GetCurrentMaterial(BrivodexMaterial.Automapped, Part("AISI 304|solidworks materials")));
    }

    [Fact]
    public void AutomappedMaterialWithoutMappedIdIsMatchedByKeyword()
    {
        // "Galvanized Steel" is in the database yet is expected to resolve by keyword similarity.
        // "Aluminum 6061" comes from a database that was never read, so only the keyword match can
        // produce Aluminium.
        Assert.Equal(BrivodexMaterial.SteelGalvanized, _materialService.GetCurrentMaterial(BrivodexMaterial.Automapped, Part("Galvanized Steel|solidworks materials")));
        Assert.Equal(BrivodexMaterial.Aluminium, _materialService.GetCurrentMaterial(BrivodexMaterial.Automapped, Part("Aluminum 6061|custom materials")));
    }

    [Fact]
    public void UnknownMaterialFallsBackToSteelAndIsLogged()
    {
        Assert.Equal(BrivodexMaterial.Steel, _materialService.GetCurrentMaterial(BrivodexMaterial.Automapped, Part("Oak|custom materials")));
        // The logged name is only the part before the bar: "Oak|custom materials" is logged as
        // "Oak".
        Assert.Contains(_logger.Entries, entry => entry.Message == "Material not found in material mapping file: Oak");
    }
}
