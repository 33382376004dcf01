/*
 * Finds the base and environment-specific YAML settings files next to the add-in and builds its
 * settings from them. If either file is missing, FallbackAppSettings is returned instead.
 */
using System.IO;
using System.Reflection;
using Config.Net;
using Brivodex.AddIn.Core.Config;

namespace Brivodex.AddIn.Core.Util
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
            // For the dev environment the files are read from the current working directory;
            // otherwise they are read from the folder containing this assembly.
            _assemblyDirectory = (_environment == "dev"
                ? Directory.GetCurrentDirectory()
                : Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)) ?? string.Empty;
        }

        public IAppSettings GetAppSettings()
        {
            BaseSettingsFile = Path.Combine(_assemblyDirectory, "appsettings.yml");
            EnvSpecificSettingsFile = Path.Combine(_assemblyDirectory, $"appsettings.{_environment}.yml");
            
            //This allows the add-in to operate sufficiently in the event of missing or invalid appsettings
            if (!File.Exists(BaseSettingsFile) || !File.Exists(EnvSpecificSettingsFile)) 
                return new FallbackAppSettings();
            
            // Config.Net queries stores in the order they were added, so a key set in the
            // environment file overrides the same key in the base file.
            return new ConfigurationBuilder<IAppSettings>()
                .UseYamlFile(EnvSpecificSettingsFile)
                .UseYamlFile(BaseSettingsFile)
                .Build();
        }
    }
}
