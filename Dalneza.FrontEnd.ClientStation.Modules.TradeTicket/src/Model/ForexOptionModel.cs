using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
    using Helpers = Dalneza.FrontEnd.ClientStation.Modules.Helpers;
    using ViewModels = Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;

    /// <summary>
    /// Represents a model of a forex option trade tab
    /// </summary>
    public class ForexOptionModel : TabInformationModelBase<Interfaces.IForexOptionTradeInterface>, Interfaces.IForexOptionModel
    {
        #region Private fields

        private bool _cashSettledInitialized;
        private bool _expirationCutInitialized;
        private bool _suppressPropertyChanged;
        private readonly Helpers.AccountAllocationValidator _accountAllocationValidator;
        private bool _showExpirationCut;

        #endregion

        private readonly ValidationAggregator _validatorAggregator;

        /// <summary>
        /// Occurs when pre trade disclaimer must to be shown
        /// </summary>
        public event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;

        #region Constructor

        /// <summary>
        /// Creates new instance of forex option trade model
        /// </summary>
        /// <param name="modelFactory"><see cref="Interfaces.IModelFactory"/></param>
        /// <param name="factory"><see cref="ViewModels.IInstrumentAlerterFactory"/></param>
        /// <param name="moduleProperties"><see cref="ITradeTicketModuleProperties"/></param>
        /// <param name="shell"><see cref="IShell"/></param>
        /// <param name="clientInfo"><see cref="IClientInformation"/></param>
        public ForexOptionModel(IModelFactory modelFactory, ViewModels.IInstrumentAlerterFactory factory, ITradeTicketModuleProperties moduleProperties, IShell shell, IClientInformation clientInfo)
            : base(factory, modelFactory, moduleProperties, clientInfo, new NullForexOptionTradeInterface(), shell)
        {
            InitializeNetValueAlerters();
            _validatorAggregator = new ValidationAggregator();
            _validatorAggregator.ValidationResultChanged += ValidationAggregatorValidationResultChanged;
            _accountAllocationValidator = new Helpers.AccountAllocationValidator();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns information if trading is enabled
        /// </summary>
        public bool IsTradingEnabled => TradeInterface.IsTradingEnabled;

        /// <summary>
        /// Returns information if controls used to enter trade parameters should be enabled
        /// </summary>
        public bool Enabled => TradeInterface.IsPropertyChangeAllowed;

        /// <summary>
        /// Returns information if prices are valid
        /// </summary>
        public bool ArePricesValid => TradeInterface.HasValidPrices;

        /// <summary>
        /// Returns amount of base currency used in trade
        /// </summary>
        public override double Amount
        {
            get
            {
                double amount = double.NaN;

                if (TradeInterface != null)
                {
                    amount = TradeInterface.Amount;
                }

                if (double.IsNaN(amount) && ModuleProperties != null)
                {
                    amount = ModuleProperties.OptionAmount;
                }

                return amount;
            }
        }

        /// <summary>
        /// returns ContractParameters of the trade.
        /// </summary>
        public override ContractParameters ContractParameters => TradeInterface.GetContractParameters();

        /// <summary>
        /// Returns information if Ask Price is visible
        /// </summary>
        public bool PriceAskEnabled => TradeInterface.PriceAskVisible;

        /// <summary>
        /// Returns information if Bid Price is visible
        /// </summary>
        public bool PriceBidEnabled => TradeInterface.PriceBidVisible;

        /// <summary>
        /// Returns Put/Call type
        /// </summary>
        public PutCallType PutCallType => TradeInterface.PutCall;

        /// <summary>
        /// Returns information if BidPrice label should be shown.
        /// </summary>
        public bool ShowBidPrice
        {
            get
            {
                if (!IsTradeInterfaceSet())
                {
                    return true;
                }

                if (OptionModuleMode == Enums.ForexOptionModuleMode.Trade)
                {
                    return true;
                }

                return ModuleProperties.OptionsBoardBuySell != BuySellType.Buy;
            }
        }

        /// <summary>
        /// Returns information if AskPrice label should be shown.
        /// </summary>
        public bool ShowAskPrice
        {
            get
            {
                if (!IsTradeInterfaceSet())
                {
                    return true;
                }

                if (OptionModuleMode == Enums.ForexOptionModuleMode.Trade)
                {
                    return true;
                }

                return ModuleProperties.OptionsBoardBuySell != BuySellType.Sell;
            }
        }

        /// <summary>
        /// Returns or sets option settlement.
        /// </summary>
        public bool CashSettled
        {
            get
            {
                bool cashSettled = false;
                if (IsTradeInterfaceSet())
                {
                    if (_cashSettledInitialized)
                    {
                        cashSettled = TradeInterface.CashSettled;
                    }
                    else
                    {
                        cashSettled = ModuleProperties.CashSettled;
                    }
                }

                return cashSettled;
            }

            set
            {
                if (IsTradeInterfaceSet())
                {
                    TradeInterface.CashSettled = ModuleProperties.CashSettled = value;
                    _cashSettledInitialized = true;
                }
            }
        }

        /// <summary>
        /// Returns module mode
        /// </summary>
        public Enums.ForexOptionModuleMode OptionModuleMode => ModuleProperties.ForexOptionModuleMode;

        /// <summary>
        /// Returns current value of lower barrier for option instruments
        /// </summary>
        public double LowerBarrier => TradeInterface.LowerBarrier;

        /// <summary>
        /// Sets lower barrier for option instruments
        /// </summary>
        /// <param name="value">New lower barrier value</param>
        public void SetLowerBarrier(double value)
        {
            if (TradeInterface.LowerBarrier != value)
            {
                try
                {
                    TradeInterface.LowerBarrier = value;
                    OnPropertyChanged("LowerBarrier");
                }
                catch (ArgumentException ex)
                {
                    OnShellMessageChanged(ex.Message, (int)StatusIcon.Error);
                }
            }
        }

        /// <summary>
        /// Returns current value of upper barrier for option instruments
        /// </summary>
        public double UpperBarrier => TradeInterface.UpperBarrier;

        /// <summary>
        /// Sets upper barrier for option instruments
        /// </summary>
        /// <param name="value">New upper barrier value</param>
        public void SetUpperBarrier(double value)
        {
            if (TradeInterface.UpperBarrier != value)
            {
                try
                {
                    TradeInterface.UpperBarrier = value;
                    OnPropertyChanged("UpperBarrier");
                }
                catch (ArgumentException ex)
                {
                    OnShellMessageChanged(ex.Message, (int)StatusIcon.Error);
                }
            }
        }

        /// <summary>
        /// Gets or sets information if lower barrier is active 
        /// </summary>
        public bool IsLowerBarrierActive
        {
            get
            {
                return TradeInterface.IsLowerBarrierActive;
            }

            set
            {
                TradeInterface.IsLowerBarrierActive = value;
            }
        }

        /// <summary>
        /// Gets or sets information if upper barrier is active 
        /// </summary>
        public bool IsUpperBarrierActive
        {
            get
            {
                return TradeInterface.IsUpperBarrierActive;
            }

            set
            {
                TradeInterface.IsUpperBarrierActive = value;
            }
        }

        /// <summary>
        /// Returns or sets option type of selected instrument
        /// </summary>
        public OptionType OptionType
        {
            get { return ModuleProperties.OptionType; }
            set { SetOptionType(value); }
        }

        /// <summary>
        /// Gets or sets the Expriry date for the trade
        /// </summary>
        public DateTime ExpiryDate
        {
            get
            {
                return TradeInterface.ExpiryDate;
            }

            set
            {
                TradeInterface.ExpiryDate = value;
                ModuleProperties.OptionExpiryDate = value;
            }
        }

        /// <summary>
        /// Provides the minimum date that an expiry date can be currently set to.
        /// </summary>
        public DateTime MinExpiryDate => TradeInterface.MinExpiryDate;

        /// <summary>
        /// Sets or gets value of expiration cut
        /// </summary>
        public ExpirationCut ExpirationCut
        {
            get
            {
                if (!IsTradeInterfaceSet() || !_expirationCutInitialized)
                {
                    return ModuleProperties.ExpirationCut;
                }

                return TradeInterface.ExpirationCut;
            }

            set
            {
                if (IsTradeInterfaceSet())
                {
                    TradeInterface.ExpirationCut = value;
                    ModuleProperties.ExpirationCut = value;
                    _expirationCutInitialized = true;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the ExpirationCut can be shown.
        /// </summary>
        public bool ShowExpirationCut
        {
            get
            {
                return _showExpirationCut;
            }

            set
            {
                if (_showExpirationCut != value)
                {
                    _showExpirationCut = value;
                    OnPropertyChanged("ShowExpirationCut");
                }
            }
        }

        /// <summary>
        /// Gets the current strike price.
        /// </summary>
        public double Strike => TradeInterface.Strike;

        /// <summary>
        /// Sets the current strike price.
        /// </summary>
        /// <param name="value">New strike value.</param>
        public void SetStrike(double value)
        {
            try
            {
                TradeInterface.Strike = value;
                OnPropertyChanged("Strike");
            }
            catch (ArgumentException ex)
            {
                OnShellMessageChanged(ex.Message, (int)StatusIcon.Error);
            }
        }

        /// <summary>
        /// Returns option contract size of selected instrument
        /// </summary>
        public double OptionContractSize => TradeInterface.OptionContractSize;

        /// <summary>
        /// Gets or sets a value indicating whether the delta hedge should be opened after the trade
        /// </summary>
        public bool OpenDeltaHedgeAfterTrade
        {
            get
            {
                return ModuleProperties.ShowDeltaHedge;
            }

            set
            {
                ModuleProperties.ShowDeltaHedge = value;
                OnPropertyChanged("ShowDeltaHedge");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the amount can be edited
        /// </summary>
        public bool EnableAmount
        {
            get
            {
                return OptionModuleMode != Enums.ForexOptionModuleMode.OptionsBoard
                    || (ModuleProperties.OptionContractSize > 0 && ModuleProperties.OptionContractSize < double.MaxValue);
            }
        }

        /// <summary>
        /// Return true if option type is either put or call and no allocation key is set.
        /// Delta hedging is only supported for these option types.
        /// </summary>
        public bool IsDeltaHedgeAllowed => (OptionType == OptionType.SimpleCall || OptionType == OptionType.SimplePut) && (AllocationKey == null);

        /// <summary>
        /// Returns IValidator object
        /// </summary>
        public override IValidator Validator => _validatorAggregator;

        /// <summary>
        /// Gets a value indicating whether this instance is valid for forex option.
        /// </summary>
        public override bool IsValidForForexOption
        {
            get
            {
                return Instrument != null && Instrument.IsValid && IsTradeInterfaceSet() && TradeInterface.IsTradeDataValid && TradeInterface.IsForexOptionInfoValid;
            }
        }       

        /// <summary>
        /// Returns double representing MidSpot for Tenor
        /// </summary>
        public double MidSpot
        {
            get
            {
                if (Instrument == null || !Instrument.IsValid || !TradeInterface.IsForexOptionInfoValid)
                {
                    return double.NaN;
                }

                return TradeInterface.ForexOptionInfo.MidSpot;
            }
        }

        /// <summary>
        /// Returns double representing MidForward for Tenor
        /// </summary>
        public double MidForward
        {
            get
            {
                if (Instrument == null || !Instrument.IsValid || !TradeInterface.IsForexOptionInfoValid)
                {
                    return double.NaN;
                }

                return TradeInterface.ForexOptionInfo.MidForward;
            }
        }

        /// <summary>
        /// Returns double representing MidVolatility for Tenor
        /// </summary>
        public double MidVolatility
        {
            get
            {
                if (Instrument == null || !Instrument.IsValid || !TradeInterface.IsForexOptionInfoValid)
                {
                    return double.NaN;
                }

                return TradeInterface.ForexOptionInfo.MidVolatility;
            }
        }

        /// <summary>
        /// Returns double representing Delta for Tenor
        /// </summary>
        public double Delta
        {
            get
            {
                if (Instrument == null || !Instrument.IsValid || !TradeInterface.IsForexOptionInfoValid)
                {
                    return double.NaN;
                }

                return TradeInterface.ForexOptionInfo.Delta;
            }
        }

        /// <summary>
        /// Returns double representing Gamma for Tenor
        /// </summary>
        public double Gamma
        {
            get
            {
                if (Instrument == null || !Instrument.IsValid || !TradeInterface.IsForexOptionInfoValid)
                {
                    return double.NaN;
                }

                return TradeInterface.ForexOptionInfo.Gamma;
            }
        }

        /// <summary>
        /// Returns double representing Theta for Tenor
        /// </summary>
        public double Theta
        {
            get
            {
                if (Instrument == null || !Instrument.IsValid || !TradeInterface.IsForexOptionInfoValid)
                {
                    return double.NaN;
                }

                return TradeInterface.ForexOptionInfo.Theta;
            }
        }

        /// <summary>
        /// Returns double representing Vega for Tenor
        /// </summary>
        public double Vega
        {
            get
            {
                if (Instrument == null || !Instrument.IsValid || !TradeInterface.IsForexOptionInfoValid)
                {
                    return double.NaN;
                }

                return TradeInterface.ForexOptionInfo.Vega;
            }
        }

        /// <summary>
        /// Returns or sets information if Market Rates and Greeks panel should be collapsed after tab switch
        /// </summary>
        public bool MarketRatesAndGreeksPanelCollapsed
        {
            get 
            {
                return ModuleProperties.MarketRatesAndGreeksCollapsed;
            }

            set
            {
                ModuleProperties.MarketRatesAndGreeksCollapsed = value;
                OnPropertyChanged("MarketRatesAndGreeksPanelCollapsed");
            }
        }

        /// <summary>
        /// Returns information if Market Rates and Greeks panel control should be enabled
        /// </summary>
        public bool MarketRatesAndGreeksPanelEnabledFromState => Instrument != null && Mits2.Communication.Clients.Instrument.IsForexOption(Instrument.Type);

        /// <summary>
        /// Returns or sets information if Market Rates and Greeks panel control should be enabled in Options
        /// </summary>
        public bool MarketRatesAndGreeksPanelEnabledFromSettings
        {
            get 
            {
                return ModuleProperties.MarketRatesAndGreeksVisible;
            }

            set
            {
                ModuleProperties.MarketRatesAndGreeksVisible = value;
                OnPropertyChanged("MarketRatesAndGreeksPanelEnabledFromSettings");
            }
        }

        /// <summary>
        /// Gets or sets the type of the greek presentation.
        /// </summary>
        public Enums.GreekPresentation GreekPresentationType
        {
            get
            {
                return ModuleProperties.GreekPresentation;
            }

            set
            {
                ModuleProperties.GreekPresentation = value;
                OnPropertyChanged("GreekPresentationType");
            }
        }

        /// <summary>
        /// Returns Currency of selected instrument
        /// </summary>
        public string Currency
        {
            get
            {
                string currency = Instrument != null ? Instrument.Currency : String.Empty;
                if (!String.IsNullOrEmpty(currency))
                {
                    currency = " " + currency;
                }
                else
                {
                    currency = "";
                }

                return currency;
            }
        }

        /// <summary>
        /// Returns trade currency of selected instrument
        /// </summary>
        public string TradeCurrency
        {
            get
            {
                string tradeCurrency = Instrument != null ? Instrument.GetTradeCurrency() : String.Empty;
                if (!String.IsNullOrEmpty(tradeCurrency))
                {
                    tradeCurrency = " " + tradeCurrency;
                }
                else
                {
                    tradeCurrency = "";
                }

                return tradeCurrency;
            }
        }

        /// <summary>
        /// Returns information if buy premium should be shown in Information Panel
        /// </summary>
        public override bool ShowBuyPremium => ShowAskPrice;

        /// <summary>
        /// Returns information if sell premium should be shown in Information Panel
        /// </summary>
        public override bool ShowSellPremium => ShowBidPrice;

        /// <summary>
        /// Returns information if buy breakeven should be shown in Information Panel
        /// </summary>
        public override bool ShowBuyBreakeven => ShowAskPrice;

        /// <summary>
        /// Returns information if sell breakeven should be shown in Information Panel
        /// </summary>
        public override bool ShowSellBreakeven => ShowBidPrice;

        /// <summary>
        /// Returns information if value date should be shown in Information Panel
        /// </summary>
        public override bool ShowValueDate => TradeInterface.SupportsValueDate;

        /// <summary>
        /// Returns information if costs should be shown in Information Panel
        /// </summary>
        public override bool ShowCosts => CostIfFilled > 0d;

        /// <summary>
        /// Returns currency unit of costs in Information Panel
        /// </summary>
        public override string CostsCurrencyUnit
        {
            get
            {
                if (Instrument == null)
                {
                    return String.Empty;
                }

                // For some reason FXO and LMO instruments can have trade currency not equal to currency (NDF case).
                if (Instrument.Type == InstrumentTypes.DorsanixNdfOption || Instrument.Type == InstrumentTypes.FxNdfOption || Instrument.Type == InstrumentTypes.DorsanixOption)
                {
                    return Instrument.GetTradeCurrency();
                }

                return Instrument.Currency;
            }
        }

        /// <summary>
        /// Returns value date of the trade
        /// </summary>
        public override DateTime ValueDate => ModuleProperties.OptionType == OptionType.Digital ? TradeInterface.ExpiryDate : TradeInterface.ValueDate;

        /// <summary>
        /// Returns costs if order is filled
        /// </summary>
        public override double CostIfFilled => TradeInterface.Cost;

        /// <summary>
        /// Returns sell costs for option instruments
        /// </summary>
        public override double SellCost => TradeInterface.Cost;

        /// <summary>
        /// Returns buy costs for option instruments
        /// </summary>
        public override double BuyCost => TradeInterface.Cost;

        /// <summary>
        /// Returns information if costs should be shown in single rows
        /// </summary>
        public override bool ShowSingleSpotCost => true;

        /// <summary>
        /// Returns premium for buy side
        /// </summary>
        public override double BuyPremium => DealerAsk.Value * Amount;

        /// <summary>
        /// Returns premium for sell side
        /// </summary>
        public override double SellPremium => DealerBid.Value * Amount;

        /// <summary>
        /// Returns breakeven for buy side
        /// </summary>
        public override double BuyBreakeven
        {
            get
            {
                return CalculateBreakeven(BuySellType.Buy);
            }
        }

        /// <summary>
        /// Returns breakeven for sell side
        /// </summary>
        public override double SellBreakeven
        {
            get
            {
                return CalculateBreakeven(BuySellType.Sell);
            }
        }

        /// <summary>
        /// Returns premium Date
        /// </summary>
        public override DateTime PremiumDate => TradeInterface.SpotValueDate;

        /// <summary>
        /// Returns true if the breakeven value is defined.
        /// </summary>
        public override bool ShowBreakeven => IsVanilla;

        /// <summary>
        /// Returns true if the premium values are defined.
        /// </summary>
        public override bool ShowPremiums => true;

        /// <summary>
        /// Returns true if the trade currency must be used instead of instrument currency.
        /// It is a case with FXO and LMX instruments where instrument currency can be different than trade currency (NDF case).
        /// </summary>
        public override bool UseTradeCurrency => Instrument != null && (Instrument.Type == InstrumentTypes.DorsanixNdfOption || Instrument.Type == InstrumentTypes.FxNdfOption || Instrument.Type == InstrumentTypes.DorsanixOption);

        #region Private function used here - public is above

        private double CalculateBreakeven(BuySellType buySell)
        {
            double breakeven = double.NaN;

            if (Instrument != null && Instrument.IsValid)
            {
                if (PutCallType == PutCallType.Call)
                {
                    breakeven = buySell == BuySellType.Sell ? Strike + DealerBid.Value : Strike + DealerAsk.Value;
                }
                else if (PutCallType == PutCallType.Put)
                {
                    breakeven = buySell == BuySellType.Sell ? Strike - DealerBid.Value : Strike - DealerAsk.Value;
                }
            }

            return breakeven;
        }

        #endregion

        /// <summary>
        /// Returns information if Information Panel control should be enabled
        /// </summary>
        public override bool InformationPanelEnabledFromState => Instrument != null && Mits2.Communication.Clients.Instrument.IsForexOption(Instrument.Type);

        /// <summary>
        /// Returns information if return if buy should be shown in Information Panel
        /// </summary>
        public override bool ShowReturnIfBuy => (ModuleProperties.OptionType == OptionType.Touch || ModuleProperties.OptionType == OptionType.Digital)
                    && (ModuleProperties.ForexOptionModuleMode == Enums.ForexOptionModuleMode.Trade || ModuleProperties.OptionsBoardBuySell == BuySellType.Buy);

        /// <summary>
        /// Returns the return if bought
        /// </summary>
        public override double ReturnIfBuy => ShowReturnIfBuy ? Rounding.RoundToDecimals((1d / DealerAsk.Value) - 1, 2) : double.NaN;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is require trade feed.
        /// </summary>
        public override bool RequireTradeFeed
        {
            get
            {
                if (TradeInterface == null || TradeInterface.TradeLogic == null)
                {
                    return false;
                }

                return TradeInterface.TradeLogic.EnableTradeFeed;
            }

            set
            {
                if (TradeInterface == null || TradeInterface.TradeLogic == null)
                {
                    return;
                }

                TradeInterface.TradeLogic.EnableTradeFeed = value;
            }
        }

        /// <summary>
        /// Returns information if buy side of allocation preview is valid.
        /// </summary>
        public override bool AllocationPreviewBuy => TradeInterface.CanDirectTrade(BuySellType.Buy);

        /// <summary>
        /// Returns information if sell side of allocation preview is valid.
        /// </summary>
        public override bool AllocationPreviewSell => TradeInterface.CanDirectTrade(BuySellType.Sell);

        /// <summary>
        /// Sets the allocation key
        /// </summary>
        /// <param name="key">The key.</param>
        public override void SetAllocationKey(AllocationKeyInfo key)
        {
            base.SetAllocationKey(key);
            if (TradeInterface.AllocationKey != null)
            {
                OpenDeltaHedgeAfterTrade = false;
            }
        }

        /// <summary>
        /// Appends the information to build module parameters.
        /// </summary>
        /// <param name="buysell">Buy / Sell info</param>
        /// <returns>ModuleParameters object.</returns>
        public override ModuleParameters GetAllocationModuleParameters(BuySellType buysell)
        {
            ModuleParameters parameters = new ModuleParameters
            {
                Account = Account.AccountId,
                Amount = Amount,
                BuySell = buysell,
                OrderPrice = buysell == BuySellType.Buy ? DealerAsk.Value : DealerBid.Value,
                Cost = double.NaN
            };

            parameters.AllocationParameters.AllocationKeyId = AllocationKey != null ? AllocationKey.Id : 0;
            parameters.AllocationParameters.PositionBuildUp = PositionBuildUp;

            if (Instrument != null)
            {
                if (ContractParameters != null)
                {
                    if (parameters.ContractParameters.Count > 0)
                    {
                        parameters.ContractParameters[0] = ContractParameters;
                    }
                    else
                    {
                        parameters.ContractParameters.Add(ContractParameters);
                    }
                }

                parameters.Instruments.Add(Instrument);
            }

            return parameters;
        }

        /// <summary>
        /// Creates an instance of IMarginModel
        /// </summary>
        /// <param name="synchronize"><see cref="ISynchronizeInvoke"/></param>
        /// <returns><see cref="Interfaces.IMarginModel"/></returns>
        public Interfaces.IMarginModel CreateMarginModel(ISynchronizeInvoke synchronize)
        {
            return ModelFactory.CreateMarginModel(this, synchronize, Shell);
        }

        /// <summary>
        /// Returns information if buy side of margin panel should be shown.
        /// </summary>
        public bool ShowBuyMargin => true;

        /// <summary>
        /// Returns information if sell side of margin panel should be shown.
        /// </summary>
        public bool ShowSellMargin => true;

        /// <summary>
        /// Returns or sets information if margin panel should be collapsed.
        /// </summary>
        public bool MarginPanelCollapsed
        {
            get { return ModuleProperties.MarginPanelCollapsed; }
            set { ModuleProperties.MarginPanelCollapsed = value; }
        }

        /// <summary>
        /// Returns or sets information if margin panel should be enabled.
        /// </summary>
        public bool MarginPanelEnabledFromSettings
        {
            get { return ModuleProperties.MarginPanelVisible; }
            set { ModuleProperties.MarginPanelVisible = value; }
        }

        /// <summary>
        /// Returns currently selected direction.
        /// </summary>
        public OpenCloseType OpenClose => OpenCloseType.Freeway;

        /// <summary>
        /// Returns bid price for margin panel.
        /// </summary>
        public double MarginBidPrice => DealerBid.Value;

        /// <summary>
        /// Returns ask price for margin panel.
        /// </summary>
        public double MarginAskPrice => DealerAsk.Value;

        /// <summary>
        /// Returns a value indicating whether margin will be based on market price.
        /// </summary>
        public bool MarginPriceBasedOnMarketPrice => true;

        /// <summary>
        /// Returns information if Margin panel control should be enabled
        /// </summary>
        public bool MarginPanelEnabledFromState
        {
            get
            {
                if (!TradeInterface.SupportsMargin)
                {
                    return false;
                }

                // Margin needs a known client. Client.None counts as no client.
                Client client = ClientInformation.GetClient(Account.ClientId);

                return client != null && client != Client.None;
            }
        }

        /// <summary>
        /// Returns true if AreCurrentPricesValidForMargin.
        /// </summary>
        public bool MarginRequestCurrentlyPossible => TradeInterface.HasValidPrices && TradeInterface.AreCurrentPricesValidForMargin;

        #endregion

        #region Methods

        #region Advanced order trade

        /// <summary>
        /// Gets the advanced order trade order parameters.
        /// </summary>
        /// <param name="trade">Type of the trade.</param>
        /// <returns>
        /// Parameters of advanced order trade.
        /// </returns>
        public Mits2.Communication.Clients.OrderParameters GetAdvancedOrderTradeOrderParameters(AdvancedTradeType trade)
        {
            return TradeInterface.GetAdvancedOrderTradeOrderParameters(trade);
        }

        #endregion

        #region Process methods

        /// <summary>
        /// Invokes a trading request.
        /// </summary>
        /// <param name="type">Determines if buy or sell operationshould be realized.</param>
        /// <returns>
        /// Returns information if operation was successful.
        /// </returns>
        public bool ProcessTrade(BuySellType type)
        {
            return TradeInterface.RequestTrade(type);
        }

        /// <summary>
        /// Invokes a trading request for advanced orders.
        /// </summary>
        /// <param name="type">Type of the trade.</param>
        /// <returns><c>true</c> if operation was successful</returns>
        public bool ProcessTrade(AdvancedTradeType type)
        {
            return false;
        }

        /// <summary>
        /// Cancels a trading request quote or trading enabling
        /// </summary>
        public void ProcessCancel()
        {
            if (TradeInterface.CanCancelQuoteRequest)
            {
                TradeInterface.CancelQuoteRequest();
            }
            else if (TradeInterface.CanCancelEnableQuickTrade)
            {
                TradeInterface.CancelEnableQuickTrade();
            }
        }

        /// <summary>
        /// Handles the state of the link.
        /// </summary>
        /// <returns>Returns information if any operation was possible to handle</returns>
        public bool ProcessLink()
        {
            bool success = true;

            // These checks run in priority order: cancel quote, request quote, stop quick trade,
            // start quick trade. The first one that applies runs, and false means none applied.
            if (TradeInterface.CanCancelQuoteRequest)
            {
                TradeInterface.CancelQuoteRequest();
            }
            else if (TradeInterface.CanRequestQuote)
            {
                TradeInterface.RequestQuote();
            }
            else if (TradeInterface.CanCancelEnableQuickTrade)
            {
                TradeInterface.CancelEnableQuickTrade();
            }
            else if (TradeInterface.CanEnableQuickTrade)
            {
                TradeInterface.EnableQuickTrade();
            }
            else
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Gets the bid state of the price movement.
        /// </summary>
        /// <value>
        /// The bid price movement.
        /// </value>
        public PriceMovement BidPriceMovement => TradeInterface.BidPriceMovement;

        /// <summary>
        /// Gets the ask state of the price movement.
        /// </summary>
        /// <value>
        /// The ask price movement.
        /// </value>
        public PriceMovement AskPriceMovement => TradeInterface.AskPriceMovement;

        /// <summary>
        /// Returns information if quick trade is available
        /// </summary>
        /// <param name="buySell">Buy / Sell info</param>
        /// <returns>True if quick trade is available, otherwise false</returns>
        public bool CanQuickTrade(BuySellType buySell)
        {
            return TradeInterface.CanQuickTrade(buySell);
        }

        /// <summary>
        /// Gets the information if the selected trade has advanced order prices.
        /// </summary>
        /// <param name="type">Type of the advanced order trade.</param>
        /// <returns>Information if the selected trade has advanced order prices</returns>
        public bool GetHasAdvancedOrderPrices(AdvancedTradeType type)
        {
            return TradeInterface.GetHasAdvancedOrderPrices(type);
        }

        /// <summary>
        /// Returns the type of the current quick trade.
        /// </summary>
        /// <param name="buySell">Buy / Sell info</param>
        /// <returns>The type of the current quick trade. If trade is unavailable then returns TradeType.Undefined</returns>
        public AdvancedTradeType CurrentQuickTrade(BuySellType buySell)
        {
            return TradeInterface.CurrentQuickTrade(buySell);
        }

        /// <summary>
        /// SlippageParameters is enabled only for data feeds that provides information about market prices.
        /// </summary>
        public bool EnableMaxSlippage => TradeInterface.EnableMaxSlippage;

        /// <summary>
        /// Returns true if instrument supports Direct trade
        /// </summary>
        /// <param name="buySell">Buy / Sell info</param>
        public bool SupportsDirectTrade(BuySellType buySell)
        {
            return TradeInterface.SupportsDirectTrade(buySell);
        }

        /// <summary>
        /// Returns true if instrument supports Request Quote
        /// </summary>
        public bool SupportsRequestQuote => TradeInterface.SupportsRequestQuote;

        /// <summary>
        /// Returns a value if direct trade can be performed.
        /// </summary>
        /// <param name="buySell">Buy / Sell info</param>
        /// <returns>Returns true if a trade can be performed, otherwise false.</returns>
        public bool CanDirectTrade(BuySellType buySell)
        {
            return TradeInterface.CanDirectTrade(buySell);
        }

        /// <summary>
        /// Returns a value if advanced order trade can be performed.
        /// </summary>
        /// <param name="trade">Trade type</param>
        /// <returns>Returns true if a advanced order trade can be performed, otherwise false.</returns>
        public bool CanAdvancedOrderTrade(AdvancedTradeType trade)
        {
            return TradeInterface.CanAdvancedOrderTrade(trade);
        }


        /// <summary>
        /// Value if Request Quote command can be executed. Returns true if Request Quote process can be invoked - if prices are
        /// live and the Request is not in progress.
        /// </summary>
        public bool CanRequestQuote => TradeInterface.CanRequestQuote;

        /// <summary>
        /// Returns true if Cancel Request Quote command can be executed. 
        /// Returns true if Cancel of Request Quote process can be invoked - if the state of process is Request Quote in progress.
        /// </summary>
        public bool CanCancelQuote => TradeInterface.CanCancelQuoteRequest;

        /// <summary>
        /// Returns true if Start Quick Trading command can be executed. 
        /// Returns true if Request Quote process can be invoked - if the state of process is Ready.
        /// </summary>
        public bool CanEnableQuickTrade => TradeInterface.CanEnableQuickTrade;

        /// <summary>
        /// Returns true if Stop Quick Trading command can be executed. 
        /// Returns true if Cancel of Request Quote process can be invoked - if the state is Quick Trade is Enabled.
        /// </summary>
        public bool CanCancelEnableQuickTrade => TradeInterface.CanCancelEnableQuickTrade;

        /// <summary>
        /// Returns price attributes for actual instrument
        /// </summary>
        public PriceAttributes PriceAttributes => TradeInterface.PriceAttributes;

        /// <summary>
        /// Returns true if Spread Value label must be visible.
        /// </summary>
        public bool ShowSpreadLabel => false;

        #endregion

        private bool IsVanilla => ModuleProperties.OptionType == OptionType.SimpleCall || ModuleProperties.OptionType == OptionType.SimplePut;

        private void UpdateOptionTypeFromInstrument()
        {
            if (Instrument != null)
            {
                PutCallType putCall = TradeInterface.PutCall;
                // An inactive barrier counts as 0 when the option type is worked out. A value left
                // over in a disabled barrier field therefore has no effect.
                double lbarrier = IsLowerBarrierActive ? LowerBarrier : 0;
                double ubarrier = IsUpperBarrierActive ? UpperBarrier : 0;

                OptionType optionType = TradeHelper.GetOptionType(Instrument.Type, putCall, lbarrier, ubarrier);

                // If no option type matches the instrument and barriers, the first type that is
                // legal for this account and instrument is used instead. That can still be None
                // when none is legal.
                if (optionType == OptionType.None)
                {
                    optionType = FilterLegalOptionTypes().FirstOrDefault();
                }

                if (optionType != OptionType.None && IsTradeInterfaceSet())
                {
                    try
                    {
                        TradeInterface.BeginChanges();
                        // The flag is set so that the PutCall write below does not trigger
                        // UpdateOptionType through the property handler, which would set the
                        // option type again.
                        _suppressPropertyChanged = true;
                        ModuleProperties.OptionType = optionType;
                        // Put/call follows from the chosen option type and is written while
                        // changes are batched.
                        TradeInterface.PutCall = TradeHelper.GetPutCall(optionType);
                    }
                    finally
                    {
                        TradeInterface.EndChanges();
                        _suppressPropertyChanged = false;
                    }
                }
            }
        }

        private void UpdateOptionType()
        {
            PutCallType putCall = TradeInterface.PutCall;
            double lbarrier = IsLowerBarrierActive ? LowerBarrier : 0;
            double ubarrier = IsUpperBarrierActive ? UpperBarrier : 0;

            // This goes through the OptionType setter, so the instrument may be swapped. A None
            // result is ignored by SetOptionType.
            OptionType = TradeHelper.GetOptionType(Instrument.Type, putCall, lbarrier, ubarrier);
        }

        private void SetOptionType(OptionType type)
        {
            if (type != OptionType.None)
            {
                try
                {
                    TradeInterface.BeginChanges();
                    _suppressPropertyChanged = true;
                    // Property setters are switched on for a moment so the new option type gets
                    // saved. They are then switched off again only if they were off before, which
                    // keeps the caller's state.
                    bool switchBack = !ModuleProperties.AreSettersSwitchedOn;
                    try
                    {
                        ModuleProperties.ResumePropertySetters();
                        ModuleProperties.OptionType = type;                   
                    }
                    finally
                    {
                        if (switchBack)
                        {
                            ModuleProperties.SuspendPropertySetters();
                        }
                    }

                    // Changing the option type can need a different instrument type. The
                    // instrument is looked up again from its persisted data under the type that
                    // belongs to the option.
                    InstrumentPersistData persist = TradeInterface.Instrument.GetPersistData();
                    InstrumentTypes instrumentType = ForexTradeLogic.InstrumentTypesFromOptionType(type);
                    InstrumentData newInstrument = Shell.Instruments.GetInstrument(persist, instrumentType, InstrumentOptions.Default);
                    // If there is no valid instrument for the new type, the put/call value is left
                    // as it was and no OptionType change is raised. Only the saved setting
                    // changes.
                    if (newInstrument != null && newInstrument.IsValid)
                    {
                        // The amount is reset only when the new instrument's default amount
                        // differs from the old one. If the default is the same, an amount the user
                        // typed is kept.
                        double defAmount = Shell.Instruments.GetDefaultAmount(TradeInterface.Instrument);
                        TradeInterface.TradeLogic.Instrument = newInstrument;
                        double newDefAmount = Shell.Instruments.GetDefaultAmount(TradeInterface.Instrument);
                        if (defAmount != newDefAmount)
                        {
                            TradeInterface.TradeLogic.Amount = newDefAmount;
                        }

                        TradeInterface.PutCall = TradeHelper.GetPutCall(type);
                        OnPropertyChanged("OptionType");
                    }
                }
                finally
                {
                    // The flag is cleared before EndChanges. Any property events that EndChanges
                    // raises are then handled normally and are not dropped.
                    _suppressPropertyChanged = false;
                    TradeInterface.EndChanges();
                }
            }
        }

        /// <summary>
        /// Gets a list of the legal options for the account and instrument
        /// </summary>
        public ICollection<OptionType> FilterLegalOptionTypes()
        {
            IList<OptionType> optionTypes = new List<OptionType>();
            // For an invalid or missing instrument the list holds only None and is never empty, so
            // FirstOrDefault by callers returns None.
            if (Instrument == null || !Instrument.IsValid)
            {
                // add None and return
                optionTypes.Add(OptionType.None);
            }
            else
            {
                // check instrument type is legal for this account
                InstrumentTypes instrumentTypes = Instrument.TradableInstrumentTypes;
                InstrumentTypes legalTypes = TradeInterface.Account != null ? TradeInterface.Account.LegalInstrumentTypes : InstrumentTypes.None;

                // Each option family is offered only when the instrument can trade it and the
                // account allows it. The check is a bitwise test of the flags.
                if ((instrumentTypes & InstrumentTypes.FxOption) > 0 && (legalTypes & InstrumentTypes.FxOption) > 0)
                {
                    optionTypes.Add(OptionType.SimpleCall);
                    optionTypes.Add(OptionType.SimplePut);
                }

                if ((instrumentTypes & InstrumentTypes.DorsanixXauEurOption) > 0 && (legalTypes & InstrumentTypes.DorsanixXauEurOption) > 0)
                {
                    optionTypes.Add(OptionType.DorsanixXauEurCall);
                    optionTypes.Add(OptionType.DorsanixXauEurPut);
                }

                if ((instrumentTypes & InstrumentTypes.DorsanixXauUsdOption) > 0 && (legalTypes & InstrumentTypes.DorsanixXauUsdOption) > 0)
                {
                    // The expiration cut works like CashSettled. The saved value is used until a
                    // value is set through this model.
                    optionTypes.Add(OptionType.DorsanixXauUsdCall);
                    optionTypes.Add(OptionType.DorsanixXauUsdPut);
                }

                // Digital gold options use the same instrument flag as the vanilla gold options
                // above. Both pairs are added when that flag is set.
                if ((instrumentTypes & InstrumentTypes.DorsanixXauEurOption) > 0 && (legalTypes & InstrumentTypes.DorsanixXauEurOption) > 0)
                {
                    optionTypes.Add(OptionType.DorsanixXauEurDigitalCall);
                    optionTypes.Add(OptionType.DorsanixXauEurDigitalPut);
                }

                if ((instrumentTypes & InstrumentTypes.DorsanixXauUsdOption) > 0 && (legalTypes & InstrumentTypes.DorsanixXauUsdOption) > 0)
                {
                    optionTypes.Add(OptionType.DorsanixXauUsdDigitalCall);
                    optionTypes.Add(OptionType.DorsanixXauUsdDigitalPut);
                }

                if ((instrumentTypes & InstrumentTypes.DorsanixOption) > 0 && (legalTypes & InstrumentTypes.DorsanixOption) > 0)
                {
                    optionTypes.Add(OptionType.StayIn);
                    optionTypes.Add(OptionType.GoOut);
                }

                if ((instrumentTypes & InstrumentTypes.DorsanixNdfOption) > 0 && (legalTypes & InstrumentTypes.DorsanixNdfOption) > 0)
                {
                    optionTypes.Add(OptionType.Touch);
                }

                if ((instrumentTypes & InstrumentTypes.FxNdfOption) > 0 && (legalTypes & InstrumentTypes.FxNdfOption) > 0)
                {
                    optionTypes.Add(OptionType.Digital);
                }
            }

            return optionTypes;
        }

        #region TradeInterface related methods

        /// <summary>
        /// Sets option trade interface.
        /// </summary>
        /// <param name="tradeInterface"><see cref="Interfaces.IForexOptionTradeInterface"/></param>
        public void SetTradeInterface(Interfaces.IForexOptionTradeInterface tradeInterface)
        {
            // A null argument counts as the null trade interface. Passing null while the null
            // interface is already set is therefore not a change, and nothing is unsubscribed or
            // subscribed again.
            bool interfaceChanged = TradeInterface != (tradeInterface ?? NullTradeInterface);
            if (interfaceChanged)
            {
                // The old trade logic and the allocation validator are removed before the
                // interface is swapped. Otherwise the aggregator would go on validating the
                // previous interface.
                if (IsTradeInterfaceSet())
                {
                    // Both the trade logic and the allocation validator are removed together,
                    // matching the add below.
                    _validatorAggregator.RemoveValidatorRange(new IValidator[] { TradeInterface.TradeLogic, _accountAllocationValidator });
                }
                UnsubscribeFromTradeInterface();
                TradeInterface = tradeInterface;
                SubscribeToTradeInterface();
                SetNetValueAlertersInstrument();
            }

            // Saved settings are restored every time a real interface is set, even if it is the
            // same one as before. Validators are only added again when the interface has changed,
            // so they are never registered twice.
            if (IsTradeInterfaceSet())
            {
                RestoreModuleProperties();
            }

            if (interfaceChanged && IsTradeInterfaceSet())
            {
                _validatorAggregator.AddValidatorRange(new IValidator[] { TradeInterface.TradeLogic, _accountAllocationValidator });
            }
        }

        private void RestoreModuleProperties()
        {
            // These calls simulate Account and Instrument change events. They run before the other
            // restore steps so that the alerters, the allocation check and the option type are
            // based on the current account and instrument.
            TradeInterfacePropertyChanged(TradeInterface.TradeLogic, new System.ComponentModel.PropertyChangedEventArgs("Account"));
            TradeInterfacePropertyChanged(TradeInterface.TradeLogic, new System.ComponentModel.PropertyChangedEventArgs("Instrument"));

            RestoreCollapsiblePanels();

            UpdateOptionSettlement(ModuleProperties.CashSettled);

            if (Instrument != null)
            {
                // Contract parameters are applied before contract size and strategy type. The
                // instrument type may be replaced along the way.
                UpdateOptionFromContractParameters(ModuleProperties.ContractParameters, Instrument.InstrumentTypes, ModuleProperties.OptionExpiryDate);
            }

            SetOptionContractSize(ModuleProperties.OptionContractSize);

            PutCallType putCall = TradeHelper.GetPutCall(ModuleProperties.OptionType);
            if (Instrument != null)
            {
                SetOptionContractIdAndStrategyType(ModuleProperties.OptionContractId, ModuleProperties.OptionStrategyType, Instrument.InstrumentTypes, putCall);
            }

            // Amount can be edited in options-board mode only when the contract size is positive
            // and finite.
            RestoreGeneralProperties();
            RestoreAllocationProperties();

            // Trade logic is resumed only after every saved property is in place, and only when a
            // valid account and instrument exist.
            if (Account != null && Instrument != null && Instrument.IsValid && TradeInterface.IsTradeLogicSuspended)
            {
                TradeInterface.ResumeTradeLogic();
            }
        }

        private void RestoreGeneralProperties()
        {
            SetAmount(ModuleProperties.OptionAmount, AmountInputFormat.Normal);
            OpenDeltaHedgeAfterTrade = ModuleProperties.ShowDeltaHedge;

            // If the saved option type is not tradable on this instrument, SimpleCall is used when
            // it is supported, and None otherwise. Setters are switched on for a moment so this
            // fallback is saved.
            if (IsSupportedOptionType(Instrument, ModuleProperties.OptionType))
            {
                OptionType = ModuleProperties.OptionType;
            }
            else
            {
                bool switched = !ModuleProperties.AreSettersSwitchedOn;
                try
                {
                    if (switched)
                    {
                        ModuleProperties.ResumePropertySetters();
                    }

                    if (IsSupportedOptionType(Instrument, OptionType.SimpleCall))
                    {
                        OptionType = OptionType.SimpleCall;
                    }
                    else
                    {
                        OptionType = OptionType.None;
                    }
                }
                finally
                {
                    if (switched)
                    {
                        ModuleProperties.SuspendPropertySetters();
                    }
                }
            }

            // A saved cut of None becomes NewYork and is written back to the settings before it is
            // applied.
            if (ModuleProperties.ExpirationCut == ExpirationCut.None)
            {
                ModuleProperties.ExpirationCut = ExpirationCut.NewYork;
            }

            ExpirationCut = ModuleProperties.ExpirationCut;
            // The ExpirationCut change event is raised by hand, so listeners update even if the
            // cut value is the same.
            TradeInterfacePropertyChanged(TradeInterface.TradeLogic, new System.ComponentModel.PropertyChangedEventArgs("ExpirationCut"));
        }

        private void RestoreAllocationProperties()
        {
            // An allocation key id of 0 or less means no key was saved.
            if (ClientInformation != null && ModuleProperties.AllocationKeyId > 0)
            {
                AllocationKeyInfo key = ClientInformation.GetAllocationKey(ModuleProperties.AllocationKeyId);
                SetAllocationKey(key);
            }

            AllocationAutoCheckChanged(ModuleProperties.AllocationKeyAuto);
            SetPositionBuildUp(ModuleProperties.AllocationPositionBuildUp);
        }

        private void RestoreCollapsiblePanels()
        {
            MarginPanelEnabledFromSettings = ModuleProperties.MarginPanelVisible;
            MarginPanelCollapsed = ModuleProperties.MarginPanelCollapsed;
            InformationPanelCollapsed = ModuleProperties.InformationPanelCollapsed;
            MarketRatesAndGreeksPanelCollapsed = ModuleProperties.MarketRatesAndGreeksCollapsed;
            MarketRatesAndGreeksPanelEnabledFromSettings = ModuleProperties.MarketRatesAndGreeksVisible;
        }

        private void UpdateOptionSettlement(bool cashSettled)
        {
            if (TradeInterface.TradeLogic is IForexTradeLogic logic)
            {
                try
                {
                    // BeginInit and EndInit wrap the settlement write, so the logic takes it in as
                    // part of initialisation.
                    logic.BeginInit();
                    logic.CashSettled = cashSettled;
                }
                finally
                {
                    logic.EndInit();
                }
            }
        }

        private void UpdateOptionFromContractParameters(ContractParameters contractParameters, InstrumentTypes type, DateTime optionExperyDate)
        {
            if (TradeInterface.TradeLogic is IForexTradeLogic logic && IsTradeInterfaceSet())
            {
                try
                {
                    logic.BeginChanges();

                    SetOptionInstrumentType(type);

                    if (contractParameters == null || contractParameters.Strike == 0d)
                    {
                        // A zero or absent saved strike is written as -double.Epsilon, a value
                        // just below zero, so the trade logic can tell it apart from a real strike
                        // of zero. A plain 0 here would look like a valid strike to it.
                        TradeInterface.Strike = -double.Epsilon;
                    }
                    else
                    {
                        TradeInterface.Strike = contractParameters.Strike;
                    }

                    if (contractParameters != null)
                    {
                        double lowerBarrier = contractParameters.LowerBarrier;
                        double upperBarrier = contractParameters.UpperBarrier;

                        // When the saved lower barrier is not valid, the upper barrier moves into
                        // the lower slot and the upper slot becomes zero. For example, lower 0 and
                        // upper 1.25 become lower 1.25 and upper 0, so a single-barrier contract
                        // always sits in the lower slot.
                        if (ForexTradeLogic.IsInvalidBarrier(lowerBarrier))
                        {
                            lowerBarrier = upperBarrier;
                            upperBarrier = 0;
                        }

                        // The active flags come from the barrier values after the swap. A barrier
                        // of zero or below is inactive, so they must be set before the values are
                        // written.
                        TradeInterface.IsLowerBarrierActive = lowerBarrier > 0;
                        TradeInterface.IsUpperBarrierActive = upperBarrier > 0;
                        TradeInterface.LowerBarrier = lowerBarrier;
                        TradeInterface.UpperBarrier = upperBarrier;

                        // A saved expiry is kept if it is after the current minimum, or if the
                        // contract has an id. Otherwise it falls back to the default expiry, so an
                        // expiry that has gone stale is not restored.
                        if (contractParameters.ExpiryDate > TradeInterface.MinExpiryDate || contractParameters.ContractId > 0)
                        {
                            TradeInterface.ExpiryDate = contractParameters.ExpiryDate;
                        }
                        else
                        {
                            TradeInterface.ExpiryDate = TradeInterface.DefaultExpiryDate;
                        }

                        TradeInterface.CashSettled = contractParameters.CashSettled;

                        if (contractParameters.ExpirationCut != ExpirationCut.None)
                        {
                            TradeInterface.ExpirationCut = contractParameters.ExpirationCut;
                        }
                    }
                    else
                    {
                        TradeInterface.ExpiryDate = TradeInterface.DefaultExpiryDate;
                    }

                    // The expiry saved in the module settings wins over the one in the contract
                    // parameters, but only while it is still after the minimum expiry.
                    if (optionExperyDate > TradeInterface.MinExpiryDate)
                    {
                        TradeInterface.ExpiryDate = optionExperyDate;
                    }

                    // This is the last guard, so the ticket never keeps DateTime.MinValue as its
                    // expiry.
                    if (TradeInterface.ExpiryDate == DateTime.MinValue)
                    {
                        TradeInterface.ExpiryDate = TradeInterface.DefaultExpiryDate;
                    }
                }
                finally
                {
                    logic.EndChanges();
                }
            }
        }

        private void SetOptionInstrumentType(InstrumentTypes optionType)
        {
            if (TradeInterface.TradeLogic is IForexTradeLogic logic && TradeInterface.Instrument != null)
            {
                // The instrument is looked up again from its persisted data under the wanted type.
                // The result may be null.
                InstrumentPersistData persist = logic.Instrument.GetPersistData();
                logic.Instrument = Shell.Instruments.GetInstrument(persist, optionType, InstrumentOptions.Default);
            }
        }

        private void SetOptionContractSize(double contractSize)
        {
            if (TradeInterface.TradeLogic is IForexTradeLogic logic)
            {
                // Contract size is passed on only to forex trade logic. Other logics ignore it.
                logic.OptionContractSize = contractSize;
            }
        }

        private void SetOptionContractIdAndStrategyType(int contractId, ForexOptionStrategyTypes strategy, InstrumentTypes instrumentType, PutCallType putCall)
        {
            ForexOptionStrategyTypes optionStrategyType = ForexOptionStrategyTypes.None;
            // Strategy type is used only for a real contract id, which must be greater than 0.
            // Otherwise both go back to None and 0.
            if (contractId > 0)
            {
                optionStrategyType = strategy;

                // Workaround to fix the wrong combination of Option Strategy and CallPut value in database
                if (optionStrategyType == ForexOptionStrategyTypes.None
                    && instrumentType == InstrumentTypes.FxOption)
                {
                    if (putCall == PutCallType.Put)
                    {
                        optionStrategyType = ForexOptionStrategyTypes.GoOut;
                    }
                    else if (putCall == PutCallType.Call)
                    {
                        optionStrategyType = ForexOptionStrategyTypes.StayIn;
                    }
                    else
                    {
                        // Incorrect type, hacking should be omitted
                        contractId = 0;
                    }
                }
            }

            if (TradeInterface.TradeLogic is IForexTradeLogic logic)
            {
                logic.StrategyType = optionStrategyType;
                logic.ContractId = contractId;
            }
        }
        private static bool IsSupportedOptionType(InstrumentData instrument, OptionType type)
        {
            if (instrument == null || !instrument.IsValid)
            {
                return false;
            }

            // A type is supported when the instrument's tradable flags share a bit with the
            // instrument type that belongs to that option type.
            if ((instrument.TradableInstrumentTypes & ForexTradeLogic.InstrumentTypesFromOptionType(type)) > 0)
            {
                return true;
            }

            return false;
        }

        private void UnsubscribeFromTradeInterface()
        {
            TradeInterface.TradeExecuted -= TradeInterfaceTradeExecuted;

            TradeInterface.TradeDataUpdated -= TradeInterfaceTradeDataUpdated;
            TradeInterface.TradeStateUpdated -= TradeInterfaceTradeStateUpdated;
            TradeInterface.PropertyChanged -= TradeInterfacePropertyChanged;
            TradeInterface.ShowPreTradeDisclaimer -= TradeInterface_ShowPreTradeDisclaimer;
            TradeInterface.UserMessage -= TradeInterfaceUserMessage;
            TradeInterface.ContractParametersUpdated -= TradeInterfaceContractParametersUpdated;
        }

        private void SubscribeToTradeInterface()
        {
            TradeInterface.TradeExecuted += TradeInterfaceTradeExecuted;

            TradeInterface.TradeDataUpdated += TradeInterfaceTradeDataUpdated;
            TradeInterface.TradeStateUpdated += TradeInterfaceTradeStateUpdated;
            TradeInterface.PropertyChanged += TradeInterfacePropertyChanged;
            TradeInterface.ShowPreTradeDisclaimer += TradeInterface_ShowPreTradeDisclaimer;
            TradeInterface.UserMessage += TradeInterfaceUserMessage;
            TradeInterface.ContractParametersUpdated += TradeInterfaceContractParametersUpdated;
        }

        #endregion

        #region EventHandlers

        private void TradeInterfaceTradeDataUpdated(object sender, System.EventArgs e)
        {
            OnTradeDataUpdated();
        }

        private void TradeInterfaceTradeStateUpdated(object sender, System.EventArgs e)
        {
            OnTradeStateUpdated();
        }

        private void OnInstrumentChanged(bool actualInstrumentChanged)
        {
            UpdateOptionTypeFromInstrument();
            SetNetValueAlertersInstrument();
            _accountAllocationValidator.ValidateAccountAllocation(Account, TradeInterface);

            if (actualInstrumentChanged)
            {
                // This is the opposite pattern to SetOptionType. Setters are suspended so that
                // clearing the amount is not saved, and they are switched back on only if they
                // were on before.
                bool switched = ModuleProperties.AreSettersSwitchedOn;
                try
                {
                    ModuleProperties.SuspendPropertySetters();
                    // When the instrument really changes, the amount is cleared to NaN. The Amount
                    // getter then falls back to the saved option amount, and since that is NaN
                    // too, the default comes from the trade layer.
                    ModuleProperties.OptionAmount = double.NaN;
                    SetAmount(double.NaN, AmountInputFormat.Undefined);
                }
                finally
                {
                    if (switched)
                    {
                        ModuleProperties.ResumePropertySetters();
                    }
                }
            }

            OnPropertyChanged("Instrument");
        }

        private void TradeInterfacePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Events raised while option type changes are batched are dropped here, so the option
            // type does not recurse.
            if (_suppressPropertyChanged)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "Instrument":
                    OnInstrumentChanged(true);
                    break;

                case "Amount":
                    OnPropertyChanged("Amount");
                    break;

                case "Account":
                    SetNetValueAlertersInstrument();
                    _accountAllocationValidator.ValidateAccountAllocation(Account, TradeInterface);
                    OnPropertyChanged("Account");
                    break;

                // A put/call change from the trade layer works the option type out again from the
                // put/call value and the active barriers.
                case "PutCallType":
                    UpdateOptionType();
                    SetNetValueAlertersInstrument();
                    OnPropertyChanged(e.PropertyName);
                    break;

                case "AllocationKey":
                case "PositionBuildUp":
                case "AutoAllocationKeySelectionEnabled":
                    OnPropertyChanged("Allocation");
                    break;

                case "StrategyType":
                case "LowerBarrier":
                case "UpperBarrier":
                case "Strike":
                case "ExpiryDate":
                    SetNetValueAlertersInstrument();
                    OnPropertyChanged(e.PropertyName);
                    break;

                case "NetPosition":
                    OnPropertyChanged("NetPosition");
                    break;

                default:
                    OnPropertyChanged(e.PropertyName);
                    break;
            }
        }

        private void TradeInterface_ShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
        {
            ShowPreTradeDisclaimer.SafeInvoke(this, e);
        }

        private void TradeInterfaceUserMessage(object sender, MessageEventArgs e)
        {
            // For a message type not listed here, the id stays -1.
            int messageId = -1;
            switch (e.MessageType)
            {
                case MessageType.Warning:
                    messageId = (int)StatusIcon.Warning;
                    break;

                case MessageType.Error:
                    messageId = (int)StatusIcon.Error;
                    break;

                case MessageType.Info:
                    messageId = (int)StatusIcon.Information;
                    break;
            }

            OnShellMessageChanged(e.Text, messageId);
        }

        private void ValidationAggregatorValidationResultChanged(object sender, System.EventArgs e)
        {
            // For a call the breakeven is strike plus price, and for a put it is strike minus
            // price. For example, a call with strike 1.10 and ask 0.02 has a breakeven of 1.12.
            // Any other put/call value gives NaN.
            OnPropertyChanged("ValidationResult");
        }

        private void TradeInterfaceTradeExecuted(object sender, Mits2.Communication.Clients.TradeExecutedEventArgs e)
        {
            OnTradeExecuted(e);
        }

        private void TradeInterfaceContractParametersUpdated(object sender, EventArgs<ContractParameters> e)
        {
            ContractParameters contractParameters = e.Value;
            // Option type is taken from the incoming contract and is applied through
            // SetOptionType, which can replace the instrument.
            OptionType = contractParameters.GetOptionType(Instrument.Type);
        }

        #endregion

        #endregion

        #region IDisposable

        /// <summary>
        /// Perform tasks associated with freeing, releasing, or resetting resource.
        /// </summary>
        public override void Dispose()
        {
            // The event is detached before the aggregator is disposed, so no ValidationResult
            // change is raised while it is torn down.
            if (_validatorAggregator != null)
            {
                // For example, an ask of 0.25 gives 1/0.25 - 1 = 3.00, a return of 300%. It is
                // rounded to 2 decimals.
                _validatorAggregator.ValidationResultChanged -= ValidationAggregatorValidationResultChanged;
                _validatorAggregator.Dispose();
            }

            // Trade-interface events are detached before the base class is disposed.
            UnsubscribeFromTradeInterface();

            base.Dispose();
        }

        #endregion
    }
}
