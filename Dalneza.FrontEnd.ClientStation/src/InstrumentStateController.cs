using System;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Controls presentation of instrument selection state and selected instrument state (item state)
    /// </summary>
    public class InstrumentStateController : IDisposable, IInstrumentStateController
    {
        #region FlashAlertState enum

        /// <summary>
        /// None means no flashing. Normal and Alert are the icon last sent while flashing. EndAlert
        /// means flashing ended with the alert icon showing.
        /// </summary>
        private enum FlashAlertStates
        {
            None,
            Normal,
            Alert,
            EndAlert
        }

        #endregion

        #region Fields

        /// <summary>
        /// Provides instrument specific state information
        /// </summary>
        private IInstrumentStateProvider _instrumentStateProvider;

        private IShell _shell;
        private int _flashCounts;
        private int _flashCount;
        private FlashAlertStates _flashAlertState;

        #endregion

        #region Events

        /// <summary>
        /// Notifies of instrument alerts - device session problems.
        /// </summary>        
        public event EventHandler<InstrumentAlertArgs> OnInstrumentAlert;

        /// <summary>
        /// Notifies of instrument over - device session problems are over.
        /// </summary>        
        public event EventHandler<EventArgs> OnInstrumentAlertOver;

        /// <summary>
        /// Notifies of instrument flash mode - beginning or ending of flashing icon gray/color
        /// </summary>
        public event EventHandler<InstrumentFlashArgs> OnInstrumentFlash;

        #endregion

        #region .  Construction/Destruction  .

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentStateController"/> class.
        /// </summary>
        /// <param name="instrumentStateProvider">Provides instrument specific state information.</param>
        /// <param name="shell"></param>
        /// <exception cref="ArgumentNullException"><paramref name="instrumentStateProvider"/> is null.</exception>
        public InstrumentStateController(IInstrumentStateProvider instrumentStateProvider, IShell shell)
        {
            if (instrumentStateProvider == null) throw new ArgumentNullException("instrumentStateProvider");
            if (shell == null) throw new ArgumentNullException("shell");

            _instrumentStateProvider = instrumentStateProvider;

            // The timer is subscribed only during an alert. The provider stays subscribed until
            // Dispose.
            _instrumentStateProvider.StateChanged += InstrumentStateChanged;
            _shell = shell;
        }

        ~InstrumentStateController()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases all resources used by InstrumentStateController. 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases all resources used by InstrumentStateController. 
        /// This method can optionally call Dispose() on managed objects (disposing argument is true),
        /// but must not do so if not (disposing is false - called from finalizer)
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Fields are set to null after unsubscribing, so a second Dispose or the finalizer
            // does nothing.
            if (_instrumentStateProvider != null)
            {
                _instrumentStateProvider.StateChanged -= InstrumentStateChanged;
                _instrumentStateProvider = null;
            }

            if (_shell != null)
            {
                _shell.TimerFlash -= ShellTimerFlash;
                _shell = null;
            }
        }

        #endregion

        #region Public methods

        public void SetSelectedInstrument(InstrumentData instrument)
        {
            CurrentlySelectedInstrument = instrument;

            int iconIndex = 0;
            string alertText = string.Empty;

            // Check current state of instrument
            var inAlert = instrument != null && _instrumentStateProvider.GetInstrumentState(instrument, out iconIndex, out alertText);

            HandleInstrumentState(inAlert, iconIndex, alertText);
        }


        public void DoAction(InstrumentData instrument)
        {
            int iconIndex;
            string alertText;
            // The provider action runs only while the provider reports the instrument in alert.
            // The icon and text results are not used.
            if (instrument != null && _instrumentStateProvider.GetInstrumentState(instrument, out iconIndex, out alertText))
            {
                _instrumentStateProvider.DoAction(instrument);
            }
        }
        public InstrumentData CurrentlySelectedInstrument { get; private set; }

        #endregion

        #region Event handlers

        internal void InstrumentStateChanged(object sender, InstrumentStateEventArgs e)
        {
            // No instrument and no selected instrument - nothing to process
            if (e.Instrument == null || CurrentlySelectedInstrument == null) return;

            // If this if the currently selected instrument
            if (e.Instrument == CurrentlySelectedInstrument ||
                (string.Compare(e.Instrument.Symbol, CurrentlySelectedInstrument.Symbol, true, System.Globalization.CultureInfo.InvariantCulture) == 0 &&
                 (e.Instrument.Type & CurrentlySelectedInstrument.Type) != 0))
            {
                HandleInstrumentState(e.InAlert, e.IconIndex, e.AlertText);
            }
        }

        internal virtual void HandleInstrumentState(bool inAlert, int iconIndex, string alertText)
        {
            // Assure flashing is not in progress
            UnsubscribeShellTimerFlash();

            if (inAlert)
            {
                // Inform listeners - change state, icon and alert text in UI
                InvokeOnInstrumentAlert(iconIndex, alertText);

                // Start flashing
                _flashCount = 0;
                _flashCounts = 20;
                _flashAlertState = FlashAlertStates.Normal;

                _shell.TimerFlash += ShellTimerFlash;
            }
            else
            {
                // Assure no flashing
                _flashAlertState = FlashAlertStates.None;

                // Inform listeners - over
                InvokeOnInstrumentAlertOver();
            }
        }

        private void UnsubscribeShellTimerFlash()
        {
            _shell.TimerFlash -= ShellTimerFlash;
        }

        internal void ShellTimerFlash(object sender, TimerFlashEventArgs e)
        {
            if (_flashAlertState == FlashAlertStates.None) return;

            // Ticks with DeciSec below 5 show the alert icon and the rest show the normal one, so
            // each pass through the value range gives two icon changes.
            FlashAlertStates newState = e.DeciSec < 5 ? FlashAlertStates.Alert : FlashAlertStates.Normal;
            if (_flashAlertState != newState)
            {
                // Only icon changes count toward _flashCounts, not ticks. Because the state starts
                // at Normal, the first tick below 5 is the first change.
                _flashCount++;
                InvokeOnInstrumentFlash(e.DeciSec < 5);
                _flashAlertState = newState;
            }

            // After 20 changes (10 alert/normal pairs) the controller stops listening to the
            // timer. If the last change left the normal icon showing, it sends the alert icon once
            // more.
            if (_flashCount >= _flashCounts)
            {
                UnsubscribeShellTimerFlash();
                if (newState != FlashAlertStates.Alert && newState != FlashAlertStates.EndAlert)
                {
                    // Force Alert icon at end of flashing
                    InvokeOnInstrumentFlash(true);
                }

                // End of flashing - but flashing was from alert to non-alert, so assure that icon is alert (i.e. first change icon to color)
                _flashAlertState = FlashAlertStates.EndAlert;
            }
        }

        #endregion

        #region Invoke events

        private void InvokeOnInstrumentAlert(int alertIconIndex, string alertText)
        {
            OnInstrumentAlert.SafeInvoke(this, new InstrumentAlertArgs(alertIconIndex, alertText));
        }

        private void InvokeOnInstrumentAlertOver()
        {
            OnInstrumentAlertOver.SafeInvoke(this, EventArgs.Empty);
        }

        private void InvokeOnInstrumentFlash(bool flash)
        {
            OnInstrumentFlash.SafeInvoke(this, new InstrumentFlashArgs(flash));
        }

        #endregion
    }
}
