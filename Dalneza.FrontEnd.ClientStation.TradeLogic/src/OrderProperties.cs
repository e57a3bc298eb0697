using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// The values an order module is started with for one order of the ticket. A value that was
    /// not given stays NotSet, or the auto-suggest price value for prices, and the form then keeps
    /// its own default.
    /// </summary>
    public class OrderProperties
    {
        public OrderProperties()
        {
            Reset();
        }

        public bool Active { get; set; }
        public BuySellType BuySell { get; set; }
        public OpenCloseType OpenClose { get; set; }
        public OrderType OrderType { get; set; }
        public double Price { get; set; }
        public OrderDuration OrderDuration { get; set; }
        public double StopLimitPrice { get; set; }
        public double TrailingStopPriceChangeThreshold { get; set; }
        public double TrailingStopPriceDistance { get; set; }
        public double AmountValue { get; set; }
        public AmountInputFormat AmountValueFormat { get; set; }

        public void Reset()
        {
            Active = false;
            BuySell = BuySellType.NotSet;
            OpenClose = OpenCloseType.NotSet;
            OrderType = OrderType.NotSet;
            Price = PriceHelper.AutoSuggestPriceValue;
            OrderDuration = OrderDuration.None;
            StopLimitPrice = PriceHelper.AutoSuggestPriceValue;
            TrailingStopPriceChangeThreshold = PriceHelper.AutoSuggestPriceValue;
            TrailingStopPriceDistance = PriceHelper.AutoSuggestPriceValue;
            AmountValue = 0;
            AmountValueFormat = AmountInputFormat.NotSet;
        }
    }
}
