/*
 * Registers a FileLoggerProvider for the given directory and minimum level, then returns the same
 * factory so registration calls can be chained.
 */
using Microsoft.Extensions.Logging;

namespace Brivodex.AddIn.Core.Framework.Logging
{
    public static class FileLoggerExtensions
    {
        public static ILoggerFactory AddFile(this ILoggerFactory factory,
            string logDir, LogLevel level)
        {
            factory.AddProvider(new FileLoggerProvider(logDir, level));
            return factory;
        }
    }
}
