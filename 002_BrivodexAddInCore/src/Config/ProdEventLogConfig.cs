/*
 * Sets the event-log level name to Warning, which Log.GetLogLevel parses into a LogLevel.
 */
namespace Brivodex.AddIn.Core.Config
{
    public class ProdEventLogConfig : ILogConfig
    {
        public string LogLevel => "Warning";
    }
}
