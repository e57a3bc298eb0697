/*
 * Stock variant of OpenOrderItem that only forwards both constructors to the base class, adding no
 * behaviour.
 */
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public class StockOpenOrderItem : OpenOrderItem
    {
        public StockOpenOrderItem(IOrderTradeLogic items) : base(items)
        {
        }

        public StockOpenOrderItem(IOrderTradeLogic items, OrderInfo original) : base(items, original)
        {
        }
    }
}
