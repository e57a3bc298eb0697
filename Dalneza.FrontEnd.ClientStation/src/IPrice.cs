/*
 * Read-only view of one price: its value, side, movement, validity, attributes and decimals.
 */
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IPrice 
    {
        /// <summary>
        /// Decimals and DisplayDecimals are separate properties, so the precision held and the
        /// precision shown can differ.
        /// </summary>
        int Decimals { get; } 
        double Delay { get; }
        int DisplayDecimals { get; }
        int DisplayExchangeId { get; }
        MarketSide MarketSide { get; }
        PriceMovement Movement { get; }
        InstrumentData InstrumentData { get; }
        bool IsValid { get; }
        bool IsValidValue { get; }
        PriceType PriceType { get; }
        double Value { get; }

        PriceAttributes PriceAttributes { get; }
    }
}
