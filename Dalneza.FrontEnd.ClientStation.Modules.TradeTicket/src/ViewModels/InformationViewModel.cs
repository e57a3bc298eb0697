/*
 * Turns the raw prices, dates, amounts and flags of an IInformationModel into display strings and
 * visibility flags for a trade ticket's information panel. The constructor subscribes to three
 * model events: ModelPropertyChanged sends each changed property name to a narrow Update method,
 * while instrument, price-data and locale changes run PopulateAll to rebuild everything. Each
 * Update method reads the model, formats through the injected IFormatting or the UI helpers, and
 * assigns a private setter that raises a notification only when the text really changes. Summary
 * is built from strings other updates have already produced, so the order of those calls matters.
 * Dispose detaches the three handlers.
 */
using System;
using System.ComponentModel;
using System.Text;
using Dalneza.FrontEnd.ClientStation.Modules.Helpers;
using Dalneza.FrontEnd.ClientStation.Modules.Model;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    /// <summary>
    /// The view model for the information panel
    /// </summary>
    public class InformationViewModel : ViewModelBase, IInformationViewModel, IDisposable
    {
        /// <summary>
        /// Placeholder text for a missing value. Non-positive costs, borrowing costs and
        /// cost-if-filled use it, as do NaN premiums, breakevens and return figures. SlashSeparate
        /// also uses it to fill an empty side, so a missing value shows as a dash rather than a
        /// blank gap.
        /// </summary>
        private readonly string DefaultValue = "-";

        /// <summary>
        /// Convenience overload that supplies a FormattingMonoState and a DefaultInstrumentLookUp.
        /// All of the real setup happens in the three-argument constructor.
        /// </summary>
        public InformationViewModel(IInformationModel model) : this(model, new FormattingMonoState(), new DefaultInstrumentLookUp()) { }

        /// <summary>
        /// Only model and formatting are null-checked. The instrument lookup is used only by
        /// UpdateUnderlyingInstrument and UpdateSwapAndSpot, and both of them first check that the
        /// model has an instrument.
        /// </summary>
        public InformationViewModel(IInformationModel model, IFormatting formatting, IProvideInstrumentLookUp instrumentLookUp)
        {
            if (model == null)
                throw new ArgumentNullException("model");
            if (formatting == null)
                throw new ArgumentNullException("formatting");

            this._formatting = formatting;
            this._instrumentLookUp = instrumentLookUp;
            this._model = model;

            // The handlers are attached before any initial state is read. The constructor only
            // sets visibility, labels and the cost tooltip, so every value string stays null until
            // the model raises Instrument, PriceData or LocaleChanged, each of which runs
            // PopulateAll. Dispose must remove exactly these three subscriptions.
            this._model.PropertyChanged += this.ModelPropertyChanged;
            this._model.LocaleChanged += this.ModelLocaleChanged;
            this._model.TradeDataUpdated += this.ModelTradeDataUpdated;

            this.SetVisibility();
            this.UpdateLabels();
            this.SetCostsTooltip();
        }

        #region Properties

        /// <summary>
        /// Hides the base IsVisible with new, and pushes every accepted value into
        /// model.RequireTradeFeed. The second half of the condition also fires when the value
        /// equals the field but the model flag has drifted, which re-syncs the model and re-raises.
        /// Example: the field is true, RequireTradeFeed is false, and the value is true;
        /// RequireTradeFeed becomes true and IsVisible is raised again.
        /// </summary>
        public new bool IsVisible
        {
            get { return this._isVisible; }
            private set
            {
                if (this._isVisible != value || this._isVisible != this._model.RequireTradeFeed)
                {
                    this._isVisible = value;
                    this._model.RequireTradeFeed = this._isVisible;
                    this.OnPropertyChanged("IsVisible");
                }
            }
        }

        /// <summary>
        /// Two-way link to the panel's collapsed state. A view writing through this setter updates
        /// model.InformationPanelCollapsed, and SetVisibility reads the same model flag back when
        /// the instrument changes. Assigning the current value does nothing.
        /// </summary>
        public bool IsCollapsed
        {
            get { return this._isCollapsed; }
            set
            {
                if (this._isCollapsed != value)
                {
                    this._isCollapsed = value;
                    this._model.InformationPanelCollapsed = value;
                    this.OnPropertyChanged("IsCollapsed");
                }
            }
        }
        /// <summary>
        /// These public names are passed to OnPropertyChanged, and some are also case labels in
        /// ModelPropertyChanged, such as LastPriceProperty and ExpiryDateProperty. A model property
        /// and the view model property that share one of those names must keep matching spellings.
        /// </summary>
        public const string LastTradingDateProperty = "LastTradingDate";
        public const string ExpiryDateProperty = "ExpiryDate";
        public const string NoticeDateProperty = "NoticeDate";
        public const string LotSizeProperty = "LotSize";
        public const string LastPriceProperty = "LastPrice";
        public const string LastTradedToolTipProperty = "LastTradedToolTip";
        public const string UnderlyingInstrumentProperty = "UnderlyingInstrument";
        public const string ContractSizeProperty = "ContractSize";
        public const string LastTradingDateToolTipProperty = "LastTradingDateToolTip";
        public const string ExpiryDateToolTipProperty = "ExpiryDateToolTip";
        public const string NoticeDateToolTipProperty = "NoticeDateToolTip";
        public const string DayHighBidVisibleProperty = "DayHighBidVisible";
        public const string DayLowAskVisibleProperty = "DayLowAskVisible";
        public const string LastTradedVisibleProperty = "LastTradedVisible";
        public const string PercentChangeVisibleProperty = "PercentChangeVisible";
        public const string LastTradingDateVisibleProperty = "LastTradingDateVisible";
        public const string ExpiryDateVisibleProperty = "ExpiryDateVisible";
        public const string NoticeDateVisibleProperty = "NoticeDateVisible";
        public const string LotSizeVisibleProperty = "LotSizeVisible";
        public const string OpenInterestVisibleProperty = "OpenInterestVisible";
        public const string ExerciseStyleVisibleProperty = "ExerciseStyleVisible";
        public const string SettlementStyleVisibleProperty = "SettlementStyleVisible";
        public const string EstimatedCfdPriceVisibleProperty = "EstimatedCfdPriceVisible";
        public const string UnderlyingInstrumentVisibleProperty = "UnderlyingInstrumentVisible";
        public const string ContractSizeVisibleProperty = "ContractSizeVisible";
        /// <summary>
        /// Internal notification names. BidAskProperty, NetPositionProperty and NetOrdersProperty
        /// also match model property names in ModelPropertyChanged, so a model change named
        /// "BidAsk" triggers UpdateBidAsk. ShowCostLabelAsLinkTextProperty holds the name of the
        /// ShowCostLabelAsLink property itself.
        /// </summary>
        internal const string CostBuyProperty = "CostBuy";
        internal const string CostSellProperty = "CostSell";
        internal const string CostIfFilledProperty = "CostIfFilled";
        internal const string CostSingleSpotProperty = "CostSingleSpot";
        internal const string BuyInterestProperty = "BuyInterest";
        internal const string SellInterestProperty = "SellInterest";
        internal const string SingleSpotInterestProperty = "SingleSpotInterest";
        internal const string NetPositionAmountProperty = "NetPositionAmount";
        internal const string NominalOrderValueProperty = "NominalOrderValue";
        internal const string NominalValueAskProperty = "NominalValueAsk";
        internal const string NominalValueBidProperty = "NominalValueBid";
        internal const string NominalValueSingleSpotProperty = "NominalValueSingleSpot";
        internal const string OrderInterestProperty = "OrderInterest";
        internal const string EstimatedCfdPriceProperty = "EstimatedCfdPrice";
        internal const string SummaryProperty = "Summary";
        internal const string ValueDateProperty = "ValueDate";
        internal const string SellBorrowingCostProperty = "SellBorrowingCost";
        internal const string OrderBorrowingCostProperty = "OrderBorrowingCost";
        internal const string BidAskLabelTextProperty = "BidAskLabelText";
        internal const string PremiumLabelTextProperty = "PremiumLabelText";
        internal const string CostsLabelTextProperty = "CostsLabelText";
        internal const string ShowCostLabelAsLinkTextProperty = "ShowCostLabelAsLink";
        internal const string NominalValueLabelTextProperty = "NominalValueLabelText";
        internal const string InterestLabelTextProperty = "InterestLabelText";
        internal const string BorrowingCostLabelTextProperty = "BorrowingCostLabelText";
        internal const string BidAskProperty = "BidAsk";
        internal const string BidAskTooltipTextProperty = "BidAskTooltipText";
        internal const string NetPositionProperty = "NetPosition";
        internal const string NetOrdersProperty = "NetOrders";
        internal const string CostsVisibleProperty = "CostsVisible";
        internal const string BorrowingCostVisibleProperty = "BorrowingCostVisible";
        #region Backing fields

        /// <summary>
        /// The model is the only source of displayed data, the formatting service turns numbers and
        /// dates into text, and the lookup resolves related instruments. All three are assigned
        /// once in the constructor.
        /// </summary>
        private readonly IInformationModel _model;
        private readonly IFormatting _formatting;
        private readonly IProvideInstrumentLookUp _instrumentLookUp;
        /// <summary>
        /// Local copies of the model's panel flags, written through IsVisible and IsCollapsed so
        /// that changes are announced.
        /// </summary>
        private bool _isVisible;
        private bool _isCollapsed;
        /// <summary>
        /// The string fields hold text that is already formatted. Each is null until its first
        /// update. An empty string means the value has nothing to show, as opposed to DefaultValue,
        /// which shows a dash.
        /// </summary>
        private string _openInterest;
        private string _exerciseStyle;
        private string _settlmentStyle;

        private string _dayHighBid;
        private string _dayHighBidToolTip;
        private string _dayLowAsk;
        private string _dayLowAskToolTip;
        private string _lastPrice;
        private string _lastTradedToolTip;
        private string _percentChange;
        private string _expiryDate;
        private string _lastTradingDate;
        private string _noticeDate;
        private string _lotSize;
        private string _lastTradingDateToolTip;
        private string _expiryDateToolTip;
        private string _noticeDateToolTip;
        /// <summary>
        /// Row visibility flags. UpdateVisibilityProperties copies each of them from the matching
        /// Show flag on the model.
        /// </summary>
        private bool _dayHighBidVisible;
        private bool _dayLowAskVisible;
        private bool _lastTradedVisible;
        private bool _percentChangeVisible;
        private bool _lastTradingDateVisible;
        private bool _expiryDateVisible;
        private bool _noticeDateVisible;
        private bool _lotSizeVisible;
        private bool _openInterestVisible;
        private bool _settlementStyleVisible;
        private bool _exerciseStyleVisible;
        private bool _underlyingInstrumentVisible;
        private bool _contractSizeVisible;

        /// <summary>
        /// Money and interest text. UpdateCosts sets the cost fields to DefaultValue when the model
        /// amount is not positive and an instrument is present, and to an empty string when there
        /// is no instrument.
        /// </summary>
        private string _costIfFilled;
        private string _nominalOrderValue;
        private string _nominalValueBid;
        private string _nominalValueAsk;
        private string _nominalValueSingleSpot;
        private string _costSell;
        private string _costBuy;
        private string _costSingleSpot;
        private string _sellInterest;
        private string _buyInterest;
        private string _singleSpotInterest;
        private string _orderInterest;
        private string _sellBorrowingCost;
        private string _orderBorrowingCost;
        private string _summary;
        private string _valueDate;
        private string _bidAsk;
        private string _bidAskTooltipText;
        private string _netPosition;
        /// <summary>
        /// Numeric counterpart of the net position text. It is set to the position's Overall value,
        /// or to 0 when the model has no net position.
        /// </summary>
        private double _netPositionAmount;
        private string _netOrders;
        private string _estimatedCfdPrice;
        private bool _borrowingCostVisible;
        private bool _estimatedCfdPriceVisible;
        private bool _costsVisible;
        private string _bidAskLabelText;
        private string _premiumLabelText;
        private string _costsLabelText;
        private bool _showCostLabelAsLink;
        private string _nominalValueText;
        private string _interestLabelText;
        private string _borrowingCostLabelText;
        /// <summary>
        /// Spot and swap bid/ask pairs formatted as two sides. UpdateSwapAndSpot writes them only
        /// while an instrument is present.
        /// </summary>
        private string _spotBidAsk;
        private string _swapBidAsk;
        #endregion

        /// <summary>
        /// This and most of the properties below use the same pattern: a getter over a backing
        /// field, and a private setter that raises a notification only when the new value differs.
        /// For strings the comparison is by value, so reassigning identical text from a repeated
        /// model update does not churn bindings.
        /// </summary>
        public string OpenInterest
        {
            get { return _openInterest; }
            private set
            {
                if (_openInterest != value)
                {
                    _openInterest = value;
                    OnPropertyChanged("OpenInterest");
                }
            }
        }
        public string ExerciseStyle
        {
            get { return _exerciseStyle; }
            private set
            {
                if (_exerciseStyle != value)
                {
                    _exerciseStyle = value;
                    OnPropertyChanged("ExerciseStyle");
                }
            }
        }
        /// <summary>
        /// The backing field for SettlementStyle is _settlmentStyle. UpdateSettlementStyle gives it
        /// the instrument's settlement style text, or an empty string when there is no instrument.
        /// </summary>
        public string SettlementStyle
        {
            get { return _settlmentStyle; }
            private set
            {
                if (_settlmentStyle != value)
                {
                    _settlmentStyle = value;
                    OnPropertyChanged("SettlementStyle");
                }
            }
        }

        /// <summary>
        /// Empty unless the model's day-high bid passes PriceHelper's validity check for the
        /// current instrument. Its tooltip shares the exchange attribution text with DayLowAsk and
        /// LastPrice.
        /// </summary>
        public string DayHighBid
        {
            get { return _dayHighBid; }
            private set
            {
                if (_dayHighBid != value)
                {
                    _dayHighBid = value;
                    OnPropertyChanged("DayHighBid");
                }
            }
        }

        public string DayHighBidToolTip
        {
            get { return _dayHighBidToolTip; }
            private set
            {
                if (_dayHighBidToolTip != value)
                {
                    _dayHighBidToolTip = value;
                    OnPropertyChanged("DayHighBidToolTip");
                }
            }
        }
        public string DayLowAsk
        {
            get { return _dayLowAsk; }
            private set
            {
                if (_dayLowAsk != value)
                {
                    _dayLowAsk = value;
                    OnPropertyChanged("DayLowAsk");
                }
            }
        }

        public string DayLowAskToolTip
        {
            get { return _dayLowAskToolTip; }
            private set
            {
                if (_dayLowAskToolTip != value)
                {
                    _dayLowAskToolTip = value;
                    OnPropertyChanged("DayLowAskToolTip");
                }
            }
        }

        /// <summary>
        /// Raised under LastPriceProperty. The same constant is the case label in
        /// ModelPropertyChanged that reacts to the model's LastPrice change.
        /// </summary>
        public string LastPrice
        {
            get { return _lastPrice; }
            private set
            {
                if (_lastPrice != value)
                {
                    _lastPrice = value;
                    OnPropertyChanged(LastPriceProperty);
                }
            }
        }

        public string LastTradedToolTip
        {
            get { return _lastTradedToolTip; }
            private set
            {
                if (_lastTradedToolTip != value)
                {
                    _lastTradedToolTip = value;
                    OnPropertyChanged(LastTradedToolTipProperty);
                }
            }
        }


        /// <summary>
        /// Formatted percentage of the day's change. It is empty when the model reports NaN.
        /// </summary>
        public string PercentChange
        {
            get { return _percentChange; }
            private set
            {
                if (_percentChange != value)
                {
                    _percentChange = value;
                    OnPropertyChanged("PercentChange");
                }
            }
        }

        /// <summary>
        /// Text for the instrument's expiry. UpdateExpiryDate chooses between date-only and
        /// date-with-minutes through FormatExpiryDate.
        /// </summary>
        public string ExpiryDate
        {
            get { return _expiryDate; }
            private set
            {
                if (_expiryDate != value)
                {
                    _expiryDate = value;
                    OnPropertyChanged(ExpiryDateProperty);
                }
            }
        }

        public string LastTradingDate
        {
            get { return _lastTradingDate; }
            private set
            {
                if (_lastTradingDate != value)
                {
                    _lastTradingDate = value;
                    OnPropertyChanged(LastTradingDateProperty);
                }
            }
        }

        /// <summary>
        /// Unlike their siblings, NoticeDate and LotSize have public setters. Any value written
        /// from outside is overwritten the next time UpdateNoticeDate or UpdateLotSize runs through
        /// PopulateAll.
        /// </summary>
        public string NoticeDate
        {
            get { return _noticeDate; }
            set
            {
                if (_noticeDate != value)
                {
                    _noticeDate = value;
                    OnPropertyChanged(NoticeDateProperty);
                }
            }
        }

        public string LotSize
        {
            get { return _lotSize; }
            set
            {
                if (_lotSize != value)
                {
                    _lotSize = value;
                    OnPropertyChanged(LotSizeProperty);
                }
            }
        }

        /// <summary>
        /// Date tooltips are written together with the matching date text. Both are empty whenever
        /// the instrument or its date is missing.
        /// </summary>
        public string LastTradingDateToolTip
        {
            get { return _lastTradingDateToolTip; }
            private set
            {
                if (_lastTradingDateToolTip != value)
                {
                    _lastTradingDateToolTip = value;
                    OnPropertyChanged(LastTradingDateToolTipProperty);
                }
            }
        }

        public string ExpiryDateToolTip
        {
            get { return _expiryDateToolTip; }
            private set
            {
                if (_expiryDateToolTip != value)
                {
                    _expiryDateToolTip = value;
                    OnPropertyChanged(ExpiryDateToolTipProperty);
                }
            }
        }

        public string NoticeDateToolTip
        {
            get { return _noticeDateToolTip; }
            private set
            {
                if (_noticeDateToolTip != value)
                {
                    _noticeDateToolTip = value;
                    OnPropertyChanged(NoticeDateToolTipProperty);
                }
            }
        }

        /// <summary>
        /// The visibility flags below only mirror model Show flags. They do not depend on whether
        /// an instrument exists, unlike the computed flags further down.
        /// </summary>
        public bool DayHighBidVisible
        {
            get { return _dayHighBidVisible; }
            private set
            {
                if (_dayHighBidVisible != value)
                {
                    _dayHighBidVisible = value;
                    OnPropertyChanged(DayHighBidVisibleProperty);
                }
            }
        }

        public bool DayLowAskVisible
        {
            get { return _dayLowAskVisible; }
            private set
            {
                if (_dayLowAskVisible != value)
                {
                    _dayLowAskVisible = value;
                    OnPropertyChanged(DayLowAskVisibleProperty);
                }
            }
        }

        public bool LastTradedVisible
        {
            get { return _lastTradedVisible; }
            private set
            {
                if (_lastTradedVisible != value)
                {
                    _lastTradedVisible = value;
                    OnPropertyChanged(LastTradedVisibleProperty);
                }
            }
        }

        public bool PercentChangeVisible
        {
            get { return _percentChangeVisible; }
            private set
            {
                if (_percentChangeVisible != value)
                {
                    _percentChangeVisible = value;
                    OnPropertyChanged(PercentChangeVisibleProperty);
                }
            }
        }

        public bool LastTradingDateVisible
        {
            get { return _lastTradingDateVisible; }
            private set
            {
                if (_lastTradingDateVisible != value)
                {
                    _lastTradingDateVisible = value;
                    OnPropertyChanged(LastTradingDateVisibleProperty);
                }
            }
        }

        public bool ExpiryDateVisible
        {
            get { return _expiryDateVisible; }
            private set
            {
                if (_expiryDateVisible != value)
                {
                    _expiryDateVisible = value;
                    OnPropertyChanged(ExpiryDateVisibleProperty);
                }
            }
        }

        public bool NoticeDateVisible
        {
            get { return _noticeDateVisible; }
            private set
            {
                if (_noticeDateVisible != value)
                {
                    _noticeDateVisible = value;
                    OnPropertyChanged(NoticeDateVisibleProperty);
                }
            }
        }

        public bool LotSizeVisible
        {
            get { return _lotSizeVisible; }
            private set
            {
                if (_lotSizeVisible != value)
                {
                    _lotSizeVisible = value;
                    OnPropertyChanged(LotSizeVisibleProperty);
                }
            }
        }

        public bool OpenInterestVisible
        {
            get { return _openInterestVisible; }
            private set
            {
                if (_openInterestVisible != value)
                {
                    _openInterestVisible = value;
                    OnPropertyChanged(OpenInterestVisibleProperty);
                }
            }
        }

        public bool SettlementStyleVisible
        {
            get { return _settlementStyleVisible; }
            private set
            {
                if (_settlementStyleVisible != value)
                {
                    _settlementStyleVisible = value;
                    OnPropertyChanged(SettlementStyleVisibleProperty);
                }
            }
        }

        public bool ExerciseStyleVisible
        {
            get { return _exerciseStyleVisible; }
            private set
            {
                if (_exerciseStyleVisible != value)
                {
                    _exerciseStyleVisible = value;
                    OnPropertyChanged(ExerciseStyleVisibleProperty);
                }
            }
        }

        /// <summary>
        /// Besides driving the view, this flag gates UpdateUnderlyingInstrument: while it is false,
        /// the base-instrument lookup is skipped entirely.
        /// </summary>
        public bool UnderlyingInstrumentVisible
        {
            get
            {
                return this._underlyingInstrumentVisible;
            }
            private set
            {
                if (this._underlyingInstrumentVisible != value)
                {
                    this._underlyingInstrumentVisible = value;
                    this.OnPropertyChanged(UnderlyingInstrumentVisibleProperty);
                }
            }
        }

        public bool ContractSizeVisible
        {
            get
            {
                return this._contractSizeVisible;
            }
            private set
            {
                if (this._contractSizeVisible != value)
                {
                    this._contractSizeVisible = value;
                    this.OnPropertyChanged(ContractSizeVisibleProperty);
                }
            }
        }

        /// <summary>
        /// Formatted estimated cost of the order if it executes. It shows DefaultValue when the
        /// model's CostIfFilled is not positive.
        /// </summary>
        public string CostIfFilled
        {
            get { return _costIfFilled; }
            private set
            {
                if (_costIfFilled != value)
                {
                    _costIfFilled = value;
                    OnPropertyChanged(CostIfFilledProperty);
                }
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification. SetCostsTooltip assigns it only during
        /// construction, so it stays null for a model that is not an IOrderModel and never changes
        /// afterwards.
        /// </summary>
        public string CostToolTip
        {
            get;
            private set;
        }

        /// <summary>
        /// Nominal value of the order itself, formatted from OrderNominalValue with the order's
        /// price validity.
        /// </summary>
        public string NominalOrderValue
        {
            get { return _nominalOrderValue; }
            private set
            {
                if (_nominalOrderValue != value)
                {
                    _nominalOrderValue = value;
                    OnPropertyChanged(NominalOrderValueProperty);
                }
            }
        }

        /// <summary>
        /// Bid is the sell side here. NominalValueBid is formatted from the model's
        /// NominalValueSell, and NominalValueAsk from NominalValueBuy.
        /// </summary>
        public string NominalValueBid
        {
            get { return _nominalValueBid; }
            private set
            {
                if (_nominalValueBid != value)
                {
                    _nominalValueBid = value;
                    OnPropertyChanged(NominalValueBidProperty);
                }
            }
        }
        public string NominalValueAsk
        {
            get { return _nominalValueAsk; }
            private set
            {
                if (_nominalValueAsk != value)
                {
                    _nominalValueAsk = value;
                    OnPropertyChanged(NominalValueAskProperty);
                }
            }
        }
        /// <summary>
        /// Single nominal value for single-spot display. UpdateNominalValues copies either the bid
        /// or the ask text into it.
        /// </summary>
        public string NominalValueSingleSpot
        {
            get { return _nominalValueSingleSpot; }
            private set
            {
                if (_nominalValueSingleSpot != value)
                {
                    _nominalValueSingleSpot = value;
                    OnPropertyChanged(NominalValueSingleSpotProperty);
                }
            }
        }

        /// <summary>
        /// CostSell and CostBuy are formatted with the bid and ask validity respectively.
        /// CostSingleSpot reuses one of those two strings rather than formatting again.
        /// </summary>
        public string CostSell
        {
            get { return _costSell; }
            private set
            {
                if (_costSell != value)
                {
                    _costSell = value;
                    OnPropertyChanged(CostSellProperty);
                }
            }
        }
        public string CostBuy
        {
            get { return _costBuy; }
            private set
            {
                if (_costBuy != value)
                {
                    _costBuy = value;
                    OnPropertyChanged(CostBuyProperty);
                }
            }
        }
        public string CostSingleSpot
        {
            get { return _costSingleSpot; }
            private set
            {
                if (_costSingleSpot != value)
                {
                    _costSingleSpot = value;
                    OnPropertyChanged(CostSingleSpotProperty);
                }
            }
        }

        /// <summary>
        /// Interest strings stay empty unless the model reports valid interest rates and an
        /// instrument is present.
        /// </summary>
        public string SellInterest
        {
            get { return _sellInterest; }
            private set
            {
                if (_sellInterest != value)
                {
                    _sellInterest = value;
                    OnPropertyChanged(SellInterestProperty);
                }
            }
        }
        public string BuyInterest
        {
            get { return _buyInterest; }
            private set
            {
                if (_buyInterest != value)
                {
                    _buyInterest = value;
                    OnPropertyChanged(BuyInterestProperty);
                }
            }
        }
        public string SingleSpotInterest
        {
            get { return _singleSpotInterest; }
            private set
            {
                if (_singleSpotInterest != value)
                {
                    _singleSpotInterest = value;
                    OnPropertyChanged(SingleSpotInterestProperty);
                }
            }
        }

        public string OrderInterest
        {
            get { return _orderInterest; }
            private set
            {
                if (_orderInterest != value)
                {
                    _orderInterest = value;
                    OnPropertyChanged(OrderInterestProperty);
                }
            }
        }

        /// <summary>
        /// SellBorrowingCost and OrderBorrowingCost format the same model BorrowingCost amount.
        /// They differ only in the price validity they pass: the bid validity for the sell figure
        /// and the order validity for the order figure.
        /// </summary>
        public string SellBorrowingCost
        {
            get { return _sellBorrowingCost; }
            private set
            {
                if (_sellBorrowingCost != value)
                {
                    _sellBorrowingCost = value;
                    OnPropertyChanged(SellBorrowingCostProperty);
                }
            }
        }

        public string OrderBorrowingCost
        {
            get { return _orderBorrowingCost; }
            private set
            {
                if (_orderBorrowingCost != value)
                {
                    _orderBorrowingCost = value;
                    OnPropertyChanged(OrderBorrowingCostProperty);
                }
            }
        }

        /// <summary>
        /// One-line text combining costs, bid/ask and value date, built by UpdateSummary from the
        /// other formatted properties.
        /// </summary>
        public string Summary
        {
            get { return _summary; }
            private set
            {
                if (_summary != value)
                {
                    _summary = value;
                    OnPropertyChanged(SummaryProperty);
                }
            }
        }

        public string ValueDate
        {
            get { return _valueDate; }
            private set
            {
                if (_valueDate != value)
                {
                    _valueDate = value;
                    OnPropertyChanged(ValueDateProperty);
                }
            }
        }

        /// <summary>
        /// Formatted bid/ask pair. Both sides are always present, because SlashSeparate turns an
        /// empty side into DefaultValue.
        /// </summary>
        public string BidAsk
        {
            get { return _bidAsk; }
            private set
            {
                if (_bidAsk != value)
                {
                    _bidAsk = value;
                    OnPropertyChanged(BidAskProperty);
                }
            }
        }

        /// <summary>
        /// Describes the price types behind the bid/ask pair and is followed by the exchange
        /// attribution text. It is written by UpdateSourceAttributionTip.
        /// </summary>
        public string BidAskTooltipText
        {
            get { return _bidAskTooltipText; }
            private set
            {
                if (_bidAskTooltipText != value)
                {
                    _bidAskTooltipText = value;
                    OnPropertyChanged(BidAskTooltipTextProperty);
                }
            }
        }

        /// <summary>
        /// NetPosition is display text, while NetPositionAmount carries the raw number. Both come
        /// from the same model NetPosition object.
        /// </summary>
        public string NetPosition
        {
            get { return _netPosition; }
            private set
            {
                if (_netPosition != value)
                {
                    _netPosition = value;
                    OnPropertyChanged(NetPositionProperty);
                }
            }
        }

        /// <summary>
        /// Compared as a double, so a different Overall value raises NetPositionAmount even when
        /// the formatted NetPosition text stays the same.
        /// </summary>
        public double NetPositionAmount
        {
            get { return _netPositionAmount; }
            private set
            {
                if (_netPositionAmount != value)
                {
                    _netPositionAmount = value;
                    OnPropertyChanged(NetPositionAmountProperty);
                }
            }
        }

        public string NetOrders
        {
            get { return _netOrders; }
            private set
            {
                if (_netOrders != value)
                {
                    _netOrders = value;
                    OnPropertyChanged(NetOrdersProperty);
                }
            }
        }

        /// <summary>
        /// Estimated CFD price text. It is filled only while the model's price is marked dirty and
        /// an instrument is present.
        /// </summary>
        public string EstimatedCfdPrice
        {
            get { return _estimatedCfdPrice; }
            private set
            {
                if (_estimatedCfdPrice != value)
                {
                    _estimatedCfdPrice = value;
                    OnPropertyChanged(EstimatedCfdPriceProperty);
                }
            }
        }

        /// <summary>
        /// These two properties are computed from the model on every read and have no backing
        /// field. No code in this class raises a notification under their names.
        /// </summary>
        public string ValueDateToolTip
        {
            get { return TradeTicketUIHelper.GetToolTipForDate(this._model.ValueDate, null); }
        }

        public string ValueDateLabelText
        {
            get { return TradeTicketUIHelper.GetValueDateLabelText(this._model.Instrument); }
        }

        public bool BorrowingCostVisible
        {
            get { return _borrowingCostVisible; }
            private set
            {
                if (_borrowingCostVisible != value)
                {
                    _borrowingCostVisible = value;
                    OnPropertyChanged(BorrowingCostVisibleProperty);
                }
            }
        }

        /// <summary>
        /// The computed visibility flags below combine ValidInstrument with a model Show flag, so
        /// each is false whenever there is no instrument, whatever the model flag says. They are
        /// recalculated on every read and are never raised under their own names.
        /// </summary>
        public bool InterestVisible
        {
            get { return this.ValidInstrument && this._model.ShowInterest; }
        }

        public bool OrderValuesVisible
        {
            get { return this.ValidInstrument && this._model.ShowOrderValues; }
        }

        public bool SingleSpotMode
        {
            get { return this.ValidInstrument && this._model.ShowSingleSpotCost; }
        }

        public bool ValueDateVisible
        {
            get { return this.ValidInstrument && this._model.ShowValueDate; }
        }

        public bool NominalValueVisible
        {
            get { return this.ValidInstrument && this._model.ShowNominalValue; }
        }

        public bool BidAskVisible
        {
            get { return this.ValidInstrument && this._model.ShowBidAsk; }
        }

        public bool NetPositionVisible
        {
            get { return this.ValidInstrument && this._model.ShowNetPosition; }
        }

        public bool NetOrdersVisible
        {
            get { return this.ValidInstrument && this._model.ShowNetOrders; }
        }


        /// <summary>
        /// The row's visibility follows model.ShowEstimatedCfdPrice. The text inside it is empty
        /// unless UpdateCfdPrice finds a dirty price.
        /// </summary>
        public bool EstimatedCfdPriceVisible
        {
            get { return _estimatedCfdPriceVisible; }
            private set
            {
                if (_estimatedCfdPriceVisible != value)
                {
                    _estimatedCfdPriceVisible = value;
                    OnPropertyChanged(EstimatedCfdPriceVisibleProperty);
                }
            }
        }

        /// <summary>
        /// Unlike InterestVisible, these flags are stored. UpdateCostsVisibility can then raise
        /// them when the instrument or the price type changes.
        /// </summary>
        public bool CostsVisible
        {
            get { return _costsVisible; }
            private set
            {
                if (_costsVisible != value)
                {
                    _costsVisible = value;
                    OnPropertyChanged(CostsVisibleProperty);
                }
            }
        }

        public string BidAskLabelText
        {
            get { return _bidAskLabelText; }
            private set
            {
                if (_bidAskLabelText != value)
                {
                    _bidAskLabelText = value;
                    OnPropertyChanged(BidAskLabelTextProperty);
                }
            }
        }

        /// <summary>
        /// Label for the premium row. UpdatePremiumLabel adds a currency to it when an instrument
        /// is present.
        /// </summary>
        public string PremiumLabelText
        {
            get
            {
                return _premiumLabelText;
            }
            private set
            {
                if (_premiumLabelText != value)
                {
                    _premiumLabelText = value;
                    OnPropertyChanged(PremiumLabelTextProperty);
                }
            }
        }

        /// <summary>
        /// Label that heads the cost row and prefixes the cost part of Summary. Its wording depends
        /// on whether the model is an order model.
        /// </summary>
        public string CostsLabelText
        {
            get { return _costsLabelText; }
            private set
            {
                if (_costsLabelText != value)
                {
                    _costsLabelText = value;
                    OnPropertyChanged(CostsLabelTextProperty);
                }
            }
        }

        /// <summary>
        /// Copied from the model in UpdateCostsLabel, so it changes only when the labels are
        /// refreshed.
        /// </summary>
        public bool ShowCostLabelAsLink
        {
            get { return _showCostLabelAsLink; }
            private set
            {
                if (_showCostLabelAsLink != value)
                {
                    _showCostLabelAsLink = value;
                    OnPropertyChanged(ShowCostLabelAsLinkTextProperty);
                }
            }
        }

        public string NominalValueLabelText
        {
            get { return _nominalValueText; }
            private set
            {
                if (_nominalValueText != value)
                {
                    _nominalValueText = value;
                    OnPropertyChanged(NominalValueLabelTextProperty);
                }
            }
        }

        public string InterestLabelText
        {
            get { return _interestLabelText; }
            private set
            {
                if (_interestLabelText != value)
                {
                    _interestLabelText = value;
                    OnPropertyChanged(InterestLabelTextProperty);
                }
            }
        }

        public string BorrowingCostLabelText
        {
            get { return _borrowingCostLabelText; }
            private set
            {
                if (_borrowingCostLabelText != value)
                {
                    _borrowingCostLabelText = value;
                    OnPropertyChanged(BorrowingCostLabelTextProperty);
                }
            }
        }

        /// <summary>
        /// Central no-instrument check that the computed visibility flags and UpdateCostsVisibility
        /// share.
        /// </summary>
        private bool ValidInstrument
        {
            get { return this._model.Instrument != null; }
        }

        /// <summary>
        /// SpotBidAsk and SwapBidAsk are assigned only while the model has an instrument. Without
        /// one they keep whatever text they had before.
        /// </summary>
        public string SpotBidAsk
        {
            get { return _spotBidAsk; }

            private set
            {
                if (_spotBidAsk != value)
                {
                    _spotBidAsk = value;
                    OnPropertyChanged("SpotBidAsk");
                }
            }
        }

        public string SwapBidAsk
        {
            get { return _swapBidAsk; }

            private set
            {
                if (_swapBidAsk != value)
                {
                    _swapBidAsk = value;
                    OnPropertyChanged("SwapBidAsk");
                }
            }
        }

        /// <summary>
        /// The premium, breakeven and date properties below raise the names declared in the Boxed
        /// price region. UpdatePremiumValues is their only writer.
        /// </summary>
        private string _premium;
        public string Premium
        {
            get { return this._premium; }

            private set
            {
                if (this._premium != value)
                {
                    this._premium = value;
                    this.OnPropertyChanged(PremiumProperty);
                }
            }
        }

        private string _breakeven;
        public string Breakeven
        {
            get { return this._breakeven; }

            private set
            {
                if (this._breakeven != value)
                {
                    this._breakeven = value;
                    this.OnPropertyChanged(BreakevenProperty);
                }
            }
        }

        private string _returnIfBuy;
        public string ReturnIfBuy
        {
            get { return this._returnIfBuy; }

            private set
            {
                if (this._returnIfBuy != value)
                {
                    this._returnIfBuy = value;
                    this.OnPropertyChanged(ReturnIfBuyProperty);
                }
            }
        }

        private string _premiumDate;
        public string PremiumDate
        {
            get { return this._premiumDate; }

            private set
            {
                if (this._premiumDate != value)
                {
                    this._premiumDate = value;
                    this.OnPropertyChanged(PremiumDateProperty);
                }
            }
        }

        private string _premiumDateToolTip;
        public string PremiumDateToolTip
        {
            get { return this._premiumDateToolTip; }

            private set
            {
                if (this._premiumDateToolTip != value)
                {
                    this._premiumDateToolTip = value;
                    this.OnPropertyChanged(PremiumDateToolTipProperty);
                }
            }
        }

        /// <summary>
        /// ShowBreakeven, ShowReturnIfBuy and ShowPremiums are copied from the model before the
        /// forex option validity check in UpdatePremiumValues. They therefore update even when the
        /// premium texts are cleared.
        /// </summary>
        private bool _showBreakeven;
        public bool ShowBreakeven
        {
            get { return this._showBreakeven; }

            private set
            {
                if (this._showBreakeven != value)
                {
                    this._showBreakeven = value;
                    this.OnPropertyChanged(ShowBreakevenProperty);
                }
            }
        }

        private bool _showReturnIfBuy;
        public bool ShowReturnIfBuy
        {
            get { return this._showReturnIfBuy; }

            private set
            {
                if (this._showReturnIfBuy != value)
                {
                    this._showReturnIfBuy = value;
                    this.OnPropertyChanged(ShowReturnIfBuyProperty);
                }
            }
        }

        private bool _showPremiums;
        public bool ShowPremiums
        {
            get { return this._showPremiums; }

            private set
            {
                if (this._showPremiums != value)
                {
                    this._showPremiums = value;
                    this.OnPropertyChanged(ShowPremiumsProperty);
                }
            }
        }

        /// <summary>
        /// UpdateSwapAndSpot copies these two flags on every call, whether or not an instrument is
        /// present.
        /// </summary>
        private bool _showSpotBidAsk;
        public bool ShowSpotBidAsk
        {
            get { return this._showSpotBidAsk; }

            private set
            {
                if (this._showSpotBidAsk != value)
                {
                    this._showSpotBidAsk = value;
                    this.OnPropertyChanged(ShowSpotBidAskProperty);
                }
            }
        }

        private bool _showSwapBidAsk;
        public bool ShowSwapBidAsk
        {
            get { return this._showSwapBidAsk; }

            private set
            {
                if (this._showSwapBidAsk != value)
                {
                    this._showSwapBidAsk = value;
                    this.OnPropertyChanged(ShowSwapBidAskProperty);
                }
            }
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Assigning IsVisible also writes model.RequireTradeFeed through its setter. This runs in
        /// the constructor and again whenever the model's instrument changes.
        /// </summary>
        private void SetVisibility()
        {
            this.IsVisible = this._model.InformationPanelEnabledFromState;
            this.IsCollapsed = this._model.InformationPanelCollapsed;
        }

        /// <summary>
        /// Empty without an instrument. Otherwise it uses the instrument's own lot-size text
        /// unchanged.
        /// </summary>
        private void UpdateLotSize()
        {
            this.LotSize = this._model.Instrument != null ? this._model.Instrument.LotSizeText : string.Empty;
        }

        /// <summary>
        /// DateTime.MinValue stands for "no date", whether the instrument is missing or the
        /// instrument has no notice date. In either case both the tooltip and the text are empty.
        /// </summary>
        private void UpdateNoticeDate()
        {
            var noticeDate = this._model.Instrument != null ? this._model.Instrument.NoticeDate : DateTime.MinValue;
            this.NoticeDateToolTip = noticeDate != DateTime.MinValue ? TradeTicketUIHelper.GetToolTipForDate(noticeDate, null) : string.Empty;
            this.NoticeDate = noticeDate != DateTime.MinValue ? TradeTicketUIHelper.FormatDateTime(noticeDate, DateTimeFormatType.UiDate) : string.Empty;
        }

        /// <summary>
        /// Includes minutes and passes the Cet flag. The text goes through Formatting rather than
        /// the injected _formatting, and the tooltip uses the ExpiryOrLastTradingDate tooltip type.
        /// </summary>
        private void UpdateLastTradingDate()
        {
            var lastTradingDate = this._model.Instrument != null ? this._model.Instrument.LastTradingDate : DateTime.MinValue;
            this.LastTradingDateToolTip = lastTradingDate != DateTime.MinValue ? TradeTicketUIHelper.GetToolTipForDate(lastTradingDate, DateTimeFormatType.UiDateTimeMinutes, DateTimeToolTipType.ExpiryOrLastTradingDate) : string.Empty;
            this.LastTradingDate = lastTradingDate != DateTime.MinValue ? Formatting.FormatDateTime(lastTradingDate, DateTimeFormatType.UiDateTimeMinutes, DateTimeFormatFlags.Cet) : string.Empty;
        }

        /// <summary>
        /// FormatExpiryDate dereferences the instrument, but it runs only when the date is not
        /// MinValue. A missing instrument always yields MinValue here, so the instrument is
        /// non-null whenever that call happens.
        /// </summary>
        private void UpdateExpiryDate()
        {
            var expiryDate = this._model.Instrument != null ? this._model.Instrument.ExpiryDate : DateTime.MinValue;
            this.ExpiryDateToolTip = expiryDate != DateTime.MinValue ? TradeTicketUIHelper.GetToolTipForDate(expiryDate, this._model.Instrument) : string.Empty;
            this.ExpiryDate = expiryDate != DateTime.MinValue ? this.FormatExpiryDate() : string.Empty;
        }

        /// <summary>
        /// Instrument type is a flag set. If any bit of Future, Option or QuantoFut is present, the
        /// result is non-zero and the expiry shows date and minutes; otherwise it shows the date
        /// only. Example: a type with the Option bit set gets minutes, while a type sharing none of
        /// these bits gets the plain UI date.
        /// </summary>
        private string FormatExpiryDate()
        {
            return ((this._model.Instrument.Type & (InstrumentTypes.Future | InstrumentTypes.Option | InstrumentTypes.QuantoFut)) != 0)
                ? TradeTicketUIHelper.FormatDateTime(this._model.Instrument.ExpiryDate, DateTimeFormatType.UiDateTimeMinutes)
                : TradeTicketUIHelper.FormatDateTime(this._model.Instrument.ExpiryDate, DateTimeFormatType.UiDate);
        }

        /// <summary>
        /// Price validity is derived in two steps: the bid price type is mapped to its high/low
        /// counterpart, and that is converted to a PriceValidity for formatting. A value that fails
        /// the instrument check leaves the text empty, not a dash.
        /// </summary>
        private void UpdateDayHighBid()
        {
            this.DayHighBid = PriceHelper.IsValidPriceValueForInstrument(this._model.DayHighBid, this._model.Instrument)
                ? this._formatting.FormatMarketPrice(
                    this._model.DayHighBid,
                    this._model.Instrument,
                    this._model.IsDmaPrice,
                    PriceAid.PriceTypeToPriceValidity(TradeHelper.GetHighLowPriceType(this._model.BidPriceType)))
                : string.Empty;
        }

        /// <summary>
        /// Mirror of UpdateDayHighBid, driven by the ask side's price type.
        /// </summary>
        private void UpdateDayLowAsk()
        {
            this.DayLowAsk = PriceHelper.IsValidPriceValueForInstrument(this._model.DayLowAsk, this._model.Instrument)
                ? this._formatting.FormatMarketPrice(
                    this._model.DayLowAsk,
                    this._model.Instrument,
                    this._model.IsDmaPrice,
                    PriceAid.PriceTypeToPriceValidity(TradeHelper.GetHighLowPriceType(this._model.AskPriceType)))
                : string.Empty;
        }

        /// <summary>
        /// Uses FormatBasePrice, which takes no DMA flag. The validity comes from a price type that
        /// combines the bid and ask types.
        /// </summary>
        private void UpdateLastPrice()
        {
            this.LastPrice = PriceHelper.IsValidPriceValueForInstrument(this._model.LastPrice, this._model.Instrument)
                ? this._formatting.FormatBasePrice(
                    this._model.LastPrice,
                    this._model.Instrument,
                    PriceAid.PriceTypeToPriceValidity(TradeHelper.GetLastTradedPriceType(this._model.BidPriceType, this._model.AskPriceType)))
                : string.Empty;
        }

        /// <summary>
        /// One attribution string is assigned to all three tooltips in a chained assignment. A
        /// DisplayExchangeId of -1 leaves them empty, and newlines are removed from the text.
        /// </summary>
        private void UpdateSourceAttributionTip()
        {
            this.DayHighBidToolTip = this.DayLowAskToolTip = this.LastTradedToolTip = this._model.DisplayExchangeId != -1
                ? UIHelper.GetSourceAttributionDescriptionTooltip(this._model.DisplayExchangeId, true).Replace(Environment.NewLine, string.Empty)
                : string.Empty;

            // When both sides share a price type, a single description is shown with
            // BuySellType.None. Otherwise the result is the bid description, a slash, then the ask
            // description, with a dash for either side that comes back empty.
            if (this._model.BidPriceType == this._model.AskPriceType)
            {
                this.BidAskTooltipText = StringHelper.GetString(this._model.BidPriceType, BuySellType.None);
            }
            else
            {
                this.BidAskTooltipText = this.SlashSeparate(StringHelper.GetString(this._model.BidPriceType, BuySellType.Buy), StringHelper.GetString(this._model.AskPriceType, BuySellType.Sell));
            }

            // The attribution text is appended on every call, including when DisplayExchangeId is
            // -1, and its newlines are kept, unlike the three tooltips above.
            this.BidAskTooltipText += UIHelper.GetSourceAttributionDescriptionTooltip(this._model.DisplayExchangeId, true);
        }

        /// <summary>
        /// Zero or negative open interest shows nothing. Only positive amounts are formatted.
        /// </summary>
        private void UpdateOpenInterest()
        {
            this.OpenInterest = this._model.OpenInterest > 0 ? this._formatting.FormatAmount(this._model.OpenInterest) : string.Empty;
        }

        private void UpdateExerciseStyle()
        {
            this.ExerciseStyle = this._model.Instrument != null ? StringHelper.GetString(this._model.Instrument.ExerciseStyle) : string.Empty;
        }

        private void UpdateSettlementStyle()
        {
            this.SettlementStyle = this._model.Instrument != null ? StringHelper.GetString(this._model.Instrument.SettlementStyle) : string.Empty;
        }

        /// <summary>
        /// The model reports a missing percentage as NaN, which becomes an empty string rather than
        /// a formatted number.
        /// </summary>
        private void UpdatePercentChange()
        {
            this.PercentChange = !double.IsNaN(this._model.PercentChange) ? this._formatting.FormatPercent(this._model.PercentChange, false) : string.Empty;
        }

        /// <summary>
        /// The estimate is shown only for a dirty price. It is formatted as PriceValidity.Valid
        /// whatever the current bid or ask validity is.
        /// </summary>
        private void UpdateCfdPrice()
        {
            if (this._model.Instrument == null || !this._model.IsDirtyPrice)
            {
                this.EstimatedCfdPrice = String.Empty;
                return;
            }

            this.EstimatedCfdPrice = this._formatting.FormatMarketPrice(this._model.EstimatedCfdPrice, this._model.Instrument, this._model.IsDmaPrice, PriceValidity.Valid);
        }

        /// <summary>
        /// Without an instrument, all four nominal strings are cleared in one chained assignment,
        /// and the early return skips formatting.
        /// </summary>
        private void UpdateNominalValues()
        {
            if (this._model.Instrument == null)
            {
                this.NominalValueSingleSpot = this.NominalValueBid = this.NominalValueAsk = this.NominalOrderValue = string.Empty;
                return;
            }

            // The bid text is formatted from the sell nominal with the bid validity, and the ask
            // text from the buy nominal with the ask validity.
            this.NominalValueBid = this._formatting.FormatCurrency(this._model.NominalValueSell, string.Empty, false, this._model.BidPriceValidity);
            this.NominalValueAsk = this._formatting.FormatCurrency(this._model.NominalValueBuy, string.Empty, false, this._model.AskPriceValidity);
            /// No payments set (i.e. Single Spot Cost display), with the "this._model.BidPriceValidity" condition, 
            /// <see cref="NominalValueBid"/> is shown. Now the price type set is unidirectional the 
            /// <see cref="NominalValueAsk"/> value is shown independent of the value of "this._model.BidPriceValidity".
            this.NominalValueSingleSpot = this._model.BidPriceValidity == PriceValidity.Valid ? this.NominalValueBid : this.NominalValueAsk;
            // The order's nominal value uses the order price validity, so it can be flagged
            // independently of the market bid and ask.
            this.NominalOrderValue = this._formatting.FormatCurrency(this._model.OrderNominalValue, string.Empty, false, this._model.OrderPriceValidity);
        }

        /// <summary>
        /// Without an instrument, every cost string becomes empty rather than DefaultValue, so the
        /// panel shows blanks instead of dashes.
        /// </summary>
        private void UpdateCosts()
        {
            if (this._model.Instrument == null)
            {
                this.CostSingleSpot = this.CostSell = this.CostBuy = this.SellBorrowingCost = this.OrderBorrowingCost = this.CostIfFilled = string.Empty;
                return;
            }

            // A non-positive amount shows as DefaultValue. Example: SellCost is 0 and BuyCost is
            // 12.5. CostSell becomes the dash, CostBuy becomes the formatted 12.5, and
            // CostSingleSpot takes the CostBuy text because SellCost is not above zero.
            this.CostSell = this._model.SellCost > 0 ? this._formatting.FormatCurrency(this._model.SellCost, string.Empty, false, this._model.BidPriceValidity) : this.DefaultValue;
            this.CostBuy = this._model.BuyCost > 0 ? this._formatting.FormatCurrency(this._model.BuyCost, string.Empty, false, this._model.AskPriceValidity) : this.DefaultValue;
            /// No payments set (i.e. Single Spot Cost display), with the "this._model.BidPriceValidity" condition, 
            /// <see cref="CostSell"/> is shown. Now the price type set is unidirectional, <see cref="CostBuy"/> 
            /// value is shown independent of the value of "this._model.BidPriceValidity".
            this.CostSingleSpot = this._model.SellCost > 0 && this._model.BidPriceValidity == PriceValidity.Valid ? this.CostSell : this.CostBuy;
            // Both borrowing figures share the positive check on the same amount. Either both show
            // a value or both show the dash.
            this.SellBorrowingCost = this._model.BorrowingCost > 0 ? this._formatting.FormatBorrowingCostCurrency(this._model.BorrowingCost, string.Empty, this._model.BidPriceValidity) : this.DefaultValue;
            this.OrderBorrowingCost = this._model.BorrowingCost > 0 ? this._formatting.FormatBorrowingCostCurrency(this._model.BorrowingCost, string.Empty, this._model.OrderPriceValidity) : this.DefaultValue;
            // Cost if filled uses the order price validity, matching NominalOrderValue.
            this.CostIfFilled = this._model.CostIfFilled > 0 ? this._formatting.FormatCurrency(this._model.CostIfFilled, string.Empty, false, this._model.OrderPriceValidity) : this.DefaultValue;
        }

        /// <summary>
        /// Locals start empty, so each interest property is assigned exactly once per call. All
        /// three are cleared whenever the rates are invalid or there is no instrument.
        /// </summary>
        private void UpdateInterest()
        {
            string sellInterest = string.Empty;
            string buyInterest = string.Empty;
            string orderInterest = string.Empty;
            if (this._model.InterestRatesValid && this._model.Instrument != null)
            {
                // When UseOneDayInterestDecimals is set, an overload with an explicit
                // OneDayInterestDecimals count is used. Each side pairs with its own validity:
                // sell with bid, buy with ask, and order with order.
                sellInterest = this._model.UseOneDayInterestDecimals ? this._formatting.FormatInterestCurrency(this._model.SellInterest, string.Empty, this._model.OneDayInterestDecimals, null, this._model.BidPriceValidity) : this._formatting.FormatInterestCurrency(this._model.SellInterest, string.Empty, this._model.BidPriceValidity);
                buyInterest = this._model.UseOneDayInterestDecimals ? this._formatting.FormatInterestCurrency(this._model.BuyInterest, string.Empty, this._model.OneDayInterestDecimals, null, this._model.AskPriceValidity) : this._formatting.FormatInterestCurrency(this._model.BuyInterest, string.Empty, this._model.AskPriceValidity);
                orderInterest = this._model.UseOneDayInterestDecimals ? this._formatting.FormatInterestCurrency(this._model.OrderInterest, string.Empty, this._model.OneDayInterestDecimals, null, this._model.OrderPriceValidity) : this._formatting.FormatInterestCurrency(this._model.OrderInterest, string.Empty, this._model.OrderPriceValidity);
            }

            this.SellInterest = sellInterest;
            this.BuyInterest = buyInterest;
            this.OrderInterest = orderInterest;
        }

        /// <summary>
        /// Summary reads strings produced by other updates: the costs from UpdateCosts, BidAsk from
        /// UpdateBidAsk, and the day high/low from their updates, plus the label text from
        /// UpdateLabels. It reflects those values as they stand when it runs, which is why
        /// PopulateAll calls it after them.
        /// </summary>
        private void UpdateSummary()
        {
            if (this._model.Instrument == null)
            {
                this.Summary = string.Empty;
                return;
            }

            var sb = new StringBuilder();
            // Cost section precedence: the order's cost-if-filled wins when order values are shown
            // and it is positive. Otherwise single-spot or sell/buy costs appear if either of them
            // is positive. Example: ShowOrderValues is false, SellCost is 0 and BuyCost is 5
            // without single spot, which gives the cost label, a space, then "- / " followed by
            // the buy text.
            if (this._model.ShowCosts)
            {
                if (this._model.ShowOrderValues && this._model.CostIfFilled > 0)
                {
                    sb.Append(this.CostsLabelText);
                    sb.Append(" ");
                    sb.Append(this.CostIfFilled);
                }
                else if (this._model.SellCost > 0 || this._model.BuyCost > 0)
                {
                    if (this._model.ShowSingleSpotCost)
                    {
                        sb.Append(this.CostsLabelText);
                        sb.Append(" ");
                        sb.Append(this.CostSingleSpot);
                    }
                    else
                    {
                        sb.Append(this.CostsLabelText);
                        sb.Append(" ");
                        sb.Append(this.SlashSeparate(this.CostSell, this.CostBuy));
                    }
                }
            }

            // A space separates this section from any earlier one, so the sections never run
            // together. Checking ToString for empty is equivalent to checking for a length above
            // zero.
            if (this._model.ShowBidAsk)
            {
                if (!string.IsNullOrEmpty(sb.ToString()))
                {
                    sb.Append(" ");
                }

                sb.Append(this.BidAskLabelText);
                sb.Append(" ");
                sb.Append(this.BidAsk);
            }

            if (this._model.ShowValueDate)
            {
                if (!string.IsNullOrEmpty(sb.ToString()))
                {
                    sb.Append(" ");
                }

                // A MinValue value date yields the label followed only by a space, rather than
                // dropping the section.
                var valueDate = this._model.ValueDate == DateTime.MinValue ? string.Empty : TradeTicketUIHelper.FormatDateTime(this._model.ValueDate, DateTimeFormatType.UiDate);
                sb.Append(this._formatting.Format("{0} {1}", TradeTicketUIHelper.GetValueDateLabelText(this._model.Instrument), valueDate));
            }

            // Reached only when no section was added, which covers costs hidden or zero, bid/ask
            // hidden and value date hidden. The day high and low strings are used, even if they
            // are empty.
            if (sb.Length == 0)
            {
                var bidAsk = this._formatting.Format(Strings.CostsDayHighBidDayLowAsk2, this.DayHighBid, this.DayLowAsk);
                sb.Append(bidAsk);
            }

            this.Summary = sb.ToString();
        }

        private void UpdateValueDate()
        {
            // A MinValue value date gives empty text. Otherwise it is formatted as a UI date.
            this.ValueDate = this._model.ValueDate == DateTime.MinValue ? string.Empty : TradeTicketUIHelper.FormatDateTime(this._model.ValueDate, DateTimeFormatType.UiDate);
        }

        private void UpdateBidAsk()
        {
            // The tooltip is refreshed first, so it describes the same price types as the pair
            // that is about to be formatted.
            this.UpdateSourceAttributionTip();

            // A side that is not Valid shows the formatting service's placeholder for that
            // validity instead of a number. A Valid side is formatted as a market price with the
            // DMA flag.
            var bidString = this._model.BidPriceValidity != PriceValidity.Valid ? this._formatting.GetInvalidPriceString(this._model.BidPriceValidity) : this._formatting.FormatMarketPrice(this._model.BidPrice, this._model.Instrument, this._model.IsDmaPrice, this._model.BidPriceValidity);
            var askString = this._model.AskPriceValidity != PriceValidity.Valid ? this._formatting.GetInvalidPriceString(this._model.AskPriceValidity) : this._formatting.FormatMarketPrice(this._model.AskPrice, this._model.Instrument, this._model.IsDmaPrice, this._model.AskPriceValidity);

            this.BidAsk = this.SlashSeparate(bidString, askString);
        }


        private void UpdateNetPosition()
        {
            var netPosition = this._model.NetPosition;
            // With no net position the amount is 0, so bindings on the number still get a definite
            // value.
            this.NetPositionAmount = netPosition!=null ? netPosition.Overall : 0;

            bool useDualNetPositionFormat = this._model.UseDualNetPositionFormat;

            // The DMA argument is false when the model has no account, and otherwise follows the
            // account's IsDmaAccount.
            this.NetPosition = UIHelper.GetNetPositionText(netPosition!=null?netPosition:null, this._model.Instrument, false, useDualNetPositionFormat, this._model.Account != null && this._model.Account.IsDmaAccount);
        }

        private void UpdateNetOrders()
        {
            var order = this._model.NetOrdersInfo;

            // A missing NetOrdersInfo is passed on as null, and the text helper decides what to
            // show for it.
            this.NetOrders = UIHelper.GetNetOrdersText(order != null?order.NetOrders:null, this._model.Instrument, this._model.ImpactsLongNet);
        }

        private void UpdateBidAskLabel()
        {
            var unit = this._model.PriceCurrencyUnit;
            // The unit is included only when it is non-empty and the model asks for the bid/ask
            // currency. Example: a unit of "EUR" with UseBidAskCurrency true gives the
            // CostsBidAsk1 format, while either condition failing gives the plain CostsBidAsk
            // text.
            this.BidAskLabelText = !string.IsNullOrEmpty(unit) && this._model.UseBidAskCurrency ? this._formatting.Format(Strings.CostsBidAsk1, unit) : Strings.CostsBidAsk;
        }
        private void UpdatePremiumLabel()
        {
            if (this._model.Instrument != null)
            {
                // UseTradeCurrency chooses the instrument's trade currency instead of its plain
                // Currency for the premium label.
                var currency = this._model.UseTradeCurrency ? this._model.Instrument.GetTradeCurrency() : this._model.Instrument.Currency;
                this.PremiumLabelText = this._formatting.Format(Strings.ForexOptionsPremium1, currency);
            }
            else
            {
                this.PremiumLabelText = Strings.ForexOptionsPremium;
            }
        }
        
        /// <summary>
        /// Four label variants: order models get the cost-if-filled wording and other models the
        /// plain estimated cost, each with or without the costs currency unit. The link flag is
        /// copied here so it refreshes together with the label.
        /// </summary>
        private void UpdateCostsLabel()
        {
            var unit = this._model.CostsCurrencyUnit;
            var hasUnit = !string.IsNullOrEmpty(unit);

            if (this._model is IOrderModel)
            {
                if (hasUnit)
                {
                    this.CostsLabelText = this._formatting.Format(Strings.EstimatedCostIfFilled1, unit);
                }
                else
                {
                    this.CostsLabelText = Strings.EstimatedCostIfFilled;
                }
            }
            else
            {
                if (hasUnit)
                {
                    this.CostsLabelText = this._formatting.Format(Strings.EstimatedCost1, unit);
                }
                else
                {
                    this.CostsLabelText = Strings.EstimatedCost;
                }
            }
            this.ShowCostLabelAsLink = this._model.ShowCostLabelAsLink;
        }

        private void UpdateNominalValueLabel()
        {
            var unit = this._model.CostsCurrencyUnit;
            // Option instrument types show a premium label in the nominal value row. Every other
            // type, and a missing instrument, shows the nominal value label.
            if (this._model.Instrument != null && ContractOptionsHelper.IsOptionType(this._model.Instrument.Type))
            {
                this.NominalValueLabelText = !string.IsNullOrEmpty(unit) ? this._formatting.Format(Strings.ContractOptionPremium1, unit) : Strings.ContractOptionPremium;
            }
            else
            {
                this.NominalValueLabelText = !string.IsNullOrEmpty(unit) ? this._formatting.Format(Strings.NominalValue1, unit) : Strings.NominalValue;
            }
        }
        
        private void UpdateInterestLabel()
        {
            var unit = this._model.CostsCurrencyUnit;
            // Like the other cost labels, this one uses the one-argument format only when
            // CostsCurrencyUnit is non-empty.
            this.InterestLabelText = !string.IsNullOrEmpty(unit) ? this._formatting.Format(Strings.EstimatedInterestPerDay1, unit) : Strings.EstimatedInterestPerDay;
        }
        
        private void UpdateBorrowingCostLabel()
        {
            var unit = this._model.CostsCurrencyUnit;
            this.BorrowingCostLabelText = !string.IsNullOrEmpty(unit) ? this._formatting.Format(Strings.EstimatedBorrowingCostPerDay1, unit) : Strings.EstimatedBorrowingCostPerDay;
        }

        /// <summary>
        /// Copies each model Show flag. Because the setters compare values, only flags that
        /// actually changed are raised. The method ends with the cost flags, which also depend on
        /// the instrument.
        /// </summary>
        private void UpdateVisibilityProperties()
        {
            this.LastTradedVisible = this._model.ShowLastTraded;
            this.PercentChangeVisible = this._model.ShowPercentChange;
            this.LastTradingDateVisible = this._model.ShowLastTradingDate;
            this.ExpiryDateVisible = this._model.ShowExpiryDate;
            this.NoticeDateVisible = this._model.ShowNoticeDate;
            this.LotSizeVisible = this._model.ShowLotSize;
            this.DayHighBidVisible = this._model.ShowDayHighBid;
            this.DayLowAskVisible = this._model.ShowDayLowAsk;
            this.OpenInterestVisible = this._model.ShowOpenInterest;
            this.ExerciseStyleVisible = this._model.ShowExerciseStyle;
            this.SettlementStyleVisible = this._model.ShowSettlementStyle;
            this.EstimatedCfdPriceVisible = this._model.ShowEstimatedCfdPrice;
            this.UnderlyingInstrumentVisible = this._model.ShowUnderlyingInstrument;
            this.ContractSizeVisible = this._model.ShowContractSize;
            this.UpdateCostsVisibility();
        }

        private void UpdateCostsVisibility()
        {
            // Costs and borrowing cost rows require an instrument in addition to the model flag.
            this.CostsVisible = this.ValidInstrument && this._model.ShowCosts;
            this.BorrowingCostVisible = this.ValidInstrument && this._model.ShowBorrowingCost;
        }

        /// <summary>
        /// NaN premiums become DefaultValue. If both sides are shown the result is "sell / buy". If
        /// the buy side is hidden the sell text is returned, even when the sell flag is also false.
        /// In every other case the buy text is returned.
        /// </summary>
        private string GetPremiumText()
        {
            var sellPremium = double.IsNaN(this._model.SellPremium) ? this.DefaultValue : this._formatting.FormatCurrency(this._model.SellPremium, string.Empty);
            var buyPremium = double.IsNaN(this._model.BuyPremium) ? this.DefaultValue : this._formatting.FormatCurrency(this._model.BuyPremium, string.Empty);
            if (this._model.ShowBuyPremium && this._model.ShowSellPremium)
            {
                return this._formatting.Format("{0} / {1}", sellPremium, buyPremium);
            }

            if (!this._model.ShowBuyPremium)
            {
                return sellPremium;
            }

            return buyPremium;
        }

        /// <summary>
        /// Reads Instrument.Decimals for both sides, so it relies on the model having an instrument
        /// whenever IsValidForForexOption is true. The choice of sides follows the same rules as
        /// GetPremiumText.
        /// </summary>
        private string GetBreakevenText()
        {
            var sellBreakeven = double.IsNaN(this._model.SellBreakeven) ? this.DefaultValue : this._formatting.FormatPrice(this._model.SellBreakeven, this._model.Instrument.Decimals);
            var buyBreakeven = double.IsNaN(this._model.BuyBreakeven) ? this.DefaultValue : this._formatting.FormatPrice(this._model.BuyBreakeven, this._model.Instrument.Decimals);
            if (this._model.ShowBuyBreakeven && this._model.ShowSellBreakeven)
            {
                return this._formatting.Format("{0} / {1}", sellBreakeven, buyBreakeven);
            }

            if (!this._model.ShowBuyBreakeven)
            {
                return sellBreakeven;
            }

            return buyBreakeven;
        }

        private string GetReturnIfBuyText()
        {
            // NaN means no return figure and gives DefaultValue. Otherwise the value is formatted
            // as a percentage.
            return !double.IsNaN(this._model.ReturnIfBuy) ? this._formatting.FormatPercent(this._model.ReturnIfBuy, 0, true) : this.DefaultValue;
        }

        /// <summary>
        /// The order matters. UpdateBidAsk, UpdateCosts and the day high/low updates run before
        /// UpdateSummary, which reads their strings. UpdateUnderlyingInstrument reads the
        /// visibility flag as it stood before the callers' later UpdateVisibilityProperties call.
        /// </summary>
        private void PopulateAll()
        {
            this.UpdateLastPrice();
            this.UpdateBidAsk();
            this.UpdateLastTradingDate();
            this.UpdateExpiryDate();
            this.UpdateNoticeDate();
            this.UpdateLotSize();
            this.UpdateDayHighBid();
            this.UpdateDayLowAsk();
            this.UpdatePercentChange();
            this.UpdateOpenInterest();
            this.UpdateSettlementStyle();
            this.UpdateExerciseStyle();
            this.UpdateCosts();
            this.UpdateCfdPrice();
            this.UpdateNominalValues();
            this.UpdateInterest();
            this.UpdateSummary();
            this.UpdateValueDate();
            this.UpdatePremiumValues();
            this.UpdateSwapAndSpot();
            this.UpdateUnderlyingInstrument();
            this.UpdateContractSize();
            this.UpdateBoxedPrice();
            this.UpdateNetPosition();
            this.UpdateNetOrders();
        }

        private void UpdateContractSize()
        {
            // Empty without an instrument. Otherwise it uses the contract size's default ToString
            // text.
            this.ContractSize = this._model.Instrument == null ? string.Empty : this._model.Instrument.ContractSize.ToString();
        }

        /// <summary>
        /// CFD-12079 Try to find a base instrument then show the value if on backing instrument, UI updated requirement.
        /// </summary>        
        private void UpdateUnderlyingInstrument()
        {
            // The lookup runs only while the row is visible and an instrument exists. The first
            // base instrument's description is shown, and when none is found the previous text
            // stays.
            if (this._underlyingInstrumentVisible && this._model != null && this._model.Instrument != null)
            {
                var underlyingInstruments = this._instrumentLookUp.InstrumentHandler.GetBaseInstruments(this._model.Instrument, InstrumentTypes.All);
                if (underlyingInstruments?.Count > 0)
                {
                    this.UnderlyingInstrument = underlyingInstruments[0].Description;
                }
            }
        }

        private void UpdateSwapAndSpot()
        {
            // The flags are copied even when no instrument is present.
            this.ShowSwapBidAsk = this._model.ShowSwapBidAsk;
            this.ShowSpotBidAsk = this._model.ShowSpotBidAsk;

            if (this._model.Instrument != null)
            {
                // The spot instrument is resolved by the current symbol with the ContractSpot
                // type, so spot prices get that instrument's formatting while swap prices use the
                // current instrument. All four are formatted as Valid and without DMA.
                var spotInstrument = this._instrumentLookUp.InstrumentHandler.GetInstrument(this._model.Instrument.Symbol, InstrumentTypes.ContractSpot);

                var spotBidString = this._formatting.FormatMarketPrice(this._model.SpotBid, spotInstrument, false, PriceValidity.Valid);
                var spotAskString = this._formatting.FormatMarketPrice(this._model.SpotAsk, spotInstrument, false, PriceValidity.Valid);
                var fwdBidString = this._formatting.FormatMarketPrice(this._model.SwapBid, this._model.Instrument, false, PriceValidity.Valid);
                var fwdAskString = this._formatting.FormatMarketPrice(this._model.SwapAsk, this._model.Instrument, false, PriceValidity.Valid);
                this.SpotBidAsk = this._formatting.Format("{0} / {1}", spotBidString, spotAskString);
                this.SwapBidAsk = this._formatting.Format("{0} / {1}", fwdBidString, fwdAskString);
            }
        }

        private void UpdatePremiumValues()
        {
            // The show flags are copied before the validity check, so they follow the model even
            // when the texts are cleared below.
            this.ShowBreakeven = this._model.ShowBreakeven;
            this.ShowReturnIfBuy = this._model.ShowReturnIfBuy;
            this.ShowPremiums = this._model.ShowPremiums;

            // When the model is not valid for a forex option, the premium, date tooltip, breakeven
            // and date texts are set to empty.
            if (!this._model.IsValidForForexOption)
            {
                this.Premium = this.PremiumDateToolTip = this.Breakeven = this.PremiumDate = string.Empty;
                return;
            }

            // Premium and breakeven texts come from the helpers above. The premium date is
            // formatted as a UI date, with its tooltip built from the same model date.
            this.Premium = this.GetPremiumText();
            this.PremiumDateToolTip = TradeTicketUIHelper.GetToolTipForDate(this._model.PremiumDate, null);
            this.Breakeven = this.GetBreakevenText();
            this.ReturnIfBuy = this.GetReturnIfBuyText();
            this.PremiumDate = TradeTicketUIHelper.FormatDateTime(this._model.PremiumDate, DateTimeFormatType.UiDate);
        }
        #endregion

        #region Label Updates

        /// <summary>
        /// Each label update is independent of the others. They read only model units, the model
        /// kind and the instrument, never the value strings, so their order does not matter.
        /// </summary>
        private void UpdateLabels()
        {
            this.UpdateBidAskLabel();
            this.UpdatePremiumLabel();
            this.UpdateCostsLabel();
            this.UpdateNominalValueLabel();
            this.UpdateInterestLabel();
            this.UpdateBorrowingCostLabel();
        }

        /// <summary>
        /// Runs only from the constructor. A model that is not an order model leaves CostToolTip
        /// null.
        /// </summary>
        private void SetCostsTooltip()
        {
            // Only Orders
            if (this._model is IOrderModel)
                this.CostToolTip = Strings.CostsEntryOrderOnlyTooltip;
        }
        

        #endregion

        #region Boxed price

        /// <summary>
        /// Notification names for the premium, boxed price, underlying and contract-size
        /// properties. They are used only by the private setters in this class.
        /// </summary>
        public const string PremiumProperty = "Premium";
        public const string BreakevenProperty = "Breakeven";
        public const string ReturnIfBuyProperty = "ReturnIfBuy";
        public const string PremiumDateProperty = "PremiumDate";
        public const string PremiumDateToolTipProperty = "PremiumDateToolTip";
        public const string ShowBreakevenProperty = "ShowBreakeven";
        public const string ShowReturnIfBuyProperty = "ShowReturnIfBuy";
        public const string ShowPremiumsProperty = "ShowPremiums";
        public const string ShowSpotBidAskProperty = "ShowSpotBidAsk";
        public const string ShowSwapBidAskProperty = "ShowSwapBidAsk";
        public const string ShowBoxedPriceProperty = "ShowBoxedPrice";
        public const string BoxedPriceProperty = "BoxedPrice";
        private string _underlyingInstrument;
        public string UnderlyingInstrument
        {
            get
            {
                return this._underlyingInstrument;
            }
            private set
            {
                if (this._underlyingInstrument != value)
                {
                    this._underlyingInstrument = value;
                    this.OnPropertyChanged(UnderlyingInstrumentProperty);
                }
            }
        }

        private string _contractSize;
        public string ContractSize
        {
            get
            {
                return this._contractSize;
            }
            private set
            {
                if (this._contractSize != value)
                {
                    this._contractSize = value;
                    this.OnPropertyChanged(ContractSizeProperty);
                }
            }
        }

        private string _boxedPrice;
        public string BoxedPrice
        {
            get
            {
                return this._boxedPrice;
            }
            private set
            {
                if (this._boxedPrice != value)
                {
                    this._boxedPrice = value;
                    this.OnPropertyChanged(BoxedPriceProperty);
                }
            }
        }

        private bool _showBoxedPrice;
        public bool ShowBoxedPrice
        {
            get
            {
                return this._showBoxedPrice;
            }
            private set
            {
                if (this._showBoxedPrice != value)
                {
                    this._showBoxedPrice = value;
                    this.OnPropertyChanged(ShowBoxedPriceProperty);
                }
            }
        }

        private void UpdateBoxedPrice()
        {
            // The flag is copied on every call. The boxed price itself is formatted without DMA,
            // with the validity taken from the combined last-traded price type.
            this.ShowBoxedPrice = this._model.ShowBoxedPrice;

            this.BoxedPrice = this._formatting.FormatMarketPrice(
                this._model.BoxedPrice,
                this._model.Instrument,
                false,
                PriceAid.PriceTypeToPriceValidity(TradeHelper.GetLastTradedPriceType(this._model.BidPriceType, this._model.AskPriceType)));
        }
        #endregion

        #region Helper functions

        /// <summary>
        /// Fills an empty or null side with DefaultValue before formatting both through the "{0} /
        /// {1}" pattern. Example: a bid of 1.2345 and an empty ask give 1.2345 / -.
        /// </summary>
        private string SlashSeparate(string val1, string val2)
        {
            if (string.IsNullOrEmpty(val1))
            {
                val1 = this.DefaultValue;
            }

            if (string.IsNullOrEmpty(val2))
            {
                val2 = this.DefaultValue;
            }

            return this._formatting.Format("{0} / {1}", val1, val2);
        }

        #endregion

        #region Events

        // prop name helper to stop string creation
        internal const string AllProperties = "AllProperties";

        /// <summary>
        /// Routes each model property name to the smallest refresh that covers it. For Instrument
        /// the order is: values first, then panel visibility, row flags and labels, and finally the
        /// AllProperties notification. Names not listed fall through to default and are ignored.
        /// </summary>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Instrument":
                    this.PopulateAll();
                    this.SetVisibility();
                    this.UpdateVisibilityProperties();
                    this.UpdateLabels();
                    this.OnPropertyChanged(AllProperties);
                    break;
                case "DayHighBid":
                    this.UpdateDayHighBid();
                    break;
                case "DayLowAsk":
                    this.UpdateDayLowAsk();
                    break;
                case "PercentChange":
                    this.UpdatePercentChange();
                    break;
                case "OpenInterest":
                    this.UpdateOpenInterest();
                    break;
                case "ExerciseStyle":
                    this.UpdateExerciseStyle();
                    break;
                case "SettlementStyle":
                    this.UpdateSettlementStyle();
                    break;
                case LastPriceProperty:
                    this.UpdateLastPrice();
                    break;
                // The attribution tooltips are rebuilt, and the same property name is forwarded to
                // this view model's own listeners.
                case "DisplayExchangeId":
                    this.UpdateSourceAttributionTip();
                    this.OnPropertyChanged("DisplayExchangeId");
                    break;
                case "PriceData":
                    // For indices BidPriceType & AskPriceType aren't correct until prices come in.
                    this.PopulateAll();
                    // Unlike the Instrument case, this refreshes row flags after PopulateAll but
                    // does not call SetVisibility or UpdateLabels.
                    this.UpdateVisibilityProperties();
                    break;
                case "PriceType":
                    // SingleSpot/Payments - like the tray needs to show cost as SellCost only or as an average - sigh.
                    this.UpdateCosts();
                    this.UpdateCostsVisibility();
                    this.UpdateSummary();
                    break;
                case BidAskProperty:
                    this.UpdateBidAsk();
                    break;
                case BoxedPriceProperty:
                    this.UpdateBoxedPrice();
                    break;
                case NetPositionProperty:
                    this.UpdateNetPosition();
                    break;
                case NetOrdersProperty:
                    this.UpdateNetOrders();
                    break;
                // A change of buy/sell side only re-renders the net orders text, which also reads
                // ImpactsLongNet.
                case "BuySell":
                    this.UpdateNetOrders();
                    break;
                // Account and option type changes recompute the premium, breakeven and date texts,
                // then raise AllProperties.
                case "Account":
                case "OptionType":
                    this.UpdatePremiumValues();
                    this.OnPropertyChanged(AllProperties);
                    break;
                case ExpiryDateProperty:
                    this.UpdatePremiumValues();
                    this.OnPropertyChanged(AllProperties);
                    break;
                // Both names only raise IsCollapsed for the view. The backing field is not re-read
                // from the model here.
                case "InformationPanelCollapsed":
                case "VisualState":
                    this.OnPropertyChanged("IsCollapsed");
                    break;
                // Amount, order price and order type changes refresh only the nominal values here.
                // Costs and interest are not recomputed in this handler.
                case "Amount":
                case "OrderPrice":
                case "OrderType":
                    this.UpdateNominalValues();
                    break;
                default:
                    break;
            }
        }

        private void ModelLocaleChanged(object sender, EventArgs e)
        {
            // A locale change re-runs every value update so that numbers and dates are
            // reformatted. Labels and visibility flags are not touched.
            this.PopulateAll();
        }

        private void ModelTradeDataUpdated(object sender, EventArgs e)
        {
            // Refreshes the premium texts, value date, summary, costs and cost visibility after
            // the model reports new trade data.
            this.UpdatePremiumValues();
            this.UpdateValueDate();
            this.UpdateSummary();
            this.UpdateCosts();
            this.UpdateCostsVisibility();
        }
        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            // Removes the three handlers added in the constructor, so the model's events no longer
            // keep this view model reachable. _model is assigned non-null in the constructor, so
            // the check only guards against that changing.
            if (this._model != null)
            {
                this._model.PropertyChanged -= this.ModelPropertyChanged;
                this._model.LocaleChanged -= this.ModelLocaleChanged;
                this._model.TradeDataUpdated -= this.ModelTradeDataUpdated;
            }
        }

        #endregion
    }
}
