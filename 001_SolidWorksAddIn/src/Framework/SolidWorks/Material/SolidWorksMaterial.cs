namespace SolidWorksAddIn.Framework.SolidWorks.Material
{
    /// <summary>
    /// Represents a SolidWorks material with an optional Id and a Name.
    /// </summary>
    public record SolidWorksMaterial(int? Id, string Name);
}
