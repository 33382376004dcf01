/*
 * Reports exceptions to Sentry with context about the add-in attached. Each constructor call
 * initializes the global Sentry SDK with the DSN, release and environment. Track sends an
 * exception along with the values held in the shared ErrorContext at that moment.
 */
namespace Brivodex.AddIn.Core.Framework.ErrorTracking
{
    using System;

    using Sentry;

    /// <summary>
    /// Shared by reference with the tracker. The analysis URI, analysis id and user can change
    /// after construction, and each Track call reads whatever they hold at that time.
    /// SolidWorksVersion can only be set at creation.
    /// </summary>
    public class ErrorContext
    {
        public string SolidWorksVersion { get; init; }
        public string LastAnalysisPostUri { get; set; }
        public string LastAnalysisId { get; set; }
        public string User { get; set; }
    }

    public class SentryTracker : IErrorTracker
    {
        private readonly ErrorContext _errorContext;

        public SentryTracker(string dsn, bool debug, string addinVersion, string environment, ErrorContext errorContext)
        {
            _errorContext = errorContext;
            SentrySdk.Init(
                options =>
                    {
                        options.Dsn = dsn;
                        options.Debug = debug;
                        // A rate of 1.0 samples every transaction for tracing.
                        options.TracesSampleRate = 1.0;
                        // Global mode uses a single scope for the whole process instead of one per
                        // thread or async flow.
                        options.IsGlobalModeEnabled = true;
                        options.Release = addinVersion;
                        options.Environment = environment;
                    });
        }

        public void Track(Exception e)
        {
            // The extras are set only in the scope callback for this capture, so they attach to
            // this event alone.
            SentrySdk.CaptureException(e,
                s =>
                    {
                        s.SetExtra("SolidWorks Version", _errorContext.SolidWorksVersion);
                        s.SetExtra("Last Analysis URI", _errorContext.LastAnalysisPostUri);
                        s.SetExtra("Last Successful AnalysisId", _errorContext.LastAnalysisId);
                        s.SetExtra("User", _errorContext.User);
                    });
        }
    }
}
