/*
 * Decides whether an option strategy fits a set of instrument type flags. Call needs the
 * ForexOptionNoStrikeVanilla flag, OneTouch needs the ForexOptionNoStrikeNoTouch flag, and any
 * other strategy is accepted.
 */
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    public class ForexStrategyAndInstrumentTypeValidator : IForexStrategyAndInstrumentTypeValidator
    {
        public bool IsCompatible(ForexOptionStrategyTypes strategyTypes, InstrumentTypes instrumentTypes)
        {
            // Every bit of the mask must be present; extra flags in instrumentTypes do not affect
            // the result.
            if (strategyTypes == ForexOptionStrategyTypes.Call &&
                ((instrumentTypes & InstrumentTypes.ForexOptionNoStrikeVanilla) !=
                 InstrumentTypes.ForexOptionNoStrikeVanilla))
            {
                return false;
            }
                
            if (strategyTypes == ForexOptionStrategyTypes.OneTouch &&
                ((instrumentTypes & InstrumentTypes.ForexOptionNoStrikeNoTouch) !=
                 InstrumentTypes.ForexOptionNoStrikeNoTouch))
                    return false;

            return true;
        }
    }
}
