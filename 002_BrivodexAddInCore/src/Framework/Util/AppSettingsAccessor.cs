/*
 * Loads typed settings from YAML files beside the executing assembly: a base appsettings.yml and
 * an environment-specific appsettings.<environment>.yml. If either file is missing, a
 * FallbackAppSettings is returned instead. The two path properties are filled only once
 * GetAppSettings has run.
 */
using System.IO;
using Config.Net;
using Brivodex.AddIn.Core.Framework.Config;
using Brivodex.AddIn.Core.Framework.IO;

namespace Brivodex.AddIn.Core.Framework.Util
{
    public class AppSettingsAccessor
    {
        private readonly string _assemblyDirectory;
        private readonly string _environment;

        public string BaseSettingsFile { get; private set; }
        public string EnvSpecificSettingsFile { get; private set; }

        public AppSettingsAccessor(string environment)
        {
            _environment = environment;
            _assemblyDirectory = PathUtils.GetExecutingAssemblyPath();
        }

        public IAppSettings GetAppSettings()
        {
            BaseSettingsFile = Path.Combine(_assemblyDirectory, "appsettings.yml");
            EnvSpecificSettingsFile = Path.Combine(_assemblyDirectory, $"appsettings.{_environment}.yml");

            // If Settings are missing use Fallback
            if (!File.Exists(BaseSettingsFile) || !File.Exists(EnvSpecificSettingsFile))
            {
                return new FallbackAppSettings();
            }

            // Config.Net queries stores in the order they were added, so a key set in the
            // environment file overrides the same key in the base file.
            var builder = new ConfigurationBuilder<IAppSettings>()
                .UseYamlFile(EnvSpecificSettingsFile)
                .UseYamlFile(BaseSettingsFile);

            return builder.Build();
        }
    }
}
