/*
 * Holds the shared state of a trade ticket tab on top of a trade interface of type T. When no real
 * interface has been assigned, a null-object interface and the saved module properties supply
 * fallback values. Prices, amounts, positions and allocation settings are read from the active
 * interface, or from the saved settings when the interface has no value. Allocation changes are
 * written back to the saved settings. A net-orders alerter is created by
 * InitializeNetValueAlerters, then pointed at the current instrument and account by
 * SetNetValueAlertersInstrument, and its updates land in NetOrdersInfo. Dispose detaches the
 * alerter and settings handlers.
 */
using System;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model {
    /// <summary>
    /// T must be a reference type so the null-object comparison in TradeInterface is a reference
    /// comparison and the backing field can hold null.
    /// </summary>
    public abstract class TabInformationModelBase<T> : NotifyPropertyChangedBase, IInformationModel, ITabModel, IAccountProvider, IInstrumentProvider, INetValueProvider, IAllocationModel, IDisposable where T : class, ITradeInterface {
        #region Fields
        /// <summary>
        /// Creates the net-orders alerter in InitializeNetValueAlerters.
        /// </summary>
        private readonly IInstrumentAlerterFactory _factory;
        private NetOrdersDetails _netOrders;
        private ITradeTicketModuleProperties _moduleProperties;
        private readonly IModelFactory _modelFactory;
        /// <summary>
        /// Null whenever no real trade interface is active; the TradeInterface property substitutes
        /// the null object in that case.
        /// </summary>
        private T _tradeInterface;
        private bool _isSelected;
        protected readonly IShell Shell;
        #endregion
        #region Constructors
        protected TabInformationModelBase(IInstrumentAlerterFactory alerterFactory, IModelFactory modelFactory, ITradeTicketModuleProperties moduleProperties, IClientInformation clientInfo, T nullTradeInterface, IShell shell) {
            if (alerterFactory == null) throw new ArgumentNullException("alerterFactory");
            if (modelFactory == null) throw new ArgumentNullException("modelFactory");
            if (moduleProperties == null) throw new ArgumentNullException("moduleProperties");
            if (clientInfo == null) throw new ArgumentNullException("clientInfo");
            if (shell == null) throw new ArgumentNullException("shell");
            _modelFactory = modelFactory;
            _factory = alerterFactory;
            ModuleProperties = moduleProperties;
            ClientInformation = clientInfo;
            Shell = shell;
            // The chained assignment stores the null object first and then passes the same
            // reference to the TradeInterface setter, which sees it equals NullTradeInterface and
            // leaves the backing field null, so IsTradeInterfaceSet starts out false.
            TradeInterface = NullTradeInterface = nullTradeInterface; // must be after previous
        }

        #endregion

        #region Protected Methods
        #endregion

        #region Protected Properties

        /// <summary>
        /// Readers get the null object instead of null, so forwarding properties need no null
        /// checks; assigning the null object or null clears the real interface.
        /// </summary>
        protected T TradeInterface {
            get { return _tradeInterface ?? NullTradeInterface; }
            set { _tradeInterface = value == NullTradeInterface ? null : value; }
        }

        protected T NullTradeInterface { get; private set; }

        /// <summary>
        /// Separates a real interface from the null-object fallback, which TradeInterface hides;
        /// the getters below use it to decide when to read saved module properties instead.
        /// </summary>
        protected bool IsTradeInterfaceSet() {
            return _tradeInterface != null;
        }


        /// <summary>
        /// Stays null until InitializeNetValueAlerters runs, so SetNetValueAlertersInstrument must
        /// not be called before that.
        /// </summary>
        private INetOrdersAlerter NetOrdersAlerter { get; set; }
        protected IModelFactory ModelFactory { get { return _modelFactory; } }

        /// <summary>
        /// The setter hooks the visual-change handler that Dispose later removes. It raises
        /// DefaultSettings because the displayed defaults come from these properties.
        /// </summary>
        protected ITradeTicketModuleProperties ModuleProperties {
            get { return _moduleProperties; }
            private set {
                _moduleProperties = value;
                if(_moduleProperties != null)
                    _moduleProperties.CommonVisualPropertyChanged += ModuleProperties_VisualPropertyChanged;
                OnPropertyChanged("DefaultSettings");
            }
        }

        #endregion
        #region Public Events
        public event EventHandler TradeDataUpdated;
        public event EventHandler TradeStateUpdated;
        public event EventHandler<ShellMessageEventArgs> ShellMessageChanged;
        public event EventHandler LocaleChanged;
        public event EventHandler<TradeExecutedEventArgs> TradeExecuted;
        public event EventHandler OrderPlaced; 
        #endregion
        #region Public Properties
        public IClientInformation ClientInformation { get; private set; }

        #region Position/Trading place info

        public virtual NetPosition NetPosition { get { return TradeInterface.NetPosition; } }
        /// <summary>
        /// Setting it raises a change notification under the name NetOrders.
        /// </summary>
        public virtual NetOrdersDetails NetOrdersInfo {
            get { return _netOrders; }
            private set { _netOrders = value; OnPropertyChanged("NetOrders"); }
        }
        /// <summary>
        /// The base model has no market prices; derived tickets override these.
        /// </summary>
        public virtual Price MarketAsk { get { return Price.NoPrice; } }
        public virtual Price MarketBid { get { return Price.NoPrice; } }
        public virtual Price DealerAsk { get { return TradeInterface.DealerAsk; } }
        public virtual Price DealerBid { get { return TradeInterface.DealerBid; } }
        public virtual bool IsDirtyPrice { get { return TradeInterface.IsDirtyPrice; } }
        public virtual bool IsDmaPrice {
            get { return TradeInterface.IsDmaPrice; }
        }
        public virtual TradeSubTypes TradeSubType { get { return TradeInterface.TradeSubType; } }
        public virtual bool ShowBoxedPrice { get { return TradeInterface.SupportsBoxedPrice; } }
        public virtual double BoxedPrice { get { return TradeInterface.BoxedPrice; } }

        #endregion

        #region Labels needed for display

        public int ConfigMode { get { return _moduleProperties.ConfigMode; } }


		/// <summary>
		/// Falls back in two steps: with no real interface, or one whose amount is NaN, the saved
		/// module amount is used. Example: no interface set → res stays NaN →
		/// ModuleProperties.Amount is returned.
		/// </summary>
		public virtual double Amount {
			get
			{
				double res = double.NaN;

				if (IsTradeInterfaceSet())
					res = TradeInterface.Amount;

				if (double.IsNaN(res) && (ModuleProperties != null))
					res = ModuleProperties.Amount;

				return(res);
			}
		}

        /// <summary>
        /// Reads with the same fallback as Amount. Writes go through SetAmount with the current
        /// format, so derived overrides of SetAmount also apply here.
        /// </summary>
        public virtual double AmountValue {
			get
			{
				double			result	= double.NaN;

				if(IsTradeInterfaceSet())
					result	= TradeInterface.AmountValue;

				if(double.IsNaN(result) && ModuleProperties != null)
					result	= ModuleProperties.AmountValue;

				return(result);
			}
            set {
                SetAmount(value, AmountValueFormat);
            }
        }

        /// <summary>
        /// The enum's default value counts as "not set" and triggers the fallback to the saved
        /// format. The setter writes to whatever TradeInterface returns, which is the null object
        /// when no real interface is set.
        /// </summary>
        public virtual Dalneza.Mits2.Communication.Clients.AmountInputFormat AmountValueFormat
        {
            get
            {
				Dalneza.Mits2.Communication.Clients.AmountInputFormat	result	= default(AmountInputFormat);

				if(IsTradeInterfaceSet())
					result	= TradeInterface.AmountValueFormat;

				if(result == default(AmountInputFormat) && ModuleProperties != null)
					result	= ModuleProperties.AmountValueFormat;

				return(result);
			}
            set
            {
                TradeInterface.AmountValueFormat = value;
            }
        }

		public virtual AmountInputFormat[] SupportedAmountValueFormats {
			get { return (TradeInterface.SupportedAmountValueFormats); }
		}

		/// <summary>
		/// Prefers the interface's instrument and otherwise uses the saved instrument. It can still
		/// be null, which many properties below check for.
		/// </summary>
		public virtual InstrumentData Instrument {
			get
			{
				InstrumentData				result							= null;

				if(IsTradeInterfaceSet()) {
					result	= TradeInterface.Instrument;
				}

				if(result == null && ModuleProperties != null) {
					result	= ModuleProperties.Instrument;
				}

				return(result);
			}
		}

        /// <summary>
        /// The saved settings hold only an account key, which ClientInformation resolves to an
        /// Account; the result can be null if that lookup finds nothing.
        /// </summary>
        public virtual Account Account {
            get {
                var result = default(Account);

                if(IsTradeInterfaceSet())
                    result = TradeInterface.Account;

                if(result == null && ModuleProperties != null)
                    result = ClientInformation.GetAccount(ModuleProperties.Account);

                return result;
            }
        }
        public virtual double OrderNominalValue { get { return TradeInterface.OrderNominalValue; } }
        public virtual double NominalValueBuy { get { return TradeInterface.NominalValueBuy; } }
        public virtual double NominalValueSell { get { return TradeInterface.NominalValueSell; } }
        public virtual double CurrencyPerTickValue { get { return TradeInterface.CurrencyPerTickValue; } }

        /// <summary>
        /// These setters ignore the value so derived classes can override both accessors while the
        /// base stays inert.
        /// </summary>
        public virtual double LastPrice { get { return double.NaN; } protected set { } }
        public virtual double DayHighBid { get { return double.NaN; } protected set { } }
        public virtual double DayLowAsk { get { return double.NaN; } protected set { } }
        public virtual int DisplayExchangeId { get { return -1; } protected set { } }
        public virtual double PercentChange { get { return double.NaN; } protected set { } }
        public virtual double OpenInterest { get { return double.NaN; } protected set { } }

        public virtual bool RequireTradeFeed { get { return false; } set { } }

        public virtual bool ShowDayHighBid { get { return false; } }
        public virtual bool ShowDayLowAsk { get { return false; } }
        public virtual bool ShowPercentChange { get { return false; } }
        public virtual bool ShowLastTradingDate { get { return false; } }
        public virtual bool ShowExpiryDate { get { return false; } }
        public virtual bool ShowNoticeDate { get { return false; } }
        public virtual bool ShowLotSize { get { return false; } }
        public virtual bool ShowContractSize { get { return false; } }
        public virtual bool ShowUnderlyingInstrument { get { return false; } }
        public virtual bool ShowOpenInterest { get { return false; } }
        public virtual bool ShowExerciseStyle { get { return false; } }
        public virtual bool ShowSettlementStyle { get { return false; } }

        /// <summary>
        /// TradeInterface only returns null when the null object itself is null, so these flags
        /// normally reflect the null object's support flags until a real interface is set.
        /// </summary>
        public virtual bool ShowNetPosition { get { return TradeInterface != null && TradeInterface.SupportsPositions; } }
        public virtual bool ShowNetOrders { get { return TradeInterface != null && TradeInterface.SupportsOrders; } }

        /// <summary>
        /// Derived from the current instrument, whichever source supplied it.
        /// </summary>
        public virtual PriceFormatFlags PriceFormatFlags { get { return PriceAid.GetFormatFlagsFromInstrumentData(Instrument); } }

        public virtual bool ShowBorrowingCost { get { return false; } }
        public virtual bool ShowInterest { get { return false; } }
        public virtual bool ShowOrderValues { get { return false; } }
        public virtual bool ShowSingleSpotCost { get { return false; } }
        public virtual bool ShowValueDate { get { return false; } }
        
        public virtual bool ShowCosts { get { return false; } }
        public virtual bool ShowNominalValue { get { return false; } }
        public virtual bool InterestRatesValid { get { return false; } }
        public virtual bool UseOneDayInterestDecimals { get { return false; } }

        public virtual bool ShowEstimatedCfdPrice { get { return false; } }
        public virtual bool ShowBidAsk { get { return false; } }
        public virtual bool ShowLastTraded { get { return false; } }
        /// <summary>
        /// True only when an instrument exists and it is not single-result based.
        /// </summary>
        public bool UseBidAskCurrency { get { return Instrument != null && !Instrument.IsSingleResultBased; } }
        public virtual bool UseDualNetPositionFormat { get { return false; } }

        public virtual double BuyCost { get { return double.NaN; } }
        public virtual double SellCost { get { return double.NaN; } }
        public virtual double CostIfFilled { get { return double.NaN; } }
        public virtual double OrderInterest { get { return double.NaN; } }
        public virtual PriceValidity OrderPriceValidity { get { return PriceValidity.Normal; } }
        public virtual double BuyInterest { get { return double.NaN; } }
        public virtual double SellInterest { get { return double.NaN; } }
        public virtual double BorrowingCost { get { return double.NaN; } }
        public virtual double EstimatedCfdPrice { get { return double.NaN; } }
        public virtual int OneDayInterestDecimals { get { return 0; } }
        public virtual DateTime ValueDate { get { return DateTime.MinValue; } }
        public virtual double SpotBid { get { return double.NaN; } }
        public virtual double SpotAsk { get { return double.NaN; } }
        public virtual double SwapBid { get { return double.NaN; } }
        public virtual double SwapAsk { get { return double.NaN; } }

        /// <summary>
        /// Yields NaN both for a missing dealer price and for a missing instrument, so a price
        /// never shows without an instrument.
        /// </summary>
        public virtual double BidPrice {
            get { return !double.IsNaN(DealerBid.Value) && Instrument != null ? DealerBid.Value : double.NaN; }
        }

        public virtual PriceType BidPriceType {
            get { return DealerBid.Type; }
        }

        public virtual PriceValidity BidPriceValidity {
            // Maps the dealer price type to the validity used for display.
            get { return PriceAid.PriceTypeToPriceValidity(DealerBid.Type); }
        }

        public virtual double AskPrice {
            get { return !double.IsNaN(DealerAsk.Value) && Instrument != null ? DealerAsk.Value : double.NaN; }
        }

        public virtual PriceType AskPriceType {
            get { return DealerAsk.Type; }
        }

        public virtual PriceValidity AskPriceValidity {
            get { return PriceAid.PriceTypeToPriceValidity(DealerAsk.Type); }
        }

        #endregion

        #region Options Ticket
        public virtual bool IsValidForForexOption { get { return false; } }
        public virtual bool ShowBuyPremium { get { return false; } }
        public virtual bool ShowSellPremium { get { return false; } }
        public virtual bool ShowBuyBreakeven { get { return false; } }
        public virtual bool ShowSellBreakeven { get { return false; } }
        public virtual bool ShowBreakeven { get { return false; } }
        public virtual bool ShowReturnIfBuy { get { return false; } }
        public virtual bool ShowPremiums { get { return false; } }
        public virtual bool ShowSwapBidAsk { get { return false; } }
        public virtual bool ShowSpotBidAsk { get { return false; } }
        public virtual bool UseTradeCurrency { get { return false; } }
        public virtual double BuyPremium { get { return double.NaN; } }
        public virtual double SellPremium { get { return double.NaN; } }
        public virtual double BuyBreakeven { get { return double.NaN; } }
        public virtual double SellBreakeven { get { return double.NaN; } }
        public virtual DateTime PremiumDate { get { return DateTime.MinValue; } }
        public virtual double ReturnIfBuy { get { return double.NaN; } }
        /// <summary>
        /// Empty when there is no instrument, otherwise the instrument currency.
        /// </summary>
        public virtual string CostsCurrencyUnit { get { return Instrument != null ? Instrument.Currency : String.Empty; } }
        /// <summary>
        /// True when the shell can locate the module item registered under this key.
        /// </summary>
        public bool ShowCostLabelAsLink {
            get { return Shell.Modules.GetModuleItem("MyAccount.Reports.TradingConditions", true, null, true) != null; }
        }
        
        /// <summary>
        /// Prefers the instrument's display string and falls back to CostsCurrencyUnit. Example: a
        /// display string that is empty or null → Instrument.Currency.
        /// </summary>
        public virtual string PriceCurrencyUnit {
            get {
                if(Instrument == null) return String.Empty;

                return String.IsNullOrEmpty(Instrument.CurrencyDisplayString) ? CostsCurrencyUnit : Instrument.CurrencyDisplayString;
            }
        }

        /// <summary>
        /// Persisted directly in the module properties; the notification is raised here because the
        /// stored value has no event of its own.
        /// </summary>
        public virtual bool InformationPanelCollapsed {
            get { return ModuleProperties.InformationPanelCollapsed; }
            set { ModuleProperties.InformationPanelCollapsed = value; OnPropertyChanged("InformationPanelCollapsed"); }
        }

        public virtual bool InformationPanelEnabledFromState { get { return false; } }

        public virtual bool GreeksPanelCollapsed {
            get { return ModuleProperties.GreeksPanelCollapsed; }
            set { ModuleProperties.GreeksPanelCollapsed = value; OnPropertyChanged("GreeksPanelCollapsed"); }
        }

        public virtual bool GreeksPanelEnabledFromState { get { return false; } }
        #endregion

        #endregion
        #region Public API
        public abstract ContractParameters ContractParameters { get; }
        public abstract IValidator Validator { get; }
        #endregion
        #region Protected Properties
        #endregion
        #region Public Methods
        /// <summary>
        /// Without a real interface this reaches the null object, so the amount is not stored
        /// anywhere in this model.
        /// </summary>
        public virtual void SetAmount(double amountValue, AmountInputFormat amountValueFormat) {
            TradeInterface.SetAmount(amountValue, amountValueFormat);
        }

        /// <summary>
        /// SafeInvoke is used so raising works with no subscribers.
        /// </summary>
        public void NotifyLocaleChanged() {
            LocaleChanged.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Must run once before SetNetValueAlertersInstrument; the alerter's change and error
        /// events feed NetOrdersInfo and the shell message.
        /// </summary>
        protected void InitializeNetValueAlerters() {
            NetOrdersAlerter = _factory.CreateNetOrdersAlerter();
            NetOrdersAlerter.SomethingChanged += NetOrdersAlerterSomethingChanged;
            NetOrdersAlerter.UserError += NetOrdersAlerterUserError;
        }

        /// <summary>
        /// Returns null without an instrument; otherwise a new contract is built on each call from
        /// the instrument and the derived class's ContractParameters.
        /// </summary>
        public InstrumentContract GetInstrumentContract() {
            if(Instrument == null) return null;
            return new InstrumentContract(Instrument, ContractParameters);
        }

        /// <summary>
        /// Does nothing without an account or when the alerter already follows this contract and
        /// account. Otherwise NetOrdersInfo is cleared before resubscribing, so orders from the
        /// previous instrument are not shown while new data is pending.
        /// </summary>
        protected void SetNetValueAlertersInstrument() {
            if(Account == null) return;
            if(NetOrdersAlerter.AlreadySingleSubscribedTo(GetInstrumentContract(), Account.AccountId)) return;
            NetOrdersInfo = null;
            NetOrdersAlerter.SetSingleSubscription(GetInstrumentContract(), this.Account.AccountId);
        }

        /// <summary>
        /// Hook run after every alerter update, once NetOrdersInfo has been settled.
        /// </summary>
        protected virtual void UpdateNetOrders() {}

        public bool IsSupportedOrderType(OrderType orderType) {
            return TradeInterface.IsSupportedOrderType(orderType);
        }

        #endregion Public Methods
        #region IAllocationProvider Implementation
        /// <summary>
        /// With no real interface, a saved key id above zero is resolved through ClientInformation;
        /// zero or less means no key.
        /// </summary>
        public virtual AllocationKeyInfo AllocationKey {
            get { 
                if(!IsTradeInterfaceSet()) return ModuleProperties.AllocationKeyId > 0 ?
                                                     ClientInformation.GetAllocationKey(ModuleProperties.AllocationKeyId) : null;
                return TradeInterface.AllocationKey;
            }
        }
        /// <summary>
        /// Uses the same fallback as AllocationKey: the saved flag until a real interface exists.
        /// </summary>
        public virtual bool AllocationKeyAuto {
            get { 
                if(!IsTradeInterfaceSet()) return ModuleProperties.AllocationKeyAuto;
                return TradeInterface.AutoAllocationKeySelectionEnabled;
            }
        }
        public virtual bool AllocationPreviewBuy { get { return false; } }
        public virtual bool AllocationPreviewSell { get { return false; } }

        public virtual bool InstrumentSupportsAllocation { get { return TradeInterface.SupportsAllocation; } }
        public virtual bool AccountSupportsAllocation { get { return Account != null && Account.IsPreAllocationAccount; } }
        
        public virtual bool SupportsPositionBuildUp { get { return TradeInterface.SupportsPositionBuildUp; } }
        public virtual bool PositionBuildUpVisible { get { return true; } }
        /// <summary>
        /// The saved value is shown until an interface exists, then the interface's value.
        /// </summary>
        public virtual bool PositionBuildUp {
            get {
                if(!IsTradeInterfaceSet()) return ModuleProperties.AllocationPositionBuildUp;
                return TradeInterface.PositionBuildUp;
            }
        }

        /// <summary>
        /// Ignored without a real interface. Auto mode or a null key stores id 0. Otherwise the id
        /// is read back from the interface after assignment, so the saved id matches what the
        /// interface actually kept.
        /// </summary>
        public virtual void SetAllocationKey(AllocationKeyInfo key) {
            if(!IsTradeInterfaceSet()) return;
            TradeInterface.AllocationKey = key;
            if(AllocationKeyAuto || key == null) {
                ModuleProperties.AllocationKeyId = 0;
            } else {
                if(TradeInterface.AllocationKey != null) ModuleProperties.AllocationKeyId = TradeInterface.AllocationKey.Id;
            }
        }
        /// <summary>
        /// Auto selection and reset-after-trade are kept opposite. The saved auto flag is copied
        /// back from the interface after the write, not from the argument.
        /// </summary>
        public virtual void AllocationAutoCheckChanged(bool autoChecked) {
            if (!IsTradeInterfaceSet()) return;
            if(autoChecked) ModuleProperties.AllocationKeyId = 0;
            TradeInterface.AutoAllocationKeySelectionEnabled = autoChecked; 
            TradeInterface.ResetAllocationKeyAfterTrade = !autoChecked;
            ModuleProperties.AllocationKeyAuto = TradeInterface.AutoAllocationKeySelectionEnabled;
        }

        /// <summary>
        /// Buy uses the dealer ask and BuyCost; sell uses the dealer bid and SellCost. Account is
        /// dereferenced without a check, so it must be non-null here.
        /// </summary>
        public virtual ModuleParameters GetAllocationModuleParameters(BuySellType buySell) {
            ModuleParameters prm = new ModuleParameters {
                Account = Account.AccountId,
                Amount = Amount,
                BuySell = buySell,
                OrderPrice = buySell == BuySellType.Buy ? DealerAsk.Value : DealerBid.Value,
                Cost = buySell == BuySellType.Buy ? BuyCost : SellCost
            };
            // Id 0 is stored when there is no allocation key.
            prm.AllocationParameters.AllocationKeyId = AllocationKey != null ? AllocationKey.Id : 0;
            prm.AllocationParameters.PositionBuildUp = PositionBuildUp;
            if(Instrument != null) {
                // Overwrites the first contract entry if one exists, otherwise adds one, so the
                // parameters hold at most this contract in the first slot.
                if(ContractParameters != null) {
                    if(prm.ContractParameters.Count > 0) {
                        prm.ContractParameters[0] = ContractParameters;
                    } else {
                        prm.ContractParameters.Add(ContractParameters);
                    }
                }
                prm.Instruments.Add(Instrument);
            }

            return prm;
        }
        /// <summary>
        /// Turning build-up off is always passed to the interface; turning it on only when
        /// supported. The saved value is read back from the interface. Example: true requested, not
        /// supported → interface unchanged, and the saved value mirrors its current state.
        /// </summary>
        public virtual void SetPositionBuildUp(bool positionBuildUp) { 
            if(!IsTradeInterfaceSet()) return;
            if(!positionBuildUp || SupportsPositionBuildUp) TradeInterface.PositionBuildUp = positionBuildUp;
            ModuleProperties.AllocationPositionBuildUp = TradeInterface.PositionBuildUp;
        }

        /// <summary>
        /// There is no IsTradeInterfaceSet guard, so without a real interface the value goes to the
        /// null object.
        /// </summary>
        public virtual void SetResetAllocationAfterTrade(bool reset) { TradeInterface.ResetAllocationKeyAfterTrade = reset; }
        #endregion

        #region Public Properties
        //to be used with Panels that has multiple TradeTicket instances, so that each one know if it's hosted by the selected tab
        public bool TabIsSelected {
            get { return _isSelected; }
            // Notifies only on an actual change, so repeated assignments do not refresh the view.
            set {
                if(_isSelected == value) return;
                _isSelected = value;
                OnPropertyChanged("TabIsSelected");
            }
        }

        #endregion

        #region Panel Methods

        /// <summary>
        /// Relays an externally built message as is, without updating LastShellMessage.
        /// </summary>
        public void OnShellMessage(ShellMessageEventArgs args) {
            ShellMessageChanged.SafeInvoke(this, args);
        }

        protected String LastShellMessage { get; private set; }

        /// <summary>
        /// Records the text before raising, so derived classes can read the last message this model
        /// reported itself.
        /// </summary>
        protected void OnShellMessageChanged(String message, int icon) {
            LastShellMessage = message;
            ShellMessageChanged.SafeInvoke(this, new ShellMessageEventArgs { Message = message, Icon = icon });
        }

        protected void OnTradeDataUpdated() {
            TradeDataUpdated.SafeInvoke(this, EventArgs.Empty);
        }

        protected void OnTradeStateUpdated() {
            TradeStateUpdated.SafeInvoke(this, EventArgs.Empty);
        }

        protected void OnTradeExecuted(TradeExecutedEventArgs e) {
            TradeExecuted.SafeInvoke(this, e);
        }    
        
        protected void OnOrderPlaced() {
            OrderPlaced.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Clears the orders when account, instrument, a valid instrument or data is missing. Data
        /// is accepted only if it matches the current instrument, contract and account and the
        /// instrument supports orders for this trade subtype. Otherwise the current value is kept,
        /// and when none exists a zero entry is created so zero is shown instead of nothing.
        /// </summary>
        private void NetOrdersAlerterSomethingChanged(object sender, InstrumentAlerterEventArgs<NetOrdersDetails, InstrumentContract> e) {
            if(Account == null || Instrument == null || !Instrument.IsValid || e.Data == null) 
                NetOrdersInfo = null;
            else if(Netting.NetOrdersAlerter.NetOrdersMatches(e.Data, Instrument, ContractParameters, Account.AccountId) && Instrument.SupportsOrders(TradeSubType)) 
                NetOrdersInfo = e.Data;
            else if(NetOrdersInfo == null)
                NetOrdersInfo = new NetOrdersDetails(Instrument, ContractParameters, Account.AccountId, NetOrders.Zero);
            // Runs after every branch, including the clearing one.
            UpdateNetOrders();
        }

        private void NetOrdersAlerterUserError(object sender, ErrorMessageEventArgs e) {
            // The alerter's message is shown with the fixed icon code 304 and is recorded as
            // LastShellMessage.
            OnShellMessageChanged(e.Message, 304);
        }

        private void ModuleProperties_VisualPropertyChanged(object sender, EventArgs e) {
            // Every common visual property change is reported under the single name VisualState.
            OnPropertyChanged("VisualState");
        }

        #endregion
        /// <summary>
        /// The base model never reports an impact on the long net position.
        /// </summary>
        public virtual bool ImpactsLongNet {
            get { return false; }
        }

        /// <summary>
        /// Handlers are removed before the alerter is disposed, and the alerter is set to null so a
        /// second Dispose skips that block.
        /// </summary>
        public virtual void Dispose() {
            if(NetOrdersAlerter != null) {
                NetOrdersAlerter.UserError -= NetOrdersAlerterUserError;
                NetOrdersAlerter.SomethingChanged -= NetOrdersAlerterSomethingChanged;
                NetOrdersAlerter.Dispose();
                NetOrdersAlerter = null;
            }
            if(ModuleProperties != null) ModuleProperties.CommonVisualPropertyChanged -= ModuleProperties_VisualPropertyChanged;
        }
    }
}
