/*
 * Sends exceptions to Sentry. The constructor initialises the global SDK with the given DSN,
 * release, environment and a trace sample rate of 1.0. Track attaches the stored _swVersion value
 * as an extra to each captured exception.
 */
using System;
using Sentry;

namespace Brivodex.AddIn.Core.Services;

public class SentryTracker : IErrorTracker
{
    private readonly string _swVersion;

    public SentryTracker(string dsn, bool debug, string addinVersion, string swVersion, string environment)
    {
        _swVersion = swVersion;
        SentrySdk.Init(options =>
        {
            options.Dsn = dsn;
            options.Debug = debug;
            options.TracesSampleRate = 1.0;
            options.IsGlobalModeEnabled = true;
            options.Release = addinVersion;
            options.Environment = environment;
        });
    }

    public void Track(Exception e)
    {
        SentrySdk.CaptureException(e, scope => { scope.SetExtra("SolidWorks Version", _swVersion); });
    }
}
