/*
 * Bridges the client station's logging to the Mits2.Communication logging interfaces. A manager
 * adapter wraps the local log manager, and every logger it hands out is wrapped in a log adapter
 * that forwards each call and level flag unchanged. Inside this namespace, the unqualified
 * ILogManager and ILog names resolve to the client station's own types. The Mits2-qualified names
 * pick the communication interfaces.
 */
using System;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation
{
    internal class CSLogManagerAdapter : Mits2.Communication.ILogManager
    {
        private readonly ILogManager _adaptee;

        public CSLogManagerAdapter(ILogManager adaptee)
        {
            _adaptee = adaptee;
        }

        /// <summary>
        /// Builds a new CSLogAdapter on every call, with no caching. Two calls for the same name
        /// therefore return different wrapper objects around whatever the wrapped manager returns.
        /// </summary>
        public Mits2.Communication.ILog GetLogger(string name) => new CSLogAdapter(_adaptee.GetLogger(name));

        public string BaseName => _adaptee.BaseName;

    }

    /// <summary>
    /// Pure pass-through: each method and property forwards to the member of the same name on the
    /// wrapped log. Whether a message is written, and how it is formatted, is decided entirely by
    /// the wrapped implementation.
    /// </summary>
    internal class CSLogAdapter : Mits2.Communication.ILog
    {
        private readonly ILog _adaptee;

        public CSLogAdapter(ILog adaptee)
        {
            _adaptee = adaptee;
        }

        public void Trace(object message) => _adaptee.Trace(message);

        public void Trace(string message, Exception ex) => _adaptee.Trace(message, ex);

        public void TraceFormat(string format, params object[] args) => _adaptee.TraceFormat(format, args);

        public void Debug(object message) => _adaptee.Debug(message);

        public void Debug(string message, Exception ex) => _adaptee.Debug(message, ex);

        public void DebugFormat(string format, params object[] args) => _adaptee.DebugFormat(format, args);

        public void Info(object message) => _adaptee.Info(message);

        public void Info(string message, Exception ex) => _adaptee.Info(message, ex);

        public void InfoFormat(string format, params object[] args) => _adaptee.InfoFormat(format, args);

        public void Warn(object message) => _adaptee.Warn(message);

        public void Warn(string message, Exception ex) => _adaptee.Warn(message, ex);

        public void WarnFormat(string format, params object[] args) => _adaptee.WarnFormat(format, args);

        public void Error(object message) => _adaptee.Error(message);

        public void Error(string message, Exception ex) => _adaptee.Error(message, ex);

        public void ErrorFormat(string format, params object[] args) => _adaptee.ErrorFormat(format, args);

        public void Fatal(object message) => _adaptee.Fatal(message);

        public void Fatal(string message, Exception ex) => _adaptee.Fatal(message, ex);

        public void FatalFormat(string format, params object[] args) => _adaptee.FatalFormat(format, args);

        public bool IsTraceEnabled => _adaptee.IsTraceEnabled;

        public bool IsDebugEnabled => _adaptee.IsDebugEnabled;

        public bool IsInfoEnabled => _adaptee.IsInfoEnabled;

        public bool IsWarnEnabled => _adaptee.IsWarnEnabled;

        public bool IsErrorEnabled => _adaptee.IsErrorEnabled;

        public bool IsFatalEnabled => _adaptee.IsFatalEnabled;
    }
}
