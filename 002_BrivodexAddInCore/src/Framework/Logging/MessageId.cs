/*
 * Fixed event ids for log messages, each pairing a number with its field's name through nameof.
 * The numbers run in blocks of a hundred: 1000 for undefined and login events, 1100 analysis, 1200
 * model, body and colour handling, 1300 updates, 1400 the task pane and user interface, and 1500
 * the nested SwAddin class.
 */
using Microsoft.Extensions.Logging;

namespace Brivodex.AddIn.Core.Framework.Logging
{
    /// <summary>
    /// Event ids of the log messages, grouped by the part of the add-in that writes them.
    /// </summary>
    public static class MessageId
    {
        /// <summary>
        /// Keep the numbers unique: EventId equality compares only the number, so two events
        /// sharing one would count as equal.
        /// </summary>
        public static readonly EventId Undefined = new EventId(1000, nameof(Undefined));
        public static readonly EventId LoginError = new EventId(1001, nameof(LoginError));
        public static readonly EventId LogoutError = new EventId(1002, nameof(LogoutError));
        public static readonly EventId LoginAccessTokenRefreshError = new EventId(1003, nameof(LoginAccessTokenRefreshError));
        public static readonly EventId SendingModelToAnalysis = new EventId(1100, nameof(SendingModelToAnalysis));
        public static readonly EventId TimeoutOccured = new EventId(1101, nameof(TimeoutOccured));
        public static readonly EventId AnalysisError = new EventId(1102, nameof(AnalysisError));
        public static readonly EventId AnalysisProcessingError = new EventId(1103, nameof(AnalysisProcessingError));
        /// <summary>
        /// The event name is the field name, so these log with the upper-case spelling they are
        /// declared with.
        /// </summary>
        public static readonly EventId COULD_NOT_IDENTIFY_MAIN_BODY = new EventId(1200, nameof(COULD_NOT_IDENTIFY_MAIN_BODY));
        public static readonly EventId COULD_NOT_PARSE_COLOR_FROM_CONFIG = new EventId(1201, nameof(COULD_NOT_PARSE_COLOR_FROM_CONFIG));
        public static readonly EventId COULD_NOT_SAVE_MODEL = new EventId(1202, nameof(COULD_NOT_SAVE_MODEL));
        public static readonly EventId FailedMovingOptimizedModel = new EventId(1203, nameof(FailedMovingOptimizedModel));
        public static readonly EventId AutoUpdateError = new EventId(1300, nameof(AutoUpdateError));
        public static readonly EventId SolidWorksAutoUpdate = new EventId(1301, nameof(SolidWorksAutoUpdate));
        public static readonly EventId SolidWorksUpdateUnexpected = new EventId(1302, nameof(SolidWorksUpdateUnexpected));
        public static readonly EventId SolidWorksTaskPane = new EventId(1400, nameof(SolidWorksTaskPane));
        public static readonly EventId UiFatalError = new EventId(1401, nameof(UiFatalError));

        /// <summary>
        /// Nested so its events read MessageId.SwAddin.OpenComponentError, while the name inside
        /// the EventId is only the field name.
        /// </summary>
        public static class SwAddin
        {
            public static readonly EventId OpenComponentError = new EventId(1500, nameof(OpenComponentError));
        }
    }
}
