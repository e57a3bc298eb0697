using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public class CfdOpenOrderItem : OpenOrderItem
    {
        public CfdOpenOrderItem(IOrderTradeLogic items)
            : base(items)
        {
        }

        public CfdOpenOrderItem(IOrderTradeLogic items, OrderInfo original)
            : base(items, original)
        {
        }

		/// <summary>
		/// Gets or sets the borrowing cost.
		/// </summary>
		/// <value>The borrowing cost.</value>
        public double BorrowingCost { get; set; }

		/// <summary>
		/// Gets the estimated cfd price.
		/// </summary>
        public double EstimatedCfdPrice { get; internal set; }
		
		/// <summary>
		/// Gets the interest.
		/// </summary>
		public double Interest { get; internal set; }

		/// <summary>
		/// Gets the cfd margin.
		/// </summary>
		/// <value>The cfd margin.</value>
		public double Margin { get; internal set; }

        public override OrderTradeInfo GetOrderTradeInfo()
        {
            // Only the estimated price and the margin go into the trade info. Cost, interest and
            // borrowing cost stay on the item.
            OrderTradeInfo x = base.GetOrderTradeInfo();
            x.EstimatedCfdPrice = EstimatedCfdPrice;
            x.MaintenanceMargin = Margin;

            return x;
        }

        public override void ResetInfoItems()
        {
            base.ResetInfoItems();

            // NaN marks each value as unknown until the next trade data update fills it in.
            BorrowingCost = double.NaN;
            EstimatedCfdPrice = double.NaN;
            Interest = double.NaN;
            Margin = double.NaN;
        }
    }
}
