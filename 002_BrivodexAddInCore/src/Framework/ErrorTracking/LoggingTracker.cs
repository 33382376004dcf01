/*
 * Error tracker that writes each exception as a single error entry to the injected logger. The
 * exception is formatted through its ToString text, which includes the exception type, message and
 * stack trace.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Brivodex.AddIn.Core.Framework.ErrorTracking
{
    public class LoggingTracker : IErrorTracker
    {
        private readonly ILogger _logger;

        public LoggingTracker(ILogger logger)
        {
            _logger = logger;
        }

        public void Track(Exception e)
        {
            _logger.LogError(string.Format("An unhandled exception occurred: {0}", e));
        }
    }
}
