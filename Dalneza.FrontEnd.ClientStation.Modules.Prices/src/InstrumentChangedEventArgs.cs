using System;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    ///   Provides event data for the <see cref = "IViewModelDisplayHost.CurrentAmountChanged"/> and <see cref = "IViewModelDisplayHost.CurrentMaxSlippageSetupChanged"/> events.
    /// </summary>
    public class InstrumentChangedEventArgs : EventArgs
    {
        #region Fields
        /// <summary>
        /// Set once in the constructor and never reassigned, so handlers all see the same
        /// instrument reference.
        /// </summary>
        private readonly PriceListInstrument _instrument;
        #endregion

        #region Ctor
        /// <summary>
        ///   Initializes a new instance of the <see cref = "InstrumentChangedEventArgs" /> class.
        /// </summary>
        /// <param name = "instrument">The instrument whose properties have changed.</param>
        public InstrumentChangedEventArgs(PriceListInstrument instrument)
        {
            // A null instrument is stored as given; nothing here rejects it.
            _instrument = instrument;
        }
        #endregion

        #region Properties
        /// <summary>
        ///   Gets the instrument whose properties have changed.
        /// </summary>
        public PriceListInstrument Instrument
        {
            get { return _instrument; }
        }
        #endregion
    }
}
