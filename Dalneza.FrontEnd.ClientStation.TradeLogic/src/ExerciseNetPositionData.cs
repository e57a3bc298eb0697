/*
 * Exposes an exercisable position drawn from a net position provider for one account and
 * instrument. It counts as valid only when the account id, instrument and provider are all
 * non-null. When it is invalid, the instrument, account and amount fall back to NoInstrument, an
 * empty string and zero. The net position is read from the provider on every access, so the amount
 * and exercisability follow the provider's current value, not a snapshot taken at construction.
 */
#region

using System;
using Dalneza.Mits2.Communication.Clients;

#endregion

namespace Dalneza.FrontEnd.ClientStation
{
    public class ExerciseNetPositionData : ExercisePositionData
    {
        #region Private Fields

        private readonly string _accountId;
        private readonly InstrumentData _instrument;
        private readonly IProvideNetPosition _netPositionProvider;

        #endregion

        #region Constructors

        public ExerciseNetPositionData(string accountId, InstrumentData instrument, IProvideNetPosition netPositionProvider, IInstrumentHandler instrumentHandler)
            : base(instrumentHandler)
        {
            _accountId = accountId;
            _instrument = instrument;
            _netPositionProvider = netPositionProvider;
        }

        #endregion

        public override bool AllowPartialExercise
        {
            get { return true; }
        }

        public override bool IsValid
        {
            get { return (_accountId != null) && (_instrument != null) && (_netPositionProvider != null); }
        }

        public override bool CanExercise
        {
            // Exercise is offered only when the net position is long.
            get { return IsValid && NetPosition.IsLong; }
        }

        public override InstrumentData Instrument
        {
            get
            {
                return IsValid
                           ? _instrument
                           : InstrumentData.NoInstrument;
            }
        }

        public override string Account
        {
            get
            {
                return IsValid
                           ? _accountId
                           : String.Empty;
            }
        }

        public override double Amount
        {
            get
            {
                if (!IsValid)
                {
                    return 0;
                }
                // A negative overall position falls back to its long leg, otherwise the overall
                // figure is used. For example, overall -5 with long 3 gives 3, and overall 4 gives
                // 4.
                return NetPosition.Overall < 0 ? NetPosition.Long : NetPosition.Overall;
            }
        }

        private Netting.NetPosition NetPosition
        {
            get
            {
                // A missing provider, or a provider with no position, is replaced by
                // NetPosition.Zero, so the callers above never dereference null.
                return (_netPositionProvider == null) || (_netPositionProvider.NetPosition == null)
                           ? Netting.NetPosition.Zero
                           : _netPositionProvider.NetPosition;
            }
        }
    }
}
