/*
 * Turns the state of a ContractOptionsTradeLogic into display values for the option information
 * panel. It listens to three trade logic events. A PriceType change or a trade data update
 * recomputes the instrument summaries, and trade feed updates set only the open interest. The
 * panel visible and collapsed flags are kept in the module properties rather than in fields. Every
 * setter raises PropertyChanged only when the value actually changes.
 */
using System;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public class OptionInformationAreaViewModel : NotifyPropertyChangedBase
    {
        string _boxedPrice;
        string _exerciseStyle;
        DateTime _expiryDate;
        DateTime _lastTradingDate;
        string _openInterest;
        string _settlementStyle;

        readonly ContractOptionsTradeLogic _tradeLogic;
        readonly IProvideAdvancedModuleProperties _moduleProperties;

        /// <summary>
        /// Fills the summaries at once from the trade logic's current state, so the view has values
        /// before any event arrives.
        /// </summary>
        public OptionInformationAreaViewModel(ContractOptionsTradeLogic tradeLogic, IProvideAdvancedModuleProperties moduleProperties)
        {
            _tradeLogic = tradeLogic;
            _moduleProperties = moduleProperties;
            _tradeLogic.PropertyChanged += TradeLogic_PropertyChanged;
            _tradeLogic.TradeDataUpdated += TradeLogic_TradeDataUpdated;
            _tradeLogic.TradeFeedUpdate += TradeLogic_TradeFeedUpdate;
            UpdateSummaries();
        }

        /// <summary>
        /// Stored in the module properties. The equality guard means writing the current value
        /// raises nothing, so when the view writes back a value it already shows, the update ends
        /// there.
        /// </summary>
        public bool PanelInformationVisible
        {
            get => _moduleProperties.PanelInformationVisible;
            set
            {
                if (_moduleProperties.PanelInformationVisible == value)
                {
                    return;
                }

                _moduleProperties.PanelInformationVisible = value;
                OnPropertyChanged(nameof(PanelInformationVisible));
            }
        }

        public bool PanelInformationCollapsed
        {
            get => _moduleProperties.PanelInformationCollapsed;
            set
            {
                if (_moduleProperties.PanelInformationCollapsed == value)
                {
                    return;
                }

                _moduleProperties.PanelInformationCollapsed = value;
                OnPropertyChanged(nameof(PanelInformationCollapsed));
            }
        }

        public string OpenInterest
        {
            get => _openInterest;
            private set
            {
                if (_openInterest == value)
                {
                    return;
                }
                _openInterest = value;
                OnPropertyChanged(nameof(OpenInterest));
            }
        }

        public DateTime LastTradingDate
        {
            get => _lastTradingDate;
            private set
            {
                if (_lastTradingDate == value)
                {
                    return;
                }
                _lastTradingDate = value;
                OnPropertyChanged(nameof(LastTradingDate));
            }
        }

        public DateTime ExpiryDate
        {
            get => _expiryDate;
            private set
            {
                if (_expiryDate == value)
                {
                    return;
                }
                _expiryDate = value;
                OnPropertyChanged(nameof(ExpiryDate));
            }
        }

        public string ExerciseStyle
        {
            get => _exerciseStyle;
            private set
            {
                if (_exerciseStyle == value)
                {
                    return;
                }
                _exerciseStyle = value;
                OnPropertyChanged(nameof(ExerciseStyle));
            }
        }

        public string SettlementStyle
        {
            get => _settlementStyle;
            private set
            {
                if (_settlementStyle == value)
                {
                    return;
                }
                _settlementStyle = value;
                OnPropertyChanged(nameof(SettlementStyle));
            }
        }

        public string BoxedPrice
        {
            get => _boxedPrice;
            private set
            {
                if (_boxedPrice == value)
                {
                    return;
                }
                _boxedPrice = value;
                OnPropertyChanged(nameof(BoxedPrice));
            }
        }

        void TradeLogic_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                case "PriceType":
                    UpdateSummaries();
                    break;
            }
        }

        void TradeLogic_TradeDataUpdated(object sender, EventArgs e)
        {
            UpdateSummaries();
        }

        /// <summary>
        /// Open interest changes only when the feed carries that field and the trade data is valid.
        /// An invalid, NaN or infinite value shows as empty. For example, a feed value of 1500 is
        /// formatted by Formatting.FormatAmount, while NaN gives an empty string.
        /// </summary>
        void TradeLogic_TradeFeedUpdate(object sender, TradeFeedUpdateEventArgs e)
        {
            if (e.GetFieldData(TradeFeedField.OpenInterest, out var fieldData) && _tradeLogic.IsTradeDataValid)
            {
                OpenInterest = fieldData.IsValid && !double.IsNaN(fieldData.Value) && !double.IsInfinity(fieldData.Value)
                    ? Formatting.FormatAmount(fieldData.Value)
                    : string.Empty;
            }
        }

        /// <summary>
        /// Open interest is not read from the instrument here. It is cleared when the trade data is
        /// invalid and otherwise keeps the last feed value.
        /// </summary>
        void UpdateSummaries()
        {
            if (_tradeLogic.Instrument != null && _tradeLogic.Instrument.IsValid)
            {
                LastTradingDate = _tradeLogic.Instrument.LastTradingDate;
                ExpiryDate = _tradeLogic.Instrument.ExpiryDate;
                ExerciseStyle = _tradeLogic.Instrument.ExerciseStyle.GetString();
                SettlementStyle = _tradeLogic.Instrument.SettlementStyle.GetString();
                // The price validity passed to the formatter comes from the last traded price
                // type, which is derived from the dealer bid and ask price types.
                BoxedPrice = Formatting.FormatMarketPrice(_tradeLogic.BoxedPrice, _tradeLogic.Instrument, false,
                    PriceAid.PriceTypeToPriceValidity(TradeHelper.GetLastTradedPriceType(_tradeLogic.DealerBidPriceType, _tradeLogic.DealerAskPriceType)));

                if (!_tradeLogic.IsTradeDataValid)
                {
                    OpenInterest = string.Empty;
                }
            }
            else
            {
                // A null or invalid instrument clears every summary.
                ResetSummaries();
            }
        }

        void ResetSummaries()
        {
            // DateTime.MinValue serves as "no date". Resetting can raise PropertyChanged for each
            // field that held a value.
            LastTradingDate = DateTime.MinValue;
            ExpiryDate = DateTime.MinValue;
            ExerciseStyle = string.Empty;
            SettlementStyle = string.Empty;
            BoxedPrice = string.Empty;
            OpenInterest = string.Empty;
        }
    }
}
