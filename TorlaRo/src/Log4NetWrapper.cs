/*
 * Implements the client station's ILog on top of a log4net logger. Debug through Fatal map onto
 * log4net's own methods, and their Format variants are pinned to the invariant culture. Trace has
 * no log4net.ILog method, so it goes through the underlying ILogger with Level.Trace. The raw
 * log4net logger is exposed as an object so that its level can be changed from outside.
 */
using System;
using System.Runtime.CompilerServices;
using log4net;
using log4net.Core;

namespace Dalneza.FrontEnd.ClientStation
{
    public sealed class Log4NetWrapper : ILog
    {
        readonly log4net.ILog _log;

        public Log4NetWrapper(log4net.ILog log)
        {
            _log = log;
        }


        /// <summary>
        /// log4net.ILog extends ILoggerWrapper, so this cast holds. Passing this wrapper's type as
        /// the stack boundary makes log4net report the caller of Trace as the location, rather than
        /// this class.
        /// </summary>
        public void Trace(object message) {
            ((ILoggerWrapper)_log).Logger.Log(typeof(Log4NetWrapper), Level.Trace, message, null);
        }

        public void Trace(string message, Exception ex) {
            ((ILoggerWrapper)_log).Logger.Log(typeof(Log4NetWrapper), Level.Trace, message, ex);
        }

        public void TraceFormat(string format, params object[] args) {
            // Checked first so that the SystemStringFormat is not built when Trace is off. That
            // object formats lazily with the invariant culture, so {0:N1} with 1234.5 renders as
            // 1,234.5 whatever the thread culture is.
            if (IsTraceEnabled) {
                ((ILoggerWrapper)_log).Logger.Log(typeof(Log4NetWrapper), Level.Trace, new log4net.Util.SystemStringFormat(System.Globalization.CultureInfo.InvariantCulture, format, args), null);
            }
        }

        public void Debug(object message) {
            _log.Debug(message);
        }

        public void Debug(string message, Exception ex)
        {
            _log.Debug(message, ex);
        }

        /// <summary>
        /// Passing InvariantCulture keeps numbers and dates in the log text the same across
        /// machines, matching what TraceFormat does.
        /// </summary>
        public void DebugFormat(string format, params object[] args)
        {
            _log.DebugFormat(System.Globalization.CultureInfo.InvariantCulture, format, args);
        }

        public void Info(object message)
        {
            _log.Info(message);
        }

        public void Info(string message, Exception ex)
        {
            _log.Info(message, ex);
        }

        public void InfoFormat(string format, params object[] args) {
            _log.InfoFormat(System.Globalization.CultureInfo.InvariantCulture, format, args);
        }

		public void Warn(object message) {
			_log.Warn(message);
		}

        public void Warn(string message, Exception ex) {
            _log.Warn(message, ex);
        }

        public void WarnFormat(string format, params object[] args) {
            _log.WarnFormat(System.Globalization.CultureInfo.InvariantCulture, format, args);
        }

		public void Error(object message) {
			_log.Error(message);
		}

        public void Error(string message, Exception ex) {
            _log.Error(message, ex);
        }

        public void ErrorFormat(string format, params object[] args) {
            _log.ErrorFormat(System.Globalization.CultureInfo.InvariantCulture, format, args);
        }

		public void Fatal(object message) {
			_log.Fatal(message);
		}

        public void Fatal(string message, Exception ex) {
            _log.Fatal(message, ex);
        }

        public void FatalFormat(string format, params object[] args) {
            _log.FatalFormat(System.Globalization.CultureInfo.InvariantCulture, format, args);
        }

        public bool IsTraceEnabled {
            get {
                return ((ILoggerWrapper)_log).Logger.IsEnabledFor(Level.Trace);
            }
        }

        public bool IsDebugEnabled {
            get {
                return _log.IsDebugEnabled;
            }
        }

        public bool IsInfoEnabled {
            get {
                return _log.IsInfoEnabled;
            }
        }

        public bool IsWarnEnabled {
            get {
                return _log.IsWarnEnabled;
            }
        }

        public bool IsErrorEnabled {
            get {
                return _log.IsErrorEnabled;
            }
        }

        public bool IsFatalEnabled {
            get {
                return _log.IsFatalEnabled;
            }
        }

        /// <summary>
        /// Returns the wrapped log4net.ILog itself. LogHelper.SetLogLevel casts this back to
        /// log4net.ILog to change the level, so it must stay that type.
        /// </summary>
        public object Logger {
            get {
                return _log;
            }
        }
    }
}
