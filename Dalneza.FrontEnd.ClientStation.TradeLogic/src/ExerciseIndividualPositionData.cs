using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Contains a generic set of data available for exercising one individual positions.
    /// </summary>
    public class ExerciseIndividualPositionData : ExercisePositionData
    {
        #region Private Fields
        /// <summary>
        /// May be null. IsValid guards every accessor that reads it.
        /// </summary>
        readonly OpenPositionData _positionData;
        readonly bool _allowPartialExercise;

        /// <summary>
        /// Starts at NoInstrument, so the first valid read runs a lookup unless the symbol and type
        /// already match.
        /// </summary>
        private InstrumentData _cachedInstrumentData = InstrumentData.NoInstrument;
        #endregion

        #region Construction, Disposing
        public ExerciseIndividualPositionData(OpenPositionData positionData, IInstrumentHandler instrumentHandler, bool allowPartialExercise)
            : base(instrumentHandler)
        {
            _positionData = positionData;
            _allowPartialExercise = allowPartialExercise;
        }
        #endregion

        #region Properties
        /// <summary>
        /// When TRUE, exercising a part of the Remaining amount is allowed
        /// </summary>
        public override bool AllowPartialExercise
        {
            get { return _allowPartialExercise; }
        }

        /// <summary>
        /// TRUE if any exercisable position available.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return _positionData != null && _positionData.IsValid;
            }
        }

        /// <summary>
        /// TRUE if any position exercisable.
        /// </summary>
        public override bool CanExercise
        {
            get
            {
                // Only open long (Buy) positions can be exercised.
                return IsValid && _positionData.IsOpen && _positionData.BuySell == BuySellType.Buy;
            }
        }

        /// <summary>
        /// Instrument of the current Exercisable Position. NoInstrument if there no Exercisable Positions.
        /// </summary>
        public override InstrumentData Instrument
        {
            get
            {
                if (!IsValid)
                {
                    return InstrumentData.NoInstrument;
                }
                // The cache is refreshed only when the symbol or type changes. Other changes to
                // the instrument keep the cached data.
                if (_cachedInstrumentData.Symbol != _positionData.Instrument.Symbol || _cachedInstrumentData.Type != _positionData.Instrument.Type)
                {
                    _cachedInstrumentData = LookUpInstrumentData(_positionData.Instrument);
                }
                return _cachedInstrumentData;
            }
        }

        /// <summary>
        /// Account of the current Exercisable Position. Empty string if there no Exercisable Positions.
        /// </summary>
        public override string Account
        {
            get
            {
                if (!IsValid)
                {
                    return string.Empty;
                }
                return _positionData.Account;
            }
        }

        /// <summary>
        /// Amount of the current Exercisable Position. Zero if there are no Exercisable Positions.
        /// </summary>
        public override double Amount
        {
            get
            {
                if (!IsValid)
                {
                    return 0.0;
                }
                return _positionData.Amount;
            }
        }

        /// <summary>
        /// Id of the current Exercisable Position. -1 if there are no Exercisable Positions.
        /// </summary>
        public int PositionId
        {
            get
            {
                if (!IsValid)
                {
                    // -1 marks "no position", so callers must check it before use.
                    return -1;
                }
                return _positionData.PositionId;
            }
        }
        #endregion
    }
}
