/*
 * ILogManager hands out an ILog by name. Each ILog has six levels from Trace to Fatal, and each
 * level has an object overload, a message-with-exception overload, a format overload and an
 * Is…Enabled property.
 */
using System;

namespace Dalneza.Mits2.Communication
{
    public interface ILog
    {
        void Trace(object message);
        void Trace(string message, Exception ex);
        void TraceFormat(string format, params object[] args);

        void Debug(object message);
        void Debug(string message, Exception ex);
        void DebugFormat(string format, params object[] args);

        void Info(object message);
        void Info(string message, Exception ex);
        void InfoFormat(string format, params object[] args);

        void Warn(object message);
        void Warn(string message, Exception ex);
        void WarnFormat(string format, params object[] args);

        /// <summary>
        /// SuppressMessage quiets code analysis rule CA1716 for the Error name and changes nothing
        /// at run time.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1716")]
        void Error(object message);
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1716")]
        void Error(string message, Exception ex);
        void ErrorFormat(string format, params object[] args);

        void Fatal(object message);
        void Fatal(string message, Exception ex);
        void FatalFormat(string format, params object[] args);

        bool IsTraceEnabled { get; }
        bool IsDebugEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsWarnEnabled { get; }
        bool IsErrorEnabled { get; }
        bool IsFatalEnabled { get; }
    }

    public interface ILogManager
    {
        /// <summary>
        /// GetLogger and BaseName are separate members, and nothing here ties the name passed in to
        /// BaseName.
        /// </summary>
        ILog GetLogger(string name);
        string BaseName { get; }
    }
}
