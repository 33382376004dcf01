/*
 * Builds, from a set of material database file paths, a map from each database name to the
 * materials that file lists. The constructor indexes the paths by file name.
 * ReadAllMaterialDatabases then opens each file in turn and streams its XML with XmlReader. For
 * every classification element it collects the material elements inside it as SolidWorksMaterial
 * records built from their matid and name attributes. No file is opened until
 * ReadAllMaterialDatabases is called, and each call reads the files again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SolidWorksAddIn.Framework.SolidWorks.Material
{
    /// <summary>
    /// Lazily reads and caches all SolidWorks material database (.sldmat files)
    /// entries from XML into memory.
    /// </summary>
    /// <remarks>
    /// See https://help.solidworks.com/2024/english/SolidWorks/sldworks/c_Format_Description_for_Material_Definition_Files.htm
    /// for the SolidWorks documentation regarding the Material definition file
    /// format.
    /// </remarks>
    public class MaterialDatabaseReader : IMaterialDatabaseReader
    {
        /// <summary>
        /// Keyed by file name without extension and compared case-insensitively, so
        /// "C:\db\Steel.sldmat" is found under "steel" or "STEEL".
        /// </summary>
        private readonly Dictionary<string, Uri> _materialDbPaths;

        // XML tags to parse for retrieving SolidWorks materials
        private const string MATERIALS_CLASSIFICATION = "classification";
        private const string MATERIAL = "material";
        private const string ID_ATTRIBUTE = "matid";
        private const string NAME_ATTRIBUTE = "name";

        /// <summary>
        /// Returns a new instance of MaterialDatabaseReader
        /// </summary>
        /// <param name="materialDbPaths"> Full paths to all material database (.sldmat) XML files </param>
        public MaterialDatabaseReader(string[] materialDbPaths)
        {
            _materialDbPaths = new Dictionary<string, Uri>(StringComparer.OrdinalIgnoreCase);
            foreach (var path in materialDbPaths)
            {
                var fileName = Path.GetFileNameWithoutExtension(path);
                // A later path whose file name matches an earlier one, even in another folder or
                // with different case, replaces it, so only one file per name is read.
                _materialDbPaths[fileName] = new Uri(path);
            }
        }

        /// <inheritdoc/>
        public Dictionary<string, List<SolidWorksMaterial>> ReadAllMaterialDatabases()
        {
            var allMaterials = new Dictionary<string, List<SolidWorksMaterial>>();
            foreach (var path in _materialDbPaths)
            {
                // The key keeps the casing of the file name, but the result dictionary uses the
                // default case-sensitive comparer, so callers must look it up with that exact
                // casing.
                var materialDatabaseName = path.Key;
                if (!allMaterials.ContainsKey(materialDatabaseName))
                {
                    allMaterials[materialDatabaseName] = new List<SolidWorksMaterial>();
                }
                allMaterials[path.Key].AddRange(ReadAllMaterials(materialDatabaseName));
            }
            return allMaterials;
        }

        private List<SolidWorksMaterial> ReadAllMaterials(string materialDatabaseName)
        {
            var solidWorksMaterials = new List<SolidWorksMaterial>();
            // Lower-casing the name still finds the entry because the path map ignores case.
            var materialDatabasePath = _materialDbPaths[materialDatabaseName.ToLowerInvariant()];
            var settings = new XmlReaderSettings() { IgnoreWhitespace = true };

            // Stream parsing of large XML files: https://learn.microsoft.com/en-us/dotnet/standard/serialization/xmlserializer#consider-using-xmlreader-for-large-xml-files
            using (var streamReader = File.OpenText(materialDatabasePath.LocalPath))
            using (var xmlReader = XmlReader.Create(streamReader, settings))
            {
                // Reading runs to the end of the document, so materials are gathered from every
                // classification element in the file, in document order.
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element
                        && xmlReader.Name == MATERIALS_CLASSIFICATION)
                    {
                        solidWorksMaterials.AddRange(ParseXmlMaterialElement(xmlReader));
                    }
                }
            }

            return solidWorksMaterials;
        }

        private List<SolidWorksMaterial> ParseXmlMaterialElement(XmlReader reader)
        {
            var materials = new List<SolidWorksMaterial>();

            // The subtree reader and the outer reader share one position, so reader.Name in the
            // loop below names the same node as materialSubTree.
            var materialSubTree = reader.ReadSubtree();

            while (materialSubTree.Read())
            {
                if (materialSubTree.NodeType == XmlNodeType.Element
                    && reader.Name == MATERIAL)
                {
                    var idAttribute = materialSubTree.GetAttribute(ID_ATTRIBUTE);

                    // A material without a matid gets Id -1 rather than null. A matid that is not
                    // an integer makes int.Parse throw a FormatException, which ends the whole
                    // read. Name is null when the name attribute is absent.
                    var material = new SolidWorksMaterial(
                        Id: idAttribute == null ? -1 : int.Parse(idAttribute),
                        Name: materialSubTree.GetAttribute(NAME_ATTRIBUTE)
                    );

                    materials.Add(material);
                }
            }
            return materials;
        }
    }
}
