/*
 * Provider that creates a new FileLogger for every request, all sharing one folder and minimum
 * level. The category name is ignored, and Dispose has nothing to release.
 */
using Microsoft.Extensions.Logging;

namespace Brivodex.AddIn.Core.Logging
{
    public class FileLoggerProvider : ILoggerProvider
    {
        private readonly string _logDir;
        private readonly LogLevel _logLevel;

        public FileLoggerProvider(string logDir, LogLevel level)
        {
            _logDir = logDir;
            _logLevel = level;
        }

        public ILogger CreateLogger(string categoryName) => new FileLogger(_logDir, _logLevel);

        public void Dispose()
        { }
    }
}
