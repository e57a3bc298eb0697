/*
 * Runs pushed actions in push order on thread-pool threads, with at most one DoWork active at a
 * time. _pendingItems counts actions pushed but not yet run: Push queues a worker only when it
 * raises the count from 0 to 1, and DoWork subtracts what it ran and queues itself again if more
 * actions arrived. Exceptions from actions go to ActionError, and Dispose waits until the count
 * reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Dalneza.Mits2.Communication.Internal
{
    /// <summary>
    /// Provides a client work queue class that uses the ThreadPool to queue and execute work items.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
    internal sealed class ThreadPoolScheduledActionQueue<T> : DisposableObject
    {
        #region QueueEntry

        private struct QueueEntry<TState>
        {
            public Action<TState> Action { get; set; }

            public TState State { get; set; }
        }

        #endregion

        private readonly object _syncObject = new object();

        private Queue<QueueEntry<T>> _queue = new Queue<QueueEntry<T>>();

        /// <summary>
        /// Counts actions pushed but not yet run; it is only changed through Interlocked.
        /// </summary>
        private int _pendingItems;

        /// <summary>
        /// Called when unhandled exceptions occur in the scheduled actions.
        /// </summary>
        public event EventHandler<ExceptionEventArgs> ActionError;

        /// <summary>
        /// Pushes the specified action that will be invoked later.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="state">The state.</param>
        public void Push(Action<T> action, T state)
        {
            if (action == null) throw new ArgumentNullException("action");

            CheckNotDisposed();

            // Raised before the enqueue, so a worker that finishes its batch and subtracts still
            // sees the new item in the count and queues itself again instead of leaving the item
            // stranded.
            bool start = ChangePendingItems(1) == 1;

            lock (_syncObject)
            {
                _queue.Enqueue(new QueueEntry<T>() { Action = action, State = state });
            }

            if (start) ThreadPool.QueueUserWorkItem(DoWork);
        }

        /// <summary>
        /// Waits the queue to be emptied.
        /// </summary>
        public void WaitForEmpty()
        {
            // Spins, yielding with Sleep(0), until every pushed action has run; new pushes are not
            // blocked while it waits.
            while (Interlocked.CompareExchange(ref _pendingItems, 0, 0) > 0)
            {
                Thread.Sleep(0);
            }
        }

        /// <summary>
        /// Changes the number of pending items in the queue and return the updated count.
        /// </summary>
        /// <param name="adjustment"></param>
        /// <returns></returns>
        private int ChangePendingItems(int adjustment)
        {
            int updated = Interlocked.Add(ref _pendingItems, adjustment);
            return updated;
        }

        /// <summary>
        /// Does the work.
        /// </summary>
        /// <param name="state">The state.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void DoWork(object state)
        {
            Queue<QueueEntry<T>> values = new Queue<QueueEntry<T>>();
            int count = 0;

            // At most ten swaps per pool callback; if items remain afterwards, the final check
            // queues DoWork again, so one callback handles a bounded number of batches.
            for (int ii = 0; ii < 10; ii++)
            {
                lock (_syncObject)
                {
                    if (_queue.Count == 0) break;

                    // Swapping the two queues takes the whole backlog in constant time and lets
                    // the actions run outside the lock, so Push never waits on a running action.
                    Queue<QueueEntry<T>> swap = values;
                    values = _queue;
                    _queue = swap;
                }

                while (values.Count != 0)
                {
                    QueueEntry<T> value = values.Dequeue();

                    Action<T> action = value.Action;
                    var argument = value.State;

                    // Counted before the action is invoked, so actions that throw also reduce the
                    // pending count.
                    count++;

                    try
                    {
                        action(argument);
                    }
                    catch (Exception e)
                    {
                        if (ExceptionHelper.IsFatalException(e)) throw;

                        EventHandler<ExceptionEventArgs> eh = this.ActionError;
                        if (eh != null)
                        {
                            eh(this, new ExceptionEventArgs(e));
                        }
                        else
                        {
                            throw new InvalidOperationException("Unhandled exception in thread pool work item.", e);
                        }
                    }
                }
            }

            // Example: three pushes make the count 3; one worker runs all three, finds the queue
            // empty, subtracts 3 and stops at 0. If a fourth push lands after the last swap, the
            // result is 1 and DoWork is queued again.
            if (ChangePendingItems(-count) > 0)
            {
                ThreadPool.QueueUserWorkItem(DoWork);
            }
        }

        #region Dispose

        /// <summary>
        /// Disposes the the specified resource.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Waiting happens only when disposing is true.
            if (!disposing) return;

            WaitForEmpty();
        }

        #endregion Dispose
    }
}
