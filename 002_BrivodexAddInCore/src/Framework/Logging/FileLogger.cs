/*
 * Appends log entries to one text file per day in a log directory, creating that directory on
 * construction. Each entry holds the level padded to 12 characters, the local time and the
 * formatted message. When an exception is given, its type, message and stack trace follow on lines
 * indented by 33 spaces. A static lock serializes writes across all FileLogger instances in the
 * process.
 */
using System;
using System.IO;
using Microsoft.Extensions.Logging;

namespace Brivodex.AddIn.Core.Framework.Logging
{
    public class FileLogger : ILogger
    {
        private readonly string _logDir;
        private readonly LogLevel _logLevel; 

        public FileLogger(string logDir, LogLevel logLevel = LogLevel.Trace)
        {
            try
            {
                Directory.CreateDirectory(logDir);
                _logDir = logDir;
                _logLevel = logLevel;
                
            }
            catch (Exception)
            {
                // If the directory cannot be created, logs go to the user's Personal folder
                // instead. _logLevel then keeps its default 0, LogLevel.Trace, so every level is
                // written.
                _logDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

        }

        /// <summary>
        /// Recomputed on every access, so a process running past midnight starts a new file named
        /// by the local date in yyyy-MM-dd form.
        /// </summary>
        public string CurrentLogfile => Path.Combine(_logDir, DateTime.Now.ToString("yyyy-MM-dd") + "_log.txt");

        public bool IsEnabled(LogLevel logLevel)
        {
            // LogLevel runs from Trace up to Critical, then None, so a minimum of Warning admits
            // Warning, Error and Critical.
            return logLevel >= _logLevel;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            // Scopes are not tracked; state passed here has no effect on the output.
            return null;
        }

        /// <summary>
        /// Static, so loggers made for different categories still take turns on the same file.
        /// </summary>
        private static readonly object Lock = new object();

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if(!IsEnabled(logLevel))
                return;
            // Without a formatter there is no message text, so nothing is written.
            if (formatter != null)
            {
                lock (Lock)
                {
                    var newLine = Environment.NewLine;
                    var indentation = new string(' ', 33);
                    var exceptionString = "";
                    if (exception != null)
                    {
                        exceptionString = $"{newLine}{indentation}{exception.GetType()}: {exception.Message}";
                        if (exception.StackTrace != null)
                        {
                            // Each stack-trace line break is followed by the indentation, so every
                            // frame line lines up under the exception header.
                            exceptionString += $"{newLine}{indentation}{exception.StackTrace.Replace(newLine, newLine + indentation)}";
                        }
                    }
                    File.AppendAllText(CurrentLogfile, $"{logLevel,-12}{DateTime.Now} {formatter(state, exception)}{exceptionString}{newLine}");
                }
            }
        }
    }
}
