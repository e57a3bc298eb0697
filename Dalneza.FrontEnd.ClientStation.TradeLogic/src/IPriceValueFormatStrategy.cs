/*
 * Declares a strategy listing an order item's supported price value formats, given its parent
 * logic, and testing one format for an item.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IPriceValueFormatStrategy
    {
        PriceValueFormat[] GetSupportedPriceValueFormats(IOrderTradeLogic parent, IOpenOrderItem openOrderItem);

        bool IsSupportedPriceValueFormat(IOpenOrderItem openOrderItem, PriceValueFormat priceValueFormat);
    }
}
