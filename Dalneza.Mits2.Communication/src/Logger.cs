/*
 * Gives the library one shared log that writes to log4net unless the application sets its own
 * manager. LogManager builds the log4net manager on its first read. Setting it clears the cached
 * Log, so the next read asks the new manager for ".COMM". Log4NetLog forwards each call to a
 * log4net logger. Trace calls go through the underlying logger at Level.Trace because log4net's
 * ILog has no trace methods.
 */
using System;
using log4net.Core;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// The communication library's log. Logs through log4net until the application sets its own
	/// <see cref="ILogManager"/> (ConnectionBase.LogManager).
	/// </summary>
	public static class Logger
	{
		private static ILogManager s_logManager;
		private static ILog s_log;

		public static ILogManager LogManager
		{
			get { return s_logManager ?? (s_logManager = new Log4NetLogManager()); }
			set
			{
				s_logManager = value;
				// Without this reset, Log would keep returning the logger made by the replaced
				// manager.
				s_log = null;
			}
		}

		/// <summary>
		/// The library's main log, ".COMM" under the log manager's base name.
		/// </summary>
		public static ILog Log
		{
			get { return s_log ?? (s_log = LogManager.GetLogger(".COMM")); }
		}

		private sealed class Log4NetLogManager : ILogManager
		{
			public string BaseName { get { return "Mits2"; } }

			public ILog GetLogger(string name)
			{
				// Only a name with a leading dot gets the base name as a prefix, so ".COMM"
				// becomes "Mits2.COMM" while other names pass unchanged.
				return new Log4NetLog(log4net.LogManager.GetLogger(name.StartsWith(".", StringComparison.Ordinal) ? BaseName + name : name));
			}
		}

		private sealed class Log4NetLog : ILog
		{
			private readonly log4net.ILog _log;

			public Log4NetLog(log4net.ILog log)
			{
				_log = log;
			}

			/// <summary>
			/// Convert.ToString renders the object and turns null into an empty string.
			/// </summary>
			public void Trace(object message) { Trace(Convert.ToString(message), null); }
			public void Trace(string message, Exception ex) { _log.Logger.Log(typeof(Logger), Level.Trace, message, ex); }
			/// <summary>
			/// The level check comes first so that string.Format runs only when trace output will
			/// be written.
			/// </summary>
			public void TraceFormat(string format, params object[] args) { if (IsTraceEnabled) Trace(string.Format(format, args), null); }
			public void Debug(object message) { _log.Debug(message); }
			public void Debug(string message, Exception ex) { _log.Debug(message, ex); }
			public void DebugFormat(string format, params object[] args) { _log.DebugFormat(format, args); }
			public void Info(object message) { _log.Info(message); }
			public void Info(string message, Exception ex) { _log.Info(message, ex); }
			public void InfoFormat(string format, params object[] args) { _log.InfoFormat(format, args); }
			public void Warn(object message) { _log.Warn(message); }
			public void Warn(string message, Exception ex) { _log.Warn(message, ex); }
			public void WarnFormat(string format, params object[] args) { _log.WarnFormat(format, args); }
			public void Error(object message) { _log.Error(message); }
			public void Error(string message, Exception ex) { _log.Error(message, ex); }
			public void ErrorFormat(string format, params object[] args) { _log.ErrorFormat(format, args); }
			public void Fatal(object message) { _log.Fatal(message); }
			public void Fatal(string message, Exception ex) { _log.Fatal(message, ex); }
			public void FatalFormat(string format, params object[] args) { _log.FatalFormat(format, args); }
			/// <summary>
			/// Trace has no shortcut property on log4net's ILog, so the level is checked on the
			/// underlying logger.
			/// </summary>
			public bool IsTraceEnabled { get { return _log.Logger.IsEnabledFor(Level.Trace); } }
			public bool IsDebugEnabled { get { return _log.IsDebugEnabled; } }
			public bool IsInfoEnabled { get { return _log.IsInfoEnabled; } }
			public bool IsWarnEnabled { get { return _log.IsWarnEnabled; } }
			public bool IsErrorEnabled { get { return _log.IsErrorEnabled; } }
			public bool IsFatalEnabled { get { return _log.IsFatalEnabled; } }
		}
	}
}
