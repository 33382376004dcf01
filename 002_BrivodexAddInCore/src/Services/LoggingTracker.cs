/*
 * Reports each exception as an error log entry containing its full ToString text, with no message
 * id.
 */
using System;
using Brivodex.AddIn.Core.Logging;

namespace Brivodex.AddIn.Core.Services;

public class LoggingTracker : IErrorTracker
{
    private readonly ILog _log;

    public LoggingTracker(ILog log)
    {
        _log = log;
    }

    public void Track(Exception e)
    {
        _log.Error(string.Format("An unhandled exception occurred: {0}", e), MessageId.None);
    }
}
