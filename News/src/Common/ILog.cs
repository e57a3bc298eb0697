/*
 * Declares the logging contract the news code writes to, with five levels, each offered as a plain
 * message, a message with format arguments, and a message with an exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace News.Common
{
    /// <summary>
    /// Logging contract: Error, Warn and Info take a NewsLogEventId for grouping, while Debug and
    /// Trace take none.
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// CA1716 flags member names that match language keywords; the suppression covers the name
        /// Error here and on the next overload.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1716", MessageId = "Error")]
        void Error(NewsLogEventId eventId, string message);
        [SuppressMessage("Microsoft.Naming", "CA1716", MessageId = "Error")]
        void Error(NewsLogEventId eventId, string message, params object[] args);
        /// <summary>
        /// Exception overloads take no format arguments, so any details must already be in the
        /// message string.
        /// </summary>
        void ErrorException(NewsLogEventId eventId, string message, Exception exception);

        void Warn(NewsLogEventId eventId, string message);
        void Warn(NewsLogEventId eventId, string message, params object[] args);
        void WarnException(NewsLogEventId eventId, string message, Exception exception);

        void Info(NewsLogEventId eventId, string message);
        void Info(NewsLogEventId eventId, string message, params object[] args);
        void InfoException(NewsLogEventId eventId, string message, Exception exception);

        void Debug(string message);
        void Debug(string message, params object[] args);
        void DebugException(string message, Exception exception);

        void Trace(string message);
        void Trace(string message, params object[] args);
        void TraceException(string message, Exception exception);
    }
}
