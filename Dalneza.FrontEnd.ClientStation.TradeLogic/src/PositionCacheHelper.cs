/*
 * Counts retries of a position refresh driven by a WinForms timer and derives a cache state from
 * validity and that count. InitializeTimer must be called before the start, stop or running
 * checks, because they use the timer directly. The two Sense flags record that a start or stop
 * really happened.
 */
using System;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
    public class PositionCacheHelper : IPositionCacheHelper
    {
        private const int MaxRefreshPositionRetryCount = 10;

        private bool _isValid;
        private Timer _timer;
        private PositionCacheState _state;

        public int RefreshPositionRetryCount { get; private set; }
        public bool SenseIfTimerWasStarted { get; set; }
        public bool SenseIfTimerWasStopped { get; set; }

        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                _isValid = value;
                UpdateState();
            }
        }

        /// <summary>
        /// State is recomputed only when IsValid is assigned, so it can lag behind later StartTimer
        /// calls.
        /// </summary>
        public PositionCacheState State { get { return _state; } }

        private bool RetryLimitReached
        {
            get { return RefreshPositionRetryCount >= MaxRefreshPositionRetryCount; }
        }

        public void InitializeTimer(Timer timer)
        {
            if (timer == null)
                throw new ArgumentNullException("timer");
            _timer = timer;
        }

        public void StartTimer()
        {
            if (TimerMustBeStarted()) {
                _timer.Start();
                SenseIfTimerWasStarted = true;
            }
            // The count goes up even when no start happens. Once it reaches 10, this class never
            // starts the timer again.
            RefreshPositionRetryCount++;
        }

        public void StopTimer()
        {
            if (TimerIsRunning()) {
                _timer.Stop();
                SenseIfTimerWasStopped = true;
            }
        }

        public bool TimerIsRunning()
        {
            return _timer.Enabled;
        }

        private bool TimerMustBeStarted()
        {
            return RefreshPositionRetryCount < MaxRefreshPositionRetryCount
                && !_timer.Enabled
                && !IsValid;
        }

        private void UpdateState()
        {
            // For example, invalid with 3 retries gives WaitingForPosition, invalid with 10 gives
            // RetryLimitReached, and any valid cache gives None.
            if (!_isValid && !RetryLimitReached) {
                _state = PositionCacheState.WaitingForPosition;
                return;
            }

            if (!_isValid && RetryLimitReached) {
                _state = PositionCacheState.RetryLimitReached;
                return;
            }

            _state = PositionCacheState.None;
        }
    }
}
