/*
 * Holds a read-only snapshot of the quote and order settings taken from ContractOptionsTradeLogic
 * at the moment it is built. The snapshot records price details only for a valid instrument;
 * otherwise it falls back to blank prices and NoInstrument. The order-duration text is worked out
 * separately, whatever the state of the instrument.
 */
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public class TradePriceInfo
    {
        /// <summary>
        /// Creates an empty snapshot: IsValid is false, both prices are new Price objects, and
        /// Instrument and Duration are left null, unlike the other constructor, which sets
        /// NoInstrument.
        /// </summary>
        public TradePriceInfo()
        {
            BidPrice = new Price();
            AskPrice = new Price();
        }

        public TradePriceInfo(ContractOptionsTradeLogic contractOptionTradeLogic)
        {
            // Price details are read only when the instrument exists and reports itself valid.
            if ((contractOptionTradeLogic.Instrument != null) && contractOptionTradeLogic.Instrument.IsValid)
            {
                IsValid = true;
                Instrument = contractOptionTradeLogic.Instrument;
                DelayedPrices = contractOptionTradeLogic.DelayedPrices;
                ModifiedPrices = contractOptionTradeLogic.ModifiedPrices;
                PriceFormat = PriceAid.GetFormatFlagsFromInstrumentData(contractOptionTradeLogic.Instrument);
                BidPrice = contractOptionTradeLogic.GetDealerBid();
                BidMovement = contractOptionTradeLogic.BidPriceMovement;
                AskPrice = contractOptionTradeLogic.GetDealerAsk();
                AskMovement = contractOptionTradeLogic.AskPriceMovement;
            }
            else
            {
                IsValid = false;
                BidPrice = new Price();
                AskPrice = new Price();
                Instrument = InstrumentData.NoInstrument;
            }

            // The duration is checked separately from the instrument, so an invalid instrument can
            // still carry duration text.
            if ((contractOptionTradeLogic.OrderDuration != null)
                && (contractOptionTradeLogic.OrderDuration.Duration != DurationType.None))
            {
                // The expiry date is passed with every duration type, and the true flag is given
                // each time.
                Duration = StringHelper
                    .GetString(contractOptionTradeLogic.OrderDuration.Duration, contractOptionTradeLogic.OrderDuration.ExpiryDate, true);
            }
            else
            {
                // Null means no order duration is set, either because OrderDuration is null or
                // because its type is None.
                Duration = null;
            }
        }

        public bool IsValid
        {
            get;
            private set;
        }

        public InstrumentData Instrument
        {
            get;
            private set;
        }

        public bool DelayedPrices
        {
            get;
            private set;
        }

        public bool ModifiedPrices
        {
            get;
            private set;
        }

        public PriceFormatFlags PriceFormat
        {
            get;
            private set;
        }

        public Price BidPrice
        {
            get;
            private set;
        }

        public PriceMovement BidMovement
        {
            get;
            private set;
        }

        public Price AskPrice
        {
            get;
            private set;
        }

        public PriceMovement AskMovement
        {
            get;
            private set;
        }

        public string Duration
        {
            get;
            private set;
        }
    }
}
