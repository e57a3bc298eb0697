/*
 * Declares a logger with six levels from Trace to Fatal. Each level takes either an object
 * message, a message with an exception, or a format string with arguments. Logger returns the
 * underlying logger typed as object, so callers need a cast to use it.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface ILog
    {
        #region method Trace

        void Trace(object message);
        void Trace(string message, Exception ex);
        void TraceFormat(string format, params object[] args);
        #endregion method Trace

        #region method Debug

        void Debug(object message);
        void Debug(string message, Exception ex);
        void DebugFormat(string format, params object[] args);
        #endregion method Debug

        #region method Info

        void Info(object message);
        void Info(string message, Exception ex);
        void InfoFormat(string format, params object[] args);
        #endregion method Info

        #region method Warn

        void Warn(object message);
        void Warn(string message, Exception ex);
        void WarnFormat(string format, params object[] args);
        #endregion method Warn

        #region method Error

        void Error(object message);
        void Error(string message, Exception ex);
        void ErrorFormat(string format, params object[] args);
        #endregion method Error

        #region method Fatal
        void Fatal(object message);
        void Fatal(string message, Exception ex);
        void FatalFormat(string format, params object[] args);
        #endregion method Fatal

        #region property
        /// <summary>
        /// Callers can test these flags before building an expensive message, so no formatting work
        /// is done when the level is off.
        /// </summary>
        bool IsTraceEnabled { get; }
        bool IsDebugEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsWarnEnabled { get; }
        bool IsErrorEnabled { get; }
        bool IsFatalEnabled { get; }
        #endregion

        object Logger { get; }
    }
}
