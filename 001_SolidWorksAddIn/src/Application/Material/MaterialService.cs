using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Brivodex.AddIn.Core.Framework.Config;
using Brivodex.AddIn.Core.Framework.IO;
using Brivodex.AddIn.Core.Framework.Util;
using Brivodex.AddIn.Core.Model.Material;
using Microsoft.Extensions.Logging;
using SolidWorks.Interop.sldworks;
using SolidWorksAddIn.Framework.SolidWorks.Material;
using SolidWorksAddIn.Properties;

namespace SolidWorksAddIn.Application.Material
{
    /// <summary>
    /// Decides the material sent for analysis: the material selected by the user, or for
    /// Automapped the part's SolidWorks material mapped to a Brivodex material.
    /// </summary>
    public class MaterialService
    {
        /// <summary>
        /// A SolidWorks material name must be at least this similar to a keyword to take its
        /// material.
        /// </summary>
        private const float MIN_KEYWORD_SIMILARITY = 0.5f;

        private readonly IMaterialMappingConfig _mappingConfig;
        private readonly ISolidWorksMaterialRepository _materialRepository;
        private readonly IStringSimilarity _stringSimilarity;
        private readonly ILogger _logger;

        public MaterialService(IMaterialMappingConfig mappingConfig, ISolidWorksMaterialRepository materialRepository,
            IStringSimilarity stringSimilarity, ILogger logger)
        {
            _mappingConfig = mappingConfig;
            _materialRepository = materialRepository;
            _stringSimilarity = stringSimilarity;
            _logger = logger;
        }

        public BrivodexMaterial GetCurrentMaterial(BrivodexMaterial selectedMaterial, PartDoc part)
        {
            if (!selectedMaterial.Equals(BrivodexMaterial.Automapped))
            {
                return selectedMaterial;
            }

            var materialName = part.GetMaterialPropertyName2("", out var materialDbName) ?? string.Empty;
            var solidWorksMaterial = _materialRepository.GetMaterial(materialName, materialDbName);

            // The id identifies a material of the SolidWorks databases whatever its display
            // language; other materials are matched by the keywords in their name.
            var mappedMaterial = MapById(solidWorksMaterial) ?? MapByKeyword(solidWorksMaterial.Name);
            if (mappedMaterial != null)
            {
                return mappedMaterial;
            }

            _logger.LogWarning(string.Format(ConstantResources.LogMessage_MaterialMappingMaterialNotFound, materialName));
            return BrivodexMaterial.Steel;
        }

        private BrivodexMaterial MapById(SolidWorksMaterial material)
        {
            if (material.Id is null)
            {
                return null;
            }

            var idMapping = ReadMapping(_mappingConfig.SolidWorksIdMapping);
            return idMapping.TryGetValue(material.Id.ToString(), out var value) ? ToBrivodexMaterial(value) : null;
        }

        private BrivodexMaterial MapByKeyword(string materialName)
        {
            if (string.IsNullOrWhiteSpace(materialName))
            {
                return null;
            }

            var keywordMapping = ReadMapping(_mappingConfig.KeywordMapping);
            var name = materialName.ToLowerInvariant();
            var bestMatch = keywordMapping
                .Select(entry => (entry.Value, Similarity: _stringSimilarity.GetSimilarity(name, entry.Key.ToLowerInvariant())))
                .OrderByDescending(match => match.Similarity)
                .FirstOrDefault();

            return bestMatch.Similarity >= MIN_KEYWORD_SIMILARITY ? ToBrivodexMaterial(bestMatch.Value) : null;
        }

        /// <summary>
        /// A mapping file maps a key to the value of a Brivodex material. A relative path resolves
        /// against the add-in's folder.
        /// </summary>
        private static Dictionary<string, string> ReadMapping(string path)
        {
            var json = File.ReadAllText(PathUtils.ResolveForExecutingAssembly(path));
            return JsonSerializer.Deserialize<Dictionary<string, string>>(json);
        }

        private static BrivodexMaterial ToBrivodexMaterial(string value) =>
            BrivodexMaterial.AllMaterials.FirstOrDefault(material => material == value);
    }
}
