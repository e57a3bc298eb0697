/*
 * Provides an ILog that discards everything: each logging method has an empty body, so calls
 * through it write nothing and throw nothing. One shared instance is reachable through Instance,
 * and other instances can also be created because no constructor is declared.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security;

namespace News.Common
{
    public class NullLog : ILog
    {
        /// <summary>
        /// Using the Null Object Pattern to help provide a default 
        /// instance of NullLog for the NewsFeedCreator delegates that require a log argument.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2211:NonConstantFieldsShouldNotBeVisible")]
        private static NullLog s_Instance = new NullLog();

        /// <summary>
        /// Returns the same object on every call, because the backing field is set by its
        /// initializer and never reassigned in this class.
        /// </summary>
        public static NullLog Instance
        {
            get { return s_Instance; }
        }

        #region ILog Members

        /// <summary>
        /// Error, Warn and Info each come as plain, params and exception overloads, and every one
        /// of them takes an event id.
        /// </summary>
        public void Error(NewsLogEventId eventId, string message)
        {
        }

        public void Error(NewsLogEventId eventId, string message, params object[] args)
        {
        }

        public void ErrorException(NewsLogEventId eventId, string message, Exception exception)
        {
        }

        public void Warn(NewsLogEventId eventId, string message)
        {
        }

        public void Warn(NewsLogEventId eventId, string message, params object[] args)
        {
        }

        public void WarnException(NewsLogEventId eventId, string message, Exception exception)
        {
        }

        public void Info(NewsLogEventId eventId, string message)
        {
        }

        public void Info(NewsLogEventId eventId, string message, params object[] args)
        {
        }

        public void InfoException(NewsLogEventId eventId, string message, Exception exception)
        {
        }

        /// <summary>
        /// Debug and Trace take no event id, and their message, args and exception are ignored like
        /// every other argument.
        /// </summary>
        public void Debug(string message)
        {
        }

        public void Debug(string message, params object[] args)
        {
        }

        public void DebugException(string message, Exception exception)
        {
        }

        public void Trace(string message)
        {
        }

        public void Trace(string message, params object[] args)
        {
        }

        public void TraceException(string message, Exception exception)
        {
        }

        #endregion
    }
}
