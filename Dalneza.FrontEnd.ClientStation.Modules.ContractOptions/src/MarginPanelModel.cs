/*
 * Keeps the margin figures the option trade area shows for a buy and a sell of the trade logic's
 * amount. RequestUpdateMargin asks the margin service for a refresh and then blocks further
 * requests. The service calls MarginInfoUpdated back, which reads the figures, turns the totals
 * after the trade into changes from the current margin, and marks the figures available. Any trade
 * state change clears them again. NaN marks a missing figure throughout. Only
 * IsMarginInfoAvailable, CanRefresh, IsCollapsed and IsVisible raise change notifications, so
 * views reread the figures when IsMarginInfoAvailable changes.
 */
using System;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// The margin panel's data for an option trade area: the margin a buy and a sell of the trade
    /// logic's amount would add, asked from the margin service for the trade logic's account.
    /// </summary>
    public class MarginPanelModel : NotifyPropertyChangedBase, IMarginPanelModel
    {
        private readonly ContractOptionsTradeLogic _tradeLogic;
        private readonly IMarginInfo _marginInfo;
        private bool _isCollapsed;
        private bool _isMarginInfoAvailable;
        private bool _isVisible = true;
        private bool _canRefresh = true;

        public MarginPanelModel(ContractOptionsTradeLogic tradeLogic, IMarginInfo marginInfo, bool isCollapsed)
        {
            _tradeLogic = tradeLogic;
            _marginInfo = marginInfo;
            _isCollapsed = isCollapsed;
            // Subscribed for the model's lifetime and detached in Dispose; ClearMarginFields then
            // starts every figure at NaN.
            _tradeLogic.TradeStateUpdated += TradeLogicTradeStateUpdated;
            ClearMarginFields();
        }

        public string BaseCurrency { get; private set; }
        public double InitialMarginChangeBuy { get; private set; }
        public double InitialMarginChangeSell { get; private set; }
        public double MaintenanceMarginChangeBuy { get; private set; }
        public double MaintenanceMarginChangeSell { get; private set; }
        public double InitialNetFreeBalance { get; private set; }
        public PriceValidity MarginAskPriceValidity { get; private set; }
        public PriceValidity MarginBidPriceValidity { get; private set; }
        /// <summary>
        /// Both sides are always shown for options, whatever the trade logic holds.
        /// </summary>
        public bool ShowBuyMargin { get { return true; } }
        public bool ShowSellMargin { get { return true; } }

        /// <summary>A request waits for the margin service's answer before the next one.</summary>
        public bool CanRefresh
        {
            // False while a request waits for its answer, and also whenever the amount is zero or
            // negative.
            get { return _canRefresh && _tradeLogic.Amount > 0; }
        }

        public bool IsMarginInfoAvailable
        {
            get { return _isMarginInfoAvailable; }
            private set
            {
                _isMarginInfoAvailable = value;
                OnPropertyChanged("IsMarginInfoAvailable");
            }
        }

        public bool IsMarginInfoValid
        {
            // Only the initial buy change is tested, because one successful answer sets all
            // figures together and a missing current figure leaves them NaN.
            get { return IsMarginInfoAvailable && !double.IsNaN(InitialMarginChangeBuy); }
        }

        public bool IsCollapsed
        {
            get { return _isCollapsed; }
            set
            {
                if (_isCollapsed == value) return;
                _isCollapsed = value;
                OnPropertyChanged("IsCollapsed");
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible == value) return;
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public void RequestUpdateMargin()
        {
            var account = _tradeLogic.AccountObject;
            // Any missing precondition, including a request that is still pending, clears the
            // shown figures instead of asking the service.
            if (!CanRefresh || account == null || _tradeLogic.Instrument == null || !_tradeLogic.Instrument.IsValid)
            {
                ClearMarginFields();
                return;
            }

            // The validities are taken from the dealer price types at request time, so they
            // describe the prices sent with this request.
            MarginBidPriceValidity = PriceAid.PriceTypeToPriceValidity(_tradeLogic.DealerBidPriceType);
            MarginAskPriceValidity = PriceAid.PriceTypeToPriceValidity(_tradeLogic.DealerAskPriceType);
            // A true result means the request went out and MarginInfoUpdated will follow;
            // refreshing stays blocked until then.
            if (_marginInfo.RefreshMarginInformation(account.ClientId, account.AccountId, _tradeLogic.Instrument, new ContractParameters(), BuySellType.Undefined,
                    _tradeLogic.Amount, _tradeLogic.DealerBidPrice, _tradeLogic.DealerAskPrice, MarginInfoUpdated))
            {
                _canRefresh = false;
                OnPropertyChanged("CanRefresh");
            }
        }

        private void TradeLogicTradeStateUpdated(object sender, EventArgs e)
        {
            // A new amount, instrument or account makes the shown figures stale.
            if (IsMarginInfoAvailable)
            {
                ClearMarginFields();
            }
        }

        private void MarginInfoUpdated(object sender, MarginInfoEventArgs e)
        {
            var account = _tradeLogic.AccountObject;
            // Refreshing is re-enabled before any early return, so a lost account or instrument
            // still leaves the panel able to ask again.
            _canRefresh = true;
            if (account == null || _tradeLogic.Instrument == null)
            {
                return;
            }

            int errorBid, errorAsk;
            string currency;
            // The same parameters as the request are passed again, so the returned figures match
            // the trade the request described.
            var list = _marginInfo.GetMarginInfo(account.ClientId, account.AccountId, _tradeLogic.Instrument, new ContractParameters(), BuySellType.Undefined,
                _tradeLogic.Amount, _tradeLogic.DealerBidPrice, _tradeLogic.DealerAskPrice, OpenCloseType.Open, true, out errorBid, out errorAsk, out currency);
            // The answer is dropped only when both sides report an error; one failing side still
            // shows the other side's figures.
            if (list == null || (errorBid != 0 && errorAsk != 0))
            {
                ClearMarginFields();
                return;
            }

            // The current totals start as NaN, so when the answer omits them the subtraction below
            // turns the changes into NaN instead of leaving totals shown as changes.
            double current = double.NaN, currentMaintenance = double.NaN;
            foreach (MarginInfoData data in list)
            {
                switch (data.Field)
                {
                    case MarginInfoType.InitialCurrentMarginRequired: current = data.Value; break;
                    case MarginInfoType.InitialBuyImpactMarginRequired: InitialMarginChangeBuy = data.Value; break;
                    case MarginInfoType.InitialSellmpactMarginRequired: InitialMarginChangeSell = data.Value; break;
                    case MarginInfoType.MaintenanceCurrentMarginRequired: currentMaintenance = data.Value; break;
                    case MarginInfoType.MaintenanceBuyImpactMarginRequired: MaintenanceMarginChangeBuy = data.Value; break;
                    case MarginInfoType.MaintenanceSellImpactMarginRequired: MaintenanceMarginChangeSell = data.Value; break;
                    case MarginInfoType.InitialNetFreeBalance: InitialNetFreeBalance = data.Value; break;
                }
            }

            // The service tells the margin after the trade; the panel shows the change from now.
            InitialMarginChangeBuy -= current;
            // With a current initial margin of 1000 and a buy impact total of 1250, the buy change
            // becomes 250.
            InitialMarginChangeSell -= current;
            MaintenanceMarginChangeBuy -= currentMaintenance;
            MaintenanceMarginChangeSell -= currentMaintenance;
            BaseCurrency = currency;
            // Set last so that listeners reacting to this notification read the completed figures
            // and currency.
            IsMarginInfoAvailable = true;
        }

        private void ClearMarginFields()
        {
            // NaN is the value that means no figure, and IsMarginInfoValid relies on it.
            InitialMarginChangeBuy = InitialMarginChangeSell = MaintenanceMarginChangeBuy = MaintenanceMarginChangeSell = InitialNetFreeBalance = double.NaN;
            BaseCurrency = string.Empty;
            _canRefresh = true;
            IsMarginInfoAvailable = false;
        }

        public void Dispose()
        {
            _tradeLogic.TradeStateUpdated -= TradeLogicTradeStateUpdated;
            // Also drops any service subscriptions made for this model, so a late answer no longer
            // reaches it.
            _marginInfo.UnsubscribeAll(this);
        }
    }
}
