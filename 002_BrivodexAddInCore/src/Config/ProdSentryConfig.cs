/*
 * Fixed Sentry DSN string, with the debug-mode flag switched off.
 */
namespace Brivodex.AddIn.Core.Config
{
    public class ProdSentryConfig : ISentryConfig
    {
        public string Dsn => "YOUR_SENTRY_DSN";
        public bool SentryDebugModeEnabled => false;
    }
}
