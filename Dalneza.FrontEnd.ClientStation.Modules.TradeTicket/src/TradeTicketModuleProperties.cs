/*
 * Holds everything a trade ticket module remembers: account, instrument, amounts, order settings,
 * panel layout, forex-option contract data, smart-order-routing and algorithmic strategy settings,
 * and pending take-profit and stop-loss values. State arrives in three ways: from persisted module
 * state through DoImportModuleState, from ModuleParameters through DoImportParameters, and from an
 * existing order through ImportParameters(OrderInfo). DoExportModuleState writes it back under the
 * same keys. Most public setters share one guard that skips unchanged values and anything assigned
 * while SuspendPropertySetters is in effect, then call NotifyChange; the panel setters also raise
 * CommonVisualPropertyChanged. Related-order values read from parameters wait in private fields
 * until PopulateTakeProfitOrder or PopulateStopLossOrder copies them onto order adapters, and
 * TradeTicketResetParameters sets the defaults that the import steps fall back on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.AlgorithmicOrderEnums;
using Dalneza.FrontEnd.ClientStation.Modules.Enums;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Enums;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Implements ITradeTicketModuleProperties on ModulePropertiesBase by overriding its
    /// DoExportModuleState, DoImportModuleState, DoImportParameters, DoResetParameters and
    /// DoAreEqual hooks, with extra public entry points for order import and related-order
    /// transfer.
    /// </summary>
    public class TradeTicketModuleProperties : ModulePropertiesBase, ITradeTicketModuleProperties
    {
        #region Constants

        /// <summary>
        /// Stored view name that DoImportModuleState rewrites on import, so settings saved under it
        /// still open a view.
        /// </summary>
        private const string LegacyTradeViewName = "TradeView";
        /// <summary>
        /// Each string below is the exact name a value is stored and read under, so changing a
        /// string orphans values saved under the old text, while renaming the constant itself is
        /// harmless. Several stored names end in "Key" as part of the text, and those must stay as
        /// written.
        /// </summary>
        private const string ShowJoinBidOfferKey = "ShowJoinBidOffer";
        private const string PanelMarketRatesAndGreeksCollapsedKey = "PanelMarketRatesAndGreeksCollapsed";
        private const string PanelMarketRatesAndGreeksVisibleKey = "PanelMarketRatesAndGreeksVisible";
        private const string PanelRelatedOrdersCollapsedKey = "PanelRelatedOrdersCollapsed";
        private const string PanelRelatedOrdersVisibleKey = "PanelRelatedOrdersVisible";
        private const string SelectedViewKey = "SelectedView";
        private const string OptionAmountKey = "OptionAmount";
        private const string LowerBarrierKey = "LowerBarrier";
        private const string UpperBarrierKey = "UpperBarrier";
        private const string OptionExpiryDateKey = "OptionExpiryDate";
        private const string OrderIdKey = "OrderId";
        private const string AllocationKeyIdKey = "AllocationKeyId";
        private const string AllocationPositionBuildUpKey = "AllocationPositionBuildUp";
        private const string AllocationKeyAutoKey = "AllocationKeyAuto";
        private const string ClientIdKey = "ClientId";
        /// <summary>
        /// Name of a ModuleParameters entry, not a persisted key: DoImportParameters reads it as
        /// text and parses it into OptionContractSize.
        /// </summary>
        private const string OptionContractSizeParameter = "ContractSize";
        private const string StrategyNameKey = "StrategyNameKey";
        private const string BrokerNameKey = "BrokerNameKey";
        private const string UrgencyKey = "Urgency";
        private const string ExecutionStyleKey = "ExecutionStyle";
        private const string MinimumVolumeKey = "MinimumVolume";
        private const string LimitPriceKey = "LimitPrice";
        private const string MinimumQuantityKey = "MinimumQuantity";
        private const string VolumeLimitKey = "VolumeLimit";
        private const string VolumeReferenceKey = "VolumeReference";
        private const string DarkPostingStrategyKey = "DarkPostingStrategy";
        private const string StartTimeKey = "StartTime";
        private const string EndTimeKey = "EndTime";
        private const string UseDefaultStartTimeKey = "UseDefaultStartTime";
        private const string UseDefaultEndTimeKey = "UseDefaultEndTime";
        private const string ExcludedAuctionsKey = "ExcludedAuctions";
        private const string IncludedAuctionsKey = "IncludedAuctions";
        private const string UseIncludedAuctionsKey = "UseIncludedAuctions";
        private const string UseTargetScheduleKey = "UseTargetSchedule";
        private const string DisplayQuantityCheckedKey = "DisplayQuantityChecked";
        private const string DisplayQuantityModeKey = "DisplayQuantityMode";
        private const string DisplayQuantitySharesKey = "DisplayQuantityShares";
        private const string DisplayQuantityAverageDepthKey = "DisplayQuantityAverageDepth";
        private const string IWouldLevelKey = "IWouldLevel";
        private const string UseDarkBlockCrossKey = "UseDarkBlockCross";
        private const string UseDarkBlockPostingKey = "UseDarkBlockPosting";
        private const string DarkBlockLimitPriceKey = "DarkBlockLimitPrice";
        private const string NighthawkAllocationRateKey = "NighthawkAllocationRate";
        /// <summary>
        /// Stored as an array of enum member names, so renaming a member of
        /// AlgorithmicOrderMetaParameter breaks parsing of previously saved arrays.
        /// </summary>
        private const string EnabledParametersKey = "EnabledParameters";
        private const string TimeConfigurationPanelCollapsedKey = "TimeConfigurationPanelCollapsed";
        private const string DarkBlockPostingPanelCollapsedKey = "DarkBlockPostingPanelCollapsed";
        private const string DisplayQuantityPanelCollapsedKey = "DisplayQuantityPanelCollapsed";
        /// <summary>
        /// These four keys carry the spelling "Algoritmic" in stored data, and import reads them
        /// back under the same spelling.
        /// </summary>
        private const string AlgoritmicOrderTypeKey = "AlgoritmicOrderType";
        private const string AlgoritmicOrderDurationKey = "AlgoritmicOrderDuration";
        private const string AlgoritmicOrderExpiryDateKey = "AlgoritmicOrderExpiryDate";
        private const string AlgoritmicOrderDurationPeriodKey = "AlgoritmicOrderDurationPeriod";
        private const string MaxSlippageFormatKey = "MaxSlippageFormat";
        private const string MaxSlippageValueKey = "MaxSlippageValue";
        private const string UseMaxSlippageKey = "UseMaxSlippage";
        /// <summary>
        /// Options-board keys are written only when ForexOptionModuleMode is OptionsBoard, and
        /// import reads the rest of them only when this mode key says OptionsBoard.
        /// </summary>
        private const string OptionsBoardModuleModeKey = "OptionsBoardModuleMode";
        private const string OptionsBoardPutCallKey = "OptionsBoardPutCall";
        private const string OptionsBoardExpiryDateKey = "OptionsBoardExpiryDate";
        private const string OptionsBoardStrikeKey = "OptionsBoardStrike";
        private const string OptionsBoardExpirationCutKey = "OptionsBoardExpirationCut";
        private const string OptionsBoardLowerBarrierKey = "OptionsBoardLowerBarrier";
        private const string OptionsBoardUpperBarrierKey = "OptionsBoardUpperBarrier";
        private const string OptionsBoardContractIdKey = "OptionsBoardContractId";
        private const string OptionsBoardStrategyTypeKey = "OptionsBoardStrategyType";
        private const string OptionsBoardContractSizeKey = "OptionsBoardContractSize";
        private const string OptionsBoardBuySellKey = "OptionsBoardBuySellKey";
        private const string ShowAddRelatedOrdersSetByUserKey = "ShowAddRelatedOrdersSetByUserKey";
        /// <summary>
        /// These four name entries inside ModuleParameters rather than persisted state:
        /// PopulateModuleParameters writes them and ImportRelatedOrders reads them, so both sides
        /// agree on "True"/"False" text and enum-name formats.
        /// </summary>
        private const string TakeProfitOrderActive = "TakeProfitOrderActive";
        private const string TakeProfitPriceFormat = "TakeProfitPriceFormat";
        private const string StopLossOrderActive = "StopLossOrderActive";
        private const string StopLossPriceFormat = "StopLossPriceFormat";

        #endregion

        #region Fields

        /// <summary>
        /// Set once in the constructor after a null check. Used to resolve instruments on export
        /// and on order import, and its EditMode decides whether state import asks for a cache
        /// check.
        /// </summary>
        private readonly IShell _shell;

        // common fields
        private bool _areSettersSwitchedOn;
        private string _account;
        /// <summary>
        /// Import uses -1 when no client id is stored, while reset uses 0, so the two paths leave
        /// different values for "no client".
        /// </summary>
        private int _clientId;
        private InstrumentData _instrument;
        /// <summary>
        /// NaN marks "no amount" here; reset and import both default to it, and DoAreEqual relies
        /// on it.
        /// </summary>
        private double _amount;
        /// <summary>
        /// Amount for forex-option instruments, kept apart from _amount; DoImportParameters and
        /// ImportParameters pick one of the two by instrument type.
        /// </summary>
        private double _optionAmount;
        private double _amountValue;
        private AmountInputFormat _amountValueFormat;
        private ForwardDate _forwardDate;
        private OrderType _orderType;
        private DurationType _orderDuration;
        private DateTime _orderExpiryDate;
        private DurationPeriod _orderDurationPeriod;
        private BuySellType _buySellType;
        private OpenCloseType _openCloseType;
        private double _trailingStep;
        private string _selectedView;
        private bool _marketRatesCollapsed;
        private bool _marketRatesVisible;
        private bool _marginPanelVisible;
        private bool _marginPanelCollapsed;
        private bool _relatedOrdersPanelCollapsed;
        private bool _marketDepthPanelVisible;
        private bool _marketDepthPanelCollapsed;
        private bool _relatedOrdersPanelVisible;
        private bool _aaopInfoPanelCollapsed;
        private bool _informationPanelCollapsed;
        private bool _greeksPanelCollapsed;
        private GreekPresentation _greekPresentation;
        private bool _cashSettled;
        private OptionType _optionType;
        /// <summary>
        /// Starts as NaN, the same value reset gives it, so a fresh instance and a reset one both
        /// read as having no slippage value.
        /// </summary>
        private double _maxSlippageValue = double.NaN;

        // Fx options module fields
        private double _lowerBarrier;
        private double _upperBarrier;
        private DateTime _optionExpiryDate;

        private bool _showJoinBidOffer;

        // additional properties
        private int _orderId;
        private int _allocationKeyId;
        private bool _allocationPositionBuildUp;
        private bool _allocationKeyAuto;

        // SOR Options
        private bool? _useMaxSlippage;
        private DistanceFormat _maxSlippageFormat;
        private string _strategyName = "";
        private string _brokerName = "";
        private AlgorithmicOrderStrategyUrgency _urgency;
        private string _executionStyle;
        private double _minimumVolume;
        private double _limitPrice;
        private double _minimumQuantity;
        private double _volumeLimit;
        private VolumeReference _volumeReference;
        private DarkPostingStrategy _darkPostingStrategy;
        private DateTime _startTime;
        private DateTime _endTime;
        private bool _useDefaultStartTime;
        private bool _useDefaultEndTime;
        /// <summary>
        /// Null until reset creates an empty list; export writes nothing for it while null.
        /// </summary>
        private IList<AlgorithmicOrderStrategyExcludedAuction> _excludedAuctions;
        private string _includedAuctions;
        private bool _useIncludedAuctions;
        private bool _useTargetSchedule;
        private bool _displayQuantityChecked;
        private DisplayQuantityMode _displayQuantityMode;
        private double _displayQuantityShares;
        private double _displayQuantityAverageDepth;
        private double _iWouldLevel;
        private bool _useDarkBlockCross;
        private bool _useDarkBlockPosting;
        private double _nighthawkAllocationRate;
        private double _darkBlockLimitPrice;
        /// <summary>
        /// Replaced only when a different list reference is assigned; reset gives it a new empty
        /// list.
        /// </summary>
        private List<AlgorithmicOrderMetaParameter> _enabledParameters;
        private bool _timeConfigurationPanelCollapsed;
        private bool _darkBlockPostingPanelCollapsed;
        private bool _displayQuantityPanelCollapsed;
        private OrderType _algoritmicOrderType;
        private DurationType _algoritmicOrderDuration;
        private DateTime _algoritmicOrderExpiryDate;
        private DurationPeriod _algoritmicOrderDurationPeriod;
        /// <summary>
        /// Filled from the order price in module parameters and reset to NaN; DoExportModuleState
        /// does not write it, so it does not survive a save and reload.
        /// </summary>
        private double _price;

        // Additional options for options board
        private InstrumentTypes _supportedInstrumentTypes;

        // Related orders parameters
        private bool _limitActive;
        private bool _stopActive;

        private OrderType _limitOrderType;

        private double _limitOrderPrice;

        private OrderType _stopOrderType;

        private double _stopOrderPrice;
        private double _stopTrailingStep;
        private double _stopTrailingStopDistance;
        private double _stopLimitPrice;

        /// <summary>
        /// Price formats parsed from parameter text in ImportRelatedOrders and exposed read-only
        /// through DefaultLimitPriceFormat and DefaultStopPriceFormat.
        /// </summary>
        private PriceValueFormat _defaultLimitFormat;
        private PriceValueFormat _defaultStopFormat;

        #endregion

        #region Construction

        /// <summary>
        /// Uses the shell held by ClientStation.Shell at construction time.
        /// </summary>
        public TradeTicketModuleProperties(IModule modulePlugIn)
            : this(modulePlugIn, ClientStation.Shell)
        {
        }

        /// <summary>
        /// A null shell throws ArgumentNullException before any field is set. Setters are switched
        /// on last, so the object is usable through its guarded setters once construction returns.
        /// </summary>
        public TradeTicketModuleProperties(IModule modulePlugIn, IShell shell) : base(modulePlugIn)
        {
            if (shell == null)
            {
                throw new ArgumentNullException(nameof(shell));
            }

            _shell = shell;

            _areSettersSwitchedOn = true;
        }

        #endregion

        #region ITradeTicketModuleProperties

        /// <summary>
        /// Raised only by the panel visibility and collapse setters, after the field has changed
        /// and NotifyChange has run.
        /// </summary>
        public event EventHandler CommonVisualPropertyChanged;

        /// <summary>
        /// Every guarded setter works like this one: the new value is stored and NotifyChange
        /// called only if it differs from the current value and setters are switched on; otherwise
        /// the call does nothing.
        /// </summary>
        public string Account
        {
            get => _account;
            set
            {
                if (_account != value && _areSettersSwitchedOn)
                {
                    _account = value;

                    NotifyChange();
                }
            }
        }

        public int ClientId
        {
            get => _clientId;
            set
            {
                if (_clientId != value && _areSettersSwitchedOn)
                {
                    _clientId = value;

                    NotifyChange();
                }
            }
        }

        public InstrumentData Instrument
        {
            get => _instrument;
            set
            {
                if (_instrument != value && _areSettersSwitchedOn)
                {
                    _instrument = value;

                    NotifyChange();
                }
            }
        }

        /// <summary>
        /// For double setters the check is plain !=, and NaN != NaN is true, so assigning NaN to a
        /// field that already holds NaN still counts as a change and calls NotifyChange.
        /// </summary>
        public double Amount
        {
            get => _amount;
            set
            {
                if (_amount != value && _areSettersSwitchedOn)
                {
                    _amount = value;

                    NotifyChange();
                }
            }
        }

        public double OptionAmount
        {
            get => _optionAmount;
            set
            {
                if (_optionAmount != value && _areSettersSwitchedOn)
                {
                    _optionAmount = value;

                    NotifyChange();
                }
            }
        }

        public double AmountValue
        {
            get => _amountValue;
            set
            {
                if (_amountValue != value && _areSettersSwitchedOn)
                {
                    _amountValue = value;

                    NotifyChange();
                }
            }
        }

        public AmountInputFormat AmountValueFormat
        {
            get => _amountValueFormat;
            set
            {
                if (_amountValueFormat != value && _areSettersSwitchedOn)
                {
                    _amountValueFormat = value;

                    NotifyChange();
                }
            }
        }

        public ForwardDate ForwardDate
        {
            get => _forwardDate;
            set
            {
                if (_forwardDate != value && _areSettersSwitchedOn)
                {
                    _forwardDate = value;

                    NotifyChange();
                }
            }
        }

        public OrderType OrderType
        {
            get => _orderType;
            set
            {
                if (_orderType != value && _areSettersSwitchedOn)
                {
                    _orderType = value;

                    NotifyChange();
                }
            }
        }

        public DurationType OrderDuration
        {
            get => _orderDuration;
            set
            {
                if (_orderDuration != value && _areSettersSwitchedOn)
                {
                    _orderDuration = value;

                    NotifyChange();
                }
            }
        }

        public DateTime OrderExpiryDate
        {
            get => _orderExpiryDate;
            set
            {
                if (_orderExpiryDate != value && _areSettersSwitchedOn)
                {
                    _orderExpiryDate = value;

                    NotifyChange();
                }
            }
        }

        public DurationPeriod OrderDurationPeriod
        {
            get => _orderDurationPeriod;
            set
            {
                if (_orderDurationPeriod != value && _areSettersSwitchedOn)
                {
                    _orderDurationPeriod = value;

                    NotifyChange();
                }
            }
        }

        public BuySellType BuySellType
        {
            get => _buySellType;
            set
            {
                if (_buySellType != value && _areSettersSwitchedOn)
                {
                    _buySellType = value;

                    NotifyChange();
                }
            }
        }

        public OpenCloseType OpenCloseType
        {
            get => _openCloseType;
            set
            {
                if (_openCloseType != value && _areSettersSwitchedOn)
                {
                    _openCloseType = value;

                    NotifyChange();
                }
            }
        }

        public double TrailingStep
        {
            get => _trailingStep;
            set
            {
                if (_trailingStep != value && _areSettersSwitchedOn)
                {
                    _trailingStep = value;

                    NotifyChange();
                }
            }
        }

        public string SelectedView
        {
            get => _selectedView;
            set
            {
                if (_selectedView != value && _areSettersSwitchedOn)
                {
                    _selectedView = value;

                    NotifyChange();
                }
            }
        }

        /// <summary>
        /// Panel setters run NotifyChange before raising CommonVisualPropertyChanged, so listeners
        /// of the event already read the new field value.
        /// </summary>
        public bool MarketRatesAndGreeksCollapsed
        {
            get => _marketRatesCollapsed;
            set
            {
                if (_marketRatesCollapsed != value && _areSettersSwitchedOn)
                {
                    _marketRatesCollapsed = value;
                    NotifyChange();
                    OnCommonPropertyChanged();
                }
            }
        }

        public bool MarketRatesAndGreeksVisible
        {
            get => _marketRatesVisible;
            set
            {
                if (_marketRatesVisible != value && _areSettersSwitchedOn)
                {
                    _marketRatesVisible = value;
                    NotifyChange();
                    OnCommonPropertyChanged();
                }
            }
        }

        #region Extra common parameters

        public bool MarginPanelVisible
        {
            get => _marginPanelVisible;
            set
            {
                if (_marginPanelVisible != value && _areSettersSwitchedOn)
                {
                    _marginPanelVisible = value;
                    NotifyChange();
                    OnCommonPropertyChanged();
                }
            }
        }

        public bool MarginPanelCollapsed
        {
            get => _marginPanelCollapsed;
            set
            {
                if (_marginPanelCollapsed != value && _areSettersSwitchedOn)
                {
                    _marginPanelCollapsed = value;
                    NotifyChange();
                    OnCommonPropertyChanged();
                }
            }
        }

        public bool RelatedOrdersPanelCollapsed
        {
            get => _relatedOrdersPanelCollapsed;
            set
            {
                if (_relatedOrdersPanelCollapsed != value && _areSettersSwitchedOn)
                {
                    _relatedOrdersPanelCollapsed = value;
                    NotifyChange();
                    OnCommonPropertyChanged();
                }
            }
        }

        public bool MarketDepthPanelVisible
        {
            get => _marketDepthPanelVisible;
            set
            {
                if (_marketDepthPanelVisible != value && _areSettersSwitchedOn)
                {
                    _marketDepthPanelVisible = value;
                    NotifyChange();
                    OnCommonPropertyChanged();
                }
            }
        }

        public bool MarketDepthPanelCollapsed
        {
            get => _marketDepthPanelCollapsed;
            set
            {
                if (_marketDepthPanelCollapsed != value && _areSettersSwitchedOn)
                {
                    _marketDepthPanelCollapsed = value;
                    NotifyChange();
                    OnCommonPropertyChanged();
                }
            }
        }

        public bool RelatedOrdersPanelVisible
        {
            get => _relatedOrdersPanelVisible;
            set
            {
                if (_relatedOrdersPanelVisible != value && _areSettersSwitchedOn)
                {
                    _relatedOrdersPanelVisible = value;
                    NotifyChange();
                    OnCommonPropertyChanged();
                }
            }
        }

        public bool AaopInfoPanelCollapsed
        {
            get => _aaopInfoPanelCollapsed;
            set
            {
                if (_aaopInfoPanelCollapsed != value && _areSettersSwitchedOn)
                {
                    _aaopInfoPanelCollapsed = value;
                    NotifyChange();
                    OnCommonPropertyChanged();
                }
            }
        }

        public bool InformationPanelCollapsed
        {
            get => _informationPanelCollapsed;
            set
            {
                if (_informationPanelCollapsed != value && _areSettersSwitchedOn)
                {
                    _informationPanelCollapsed = value;
                    NotifyChange();
                    OnCommonPropertyChanged();
                }
            }
        }

        public bool GreeksPanelCollapsed
        {
            get => _greeksPanelCollapsed;
            set
            {
                if (_greeksPanelCollapsed != value && _areSettersSwitchedOn)
                {
                    _greeksPanelCollapsed = value;
                    NotifyChange();
                    OnCommonPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Unlike the panel setters in this region, this one calls only NotifyChange and does not
        /// raise CommonVisualPropertyChanged.
        /// </summary>
        public GreekPresentation GreekPresentation
        {
            get => _greekPresentation;
            set
            {
                if(_greekPresentation != value && _areSettersSwitchedOn)
                {
                    _greekPresentation = value;
                    NotifyChange();
                }

            }
        }

        #endregion

        #region Cash Option module parameters

        public bool CashSettled
        {
            get => _cashSettled;
            set
            {
                if (_cashSettled != value && _areSettersSwitchedOn)
                {
                    _cashSettled = value;

                    NotifyChange();
                }
            }
        }

        public OptionType OptionType
        {
            get => _optionType;
            set
            {
                if (_optionType != value && _areSettersSwitchedOn)
                {
                    _optionType = value;

                    NotifyChange();
                }
            }
        }

        #endregion

        #region Fx Option module parameters

        /// <summary>
        /// This setter and UpperBarrier check only for a changed value, not the setter switch, so
        /// they apply even while setters are suspended.
        /// </summary>
        public double LowerBarrier
        {
            get => _lowerBarrier;
            set
            {
                if (_lowerBarrier != value)
                {
                    _lowerBarrier = value;
                    NotifyChange();
                }
            }
        }

        public double UpperBarrier
        {
            get => _upperBarrier;
            set
            {
                if (_upperBarrier != value)
                {
                    _upperBarrier = value;
                    NotifyChange();
                }
            }
        }

        public DateTime OptionExpiryDate
        {
            get => _optionExpiryDate;
            set
            {
                if (_optionExpiryDate != value && _areSettersSwitchedOn)
                {
                    _optionExpiryDate = value;

                    NotifyChange();
                }
            }
        }

        public bool ShowJoinBidOffer
        {
            get => _showJoinBidOffer;
            set
            {
                if (_showJoinBidOffer != value && _areSettersSwitchedOn)
                {

                    _showJoinBidOffer = value;
                    NotifyChange();
                }
            }
        }

        #endregion

        public int OrderId
        {
            get => _orderId;
            set
            {
                if (_orderId != value && _areSettersSwitchedOn)
                {
                    _orderId = value;
                    NotifyChange();
                }
            }
        }

        public int AllocationKeyId
        {
            get => _allocationKeyId;
            set
            {
                if (_allocationKeyId != value && _areSettersSwitchedOn)
                {
                    _allocationKeyId = value;
                    NotifyChange();
                }
            }
        }

        public bool AllocationPositionBuildUp
        {
            get => _allocationPositionBuildUp;
            set
            {
                if (_allocationPositionBuildUp != value && _areSettersSwitchedOn)
                {
                    _allocationPositionBuildUp = value;
                    NotifyChange();
                }
            }
        }

        public bool AllocationKeyAuto
        {
            get => _allocationKeyAuto;
            set
            {
                if (_allocationKeyAuto != value && _areSettersSwitchedOn)
                {
                    _allocationKeyAuto = value;
                    NotifyChange();
                }
            }
        }

        #region SOR Options

        /// <summary>
        /// Nullable comparison: null, false and true are three distinct values, so going from null
        /// to false counts as a change.
        /// </summary>
        public bool? UseMaxSlippage
        {
            get => _useMaxSlippage;
            set
            {
                if (_useMaxSlippage != value && _areSettersSwitchedOn)
                {
                    _useMaxSlippage = value;
                    NotifyChange();
                }
            }
        }

        public DistanceFormat MaxSlippageFormat
        {
            get => _maxSlippageFormat;
            set
            {
                if (_maxSlippageFormat != value && _areSettersSwitchedOn)
                {
                    _maxSlippageFormat = value;
                    NotifyChange();
                }
            }
        }

        /// <summary>
        /// Compares through MathHelper.DoublesDiffer instead of !=, which matters because the field
        /// starts as NaN.
        /// </summary>
        public double MaxSlippageValue
        {
            get => _maxSlippageValue;
            set
            {
                if (MathHelper.DoublesDiffer(_maxSlippageValue, value) && _areSettersSwitchedOn)
                {
                    _maxSlippageValue = value;
                    NotifyChange();
                }
            }
        }

        public string StrategyName
        {
            get => _strategyName;
            set
            {
                if (_strategyName != value && _areSettersSwitchedOn)
                {
                    _strategyName = value;
                    NotifyChange();
                }
            }
        }

        public string BrokerName
        {
            get => _brokerName;
            set
            {
                if (_brokerName != value && _areSettersSwitchedOn)
                {
                    _brokerName = value;
                    NotifyChange();
                }
            }
        }

        public AlgorithmicOrderStrategyUrgency Urgency
        {
            get => _urgency;
            set
            {
                if (_urgency != value && _areSettersSwitchedOn)
                {
                    _urgency = value;
                    NotifyChange();
                }
            }
        }

        public string ExecutionStyle
        {
            get => _executionStyle;
            set
            {
                if (_executionStyle != value && _areSettersSwitchedOn)
                {
                    _executionStyle = value;
                    NotifyChange();
                }
            }
        }

        public double MinimumVolume
        {
            get => _minimumVolume;
            set
            {
                if (_minimumVolume != value && _areSettersSwitchedOn)
                {
                    _minimumVolume = value;
                    NotifyChange();
                }
            }
        }

        public double LimitPrice
        {
            get => _limitPrice;
            set
            {
                if (_limitPrice != value && _areSettersSwitchedOn)
                {
                    _limitPrice = value;
                    NotifyChange();
                }
            }
        }

        public double MinimumQuantity
        {
            get => _minimumQuantity;
            set
            {
                if (_minimumQuantity != value && _areSettersSwitchedOn)
                {
                    _minimumQuantity = value;
                    NotifyChange();
                }
            }
        }

        public double VolumeLimit
        {
            get => _volumeLimit;
            set
            {
                if (_volumeLimit != value && _areSettersSwitchedOn)
                {
                    _volumeLimit = value;
                    NotifyChange();
                }
            }
        }

        public VolumeReference VolumeReference
        {
            get => _volumeReference;
            set
            {
                if (_volumeReference != value && _areSettersSwitchedOn)
                {
                    _volumeReference = value;
                    NotifyChange();
                }
            }
        }

        public DarkPostingStrategy DarkPostingStrategy
        {
            get => _darkPostingStrategy;
            set
            {
                if (_darkPostingStrategy != value && _areSettersSwitchedOn)
                {
                    _darkPostingStrategy = value;
                    NotifyChange();
                }
            }
        }

        public DateTime StartTime
        {
            get => _startTime;
            set
            {
                if (_startTime != value && _areSettersSwitchedOn)
                {
                    _startTime = value;
                    NotifyChange();
                }
            }
        }

        public DateTime EndTime
        {
            get => _endTime;
            set
            {
                if (_endTime != value && _areSettersSwitchedOn)
                {
                    _endTime = value;
                    NotifyChange();
                }
            }
        }

        public bool UseDefaultStartTime
        {
            get => _useDefaultStartTime;
            set
            {
                if (_useDefaultStartTime != value && _areSettersSwitchedOn)
                {
                    _useDefaultStartTime = value;
                    NotifyChange();
                }
            }
        }

        public bool UseDefaultEndTime
        {
            get => _useDefaultEndTime;
            set
            {
                if (_useDefaultEndTime != value && _areSettersSwitchedOn)
                {
                    _useDefaultEndTime = value;
                    NotifyChange();
                }
            }
        }

        /// <summary>
        /// object.Equals is used, and List&lt;T&gt; does not override Equals, so a new list with
        /// the same items counts as a change while changes made inside the held list do not.
        /// </summary>
        public IList<AlgorithmicOrderStrategyExcludedAuction> ExcludedAuctions
        {
            get => _excludedAuctions;
            set
            {
                if (!Equals(_excludedAuctions, value) && _areSettersSwitchedOn)
                {
                    _excludedAuctions = value;
                    NotifyChange();
                }
            }
        }

        public string IncludedAuctions
        {
            get => _includedAuctions;
            set
            {
                if (_includedAuctions != value && _areSettersSwitchedOn)
                {
                    _includedAuctions = value;
                    NotifyChange();
                }
            }
        }

        public bool UseIncludedAuctions
        {
            get => _useIncludedAuctions;
            set
            {
                if (_useIncludedAuctions != value && _areSettersSwitchedOn)
                {
                    _useIncludedAuctions = value;
                    NotifyChange();
                }
            }
        }

        public bool UseTargetSchedule
        {
            get => _useTargetSchedule;
            set
            {
                if (_useTargetSchedule != value && _areSettersSwitchedOn)
                {
                    _useTargetSchedule = value;
                    NotifyChange();
                }
            }
        }

        public bool DisplayQuantityChecked
        {
            get => _displayQuantityChecked;
            set
            {
                if (_displayQuantityChecked != value && _areSettersSwitchedOn)
                {
                    _displayQuantityChecked = value;
                    NotifyChange();
                }
            }
        }

        public DisplayQuantityMode DisplayQuantityMode
        {
            get => _displayQuantityMode;
            set
            {
                if (_displayQuantityMode != value && _areSettersSwitchedOn)
                {
                    _displayQuantityMode = value;
                    NotifyChange();
                }
            }
        }

        public double DisplayQuantityShares
        {
            get => _displayQuantityShares;
            set
            {
                if (_displayQuantityShares != value && _areSettersSwitchedOn)
                {
                    _displayQuantityShares = value;
                    NotifyChange();
                }
            }
        }

        public double DisplayQuantityAverageDepth
        {
            get => _displayQuantityAverageDepth;
            set
            {
                if (_displayQuantityAverageDepth != value && _areSettersSwitchedOn)
                {
                    _displayQuantityAverageDepth = value;
                    NotifyChange();
                }
            }
        }

        public double IWouldLevel
        {
            get => _iWouldLevel;
            set
            {
                if (_iWouldLevel != value && _areSettersSwitchedOn)
                {
                    _iWouldLevel = value;
                    NotifyChange();
                }
            }
        }

        public bool UseDarkBlockCross
        {
            get => _useDarkBlockCross;
            set
            {
                if (_useDarkBlockCross != value && _areSettersSwitchedOn)
                {
                    _useDarkBlockCross = value;
                    NotifyChange();
                }
            }
        }

        public bool UseDarkBlockPosting
        {
            get => _useDarkBlockPosting;
            set
            {
                if (_useDarkBlockPosting != value && _areSettersSwitchedOn)
                {
                    _useDarkBlockPosting = value;
                    NotifyChange();
                }
            }
        }

        public double NighthawkAllocationRate
        {
            get => _nighthawkAllocationRate;
            set
            {
                if (_nighthawkAllocationRate != value && _areSettersSwitchedOn)
                {
                    _nighthawkAllocationRate = value;
                    NotifyChange();
                }
            }
        }

        public double DarkBlockLimitPrice
        {
            get => _darkBlockLimitPrice;
            set
            {
                if (_darkBlockLimitPrice != value && _areSettersSwitchedOn)
                {
                    _darkBlockLimitPrice = value;
                    NotifyChange();
                }
            }
        }

        /// <summary>
        /// Only a different list reference counts as a change; adding or removing items in the held
        /// list calls no NotifyChange.
        /// </summary>
        public List<AlgorithmicOrderMetaParameter> EnabledParameters
        {
            get => _enabledParameters;
            set
            {
                if (!ReferenceEquals(_enabledParameters, value) && _areSettersSwitchedOn)
                {
                    _enabledParameters = value;
                    NotifyChange();
                }
            }
        }

        public bool TimeConfigurationPanelCollapsed
        {
            get => _timeConfigurationPanelCollapsed;
            set
            {
                if (_timeConfigurationPanelCollapsed != value && _areSettersSwitchedOn)
                {
                    _timeConfigurationPanelCollapsed = value;
                    NotifyChange();
                }
            }
        }

        public bool DarkBlockPostingPanelCollapsed
        {
            get => _darkBlockPostingPanelCollapsed;
            set
            {
                if (_darkBlockPostingPanelCollapsed != value && _areSettersSwitchedOn)
                {
                    _darkBlockPostingPanelCollapsed = value;
                    NotifyChange();
                }
            }
        }

        public bool DisplayQuantityPanelCollapsed
        {
            get => _displayQuantityPanelCollapsed;
            set
            {
                if (_displayQuantityPanelCollapsed != value && _areSettersSwitchedOn)
                {
                    _displayQuantityPanelCollapsed = value;
                    NotifyChange();
                }
            }
        }

        public OrderType AlgoritmicOrderType
        {
            get => _algoritmicOrderType;
            set
            {
                if (_algoritmicOrderType != value && _areSettersSwitchedOn)
                {
                    _algoritmicOrderType = value;
                    NotifyChange();
                }
            }
        }

        public DurationType AlgoritmicOrderDuration
        {
            get => _algoritmicOrderDuration;
            set
            {
                if (_algoritmicOrderDuration != value && _areSettersSwitchedOn)
                {
                    _algoritmicOrderDuration = value;
                    NotifyChange();
                }
            }
        }

        public DateTime AlgoritmicOrderExpiryDate
        {
            get => _algoritmicOrderExpiryDate;
            set
            {
                if (_algoritmicOrderExpiryDate != value && _areSettersSwitchedOn)
                {
                    _algoritmicOrderExpiryDate = value;
                    NotifyChange();
                }
            }
        }

        public DurationPeriod AlgoritmicOrderDurationPeriod
        {
            get => _algoritmicOrderDurationPeriod;
            set
            {
                if (_algoritmicOrderDurationPeriod != value && _areSettersSwitchedOn)
                {
                    _algoritmicOrderDurationPeriod = value;
                    NotifyChange();
                }
            }
        }

        public double Price
        {
            get => _price;
            set
            {
                if (_price != value && _areSettersSwitchedOn)
                {
                    _price = value;
                    NotifyChange();
                }
            }
        }

        #endregion

        /// <summary>
        /// Read from the module item each time, not stored, so it always reflects the module item's
        /// current ConfigMode.
        /// </summary>
        public int ConfigMode => ModulePlugIn.ModuleItem.ConfigMode;

        /// <summary>
        /// Must be non-null whenever ForexOptionModuleMode is OptionsBoard at export time, because
        /// DoExportModuleState reads its members in that mode without a check.
        /// </summary>
        public ContractParameters ContractParameters { get; set; }

        /// <summary>
        /// Plain auto-property: it is not gated by the setter switch and calls no NotifyChange.
        /// DoImportParameters and ImportParameters set it before routing amounts, because the
        /// forex-option test reads it.
        /// </summary>
        public InstrumentTypes ActualInstrumentType { get; set; }

        /// <summary>
        /// Set to Normal or OptionsBoard by the import paths; export writes the options-board block
        /// only in OptionsBoard mode.
        /// </summary>
        public ForexOptionModuleMode ForexOptionModuleMode { get; set; }

        public BuySellType OptionsBoardBuySell { get; set; }

        public double OptionContractSize { get; set; }

        public int OptionContractId { get; set; }

        public ForexOptionStrategyTypes OptionStrategyType { get; set; }

        public ExpirationCut ExpirationCut { get; set; }

        /// <summary>
        /// Overwritten on each DoImportParameters call with the parameters' "ErrorMessage" entry.
        /// </summary>
        public string EditOrdersErrorMessage { get; set; }

        public PriceValueFormat LimitPriceFormat { get; set; }

        public PriceValueFormat StopPriceFormat { get; set; }

        /// <summary>
        /// Read-only view of the format parsed during related-order import; the setters of
        /// LimitPriceFormat and StopPriceFormat do not change it.
        /// </summary>
        public PriceValueFormat DefaultLimitPriceFormat => _defaultLimitFormat;

        public PriceValueFormat DefaultStopPriceFormat => _defaultStopFormat;

        /// <summary>
        /// Combined Instrument types
        /// </summary>
        public InstrumentTypes SupportedInstrumentTypes
        {
            get => _supportedInstrumentTypes;
            set => _supportedInstrumentTypes = value;
        }

        public InstrumentData InitialUnderlyingInstrument { get; set; }

        public bool ShowDeltaHedge { get; set; }
        public bool ShowAddRelatedOrders { get; set; }
        /// <summary>
        /// Persisted, and on import it defaults to true when no stored value exists.
        /// </summary>
        public bool ShowAddRelatedOrdersSetByUser { get; set; }

        /// <summary>
        /// Lets callers see whether guarded setters currently take effect.
        /// </summary>
        public bool AreSettersSwitchedOn => _areSettersSwitchedOn;

        #endregion

        #region ModulePropertiesBase methods

        /// <summary>
        /// Writes the state under the key constants and literal names; DoImportModuleState must
        /// read each value back under the same name and type.
        /// </summary>
        protected override void DoExportModuleState(IPersistedDataSetter data)
        {
            data.SetValue("Account", _account);
            data.SetValue(ClientIdKey, _clientId);
            if (Instrument != null)
            {
                // By default the instrument is saved as it is; the forward block below may swap in
                // another one.
                InstrumentData persistedInstrument = Instrument;
                // For instruments that include the FxForward flag and have a valid forward date,
                // the shell's FxForward instrument is saved instead, created if not found; when
                // the lookup yields null or an invalid instrument, the original is kept.
                if ((Instrument.Type & InstrumentTypes.FxForward) != 0)
                {
                    if (ForwardDate.IsValid)
                    {
                        persistedInstrument = _shell.Instruments.GetInstrument(Instrument, InstrumentTypes.FxForward,
                            InstrumentOptions.CreateIfNotFound);
                        if (persistedInstrument == null || !persistedInstrument.IsValid)
                        {
                            persistedInstrument = Instrument;
                        }
                    }
                }
                // The type saved is that of the instrument actually persisted, so import asks for
                // the same kind of instrument it saved.
                data.SetValue("Instrument", persistedInstrument.GetPersistData());
                data.SetEnumValue("InstrumentType", persistedInstrument.Type);
            }
            data.SetValue("Amount", _amount);
            data.SetValue(OptionAmountKey, _optionAmount);
            data.SetValue("AmountValue", _amountValue);
            data.SetEnumValue("AmountValueFormat", _amountValueFormat);
            data.SetEnumValue("OrderType", _orderType);
            // Getter and field hold the same value for these order properties, since their getters
            // return the field directly.
            data.SetEnumValue("Duration", OrderDuration);
            data.SetValue("OrderExpiryDate", OrderExpiryDate);
            data.SetEnumValue("OrderDurationPeriod", OrderDurationPeriod);
            data.SetEnumValue("OrderBuySell", _buySellType);
            data.SetEnumValue("OpenClose", _openCloseType);
            data.SetValue("TrailingStep", _trailingStep);
            // The forward date is split into its date and its type and rebuilt as a ForwardDate on
            // import.
            data.SetValue("InstrumentForwardDate", ForwardDate.Date);
            data.SetEnumValue("InstrumentForwardDateType", ForwardDate.Type);
            data.SetValue(PanelMarketRatesAndGreeksCollapsedKey, _marketRatesCollapsed);
            data.SetValue(PanelMarketRatesAndGreeksVisibleKey, _marketRatesVisible);
            data.SetEnumValue("GreekShowFactor", _greekPresentation);
            data.SetValue("CashSettled", _cashSettled);
            data.SetEnumValue("OptionType", _optionType);
            data.SetValue("PanelMarginCollapsed", _marginPanelCollapsed);
            data.SetValue("PanelMarketDepthCollapsed", _marketDepthPanelCollapsed);
            data.SetValue("PanelMarketDepthVisible", _marketDepthPanelVisible);
            data.SetValue("PanelMarginVisible", _marginPanelVisible);
            data.SetValue(PanelRelatedOrdersCollapsedKey, _relatedOrdersPanelCollapsed);
            data.SetValue(PanelRelatedOrdersVisibleKey, _relatedOrdersPanelVisible);
            data.SetValue("PanelAaopInfoCollapsed", _aaopInfoPanelCollapsed);
            data.SetValue("PanelInformationCollapsed", _informationPanelCollapsed);
            data.SetValue("PanelGreeksCollapsed", _greeksPanelCollapsed);
            data.SetValue(ShowJoinBidOfferKey, _showJoinBidOffer);
            data.SetValue(SelectedViewKey, _selectedView);
            data.SetValue(LowerBarrierKey, _lowerBarrier);
            data.SetValue(UpperBarrierKey, _upperBarrier);
            data.SetValue(OptionExpiryDateKey, _optionExpiryDate);
            data.SetValue(OrderIdKey, _orderId);
            data.SetValue(AllocationKeyIdKey, _allocationKeyId);
            data.SetValue(AllocationPositionBuildUpKey, _allocationPositionBuildUp);
            data.SetValue(AllocationKeyAutoKey, _allocationKeyAuto);
            // The options-board block needs ContractParameters to be set; each value is saved from
            // the contract except contract size and side, which come from their own properties.
            if (ForexOptionModuleMode == ForexOptionModuleMode.OptionsBoard)
            {
                data.SetEnumValue(OptionsBoardModuleModeKey, ForexOptionModuleMode);
                data.SetEnumValue(OptionsBoardPutCallKey, ContractParameters.PutCallType);
                data.SetValue(OptionsBoardExpiryDateKey, ContractParameters.ExpiryDate);
                data.SetValue(OptionsBoardStrikeKey, ContractParameters.Strike);
                data.SetEnumValue(OptionsBoardExpirationCutKey, ContractParameters.ExpirationCut);
                data.SetValue(OptionsBoardLowerBarrierKey, ContractParameters.LowerBarrier);
                data.SetValue(OptionsBoardUpperBarrierKey, ContractParameters.UpperBarrier);
                data.SetValue(OptionsBoardContractIdKey, ContractParameters.ContractId);
                data.SetEnumValue(OptionsBoardStrategyTypeKey, ContractParameters.StrategyType);
                data.SetValue(OptionsBoardContractSizeKey, OptionContractSize);
                data.SetEnumValue(OptionsBoardBuySellKey, OptionsBoardBuySell);
            }
            data.SetValue(StrategyNameKey, _strategyName);
            data.SetValue(BrokerNameKey, _brokerName);
            data.SetEnumValue(UrgencyKey, _urgency);
            data.SetValue(ExecutionStyleKey, _executionStyle);
            data.SetValue(MinimumVolumeKey, _minimumVolume);
            data.SetValue(LimitPriceKey, _limitPrice);
            data.SetValue(MinimumQuantityKey, _minimumQuantity);
            data.SetValue(VolumeLimitKey, _volumeLimit);
            data.SetEnumValue(VolumeReferenceKey, _volumeReference);
            data.SetEnumValue(DarkPostingStrategyKey, _darkPostingStrategy);
            data.SetValue(StartTimeKey, _startTime);
            data.SetValue(EndTimeKey, _endTime);
            data.SetValue(UseDefaultStartTimeKey, _useDefaultStartTime);
            data.SetValue(UseDefaultEndTimeKey, _useDefaultEndTime);
            // Auctions are saved as enum member names. While the list is null nothing is written,
            // and import then keeps its current list.
            if (_excludedAuctions != null)
                data.SetValue(ExcludedAuctionsKey, _excludedAuctions.Select(x => x.ToString()).ToArray());
            data.SetValue(IncludedAuctionsKey, _includedAuctions);
            data.SetValue(UseIncludedAuctionsKey, _useIncludedAuctions);
            data.SetValue(UseTargetScheduleKey, _useTargetSchedule);
            data.SetValue(DisplayQuantityCheckedKey, _displayQuantityChecked);
            data.SetEnumValue(DisplayQuantityModeKey, _displayQuantityMode);
            data.SetValue(DisplayQuantitySharesKey, _displayQuantityShares);
            data.SetValue(DisplayQuantityAverageDepthKey, _displayQuantityAverageDepth);
            data.SetValue(IWouldLevelKey, _iWouldLevel);
            data.SetValue(UseDarkBlockCrossKey, _useDarkBlockCross);
            data.SetValue(UseDarkBlockPostingKey, _useDarkBlockPosting);
            data.SetValue(DarkBlockLimitPriceKey, _darkBlockLimitPrice);
            data.SetValue(NighthawkAllocationRateKey, _nighthawkAllocationRate);
            // Saved as enum member names when the list exists; DoImportModuleState parses them
            // back with Enum.Parse.
            if (_enabledParameters != null)
                data.SetValue(EnabledParametersKey, _enabledParameters.Select(x => x.ToString()).ToArray());
            data.SetValue(TimeConfigurationPanelCollapsedKey, _timeConfigurationPanelCollapsed);
            data.SetValue(DarkBlockPostingPanelCollapsedKey, _darkBlockPostingPanelCollapsed);
            data.SetValue(DisplayQuantityPanelCollapsedKey, _displayQuantityPanelCollapsed);
            data.SetValue(ShowAddRelatedOrdersSetByUserKey, ShowAddRelatedOrdersSetByUser);
            data.SetEnumValue(AlgoritmicOrderTypeKey, AlgoritmicOrderType);
            data.SetEnumValue(AlgoritmicOrderDurationKey, AlgoritmicOrderDuration);
            data.SetValue(AlgoritmicOrderExpiryDateKey, AlgoritmicOrderExpiryDate);
            data.SetEnumValue(AlgoritmicOrderDurationPeriodKey, AlgoritmicOrderDurationPeriod);
            data.SetEnumValue(MaxSlippageFormatKey, MaxSlippageFormat);
            // The value may be NaN when no slippage was entered; import reads it back through the
            // property with the current value as default.
            data.SetValue(MaxSlippageValueKey, MaxSlippageValue);
            data.SetValue(UseMaxSlippageKey, UseMaxSlippage);
        }

        /// <summary>
        /// Most values are assigned to fields directly, which bypasses the setter switch and calls
        /// no NotifyChange. The last six go through their property setters, so they notify and are
        /// dropped while setters are suspended.
        /// </summary>
        protected override void DoImportModuleState(IPersistedDataGetter data)
        {
            // Missing keys give fixed defaults here, not the current values: empty account, NaN
            // amounts, market order, day duration.
            _account = data.GetValue("Account", string.Empty);
            _clientId = data.GetValue(ClientIdKey, -1);
            _amount = data.GetValue("Amount", double.NaN);
            _amountValue = data.GetValue("AmountValue", double.NaN);
            _amountValueFormat = data.GetEnumValue("AmountValueFormat", AmountInputFormat.Amount);
            _optionAmount = data.GetValue(OptionAmountKey, double.NaN);
            _orderType = data.GetEnumValue("OrderType", OrderType.Market);
            _orderDuration = data.GetEnumValue("Duration", DurationType.Day);
            // The default is the date on the day of import, so state saved without an expiry date
            // gets today's date.
            _orderExpiryDate = data.GetValue("OrderExpiryDate", DateTime.Today);
            _orderDurationPeriod = data.GetEnumValue("OrderDurationPeriod", DurationPeriod.DeadlineTime);
            _buySellType = data.GetEnumValue("OrderBuySell", BuySellType.None);
            _openCloseType = data.GetEnumValue("OpenClose", OpenCloseType.None);
            _trailingStep = data.GetValue("TrailingStep", double.NaN);
            // Rebuilt from two separately stored parts, and a missing pair gives DateTime.MinValue
            // with type Spot.
            DateTime forwardDate = data.GetValue("InstrumentForwardDate", DateTime.MinValue);
            ForwardDateType forwardDateType = data.GetEnumValue("InstrumentForwardDateType", ForwardDateType.Spot);
            _forwardDate = new ForwardDate(forwardDate, forwardDateType);
            InstrumentTypes instrumentType = data.GetEnumValue("InstrumentType", InstrumentTypes.Unknown);
            InstrumentPersistData persistedInstrument = data.GetValue("Instrument", InstrumentPersistData.Empty);
            // Resolved through the module's shell cast to IShell. Outside edit mode the lookup
            // adds CheckInCache: with EditMode true the options are CreateIfNotFound alone,
            // otherwise CreateIfNotFound combined with CheckInCache.
            InstrumentData instrument = ((IShell)ModulePlugIn.Shell).Instruments.GetInstrument(persistedInstrument, instrumentType,
                InstrumentOptions.CreateIfNotFound | (_shell.EditMode ? InstrumentOptions.None : InstrumentOptions.CheckInCache));
            // An invalid instrument leaves the previous _instrument in place instead of clearing
            // it.
            if (instrument.IsValid)
            {
                _instrument = instrument;
            }
            // From here on the default is the field's current value, so a missing key keeps
            // whatever reset or an earlier import left there.
            _marketRatesCollapsed = data.GetValue(PanelMarketRatesAndGreeksCollapsedKey, _marketRatesCollapsed);
            _marketRatesVisible = data.GetValue(PanelMarketRatesAndGreeksVisibleKey, _marketRatesVisible);
            _greekPresentation = data.GetEnumValue("GreekShowFactor", _greekPresentation);
            _cashSettled = data.GetValue("CashSettled", _cashSettled);
            _optionType = data.GetEnumValue("OptionType", _optionType);
            _lowerBarrier = data.GetValue(LowerBarrierKey, 0d);
            _upperBarrier = data.GetValue(UpperBarrierKey, 0d);
            _marginPanelCollapsed = data.GetValue("PanelMarginCollapsed", _marginPanelCollapsed);
            _marginPanelVisible = data.GetValue("PanelMarginVisible", _marginPanelVisible);
            _marketDepthPanelCollapsed = data.GetValue("PanelMarketDepthCollapsed", _marketDepthPanelCollapsed);
            _marketDepthPanelVisible = data.GetValue("PanelMarketDepthVisible", _marketDepthPanelVisible);
            // The one panel key whose default is fixed to false rather than the current value.
            _relatedOrdersPanelCollapsed = data.GetValue(PanelRelatedOrdersCollapsedKey, false);
            _relatedOrdersPanelVisible = data.GetValue(PanelRelatedOrdersVisibleKey, _relatedOrdersPanelVisible);
            _aaopInfoPanelCollapsed = data.GetValue("PanelAaopInfoCollapsed", _aaopInfoPanelCollapsed);
            _informationPanelCollapsed = data.GetValue("PanelInformationCollapsed", _informationPanelCollapsed);
            _greeksPanelCollapsed = data.GetValue("PanelGreeksCollapsed", _greeksPanelCollapsed);
            _showJoinBidOffer = data.GetValue(ShowJoinBidOfferKey, _showJoinBidOffer);

            // The stored view is restored only when the instrument resolved to a valid one;
            // otherwise the current view stays.
            if (instrument.IsValid)
            {
                _selectedView = data.GetValue(SelectedViewKey, _selectedView);
                if (_selectedView == LegacyTradeViewName)
                {
                    // "TradeView" has been replaced by "SpotTradeView" in the FX Spot module.
                    // This check is here to ensure that stored view settings from old modules will work:
                    _selectedView = "SpotTradeView";
                }
            }

            _optionExpiryDate = data.GetValue(OptionExpiryDateKey, _optionExpiryDate);
            _orderId = data.GetValue(OrderIdKey, _orderId);

            // Set on each import, and Normal when no mode was stored.
            ForexOptionModuleMode =
                data.GetEnumValue(OptionsBoardModuleModeKey, ForexOptionModuleMode.Normal);
            // Each options-board value has a fixed default when absent: Put, DateTime.MinValue,
            // strike 0, NewYork cut, zero barriers, contract id 0, Unknown strategy, size 0, side
            // None.
            if (ForexOptionModuleMode == ForexOptionModuleMode.OptionsBoard)
            {
                PutCallType putCallType = data.GetEnumValue(OptionsBoardPutCallKey, PutCallType.Put);
                DateTime expiryDate =
                    data.GetValue(OptionsBoardExpiryDateKey, DateTime.MinValue);
                double strike = data.GetValue(OptionsBoardStrikeKey, 0.0);
                ExpirationCut expiratinCur =
                    data.GetEnumValue(OptionsBoardExpirationCutKey, ExpirationCut.NewYork);
                double lowerBarrier = data.GetValue(OptionsBoardLowerBarrierKey, 0.0);
                double upperBarrier = data.GetValue(OptionsBoardUpperBarrierKey, 0.0);
                int contractId = data.GetValue(OptionsBoardContractIdKey, 0);
                ForexOptionStrategyTypes strategyType =
                    data.GetEnumValue(OptionsBoardStrategyTypeKey,
                        ForexOptionStrategyTypes.Unknown);
                double contractSize = data.GetValue(OptionsBoardContractSizeKey, 0.0);
                BuySellType buySell = data.GetEnumValue(OptionsBoardBuySellKey, BuySellType.None);

                // Rebuilt from the stored pieces, which is what keeps ContractParameters non-null
                // for a later export in this mode.
                ContractParameters = new ContractParameters(putCallType, expiryDate, strike,
                    expiratinCur,
                    lowerBarrier, upperBarrier, contractId, strategyType);
                ExpirationCut = expiratinCur;
                OptionsBoardBuySell = buySell;
                OptionContractId = contractId;
                OptionStrategyType = strategyType;
                OptionContractSize = contractSize;
                // Derived from OptionType, which was read from storage earlier in this method;
                // moving this line above that read would derive it from the previous option type.
                ActualInstrumentType = ForexTradeLogic.InstrumentTypesFromOptionType(OptionType);
            }

            _allocationKeyId = data.GetValue(AllocationKeyIdKey, _allocationKeyId);
            _allocationPositionBuildUp = data.GetValue(AllocationPositionBuildUpKey, _allocationPositionBuildUp);
            _allocationKeyAuto = data.GetValue(AllocationKeyAutoKey, _allocationKeyAuto);
            _strategyName = data.GetValue(StrategyNameKey, _strategyName);
            _brokerName = data.GetValue(BrokerNameKey, _brokerName);
            _urgency = data.GetEnumValue(UrgencyKey, _urgency);
            _executionStyle = data.GetValue(ExecutionStyleKey, _executionStyle);
            _minimumVolume = data.GetValue(MinimumVolumeKey, _minimumVolume);
            _limitPrice = data.GetValue(LimitPriceKey, _limitPrice);
            _minimumQuantity = data.GetValue(MinimumQuantityKey, _minimumQuantity);
            _volumeLimit = data.GetValue(VolumeLimitKey, _volumeLimit);
            _volumeReference = data.GetEnumValue(VolumeReferenceKey, _volumeReference);
            _darkPostingStrategy = data.GetEnumValue(DarkPostingStrategyKey, _darkPostingStrategy);
            _startTime = data.GetValue(StartTimeKey, _startTime);
            _endTime = data.GetValue(EndTimeKey, _endTime);
            _useDefaultStartTime = data.GetValue(UseDefaultStartTimeKey, _useDefaultStartTime);
            // A stored name that is not a member of the enum makes Enum.Parse throw
            // ArgumentException, which ends the import at that point.
            _useDefaultEndTime = data.GetValue(UseDefaultEndTimeKey, _useDefaultEndTime);
            {
                // Only a non-empty stored array replaces the list; an empty or missing one keeps
                // the current list.
                string[] persistedData = data.GetValue(ExcludedAuctionsKey, new string[0]);
                if (persistedData != null && persistedData.Length != 0)
                {
                    _excludedAuctions = persistedData
                            .Select(x => (AlgorithmicOrderStrategyExcludedAuction)Enum.Parse(typeof(AlgorithmicOrderStrategyExcludedAuction), x))
                            .ToList();
                }
            }
            _includedAuctions = data.GetValue(IncludedAuctionsKey, _includedAuctions);
            _useIncludedAuctions = data.GetValue(UseIncludedAuctionsKey, _useIncludedAuctions);
            _useTargetSchedule = data.GetValue(UseTargetScheduleKey, _useTargetSchedule);
            _displayQuantityChecked = data.GetValue(DisplayQuantityCheckedKey, _displayQuantityChecked);
            _displayQuantityMode = data.GetEnumValue(DisplayQuantityModeKey, _displayQuantityMode);
            _displayQuantityShares = data.GetValue(DisplayQuantitySharesKey, _displayQuantityShares);
            _displayQuantityAverageDepth = data.GetValue(DisplayQuantityAverageDepthKey, _displayQuantityAverageDepth);
            _iWouldLevel = data.GetValue(IWouldLevelKey, _iWouldLevel);
            _useDarkBlockCross = data.GetValue(UseDarkBlockCrossKey, _useDarkBlockCross);
            _useDarkBlockPosting = data.GetValue(UseDarkBlockPostingKey, _useDarkBlockPosting);
            _darkBlockLimitPrice = data.GetValue(DarkBlockLimitPriceKey, _darkBlockLimitPrice);
            _nighthawkAllocationRate = data.GetValue(NighthawkAllocationRateKey, _nighthawkAllocationRate);
            {
                // The stored array replaces the list only when the field already holds a list and
                // the array has items; a null field stays null even when names were stored.
                string[] persistedData = data.GetValue(EnabledParametersKey, new string[0]);
                if (_enabledParameters != null && persistedData.Length != 0)
                {
                    _enabledParameters = persistedData
                        .Select(x => (AlgorithmicOrderMetaParameter)Enum.Parse(typeof(AlgorithmicOrderMetaParameter), x))
                        .ToList();
                }
            }
            _timeConfigurationPanelCollapsed = data.GetValue(TimeConfigurationPanelCollapsedKey, _timeConfigurationPanelCollapsed);
            _displayQuantityPanelCollapsed = data.GetValue(DisplayQuantityPanelCollapsedKey, _displayQuantityPanelCollapsed);
            _darkBlockPostingPanelCollapsed = data.GetValue(DarkBlockPostingPanelCollapsedKey, _darkBlockPostingPanelCollapsed);
            // Missing key gives true, not the current value.
            ShowAddRelatedOrdersSetByUser = data.GetValue(ShowAddRelatedOrdersSetByUserKey, true);
            // These go through property setters: each calls NotifyChange when the value differs,
            // and while setters are suspended the stored values are dropped and the current ones
            // remain.
            AlgoritmicOrderType = data.GetEnumValue(AlgoritmicOrderTypeKey, AlgoritmicOrderType);
            AlgoritmicOrderDuration = data.GetEnumValue(AlgoritmicOrderDurationKey, AlgoritmicOrderDuration);
            AlgoritmicOrderExpiryDate = data.GetValue(AlgoritmicOrderExpiryDateKey, AlgoritmicOrderExpiryDate);
            AlgoritmicOrderDurationPeriod = data.GetEnumValue(AlgoritmicOrderDurationPeriodKey, AlgoritmicOrderDurationPeriod);
            MaxSlippageFormat = data.GetEnumValue(MaxSlippageFormatKey, MaxSlippageFormat);
            MaxSlippageValue = data.GetValue(MaxSlippageValueKey, MaxSlippageValue);
            UseMaxSlippage = data.GetValue(UseMaxSlippageKey, UseMaxSlippage);
        }

        /// <summary>
        /// Applies only the entries whose validity flags are set; anything else keeps its current
        /// value. Instrument type is applied first because amount routing and the option checks
        /// depend on it, and related orders are read last.
        /// </summary>
        protected override void DoImportParameters(ModuleParameters parameters)
        {
            if (parameters == null)
            {
                return;
            }

            // An invalid instrument type leaves ActualInstrumentType as it was, so the routing
            // below may use a type from earlier state.
            if (parameters.IsInstrumentTypeValid)
            {
                ActualInstrumentType = parameters.InstrumentType;
            }

            // The side is applied here and again further down from the same parameter, through the
            // guarded setter both times.
            if (parameters.IsBuySellValid)
            {
                BuySellType = parameters.BuySell;
            }

            // Client and account go straight into fields, so they apply even while setters are
            // suspended and call no NotifyChange.
            if (parameters.IsClientIdValid)
            {
                _clientId = parameters.ClientId;
            }

            if (parameters.IsAccountValid)
            {
                _account = parameters.Account;
            }

            // Records that a plain amount was taken, so the amount value below can be derived from
            // it when the parameters carry none.
            bool fxAmountValueApplied = false;

            // A zero, negative or invalid amount is ignored. For a forex-option type the amount
            // becomes the option amount; otherwise it becomes the plain amount, e.g. 1000000 for a
            // spot instrument sets _amount to 1000000.
            if (parameters.IsAmountValid && parameters.Amount > 0)
            {
                if (Dalneza.Mits2.Communication.Clients.Instrument.IsForexOption(ActualInstrumentType))
                {
                    _optionAmount = parameters.Amount;
                }
                else
                {
                    _amount = parameters.Amount;
                    fxAmountValueApplied = true;
                }
            }

            // Explicit amount-value parameters win; otherwise a plain amount just taken is copied
            // as a Quantity value, so 1000000 becomes _amountValue 1000000 with format Quantity.
            // An option amount leaves the amount value untouched.
            if (parameters.AreAmountValueParametersValid)
            {
                _amountValueFormat = parameters.AmountValueFormat;
                _amountValue = parameters.AmountValue;
            }
            else if (fxAmountValueApplied)
            {
                _amountValueFormat = AmountInputFormat.Quantity;
                _amountValue = _amount;
            }

            // An allocation key from parameters switches automatic allocation off.
            if (parameters.AreAllocationParametersValid)
            {
                _allocationKeyId = parameters.AllocationParameters.AllocationKeyId;
                _allocationPositionBuildUp = parameters.AllocationParameters.PositionBuildUp;
                _allocationKeyAuto = false;
            }

            // Order id, price, type, duration and open/close go through guarded setters and call
            // NotifyChange when they change.
            if (parameters.IsOrderIdValid)
            {
                OrderId = parameters.OrderId;
            }

            if(parameters.IsOrderPriceValid)
            {
                Price = parameters.OrderPrice;
            }

            if (parameters.IsOrderTypeValid)
            {
                OrderType = parameters.OrderType;
            }

            if (parameters.IsOrderDurationValid)
            {
                OrderDuration = parameters.OrderDuration;
            }
            if (parameters.IsBuySellValid)
            {
                BuySellType = parameters.BuySell;
            }

            if (parameters.IsOpenCloseValid)
            {
                OpenCloseType = parameters.OpenClose;
            }

            // Instruments are created if missing unless the module's compatible types hold no bits
            // outside BaseForwardBasket; masking those bits out and getting zero selects None, so
            // only existing instruments are found.
            InstrumentOptions instrumentOptions = InstrumentOptions.CreateIfNotFound;
            if (ModulePlugIn != null && ModulePlugIn.ModuleItem != null 
                && (ModulePlugIn.ModuleItem.CompatibleInstruments & ~InstrumentTypes.BaseForwardBasket) == 0)
            {
                instrumentOptions = InstrumentOptions.None;
            }

            // At most one instrument is requested, filtered by SupportedInstrumentTypes, and only
            // a successful lookup replaces _instrument.
            if (UIHelper.GetInstrumentsFromModuleParameters(parameters, SupportedInstrumentTypes,
                instrumentOptions, 1, out InstrumentDataList outInstruments))
            {
                _instrument = outInstruments[0];
            }

            // Options-board mode needs all four conditions: a forex-option instrument in the
            // parameters, a contract id, a forex-option instrument type, and a real buy or sell
            // side. Missing any one leaves the mode as it was. The mode opens on the option view,
            // as an imported option order does.
            if (UIHelper.GetInstrumentsFromModuleParameters(parameters, InstrumentTypes.ForexOption, InstrumentOptions.CreateIfNotFound, 1, out InstrumentDataList optionInstruments)
                && parameters.IsContractIdValid && Dalneza.Mits2.Communication.Clients.Instrument.IsForexOption(ActualInstrumentType)
                && parameters.IsBuySellValid && parameters.BuySell != BuySellType.None)
            {
                // Nothing here sets the mode back to Normal, so a mode from earlier state persists
                // when the conditions fail.
                ForexOptionModuleMode = ForexOptionModuleMode.OptionsBoard;
                SelectedView = "OptionView";
            }

            // Only the first contract in the parameters is used.
            if (parameters.AreContractsValid)
            {
                ContractParameters = parameters.ContractParameters[0];
                // The option type comes from the contract and the current ActualInstrumentType.
                if (Dalneza.Mits2.Communication.Clients.Instrument.IsForexOption(ActualInstrumentType))
                {
                    OptionType = ContractParameters.GetOptionType(ActualInstrumentType);
                }
                // Only an exact FxForward type touches the forward date; a combined flag value
                // does not match this equality test.
                if (ActualInstrumentType == InstrumentTypes.FxForward)
                {
                    if (parameters.IsValueDateValid)
                    {
                        _forwardDate = ContractParameters.ForwardDate;
                    }
                    else
                    {
                        //If value date is not set, we are defaulting to 3M value date
                        _forwardDate = ForwardDate.MakeForwardDate(ForwardDateType.ThreeMonths);
                    }
                }

                // Values outside the ExpirationCut enum are ignored, leaving the current cut.
                if (Enum.IsDefined(typeof(ExpirationCut), ContractParameters.ExpirationCut))
                {
                    ExpirationCut = ContractParameters.ExpirationCut;
                }

                // The contract's expiry date goes into OrderExpiryDate, not OptionExpiryDate.
                if (parameters.IsExpiryDateValid)
                {
                    OrderExpiryDate = ContractParameters.ExpiryDate;
                }

                if (parameters.IsContractIdValid)
                {
                    // The options-board side falls back to None when the parameters carry no valid
                    // side.
                    OptionsBoardBuySell = parameters.IsBuySellValid ? parameters.BuySell : BuySellType.None;
                    // Depends on the mode chosen above: contract id, strategy and cash settlement
                    // are copied only in options-board mode.
                    if (ForexOptionModuleMode == ForexOptionModuleMode.OptionsBoard)
                    {
                        OptionContractId = parameters.ContractParameters[0].ContractId;
                        OptionStrategyType = parameters.ContractParameters[0].StrategyType;
                        CashSettled = parameters.ContractParameters[0].CashSettled;
                    }

                    // A present entry always sets the size. Text that parses to a positive number
                    // below double.MaxValue is used, e.g. "250000" gives 250000, while "0", "-5"
                    // or text that does not parse gives 0. Double.TryParse here uses the current
                    // culture.
                    if (parameters.HasParameter(OptionContractSizeParameter))
                    {
                        double tempSize;
                        if (Double.TryParse(parameters[OptionContractSizeParameter],
                                out tempSize)
                            && tempSize > 0 && tempSize < double.MaxValue)
                        {
                            OptionContractSize = tempSize;
                        }
                        else
                        {
                            OptionContractSize = 0;
                        }
                    }
                }
            }
            // Replaced on every import, so an import without the entry clears an earlier message
            // to whatever the indexer returns for a missing name.
            EditOrdersErrorMessage = parameters["ErrorMessage"];

            // Run last, after the other entries, and reads only the related-order entries.
            ImportRelatedOrders(parameters);
        }

        #endregion

        /// <summary>
        /// Delegates to TradeTicketResetParameters, which writes fields directly and raises no
        /// change notifications.
        /// </summary>
        protected override void DoResetParameters()
        {
            TradeTicketResetParameters();
        }

        /// <summary>
        /// Instrument and forward date must match. The other fields are compared only when the
        /// other object carries a value, so its empty account, non-positive or NaN amount, zero
        /// order id or None side act as "any". That makes the test one-sided: this OrderId 5
        /// against another's 0 is equal, but the reverse compares 0 with 5 and is not.
        /// </summary>
        protected override bool DoAreEqual(ModulePropertiesBase properties)
        {
            // Anything not of this class is never equal.
            TradeTicketModuleProperties castProperties = properties as TradeTicketModuleProperties;
            bool isEqual = castProperties != null && castProperties.Instrument == Instrument &&
                           castProperties.ForwardDate == ForwardDate;

            // Account text is compared through StringHelper.AreEqual only when the other side has
            // one.
            if (isEqual && !string.IsNullOrEmpty(castProperties.Account))
            {
                isEqual = StringHelper.AreEqual(castProperties.Account, Account);
            }

            if (isEqual && castProperties.Amount > 0.0)
            {
                // The amounts match when both are NaN, or when they are exactly equal. Because
                // NaN fails the positive check above, this branch only runs for a real amount on
                // the other side.
                isEqual = ((double.IsNaN(Amount) && double.IsNaN(castProperties.Amount)) || castProperties.Amount == Amount);
            }

            // Order id 0 on the other side matches any order id here.
            if (isEqual && castProperties.OrderId != 0)
            {
                isEqual = castProperties.OrderId == OrderId;
            }

            // Side None on the other side matches any side here.
            if (isEqual && castProperties.BuySellType != BuySellType.None)
            {
                isEqual = castProperties.BuySellType == BuySellType;
            }

            return isEqual;
        }

        /// <summary>
        /// A single flag, not a counter: several suspends are undone by one resume. Barrier setters
        /// and plain auto-properties are not affected.
        /// </summary>
        public void SuspendPropertySetters()
        {
            _areSettersSwitchedOn = false;
        }

        /// <summary>
        /// Turns the guarded setters back on; values assigned while suspended are not replayed.
        /// </summary>
        public void ResumePropertySetters()
        {
            _areSettersSwitchedOn = true;
        }

        /// <summary>
        /// Writes related-order adapter values into module parameters using the entry names
        /// ImportRelatedOrders reads. If several adapters are take-profit (or stop-loss) orders,
        /// the last one's values and active state win.
        /// </summary>
        public void PopulateModuleParameters(ModuleParameters mp, params IOpenOrderItemAdapter[] relatedOrders)
        {
            bool isTakeProfitOrderActive = false;
            bool isStopLossOrderActive = false;
            foreach (IOpenOrderItemAdapter oia in relatedOrders)
            {
                if (oia.Item.IsTakeProfitOrder)
                {
                    isTakeProfitOrderActive = oia.Active;

                    mp[TakeProfitOrderActive] = isTakeProfitOrderActive ? bool.TrueString : bool.FalseString;
                    // Prices are written with the invariant culture, so a decimal point is used
                    // whatever the user's locale.
                    mp["TakeProfitOrderPrice"] = oia.Price.ToString(CultureInfo.InvariantCulture);
                    // The format written comes from this object's LimitPriceFormat, not from the
                    // adapter.
                    mp[TakeProfitPriceFormat] = Enum.GetName(typeof(PriceValueFormat), LimitPriceFormat);
                }
                else if (oia.Item.IsStopLossOrder)
                {
                    isStopLossOrderActive = oia.Active;

                    mp[StopLossOrderActive] = isStopLossOrderActive ? bool.TrueString : bool.FalseString;
                    mp["StopLossOrderType"] = Enum.GetName(typeof(OrderType), oia.OrderType);
                    mp["StopLossOrderPrice"] = oia.Price.ToString(CultureInfo.InvariantCulture);
                    mp["StopLossTrailingStep"] = oia.TrailingStopPriceChangeThreshold.ToString(CultureInfo.InvariantCulture);
                    mp["StopLossTrailingStopDistance"] = oia.TrailingStopPriceDistance.ToString(CultureInfo.InvariantCulture);
                    mp["StopLossStopLimit"] = oia.StopLimitPrice.ToString(CultureInfo.InvariantCulture);
                    mp[StopLossPriceFormat] = Enum.GetName(typeof(PriceValueFormat), StopPriceFormat);
                }
            }

            // Mode reflects which kinds are active: take-profit active and stop-loss inactive
            // gives "TakeProfit", both give "TakeProfitStopLoss", and with neither active no Mode
            // entry is written.
            if (isTakeProfitOrderActive && isStopLossOrderActive)
            {
                mp["Mode"] = "TakeProfitStopLoss";
            }
            else if (isTakeProfitOrderActive)
            {
                mp["Mode"] = "TakeProfit";
            }
            else if (isStopLossOrderActive)
            {
                mp["Mode"] = "StopLoss";
            }
        }

        /// <summary>
        /// Copies the imported take-profit settings onto the adapter only when ImportRelatedOrders
        /// marked them active; a null adapter or inactive state leaves the adapter as it is.
        /// </summary>
        public void PopulateTakeProfitOrder(IOpenOrderItemAdapter item)
        {
            if (item == null)
            {
                return;
            }

            if (_limitActive)
            {
                item.Active = true;
                item.SetOrderType(_limitOrderType, true);
                item.SetPrice(_limitOrderPrice, true);
            }
        }

        /// <summary>
        /// Same rule for the stop-loss adapter: active, type and price are applied, then trailing
        /// distance, trailing step and stop-limit price, all from the last import.
        /// </summary>
        public void PopulateStopLossOrder(IOpenOrderItemAdapter item)
        {
            if (item == null)
            {
                return;
            }

            if (_stopActive)
            {
                item.Active = true;
                item.SetOrderType(_stopOrderType, true);
                item.SetPrice(_stopOrderPrice, true);
                item.SetTrailingStopPriceDistance(_stopTrailingStopDistance);
                item.SetTrailingStopPriceChangeThreshold(_stopTrailingStep);
                item.SetStopLimitPrice(_stopLimitPrice);
            }
        }

        /// <summary>
        /// Fills the related-order fields from parameters. A set active flag stays set until reset,
        /// and values whose validity flags are off keep what the fields held before.
        /// </summary>
        private void ImportRelatedOrders(ModuleParameters mp)
        {
            // Active when either the typed flag is set or the text entry equals "True", the form
            // PopulateModuleParameters writes.
            if (mp.TakeProfitOrderActive || mp[TakeProfitOrderActive] == bool.TrueString)
            {
                _limitActive = true;
                // Take-profit orders are always given the Limit type here.
                _limitOrderType = OrderType.Limit;
                if (mp.IsTakeProfitOrderPriceValid)
                {
                    _limitOrderPrice = mp.TakeProfitOrderPrice;
                    // Enum.TryParse sets the out field to the enum's default value when the text
                    // is missing or does not parse, so the default format is overwritten even on
                    // failure.
                    Enum.TryParse(mp[TakeProfitPriceFormat], out _defaultLimitFormat);
                }
            }

            if (mp.StopLossOrderActive || mp[StopLossOrderActive] == bool.TrueString)
            {
                _stopActive = true;
                // An invalid stop type keeps the type from the previous import, or the enum's
                // default on a new instance.
                if (mp.IsStopLossOrderTypeValid)
                {
                    _stopOrderType = mp.StopLossOrderType;
                }

                if (mp.IsStopLossOrderPriceValid)
                {
                    _stopOrderPrice = mp.StopLossOrderPrice;
                    Enum.TryParse(mp[StopLossPriceFormat], out _defaultStopFormat);
                }
                if(mp.IsStopLossTrailingStopPriceChangeThresholdValid)
                {
                    _stopTrailingStep = mp.StopLossTrailingStopPriceChangeThreshold;
                }
                if (mp.IsStopLossTrailingStopPriceDistanceValid)
                {
                    _stopTrailingStopDistance = mp.StopLossTrailingStopPriceDistance;
                }
                if (mp.IsStopLossStopLimitValid)
                {
                    _stopLimitPrice = mp.StopLossStopLimit;
                }
            }
        }

        /// <summary>
        /// Loads the ticket from an existing order through the property setters, so each value
        /// calls NotifyChange and is dropped while setters are suspended, except the plain
        /// auto-properties. A null order is ignored.
        /// </summary>
        public void ImportParameters(OrderInfo orderInfo)
        {
            if (orderInfo == null)
            {
                return;
            }
            OrderId = orderInfo.OrderId;
            // Set before the option test below, which reads ActualInstrumentType.
            ActualInstrumentType = orderInfo.Instrument.Type;
            Account = orderInfo.Account;
            ClientId = orderInfo.ClientId;
            AllocationKeyId = orderInfo.AllocationKeyId;
            BuySellType = orderInfo.BuySell;
            // The order's instrument is resolved through the shell rather than used directly.
            Instrument = _shell.Instruments.GetInstrument(orderInfo.Instrument);
            OrderType = orderInfo.OrderType;
            OrderDuration = orderInfo.OrderDuration.Duration;
            OrderExpiryDate = orderInfo.OrderExpiryDate;
            OpenCloseType = orderInfo.OpenCloseType;
            TrailingStep = orderInfo.TrailingStopPriceChangeThreshold;
            // Forex-option orders fill the options-board state and switch to the option view;
            // other orders only set the plain amount.
            if (Dalneza.Mits2.Communication.Clients.Instrument.IsForexOption(ActualInstrumentType))
            {
                if (orderInfo.Contract != null)
                {
                    ContractParameters = orderInfo.Contract;
                    if (Enum.IsDefined(typeof(ExpirationCut), ContractParameters.ExpirationCut))
                    {
                        ExpirationCut = ContractParameters.ExpirationCut;
                    }
                    OptionsBoardBuySell = orderInfo.BuySell;
                    OptionContractId = ContractParameters.ContractId;
                    OptionStrategyType = ContractParameters.StrategyType;
                    ForwardDate = ContractParameters.ForwardDate;
                    // Uses Instrument as it stands after the setter above, so with setters
                    // suspended this is the previously held instrument.
                    OptionType = ContractParameters.GetOptionType(Instrument.Type);
                    CashSettled = ContractParameters.CashSettled;
                }
                // The order amount becomes both the contract size and the option amount, and the
                // mode is switched to OptionsBoard even when the order has no contract.
                OptionContractSize = orderInfo.Amount;
                OptionAmount = orderInfo.Amount;
                ForexOptionModuleMode = ForexOptionModuleMode.OptionsBoard;
                SelectedView = "OptionView";
            }
            else
            {
                Amount = orderInfo.Amount;
            }
        }

        /// <summary>
        /// SafeInvoke is given the sender and empty event args.
        /// </summary>
        private void OnCommonPropertyChanged()
        {
            CommonVisualPropertyChanged.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Writes fields directly, without the setter guard or NotifyChange. Amounts and limits
        /// become NaN, panels take fixed visibility and collapse defaults, options-board state
        /// returns to Normal with no contract, and the related-order active flags are cleared.
        /// </summary>
        private void TradeTicketResetParameters()
        {
            _account = string.Empty;
            _clientId = 0;
            _instrument = null;
            _amount = double.NaN;
            _amountValue = double.NaN;
            _amountValueFormat = AmountInputFormat.Amount;
            _optionAmount = double.NaN;
            _buySellType = BuySellType.None;
            _openCloseType = OpenCloseType.None;
            _forwardDate = ForwardDate.Empty;
            _orderDuration = DurationType.Day;
            _orderDurationPeriod = DurationPeriod.DeadlineTime;
            _price = double.NaN;
            _orderType = OrderType.Market;
            _greekPresentation = GreekPresentation.Amount;
            _marketRatesCollapsed = true;
            _marketRatesVisible = true;
            _optionType = OptionType.None;
            _cashSettled = false;
            _marginPanelCollapsed = true;
            _marginPanelVisible = true;
            _marketDepthPanelVisible = true;
            _marketDepthPanelCollapsed = true;
            _marketRatesCollapsed = true;
            _marketRatesVisible = true;
            _relatedOrdersPanelCollapsed = false;
            _relatedOrdersPanelVisible = true;
            _aaopInfoPanelCollapsed = false;
            _informationPanelCollapsed = true;
            _greeksPanelCollapsed = true;
            // Join bid/offer is shown by default only under the Black theme.
            _showJoinBidOffer = ClientStation.Resources.ThemeStyle == ThemeStyle.Black;
            _selectedView = string.Empty;
            _optionExpiryDate = DateTime.MinValue;
            _orderExpiryDate = DateTime.MinValue;
            _trailingStep = double.NaN;
            _strategyName = string.Empty;
            _brokerName = string.Empty;
            _urgency = AlgorithmicOrderStrategyUrgency.Uncoached;
            _executionStyle = "NORMAL";
            _minimumVolume = double.NaN;
            _limitPrice = double.NaN;
            _minimumQuantity = double.NaN;
            _volumeLimit = double.NaN;
            _volumeReference = VolumeReference.Adv60;
            _darkPostingStrategy = DarkPostingStrategy.None;
            // Only the time of day of these defaults, 10:00 and 16:00, differs; the date part is
            // the same fixed value in both.
            _startTime = new DateTime(1977, 5, 7, 10, 0, 0);
            _endTime = new DateTime(1977, 5, 7, 16, 0, 0);
            _useDefaultEndTime = true;
            _useDefaultStartTime = true;
            // New empty lists, so export then writes empty name arrays instead of skipping the
            // keys.
            _excludedAuctions = new List<AlgorithmicOrderStrategyExcludedAuction>();
            _includedAuctions = string.Empty;
            _useIncludedAuctions = false;
            _useTargetSchedule = false;
            _displayQuantityChecked = false;
            _displayQuantityMode = DisplayQuantityMode.Shares;
            _displayQuantityShares = double.NaN;
            _displayQuantityAverageDepth = double.NaN;
            _iWouldLevel = double.NaN;
            _useDarkBlockCross = false;
            _useDarkBlockPosting = false;
            _darkBlockLimitPrice = double.NaN;
            _nighthawkAllocationRate = double.NaN;
            _enabledParameters = new List<AlgorithmicOrderMetaParameter>();
            _timeConfigurationPanelCollapsed = false;
            _darkBlockPostingPanelCollapsed = false;
            _displayQuantityPanelCollapsed = false;

            _orderId = 0;
            _allocationKeyId = 0;
            _allocationPositionBuildUp = false;
            _allocationKeyAuto = false;

            // Cleared together with the mode being set to Normal, which keeps export from reading
            // a null contract in options-board mode.
            ContractParameters = null;
            ActualInstrumentType = InstrumentTypes.Unknown;
            ForexOptionModuleMode = ForexOptionModuleMode.Normal;
            OptionsBoardBuySell = BuySellType.None;
            OptionContractSize = double.NaN;
            OptionContractId = 0;
            OptionStrategyType = ForexOptionStrategyTypes.Unknown;
            ExpirationCut = ExpirationCut.None;
            // No slippage choice, pips format and no value.
            _useMaxSlippage = null;
            _maxSlippageFormat = DistanceFormat.Pips;
            _maxSlippageValue = double.NaN;
            // Only the active flags are cleared; the stored related-order prices and types remain
            // until the next import overwrites them.
            _limitActive = false;
            _stopActive = false;
        }
    }
}
