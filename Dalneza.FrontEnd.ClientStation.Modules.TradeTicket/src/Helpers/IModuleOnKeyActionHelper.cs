/*
 * Handles a trading key action for a module and tells whether an action should be ignored. Failure
 * text comes back through the ref error string.
 */
using Dalneza.FrontEnd.ClientStation.Keybindings;

namespace Dalneza.FrontEnd.ClientStation.Modules.Helpers
{
    public interface IModuleOnKeyActionHelper
    {
        bool ModuleOnKeyAction(TradingAction tradingAction, ModuleParameters mParams, ref string error);
        bool ShouldIgnoreAction(TradingAction tradingAction, ModuleParameters mParams);
    }
}
