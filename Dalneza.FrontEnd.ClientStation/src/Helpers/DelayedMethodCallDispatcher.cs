/*
 * Debounces method calls: each registration replaces the pending delegate and arguments and
 * restarts a Windows Forms timer. When the interval passes with no new registration, the tick
 * stops the timer and invokes the last stored delegate once through the synchronizing handle.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Helpers
{
    public class DelayedMethodCallDispatcher : IDisposable
    {
        private readonly ISynchronizeInvoke _handle;
        private readonly Timer _timer = new Timer();
        private readonly object _syncRoot = new Object();

        private Tuple<Delegate, object[]> _parameters;

        public DelayedMethodCallDispatcher(ISynchronizeInvoke handle, int interval)
        {
            _handle = handle;
            _timer.Interval = interval;
            _timer.Tick += TimerTick;
        }

        private void TimerTick(object sender, EventArgs e)
        {
            try
            {
                Tuple<Delegate, object[]> parameters;

                lock (_syncRoot)
                {
                    parameters = _parameters;
                    _timer.Stop();
                }

                // Any exception from Invoke or the delegate is swallowed, so a failed call is
                // silently dropped.
                _handle.Invoke(parameters.Item1, parameters.Item2);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// With a 300 ms interval, calls at 0, 200 and 400 ms give one invocation, of the last
        /// delegate, at 700 ms.
        /// </summary>
        public void RegisterEvent(Delegate method, params object[] args)
        {
            lock (_syncRoot)
            {
                _timer.Stop();
                _parameters = new Tuple<Delegate, object[]>(method, args);
                _timer.Start();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~DelayedMethodCallDispatcher()
        {
            Dispose(false);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Stop();
            }

            _timer.Dispose();
        }
    }
}
