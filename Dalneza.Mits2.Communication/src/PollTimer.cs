using System;
using System.Threading;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// A polling timer.
    /// </summary>
    public sealed class PollTimer : DisposableObject
    {
        private volatile int _pollCycleInMilliseconds;

        /// <summary>
        /// The poll timer.
        /// </summary>
        /// <remarks>
        /// For better performance & less memory (no handle, no registration, less fragmentation) we use 
        /// <see cref="Timer"/> instead of <see cref="System.Timers.Timer"/>. The only drawback is that it's not 
        /// very easy to implement a polling timer (timer start, continue timer in callback method, etc). However, 
        /// this can be solved by implementing methods here with a thread-safety state machine, which is transparent 
        /// for the user of this class.
        /// </remarks>
        private readonly Timer _pollTimer;

        /// <summary>
        /// Initializes the polling timer.
        /// </summary>
        /// <param name="callbackMethod">Callback method called by the polling timer.</param>
        /// <param name="state">An object state for the callback method.</param>
        /// <param name="pollCycleInMilliseconds">Polling cycle in milliseconds.</param>
        /// <exception cref="ArgumentNullException"><paramref name="callbackMethod"/> is null.</exception>
        public PollTimer(TimerCallback callbackMethod, object state, int pollCycleInMilliseconds)
        {
            if (callbackMethod == null) 
            { 
                throw new ArgumentNullException("callbackMethod"); 
            }

            _pollCycleInMilliseconds = pollCycleInMilliseconds;
            // Created disarmed (due time and period -1), so no callback fires before Start is
            // called.
            _pollTimer = new Timer(callbackMethod, state, -1, -1);
        }

        /// <summary>
        /// Initializes the polling timer.
        /// </summary>
        /// <param name="callbackMethod">Callback method called by the polling timer.</param>
        /// <param name="pollCycleInMilliseconds">Polling cycle in milliseconds.</param>
        /// <exception cref="ArgumentNullException"><paramref name="callbackMethod"/> is null.</exception>
        public PollTimer(TimerCallback callbackMethod, int pollCycleInMilliseconds) : this(callbackMethod, null, pollCycleInMilliseconds)
        {
        }

        #region Public methods

        /// <summary>
        /// Starts the polling.
        /// </summary>
        public void Start()
        {
            // Due time and period are both the cycle, so the first callback comes one full cycle
            // after Start, not at once.
            _pollTimer.Change(_pollCycleInMilliseconds, _pollCycleInMilliseconds);
        }

        /// <summary>
        /// Rearms the internal polling timer period value.
        /// </summary>
        /// <param name="pollCycleInMilliseconds">New polling cycle in milliseconds.</param>
        public void Rearm(int pollCycleInMilliseconds)
        {
            _pollCycleInMilliseconds = pollCycleInMilliseconds;
            _pollTimer.Change(_pollCycleInMilliseconds, _pollCycleInMilliseconds);
        }

        /// <summary>
        /// Rearms the internal polling timer.
        /// </summary>
        /// <param name="nextPollTime">The next possible poll time based on server response. Null if not implemented by the client driver.</param>
        public void Rearm(DateTime nextPollTime)
        {
            try
            {
                // Time left until the server's next poll time, e.g. next poll 1500 ms from now
                // gives a 1500 ms cycle. A time in the past gives zero or less and leaves the
                // timer unchanged.
                int pollCycleInMilliseconds = (int)(nextPollTime - DateTime.UtcNow).TotalMilliseconds;
                // Change is skipped when the cycle is unchanged, so a repeated value never
                // restarts the running period.
                if (pollCycleInMilliseconds > 0 && _pollCycleInMilliseconds != pollCycleInMilliseconds)
                {
                    _pollCycleInMilliseconds = pollCycleInMilliseconds;
                    _pollTimer.Change(_pollCycleInMilliseconds, _pollCycleInMilliseconds);
                }
            }
            catch (ArgumentException ex)
            {
                Logger.Log.Warn("PollTimer error", ex);
            }
        }

        /// <summary>
        /// Stops the polling.
        /// </summary>
        public void Stop()
        {
            // Stop may run after Dispose, and Change then throws ObjectDisposedException.
            try { _pollTimer.Change(-1, -1); }
            catch (ObjectDisposedException)
            {
                // ignore set on disposed timer.
            }
        }

        #endregion

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Dispose the timer, too.
            if (disposing) 
            { 
                _pollTimer.Dispose(); 
            }
        }
    }
}
