using System;
using System.ComponentModel;
using System.Threading;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Provides an object to use an an sender in WorkingOrderSpecificationList and working order notifications from the 
    /// AccountSummary packets, such that event handlers become invoked in the GUI thread without actually calling
    /// Invoke or BeginInvoke (noop).
    /// </summary>
    public class SimpleSynchronizationObject : ISynchronizeInvoke
    {
        /// <summary>
        /// The context passed in is kept as is; a null context makes every BeginInvoke and Invoke
        /// throw.
        /// </summary>
        private SynchronizationContext _syncContext;
        private readonly int _threadId;

        public SimpleSynchronizationObject(SynchronizationContext syncContext)
        {
            _syncContext = syncContext;
            // Captures the constructing thread, so the object must be built on the thread that
            // owns the context for InvokeRequired to mean anything.
            _threadId = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Always returns null, so callers must not wait on or pass the result to EndInvoke
        /// expecting a value; the delegate's return value is dropped.
        /// </summary>
        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            // If the invoke method is posted and ignored (not using the return value), there is no memory leak.
            // We could use send, but then it would become synchronous rather than asynchronous.
            _syncContext.Post(InvokeCallback, new InvokeData {Method = method, Args = args});
            return null;
        }

        /// <summary>
        /// Runs on the context's thread; an exception thrown by the delegate surfaces there,
        /// wrapped by DynamicInvoke.
        /// </summary>
        private static void InvokeCallback(object state)
        {
            var invokeData = state as InvokeData;
            if (invokeData != null)
            {
                invokeData.Result = invokeData.Method.DynamicInvoke(invokeData.Args);
            }
        }

        public object EndInvoke(IAsyncResult result)
        {
            return null;
        }

        /// <summary>
        /// Send blocks until the delegate has run, so Result is filled in before it is read below;
        /// calling this from the context's own thread relies on Send running inline.
        /// </summary>
        public object Invoke(Delegate method, object[] args)
        {
            var invokeData = new InvokeData { Method = method, Args = args };
            _syncContext.Send(InvokeCallback, invokeData);
            return invokeData.Result;
        }

        /// <summary>
        /// Compares thread IDs only, not the context itself.
        /// </summary>
        public bool InvokeRequired
        {
            get
            {
                int currentThreadId = Thread.CurrentThread.ManagedThreadId;
                return _threadId != currentThreadId;
            }
        }

        private class InvokeData
        {
            public Delegate Method { get; set; }
            public object[] Args { get; set; }
            public object Result { get; set; }
        }
    }
}
