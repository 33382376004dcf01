/*
 * Sets a Material's analysis material from a JSON mapping file. The file path is resolved once in
 * the constructor, but the file is reopened and deserialized on every Map call, so edits take
 * effect without a restart. Rules are tried in file order, and the first one whose source property
 * value is listed sets the target property by reflection. When no rule matches or the file cannot
 * be read, AnalyzeMaterial is set to a fallback.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Brivodex.AddIn.Core.Logging;
using Brivodex.AddIn.Core.Models;
using Brivodex.AddIn.Core.Properties;
using Brivodex.AddIn.Core.Util;

namespace Brivodex.AddIn.Core.Services;

public class MaterialMapper
{
    private readonly string _materialMappingPath;
    private readonly JsonSerializer _jsonSerializer = JsonSerializer.Create();

    /// <param name="pathToMaterialMapping">
    ///     The material mapping can be defined by an absolute path as well as by a relative path.
    ///     In the case of a relative path, we take the location of this assembly (e.g. add-ins folder of SW) as the base folder to resolve the complete path.
    ///     If we can't resolve it, we use the raw path.
    /// </param>
    public MaterialMapper(string pathToMaterialMapping)
    {
        _materialMappingPath = TryResolvePath(pathToMaterialMapping, out var absolutePath)
            ? absolutePath
            : pathToMaterialMapping;
        CoreLogger.Log.Info($"Use material mapping file '{_materialMappingPath}'", MessageId.None);
    }

    public void Map(Material material)
    {
        var isMapped = false;
        // The fallback stays the steel constant unless the file loads and names a valid
        // DefaultMaterial.
        var materialFallback = ConstantResources.Material_Steel;

        try
        {
            using var sr = File.OpenText(_materialMappingPath);
            var mapping = _jsonSerializer.Deserialize<MaterialMapping>(new JsonTextReader(sr));

            if (mapping.DefaultMaterial.IsValidMaterial())
            {
                materialFallback = mapping.DefaultMaterial;
            }

            isMapped = Map(material, mapping);
        }
        catch (Exception e) when (e is FileNotFoundException or DirectoryNotFoundException)
        {
            CoreLogger.Log.Error(
                string.Format(ConstantResources.LogMessage_FileNotFoundError, _materialMappingPath),
                MessageId.FileNotFound);
        }
        catch (Exception e) when (e is ArgumentException or MethodAccessException)
        {
            CoreLogger.Log.Error(
                string.Format(ConstantResources.LogMessage_MaterialMapping, _materialMappingPath, e.Message),
                MessageId.MaterialMappingError);
        }

        if (isMapped)
        {
            return;
        }

        CoreLogger.Log.Info(
            string.Format(ConstantResources.LogMessage_FallbackToDefaultMaterial, materialFallback),
            MessageId.FallbackToDefaultMaterial);

        material.AnalyzeMaterial = materialFallback;
    }

    private static bool Map(Material material, MaterialMapping mapping)
    {
        var type = material.GetType();

        foreach (var mappingRule in mapping.MappingRules)
        {
            // A missing source property or a non-string value reads as null and is compared as an
            // empty string, so a rule listing an empty value matches it.
            var materialPropertyValue = type.GetProperty(mappingRule.Source.PropertyName)?.GetValue(material) as string;

            if (!mappingRule.Source.Values.Contains(materialPropertyValue ?? string.Empty))
                continue;

            // The rule counts as applied even if the target property does not exist and nothing is
            // set.
            type.GetProperty(mappingRule.Target.PropertyName)?.SetValue(material, mappingRule.Target.Value);
            return true;
        }

        return false;
    }

    private static bool TryResolvePath(string path, out string resolvedPath)
    {
        resolvedPath = string.Empty;

        try
        {
            // Rooted paths return false so the caller keeps them unchanged; a relative path such
            // as config/map.json is combined with the folder of the executing assembly. Any
            // exception during resolution also returns false.
            if (Path.IsPathRooted(path))
                return false;

            resolvedPath = Path.GetFullPath(Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!, path));

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
