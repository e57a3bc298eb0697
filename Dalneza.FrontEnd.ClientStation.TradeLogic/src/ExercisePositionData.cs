/*
 * Abstract base for exercise position data. Subclasses supply the instrument, account, amount and
 * validity flags. The base derives the strike price and the underlying instrument from whatever
 * Instrument currently returns. Underlying lookups go through the instrument handler and are
 * cached, and the cache is refreshed only when the instrument's base UIC or base type differs from
 * the cached entry.
 */
#region

using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

#endregion

namespace Dalneza.FrontEnd.ClientStation
{
    public abstract class ExercisePositionData : IExercisePositionData
    {
        #region Private Fields

        private readonly IInstrumentHandler _instrumentHandler;
        /// <summary>
        /// Holds the last looked-up underlying and starts as NoInstrument before any lookup.
        /// </summary>
        private InstrumentData _cachedUnderlyingInstrument = InstrumentData.NoInstrument;

        #endregion

        #region Constructors

        protected ExercisePositionData(IInstrumentHandler instrumentHandler)
        {
            _instrumentHandler = instrumentHandler;
        }

        #endregion

        public abstract bool AllowPartialExercise { get; }
        public abstract bool IsValid { get; }
        public abstract bool CanExercise { get; }

        public double StrikePrice
        {
            // Read through Instrument on each call, so a subclass that reports NoInstrument when
            // invalid yields that instrument's strike.
            get { return Instrument.ContractOptionStrike; }
        }

        public abstract InstrumentData Instrument { get; }
        public abstract string Account { get; }
        public InstrumentData UnderlyingInstrument
        {
            get
            {
                var value = LookupUnderlyingInstrument();
                return value;
            }
        }

        public abstract double Amount { get; }

        private InstrumentData LookupUnderlyingInstrument()
        {
            var uic = Instrument.BaseInstrumentUic;
            var instrumentType = Instrument.BaseInstrumentType;
            // The handler is queried again only when the underlying key changes. Repeated reads
            // for the same instrument reuse the cached result.
            if (_cachedUnderlyingInstrument.Uic != uic ||
                _cachedUnderlyingInstrument.Type != instrumentType)
            {
                _cachedUnderlyingInstrument = _instrumentHandler.GetInstrument(uic, instrumentType);
            }

            return _cachedUnderlyingInstrument;
        }

        /// <summary>
        /// Unlike the underlying lookup, this goes straight to the handler on every call without
        /// caching.
        /// </summary>
        protected InstrumentData LookUpInstrumentData(Instrument instrument)
        {
            return _instrumentHandler.GetInstrument(instrument);
        }
    }
}
