using System;
using System.ComponentModel;
using System.Threading;

namespace Dalneza.Mits2.Communication.Clients.Internal
{
    /// <summary>
    /// Helper class that can be used to implement Dalneza.Fox.Dal.Interfaces.IDalThread.
    /// </summary>
    internal class ThreadSyncHelper : ISynchronizeInvoke
    {
        /// <summary>
        /// Wraps a SynchronizationContext as ISynchronizeInvoke and treats the constructing thread
        /// as the owning thread.
        /// </summary>
        private readonly SynchronizationContext _syncContext;
        private readonly int _threadId;

        /// <summary>
        /// Constructor requires an instance of SynchronizationContext from the calling thread.
        /// </summary>
        public ThreadSyncHelper(SynchronizationContext syncContext)
        {
            if (syncContext == null)
                throw new ArgumentNullException("syncContext");
            _syncContext = syncContext;
            // InvokeRequired compares against this id, so the helper must be built on the thread
            // the context marshals to.
            _threadId = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Private class to pass arguments between threads.
        /// </summary>
        /// <remarks>Synchronization provided by Shared Context.</remarks>
        private class InvokeData
        {
            public Delegate Method { get; set; }
            public object[] Args { get; set; }
            public object Result { get; set; }
        }

        /// <summary>
        /// Implements BeginInvoke of ISynchronizeInvoke.
        /// </summary>
        /// <remarks>Thus far, the implementation ignores the return value of BeginInvoke.</remarks>
        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            // Fire-and-forget post; the result and any exception stay on the target thread.
            _syncContext.Post(InvokeCallback, new InvokeData { Method = method, Args = args });
            return null;
        }

        /// <summary>
        /// Private function to enter the synchronization context.
        /// </summary>
        private void InvokeCallback(object state)
        {
            InvokeData data = state as InvokeData;
            if (data != null)
            {
                // DynamicInvoke wraps any exception thrown by the method in
                // TargetInvocationException.
                data.Result = data.Method.DynamicInvoke(data.Args);
            }
        }

        /// <summary>
        /// Standard EndInvoke early exit that returns null.
        /// </summary>
        public object EndInvoke(IAsyncResult result)
        {
            // Because BeginInvoke returns null, there is no result to wait for here.
            return null;
        }

        /// <summary>
        /// Standard Invoke implementation that enters the synchronization context.
        /// </summary>
        public object Invoke(Delegate method, object[] args)
        {
            InvokeData data = new InvokeData() { Method = method, Args = args };
            // Send blocks until the callback has run, so data.Result is already set when it is
            // read on the next line.
            _syncContext.Send(InvokeCallback, data);
            return data.Result;
        }

        /// <summary>
        /// Standard InvokeRequired implementation, that checks the current thread.
        /// </summary>
        public bool InvokeRequired
        {
            get
            {
                int currThreadId = Thread.CurrentThread.ManagedThreadId;
                // Compares managed thread ids only; the context itself is not consulted.
                return _threadId != currThreadId;
            }
        }
    }
}
