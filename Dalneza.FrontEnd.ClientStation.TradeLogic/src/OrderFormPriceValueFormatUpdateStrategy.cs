using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Price format strategy of the order forms, which enter every order price, the related
    /// orders' too, as an absolute price.
    /// </summary>
    public class OrderFormPriceValueFormatUpdateStrategy : IPriceValueFormatStrategy
    {
        private static readonly PriceValueFormat[] s_formats = { PriceValueFormat.Absolute };

        public PriceValueFormat[] GetSupportedPriceValueFormats(IOrderTradeLogic parent, IOpenOrderItem openOrderItem)
        {
            return s_formats;
        }

        public bool IsSupportedPriceValueFormat(IOpenOrderItem openOrderItem, PriceValueFormat priceValueFormat)
        {
            return priceValueFormat == PriceValueFormat.Absolute;
        }
    }
}
