using System;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Base for order approvals that subscribe to their data source only while at least one Refresh
    /// handler is attached.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Assigning null to events in Dispose is just freeing resources since if the events are not null they would still be invokable.")]
    public abstract class OrderApprovalBase : IOrderApproval
    {
        private bool _isDisabled;
        private EventHandler _refresh;

        public abstract bool CanApprove { get; }

        public abstract void Approve();

        protected abstract void Subscribe();

        protected abstract void Unsubscribe();

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Clearing the handlers before unsubscribing stops any refresh raised during teardown from
        /// reaching listeners.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _refresh = null;
                Unsubscribe();
            }
        }

        public virtual bool IsApproved { get; protected set; }

        public event EventHandler Refresh
        {
            add
            {
                // A null value added while no handler exists leaves _refresh null, so Subscribe is
                // skipped.
                if (_refresh == null)
                {
                    _refresh = value;
                }
                else
                {
                    if (value != null) _refresh += value;
                }
                if (_refresh != null)
                {
                    // Runs on every successful add, not only the first, so Subscribe may be called
                    // repeatedly while handlers are attached.
                    Subscribe();
                }
            }
            remove
            {
                _refresh -= value;
                if (_refresh == null)
                {
                    // Removing the last handler unsubscribes; removing one that was never added
                    // also calls Unsubscribe when the list is already empty.
                    Unsubscribe();
                }
            }
        }

        /// <summary>
        ///   True iff the object is no longer "live" and you should not try to interact
        ///   with it, approve with it, or expect it to fire any events.
        /// </summary>
        /// <remarks>
        ///   <para>You should check <see cref="IsDisabled" />
        ///   in any code that you write that interacts with an <see cref="OrderApprovalBase" />.</para>
        /// </remarks>
        protected bool IsDisabled
        {
            get { return _isDisabled; }
        }

        /// <summary>
        /// One-way: nothing here clears the flag again.
        /// </summary>
        public void Disable()
        {
            _isDisabled = true;
        }

        /// <summary>
        ///   This is <i>sometimes</i> invoked from the secondary thread containing the Comm ComObject.
        ///   Subclasses should not assume that this is always be invoked from the main thread and cannot block on the
        ///   main thread because they might produce a deadlock.
        /// </summary>
        protected virtual void OnRefresh()
        {
            _refresh.SafeInvoke(this, EventArgs.Empty);
        }
    }
}
