using System;
using System.Collections.Generic;
using System.Threading;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Hands queued items one at a time, in order, to a work method running on its own background
    /// thread. After Shutdown, pending items are dropped and new ones are ignored.
    /// </summary>
    internal sealed class QueueWorker<T>
    {
        private readonly Queue<T> _queue = new Queue<T>();
        private readonly Action<T> _work;
        private bool _shutdown;

        public QueueWorker(string name, Action<T> work)
        {
            _work = work;
            new Thread(Run) { Name = name, IsBackground = true }.Start();
        }

        public int PendingCount
        {
            get { lock (_queue) return _queue.Count; }
        }

        public void Enqueue(T item)
        {
            lock (_queue)
            {
                if (_shutdown) return;
                _queue.Enqueue(item);
                Monitor.Pulse(_queue);
            }
        }

        /// <summary>
        /// Does not wait for an item being worked on, which may itself be waiting for the caller's
        /// thread.
        /// </summary>
        public void Shutdown()
        {
            lock (_queue)
            {
                _shutdown = true;
                _queue.Clear();
                Monitor.Pulse(_queue);
            }
        }

        private void Run()
        {
            while (true)
            {
                T item;
                lock (_queue)
                {
                    while (_queue.Count == 0 && !_shutdown)
                    {
                        Monitor.Wait(_queue);
                    }
                    if (_shutdown) return;
                    item = _queue.Dequeue();
                }
                _work(item);
            }
        }
    }
}
