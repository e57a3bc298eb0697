/*
 * Serves as the base grid row for an instrument: it keeps the instrument's static data, builds one
 * InstrumentPriceData from it at construction and answers, field by field, whether the row has a
 * value worth showing. Both IsFieldValid overloads apply the same rules, one keyed by
 * PriceFeedField and one by TradeFeedField, where several volatility and option-leg trade fields
 * share a case with their plain counterpart. A value counts as missing when it is NaN and, for the
 * fields routed through IsValidValue, also when it equals -1. Some fields are further refused by
 * instrument type, so Forex rows show no volume or last price and Currency rows show no change
 * fields.
 */
using System;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.PriceFeed;
using Dalneza.Mits2.Communication;
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.Model
{
    [Serializable]
    public abstract class InstrumentModelItemBase : IInstrumentDataRow
    {
        private Dalneza.Mits2.Communication.Clients.InstrumentData _instrumentData;
        /// <summary>
        /// Left null until first read; the ContractParameters getter then creates an empty
        /// instance, so readers never see null even after null is assigned.
        /// </summary>
        private Dalneza.Mits2.Communication.Clients.ContractParameters _contractParameters;
        /// <summary>
        /// Created once from the constructor's instrument data; replacing InstrumentData through
        /// the protected setter does not rebuild it.
        /// </summary>
        private readonly InstrumentPriceData _instrumentPrice;

        protected InstrumentModelItemBase(InstrumentData instrumentData)
        {
            _instrumentData = instrumentData;
            _instrumentPrice = new InstrumentPriceData(instrumentData);
        }

        #region IInstrumentDataRow Members

        public InstrumentPriceData InstrumentPrice
        {
            get { return _instrumentPrice; }
        }

        /// <summary>
        /// Stored on the price object rather than here, so the flag travels with InstrumentPrice;
        /// DisplayDecimals reads it through this property.
        /// </summary>
        public bool IsDmaAccount
        {
            get { return _instrumentPrice.IsDmaAccount; }
            set { _instrumentPrice.IsDmaAccount = value; }
        }

        public bool IsForexDmaPrice
        {
            get { return _instrumentPrice.IsForexDmaPrice; }
            protected set { _instrumentPrice.IsForexDmaPrice = value; }
        }

        /// <summary>
        /// Virtual, but Exchange and LastTradingDate read the _instrumentData field directly and so
        /// bypass an override, while DisplayDecimals and IsFieldValid go through this property.
        /// </summary>
        public virtual InstrumentData InstrumentData
        {
            get { return _instrumentData; }
            protected set { _instrumentData = value; }
        }

        public ContractParameters ContractParameters
        {
            get { return _contractParameters ?? (_contractParameters = new ContractParameters()); }
            set { _contractParameters = value; }
        }

        public ExchangeData Exchange
        {
            get
            {
                // Returns null unless the data is present, valid and marked as having public
                // exchange data, so callers must handle a null exchange.
                if (_instrumentData == null || !_instrumentData.IsValid || !_instrumentData.AreExchangeDataPublic)
                {
                    return null;
                }
                return _instrumentData.Exchange;
            }
        }

        public DateTime LastTradingDate
        {
            get
            {
                // DateTime.MinValue is the no-date value when data is missing or invalid, the same
                // value IsFieldValid treats as unset for other dates.
                return _instrumentData != null && _instrumentData.IsValid ? _instrumentData.LastTradingDate : DateTime.MinValue;
            }
        }

        public int DisplayDecimals
        {
            get
            {
                int decimals = 0;
                if (InstrumentData != null)
                {
                    // DMA equity rows use ShareDecimals and every other case uses Decimals; for
                    // example, an Equity row with IsDmaAccount false uses Decimals, and a null
                    // InstrumentData yields 0.
                    decimals = IsDmaAccount && InstrumentData.Type == InstrumentTypes.Equity ?
                        InstrumentData.ShareDecimals : InstrumentData.Decimals;
                }

                return decimals;
            }
        }

        /// <summary>
        /// Fields with no case fall through to false. Ask and Bid test only for NaN, so -1 counts
        /// as valid for them, unlike Open or Volume, which go through IsValidValue.
        /// </summary>
        public virtual bool IsFieldValid(PriceFeedField priceFeedField)
        {
            switch (priceFeedField)
            {
                case PriceFeedField.High:
                    return InstrumentPrice.High.IsValid;

                case PriceFeedField.Low:
                    return InstrumentPrice.Low.IsValid;

                case PriceFeedField.Ask:   
                    return !double.IsNaN(InstrumentPrice.Ask.Value);

                case PriceFeedField.Bid:
                    return !double.IsNaN(InstrumentPrice.Bid.Value);

                case PriceFeedField.Open:
                    return IsValidValue(InstrumentPrice.Open);

                case PriceFeedField.OpenInterest:
                    return IsValidValue(InstrumentPrice.OpenInterest);

                case PriceFeedField.PercentChanged:
                    // Warning: This seems backwards but is for backwards compatability (must be corrected when mits support is added)
                    // If the InstrumentData is null then it is valid
                    if (InstrumentData != null && InstrumentData.Type == InstrumentTypes.Currency)
                        return false;
                    // A -1 percent change is accepted only when NetChange is a real value other
                    // than -1; e.g. PercentChanged -1 with NetChange 0.25 is valid, while both at
                    // -1 is not.
                    if (Double.IsNaN(InstrumentPrice.PercentChanged))
                        return false;
                    if (InstrumentPrice.PercentChanged == -1)
                    {
                        if (Double.IsNaN(InstrumentPrice.NetChange))
                            return false;
                        if (InstrumentPrice.NetChange == -1)
                            return false;
                    }
                    return true;

                case PriceFeedField.NetChange:
                    // Warning: This seems backwards but is for backwards compatability (must be corrected when mits support is added)
                    // If the InstrumentData is null then it is valid
                    if (InstrumentData != null && InstrumentData.Type == InstrumentTypes.Currency)
                        return false;
                    // Mirror of the PercentChanged rule with the two fields swapped: NetChange -1
                    // is kept only if PercentChanged is neither NaN nor -1.
                    if (Double.IsNaN(InstrumentPrice.NetChange))
                        return false;
                    if (InstrumentPrice.NetChange == -1)
                    {
                        if (Double.IsNaN(InstrumentPrice.PercentChanged))
                            return false;
                        if (InstrumentPrice.PercentChanged == -1)
                            return false;
                    }
                    return true;

                case PriceFeedField.Volume:
                    // Volume needs a present value and known instrument data, and is hidden for
                    // Forex; unlike the change fields, a null InstrumentData makes it invalid
                    // here.
                    if (!IsValidValue(InstrumentPrice.Volume))
                        return false;
                    if (InstrumentData == null)
                        return false;
                    return InstrumentData.Type != InstrumentTypes.Forex;

                case PriceFeedField.LastPrice:
                    if (!InstrumentPrice.LastPrice.IsValid)
                        return false;
                    if (InstrumentData == null)
                        return false;
                    // Forex and Index rows never show a last price, even when the feed supplies a
                    // valid one.
                    if (InstrumentData.Type == InstrumentTypes.Forex || InstrumentData.Type == InstrumentTypes.Index)
                        return false;
                    return true;

                case PriceFeedField.Box:
                    // Type is tested as a bit set, so any type sharing a bit with Future, Option
                    // or Bond passes, and a type with none of those bits is refused before the
                    // boxed price is looked at.
                    if (InstrumentData == null || (InstrumentData.Type & (InstrumentTypes.Future | InstrumentTypes.Option | InstrumentTypes.Bond)) == 0)
                        return false;
                    return InstrumentPrice.BoxedPrice.IsValid;

                case PriceFeedField.LastClose:
                    return !double.IsNaN(InstrumentPrice.LastClose);

                case PriceFeedField.LastUpdated:
                    // Requires a set timestamp and non-Currency instrument data; a null
                    // InstrumentData makes it invalid.
                    return InstrumentPrice.LastUpdated != DateTime.MinValue &&
                           InstrumentData != null && InstrumentData.Type != InstrumentTypes.Currency;

                case PriceFeedField.LastPriceTime:
                    if (InstrumentPrice.LastPriceUpdated == DateTime.MinValue)
                        return false;
                    if (InstrumentData == null)
                        return false;
                    return InstrumentData.Type != InstrumentTypes.Forex && InstrumentData.Type != InstrumentTypes.Index;

                case PriceFeedField.BidSize:
                    return !double.IsNaN(InstrumentPrice.BidSize);

                case PriceFeedField.AskSize:
                    return !double.IsNaN(InstrumentPrice.AskSize);

                case PriceFeedField.Coupon:
                    // Coupon validity is decided by whether a notice date is set, not by any
                    // coupon value.
                    return InstrumentData != null && InstrumentData.NoticeDate != DateTime.MinValue;

                case PriceFeedField.BidYield:
                    return IsValidValue(InstrumentPrice.BidYield);

                case PriceFeedField.AskYield:
                    return IsValidValue(InstrumentPrice.AskYield);

                case PriceFeedField.Delay:
                    return IsValidValue(InstrumentPrice.Delay);

                case PriceFeedField.Mid:
                    return InstrumentPrice.Mid.IsValid;

                case PriceFeedField.ForwardDate:
                    // Reading ContractParameters here creates an empty instance if none was set,
                    // so the result then depends on that default ForwardDate.
                    return ContractParameters.ForwardDate.IsValid;

                case PriceFeedField.ExpirationDate:
                    return InstrumentData != null && InstrumentData.ExpiryDate != DateTime.MinValue;

                case PriceFeedField.VolatilityBid:
                    return !double.IsNaN(InstrumentPrice.VolatilityBid);

                case PriceFeedField.VolatilityAsk:
                    return !double.IsNaN(InstrumentPrice.VolatilityAsk);

                case PriceFeedField.VolatilityMid:
                    return !double.IsNaN(InstrumentPrice.VolatilityMid);

                case PriceFeedField.Delta:
                    return !double.IsNaN(InstrumentPrice.Delta);

                case PriceFeedField.Gamma:
                    return !double.IsNaN(InstrumentPrice.Gamma);

                case PriceFeedField.Vega:
                    return !double.IsNaN(InstrumentPrice.Vega);

                case PriceFeedField.Rho:
                    return !double.IsNaN(InstrumentPrice.Rho);

                case PriceFeedField.Theta:
                    return !double.IsNaN(InstrumentPrice.Theta);
            }
            // Any field without a case is reported invalid.
            return false;
        }

        /// <summary>
        /// Same rules as the PriceFeedField overload; LastPriceUpdated here checks the same
        /// timestamp as LastPriceTime there.
        /// </summary>
        public virtual bool IsFieldValid(TradeFeedField tradeFeedField)
        {
            switch (tradeFeedField)
            {
                case TradeFeedField.High:
                    return InstrumentPrice.High.IsValid;

                case TradeFeedField.Low:
                    return InstrumentPrice.Low.IsValid;

                case TradeFeedField.Ask:
                    return !double.IsNaN(InstrumentPrice.Ask.Value);

                case TradeFeedField.Bid:
                    return !double.IsNaN(InstrumentPrice.Bid.Value);

                case TradeFeedField.Open:
                    return IsValidValue(InstrumentPrice.Open);

                case TradeFeedField.OpenInterest:
                    return IsValidValue(InstrumentPrice.OpenInterest);

                case TradeFeedField.PercentChanged:
                    // Warning: This seems backwards but is for backwards compatability (must be corrected when mits support is added)
                    // If the InstrumentData is null then it is valid
                    if (InstrumentData != null && InstrumentData.Type == InstrumentTypes.Currency)
                        return false;
                    if (Double.IsNaN(InstrumentPrice.PercentChanged))
                        return false;
                    if (InstrumentPrice.PercentChanged == -1)
                    {
                        if (Double.IsNaN(InstrumentPrice.NetChange))
                            return false;
                        if (InstrumentPrice.NetChange == -1)
                            return false;
                    }
                    return true;

                case TradeFeedField.NetChange:
                    // Warning: This seems backwards but is for backwards compatability (must be corrected when mits support is added)
                    // If the InstrumentData is null then it is valid
                    if (InstrumentData != null && InstrumentData.Type == InstrumentTypes.Currency)
                        return false;
                    if (Double.IsNaN(InstrumentPrice.NetChange))
                        return false;
                    if (InstrumentPrice.NetChange == -1)
                    {
                        if (Double.IsNaN(InstrumentPrice.PercentChanged))
                            return false;
                        if (InstrumentPrice.PercentChanged == -1)
                            return false;
                    }
                    return true;

                case TradeFeedField.Volume: 
                    if (!IsValidValue(InstrumentPrice.Volume))
                        return false;
                    if (InstrumentData == null)
                        return false;
                    return InstrumentData.Type != InstrumentTypes.Forex;

                case TradeFeedField.LastPrice:
                    if (!InstrumentPrice.LastPrice.IsValid)
                        return false;
                    if (InstrumentData == null)
                        return false;
                    if (InstrumentData.Type == InstrumentTypes.Forex || InstrumentData.Type == InstrumentTypes.Index)
                        return false;
                    return true;

                case TradeFeedField.Box:
                    if (InstrumentData == null || (InstrumentData.Type & (InstrumentTypes.Future | InstrumentTypes.Option | InstrumentTypes.Bond)) == 0)
                        return false;
                    return InstrumentPrice.BoxedPrice.IsValid;

                case TradeFeedField.LastClose:
                    return !double.IsNaN(InstrumentPrice.LastClose);

                case TradeFeedField.LastUpdated:
                    return InstrumentPrice.LastUpdated != DateTime.MinValue &&
                           InstrumentData != null && InstrumentData.Type != InstrumentTypes.Currency;

                case TradeFeedField.LastPriceUpdated:
                    if (InstrumentPrice.LastPriceUpdated == DateTime.MinValue)
                        return false;
                    if (InstrumentData == null)
                        return false;
                    return InstrumentData.Type != InstrumentTypes.Forex && InstrumentData.Type != InstrumentTypes.Index;

                case TradeFeedField.BidSize:
                    return !double.IsNaN(InstrumentPrice.BidSize);

                case TradeFeedField.AskSize:
                    return !double.IsNaN(InstrumentPrice.AskSize);

                case TradeFeedField.Coupon:
                    return InstrumentData != null && InstrumentData.NoticeDate != DateTime.MinValue;

                case TradeFeedField.BidYield:
                    return IsValidValue(InstrumentPrice.BidYield);

                case TradeFeedField.AskYield:
                    return IsValidValue(InstrumentPrice.AskYield);

                case TradeFeedField.Delay:
                    return IsValidValue(InstrumentPrice.Delay);

                case TradeFeedField.Mid:
                    return InstrumentPrice.Mid.IsValid;

                case TradeFeedField.ForwardDate:
                    return ContractParameters.ForwardDate.IsValid;

                case TradeFeedField.ExpirationDate:
                    return InstrumentData != null && InstrumentData.ExpiryDate != DateTime.MinValue;

                case TradeFeedField.VolatilityBid:
                    return !double.IsNaN(InstrumentPrice.VolatilityBid);

                case TradeFeedField.VolatilityAsk:
                    return !double.IsNaN(InstrumentPrice.VolatilityAsk);

                // Volatility has no value of its own and is read from VolatilityMid.
                case TradeFeedField.VolatilityMid:
                case TradeFeedField.Volatility:
                    return !double.IsNaN(InstrumentPrice.VolatilityMid);

                case TradeFeedField.Delta:
                // Option-leg Greeks read the same row-level values as the plain Greeks, here and
                // in the four cases below.
                case TradeFeedField.OptLeg_Delta:
                    return !double.IsNaN(InstrumentPrice.Delta);

                case TradeFeedField.Gamma:
                case TradeFeedField.OptLeg_Gamma:
                    return !double.IsNaN(InstrumentPrice.Gamma);

                case TradeFeedField.Vega:
                case TradeFeedField.OptLeg_Vega:
                    return !double.IsNaN(InstrumentPrice.Vega);

                case TradeFeedField.Rho:
                case TradeFeedField.OptLeg_Rho:
                    return !double.IsNaN(InstrumentPrice.Rho);

                case TradeFeedField.Theta:
                case TradeFeedField.OptLeg_Theta:
                    return !double.IsNaN(InstrumentPrice.Theta);
                   
            }
            return false;
        }

        /// <summary>
        /// Treats -1 like NaN as a missing value; e.g. Open = -1 is invalid, while Open = 0 is
        /// valid.
        /// </summary>
        protected bool IsValidValue(double value)
        {
            return !Double.IsNaN(value) && value != -1;
        }

        #endregion
    }
}
