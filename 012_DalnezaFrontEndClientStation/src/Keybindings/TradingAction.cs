namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
    public enum TradingAction
    {
        /// <summary>
        /// Values 8 and 9 are unused and SetAccount is 10. Keep the numbers fixed.
        /// </summary>
        SetInstrument = 0, SetAmount = 1, SpeedAmountUp = 2, SpeedAmountDown = 3, ArmDisarmTrading = 4, RequestLivePrice = 5, Buy = 6, Sell = 7, SetAccount = 10
    }
}
