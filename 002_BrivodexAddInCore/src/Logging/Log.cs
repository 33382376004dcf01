/*
 * Two ILog implementations. Log always writes to a daily file through FileLogger, taking its
 * folder and minimum level from the settings' Logfile section when one is given. WindowsLog also
 * sends every message to the Windows Event Log, with its own level filter, after the file write.
 * In both sinks the MessageId becomes the event ID. Exceptions from the event log are caught and
 * printed to the console, while file-write exceptions reach the caller.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.EventLog;
using Brivodex.AddIn.Core.Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Brivodex.AddIn.Core.Logging
{
    public class Log : ILog
    {
        private readonly Microsoft.Extensions.Logging.ILogger _logger;

        /// <summary>
        /// Settings may be null, and then the default folder and Trace level apply. Otherwise a
        /// non-empty LogfilePath replaces the folder, and the LogLevel string is parsed by
        /// GetLogLevel.
        /// </summary>
        public Log(Type mainType, IAppSettings settings)
        {
            ILoggerFactory loggerFactory = new LoggerFactory();
            var fileLogConfig = settings?.Logging.Logfile;
            var logLevel = LogLevel.Trace;
            if (fileLogConfig != null)
            {
                if (!string.IsNullOrEmpty(fileLogConfig.LogfilePath))
                {
                    // Expands variables such as %localappdata% into the current user's folder path
                    // before use.
                    LogDirectory = Environment.ExpandEnvironmentVariables(fileLogConfig.LogfilePath);
                }
                logLevel = GetLogLevel(fileLogConfig.LogLevel);
            }

            // LogDirectory must be final before this call, because the provider keeps the folder
            // it is given.
            loggerFactory.AddFile(LogDirectory, logLevel);
            _logger = loggerFactory.CreateLogger(mainType);
        }

        /// <summary>
        /// This initializer runs before the constructor body, which overwrites the value only when
        /// the settings give a path.
        /// </summary>
        public string LogDirectory { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Brivodex", "logs");

        /// <summary>
        /// Each level method casts MessageId to int and passes it as the EventId.
        /// </summary>
        public virtual void Debug(string message, MessageId id) => _logger.LogDebug((int)id, message);

        public virtual void Info(string message, MessageId id) => _logger.LogInformation((int)id, message);

        public virtual void Warn(string message, MessageId id) => _logger.LogWarning((int)id, message);

        public virtual void Error(string message, MessageId id) => _logger.LogError((int)id, message);

        public virtual void Critical(string message, MessageId id) => _logger.LogCritical((int)id, message);

        /// <summary>
        /// Parses a LogLevel member name, case-sensitively, for example "Warning". A numeric string
        /// such as "4" gives Error. Null or unrecognised text falls back to Warning.
        /// </summary>
        protected LogLevel GetLogLevel(string rawLogLevel)
        {
            var logLevel = LogLevel.Warning;
            if (Enum.TryParse(rawLogLevel, out LogLevel level))
            {
                logLevel = level;
            }

            return logLevel;
        }
    }

    /// <summary>
    /// Adds an Event Log sink on top of the base file sink. Settings must not be null here, because
    /// the EventLog level is read from them directly.
    /// </summary>
    public class WindowsLog : Log
    {
        private readonly EventLogSettings _eventLogOptions;
        private readonly Microsoft.Extensions.Logging.ILogger _logger;

        public WindowsLog(Type mainType, IAppSettings settings, string sourceName = "", string logName = "") : base(mainType, settings)
        {
            // The event log has its own minimum level, independent of the file level parsed in the
            // base constructor.
            var logLevel = GetLogLevel(settings.Logging.EventLog.LogLevel);
            // A blank logName falls back to a resource default, and a blank sourceName falls back
            // to mainType's assembly name. The Filter captures logLevel so only entries at or
            // above it reach the event log.
            _eventLogOptions = new EventLogSettings
            {
                LogName = string.IsNullOrWhiteSpace(logName) ? Properties.ConstantResources.Log_WindowsLogName : logName,
                SourceName = string.IsNullOrWhiteSpace(sourceName) ? mainType.GetTypeInfo().Assembly.GetName().Name : sourceName,
                Filter = (s, level) => level >= logLevel
            };

            // A separate factory holding only the event-log provider, so this _logger writes only
            // to the event log while the base logger writes only to the file.
            ILoggerFactory loggerFactory = new LoggerFactory(new List<ILoggerProvider>
            {
                new EventLogLoggerProvider(_eventLogOptions)
            });
            _logger = loggerFactory.CreateLogger(mainType);
        }

        /// <summary>
        /// Null names are returned as empty strings.
        /// </summary>
        public string LogName => _eventLogOptions.LogName ?? string.Empty;

        public string SourceName => _eventLogOptions.SourceName ?? string.Empty;

        /// <summary>
        /// Each override writes to the file first and the event log second. The base call sits
        /// outside TryCallLog, so file errors still propagate.
        /// </summary>
        public override void Debug(string message, MessageId id)
        {
            base.Debug(message, id);
            TryCallLog((eventId, s) => _logger.LogDebug(eventId, s), message, id);
        }

        public override void Info(string message, MessageId id)
        {
            base.Info(message, id);
            TryCallLog((eventId, s) => _logger.LogInformation(eventId, s), message, id);
        }

        public override void Warn(string message, MessageId id)
        {
            base.Warn(message, id);
            TryCallLog((eventId, s) => _logger.LogWarning(eventId, s), message, id);
        }

        public override void Error(string message, MessageId id)
        {
            base.Error(message, id);
            TryCallLog((eventId, s) => _logger.LogError(eventId, s), message, id);
        }

        public override void Critical(string message, MessageId id)
        {
            base.Critical(message, id);
            TryCallLog((eventId, s) => _logger.LogCritical(eventId, s), message, id);
        }

        /// <summary>
        /// Catches any exception thrown by the event-log call and writes it to the console instead
        /// of rethrowing.
        /// </summary>
        private void TryCallLog(Action<EventId, string> logAction, string message, MessageId id)
        {
            try
            {
                logAction(new EventId((int)id), message);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }
}
