using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    /// <summary>
    /// This interface defines the method for a Strategy and Instrument compatibility validator.
    /// </summary>
    /// <remarks>
    /// Unlike FX Instruments, FX Options, and FX Option Baskets, the instrument FXO_FWD (Forex 
    /// Forwards) is not compatible with all Option Strategies (FwdPoints compatible only).
    /// It was therefore necessary to create this class that is specifically used to validate 
    /// whether an Option Strategy and Instrument are compatible with one another.
    /// </remarks>
    public interface IForexStrategyAndInstrumentTypeValidator
    {
        /// <summary>
        /// Provides the functionality to check whether the specified 
        /// <see cref="Dalneza.Mits2.Communication.ForexOptionStrategyTypes"/> 
        /// and <see cref="Dalneza.Mits2.Communication.InstrumentTypes"/> are compatible with one
        /// another.
        /// </summary>
        bool IsCompatible(ForexOptionStrategyTypes strategyTypes, InstrumentTypes instrumentTypes);
    }
}
