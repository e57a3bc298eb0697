/*
 * Actions a trading key can trigger; the first line holds the base values, and later names either
 * alias them or add values 8, 9 and 11 to 14, with Unknown as -1.
 */
namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
    public enum TradingAction
    {
        SetInstrument = 0, SetAmount = 1, SpeedAmountUp = 2, SpeedAmountDown = 3, ArmDisarmTrading = 4, RequestLivePrice = 5, Buy = 6, Sell = 7, SetAccount = 10,

        // Names the callers use for the actions above, and further actions.
        SelectInstrument = SetInstrument,
        SetQuantity = SetAmount,
        QuantityUp = SpeedAmountUp,
        QuantityDown = SpeedAmountDown,
        ToggleTradingArm = ArmDisarmTrading,
        GetPrices = RequestLivePrice,
        SelectAccount = SetAccount,
        BuyNumberTwo = 8,
        SellNumberTwo = 9,
        ExecuteOrderTicketCommand = 11,
        SendAccountSwitch = 12,
        SendBuyLimitOrder = 13,
        SendSellStopOrder = 14,
        Unknown = -1,
    }
}
