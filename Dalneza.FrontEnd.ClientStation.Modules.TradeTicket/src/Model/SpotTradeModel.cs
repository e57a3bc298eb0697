/*
 * Connects a trade interface to the trade ticket view. Most properties and commands pass straight
 * through to the current TradeInterface, while enable flags and trade-feed figures are cached here
 * so their change notifications fire only on real changes. SetTradeInterface swaps the interface:
 * it moves the event subscriptions and the TradeLogic and account-allocation validators from the
 * old interface to the new one, then replays the saved ModuleProperties onto it. Events from the
 * interface come back through private handlers that turn them into PropertyChanged names, shell
 * messages, approve-order and disclaimer events, and related-orders launch requests. Settings such
 * as max slippage, forward date and panel states are written back to ModuleProperties as they
 * change. During order approval the OrderPrice notification is held by a counter and raised once
 * when approval ends.
 */
using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Helpers;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
    /// <summary>
    /// Model of the TradeTicket module. Uses ISpotTradeInterface to do the actual work.
    /// Raises PropertyChangedEvents for the main properties.
    /// </summary>
    public class SpotTradeModel : TabInformationModelBase<ISpotTradeInterface>, ISpotTradeModel
    {
        /// <summary>
        /// Passed to OnShellMessageChanged as the code for information messages from the trade
        /// interface. The warning and error codes below are used the same way, and SetValueDate
        /// also uses the warning code when an ArgumentException rejects a forward instrument.
        /// </summary>
        private const int InfoMessageCode = 306;
        private const int WarningMessageCode = 305;
        private const int ErrorMessageCode = 304;
        /// <summary>
        /// Bit mask tested against ModuleProperties.ConfigMode in SetTradeInterface. Only when this
        /// bit is set are advanced amount value formats enabled on the new TradeLogic.
        /// </summary>
        private const int ConfigModeNew = 4;

        /// <summary>
        /// Rechecks the account against the trade interface on every account or instrument change.
        /// While an interface is set, it is also one of the two validators held in the aggregate.
        /// </summary>
        private readonly AccountAllocationValidator _accountAllocationValidator;
        /// <summary>
        /// Counts OrderPrice notifications held back during order approval.
        /// TradeInterfaceTradeDataUpdated only raises it from 0 to 1, DeferOrderPriceChanged never
        /// leaves it below 0, and the held notification fires when a release brings it back to 0.
        /// </summary>
        private int _deferringOrderPriceChanged;
        // while including the value processing flow, this member does tell if order prices changes must not affect their
        // values written on the view
        private bool _isApprovingOrders;
        /// <summary>
        /// Cached copy of TradeInterface.IsPropertyChangeAllowed as of the last trade state update,
        /// kept so that Enabled notifies only when the value flips.
        /// </summary>
        private bool _isEnabled;

        // boolean properties UI elements are based upon to allow or disallow actions along with Canxxxx and HasxxxPrices properties

        private bool _priceBidEnabled;
        private bool _priceAskEnabled;
        private bool _joinBidEnabled;
        private bool _joinOfferEnabled;
        /// <summary>
        /// Exposed as Validator. Its members are swapped by SetTradeInterface, and any change in
        /// its result is forwarded as a "ValidationResult" property change.
        /// </summary>
        private readonly ValidationAggregator _validatorAggregator;

        /// <summary>
        /// Trade-feed figures are written only by TradeInterfaceTradeFeedUpdate and
        /// ResetTradeFeedValues. NaN, or 0 for the exchange id, means no value has been received
        /// since the instrument last changed.
        /// </summary>
        private double _lastPrice;
        private double _dayHighBid;
        private double _dayLowAsk;
        private int _displayExchangeId;
        private double _percentChange;
        private double _openInterest;

        /// <summary>
        /// The base class starts with a NullSpotTradeInterface, so every forwarding property has a
        /// target before SetTradeInterface is first called. The net value alerters, the three order
        /// adapters and the validator aggregate are created here and nowhere else in the class.
        /// </summary>
        public SpotTradeModel(IModelFactory modelFactory, IInstrumentAlerterFactory instrumentAlerterFactory,
            ITradeTicketModuleProperties moduleProperties, IShell shell, IAdapterFactory adapterFactory, Dalneza.Mits2.Communication.Clients.IClientInformation clientInfo)
            : base(instrumentAlerterFactory, modelFactory, moduleProperties, clientInfo, new NullSpotTradeInterface(), shell)
        {
            // The factory must be non-null because all three order adapters come from it. The
            // other arguments go to the base class unchecked here.
            if(adapterFactory == null)
            {
                throw new ArgumentNullException("adapterFactory");
            }

            InitializeNetValueAlerters();

            PrimaryOrder = adapterFactory.CreateOpenOrderItemAdapter();
            StopLossOrder = adapterFactory.CreateOpenOrderItemAdapter();
            TakeProfitOrder = adapterFactory.CreateOpenOrderItemAdapter();
            _validatorAggregator = new ValidationAggregator();
            // Subscribed once for the model's lifetime and detached in Dispose. Validation changes
            // from whichever interface is current therefore reach the view as "ValidationResult".
            _validatorAggregator.ValidationResultChanged += ValidationAggregatorValidationResultChanged;
            _accountAllocationValidator = new AccountAllocationValidator();
        }

        #region ISpotTradeModel members

        /// <summary>
        /// Callers can only read this; TradeInterfaceTradeStateUpdated is its only writer. It
        /// raises "Enabled" only when the value changes.
        /// </summary>
        public bool Enabled
        {
            get { return _isEnabled; }
            private set
            {
                if(_isEnabled != value)
                {
                    _isEnabled = value;
                    OnPropertyChanged("Enabled");
                }
            }
        }

        /// <summary>
        /// flag showning that related orders support in currently traded instrument on this tab
        /// should be used in the Related Orders checkbox's Enabled state
        /// </summary>
        public bool RelatedOrdersSupportedByInstrument
        {
            // Read live from the interface, so after SetTradeInterface it reflects the new
            // instrument's support without any extra notification.
            get { return TradeInterface.SupportsExternalRelatedOrdersModule; }
        }

        /// <summary>
        /// flag showing whether if after making a trade there should appear a RelatedOrders third party widnow
        /// UI elements should directly bind to this property for value, value changed events and also for
        /// setting the new value
        /// </summary>
        public bool OpenRelatedOrdersAfterTrade
        {
            get
            {
                return ModuleProperties.ShowAddRelatedOrders;
            }
            // The value is stored in ModuleProperties, so it persists with the module's settings.
            // The notification is raised under the name "AddRelatedOrdersProperty", not under this
            // property's name. It is raised on every set, even when the value is unchanged, and
            // RestoreGeneralProperties relies on that to refresh bindings.
            set
            {
                ModuleProperties.ShowAddRelatedOrders = value;

                OnPropertyChanged("AddRelatedOrdersProperty");
            }
        }


        /// <summary>
        /// flag showing whether the AddRelatedOrders checkbox was chosen by a user [value changed from the default]
        /// will load and store this value to the module properties
        /// </summary>
        public bool OpenRelatedOrdersAfterTradeSetByUser
        {
            get
            {
                return ModuleProperties.ShowAddRelatedOrdersSetByUser;
            }
            // Only stores the flag in ModuleProperties; no property change is raised for it.
            set
            {
                ModuleProperties.ShowAddRelatedOrdersSetByUser = value;
            }
        }

        public bool IsTradingEnabled
        {
            get { return TradeInterface.IsTradingEnabled; }
        }

        /// <summary>
        /// Fetched from the interface on each read; nothing is cached here.
        /// </summary>
        public override ContractParameters ContractParameters
        {
            get { return TradeInterface.GetContractParameters(); }
        }

        /// <summary>
        /// Reflects the <see cref="PriceAttributes"/> according to the DalnezaTrader UI guidelines
        /// </summary>
        public bool PriceBidEnabled
        {
            get { return _priceBidEnabled; }
            // Written only from TradeInterface.PriceBidVisible during a trade state update; the
            // ask side below works the same way from PriceAskVisible.
            private set
            {
                if(_priceBidEnabled != value)
                {
                    _priceBidEnabled = value;
                    OnPropertyChanged("PriceBidEnabled");
                }
            }
        }

        /// <summary>
        /// Reflects the <see cref="PriceAttributes"/> according to the DalnezaTrader UI guidelines
        /// </summary>
        public bool PriceAskEnabled
        {
            get { return _priceAskEnabled; }
            private set
            {
                if(_priceAskEnabled != value)
                {
                    _priceAskEnabled = value;
                    OnPropertyChanged("PriceAskEnabled");
                }
            }
        }

        /// <summary>
        /// Whether we should respond to a ClickJoinBid, ClickJoinOffer event
        /// </summary>
        public bool JoinBidEnabled
        {
            get { return _joinBidEnabled; }
            // Set from CanAdvancedOrderTrade(JOINBID) on each trade state update, and notifies
            // only when the result changes.
            private set
            {
                if(_joinBidEnabled != value)
                {
                    _joinBidEnabled = value;
                    OnPropertyChanged("JoinBidEnabled");
                }
            }
        }

        public bool JoinOfferEnabled
        {
            get { return _joinOfferEnabled; }
            // Set from CanAdvancedOrderTrade(JOINOFFER) together with JoinBidEnabled, with the
            // same notify-on-change rule.
            private set
            {
                if(_joinOfferEnabled != value)
                {
                    _joinOfferEnabled = value;
                    OnPropertyChanged("JoinOfferEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets the show join bid offer.
        /// </summary>
        /// <value>
        /// The show join bid offer.
        /// </value>
        public bool ShowJoinBidOffer
        {
            get
            {
                return ModuleProperties.ShowJoinBidOffer;
            }
            // Compares against the stored module property first. Restoring the same value from
            // RestoreCollapsiblePanels therefore raises nothing.
            set
            {
                if(ModuleProperties.ShowJoinBidOffer != value)
                {
                    ModuleProperties.ShowJoinBidOffer = value;
                    OnPropertyChanged("ShowJoinBidOffer");
                }
            }
        }

        public bool ShowMaxSlippage { get { return TradeInterface.SupportsMaxSlippage; } }

        public bool EnableMaxSlippage { get { return TradeInterface.EnableMaxSlippage; } }

        public bool UseMaxSlippage
        {
            get
            {
                return TradeInterface.UseMaxSlippage;
            }
            // Writes to the interface only when the value differs, then always copies the
            // interface's value back into ModuleProperties. The saved setting is what the
            // interface kept, which may not be the value passed in. The "UseMaxSlippage" branch of
            // TradeInterfacePropertyChanged uses this to persist changes made inside the
            // interface.
            set
            {
                if(TradeInterface.UseMaxSlippage != value)
                {
                    TradeInterface.UseMaxSlippage = value;
                }
                
                ModuleProperties.UseMaxSlippage = TradeInterface.UseMaxSlippage;
            }
        }


        public DistanceFormat MaxSlippageFormat
        {
            get { return TradeInterface.MaxSlippageFormat; }
            // Same pattern as UseMaxSlippage: conditional write to the interface, then the
            // interface's resulting format is saved.
            set
            {
                if(TradeInterface.MaxSlippageFormat != value)
                {
                    TradeInterface.MaxSlippageFormat = value;
                }

                ModuleProperties.MaxSlippageFormat = TradeInterface.MaxSlippageFormat;
            }
        }

        public double MaxSlippageValue
        {
            get { return TradeInterface.MaxSlippageValue; }
            set
            {
                // MathHelper.DoublesDiffer decides whether the interface needs the new value.
                // Afterwards the interface's value is saved, as with the other max slippage
                // setters.
                if(MathHelper.DoublesDiffer(TradeInterface.MaxSlippageValue, value))
                {
                    TradeInterface.MaxSlippageValue = value;
                }
                
                ModuleProperties.MaxSlippageValue = TradeInterface.MaxSlippageValue;
            }
        }

        public double MaxSlippageAdvancedTradeSellPrice { get { return TradeInterface.MaxSlippageAdvancedTradeSellPrice; } }

        public double MaxSlippageAdvancedTradeBuyPrice { get { return TradeInterface.MaxSlippageAdvancedTradeBuyPrice; } }

        public bool UseEstimatedCfdPrice
        {
            get
            {
                return TradeInterface.UseEstimatedCfdPrice;
            }
        }

        public double GetMaxSlippageValue(DistanceFormat format)
        {
            // Returns the max slippage converted by the interface into the requested format; no
            // value here is involved.
            return TradeInterface.GetMaxSlippageValue(format);
        }

        /// <summary>
        /// Property aggregating several validation results:
        /// date selection; the result of tradelogic's validation.
        /// </summary>   
        public override IValidator Validator
        {
            // The same aggregate object is returned for the model's whole lifetime; only its
            // member validators change.
            get { return _validatorAggregator; }
        }

        /// <summary>
        /// Notifies that TradeInterface's quote has been updated (vs. DataUpdatedEvent).
        /// </summary>
        public event EventHandler QuotesUpdated;

        /// <summary>
        /// A major event. Always results with the ApproveOrder process, which the view must react to with the modal
        /// form display doing user interactions with the aggregate of OpenOrderItemAdapters.
        /// </summary>
        public event EventHandler<ApproveOrderTradeEventArgs> ApproveOrders;

        /// <summary>
        /// Will cause displaying single combined disclaimer for a trade which contains two legs.
        /// </summary>
        public event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;


        public event EventHandler<ModuleLaunchEventArgs> ModuleLaunchRequired;

        #endregion

        #region information panel properties

        /// <summary>
        /// The setter compares with !=, and NaN never equals NaN, so writing NaN over NaN (as
        /// ResetTradeFeedValues does) still raises "LastPrice". DayHighBid, DayLowAsk,
        /// PercentChange and OpenInterest below behave the same.
        /// </summary>
        public override double LastPrice
        {
            get { return _lastPrice; }
            protected set
            {
                if(_lastPrice != value)
                {
                    _lastPrice = value;
                    OnPropertyChanged("LastPrice");
                }
            }
        }

        public override double DayHighBid
        {
            get { return _dayHighBid; }
            protected set
            {
                if(_dayHighBid != value)
                {
                    _dayHighBid = value;
                    OnPropertyChanged("DayHighBid");
                }
            }
        }

        public override double DayLowAsk
        {
            get { return _dayLowAsk; }
            protected set
            {
                if(_dayLowAsk != value)
                {
                    _dayLowAsk = value;
                    OnPropertyChanged("DayLowAsk");
                }
            }
        }

        /// <summary>
        /// An integer, so it has no NaN case: resetting to 0 raises a notification only when the id
        /// was not already 0.
        /// </summary>
        public override int DisplayExchangeId
        {
            get { return _displayExchangeId; }
            protected set
            {
                if(_displayExchangeId != value)
                {
                    _displayExchangeId = value;
                    OnPropertyChanged("DisplayExchangeId");
                }
            }
        }

        public override double PercentChange
        {
            get { return _percentChange; }
            protected set
            {
                if(_percentChange != value)
                {
                    _percentChange = value;
                    OnPropertyChanged("PercentChange");
                }
            }
        }

        public override double OpenInterest
        {
            get { return _openInterest; }
            protected set
            {
                if(_openInterest != value)
                {
                    _openInterest = value;
                    OnPropertyChanged("OpenInterest");
                }
            }
        }

        /// <summary>
        /// The flag lives on the current interface, not here. After SetTradeInterface it reads
        /// whatever the new interface holds.
        /// </summary>
        public override bool RequireTradeFeed
        {
            get { return TradeInterface.EnableTradeFeed; }
            set { TradeInterface.EnableTradeFeed = value; }
        }

        // presentation flags used by the view
        public override bool ShowPercentChange
        {
            get { return TradeInterface.SupportsPercentChange; }
        }

        public override bool ShowLotSize
        {
            get { return TradeInterface.SupportsLotSize; }
        }

        public override bool ShowContractSize
        {
            get { return TradeInterface.SupportsContractSize; }
        }

        public override bool ShowUnderlyingInstrument
        {
            get { return TradeInterface.SupportsUnderlyingInstrument; }
        }

        public override bool ShowDayHighBid
        {
            get { return TradeInterface.SupportsDayHighBid; }
        }

        public override bool ShowDayLowAsk
        {
            get { return TradeInterface.SupportsDayLowAsk; }
        }

        public override bool ShowExpiryDate
        {
            get { return TradeInterface.SupportsExpiryDate; }
        }

        public override bool ShowNoticeDate
        {
            get { return TradeInterface.SupportsNoticeDate; }
        }

        public override bool InformationPanelEnabledFromState
        {
            // Depends only on whether an instrument is selected, not on the interface's
            // capabilities.
            get { return Instrument != null; }
        }


        public override bool ShowBorrowingCost { get { return TradeInterface.SupportsBorrowingCost; } }

        public override bool ShowInterest { get { return TradeInterface.SupportsInterest; } }

        public override bool ShowSingleSpotCost { get { return TradeInterface.SupportsSingleSpotCost; } }

        /// <summary>
        /// The value date label is shown only when the interface supports it and the selector is
        /// hidden. For example, an Fx instrument makes ValueDateSelectorVisible true, so this
        /// returns false even with support.
        /// </summary>
        public override bool ShowValueDate { get { return TradeInterface.SupportsValueDate && !ValueDateSelectorVisible; } }

        #endregion

        #region center panel properties; for data and buttons

        public override bool ShowCosts { get { return TradeInterface.SupportsCosts; } }

        public override bool ShowNominalValue { get { return TradeInterface.SupportsNominalValue; } }

        public override bool ShowLastTraded { get { return TradeInterface.SupportsLastTraded; } }

        public override bool InterestRatesValid
        {
            get
            {
                return TradeInterface.InterestRatesValid;
            }
        }

        public override bool UseOneDayInterestDecimals
        {
            // Fixed to true, so the view uses OneDayInterestDecimals from the interface for every
            // instrument.
            get
            {
                return true;
            }
        }

        public override double BuyCost
        {
            get { return TradeInterface.CostBuy; }
        }

        public override double SellCost
        {
            get { return TradeInterface.CostSell; }
        }

        public override double CostIfFilled
        {
            get { return TradeInterface.CostIfFilled; }
        }

        public override double BuyInterest
        {
            get
            {
                return TradeInterface.BuyInterest;
            }
        }

        public override double SellInterest
        {
            get
            {
                return TradeInterface.SellInterest;
            }
        }

        public override double BorrowingCost
        {
            get
            {
                // Borrowing cost is taken from the sell-side figure SellTradeBorrowingCost.
                return TradeInterface.SellTradeBorrowingCost;
            }
        }

        public override int OneDayInterestDecimals
        {
            get
            {
                return TradeInterface.OneDayInterestDecimals;
            }
        }

        public override DateTime ValueDate
        {
            get
            {
                // When the interface supports forwards, the spot value date is reported here
                // instead of ValueDate.
                if(TradeInterface.SupportsForwards)
                {
                    return TradeInterface.SpotValueDate;
                }
                else
                {
                    return TradeInterface.ValueDate;
                }
            }
        }

        public ForwardDate[] SupportedForwardDates
        {
            get
            {
                // With no interface, a one-element array holding ForwardDate.Empty is returned
                // rather than null, so callers always get a list to bind.
                if(TradeInterface == null)
                {
                    return new ForwardDate[] {ForwardDate.Empty};
                }

                return TradeInterface.SupportedForwardDates;
            }
        }

        public DateTime SpotValueDate
        {
            get
            {
                return TradeInterface.SpotValueDate;
            }
        }

        public DateTime MinForwardDate
        {
            get
            {
                return TradeInterface.MinForwardDate;
            }
        }

        /// <summary>
        /// Gets the forward date.
        /// </summary>
        /// <value>
        /// The forward date.
        /// </value>
        public ForwardDate ForwardDate
        {
            get
            {
                return TradeInterface.ForwardDate;
            }
        }

        public override double SpotBid
        {
            get { return TradeInterface.SpotBid; }
        }

        public override double SpotAsk
        {
            get { return TradeInterface.SpotAsk; }
        }

        public override double SwapBid
        {
            get { return TradeInterface.SwapBid; }
        }

        public override double SwapAsk
        {
            get { return TradeInterface.SwapAsk; }
        }

        public override bool ShowSwapBidAsk
        {
            get { return TradeInterface.SupportsSwapBidAsk; }
        }

        public override bool ShowSpotBidAsk
        {
            get
            {
                return TradeInterface.SupportsSpotBidAsk;
            }
        }

        public bool ForwardInfoVisible
        {
            get
            {
                // The && stops evaluation before the cast when there is no instrument. With an
                // instrument, the runtime object must be an Instrument for the cast to succeed.
                return Instrument != null && ((Instrument)Instrument).Type == InstrumentTypes.Forward;
            }
        }

        public bool ValueDateSelectorVisible
        {
            get
            {
                // True when there is no instrument, when the instrument is Fx, or when it can be
                // traded as a forward. Any one of these also hides the value date label through
                // ShowValueDate.
                return Instrument == null
                    || ((Instrument)Instrument).Type == InstrumentTypes.Fx
                    || Instrument.IsTradableAs(InstrumentTypes.Forward);
            }
        }

        public void SetValueDate(ForwardDate forwardDate, ForwardDateType type)
        {
            // Does nothing without an instrument, or when the interface rejects forward dates for
            // the current one.
            if(Instrument == null || !TradeInterface.IsForwardDateValidForInstrument())
            {
                return;
            }

            InstrumentData forwardInstrument = InstrumentData.NoInstrument;

            try
            {
                forwardInstrument = TradeInterface.GetInstrumentTradeableAsForwardIfPossible(Instrument, type);
            }
            catch(ArgumentException e)
            {
                // A rejected conversion becomes a warning in the shell and leaves
                // forwardInstrument as InstrumentData.NoInstrument. The date is then applied only
                // if that still passes the null and IsValid check below.
                OnShellMessageChanged(e.Message, WarningMessageCode);
            }

            if(forwardInstrument != null && forwardInstrument.IsValid)
            {
                TradeInterface.SetForwardDate(forwardInstrument, forwardDate);
                // Saves the forward date the interface ended up with, not the forwardDate
                // argument. RestoreGeneralProperties later replays this saved date and its Type.
                ModuleProperties.ForwardDate = TradeInterface.ForwardDate;
            }
        }

        /// <summary>
        /// Gets the order parameters for the given AdvancedTradeType: even in absent of trade interface, the ViewModel
        /// requires a running TradeLogic for the validation's sake.
        /// </summary>
        /// <param name="trade">The advanced order type, either JOIN BID/OFFER or MARKET STOP/LOSS</param>
        /// <returns>The generated <see cref="OrderParameters"/></returns>
        public OrderParameters GetAdvancedOrderTradeOrderParameters(AdvancedTradeType trade)
        {
            // The interface builds the parameters; this model adds nothing and caches nothing.
            return TradeInterface.GetAdvancedOrderTradeOrderParameters(trade);
        }

        /// <summary>
        /// Processes a direct trade, including MARKETNOW and MARKETLIMIT
        /// </summary>
        /// <param name="type">The <see cref="BuySellType"/>.</param>
        public bool ProcessTrade(BuySellType type)
        {
            // Returns the interface's RequestTrade result unchanged.
            return TradeInterface.RequestTrade(type); // it's the Trader button
        }

        /// <summary>
        /// Processes the advanced order trade.
        /// </summary>
        /// <param name="type">The <see cref="AdvancedTradeType"/>.</param>
        public bool ProcessTrade(AdvancedTradeType type)
        {
            return TradeInterface.RequestAdvancedOrderTrade(type);
        }

        /// <summary>
        /// Processes a cancel request: either cancels a quote request or a "quick trade enabling".
        /// </summary>
        public void ProcessCancel()
        {
            // A pending quote request takes precedence over a quick-trade enabling. When neither
            // can be cancelled, nothing happens and no result is reported.
            if(CanCancelQuote)
            {
                TradeInterface.CancelQuoteRequest();
            }
            else if(CanCancelEnableQuickTrade)
            {
                TradeInterface.CancelEnableQuickTrade();
            }
        }

        /// <summary>
        /// Processes the link (chain) button: either requests a quote or engages quick trading mode.
        /// </summary>
        /// <returns>true or false depending on whether either of operation has been done</returns>
        public bool ProcessLink()
        {
            // Checks in fixed priority (cancel quote, request quote, cancel quick-trade enabling,
            // enable quick trade) and runs only the first that is possible. For example, with a
            // quote pending and quick trade available, only CancelQuoteRequest runs. The result is
            // false only when none of the four applies.
            bool result = true;

            if(CanCancelQuote)
            {
                TradeInterface.CancelQuoteRequest();
            }
            else if(CanRequestQuote)
            {
                TradeInterface.RequestQuote();
            }
            else if(CanCancelEnableQuickTrade)
            {
                TradeInterface.CancelEnableQuickTrade();
            }
            else if(CanEnableQuickTrade)
            {
                TradeInterface.EnableQuickTrade();
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Gets the bid price movement
        /// </summary>
        public PriceMovement BidPriceMovement
        {
            get { return TradeInterface.BidPriceMovement; }
        }

        /// <summary>
        /// Gets the ask price movement
        /// </summary>
        public PriceMovement AskPriceMovement
        {
            get { return TradeInterface.AskPriceMovement; }
        }

        public bool SupportsRequestQuote
        {
            get { return TradeInterface.SupportsRequestQuote; }
        }

        public bool SupportsDirectTrade(BuySellType buySell)
        {
            return TradeInterface.SupportsDirectTrade(buySell);
        }

        public bool CanQuickTrade(BuySellType buySell)
        {
            return TradeInterface.CanQuickTrade(buySell);
        }

        public bool GetHasAdvancedOrderPrices(AdvancedTradeType type)
        {
            return TradeInterface.GetHasAdvancedOrderPrices(type);
        }

        public AdvancedTradeType CurrentQuickTrade(BuySellType buySell)
        {
            return TradeInterface.CurrentQuickTrade(buySell);
        }

        public bool CanDirectTrade(BuySellType buySell)
        {
            return TradeInterface.CanDirectTrade(buySell);
        }

        public bool CanAdvancedOrderTrade(AdvancedTradeType trade)
        {
            return TradeInterface.CanAdvancedOrderTrade(trade);
        }

        public bool CanRequestQuote
        {
            get { return TradeInterface.CanRequestQuote; }
        }

        public bool CanCancelQuote
        {
            get { return TradeInterface.CanCancelQuoteRequest; }
        }

        public bool CanEnableQuickTrade
        {
            get { return TradeInterface.CanEnableQuickTrade; }
        }

        public bool CanCancelEnableQuickTrade
        {
            get { return TradeInterface.CanCancelEnableQuickTrade; }
        }

        public PriceAttributes PriceAttributes
        {
            get { return TradeInterface.PriceAttributes; }
        }

        public bool ShowSpreadLabel
        {
            get { return TradeInterface.SupportsSpreadLabel; }
        }

        #region Help guidelines: allocation elements visibility controls

        public override bool AllocationPreviewBuy
        {
            // The buy-side allocation preview is offered if any buy path is open: a direct buy,
            // JOINBID or MARKETSTOP. AllocationPreviewSell mirrors this with a direct sell,
            // JOINOFFER and MARKETLOSS.
            get { return TradeInterface.CanDirectTrade(BuySellType.Buy) || TradeInterface.CanAdvancedOrderTrade(AdvancedTradeType.JOINBID) || TradeInterface.CanAdvancedOrderTrade(AdvancedTradeType.MARKETSTOP); }
        }

        public override bool AllocationPreviewSell
        {
            get { return TradeInterface.CanDirectTrade(BuySellType.Sell) || TradeInterface.CanAdvancedOrderTrade(AdvancedTradeType.JOINOFFER) || TradeInterface.CanAdvancedOrderTrade(AdvancedTradeType.MARKETLOSS); }
        }

        #endregion

        #endregion

        #region valueprovider properties used for bottom tabbed panel: relatedorders/margin

        /// <summary>
        /// Creates a new instance of a RelatedOrdersModel. This is normally the first instance but there are cases in which there could be a reconstruction of a SpotTradeModel.
        /// </summary>
        /// <returns>An instance of <see cref="IRelatedOrdersModel"/>.</returns>
        public Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces.IRelatedOrdersModel CreateRelatedOrdersModel()
        {
            // Hands this model to the factory as the related orders model's source, together with
            // the shell and module properties.
            return ModelFactory.CreateRelatedOrdersModel(this, Shell, ModuleProperties);
        }

        public IMarginModel CreateMarginModel(ISynchronizeInvoke synchronize)
        {
            // The synchronize object is passed through to the factory with this model and the
            // shell.
            return ModelFactory.CreateMarginModel(this, synchronize, Shell);
        }

        /// <summary>
        /// Whether the Buy side of MarginPanel should be shown.
        /// </summary>
        public bool ShowBuyMargin
        {   
            // Both margin sides are fixed to visible, whatever the instrument.
            get { return true; }
        }

        /// <summary>
        /// See <see cref="ShowBuyMargin"/>
        /// </summary>
        public bool ShowSellMargin
        {
            get { return true; }
        }

        /// <summary>
        /// Returns true if the Margin tab-Panel is enabled by the Module Settings / Layout Properties menu
        /// </summary>
        public bool MarginPanelEnabledFromSettings
        {
            get { return ModuleProperties.MarginPanelVisible; }
            // Reads and writes ModuleProperties directly without raising a property change;
            // MarginPanelCollapsed below does the same.
            set { ModuleProperties.MarginPanelVisible = value; }
        }

        /// <summary>
        /// Collapsor methods to expand / collapse the Margin tab-Panel
        /// </summary>
        public bool MarginPanelCollapsed
        {
            get { return ModuleProperties.MarginPanelCollapsed; }
            set { ModuleProperties.MarginPanelCollapsed = value; }
        }

        /// <summary>
        /// Returns true if the Margin tab-Panel can be used. Dependent upon currently marked instruments
        /// </summary>
        public bool MarginPanelEnabledFromState
        {
            get
            {
                // Needs margin support from the interface and a client, found for
                // Account.ClientId, that is neither null nor Client.None.
                if(!TradeInterface.SupportsMargin)
                {
                    return false;
                }

                var client = ClientInformation.GetClient(Account.ClientId);

                return client != null && client != Client.None;
            }
        }

        /// <summary>
        /// Open when the interface supports open/close types, otherwise None.
        /// </summary>
        public OpenCloseType OpenClose { get { return TradeInterface.SupportsOpenCloseType ? OpenCloseType.Open : OpenCloseType.None; } }

        /// <summary>
        /// Margin prices come from the dealer bid and ask held by the base class, matching the
        /// fixed true of MarginPriceBasedOnMarketPrice.
        /// </summary>
        public double MarginBidPrice { get { return DealerBid.Value; } }

        public double MarginAskPrice { get { return DealerAsk.Value; } }

        public bool MarginPriceBasedOnMarketPrice { get { return true; } }

        public bool MarginRequestCurrentlyPossible
        {
            get
            {
                // Both the general price validity and the margin-specific check must hold before a
                // margin request is made.
                return TradeInterface.HasValidPrices
                       && TradeInterface.AreCurrentPricesValidForMargin;
            }
        }

        public OrderRelationTypes SupportedOrderRelationTypes
        {
            // Fixed answers: no order relation types are supported, and IsOrderBlocked below
            // returns false for every order type.
            get { return OrderRelationTypes.None; }
        }

        public bool IsOrderBlocked(OrderItemType orderType)
        {
            return false;
        }

        /// <summary>
        /// Primary order's enabled field controlling flag
        /// </summary>
        public IOpenOrderItemAdapter PrimaryOrder { get; private set; }

        /// <summary>
        /// Stop loss's enabled field controlling flag
        /// </summary>
        public IOpenOrderItemAdapter StopLossOrder { get; private set; }

        /// <summary>
        /// Take profit's enabled field controlling flag
        /// </summary>
        public IOpenOrderItemAdapter TakeProfitOrder { get; private set; }

        public bool IsEditingOrders
        {
            // This model never reports an editing state or rejected orders; both flags are fixed
            // false.
            get { return false; }
        }

        public bool OrdersWereRejected { get { return false; } }

        /// <summary>
        /// Whether the RelatedOrders bottom tab-Panel is collapsed
        /// </summary>
        public bool RelatedOrdersPanelCollapsed { get; set; }

        /// <summary>
        /// Returns true when the RelatedOrders bottom tab-Panel is enabled by the Module Settings / Layout Properties menu
        /// </summary>
        public bool RelatedOrdersPanelEnabledFromSettings { get; set; }

        /// <summary>
        /// Returns true if the RelatedOrders bottom tab-Panel can be used, dependent upon currently marked instruments
        /// </summary>
        public bool RelatedOrdersPanelEnabledFromState { get { return true; } }

        #endregion

        /// <summary>
        /// TradeInterface subscribes the check of order prices on DataUpdated, which in turn also invokes check of
        /// trade feed updates... however the approve orders process collides with that tradeDataUpdated; thus only the
        /// in between only one event at a time is sent to the clients
        /// </summary>
        /// <param name="isApprovingOrders"></param>
        public void SetIsApprovingOrders(bool isApprovingOrders)
        {
            // Ending approval while an OrderPrice notification is held releases it: the counter
            // drops from 1 to 0 and DeferOrderPriceChanged raises "OrderPrice" once. Starting
            // approval only sets the flag; holding begins at the next valid trade data update.
            _isApprovingOrders = isApprovingOrders;

            if(!_isApprovingOrders && IsOrderPriceChangedDefered())
            {
                DeferOrderPriceChanged(false);
            }
        }

        public void SetTradeInterface(ISpotTradeInterface tradeInterface)
        {
            // A null argument is compared as NullTradeInterface. Passing null while the null
            // object is current therefore counts as no change and keeps the current subscriptions
            // and validators.
            var instrumentChanged = TradeInterface != (tradeInterface ?? NullTradeInterface);

            if(instrumentChanged)
            {
                if(IsTradeInterfaceSet())
                {
                    // The outgoing interface's validators are removed before the reference is
                    // replaced, while TradeInterface.TradeLogic still names the old logic.
                    _validatorAggregator.RemoveValidatorRange(
                        new IValidator[]
                        {
                            TradeInterface.TradeLogic,
                            _accountAllocationValidator
                        }
                        );
                }

                // The old interface is detached before the new one is assigned, so it can no
                // longer call into this model. Subscribing after the assignment attaches the
                // handlers to the new interface.
                UnsubscribeFromTradeInterface();

                TradeInterface = tradeInterface;

                SubscribeToTradeInterface();

                if(TradeInterface != null && TradeInterface.TradeLogic != null)
                {
                    // Example: ConfigMode 6 (binary 110) & 4 gives 4, so advanced formats are
                    // enabled. ConfigMode 3 (binary 011) & 4 gives 0, so they are disabled.
                    TradeInterface.TradeLogic.EnableAdvancedAmountValueFormats = (ModuleProperties.ConfigMode & ConfigModeNew) == ConfigModeNew;
                }
            }

            // restores tradeinterface - by tradelogic - its modulepropery saved previously
            // so this method may do it - if the TradeInterface is already OK
            if(IsTradeInterfaceSet())
            {
                // Runs on every call with a set interface, including when the interface did not
                // change, so saved module properties are re-applied each time.
                RestoreModuleProperties();
            }

            if(instrumentChanged && IsTradeInterfaceSet())
            {
                // Added only when the interface changed, so repeated calls with the same interface
                // do not put TradeLogic or the allocation validator into the aggregate twice. This
                // happens after the restore step above.
                _validatorAggregator.AddValidatorRange(
                    new IValidator[]
                    {
                        TradeInterface.TradeLogic,
                        _accountAllocationValidator
                    }
                    );
            }
        }

        /// <summary>
        /// Replays saved settings in a fixed order: first the account, through the same handler the
        /// interface's own "Account" change uses, then instrument-dependent state, panels, amount
        /// and value date, allocation and max slippage. Trade logic is resumed last.
        /// </summary>
        private void RestoreModuleProperties()
        {
            // set the account first, so we can apply a trade template etc
            TradeInterfacePropertyChanged(TradeInterface.TradeLogic, new PropertyChangedEventArgs("Account"));
            // Called without true, so alerters and allocation validation are refreshed but feed
            // values and the amount are kept. The amount restored just after is therefore not
            // cleared.
            OnInstrumentChanged();
            RestoreCollapsiblePanels();
            RestoreGeneralProperties();
            RestoreAllocationProperties();
            RestoreMaxSlippageProperties();

            // Resumes only a suspended trade logic, and only once an account and a valid
            // instrument are present and all saved settings have been applied.
            if(TradeInterface.TradeLogic != null && Account != null && Instrument != null && Instrument.IsValid && TradeInterface.IsTradeLogicSuspended)
            {
                TradeInterface.ResumeTradeLogic();
            }
        }

        private void RestoreMaxSlippageProperties()
        {
            // Each saved value has an "absent" marker: null for the flag, DistanceFormat.Unknown
            // for the format, NaN for the value. An absent value leaves the interface's own
            // setting, and the public setters used here write the interface's result back into
            // ModuleProperties.
            if(ModuleProperties.UseMaxSlippage != null)
            {
                UseMaxSlippage = (bool)ModuleProperties.UseMaxSlippage;
            }

            var maxSlippage = ModuleProperties.MaxSlippageValue;
            if(ModuleProperties.MaxSlippageFormat != DistanceFormat.Unknown)
            {
                MaxSlippageFormat = ModuleProperties.MaxSlippageFormat;
            }

            // NaN cannot be matched with ==, so double.IsNaN is what detects the absent marker.
            if(!double.IsNaN(maxSlippage))
            {
                MaxSlippageValue = maxSlippage;
            }
        }

        /// <summary>
        /// Applies saved properties to this tab.
        /// </summary>
        private void RestoreAllocationProperties()
        {
            if(ClientInformation != null)
            {
                // The key is looked up only when ClientInformation exists and the saved id is
                // above zero; ids of zero or below skip the lookup.
                if(ModuleProperties.AllocationKeyId > 0)
                {
                    AllocationKeyInfo info = ClientInformation.GetAllocationKey(ModuleProperties.AllocationKeyId);
                    SetAllocationKey(info);
                }
            }

            // Auto-selection and position build-up are applied whether or not a key was restored.
            AllocationAutoCheckChanged(ModuleProperties.AllocationKeyAuto);
                
            SetPositionBuildUp(ModuleProperties.AllocationPositionBuildUp);
        }

        private void RestoreGeneralProperties()
        {
            // Restores the amount in its saved format. SetValueDate then uses the saved forward
            // date and its type, and on success saves the interface's resulting date again.
            SetAmount(ModuleProperties.AmountValue, ModuleProperties.AmountValueFormat);
            SetValueDate(ModuleProperties.ForwardDate, ModuleProperties.ForwardDate.Type);
            // Assigns the value already stored, which only re-raises "AddRelatedOrdersProperty" so
            // bindings refresh.
            OpenRelatedOrdersAfterTrade = ModuleProperties.ShowAddRelatedOrders;
        }

        private void RestoreCollapsiblePanels()
        {
            // The margin setters store these same values back and raise nothing themselves, so the
            // view relies on the VisualState notification below.
            MarginPanelEnabledFromSettings = ModuleProperties.MarginPanelVisible;
            MarginPanelCollapsed = ModuleProperties.MarginPanelCollapsed;

            InformationPanelCollapsed = ModuleProperties.InformationPanelCollapsed;

            // Raises nothing here, because the ShowJoinBidOffer setter finds the value already
            // stored.
            ShowJoinBidOffer = ModuleProperties.ShowJoinBidOffer;

            // Often the code triggers panel expanding / collapsing -> vertical resizing of TradeTicket,
            // but because this is unpredictable from the SpotTradeModel's point of view,
            // displaying modules computes the minimal dimensions of module pane -> OnPropertyChanged just for that.
            OnPropertyChanged("VisualState");
        }

        private void SubscribeToTradeInterface()
        {
            // Must stay an exact mirror of UnsubscribeFromTradeInterface. A handler added here but
            // not removed there would stay attached to an old interface after SetTradeInterface or
            // Dispose. The cast to INotifyPropertyChanged requires the interface object to
            // implement it.
            TradeInterface.TradeExecuted += TradeInterfaceTradeExecuted;
            TradeInterface.OrderPlaced += TradeInterfaceOrderPlaced;
            TradeInterface.TradeDataUpdated += TradeInterfaceTradeDataUpdated;
            TradeInterface.TradeStateUpdated += TradeInterfaceTradeStateUpdated;
            ((INotifyPropertyChanged)TradeInterface).PropertyChanged += TradeInterfacePropertyChanged;
            TradeInterface.ApproveOrderTrade += TradeInterfaceApproveOrderTrade;
            TradeInterface.ShowPreTradeDisclaimer += TradeInterfaceShowPreTradeDisclaimer;
            TradeInterface.TradeFeedUpdate += TradeInterfaceTradeFeedUpdate;
            TradeInterface.UserMessage += TradeInterfaceUserMessage;
        }

        private void UnsubscribeFromTradeInterface()
        {
            // Detaches the same nine handlers SubscribeToTradeInterface attached. Removing a
            // handler that was never added has no effect, which is standard event behaviour.
            TradeInterface.TradeExecuted -= TradeInterfaceTradeExecuted;
            TradeInterface.OrderPlaced -= TradeInterfaceOrderPlaced;
            TradeInterface.TradeDataUpdated -= TradeInterfaceTradeDataUpdated;
            TradeInterface.TradeStateUpdated -= TradeInterfaceTradeStateUpdated;
            ((INotifyPropertyChanged)TradeInterface).PropertyChanged -= TradeInterfacePropertyChanged;
            TradeInterface.ApproveOrderTrade -= TradeInterfaceApproveOrderTrade;
            TradeInterface.ShowPreTradeDisclaimer -= TradeInterfaceShowPreTradeDisclaimer;
            TradeInterface.TradeFeedUpdate -= TradeInterfaceTradeFeedUpdate;
            TradeInterface.UserMessage -= TradeInterfaceUserMessage;
        }

        private void ResetTradeFeedValues()
        {
            // NaN marks a figure as not received, and 0 does the same for the exchange id. The
            // double setters notify even when the value was already NaN.
            DayHighBid = double.NaN;
            DayLowAsk = double.NaN;
            PercentChange = double.NaN;
            OpenInterest = double.NaN;
            LastPrice = double.NaN;
            DisplayExchangeId = 0;
        }

        /// <summary>
        /// Only the "Instrument" branch passes true, which clears the feed figures and resets the
        /// amount to NaN in shares so values from the previous instrument are not shown.
        /// RestoreModuleProperties and the "IsDmaPrice" branch pass false and keep them.
        /// </summary>
        private void OnInstrumentChanged(bool actualInstrumentChanged = false)
        {
            // reset the Alerters on NetValue
            SetNetValueAlertersInstrument();
            // The account allocation is rechecked against the current account and interface on
            // every call, whatever the flag.
            _accountAllocationValidator.ValidateAccountAllocation(Account, TradeInterface);

            if(actualInstrumentChanged)
            {
                ResetTradeFeedValues();
                SetAmount(double.NaN, AmountInputFormat.Shares);
            }

            OnPropertyChanged("Instrument");
        }

        private void DeferOrderPriceChanged(bool defer)
        {
            // A compound assignment yields the count after the change, so this local holds the
            // updated count. Traces: deferring from 0 gives 1 and no event; releasing from 1 gives
            // 0 and raises "OrderPrice"; releasing from 0 gives -1, which is clamped to 0 below
            // with no event.
            int previousDeferringOrderPriceChanged = _deferringOrderPriceChanged += (defer) ? 1 : -1;
            if(_deferringOrderPriceChanged < 0)
            {
                _deferringOrderPriceChanged = 0;
            }
            if(previousDeferringOrderPriceChanged == 0)
            {
                OnPropertyChanged("OrderPrice");
            }
        }

        private bool IsOrderPriceChangedDefered()
        {
            return _deferringOrderPriceChanged > 0;
        }

        /// <summary>
        /// Handles the property changes of the data provider.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void TradeInterfacePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Translates interface property names into this model's notifications and ignores any
            // name not listed. RestoreModuleProperties also calls it directly with "Account".
            switch(e.PropertyName)
            {
                case "Instrument":
                    OnInstrumentChanged(true);
                    break;

                // These amount-related names are forwarded under the same name.
                case "Amount":
                case "AmountValue":
                case "AmountValueFormat":
                case "SupportedAmountValueFormats":
                    OnPropertyChanged(e.PropertyName);
                    break;

                case "Account":
                    // Alerters and allocation validation are refreshed before "Account" is raised,
                    // so listeners already see validation for the new account.
                    SetNetValueAlertersInstrument();
                    _accountAllocationValidator.ValidateAccountAllocation(Account, TradeInterface);
                    OnPropertyChanged("Account");
                    break;

                // Three allocation-related names collapse into a single "Allocation" notification.
                case "AllocationKey":
                case "PositionBuildUp":
                case "AutoAllocationKeySelectionEnabled":
                    OnPropertyChanged("Allocation");
                    break;

                case "SupportedForwardDates":
                    OnPropertyChanged("SupportedForwardDates");
                    break;

                case "SpotValueDate":
                    OnPropertyChanged("SpotValueDate");
                    break;

                case "MinForwardDate":
                    OnPropertyChanged("MinForwardDate");
                    break;

                case "ForwardDate":
                    // Re-targets the net value alerters, as an account change does, before
                    // notifying.
                    SetNetValueAlertersInstrument();

                    OnPropertyChanged("ForwardDate");
                    break;

                case "IsDmaPrice":
                    // Treated as an instrument refresh that keeps the feed figures and the amount.
                    OnInstrumentChanged();
                    OnPropertyChanged("IsDmaPrice");
                    break;

                case "UseMaxSlippage":
                    // Assigning the interface's own value makes the setter skip the interface
                    // write but still copy the value into ModuleProperties. The MaxSlippageFormat
                    // and MaxSlippageValue branches persist the same way.
                    UseMaxSlippage = TradeInterface.UseMaxSlippage;
                    OnPropertyChanged("UseMaxSlippage");
                    break;

                case "MaxSlippage":
                    // Only forwarded; nothing is persisted for this name.
                    OnPropertyChanged("MaxSlippage");
                    break;

                case "MaxSlippageFormat":
                    MaxSlippageFormat = TradeInterface.MaxSlippageFormat;
                    OnPropertyChanged("MaxSlippageFormat");
                    break;

                case "MaxSlippageValue":
                    MaxSlippageValue = TradeInterface.MaxSlippageValue;
                    OnPropertyChanged("MaxSlippageValue");
                    break;

                case "NetPosition":
                    OnPropertyChanged("NetPosition");
                    break;
            }
        }

        private void TradeInterfaceTradeDataUpdated(object sender, EventArgs e)
        {
            // "PriceData" is raised on every update, while OrderPrice is considered only when the
            // trade data is valid.
            OnPropertyChanged("PriceData");

            if(TradeInterface.IsTradeDataValid)
            {
                // While approving, the first valid update moves the counter to 1 and raises
                // nothing, and later updates find it already held and do nothing.
                // SetIsApprovingOrders(false) releases it. Example: three valid updates during one
                // approval give no OrderPrice during it and one at its end.
                if(_isApprovingOrders)
                {
                    // let's send only the first change event of order price
                    if(!IsOrderPriceChangedDefered())
                    {
                        // in responsibility for resuming, when approving order is finished
                        DeferOrderPriceChanged(true);
                    }
                }
                else
                {
                    OnPropertyChanged("OrderPrice");
                }
            }
        }

        private void TradeInterfaceTradeFeedUpdate(object sender, TradeFeedUpdateEventArgs e)
        {
            FeedData feedData;

            // Only fields for which GetFieldData returns true are copied; all other figures keep
            // their last values.
            if(e.GetFieldData(TradeFeedField.DayHighBid, out feedData))
            {
                DayHighBid = feedData.Value;
            }

            if(e.GetFieldData(TradeFeedField.DayLowAsk, out feedData))
            {
                DayLowAsk = feedData.Value;
            }

            if(e.GetFieldData(TradeFeedField.PercentChange, out feedData))
            {
                PercentChange = feedData.Value;
            }

            if(e.GetFieldData(TradeFeedField.LastPrice, out feedData))
            {
                LastPrice = feedData.Value;
            }

            if(e.GetFieldData(TradeFeedField.OpenInterest, out feedData))
            {
                OpenInterest = feedData.Value;
            }

            if(e.GetFieldData(TradeFeedField.DisplayExchangeId, out feedData))
            {
                // An explicit double-to-int cast truncates toward zero; for example, 7.9 becomes
                // 7.
                DisplayExchangeId = (int)feedData.Value;
            }
        }

        private void TradeInterfaceTradeStateUpdated(object sender, EventArgs e)
        {
            // All flags are recomputed from the interface first, then QuotesUpdated and the base
            // OnTradeStateUpdated are raised, so listeners to either event read the new flags.
            Enabled = TradeInterface.IsPropertyChangeAllowed;

            PriceAskEnabled = TradeInterface.PriceAskVisible;
            PriceBidEnabled = TradeInterface.PriceBidVisible;

            JoinOfferEnabled = TradeInterface.CanAdvancedOrderTrade(AdvancedTradeType.JOINOFFER);
            JoinBidEnabled = TradeInterface.CanAdvancedOrderTrade(AdvancedTradeType.JOINBID);

            OnQuotesUpdated();
            OnTradeStateUpdated();
        }

        private void ValidationAggregatorValidationResultChanged(object sender, EventArgs e)
        {
            // Raised for any change in the aggregate, whichever member validator caused it.
            OnPropertyChanged("ValidationResult");
        }

        private void TradeInterfaceUserMessage(object sender, MessageEventArgs e)
        {
            int code;

            // Unrecognised message types are sent with code -1. The text is passed to the shell in
            // every case.
            switch(e.MessageType)
            {
                case MessageType.Information:
                    {
                        code = InfoMessageCode;
                        break;
                    }

                case MessageType.Warning:
                    {
                        code = WarningMessageCode;
                        break;
                    }

                case MessageType.Error:
                    {
                        code = ErrorMessageCode;
                        break;
                    }

                default:
                    {
                        code = -1;
                        break;
                    }
            }

            OnShellMessageChanged(e.Text, code);
        }

        private void TradeInterfaceApproveOrderTrade(object sender, ApproveOrderTradeEventArgs e)
        {
            // Passes the interface's event arguments on unchanged; the view reacts with the
            // approval dialog.
            OnApproveOrders(e);
        }

        private void TradeInterfaceShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
        {
            ShowPreTradeDisclaimer.SafeInvoke(this, e);
        }

        private void TradeInterfaceOrderPlaced(object sender, OrderPlacedEventArgs e)
        {
            // The base notification runs first, then the related orders launch is attempted;
            // TradeInterfaceTradeExecuted follows the same order.
            OnOrderPlaced();
            TryLaunchRelatedOrdersModule(e);
        }

        private void TradeInterfaceTradeExecuted(object sender, TradeExecutedEventArgs e)
        {
            OnTradeExecuted(e);
            TryLaunchRelatedOrdersModule(e);
        }

        private void TryLaunchRelatedOrdersModule(TradeActionCompletedEventArgs e)
        {
            // Only completed actions carrying an order id above zero and an instrument, on an
            // interface that allows it, can launch the related orders module, when the user asks for it.
            if(OpenRelatedOrdersAfterTrade && e.OrderId > 0 && e.Instrument != null && TradeInterface.CanLaunchExternalRelatedOrders)
            {
                // The client is resolved from the account carried by the completed action, not
                // from this tab's current Account.
                var client = ClientInformation.GetClient(e.Account);

                string errorMessage;
                // The helper builds the launch parameters from the completed action and the
                // client, and returns a message through errorMessage.
                ModuleParameters parameters = ModuleParameterHelper.CreateParametersForLaunchRelatedOrdersModule(e, client, out errorMessage);

                if(!string.IsNullOrEmpty(errorMessage) && parameters != null)
                {
                    OnModuleLaunchRequired(new ModuleLaunchEventArgs(errorMessage, parameters, LaunchState.NoAlert));
                }
            }
        }

        private void OnQuotesUpdated()
        {
            QuotesUpdated.SafeInvoke(this, EventArgs.Empty);
        }

        private void OnApproveOrders(ApproveOrderTradeEventArgs e)
        {
            ApproveOrders.SafeInvoke(this, e);
        }

        private void OnModuleLaunchRequired(ModuleLaunchEventArgs e)
        {
            ModuleLaunchRequired.SafeInvoke(this, e);
        }

        public bool AaopInfoPanelCollapsed
        {
            get
            {
                return ModuleProperties.AaopInfoPanelCollapsed;
            }
            // The value is stored in ModuleProperties, and the notification is raised on every
            // set, even when the value is unchanged.
            set
            {
                ModuleProperties.AaopInfoPanelCollapsed = value;
                OnPropertyChanged("AaopInfoPanelCollapsed");
            }
        }

        public IAaopInfoModel CreateAaopInfoModel()
        {
            // Hands this model to the factory together with the shell and module properties, as
            // CreateRelatedOrdersModel does.
            return ModelFactory.CreateAaopInfoModel(this, Shell, ModuleProperties);
        }

        public override void Dispose()
        {
            // Detaches from the aggregator before disposing it, then detaches from the current
            // interface (possibly the null object), and finally lets the base class dispose.
            if(_validatorAggregator != null)
            {
                _validatorAggregator.ValidationResultChanged -= ValidationAggregatorValidationResultChanged;
                _validatorAggregator.Dispose();
            }

            UnsubscribeFromTradeInterface();

            base.Dispose();
        }
    }
}
