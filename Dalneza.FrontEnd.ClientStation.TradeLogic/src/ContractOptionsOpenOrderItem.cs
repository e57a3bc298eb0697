/*
 * Represents an open order for contract options. It adds initial and maintenance margins and takes
 * its buy/sell choices from the parent's trade logic.
 */
using System.Linq;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public class ContractOptionsOpenOrderItem : OpenOrderItem
    {
        private static readonly OrderBuySellType[] DefaultBuySellTypes = new[]
            {
                OrderBuySellType.BuyToOpen,
                OrderBuySellType.BuyToClose,
                OrderBuySellType.SellToOpen,
                OrderBuySellType.SellToClose
            };

        public double InitialMargin { get; internal set; }
        public double MaintenanceMargin { get; internal set; }

        public override OrderBuySellType[] SupportedBuySell
        {
            get
            {
                // When buy/sell selection is disabled, all four open/close types are reported,
                // whatever the trade logic supports.
                if (!BuySellEnabled)
                    return DefaultBuySellTypes;

                // Without a parent trade logic, an empty array is returned rather than null.
                return ContractOptionTradeLogic == null ?
                    new OrderBuySellType[0] : ContractOptionTradeLogic.SupportedOrderBuySellTypes.ToArray();
            }
        }

        private ContractOptionsTradeLogic ContractOptionTradeLogic
        {
            // The explicit cast expects the parent's trade logic to be a
            // ContractOptionsTradeLogic; any other type throws InvalidCastException.
            get { return Parent != null ? (ContractOptionsTradeLogic)Parent.TradeLogic : null; }
        }

        public ContractOptionsOpenOrderItem(IOrderTradeLogic items)
            : base(items)
        {
        }

        public ContractOptionsOpenOrderItem(IOrderTradeLogic items, OrderInfo original)
            : base(items, original)
        {
        }

        public override void ResetInfoItems()
        {
            base.ResetInfoItems();
            // NaN marks both margins as unknown until they are set again.
            InitialMargin = double.NaN;
            MaintenanceMargin = double.NaN;
        }
    }
}
