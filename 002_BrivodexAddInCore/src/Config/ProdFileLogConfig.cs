/*
 * File-log settings with a level name and a folder path, whose environment variable Log expands.
 */
namespace Brivodex.AddIn.Core.Config
{
    public class ProdFileLogConfig : IFileLogConfig
    {
        public string LogLevel => "Info";

        public string LogfilePath => "%localappdata%/Brivodex/logs";
    }
}
