using System;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Additinal information about a connection error event.
    /// </summary>
    [Serializable]
    public class ConnectionErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionErrorEventArgs"/> class
        /// with the specified error code and error description.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="errorText">The error description.</param>
        public ConnectionErrorEventArgs(int errorCode, string errorText)
        {
            // Nothing is checked: errorText may be null, and Exception stays null with this
            // constructor.
            ErrorCode = errorCode;
            Text = errorText;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionErrorEventArgs"/> class
        /// with the specified error code, error description and a reference to the inner
        /// exception that is the cause of this connection error.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="errorText">The error description.</param>
        /// <param name="exception">The inner exception.</param>
        public ConnectionErrorEventArgs(int errorCode, string errorText, Exception exception)
        {
            // Neither value is checked; exception may be null here too, as the remarks on
            // Exception allow.
            ErrorCode = errorCode;
            Text = errorText;
            Exception = exception;
        }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        public int ErrorCode { get; private set; }

        /// <summary>
        /// Gets the error description.
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Gets the inner exception, if available.
        /// </summary>
        /// <remarks>
        /// Can be <see langword="null"/> if no additinal exception information is available.
        /// </remarks>
        public Exception Exception { get; private set; }
    }
}
