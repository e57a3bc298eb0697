/*
 * Trading keyboard state, from 0 to 2: disabled, enabled but inactive, or enabled and active.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Enums
{
    public enum TradingKeyboardState
    {
        Disabled, EnabledInactive, EnabledActive
    }
}
