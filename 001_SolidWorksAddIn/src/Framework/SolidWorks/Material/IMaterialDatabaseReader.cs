using System.Collections.Generic;

namespace SolidWorksAddIn.Framework.SolidWorks.Material
{
    public interface IMaterialDatabaseReader
    {
        /// <summary>
        /// Reads the materials of every database, keyed by the database's file name without
        /// extension.
        /// </summary>
        Dictionary<string, List<SolidWorksMaterial>> ReadAllMaterialDatabases();
    }
}
