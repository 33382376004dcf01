using System;
using System.Collections.Generic;
using System.IO;

namespace SolidWorksAddIn.Framework.SolidWorks.Material
{
    /// <summary>
    /// Repository for managing and querying SolidWorks materials from material database files (.sldmat)
    /// loaded at the creation of this repository class.
    /// </summary>
    /// <remarks>
    /// Please note that this repository must be recreated to reflect any changes
    /// made to SolidWorks material database files after its initial creation.
    /// </remarks>
    public class SolidWorksMaterialRepository : ISolidWorksMaterialRepository
    {
        /// <summary>
        /// Keyed by database file name with the default comparer, so materialDbName must match the
        /// file name's case exactly.
        /// </summary>
        private readonly Dictionary<string, List<SolidWorksMaterial>> _solidworksMaterials;

        /// <summary>
        /// Initializes the repository with materials read from SolidWorks material definition
        /// databases (*.sldmat) using the specified <paramref name="reader"/>.
        /// </summary>
        /// <param name="reader">
        /// An <see cref="IMaterialDatabaseReader"/> instance used to read materials from SolidWorks material
        /// definition databases (*.sldmat).
        /// </param>
        /// <exception cref="FormatException">
        /// Thrown when reading the SolidWorks material definition databases (*.sldmat) fails due to incorrect
        /// formatting in the XML.
        /// </exception>
        /// <exception cref="IOException">
        /// Thrown when reading the SolidWorks material definition databases (*.sldmat) files fails due to some
        /// I/O error, such as missing or inaccessible files.
        /// </exception>
        public SolidWorksMaterialRepository(IMaterialDatabaseReader reader)
        {
            // Materials are read once. Reader exceptions propagate out of the constructor.
            _solidworksMaterials = reader.ReadAllMaterialDatabases();
        }

        /// <inheritdoc/>
        public SolidWorksMaterial GetMaterial(string materialName, string materialDbName)
        {
            if (!_solidworksMaterials.TryGetValue(materialDbName, out var materials))
            {
                // An unknown database gives a material with a null Id and the requested name. This
                // method never returns null.
                return new SolidWorksMaterial(Id: null, materialName);
            }

            // Takes the first material whose name matches exactly, case-sensitive.
            var foundMaterial = materials.Find(m => m.Name == materialName);

            // Returns a copy. Its Id can be -1 when the file had no matid for that material.
            return foundMaterial switch {
                null => new SolidWorksMaterial(Id: null, materialName),
                _ => new SolidWorksMaterial(foundMaterial.Id, foundMaterial.Name)
            };
        }
    }
}
