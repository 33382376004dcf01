/*
 * Fixed production configuration. FallbackAppSettings answers each IAppSettings section with
 * constant values. Every section property creates a new config object on each read, so repeated
 * reads give equal values but different instances. The API URL is the one value not fixed here: it
 * is read from ApiUrlConfig's static field on every access, so reassigning that field changes what
 * later callers see.
 */
using Brivodex.AddIn.Core.Framework.Api;

namespace Brivodex.AddIn.Core.Framework.Config
{
    public class ProdCognitoConfig : ICognitoConfig
    {
        public string ClientId => "<cognito-client-id>";
        public string PoolId => "<cognito-user-pool-id>";
    }

    public class ProdSentryConfig : ISentryConfig
    {
        public string Dsn => "<sentry-dsn>";
        public bool SentryDebugModeEnabled => false;
    }

    public class ProdBrivodexPropertyManagerConfig : IBrivodexPropertyManagerConfig
    {
        /// <summary>
        /// Plain integer width with no unit stated in this code.
        /// </summary>
        public int DefaultWidth => 350;
    }

    public class ProdRepairedBodyConfig : IColorConfig
    {
        public string Color => "#0073FF";
        /// <summary>
        /// Uses the same colour as the suggestion body and differs from it only by this 0.5
        /// transparency; the warning area and the suggestion body both use 1.
        /// </summary>
        public double Transparency => 0.5;
    }

    public class ProdWarningAreaConfig : IColorConfig
    {
        public string Color => "#DC143C";
        public double Transparency => 1;
    }

    public class ProdSuggestionBodyConfig : IColorConfig
    {
        public string Color => "#0073FF";
        public double Transparency => 1;
    }

    public class ProdFeatureColorsConfig : IFeatureColorConfig
    {
        public IColorConfig RepairedBody => new ProdRepairedBodyConfig();
        public IColorConfig WarningArea => new ProdWarningAreaConfig();
        public IColorConfig SuggestionBody => new ProdSuggestionBodyConfig();
    }

    public class ProdUiConfig : IUiConfig
    {
        public IBrivodexPropertyManagerConfig BrivodexPropertyManager => new ProdBrivodexPropertyManagerConfig();
        public IFeatureColorConfig FeatureColors => new ProdFeatureColorsConfig();
    }

    public class ProdEventLogConfig : ILogConfig
    {
        public string LogLevel => "Warning";
    }

    public class ProdFileLogConfig : IFileLogConfig
    {
        public string LogLevel => "Info";
        /// <summary>
        /// The %localappdata% reference is stored literally and must be expanded before the string
        /// is used as a file path.
        /// </summary>
        public string LogfilePath => "%localappdata%/Brivodex/logs";
    }

    public class ProdLoggingConfig : ILoggingConfig
    {
        public ILogConfig EventLog => new ProdEventLogConfig();
        public IFileLogConfig Logfile => new ProdFileLogConfig();
    }

    public class MaterialMappingConfig : IMaterialMappingConfig
    {
        /// <summary>
        /// Both mapping files are given as relative paths under a Properties folder.
        /// </summary>
        public string SolidWorksIdMapping => "./Properties/SolidworksIdMaterialMapping.json";
        public string KeywordMapping => "./Properties/KeywordMaterialMapping.json";
    }

    public class FallbackAppSettings : IAppSettings
    {
        public IMaterialMappingConfig MaterialMappingConfig => new MaterialMappingConfig();
        public string BrivodexApiUrl => ApiUrlConfig.BrivodexApiUrl;
        public ICognitoConfig Cognito => new ProdCognitoConfig();
        public ISentryConfig Sentry => new ProdSentryConfig();
        public IUiConfig Ui => new ProdUiConfig();
        public ILoggingConfig Logging => new ProdLoggingConfig();
        public string Environment => "fallback";
    }
}
