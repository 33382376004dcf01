/*
 * Declares the add-in's settings as a tree of interfaces: API address, environment, material
 * mapping, Cognito client and pool ids, Sentry reporting, user interface width and feature
 * colours, and log levels and path. Every member is a getter, so consumers cannot change settings
 * through these types.
 */
namespace Brivodex.AddIn.Core.Framework.Config
{
    public interface IAppSettings
    {
        IMaterialMappingConfig MaterialMappingConfig { get; }
        string BrivodexApiUrl { get; }
        ICognitoConfig Cognito { get; }
        ISentryConfig Sentry { get; }
        IUiConfig Ui { get; }
        ILoggingConfig Logging { get; }
        string Environment { get; }
    }

    public interface ICognitoConfig
    {
        string ClientId { get; }
        string PoolId { get; }
    }

    public interface ISentryConfig
    {
        string Dsn { get; }
        bool SentryDebugModeEnabled { get; }
    }

    public interface IUiConfig
    {
        IBrivodexPropertyManagerConfig BrivodexPropertyManager { get; }
        IFeatureColorConfig FeatureColors { get; }
    }

    public interface IBrivodexPropertyManagerConfig
    {
        int DefaultWidth { get; }
    }

    public interface IFeatureColorConfig
    {
        IColorConfig RepairedBody { get; }
        IColorConfig WarningArea { get; }
        IColorConfig SuggestionBody { get; }
    }

    public interface IColorConfig
    {
        /// <summary>
        /// Color is text that its reader must parse; the log event
        /// COULD_NOT_PARSE_COLOR_FROM_CONFIG exists for when that fails.
        /// </summary>
        string Color { get; }
        double Transparency { get; }
    }

    public interface ILoggingConfig
    {
        ILogConfig EventLog { get; }
        IFileLogConfig Logfile { get; }
    }

    public interface ILogConfig
    {
        string LogLevel { get; }
    }

    public interface IFileLogConfig
    {
        string LogLevel { get; }
        string LogfilePath { get; }
    }

    public interface IMaterialMappingConfig
    {
        string SolidWorksIdMapping { get; }
        string KeywordMapping { get; }
    }
}
