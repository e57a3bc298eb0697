using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
  /// <summary>
  ///   Represents an instrument or an InstrumentCombination
  ///   that is considered as a simple instrument for order purposes
  /// </summary>
  public interface IInstrumentLeg
  {
    /// <summary>
    /// Direction of this leg within the combination.
    /// </summary>
    BuySellType BuySell { get; }

    InstrumentData InstrumentData { get; }

    /// <summary>
    /// Position in the original leg order, kept so the legs can be put back in sequence.
    /// </summary>
    int OriginalSortIndex { get; }
  }
}
