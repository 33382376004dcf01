/*
 * Hands out a new FileLogger for each category requested, all writing to the same directory with
 * the same minimum level. The category name is not used, and disposal has nothing to release.
 */
using Microsoft.Extensions.Logging;

namespace Brivodex.AddIn.Core.Framework.Logging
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

        public ILogger CreateLogger(string categoryName)
        {
            return new FileLogger(_logDir, _logLevel);
        }

        public void Dispose()
        {
        }
    }
}
