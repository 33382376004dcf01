/*
 * Microsoft.Extensions.Logging logger that appends entries to one text file per day inside a given
 * folder. The constructor creates that folder and falls back to the Personal folder if this fails.
 * Log drops entries below the minimum level and needs a formatter. It renders the message plus any
 * exception and stack trace, then appends the text while holding a lock shared by every instance.
 * Scopes are not supported: BeginScope returns null.
 */
using Microsoft.Extensions.Logging;
using System;
using System.IO;

namespace Brivodex.AddIn.Core.Logging
{
    public class FileLogger : ILogger
    {
        /// <summary>
        /// Static, so every FileLogger, whatever its folder, serialises its file appends through
        /// this one lock.
        /// </summary>
        private static readonly object Lock = new object();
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
                _logDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
        }

        /// <summary>
        /// Evaluated on each write from the local date, so entries move to a new yyyy-MM-dd_log.txt
        /// file once the date changes.
        /// </summary>
        public string CurrentLogfile => Path.Combine(_logDir, DateTime.Now.ToString("yyyy-MM-dd") + "_log.txt");

        /// <summary>
        /// LogLevel values rise from Trace to Critical, so a minimum of Information admits
        /// Information, Warning, Error and Critical.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel) => logLevel >= _logLevel;

        public IDisposable BeginScope<TState>(TState state) => null;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (!IsEnabled(logLevel))
            {
                return;
            }
            // Without a formatter the state cannot be rendered, so nothing is written.
            if (formatter != null)
            {
                lock (Lock)
                {
                    string newLine = Environment.NewLine;
                    // A fixed indent of 33 spaces is placed before the exception line and each
                    // stack trace line.
                    string tab = new string(' ', 33);
                    var exceptionOut = string.Empty;
                    if (exception != null)
                    {
                        exceptionOut = $"{newLine}{tab}" +
                            $"{exception.GetType()}: {exception.Message}";
                        if (exception.StackTrace != null)
                        {
                            // Each newline inside the stack trace also gets the indent, so every
                            // frame lines up under the first.
                            exceptionOut += newLine +
                                            $"{tab}{exception.StackTrace.Replace(newLine, newLine + tab)}";
                        }
                    }
                    // The level is left-aligned in a 12-character column, followed by the local
                    // timestamp and the message. AppendAllText opens, writes and closes the file
                    // on every call.
                    File.AppendAllText(CurrentLogfile, $"{logLevel,-12}{DateTime.Now} {formatter(state, exception)}{exceptionOut}{newLine}");
                }
            }
        }
    }
}
