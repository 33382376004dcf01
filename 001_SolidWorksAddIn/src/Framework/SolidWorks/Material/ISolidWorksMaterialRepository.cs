namespace SolidWorksAddIn.Framework.SolidWorks.Material
{
    public interface ISolidWorksMaterialRepository
    {
        /// <summary>
        /// Finds a material by its name in the named database.
        /// </summary>
        SolidWorksMaterial GetMaterial(string materialName, string materialDbName);
    }
}
