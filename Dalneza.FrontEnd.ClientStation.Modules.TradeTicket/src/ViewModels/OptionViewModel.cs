// ReSharper disable once CheckNamespace
namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using Dalneza.FrontEnd.ClientStation.Modules.Enums;
    using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
    using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;

    /// <summary>
    /// Presents an IForexOptionModel to a trade ticket tab. Most properties read from or write to
    /// the model. The model's events are raised again with this view model as sender. A second set
    /// of flags tells the view which fields to show or enable; those flags are worked out from
    /// OptionType and the module mode.
    /// </summary>
    public class OptionViewModel : TradeTicketTabViewModelBase<IForexOptionModel>, IOptionViewModel
    {
        /// <summary>
        /// These names are matched in ModelPropertyChanged against the names the model raises. The
        /// value of PropertyNameGreeksPresentationType is "GreekPresentationType", which is the
        /// property's own name and not the constant's suffix.
        /// </summary>
        public const string PropertyNameStrike = "Strike";

        public const string PropertyNamePutCallType = "PutCallType";
        public const string PropertyNameOptionType = "OptionType";
        public const string PropertyNameExpiryDate = "ExpiryDate";
        public const string PropertyNameLowerBarrier = "LowerBarrier";
        public const string PropertyNameUpperBarrier = "UpperBarrier";
        public const string PropertyNameIsLowerBarrierActive = "IsLowerBarrierActive";
        public const string PropertyNameIsUpperBarrierActive = "IsUpperBarrierActive";
        public const string PropertyNameExpirationCut = "ExpirationCut";
        public const string PropertyNameShowDeltaHedge = "ShowDeltaHedge";
        public const string PropertyNameCashSettled = "CashSettled";
        public const string PropertyNameGreeksPresentationType = "GreekPresentationType";
        public const string PropertyNameOptionModuleMode = "OptionModuleMode";
        public const string PropertyNameShowExpirationCut = "ShowExpirationCut";
        public const string AllocationKeyProperty = "AllocationKey";
        public const string PropertyNameOptionContractSize = "OptionContractSize";

        /// <summary>
        /// Keyboard state is held only here and is never written to the model.
        /// </summary>
        private TradingKeyboardState tradingKeyboardState;

        /// <summary>
        /// These hold local copies of the model's PriceBidEnabled and PriceAskEnabled.
        /// ModelTradeStateUpdated refreshes them, so they can differ from the model between trade
        /// state updates.
        /// </summary>
        private bool priceBidEnabled;
        private bool priceAskEnabled;

        /// <summary>
        /// Subscribes to six model events, one of them reached through IInformationModel. Dispose
        /// removes the same six handlers, so any handler added here must also be removed there.
        /// </summary>
        public OptionViewModel(IForexOptionModel model)
            : base(model)
        {
            model.PropertyChanged += ModelPropertyChanged;
            model.ShowPreTradeDisclaimer += ModelShowPreTradeDisclaimer;
            model.TradeStateUpdated += ModelTradeStateUpdated;
            ((IInformationModel)model).TradeDataUpdated += ModelTradeDataUpdated;
            model.TradeExecuted += ModelTradeExecuted;
            model.LocaleChanged += ModelLocaleChanged;
        }

        public TradingState TradingState
        {
            get
            {
                // Worked out again on every read from Model.IsTradingEnabled, so only two states,
                // Allowed or Blocked, can come out.
                return Model.IsTradingEnabled ? TradingState.Allowed : TradingState.Blocked;
            }
        }

        public bool ShowSpreadLabel
        {
            get { return this.Model.ShowSpreadLabel; }
        }

        /// <summary>
        /// The four option-specific entries are always returned, in this order. The margin panel
        /// entry is appended last only when the model reports it enabled from state, so the list
        /// has either 4 or 5 entries.
        /// </summary>
        public override IEnumerable<string> GetContextMenuItems()
        {
            var result = new List<string> {
                                                 "ContextMenuGreeksPresentation",
                                                 "ContextMenuDeltaHedge",
                                                 "ContextMenuCashSettled",
                                                 "ContextMenuShowMarketRatesPanel"
                                             };

            if (Model.MarginPanelEnabledFromState)
                result.Add("ContextMenuMarginPanelVisible");

            return result;
        }

        #region Properties

        public bool ShowDeltaHedge
        {
            get
            {
                return this.Model.OpenDeltaHedgeAfterTrade;
            }

            set
            {
                this.Model.OpenDeltaHedgeAfterTrade = value;
            }
        }

        public GreekPresentation GreekPresentationType
        {
            get
            {
                return this.Model.GreekPresentationType;
            }

            set
            {
                this.Model.GreekPresentationType = value;
            }
        }

        public double DeltaValue
        {
            get
            {
                return this.Model.Delta;
            }
        }

        public double OptionContractSize
        {
            get
            {
                return Model.OptionContractSize;
            }
        }
      

        /// <summary>
        /// Raises a notification only when the value actually changes, so setting the same state
        /// again is silent.
        /// </summary>
        public TradingKeyboardState TradingKeyboardState
        {
            get
            {
                return this.tradingKeyboardState;
            }

            set
            {
                if (this.tradingKeyboardState != value)
                {
                    this.tradingKeyboardState = value;
                    this.OnPropertyChanged("TradingKeyboardState");
                }
            }
        }

        public PriceAttributes PriceAttributes
        {
            get { return this.Model.PriceAttributes; }
        }

        /// <summary>
        /// The setter goes through SetStrike instead of assigning. The new value reaches the view
        /// when the model raises "Strike", which ModelPropertyChanged re-raises.
        /// </summary>
        public double Strike
        {
            get { return this.Model.Strike; }
            set { this.Model.SetStrike(value); }
        }

        public DateTime ExpiryDate
        {
            get
            {
                return this.Model.ExpiryDate;
            }

            set
            {
                this.Model.ExpiryDate = value;
            }
        }

        public DateTime MinExpiryDate
        {
            get { return this.Model.MinExpiryDate; }
        }

        /// <summary>
        /// The setter goes through the model's SetLowerBarrier. The change is announced only when
        /// the model raises "LowerBarrier".
        /// </summary>
        public double LowerBarrier
        {
            get
            {
                return this.Model.LowerBarrier;
            }

            set
            {
                this.Model.SetLowerBarrier(value);
            }
        }

        public bool IsLowerBarrierActive
        {
            get
            {
                return this.Model.IsLowerBarrierActive;
            }

            set
            {
                this.Model.IsLowerBarrierActive = value;
            }
        }

        /// <summary>
        /// The setter goes through SetUpperBarrier. As with the lower barrier, the notification
        /// comes from the model's own property change.
        /// </summary>
        public double UpperBarrier
        {
            get
            {
                return this.Model.UpperBarrier;
            }

            set
            {
                this.Model.SetUpperBarrier(value);
            }
        }

        public bool IsUpperBarrierActive
        {
            get
            {
                return this.Model.IsUpperBarrierActive;
            }

            set
            {
                this.Model.IsUpperBarrierActive = value;
            }
        }

        public PriceMovement BidPriceMovement
        {
            get { return this.Model.BidPriceMovement; }
        }

        public PriceMovement AskPriceMovement
        {
            get { return this.Model.AskPriceMovement; }
        }
            #endregion Properties

        public bool CanQuickTrade(BuySellType buySell)
        {
            return Model.CanQuickTrade(buySell);
        }

        public bool GetHasAdvancedOrderPrices(AdvancedTradeType type)
        {
            return Model.GetHasAdvancedOrderPrices(type);
        }

        public AdvancedTradeType CurrentQuickTrade(BuySellType buySell)
        {
            return Model.CurrentQuickTrade(buySell);
        }

        public bool EnableMaxSlippage
        {
            get
            {
                return Model.EnableMaxSlippage;
            }
        }

        public bool SupportsDirectTrade(BuySellType buySell)
        {
            return Model.SupportsDirectTrade(buySell);
        }

        public bool CanDirectTrade(BuySellType buySell)
        {
            return Model.CanDirectTrade(buySell);
        }

        public bool CanAdvancedOrderTrade(AdvancedTradeType trade)
        {
            return Model.CanAdvancedOrderTrade(trade);
        }

        public bool CanRequestQuote
        {
            get
            {
                return Model.CanRequestQuote;
            }
        }

        public bool CanCancelQuote
        {
            get
            {
                return Model.CanCancelQuote;
            }
        }

        public bool CanEnableQuickTrade
        {
            get
            {
                return Model.CanEnableQuickTrade;
            }
        }

        public bool CanCancelEnableQuickTrade
        {
            get
            {
                return Model.CanCancelEnableQuickTrade;
            }
        }

        public bool IsUserInputAllowed
        {
            get
            {
                return Model.Enabled;
            }
        }

        public OptionType OptionType
        {
            get
            {
                return Model.OptionType;
            }

            set
            {
                Model.OptionType = value;
            }
        }

        public PutCallType PutCallType
        {
            get
            {
                return Model.PutCallType;
            }
        }

        /// <summary>
        /// Maps the current OptionType to an instrument type through ForexTradeLogic, so it follows
        /// OptionType on every read.
        /// </summary>
        public InstrumentTypes OptionInstrumentType
        {
            get
            {
                return ForexTradeLogic.InstrumentTypesFromOptionType(OptionType);
            }
        }

        /// <summary>
        /// The Show* flags split the option types as follows. OneTouch and NoTouch show the single
        /// barrier and the lower barrier only. Single-barrier types show strike, single barrier and
        /// lower barrier. Double-barrier types show strike, lower and upper barrier. DoubleNoTouch
        /// shows lower and upper barrier but no strike. Vanilla and binary show the strike only,
        /// and vanilla also shows the exercise method.
        /// </summary>
        public bool ShowSingleBarrier
        {
            get
            {
                return IsOneTouch || IsNoTouch || IsSingleBarrier;
            }
        }

        public bool ShowStrike
        {
            get
            {
                return IsSingleBarrier || IsDoubleBarrier || IsVanilla || IsBinary;
            }
        }

        public bool AllowDeltaHedge
        {
            get
            {
                return Model.IsDeltaHedgeAllowed;
            }
        }

        /// <summary>
        /// A double barrier option has both ShowLowerBarrier and ShowUpperBarrier true. OneTouch,
        /// NoTouch and single barriers show only the lower field.
        /// </summary>
        public bool ShowLowerBarrier
        {
            get
            {
                return IsDoubleBarrier || IsDoubleNoTouch || IsSingleBarrier || IsNoTouch || IsOneTouch;
            }
        }

        public bool ShowUpperBarrier
        {
            get
            {
                return IsDoubleBarrier || IsDoubleNoTouch;
            }
        }

        public bool ShowExerciseMethod
        {
            get
            {
                return IsVanilla;
            }
        }

        /// <summary>
        /// Written by ModelTradeStateUpdated from the model's flag. The equality check keeps
        /// repeated trade state updates from raising PriceBidEnabled again when nothing changed.
        /// </summary>
        public bool PriceBidEnabled
        {
            get { return priceBidEnabled; }
            set
            {
                if (priceBidEnabled != value)
                {
                    priceBidEnabled = value;
                    OnPropertyChanged("PriceBidEnabled");
                }
            }
        }

        /// <summary>
        /// Same pattern as PriceBidEnabled, for the ask side.
        /// </summary>
        public bool PriceAskEnabled
        {
            get { return priceAskEnabled; }
            set
            {
                if (priceAskEnabled != value)
                {
                    priceAskEnabled = value;
                    OnPropertyChanged("PriceAskEnabled");
                }
            }
        }

        public bool ShowBidPrice
        {
            get { return Model.ShowBidPrice; }
        }

        public bool ShowAskPrice
        {
            get { return Model.ShowAskPrice; }
        }

        /// <summary>
        /// The Enable*, Is*Readonly and ShowCancelButton properties below are all derived from this
        /// flag. In options board mode, put/call type, expiration cut, expiry date picker and upper
        /// barrier are disabled, strike and lower barrier are read-only, and the cancel button is
        /// shown.
        /// </summary>
        public bool IsOptionsBoardMode
        {
            get
            {
                return Model.OptionModuleMode == ForexOptionModuleMode.OptionsBoard;
            }
        }

        public bool ShowCancelButton
        {
            get
            {
                return IsOptionsBoardMode;
            }
        }

        public bool ShowExpirationCut
        {
            get
            {
                return Model.ShowExpirationCut;
            }
        }

        public bool EnableCallPutType
        {
            get
            {
                return !IsOptionsBoardMode;
            }
        }

        public bool EnableExpirationCut
        {
            get
            {
                return !IsOptionsBoardMode;
            }
        }

        public bool EnableExpiryDatePicker
        {
            get
            {
                return !IsOptionsBoardMode;
            }
        }

        public bool EnableUpperBarrier
        {
            get
            {
                return !IsOptionsBoardMode;
            }
        }

        public bool IsStrikeReadonly
        {
            get
            {
                return IsOptionsBoardMode;
            }
        }

        public bool IsLowerBarrierReadonly
        {
            get
            {
                return IsOptionsBoardMode;
            }
        }

        public bool EnableAmount
        {
            get
            {
                return Model.EnableAmount;
            }
        }

        public bool CashSettled
        {
            get
            {
                return Model.CashSettled;
            }

            set
            {
                Model.CashSettled = value;
            }
        }

        public ExpirationCut ExpirationCut
        {
            get
            {
                return Model.ExpirationCut;
            }

            set
            {
                Model.ExpirationCut = value;
            }
        }

        /// <summary>
        /// Derived only from CashSettled: true gives Cash and false gives Spot. There is no
        /// separate stored value to keep in sync.
        /// </summary>
        public ExerciseMethodType ExerciseMethod
        {
            get
            {
                return CashSettled ? ExerciseMethodType.Cash : ExerciseMethodType.Spot;
            }
        }

        /// <summary>
        /// Falls back to 0 when there is no instrument or it is not valid. Otherwise it uses the
        /// instrument's InputSize tick size at level 0. The strike uses the OptionStrike tick size
        /// instead.
        /// </summary>
        public double BarrierIncrement
        {
            get
            {
                return Instrument == null || !Instrument.IsValid
                           ? 0
                           : Instrument.GetTickSize(0, TickSizeType.InputSize);
            }
        }

        /// <summary>
        /// Barrier and strike both use the instrument's Decimals, with 0 when there is no valid
        /// instrument.
        /// </summary>
        public int BarrierDecimals
        {
            get
            {
                return Instrument == null || !Instrument.IsValid
                           ? 0
                           : Instrument.Decimals;
            }
        }

        public double StrikeIncrement
        {
            get
            {
                return Instrument == null || !Instrument.IsValid
                           ? 0
                           : Instrument.GetTickSize(0, TickSizeType.OptionStrike);
            }
        }

        public int StrikeDecimals
        {
            get
            {
                return Instrument == null || !Instrument.IsValid
                           ? 0
                           : Instrument.Decimals;
            }
        }

        public bool MarginPanelEnabledFromSettings
        {
            get
            {
                return Model.MarginPanelEnabledFromSettings;
            }

            set
            {
                Model.MarginPanelEnabledFromSettings = value;
            }
        }

        public bool MarketRatesAndGreeksPanelEnabledFromSettings
        {
            get
            {
                return Model.MarketRatesAndGreeksPanelEnabledFromSettings;
            }

            set
            {
                Model.MarketRatesAndGreeksPanelEnabledFromSettings = value;
            }
        }

        public OrderParameters GetAdvancedOrderTradeOrderParameters(AdvancedTradeType trade)
        {
            return Model.GetAdvancedOrderTradeOrderParameters(trade);
        }

        #region IDirectTradeViewModel

        /// <summary>
        /// These fixed answers fill the direct-trade contract for options. Max slippage is always
        /// off and the setter discards the value. The slippage prices and GetMaxSlippageValue
        /// always return NaN, and the estimated CFD price is never used.
        /// </summary>
        public bool UseMaxSlippage { get { return false; } set { } }

        public double MaxSlippageAdvancedTradeSellPrice { get { return double.NaN; } }

        public double MaxSlippageAdvancedTradeBuyPrice { get { return double.NaN; } }

        public bool UseEstimatedCfdPrice { get { return false; } }

        public double GetMaxSlippageValue(DistanceFormat format)
        {
            return double.NaN;
        }

        public int DisplayExchangeId { get { return Model.DisplayExchangeId; } }

        /// <summary>
        /// Raised only from ModelTradeExecuted, passing on the model's event args with this view
        /// model as sender.
        /// </summary>
        public event EventHandler<TradeExecutedEventArgs> TradeExecuted;

        /// <summary>
        /// Raised only from ModelShowPreTradeDisclaimer, with this view model as sender.
        /// </summary>
        public event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;

        #endregion IDirectTradeViewModel

        #region IOptionViewModel

        public bool ProcessLink()
        {
            return Model.ProcessLink();
        }

        public void ProcessCancel()
        {
            Model.ProcessCancel();
        }

        public bool ProcessTrade(BuySellType buySellType)
        {
            return Model.ProcessTrade(buySellType);
        }

        public bool ProcessTrade(AdvancedTradeType type)
        {
            return Model.ProcessTrade(type);
        }

        /// <summary>
        /// All five conditions must hold. The order matters: the null check on Instrument comes
        /// before the cast that reads its Type. The order id must be positive, so 0 or a negative
        /// id gives false. The type must equal InstrumentTypes.Fx exactly; this is an equality
        /// test, not a flag test.
        /// </summary>
        public bool CanLaunchDeltaHedge(int orderId)
        {
            return ShowDeltaHedge
                   && AllowDeltaHedge
                   && orderId > 0
                   && Instrument != null
                   && ((Instrument)Instrument).Type == InstrumentTypes.Fx;
        }

        /// <summary>
        /// Returns null when the model gives no list or when the list contains
        /// OptionType.Undefined. Otherwise it returns the model's sequence unchanged.
        /// </summary>
        public IEnumerable<OptionType> GetLegalOptionTypes()
        {
            var all = Model.FilterLegalOptionTypes();

            if (all == null || all.Contains(OptionType.Undefined))
                return null;

            return all;
        }

        #endregion IOptionViewModel

        /// <summary>
        /// These private classifiers feed the Show* properties. Each compares the current
        /// OptionType against fixed enum members.
        /// </summary>
        private bool IsVanilla
        {
            get
            {
                return OptionType == OptionType.VanillaCall || OptionType == OptionType.VanillaPut;
            }
        }

        private bool IsBinary
        {
            get
            {
                return OptionType == OptionType.BinaryCall || OptionType == OptionType.BinaryPut;
            }
        }

        private bool IsOneTouch
        {
            get
            {
                return OptionType == OptionType.OneTouch;
            }
        }

        private bool IsNoTouch
        {
            get
            {
                return OptionType == OptionType.NoTouch;
            }
        }

        private bool IsDoubleNoTouch
        {
            get
            {
                return OptionType == OptionType.DoubleNoTouch;
            }
        }

        private bool IsSingleBarrier
        {
            get
            {
                return OptionType == OptionType.BarrierInOut
                    || OptionType == OptionType.BarrierOutIn
                    || OptionType == OptionType.BarrierUpDown
                    || OptionType == OptionType.BarrierDownUp;
            }
        }

        private bool IsDoubleBarrier
        {
            get
            {
                return OptionType == OptionType.DoubleBarrierInOut
                    || OptionType == OptionType.DoubleBarrierOutIn
                    || OptionType == OptionType.DoubleBarrierUpDown
                    || OptionType == OptionType.DoubleBarrierDownUp;
            }
        }

        /// <summary>
        /// Every model property name ends up raised again under the same name. The named cases and
        /// the default branch do the same thing, so a name missing from the list is still
        /// forwarded. Derived properties such as ShowStrike, ExerciseMethod or TradingState are not
        /// raised by this handler; only the model's own name goes out.
        /// </summary>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Instrument":
                    OnPropertyChanged("Instrument");
                    break;

                case "Account":
                    OnPropertyChanged("Account");
                    break;

                case "Amount":
                    OnPropertyChanged("Amount");
                    break;

                case PropertyNameStrike:
                    OnPropertyChanged(PropertyNameStrike);
                    break;

                case PropertyNameExpiryDate:
                    OnPropertyChanged(PropertyNameExpiryDate);
                    break;

                case PropertyNameUpperBarrier:
                    OnPropertyChanged(PropertyNameUpperBarrier);
                    break;

                case PropertyNameLowerBarrier:
                    OnPropertyChanged(PropertyNameLowerBarrier);
                    break;

                case PropertyNameIsUpperBarrierActive:
                    OnPropertyChanged(PropertyNameIsUpperBarrierActive);
                    break;

                case PropertyNameIsLowerBarrierActive:
                    OnPropertyChanged(PropertyNameIsLowerBarrierActive);
                    break;

                case PropertyNameExpirationCut:
                    OnPropertyChanged(PropertyNameExpirationCut);
                    break;

                case PropertyNameCashSettled:
                    OnPropertyChanged(PropertyNameCashSettled);
                    break;

                case PropertyNamePutCallType:
                    OnPropertyChanged(PropertyNamePutCallType);
                    break;

                case "IsForexOptionInfoValid":
                    OnPropertyChanged("IsForexOptionInfoValid");
                    break;
                
                case AllocationKeyProperty:
                    OnPropertyChanged(AllocationKeyProperty);
                    break;

                case PropertyNameOptionContractSize:
                    OnPropertyChanged(PropertyNameOptionContractSize);
                    break;

                default:
                    OnPropertyChanged(e.PropertyName);
                    break;
            }
        }

        private void ModelShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
        {
            ShowPreTradeDisclaimer.SafeInvoke(this, e);
        }

        /// <summary>
        /// The two price-enabled flags are copied first, and then OnTradeStateUpdated runs.
        /// Anything reacting to the trade state update therefore reads the refreshed values.
        /// </summary>
        private void ModelTradeStateUpdated(object sender, EventArgs e)
        {
            PriceBidEnabled = Model.PriceBidEnabled;
            PriceAskEnabled = Model.PriceAskEnabled;

            OnTradeStateUpdated();
        }

        private void ModelTradeExecuted(object sender, TradeExecutedEventArgs e)
        {
            TradeExecuted.SafeInvoke(this, e);
        }

        /// <summary>
        /// Passes the model's trade data update to the base class notification.
        /// </summary>
        private void ModelTradeDataUpdated(object sender, EventArgs e)
        {
            OnTradeDataUpdated();
        }

        /// <summary>
        /// Passes the model's locale change to the base class's NotifyLocaleChanged.
        /// </summary>
        private void ModelLocaleChanged(object sender, EventArgs e)
        {
            NotifyLocaleChanged();
        }

        /// <summary>
        /// Runs base.Dispose first, then detaches each of the six handlers added in the
        /// constructor. The TradeDataUpdated handler is removed through the same IInformationModel
        /// cast that was used to add it.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            this.Model.PropertyChanged -= ModelPropertyChanged;
            this.Model.ShowPreTradeDisclaimer -= ModelShowPreTradeDisclaimer;
            this.Model.TradeStateUpdated -= ModelTradeStateUpdated;
            ((IInformationModel)this.Model).TradeDataUpdated -= ModelTradeDataUpdated;
            this.Model.TradeExecuted -= ModelTradeExecuted;
            this.Model.LocaleChanged -= ModelLocaleChanged;
        }
    }
}
