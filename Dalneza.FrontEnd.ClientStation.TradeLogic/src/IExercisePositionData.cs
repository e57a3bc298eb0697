/*
 * Read-only view of a position picked for an exercise order: the instrument and its underlying,
 * account, amount, strike and exercise flags.
 */
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
  /// <summary>
  /// Represents picked position for exercise order
  /// </summary>
  public interface IExercisePositionData
  {
    bool AllowPartialExercise { get; }

    bool IsValid { get; }

    bool CanExercise { get; }

    InstrumentData Instrument { get; }

    string Account { get; }

    double Amount { get; }

    InstrumentData UnderlyingInstrument { get; }

    double StrikePrice { get; }
  }
}
