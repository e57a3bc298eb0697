/*
 * Holds one account's subscription to a single instrument's prices at a given amount, keeping the
 * received feed data in an InstrumentPriceData built for that instrument at construction. The
 * overridden account, amount, instrument and contract members report the values fixed in the
 * constructor, while feed updates, rejections and clears are all forwarded to that price data.
 * LastValue prefers the last traded price and falls back to the last close.
 */
using Dalneza.Mits2.Communication.Clients;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation
{
    public class InstrumentPriceSubscriptionModelItem : Dalneza.FrontEnd.ClientStation.PriceManager.PriceSubscriptionModelItem
    {
        private readonly string _account;
        private readonly double _amount;
        private readonly InstrumentData _instrument;
        private readonly InstrumentPriceData _priceData;
        /// <summary>
        /// One shared default instance is what every item returns from ContractParameters.
        /// </summary>
        private static readonly ContractParameters DefaultContractParameters = new ContractParameters();

        public InstrumentPriceSubscriptionModelItem(string account, double amount, InstrumentData instrument)
        {
            // Starts at -1; the public setter lets a real subscription id be stored later.
            this.SubscriptionId = -1;
            _account = account;
            _instrument = instrument;
            _amount = amount;
            _priceData = new InstrumentPriceData(_instrument);
        }

        public override string AccountID { get { return _account; } }

        public override int SubscriptionId { get; set; }

        public override double Amount { get { return _amount; } }

        public override InstrumentData InstrumentData { get { return _instrument; } }

        public override ContractParameters ContractParameters
        {
            get { return DefaultContractParameters; }
        }

        public InstrumentPriceData PriceData { get { return _priceData; } }

        /// <summary>
        /// Uses LastPrice when present and not NaN, else LastClose when not NaN, else NaN; with
        /// LastPrice NaN and LastClose 101.5 it returns 101.5.
        /// </summary>
        public double LastValue
        {
            get
            {
                if (this.PriceData != null && this.PriceData.LastPrice != null)
                {
                    var lastPriceValue = PriceData.LastPrice.Value;
                    if (!double.IsNaN(lastPriceValue))
                        return lastPriceValue;
                }
                if (this.PriceData != null && !double.IsNaN(this.PriceData.LastClose))
                {
                    return PriceData.LastClose;
                }
                return double.NaN;
            }
        }
        public override void UpdatePrice(List<FeedData> data)
        {
            PriceData.Update(data);
        }

        /// <summary>
        /// A rejection is handled like an update with no data, by passing null to PriceData.Update.
        /// </summary>
        public override void SubscriptionRejected(Dalneza.Mits2.Communication.RejectReason reason)
        {
            UpdatePrice(null);
        }

        public override void ClearCurrentPrice()
        {
            PriceData.ClearPrices();
        }

        public override bool CurrentPriceReceived
        {
            get { return this.PriceData != null && this.PriceData.CurrentPriceReceived; }
        }
    }
}
