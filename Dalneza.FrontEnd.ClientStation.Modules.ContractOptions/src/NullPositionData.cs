/*
 * Stands in for an absent exercise position. Every check is false, the amount and strike are zero,
 * both instruments are InstrumentData.NoInstrument and the account is empty, so nothing can be
 * exercised from it.
 */
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// No position picked: invalid, nothing to exercise.
    /// </summary>
    public class NullPositionData : IExercisePositionData
    {
        public bool AllowPartialExercise { get { return false; } }

        public bool IsValid { get { return false; } }

        public bool CanExercise { get { return false; } }

        public InstrumentData Instrument { get { return InstrumentData.NoInstrument; } }

        public string Account { get { return string.Empty; } }

        public double Amount { get { return 0; } }

        public InstrumentData UnderlyingInstrument { get { return InstrumentData.NoInstrument; } }

        public double StrikePrice { get { return 0; } }
    }
}
