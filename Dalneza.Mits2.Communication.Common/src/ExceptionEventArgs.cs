using System;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Additional information about an unhandled exception event.
    /// </summary>
    [Serializable]
    public sealed class ExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExceptionEventArgs"/> class
        /// with the specified inner exception that is the cause of this event.
        /// </summary>
        /// <param name="exception">The inner exception.</param>
        public ExceptionEventArgs(Exception exception)
        {
            // Unlike the sibling event args, a null exception is rejected, so handlers can read
            // Exception without checking.
            if (exception == null)
                throw new ArgumentNullException("exception");

            Exception = exception;
        }

        /// <summary>
        /// Gets the exception.
        /// </summary>
        public Exception Exception { get; private set; }
    }
}
