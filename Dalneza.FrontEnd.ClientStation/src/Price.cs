/*
 * Carries a price value with its type and display exchange id; only the constructors set these
 * properties.
 */
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public class Price
    {
        /// <summary>
        /// Shared empty price: value 0, type None, exchange id -1.
        /// </summary>
        public static readonly Price NoPrice = new Price();

        public Price()
        {
            Value = 0.0;
            Type = PriceType.None;
            DisplayExchangeId = -1;
        }

        public Price(double value, PriceType type, int displayExchangeId)
        {
            Value = value;
            Type = type;
            DisplayExchangeId = displayExchangeId;
        }

        public double Value { get; private set; }
        public PriceType Type { get; private set; }
        public int DisplayExchangeId { get; private set; }
    }
}
