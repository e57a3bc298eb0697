/*
 * Implements the log interface with no effect. Each logging method has an empty body, and each
 * level flag returns false, so callers that test a flag before building a message skip that work
 * too.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// The log used before logging is set up (see ClientStation.InitLogging): it drops every
    /// message and reports every level as disabled.
    /// </summary>
    public sealed class NullLog : ILog
    {
        public void Trace(object message) { }
        public void Trace(string message, Exception ex) { }
        /// <summary>
        /// The format string and arguments are never combined, so a malformed format raises no
        /// error here.
        /// </summary>
        public void TraceFormat(string format, params object[] args) { }
        public void Debug(object message) { }
        public void Debug(string message, Exception ex) { }
        public void DebugFormat(string format, params object[] args) { }
        public void Info(object message) { }
        public void Info(string message, Exception ex) { }
        public void InfoFormat(string format, params object[] args) { }
        public void Warn(object message) { }
        public void Warn(string message, Exception ex) { }
        public void WarnFormat(string format, params object[] args) { }
        public void Error(object message) { }
        public void Error(string message, Exception ex) { }
        public void ErrorFormat(string format, params object[] args) { }
        public void Fatal(object message) { }
        public void Fatal(string message, Exception ex) { }
        public void FatalFormat(string format, params object[] args) { }

        public bool IsTraceEnabled => false;
        public bool IsDebugEnabled => false;
        public bool IsInfoEnabled => false;
        public bool IsWarnEnabled => false;
        public bool IsErrorEnabled => false;
        public bool IsFatalEnabled => false;

        /// <summary>
        /// There is no underlying logger object, so code reading Logger gets null and has to allow
        /// for it.
        /// </summary>
        public object Logger => null;
    }
}
