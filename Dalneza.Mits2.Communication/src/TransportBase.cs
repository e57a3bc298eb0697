/*
 * Base class for transports that keeps the connection settings and a callback object, and passes
 * received buffers, connection state changes and errors on to that callback. Close sets a
 * terminated flag, after which the On* methods drop every event without calling the callback. An
 * exception thrown by the callback is rethrown if ExceptionHelper calls it fatal and is otherwise
 * logged as a warning, so a failing handler does not stop the transport. Subclasses supply Connect
 * and SendBuffer, and Dispose(true) calls Close.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication
{
    internal abstract class TransportBase : AbstractObject, ITransport
    {
        /// <summary>
        /// Pairs a value with the Action a caller passed to SendBuffer, so that both can be carried
        /// through an asynchronous operation as one state object.
        /// </summary>
        protected class AsyncCompletionState<T>
        {
            public readonly T Value;
            public readonly Action Callback;
            public AsyncCompletionState(T t, Action callback)
            {
                this.Value = t;
                this.Callback = callback;
            }
        }
        #region Variables

        private readonly ITransportCallback _callback;
        private readonly ConnectionSettings _connectionSettings;

        /// <summary>
        /// Volatile so that the true written by Close is seen by the On* methods even when they run
        /// on another thread.
        /// </summary>
        private volatile bool _isTerminated;

        private volatile ILog _log;

        #endregion //Variables

        #region Properties

        protected ConnectionSettings Settings
        {
            get { return _connectionSettings; }
        }

        protected bool IsTerminated
        {
            get { return _isTerminated; }
        }

        public ConnectionState ConnectionState
        {
            get { return _callback.ConnectionState; }
        }

        protected override ILog Log
        {
            // Created on the first call and then cached in the volatile field.
            get { return _log ?? (_log = Logger.LogManager.GetLogger(".TR")); }
        }

        #endregion //Properties

        #region Constructors

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected TransportBase(ConnectionSettings settings, ITransportCallback callback)
        {
            _connectionSettings = settings;
            _callback = callback;
        }

        #endregion //Constructors

        #region Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
        }

        [Conditional("DEBUG")]
        private static void DebugPrint(object value)
        {
        }

        [Conditional("DEBUG")]
        private static void DebugPrint(string message, params object[] args)
        {
        }

        /// <summary>
        /// Overrides should call this base version; without it the flag stays false and events keep
        /// reaching the callback after closing.
        /// </summary>
        public virtual bool Close()
        {
            _isTerminated = true;
            return true;
        }

        public abstract bool Connect();

        public abstract bool SendBuffer(byte[] buffer, Action callback = null);

        /// <summary>
        /// Passes the whole buffer on by default; a subclass can override it to process incoming
        /// bytes before they reach OnReceiveCompleted.
        /// </summary>
        protected virtual void TreatIncomingBuffer(byte[] buffer, int bufferSize)
        {
            OnReceiveCompleted(buffer, bufferSize);
        }

        protected void OnReceiveCompleted(byte[] buffer, int bytesReceived)
        {
            if (IsTerminated) return;
            try
            {
                _callback.OnBufferReceived(buffer, bytesReceived);
            }
            catch (Exception ex)
            {
                if (ExceptionHelper.IsFatalException(ex))
                    throw;
                Log.Warn(this.GetType().Name + ".OnReceiveCompleted failed.", ex);
            }
        }

        protected void OnConnectionStateChanged(ConnectionState state)
        {
            if (IsTerminated) return;
            try
            {
                _callback.OnConnectionStateChanged(state);
            }
            catch (Exception ex)
            {
                if (ExceptionHelper.IsFatalException(ex))
                    throw;
                Log.Warn(this.GetType().Name + ".OnConnectionStateChanged failed.", ex);
            }
        }

        protected void OnConnectionError(int code, string text, Exception exception)
        {
            if (IsTerminated) return;
            // Logged at debug level before the terminated check can no longer matter, so every
            // error that is passed on leaves a log line.
            Log.DebugFormat("[raise] {0}.OnConnectionError. ErrorCode: {1}, Error: '{2}'", this.GetType().Name, code, text);
            try
            {
                _callback.OnTransportError(code, text, exception);
            }
            catch (Exception ex)
            {
                if (ExceptionHelper.IsFatalException(ex))
                    throw;
                Log.Warn(this.GetType().Name + ".OnConnectionError failed.", ex);
            }
        }

        /// <summary>
        /// Returns -1 when neither the exception nor its inner exception is a SocketException; only
        /// one level of InnerException is checked.
        /// </summary>
        protected static int GetSocketErrorCode(Exception ex)
        {
            int errCode = -1;
            var sockEx = ex as System.Net.Sockets.SocketException;
            if (sockEx == null) sockEx = ex.InnerException as System.Net.Sockets.SocketException;
            if (sockEx != null) errCode = sockEx.ErrorCode;
            return errCode;
        }

        #endregion //Methods
    }
}
