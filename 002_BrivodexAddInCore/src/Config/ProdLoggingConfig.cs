/*
 * Combines the event-log and file-log settings, creating fresh instances on every property read.
 */
namespace Brivodex.AddIn.Core.Config
{
    public class ProdLoggingConfig : ILoggingConfig
    {
        public ILogConfig EventLog => new ProdEventLogConfig();

        public IFileLogConfig Logfile => new ProdFileLogConfig();
    }
}
