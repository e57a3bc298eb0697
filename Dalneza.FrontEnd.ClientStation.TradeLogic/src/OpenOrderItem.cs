/*
 * Keeps the editable state of one order leg inside a parent order trade logic and exposes it as
 * change-notifying properties. The leg can be primary, take-profit, stop-loss or secondary OCO.
 * Working values live in an OrderParameters copy (_current) that is compared against the optional
 * server-side OrderInfo (_original). Amounts go through a nested AmountInfo helper, and prices are
 * held both as an absolute Price and as a format-dependent PriceValue that are converted into each
 * other. Supported order types, durations, price formats and amount formats are recomputed from
 * the parent and narrowed by the leg's role. A BeginChanges/EndChanges counter queues
 * property-changed, validation, conversion and user-message notifications, and the outermost
 * EndChanges fires them once each.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using MitsOrderType = Dalneza.Mits2.Communication.OrderType;
using OrderType = Dalneza.Mits2.Communication.OrderType;

namespace Dalneza.FrontEnd.ClientStation
{
  /// <summary>
  /// Abstract base for an order leg. It implements ISupportInitialize by mapping BeginInit and
  /// EndInit onto the same deferral counter used by BeginChanges and EndChanges, so a bulk
  /// initialisation raises its notifications only once, at the end.
  /// </summary>
  public abstract class OpenOrderItem : NotifyPropertyChangedBase, IOpenOrderItem, IValidator, ISupportInitialize
  {
    #region propertynames

    /// <summary>
    /// Names passed to OnPropertyChanged. AmountInfo.Order_PropertyChanged compares incoming names
    /// against PropertyNamePrice and PropertyNamePriceValidity, so changing those two strings
    /// changes which events it reacts to.
    /// </summary>
    public const string PropertyNameActive                              = "Active";
    public const string PropertyNameSupportedOrderTypes                 = "SupportedOrderTypes";
    public const string PropertyNameSupportedAmountValueFormats         = "SupportedAmountValueFormats";
    public const string PropertyNameSupportedPriceValueFormats          = "SupportedPriceValueFormats";
    public const string PropertyNameAmount                              = "Amount";
    public const string PropertyNameAmountValue                         = "AmountValue";
    public const string PropertyNameAmountValueFormat                   = "AmountValueFormat";
    public const string PropertyNameBuySell                             = "BuySell";
    public const string PropertyNameOpenClose                           = "OpenClose";
    public const string PropertyNameOrderType                           = "OrderType";
    public const string PropertyNameOrderDuration                       = "OrderDuration";
    public const string PropertyNamePriceValueFormat                    = "PriceValueFormat";
    public const string PropertyNamePriceValue                          = "PriceValue";
    public const string PropertyNamePrice                               = "Price";
    public const string PropertyNamePriceLevel2                         = "PriceLevel2";
    public const string PropertyNameTrailingStopPriceDistance           = "TrailingStopPriceDistance";
    public const string PropertyNameTrailingStopPriceChangeThreshold    = "TrailingStopPriceChangeThreshold";
    public const string PropertyNameTrailingStopMode                    = "TrailingStopMode";
    public const string PropertyNamePriceIncrement                      = "PriceIncrementProperty";
    public const string PropertyNamePriceEnabled                        = "PriceEnabled";
    public const string PropertyNameLimitPriceEnabled                   = "LimitPriceEnabled";                    
    public const string PropertyNamePriceValidity                       = "PriceValidity";
    public const string PropertyNameTotalOrNomialValue                  = "TotalOrNomialValue";

    #endregion

    #region private members

    private OpenOrderItemState _state;
    private bool _priceEnabled = true;
    private bool _active;

    /// <summary>
    /// Info items start out unknown or NaN, and ResetInfoItems writes these same values back
    /// directly.
    /// </summary>
    private PriceValidity                            _priceValidity              = PriceValidity.Unknown;
    private double                                   _cost                       = double.NaN;
    private double                                   _totalOrNominalValue        = double.NaN;
    /// <summary>
    /// Starts as the shared static default strategy. SetPriceValueFormatUpdateStrategy(null)
    /// returns to it, so this field is never left null through that method.
    /// </summary>
    private IPriceValueFormatStrategy                _priceValueFormatStrategy   = s_defaultPriceValueFormatUpdateStrategy;

    /// <summary>
    /// Records whether Price or PriceValue was last assigned through its public setter.
    /// UpdatePriceAndPriceValue reads it after a format switch to decide which of the two values is
    /// recomputed from the other. It is None until either setter is used, and while it is None a
    /// format switch converts nothing.
    /// </summary>
    private ActivePriceProperty _activePriceProperty = ActivePriceProperty.None;

    private double _priceValue;
    private PriceValueFormat _priceValueFormat         = PriceValueFormat.Absolute;
    /// <summary>
    /// The format that was in effect before the latest switch. PriceValue still holds a number in
    /// this old format when UpdatePriceAndPriceValue turns it back into an absolute price.
    /// </summary>
    private PriceValueFormat _priceValueFormatPrevious = PriceValueFormat.Absolute;

    PriceValueFormat[]       _supportedPriceValueFormats = new PriceValueFormat[0];

    private bool _isPriceSetByUser;
    private bool _isPriceValueFormatSetByUser;
    private bool _limitPriceEnabled;

    private readonly IProvideDefaultAmounts _defaultAmountProvider;
    private AmountInfo _amountInfo;
    /// <summary>
    /// Working copy of the order parameters, edited by the property setters. Update and
    /// AdjustOrderParametersForTrade replace the whole object.
    /// </summary>
    private OrderParameters _current;
    /// <summary>
    /// Server-side order this item edits. It is null for a new order, and OrderStatus,
    /// AllocationKeyId, PositionBuildUp and CorrelationType are derived from that.
    /// </summary>
    private OrderInfo _original;
    private AmountInputFormat[] _supportedAmountValueFormats = s_defaultAmountValueFormats;
    /// <summary>
    /// Optional extra restriction on order types. Null means no filter is applied in
    /// UpdateSupportedOrderTypes.
    /// </summary>
    private OrderType[] _supportedOrderTypesFilter;
    /// <summary>
    /// Cached result of UpdateSupportedOrderTypes. The SupportedOrderTypes getter recomputes it
    /// when it is null, empty or starts with Unknown.
    /// </summary>
    private OrderType[] _supportedOrderTypes;
    /// <summary>
    /// The default order type computed at the moment OrderType was last changed.
    /// AdjustOrderTypeOnSupportedOrderTypesChenged uses it to tell whether the current type is
    /// still just the old default, in which case it should follow a new default.
    /// </summary>
    private OrderType _prevDefaultltStopOrderType;

    /// <summary>
    /// Deferral state. Property names are queued without duplicates, user messages are keyed so
    /// repeats collapse, and the three flags each mark one kind of work to run when the outermost
    /// EndChanges brings the counter to zero.
    /// </summary>
    private readonly List<string>                   _deferredPropertyChangedNotifications = new List<string>();
    private readonly Dictionary<string, MessageEventArgs> _deferredUserMessageNotifications     = new Dictionary<string, MessageEventArgs>();
    private int                                     _deferChanges;
    private bool                                    _validationResultChangedDeferred;
    private bool                                    _validationNeededDeferred;
    private bool                                    _convertValuesDeferred;
    private TrailingStopMode _trailingStopMode;
    private double           _priceIncrement;
    /// <summary>
    /// Null until SetValidationResult is called; the ValidationResult getter substitutes
    /// ValidationResult.Empty.
    /// </summary>
    private ValidationResult _validationResult;

    #endregion

    /// <summary>
    /// Builds a new, inactive order. Parent must be assigned before CreateAmountInfo, because
    /// AmountInfo's constructor reads Parent.TradeLogic and Parent.OrderPrimary. A null parent
    /// throws ArgumentNullException.
    /// </summary>
    protected OpenOrderItem(IOrderTradeLogic parent)
    {
      if (parent == null)
        throw new ArgumentNullException("parent");

      Parent = parent;

      _defaultAmountProvider = new ProvideDefaultAmounts();

      _current = new OrderParameters();
      CreateAmountInfo(_current.Amount);
      // Puts the price fields to -double.Epsilon. That value is below zero but not equal to zero,
      // so an unset price is kept apart from an explicit 0.
      ResetPriceParameters(_current);
      // _active already starts false, so the setter's change check makes this assignment raise
      // nothing.
      Active = false;
      // Assigned to the field rather than the property, so no TrailingStopMode notification is
      // raised during construction.
      _trailingStopMode = TrailingStopMode.DistanceOnly;
    }

    /// <summary>
    /// Builds an item for an existing order by copying its parameters. original is dereferenced
    /// here, so a null original throws NullReferenceException rather than ArgumentNullException.
    /// </summary>
    protected OpenOrderItem(IOrderTradeLogic parent, OrderInfo original)
    {
      if (parent == null)
        throw new ArgumentNullException("parent");

      Parent       = parent;
      _defaultAmountProvider = new ProvideDefaultAmounts();
      _original    = original;
      _current     = new OrderParameters(original.OrderParameters);

      CreateAmountInfo(_current.Amount);
      // Runs while _active is still false. Because of that, the "Active && !IsPriceSetByUser"
      // branch in OnOrderTypeChanged does not reset the copied price; it only derives
      // PriceEnabled, LimitPriceEnabled and the trailing defaults.
      OnOrderTypeChanged();

      Active = true;
    }

    #region events

    public event EventHandler DataRefresh;
    public event EventHandler ValidationResultChanged;
    public event EventHandler ValidationNeeded;
    #endregion 

    #region public properties

    /// <summary>
    /// AmountInfo of each secondary leg listens for this property on the primary order and
    /// recalculates amounts when it changes to Valid.
    /// </summary>
    public PriceValidity PriceValidity
    {
      get { return _priceValidity; }
      set
      {
        if (_priceValidity != value)
        {
          _priceValidity = value;
          OnPropertyChanged(PropertyNamePriceValidity);
        }
      }
    }

    /// <summary>
    /// Plain storage with no change notification. GetOrderTradeInfo copies it out.
    /// </summary>
    public double Cost
    {
      get { return _cost; }
      set { _cost = value; }
    }

    public double TotalOrNominalValue
    {
      get { return _totalOrNominalValue; }
      set
      {
        // NaN never equals itself, so assigning NaN while the field already holds NaN still raises
        // the notification.
        if (_totalOrNominalValue != value)
        {
          _totalOrNominalValue = value;
          OnPropertyChanged(PropertyNameTotalOrNomialValue);
        }
      }
    }

    /// <summary>
    /// Gets all the supported <see cref="PriceValueFormat"/> for this order.
    /// </summary>
    public PriceValueFormat[] SupportedPriceValueFormats
    {
      get
      {
        // Returns a copy so callers cannot change the cached array in place.
        return (PriceValueFormat[])_supportedPriceValueFormats.Clone();
      }

      // Runs inside a deferral so the format notification and any price conversion caused by the
      // correction below are raised together.
      private set
      {
        BeginChanges();

        try
        {
          if (!_supportedPriceValueFormats.ArrayEquals(value))
          {
            _supportedPriceValueFormats = value;
            OnPropertyChanged(PropertyNameSupportedPriceValueFormats);
          }

          // Correction will happen even if array is the same.
          if (_priceValueFormatStrategy.IsSupportedPriceValueFormat(this, PriceValueFormat) == false)
          {
            // Takes the first supported format as a fallback. For example, with supported formats
            // {Absolute, PriceDistance} and current Percentile, the format becomes Absolute. An
            // empty list yields the enum's default value, and DoSetPriceValueFormat still rejects
            // any value the strategy does not support.
            PriceValueFormat = SupportedPriceValueFormats.FirstOrDefault();
          }
        }
        finally
        {
          EndChanges(suppressProperyChangeNotification: false);
        }
      }
    }

    /// <summary>
    /// Lets the current strategy compute the list from the parent and this item. The private setter
    /// then corrects PriceValueFormat if needed.
    /// </summary>
    public void UpdateSupportedPriceValueFormats()
    {
        SupportedPriceValueFormats = _priceValueFormatStrategy.GetSupportedPriceValueFormats(Parent, this);
    }

    /// <summary>
    /// Sets the given amount (an amount value, e.g. notional, number of contracts) with the given amount value format.
    /// </summary>
    /// <remarks>If the value containing combination is not supported, then none of the values will be set.</remarks>
    public void SetAmount(double amountValue, AmountInputFormat amountValueFormat)
    {
      // Value and format are set inside one deferral, so AmountInfo's conversion and the Amount
      // notifications run once, in EndChanges, after both are in place. Support is checked on
      // Parent, not on this item's SupportedAmountValueFormats; a null Parent or an unsupported
      // format changes nothing.
      BeginChanges();
      try
      {
        if (Parent != null && Parent.IsSupportedAmountValueFormat(amountValueFormat))
        {
          AmountValue = amountValue;
          AmountValueFormat = amountValueFormat;
        }
      }
      finally
      {
        EndChanges(false);
      }
    }

    #endregion

    /// <summary>
    /// When true, OnValidationNeeded swallows the ValidationNeeded event; Update copies this flag
    /// from the other item.
    /// </summary>
    public bool IsPosition
    {
      get;

      set;
    }

    /// <summary>Return the supported buy/sell types.</summary>
    public virtual OrderBuySellType[] SupportedBuySell
    {
      get { return s_defaultSupportedBuySell; }
    }

    /// <summary>
    /// Gets all the supported <see cref="OrderType"/> for this order.
    /// </summary>
    public OrderType[] SupportedOrderTypes
    {
      // Reading this property can recompute the cache through UpdateSupportedOrderTypes. That may
      // raise notifications and change OrderType as a side effect. IsSupportedOrderType and
      // OrderTypeEnabled both go through this getter.
      get
      {
        if (_supportedOrderTypes == null || _supportedOrderTypes.Length == 0 || _supportedOrderTypes[0] == MitsOrderType.Unknown)
        {
          UpdateSupportedOrderTypes();
        }

        if (_supportedOrderTypes == null)
        {
          return TradeLogic.EmptyOrderTypes;
        }

        return (OrderType[])_supportedOrderTypes.Clone();
      }
    }

    /// <summary>
    /// Sets a custom order type filter. Passing null restores the default filter.
    /// </summary>
    public void SetSupportedOrderTypeFilter(OrderType[] orderTypesFilter)
    {
      // The cache is recomputed only when the filter actually differs from the stored one.
      if (!_supportedOrderTypesFilter.ArrayEquals(orderTypesFilter))
      {
        _supportedOrderTypesFilter = orderTypesFilter;
        UpdateSupportedOrderTypes();
      }
    }

    public void SetPriceValueFormatUpdateStrategy(IPriceValueFormatStrategy strategy)
    {
      _priceValueFormatStrategy = strategy ?? s_defaultPriceValueFormatUpdateStrategy;
    }

    /// <summary>
    /// The order matters: the cache is stored before AdjustOrderTypeOnSupportedOrderTypesChenged
    /// runs, because that method checks OrderType against _supportedOrderTypes. Nothing happens
    /// when the array is equal to the cached one.
    /// </summary>
    protected virtual void SetSupportedOrderTypes(OrderType[] orderTypes)
    {
      if (!_supportedOrderTypes.ArrayEquals(orderTypes))
      {
        _supportedOrderTypes = orderTypes;
        OnPropertyChanged(PropertyNameSupportedOrderTypes);
        AdjustOrderTypeOnSupportedOrderTypesChenged();
      }
    }
    /// <summary>
    /// Picks a duration for the current settings from the supported list. These assignments go
    /// through CurrentOrderDuration, so they raise no OrderDuration notification.
    /// </summary>
    public void UpdateSupportedOrderDurations(DurationType[] supportedOrderDurations)
    {
      // With no supported durations, the item falls back to DurationType.None.
      if (supportedOrderDurations == null || supportedOrderDurations.Length == 0)
      {
        CurrentOrderDuration = new OrderDuration(DurationType.None);
        return;
      }

      // Replaced when the current duration is unsupported, or when this is a new order (OrderId 0)
      // whose duration the user did not choose, so defaults follow instrument and account changes.
      if (!supportedOrderDurations.Contains(_current.OrderDuration.Duration) || // if current duration-type is not supported
          (!IsOrderDurationSetByUser && _current.OrderId == 0)) // or the current order duration-type is not set by the user
      {
        DurationType defaultDuration = GetDefaultDurationTypeForCurrentOrderSettings();

        // The preferred default is used when it is offered, else the first entry. For example, a
        // limit order prefers GoodTillCancel; with supported {DayOrder, GoodTillCustom} it gets
        // DayOrder.
        DurationType customDurationType = supportedOrderDurations.Contains(defaultDuration)
          ? defaultDuration
          : supportedOrderDurations.First();

        // A custom duration gets the daily period end date as its expiry when one is known,
        // otherwise it is created without an expiry.
        if (customDurationType == DurationType.GoodTillCustom && SupportedOrderDurationPeriodEndDates.ContainsKey(DurationPeriod.Daily))
        {
          CurrentOrderDuration = new OrderDuration(
            DurationType.GoodTillCustom,
            SupportedOrderDurationPeriodEndDates[DurationPeriod.Daily],
            DurationPeriod.Daily);
        }
        else
        {
          CurrentOrderDuration = new OrderDuration(customDurationType);
        }

        return;
      }
      // The current duration is kept but clamped. A custom expiry later than the daily period end
      // date is replaced by that end date. A MinValue end date means none is known, and no
      // clamping happens.
      if (_current.OrderDuration.Duration == DurationType.GoodTillCustom && SupportedOrderDurationPeriodEndDates.ContainsKey(DurationPeriod.Daily))
      {
        if (SupportedOrderDurationPeriodEndDates[DurationPeriod.Daily].Date != DateTime.MinValue)
        {
          if (_current.OrderDuration.ExpiryDate.Date > SupportedOrderDurationPeriodEndDates[DurationPeriod.Daily].Date)
          {
            CurrentOrderDuration = new OrderDuration(
              DurationType.GoodTillCustom,
              SupportedOrderDurationPeriodEndDates[DurationPeriod.Daily],
              DurationPeriod.Daily);
          }
        }
      }
    }

    /// <summary>
    /// Parent is dereferenced without a null check. Without a TradeLogic the list becomes empty,
    /// which then forces OrderType to the role's default.
    /// </summary>
    protected void UpdateSupportedOrderTypes()
    {
      if (Parent.TradeLogic != null)
        UpdateSupportedOrderTypes(Parent.SupportedOrderTypes);
      else
        UpdateSupportedOrderTypes(TradeLogic.EmptyOrderTypes);
    }

    /// <summary>
    /// Narrows the parent's order types to those valid for this leg's role. It starts from an empty
    /// result, so null or empty input yields no supported types. Inside the deferral,
    /// SetSupportedOrderTypes may change OrderType, and the notifications for that are raised
    /// together at EndChanges.
    /// </summary>
    public void UpdateSupportedOrderTypes(OrderType[] supportedOrderTypes)
    {
      OrderType[] orderTypes = TradeLogic.EmptyOrderTypes;
      BeginChanges();

      try
      {
        if (supportedOrderTypes != null && supportedOrderTypes.Length > 0)
        {
          if (_original != null)
          {
            // An existing stop order without an external status may still switch between its base
            // stop type and the trailing variant of it. Any other existing order is locked to its
            // own type.
            if (TradeHelper.IsStopOrder(_original.OrderType) && _original.ExternalStatus == ExternalOrderStatus.None)
            {
              MitsOrderType expectedType = TradeHelper.BaseStopOrderType(_original.OrderType);
              // Adds the Trailing flag to the base stop type, combining the two with a bitwise OR.
              MitsOrderType trailingStopType = expectedType | MitsOrderType.Trailing;
              supportedOrderTypes = supportedOrderTypes.Intersection(new[] { expectedType, trailingStopType });
            }
            else
            {
              supportedOrderTypes = new[] { _original.OrderType };
            }
          }

          // For the primary leg: Market is removed while an active OCO leg exists, and every
          // trailing stop type is removed while an active take-profit or stop-loss leg exists.
          if (IsPrimaryOrder)
          {
            orderTypes = supportedOrderTypes;

            if (_supportedOrderTypesFilter != null)
              orderTypes = orderTypes.Intersection(_supportedOrderTypesFilter);

            if (Parent.OrderSecondaryOco != null && Parent.OrderSecondaryOco.Active)
              orderTypes = orderTypes.Subtraction(new[] { OrderType.Market });

            if ((Parent.OrderSecondaryTakeProfit != null && Parent.OrderSecondaryTakeProfit.Active) || (Parent.OrderSecondaryStopLoss != null && Parent.OrderSecondaryStopLoss.Active))
            {
              orderTypes = orderTypes.Subtraction(orderTypes.Where(TradeHelper.IsTrailingStopOrder).ToArray());
            }
          }
          else if (IsTakeProfitOrder)
          {
            // The take-profit leg only ever offers Limit. It is not intersected with the parent's
            // list, only with the custom filter, so a filter without Limit leaves it empty.
            orderTypes = new[] { MitsOrderType.Limit };

            if (_supportedOrderTypesFilter != null)
              orderTypes = orderTypes.Intersection(_supportedOrderTypesFilter);
          }
          else if (IsStopLossOrder)
          {
            orderTypes = supportedOrderTypes.Intersection(TradeHelper.StopOrderTypes);

            if (_supportedOrderTypesFilter != null)
              orderTypes = orderTypes.Intersection(_supportedOrderTypesFilter);
          }
          else if (IsSecondaryOcoOrder)
          {
            // The OCO leg takes the side opposite the primary. A stop primary pairs with a Limit,
            // and any other primary pairs with the stop types the parent supports.
            if (Parent.OrderPrimary != null && TradeHelper.IsStopOrder(Parent.OrderPrimary.OrderType))
            {
              orderTypes = new[] { MitsOrderType.Limit };

              if (_supportedOrderTypesFilter != null)
                orderTypes = orderTypes.Intersection(_supportedOrderTypesFilter);
            }
            else
            {
              orderTypes = supportedOrderTypes.Intersection(TradeHelper.StopOrderTypes);

              if (_supportedOrderTypesFilter != null)
                orderTypes = orderTypes.Intersection(_supportedOrderTypesFilter);
            }
          }
          else
          {
            // An item whose role is None, for example because Parent is not an OrderTradeLogic,
            // gets no order types.
            orderTypes = TradeLogic.EmptyOrderTypes;
          }
        }

        // Called even for an empty result so the cache and OrderType are corrected in that case
        // too.
        SetSupportedOrderTypes(orderTypes);
      }
      finally
      {
        EndChanges(suppressProperyChangeNotification : false);
      }
    }

    /// <summary>
    /// Corrects OrderType after the supported list changes, in three steps. First, if the type
    /// still equals the previous default and the default moved, it follows the new default. Second,
    /// a new order whose type was not chosen by the user is mapped to match BuySell. Third, a type
    /// still not supported becomes the default, and prices are reset unless the user set them. The
    /// OrderType setter clears IsOrderTypeSetByUser, so if step one fires, step two also runs.
    /// </summary>
    protected virtual void AdjustOrderTypeOnSupportedOrderTypesChenged()
    {
      OrderType defaultType = GetDefaultOrderType();
      if (OrderType == _prevDefaultltStopOrderType &&
        _prevDefaultltStopOrderType != defaultType)
      {
        OrderType = defaultType;
      }

      if (!IsOrderTypeSetByUser &&
        OrderId == 0)
      {
        OrderType = TradeHelper.MapOrderTypeToMatchBuySell(OrderType, BuySell);
      }

      if (!_supportedOrderTypes.Contains(OrderType))
      {
        OrderType = defaultType;
        if (_current != null && !IsPriceSetByUser)
        {
          ResetPriceParameters(_current);
        }
      }
    }

    /// <summary>
    /// Default type per role. The primary leg takes the first supported type, or
    /// TradeLogic.OrderType when none are supported. The take-profit leg and an OCO leg against a
    /// stop primary take the first supported type. The stop-loss leg and any other OCO leg take a
    /// stop type. Anything else, or an empty list, gives Unknown.
    /// </summary>
    private OrderType GetDefaultOrderType()
    {
      if (IsPrimaryOrder)
      {
        if (_supportedOrderTypes != null && _supportedOrderTypes.Length > 0)
        {
          return _supportedOrderTypes[0];
        }
        else if (Parent.TradeLogic != null)
        {
          return Parent.TradeLogic.OrderType;
        }
      }
      else if (IsTakeProfitOrder ||
        (IsSecondaryOcoOrder && Parent.OrderPrimary != null && TradeHelper.IsStopOrder(Parent.OrderPrimary.OrderType)))
      {
        if (_supportedOrderTypes != null && _supportedOrderTypes.Length > 0)
        {
          return _supportedOrderTypes[0];
        }
      }
      else if (IsStopLossOrder ||
        (IsSecondaryOcoOrder && Parent.OrderPrimary != null && !TradeHelper.IsStopOrder(Parent.OrderPrimary.OrderType)))
      {
        if (_supportedOrderTypes != null && _supportedOrderTypes.Length > 0)
        {
          // The instrument's configured default stop type for the current side wins when this leg
          // supports it.
          if (ClientStation.Shell.Instruments != null &&
            Parent.Instrument != null)
          {
            OrderType instrumentDefaultStopType
              = ClientStation.Shell.Instruments.GetPriceDistanceData(Parent.Instrument).DefaultStopType(BuySell);
            if (IsSupportedOrderType(instrumentDefaultStopType))
            {
              return instrumentDefaultStopType;
            }
          }

          // Next, the first supported stop type is mapped to the current BuySell side and used if
          // supported.
          OrderType directionBasedDefaultStopType
            = TradeHelper.MapOrderTypeToMatchBuySell(_supportedOrderTypes[0], BuySell);
          if (IsSupportedOrderType(directionBasedDefaultStopType))
          {
            return directionBasedDefaultStopType;
          }

          // otherwise, fall back to the first supported type

          return _supportedOrderTypes[0];
        }
      }

      return OrderType.Unknown;
    }

    /// <summary>
    /// Gets all the supported <see cref="AmountInputFormat"/> for this order.
    /// </summary>
    public AmountInputFormat[] SupportedAmountValueFormats
    {
      get
      {
        return (AmountInputFormat[])_supportedAmountValueFormats.Clone();
      }

      // The amount format is forced back to NumberOfContracts before the new list is stored, when
      // the current format is not in it. A null list skips that correction.
      private set
      {
        BeginChanges();

        try
        {
          if (value != null && !value.Contains(AmountValueFormat))
            AmountValueFormat = AmountInputFormat.NumberOfContracts;

          if (!_supportedAmountValueFormats.ArrayEquals(value))
          {
            _supportedAmountValueFormats = value;
            OnPropertyChanged(PropertyNameSupportedAmountValueFormats);
          }
        }
        finally
        {
          EndChanges(suppressProperyChangeNotification: false);
        }
      }
    }

    public void UpdateSupportedAmountValueFormats()
    {
      SupportedAmountValueFormats = Parent.SupportedAmountValueFormats;
    }

    public bool IsSupportedOrderType(OrderType orderType)
    {
      return SupportedOrderTypes.Contains(orderType);
    }

    /// <summary>
    /// The four role flags come from ItemType, which asks the parent on every read. When the parent
    /// is not an OrderTradeLogic they are all false.
    /// </summary>
    public bool IsPrimaryOrder
    {
      get { return ItemType == OrderItemType.Primary; }
    }

    public bool IsStopLossOrder
    {
      get { return ItemType == OrderItemType.SecondaryStopLoss; }
    }

    public bool IsTakeProfitOrder
    {
      get { return ItemType == OrderItemType.SecondaryTakeProfit; }
    }

    public bool IsSecondaryOcoOrder
    {
      get { return ItemType == OrderItemType.SecondaryOco; }
    }

    public bool PriceEnabled
    {
      get
      {
        return _priceEnabled;
      }
      // Private. OnOrderTypeChanged drives it, with false for market orders.
      private set
      {
        if (_priceEnabled != value)
        {
          _priceEnabled = value;
          OnPriceEnabledChanged();
        }
      }
    }

    public bool IsPriceSetByUser
    {
      // Also reads true when the user picked a price format and that format is Absolute. The
      // setter only writes the first flag, so assigning false can still read back true in that
      // case.
      get { return _isPriceSetByUser || (_isPriceValueFormatSetByUser && PriceValueFormat == PriceValueFormat.Absolute); }
      set { _isPriceSetByUser = value; }
    }

    public bool LimitPriceEnabled
    {
      get
      {
        return _limitPriceEnabled;
      }
      // Private. It is true only for StopLimit and trailing StopLimit, as set by
      // OnOrderTypeChanged and ResetOrderItem.
      private set
      {
        if (_limitPriceEnabled != value)
        {
          _limitPriceEnabled = value;
          OnLimitPriceEnabledChanged();
        }
      }
    }

    /// <summary>
    /// Only the primary leg of a new order may change side. An existing order, where _original is
    /// set, locks it.
    /// </summary>
    public bool BuySellEnabled
    {
      get
      {
        bool enabled = IsPrimaryOrder;

        // not allowed to modify buySell for workingOrder
        if (OrderStatus == OrderStatus.ExistingOrder) // OrderId > 0
          enabled = false;

        return enabled;
      }
    }

    public bool OrderTypeEnabled
    {
      // Through the SupportedOrderTypes getter, so reading this may trigger a recompute.
      get { return SupportedOrderTypes.Length > 1; }
    }

    /// <summary>
    /// Cleared by the OrderType setter and set by SetOrderType. OnOrderTypeChanged and
    /// AdjustOrderTypeOnSupportedOrderTypesChenged read it to decide whether defaults may overwrite
    /// the type or duration.
    /// </summary>
    public bool IsOrderTypeSetByUser { get; set; }

    public bool IsOrderDurationSetByUser { get; set; }

    public bool OrderDurationEnabled
    {
      get { return true; }
    }

    /// <summary>
    /// 0 marks a new order in AdjustOrderTypeOnSupportedOrderTypesChenged and
    /// UpdateSupportedOrderDurations. OrderStatus, however, looks at _original, not at this value.
    /// </summary>
    public int OrderId
    {
      get
      {
        return _current.OrderId;
      }

      set
      {
        _current.OrderId = value;
      }
    }

    public OrderStatus OrderStatus
    {
      get
      {
        return _original == null ? OrderStatus.NewOrder : OrderStatus.ExistingOrder;
      }
    }

    /// <summary>
    /// Recomputed from the parent on every read rather than cached, so the role follows the
    /// parent's current arrangement of legs.
    /// </summary>
    public OrderItemType ItemType
    {
      get
      {
        var parentLogic = Parent as OrderTradeLogic;
        return parentLogic == null ? OrderItemType.None : parentLogic.GetItemType(this);
      }
    }

    public OpenOrderItemState State
    {
      get
      {
        return _state;
      }

      set
      {
        _state = value;
      }
    }

    public OpenOrderRelation OrderRelation
    {
      get
      {
        return _current.OrderRelation;
      }

      set
      {
        _current.OrderRelation = value;
      }
    }

    /// <summary>
    /// Reads false when this order closes a position (RelatedPositionId not 0) as a new order while
    /// the parent is in intraday netting mode, even after Active was set to true. The setter
    /// compares and stores only the raw _active flag.
    /// </summary>
    public bool Active
    {
      get
      {
        return ((RelatedPositionId == 0) || (Parent == null) || !Parent.IsOwnerInIntradayNettingMode || (OrderStatus == OrderStatus.ExistingOrder)) && _active;
      }

      set
      {
        if (_active != value)
        {
          _active = value;
          OnActiveChanged();
        }
      }
    }

    /// <summary>
    /// Marks Price as the value last entered, so a later format switch recomputes PriceValue from
    /// it. The new price is also converted into PriceValue in the current format.
    /// </summary>
    public double Price
    {
      get
      {
        return _current.OrderPrice;
      }

      set
      {
        _activePriceProperty = ActivePriceProperty.Price;
        DoSetPrice(value, convert: true);
      }
    }

    /// <summary>
    /// Marks PriceValue as the value last entered, and converts it into an absolute Price using the
    /// base price, the order type and the side.
    /// </summary>
    public double PriceValue
    {
      get
      {
        return _priceValue;
      }

      set
      {
        _activePriceProperty = ActivePriceProperty.PriceValue;
        DoSetPriceValue(value, convert: true);
      }
    }

    public PriceValueFormat PriceValueFormat
    {
      get
      {
        return _priceValueFormat;
      }

      set
      {
        // Goes through DoSetPriceValueFormat with isSetByUser false. Assigning here clears the
        // user flag whenever the format actually changes.
        DoSetPriceValueFormat(value, isSetByUser: false);
      }
    }

    /// <summary>
    /// Upper limit for PriceValue in the current format, based on the primary order's side. It is
    /// NaN when there is no primary order.
    /// </summary>
    public double PriceValueMaximum
    {
      get
      {
        if (Parent.OrderPrimary != null)
        {
          return PriceValueFormatHelper.GetMaximum(
            Parent.Instrument,
            GetBasePrice(),
            PriceValueFormat,
            TradeHelper.IsStopOrder(OrderType),
            Parent.OrderPrimary.BuySell == BuySellType.Buy);
        }
        else
        {
          return double.NaN;
        }
      }
    }

    public double PriceLevel2
    {
      get
      {
        return _current.PriceLevel2;
      }

      set
      {
        // MathHelper.DoublesDiffer decides equality, so a value it treats as the same raises
        // nothing.
        if (MathHelper.DoublesDiffer(_current.PriceLevel2, value))
        {
          _current.PriceLevel2 = value;
          OnStopLimitPriceChanged();
        }
      }
    }

    public double TrailingStopPriceDistance
    {
      get
      {
        return _current.TrailingStopPriceDistance;
      }

      set
      {
        if (MathHelper.DoublesDiffer(_current.TrailingStopPriceDistance, value))
        {
          _current.TrailingStopPriceDistance = value;
          OnTrailingStopPriceDistanceChanged();
        }
      }
    }

    public double TrailingStopPriceChangeThreshold
    {
      get
      {
        return _current.TrailingStopPriceChangeThreshold;
      }

      set
      {
        if (MathHelper.DoublesDiffer(_current.TrailingStopPriceChangeThreshold, value))
        {
          _current.TrailingStopPriceChangeThreshold = value;
          OnTrailingStopPriceChangeThresholdChanged();
        }
      }
    }

    /// <summary>
    /// Only stored and notified here. No other logic in this class reads it.
    /// </summary>
    public TrailingStopMode TrailingStopMode
    {
      get { return _trailingStopMode; }
      set
      {
        if (_trailingStopMode != value)
        {
          _trailingStopMode = value;
          OnPropertyChanged(PropertyNameTrailingStopMode);
        }
      }
    }

    public double PriceIncrement
    {
      get
      {
        return _priceIncrement;
      }
      // Written by UpdatePriceIncrement after a format switch.
      private set
      {
        if (_priceIncrement != value)
        {
          _priceIncrement = value;
          OnPropertyChanged(PropertyNamePriceIncrement);
        }
      }
    }

    public ITickSizeScheme TickSizeScheme
    {
      get
      {
        // Absolute uses the instrument's scheme, Percentile a new percent-snapping scheme bound to
        // this order, PriceDistance a constant scheme, and any other format null. The last two
        // create a new object on each read.
        return GetTickSizeScheme();
      }
    }

    public BuySellType BuySell
    {
      get
      {
        return _current.BuySell;
      }

      // Changing side only notifies and requests validation. The order type is not remapped to the
      // new side here.
      set
      {
        if (_current.BuySell != value)
        {
          _current.BuySell = value;
          OnBuySellChanged();
        }
      }
    }

    public OpenCloseType OpenClose
    {
      get
      {
        return _current.OpenClose;
      }

      set
      {
        if (_current.OpenClose != value)
        {
          _current.OpenClose = value;
          OnOpenCloseChanged();
        }
      }
    }

    public OrderDuration OrderDuration
    {
      get
      {
        return _current.OrderDuration;
      }

      set
      {
        // The user flag is cleared even when the value is equal. SetOrderDuration is the path that
        // sets the flag.
        IsOrderDurationSetByUser = false;
        if (_current.OrderDuration != value)
        {
          CurrentOrderDuration = value;
          OnOrderDurationChanged();
        }
      }
    }

    public bool IsAmountValid
    {
      get { return _amountInfo.IsAmountValid; }
    }

    public bool IsAmountValueValid
    {
      get { return _amountInfo.IsAmountValueValid; }
    }

    /// <summary>
    /// The amount values live in AmountInfo. Changes come back through the AmountInfo_* handlers,
    /// which notify and, for Amount, copy the value into _current.
    /// </summary>
    public double AmountValue
    {
      get
      {
        return _amountInfo.AmountValue;
      }

      set
      {
        _amountInfo.AmountValue = value;
      }
    }

    public AmountInputFormat AmountValueFormat
    {
      get
      {
        return _amountInfo.AmountValueFormat;
      }

      set
      {
        _amountInfo.AmountValueFormat = value;
      }
    }

    public double Amount
    {
      get
      {
        return _amountInfo.Amount;
      }

      set
      {
        _amountInfo.Amount = value;
      }
    }

    public double AmountFilled
    {
      get
      {
        return _current.AmountFilled;
      }

      // Written straight into _current without notification; UpdateOriginalOrder also sets it that
      // way.
      set
      {
        _current.AmountFilled = value;
      }
    }

    public double AmountRemaining
    {
      get
      {
        return _current.AmountRemaining;
      }
    }

    public OrderType OrderType
    {
      get
      {
        return _current.OrderType;
      }

      // Unlike SetOrderType, this setter does not check the type against SupportedOrderTypes. It
      // clears the user flag and records the current default before OnOrderTypeChanged recomputes
      // the dependent values.
      set
      {
        IsOrderTypeSetByUser = false;
        if (_current.OrderType != value)
        {
          _current.OrderType = value;
          _prevDefaultltStopOrderType = GetDefaultOrderType();
          OnOrderTypeChanged();
        }
      }
    }

    /// <summary>
    /// Sets the order type if it is supported, remembering whether it was chosen by the user.
    /// </summary>
    public virtual void SetOrderType(OrderType orderType, bool userInteraction)
    {
      // Runs when either the type or the user flag differs, so SetOrderType(sameType, true) still
      // calls OnOrderTypeChanged. With the flag now set, that can replace a duration the user did
      // not choose. An unsupported type is ignored entirely.
      if (_current.OrderType != orderType || IsOrderTypeSetByUser != userInteraction)
      {
        if (!IsSupportedOrderType(orderType))
          return;

        _current.OrderType = orderType;
        _prevDefaultltStopOrderType = GetDefaultOrderType();
        IsOrderTypeSetByUser = userInteraction;
        OnOrderTypeChanged();
      }
    }

    public virtual DurationType[] SupportedOrderDurations
    {
      get
      {
        if (Parent == null)
          return TradeLogic.EmptyOrderDurations;
        return Parent.SupportedOrderDurations;
      }
    }

    public virtual bool IsSupportedOrderDuration(DurationType orderDuration)
    {
      if (Parent == null)
        return false;

      return Parent.IsSupportedOrderDuration(orderDuration);
    }

    /// <summary>
    /// No support check here. The duration is stored as given, and the user flag is recorded.
    /// </summary>
    public virtual void SetOrderDuration(OrderDuration orderDuration, bool userInteraction)
    {
      if (_current.OrderDuration != orderDuration || IsOrderDurationSetByUser != userInteraction)
      {
        CurrentOrderDuration = orderDuration;
        IsOrderDurationSetByUser = userInteraction;
        OnOrderDurationChanged();
      }
    }

    /// <summary>
    /// Write-only path that changes the duration without raising OrderDuration or validation
    /// events.
    /// </summary>
    private OrderDuration CurrentOrderDuration { set { _current.OrderDuration = value; } }

    public virtual Dictionary<DurationPeriod, DateTime> SupportedOrderDurationPeriodEndDates
    {
      get
      {
        // Returns a new empty dictionary when no instrument is available, so callers can always
        // call ContainsKey.
        if (Parent == null || Parent.TradeLogic == null || Parent.TradeLogic.Instrument == null)
          return new Dictionary<DurationPeriod, DateTime>();
        else
          return Parent.TradeLogic.SupportedOrderDurationPeriodEndDates;
      }
    }

    #region IOpenOrderItem Members
    /// <summary>	Gets the parent. </summary>
    /// <value>	The parent. </value>
    public IOrderTradeLogic Parent { get; private set; }

    public bool HasOrderItemChanged
    {
      get
      {
        // Secondary legs also compare order relations; the primary leg ignores them.
        return CheckOrderItemChanged(!IsPrimaryOrder);
      }
    }

    #endregion

    /// <summary>
    /// Gets or sets the position identifier this order is related to.
    /// </summary>
    public int RelatedPositionId
    {
      // Stored as ClosePositionId in the parameters. A non-zero value can make Active read false,
      // as the Active getter shows.
      get
      {
        return _current.ClosePositionId;
      }
      set
      {
        _current.ClosePositionId = value;
      }
    }

    public double RelatedPositionRemainingAmount { get; set; }

    public int RelatedOrderId
    {
      get
      {
        return _current.RelatedOrderId;
      }
      set
      {
        _current.RelatedOrderId = value;
      }
    }

    public int SecondRelatedOrderId
    {
      get
      {
        return _current.SecondRelatedOrderId;
      }
      set
      {
        _current.SecondRelatedOrderId = value;
      }
    }

    public int TradeMakerId
    {
      get
      {
        return _current.TradeMakerId;
      }
      set
      {
        _current.TradeMakerId = value;
      }
    }

    public int AllocationKeyId
    {
      get
      {
        return _original == null ? 0 : _original.AllocationKeyId;
      }
    }

    public bool PositionBuildUp
    {
      get
      {
        return _original != null && _original.PositionBuildUp;
      }
    }

    public CorrelationTypes CorrelationType
    {
      get
      {
        return _original == null ? CorrelationTypes.Unknown : _original.CorrelationType;
      }
    }

    public OrderInfo OriginalOrder
    {
      get
      {
        return _original;
      }
    }

    protected bool DeferChanges
    {
      // True while at least one BeginChanges has not yet been matched by an EndChanges.
      get { return _deferChanges != 0; }
    }

    public void BeginChanges()
    {
      // Every call must be paired with EndChanges, which is why most callers wrap the work in
      // try/finally. Nested calls simply raise the count.
      _deferChanges++;
    }

    /// <summary>
    /// Decrements the counter, stopping at zero. Only the call that brings it to zero flushes. The
    /// flush runs in this order: amount conversion, queued property names, ValidationNeeded,
    /// ValidationResultChanged, then user messages. Passing true discards every queued property
    /// name, including those queued by outer scopes.
    /// </summary>
    public void EndChanges(bool suppressProperyChangeNotification)
    {
      _deferChanges--;
      if (_deferChanges < 0) _deferChanges = 0;

      if (suppressProperyChangeNotification)
        _deferredPropertyChangedNotifications.Clear();

      if (!DeferChanges)
      {
        // Flags
        bool performValidationResultChanged = _validationResultChangedDeferred;
        // The flags are read and cleared before any work runs. Handlers that fire during the flush
        // then see a clean state, and with the counter at zero they raise their own events
        // immediately.
        bool performValidationNeeded = _validationNeededDeferred;
        bool performConvert = _convertValuesDeferred;
        _validationResultChangedDeferred = false;
        _validationNeededDeferred = false;
        _convertValuesDeferred = false;

        // Convert
        if (performConvert)
          ConvertValues();

        // NotifyPropertyChanged
        if (_deferredPropertyChangedNotifications.Count > 0)
        {
          // A snapshot is iterated, because a handler may call BeginChanges and queue new names
          // into the list while it is being enumerated.
          var tmp = new List<string>(_deferredPropertyChangedNotifications);
          _deferredPropertyChangedNotifications.Clear();
          foreach (var property in tmp)
            OnPropertyChanged(property);
        }

        // ValidationNeeded
        if (performValidationNeeded)
          OnValidationNeeded();

        // ValidationChanged
        if (performValidationResultChanged)
          OnValidationResultChanged();

        if (_deferredUserMessageNotifications.Count > 0)
        {
          // Also a snapshot, raised in the dictionary's enumeration order. Duplicates were already
          // merged by key in OnUserMessage.
          var deferredMessages = new Dictionary<string, MessageEventArgs>(_deferredUserMessageNotifications);
          _deferredUserMessageNotifications.Clear();
          foreach (var args in deferredMessages.Values)
          {
            OnUserMessage(args);
          }
        }
      }
    }

    public void UpdateAmount()
    {
      ConvertValues();
    }

    /// <summary>
    /// While deferred this only sets the flag, and EndChanges runs the conversion once at the end.
    /// </summary>
    private void ConvertValues()
    {
      if (DeferChanges)
      {
        _convertValuesDeferred = true;
        return;
      }

      _amountInfo.ConvertValues();
    }

    /// <summary>
    /// Turns this item into a new order for newInstrument: the original order is dropped, prices
    /// and info items are reset, and amount, formats, order types and durations are recomputed.
    /// With a null newInstrument only the resets happen.
    /// </summary>
    public void ResetOrderItem(InstrumentData newInstrument, InstrumentData prevInstrument)
    {
      _original = null;

      if (_current != null)
      {
        ResetPriceParameters(_current);

        ResetInfoItems();

        if (newInstrument != null)
        {
          ResetAmountIfRequiered(newInstrument, prevInstrument);

          UpdateSupportedPriceValueFormats();

          // The per-instrument distance data selects the initial price format for this leg's role.
          PriceDistanceData pdd = ClientStation.Shell.Instruments.GetPriceDistanceData(newInstrument);
          ResetPriceValueFormat(pdd);

          TradeSubTypes accountTradeSubType = Parent.DefaultTradeSubType(newInstrument, Parent.Account);
          UpdateSupportedOrderTypes(Parent.GetSupportedOrderTypes(newInstrument, accountTradeSubType));
          UpdateSupportedOrderDurations(Parent.GetSupportedOrderDurations(newInstrument, accountTradeSubType));

          // Written to the backing fields directly, so no PriceEnabled or LimitPriceEnabled
          // notification is raised here.
          _priceEnabled =
            (_current.OrderType != OrderType.Market);
          _limitPriceEnabled =
            (_current.OrderType == OrderType.StopLimit) ||
            (_current.OrderType == (OrderType.StopLimit | OrderType.Trailing));

          // A custom expiry later than the new instrument's last trading date is clamped to that
          // date when it is at least tomorrow. Otherwise the item falls back to the default
          // duration, marked as not chosen by the user. Today's local date is tagged as UTC for
          // this comparison.
          if (_current.OrderDuration.Duration == DurationType.GoodTillCustom)
          {
            if (newInstrument.LastTradingDate.Date != DateTime.MinValue)
            {
              if (_current.OrderDuration.ExpiryDate > newInstrument.LastTradingDate.Date)
              {
                if (newInstrument.LastTradingDate >= DateTime.SpecifyKind(DateTime.Today.AddDays(1), DateTimeKind.Utc))
                {
                  CurrentOrderDuration = new OrderDuration(_current.OrderDuration.Duration,
                                                                              newInstrument.LastTradingDate,
                                                                              DurationPeriod.Unspecified);
                }
                else
                {
                  CurrentOrderDuration = new OrderDuration(GetDefaultDurationTypeForCurrentOrderSettings());
                  IsOrderDurationSetByUser = false;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// A null account skips the order type and duration update, but listeners are still told to
    /// refresh.
    /// </summary>
    public void OnAccountChanged(string account)
    {
      if (_current != null && account != null)
      {
        TradeSubTypes accountTradeSubType = Parent.DefaultTradeSubType(Parent.Instrument, account);
        UpdateSupportedOrderTypes(Parent.GetSupportedOrderTypes(Parent.Instrument, accountTradeSubType));
        UpdateSupportedOrderDurations(Parent.GetSupportedOrderDurations(Parent.Instrument, accountTradeSubType));
      }
      NotifyRefresh();
    }

    /// <summary>
    /// Resets the information items represented by OpenOrderItemColumnType.InfoItems.
    /// If you add new information item related to the order, don't forget to reset it here.
    /// </summary>
    public virtual void ResetInfoItems()
    {
      _priceValidity = PriceValidity.Unknown;
      _cost = double.NaN;
      _totalOrNominalValue = double.NaN;
    }

    /// <summary>
    /// Applies the new instrument's default amount format and value. The user's amount is kept when
    /// both instruments share the same default. For example, if both defaults are 1000 and the user
    /// entered 5000, 5000 stays. If the new default is 10 and the old one was 1000, the amount
    /// becomes 10. An amount of 0 is always replaced.
    /// </summary>
    private void ResetAmountIfRequiered(InstrumentData newInstrument, InstrumentData prevInstrument)
    {
      AmountInputFormat format = AmountInputFormat.NumberOfContracts;

      BeginChanges();

      try
      {
        if (newInstrument != null)
        {
          var newAmountData = _defaultAmountProvider.GetAmountData(newInstrument);
          if (newAmountData == null)
            newAmountData = AmountData.Empty;

          // The advanced format is used only when the parent enables advanced formats and the
          // instrument supports that format; otherwise it is contracts.
          if (Parent.EnableAdvancedAmountValueFormats && newInstrument.SupportsAmountValueFormat(newAmountData.AmountFormat))
            format = newAmountData.AmountFormat;

          double newDefaultAmount = newAmountData.GetDefaultAmount(format);
          var prevAmountData = _defaultAmountProvider.GetAmountData(prevInstrument);
          if (prevAmountData == null)
            prevAmountData = AmountData.Empty;
          var prevDefaultAmount = prevAmountData.GetDefaultAmount(format);

          if (Amount == 0 || newDefaultAmount != prevDefaultAmount)
            AmountValue = newDefaultAmount;
        }
        else
        {
          AmountValue = 0;
        }
        AmountValueFormat = format;
      }
      finally
      {
        EndChanges(false);
      }
    }



    /// <summary>
    /// A null instrument resets to 0 contracts. SetAmount may still ignore the result if the parent
    /// does not support the format.
    /// </summary>
    public void ResetAmount(InstrumentData instrument)
    {
      double defaultAmount = 0.0;
      AmountInputFormat format = AmountInputFormat.NumberOfContracts;
      if (instrument != null)
      {
        var newAmountData = _defaultAmountProvider.GetAmountData(instrument);
        if (newAmountData == null)
          newAmountData = AmountData.Empty;

        if (Parent.EnableAdvancedAmountValueFormats && instrument.SupportsAmountValueFormat(newAmountData.AmountFormat))
          format = newAmountData.AmountFormat;

        defaultAmount = newAmountData.GetDefaultAmount(format);
      }
      SetAmount(defaultAmount, format);
    }

    /// <summary>
    /// Without default data for the type nothing changes. Support for the format is checked on the
    /// parent, not on an instrument.
    /// </summary>
    public void ResetAmount(InstrumentTypes instrumentType)
    {
      AmountData amountData = _defaultAmountProvider.GetDefaultAmountData(instrumentType);
      if (amountData == null)
        return;
      AmountInputFormat format = AmountInputFormat.NumberOfContracts;
      if (Parent.EnableAdvancedAmountValueFormats && Parent.IsSupportedAmountValueFormat(amountData.AmountFormat))
        format = amountData.AmountFormat;
      double defaultAmount = amountData.GetDefaultAmount(format);

      SetAmount(defaultAmount, format);
    }

    private static void ResetPriceParameters(OrderParameters orderParameters)
    {
      if (orderParameters != null)
      {
        // -double.Epsilon is not equal to 0. The "== 0" checks in OnOrderTypeChanged therefore
        // leave these fields alone, and a reset price can be told apart from a real zero.
        orderParameters.OrderPrice = -double.Epsilon; // Price should be set when needed before sending
        orderParameters.TrailingStopPriceDistance = -double.Epsilon;
        orderParameters.TrailingStopPriceChangeThreshold = -double.Epsilon;
        orderParameters.PriceLevel2 = -double.Epsilon;
      }
    }

    /// <summary>
    /// A new order never counts as changed. An existing one counts as changed when its parameters
    /// differ from the server copy.
    /// </summary>
    public bool CheckOrderItemChanged(bool checkOrderRelations)
    {
      if (_original == null)
      {
        return false;
      }

      if (_current.IsSameOrder(_original.OrderParameters, checkOrderRelations))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Creates a fresh new order with the same amount, side, open/close, duration and type, with
    /// OrderId 0; prices are not copied. OrderType is set after OrderDuration. On this class the
    /// OrderType setter clears IsOrderTypeSetByUser, so OnOrderTypeChanged does not replace the
    /// copied duration.
    /// </summary>
    public IOpenOrderItem Copy()
    {
      IOpenOrderItem item = Parent.CreateOpenOrderItem();
      item.AmountValue = AmountValue;
      item.AmountValueFormat = AmountValueFormat;
      item.BuySell = BuySell;
      item.OpenClose = OpenClose;
      item.OrderDuration = OrderDuration;
      item.OrderType = OrderType;
      item.OrderId = 0;

      return item;
    }

    /// <summary>
    /// Merges a newer server version into this item and returns false when nothing differs. Each
    /// editable field takes the server value only when the user has not changed it from the
    /// previous original. For example, if the old price was 1.10, the current price 1.10 and the
    /// server now sends 1.12, the price becomes 1.12; if the user had typed 1.15, it stays 1.15. A
    /// null original or an OrderId of 0 turns the item back into a new order.
    /// </summary>
    public bool UpdateOriginalOrder(OrderInfo original)
    {
      // Did the updated order get changes we don't know yet?
      if ((_original != null && original != null && _original.OrderParameters.IsSameOrder(original.OrderParameters, true)) ||
          (_original == null && original == null))
        return false;

      if (original != null && original.OrderId != 0)
      {
        if (_current != null)
        {
          BeginChanges();

          OrderId = original.OrderId;
          BuySell = original.BuySell;
          OpenClose = original.OpenCloseType;
          // The filled amount always follows the server, because it is not user-editable.
          _current.AmountFilled = original.AmountFilled;

          // with live-fills, AS is not necessary same as I send
          // by default, AS and A are same

          if (_original == null || (_original.Amount == _current.Amount))
            SetAmount(original.Amount, AmountInputFormat.NumberOfContracts);

          if (_original == null || (_original.OrderDuration == _current.OrderDuration))
            OrderDuration = original.OrderDuration;

          if (_original == null || _original.OrderType == _current.OrderType)
            OrderType = original.OrderType;

          if (_original == null || (_original.Price == _current.OrderPrice))
            Price = original.Price;

          if (_original == null || _original.PriceLevel2 == _current.PriceLevel2)
            PriceLevel2 = original.PriceLevel2;

          if (_original == null || (_original.TrailingStopPriceDifference == _current.TrailingStopPriceDistance))
            TrailingStopPriceDistance = original.TrailingStopPriceDifference;

          if (_original == null || (_original.TrailingStopPriceChangeThreshold == _current.TrailingStopPriceChangeThreshold))
            TrailingStopPriceChangeThreshold = original.TrailingStopPriceChangeThreshold;

          OrderRelation = original.OrderRelation;

          RelatedPositionId = original.RelatedPositionId;
          RelatedOrderId = original.RelatedOrderId;
          SecondRelatedOrderId = original.RelatedSecondOrderId;

          EndChanges(false);
        }

        // Stored only after the merge, because every comparison above needs the previous original.
        _original = original;
      }
      else
      {
        _original = null;

        if (_current != null)
          _current.OrderId = 0;
      }

      // Order type restrictions depend on _original, so they are rebuilt after it changes.
      UpdateSupportedOrderTypes();

      return true;
    }

    /// <summary>
    /// Only the primary, take-profit and stop-loss roles have a configured distance format. For an
    /// OCO leg or a null pdd, the format and the supported list stay as they are.
    /// </summary>
    public void ResetPriceValueFormat(PriceDistanceData pdd)
    {
      DistanceFormat distanceFormat;
      bool result = TryGetDistance(pdd, ItemType, out distanceFormat);
      if (result)
      {
        UpdateSupportedPriceValueFormats();
        PriceValueFormat = PriceValueFormatHelper.ConvertPriceDistanceFormat(distanceFormat);
      }
    }

    public void SetPriceValueFormat(PriceValueFormat format, bool isSetByUser)
    {
        DoSetPriceValueFormat(format,isSetByUser);
    }

    public void SetIsPriceFormatSetByUser(bool value)
    {
      _isPriceValueFormatSetByUser = value;
    }

    /// <summary>
    /// Sets the absolute price without converting it. PriceValue and the record of the last entered
    /// price property are left untouched.
    /// </summary>
    public void UpdatePrice(double price)
    {
      DoSetPrice(price, convert: false);
    }

    #region private methodes

    private ITickSizeScheme GetTickSizeScheme()
    {
      switch (PriceValueFormat)
      {
        case PriceValueFormat.Absolute:
          return Parent.Instrument == null ? null : Parent.Instrument.TickSizeScheme;

        case PriceValueFormat.Percentile:
          return new PercentSnappingTickSizeSchemeBase(this);

        case PriceValueFormat.PriceDistance:
          return new ConstantTickSizeScheme(1);

        default:
          return null;
      }
    }

    /// <summary>
    /// A market order carries price 0 and is priced by the server, so a reference market price is
    /// shown instead: the bid for a sell, the ask for a buy, or NaN without a trade logic.
    /// </summary>
    public double GetMarketOrOrderPrice()
    {
      // For market orders, we send a price of 0 (calculated by server during placement - from the opposite MarketBidPrice/MarketAskPrice)
      // So instead of use order price (which is 0 in this case), show a reference market price.
      if (!TradeHelper.IsMarketOrder(OrderType))
        return Price;

      if (Parent.TradeLogic != null)
      {
        return BuySell != BuySellType.Buy
          ? Parent.TradeLogic.MarketBidPrice
          : Parent.TradeLogic.MarketAskPrice;
      }

      return double.NaN;
    }

    public double GetBasePrice()
    {
      return Parent.GetBasePrice();
    }

    /// <summary>
    /// Replaces _current with the adjusted parameters. The input has already been normalised by
    /// GetOrderParameters. No notifications are raised, and AmountInfo is not rebuilt.
    /// </summary>
    public void AdjustOrderParametersForTrade()
    {
      OrderParameters adjustedParameters;

      PriceHelper.AdjustOrderParametersForTrade(Parent.Instrument, OrderType, GetOrderParameters(), OrderId, out adjustedParameters);

      _current = adjustedParameters;
    }

    /// <summary>
    /// DoSetPrice and DoSetPriceValue call each other with convert false, so one user edit makes at
    /// most one round trip between the two values. Both run inside a deferral, so the Price and
    /// PriceValue notifications are raised together.
    /// </summary>
    private void DoSetPrice(double price, bool convert)
    {
      BeginChanges();

      try
      {
        if (MathHelper.DoublesDiffer(_current.OrderPrice, price))
        {
          _current.OrderPrice = price;
          OnPriceChanged();
        }

        double priceValue;
        if (convert && PriceValueFormatHelper.ConvertPriceToPriceValue(price, GetBasePrice(), PriceValueFormat, Parent.Instrument, true, out priceValue))
        {
          DoSetPriceValue(priceValue, convert: false);
        }
      }
      finally
      {
        EndChanges(suppressProperyChangeNotification: false);
      }
    }

    /// <summary>
    /// Turns PriceValue back into an absolute price, taking the base price, the current format, the
    /// stop flag and the side into account.
    /// </summary>
    private void DoSetPriceValue(double value, bool convert)
    {
      BeginChanges();

      try
      {
        if (MathHelper.DoublesDiffer(_priceValue, value))
        {
          _priceValue = value;
          OnPriceValueChanged();
        }

        double price;
        if (convert && PriceValueFormatHelper.ConvertPriceValueToPrice(value, GetBasePrice(), PriceValueFormat,
            Parent.Instrument, TradeHelper.IsStopOrder(OrderType), BuySell, out price))
        {
          DoSetPrice(price, convert: false);
        }
      }
      finally
      {
        EndChanges(suppressProperyChangeNotification: false);
      }
    }

    /// <summary>
    /// When the format is unchanged, only the user flag is recorded. When it changes, the format is
    /// switched if the strategy allows it, Price and PriceValue are reconciled, the previous format
    /// is recorded, and the increment is updated. If the strategy rejects the format, previous and
    /// current stay equal, so any conversion stays within the same format.
    /// </summary>
    private void DoSetPriceValueFormat(PriceValueFormat format, bool isSetByUser)
    {
      BeginChanges();

      try
      {
        if (_priceValueFormat != format)
        {
            if (_priceValueFormatStrategy.IsSupportedPriceValueFormat(this, format))
            {
              // We must check this property in UpdatePriceAndPriceValue()
              _isPriceValueFormatSetByUser = isSetByUser;
              _priceValueFormat = format;
              OnPriceValueFormatChanged();
            }

          // Must run before _priceValueFormatPrevious is overwritten, because converting
          // PriceValue back into Price needs the format it was entered in.
          UpdatePriceAndPriceValue();

          _priceValueFormatPrevious = _priceValueFormat;
          UpdatePriceIncrement();
        }
        else
        {
          // User is always right if he want's to override something
          _isPriceValueFormatSetByUser = isSetByUser;
        }
      }
      finally
      {
        EndChanges(suppressProperyChangeNotification: false);
      }
    }

    private void UpdatePriceIncrement()
    {
      if (Parent.Instrument != null)
        PriceIncrement = PriceValueFormatHelper.GetIncrement(Parent.Instrument, _priceValueFormat, false);
    }

    /// <summary>
    /// Price active: PriceValue is recomputed in the new format. PriceValue active: the value is
    /// read in the previous format, turned into an absolute price, and DoSetPrice(convert: true)
    /// expresses it in the new format. For example, a distance entered by the user keeps the same
    /// absolute price after a switch to Percentile. With neither active, nothing changes.
    /// </summary>
    private void UpdatePriceAndPriceValue()
    {
      // To determine how we need to update price and PriceValue we need to know which one of them is "primary"
      // Price is "primary" when last actively modified property was Price
      // PriceValue id "primary" when last actively modified property was PriceValue
      if (ShouldUpdatePriceValue())
      {
        double priceValue;
        if (PriceValueFormatHelper.ConvertPriceToPriceValue(Price, GetBasePrice(), PriceValueFormat, Parent.Instrument, true, out priceValue))
        {
          DoSetPriceValue(priceValue, convert: false);
        }
      }
      else
      {
        double price;
        if (ShouldUpdatePrice() && PriceValueFormatHelper.ConvertPriceValueToPrice(PriceValue, GetBasePrice(), _priceValueFormatPrevious,
          Parent.Instrument, TradeHelper.IsStopOrder(OrderType), BuySell, out price))
        {
          DoSetPrice(price, convert: true);
        }
      }
    }

    private bool ShouldUpdatePrice()
    {
      return _activePriceProperty == ActivePriceProperty.PriceValue;
    }

    private bool ShouldUpdatePriceValue()
    {
      return _activePriceProperty == ActivePriceProperty.Price;
    }

    /// <summary>
    /// Returns false, with Unknown, for a null pdd or for a role that has no configured distance
    /// format, such as OCO or None.
    /// </summary>
    private static bool TryGetDistance(PriceDistanceData pdd, OrderItemType itemType, out DistanceFormat result)
    {
      if (pdd == null)
      {
        result = DistanceFormat.Unknown;
        return false;
      }

      switch (itemType)
      {
        case OrderItemType.Primary:
          result = pdd.EntryDistanceFormat;
          break;
        case OrderItemType.SecondaryTakeProfit:
          result = pdd.TakeProfitDistanceFormat;
          break;
        case OrderItemType.SecondaryStopLoss:
          result = pdd.StopLossDistanceFormat;
          break;
        default:
          result = DistanceFormat.Unknown;
          return false;
      }

      return true;
    }

    /// <summary>
    /// The initial values are set through the initializer and then cleared as changes, so building
    /// the helper raises no Amount notifications. The event handlers are attached afterwards, and
    /// those events are forwarded into this item's deferred notifications.
    /// </summary>
    private void CreateAmountInfo(double amount)
    {
      _amountInfo = new AmountInfo(Parent.TradeLogic, this)
      {
        AmountValueFormat = AmountInputFormat.NumberOfContracts,
        AmountValue = amount,
        Amount = amount,
      };
      _amountInfo.ClearChangedProperties();

      _amountInfo.AmountChanged += AmountInfo_AmountChanged;
      _amountInfo.AmountValueChanged += AmountInfo_AmountValueChanged;
      _amountInfo.AmountValueFormatChanged += AmountInfo_AmountValueFormatChanged;
      _amountInfo.UserMessage += AmountInfo_UserMessage;
    }
    #endregion
    #region public methods

    /// <summary>
    /// Copies another item's state into this one inside a deferral. A null item instead resets this
    /// one to an inactive edit item for the current instrument; the early return still passes
    /// through finally, so EndChanges runs. The amount helper is rebuilt from the copied
    /// parameters.
    /// </summary>
    public IOpenOrderItem Update(IOpenOrderItem other)
    {
      BeginChanges();

      try
      {
        if (other == null)
        {
          ResetOrderItem(Parent.Instrument, Parent.Instrument);
          State = OpenOrderItemState.Edit;
          Active = false;
          return this;
        }

        IsPosition = other.IsPosition;
        State = other.State;
        Active = other.Active;
        _original = other.OriginalOrder;
        _current = other.GetOrderParameters();
        CreateAmountInfo(_current.Amount);

        // We need to set this flag as without it it will be reset by OnOrderTypeChanged 
        _isPriceSetByUser = true;

        OnOrderTypeChanged();

        // And this is the "right" place to restore it
        _isPriceSetByUser = other.IsPriceSetByUser;
      }
      finally
      {
        EndChanges(false);
      }

      return this;
    }

    /// <summary>
    /// Returns a normalised copy and leaves _current untouched. A market order gets price 0,
    /// non-trailing orders get trailing fields of 0, and every type except the StopLimit family
    /// gets PriceLevel2 of 0.
    /// </summary>
    public virtual OrderParameters GetOrderParameters()
    {
      var parameters = new OrderParameters(_current);

      if (TradeHelper.IsMarketOrder(OrderType))
      {
        parameters.OrderPrice = 0;
      }
      else if (!TradeHelper.IsTrailingStopOrder(parameters.OrderType))
      {
        parameters.TrailingStopPriceDistance = 0;
        parameters.TrailingStopPriceChangeThreshold = 0;
      }

      if (!TradeHelper.IsBaseStopOrderType(OrderType.StopLimit, parameters.OrderType))
        parameters.PriceLevel2 = 0;

      return parameters;
    }

    public virtual OrderTradeInfo GetOrderTradeInfo()
    {
      return new OrderTradeInfo { Cost = Cost };
    }

    /// <summary>
    /// A null result is treated as Empty. The event is raised, or deferred, only when the stored
    /// result differs, and the return value tells the caller whether it did.
    /// </summary>
    public bool SetValidationResult(ValidationResult result)
    {
      bool changed = false;

      if (result == null)
        result = Dalneza.FrontEnd.ClientStation.ValidationResult.Empty;

      if (_validationResult != result)
      {
        _validationResult = result;
        OnValidationResultChanged();
        changed = true;
      }

      return changed;
    }

    public void NotifyRefresh()
    {
      OnDataRefresh();
    }

    /// <summary>
    /// ISupportInitialize maps onto the deferral counter. EndInit never discards the queued
    /// notifications.
    /// </summary>
    public void BeginInit()
    {
      BeginChanges();
    }

    public void EndInit()
    {
      EndChanges(false);
    }

    #endregion

    #region notifications

    /// <summary>
    /// While deferred this only sets the flag, so at most one ValidationResultChanged fires per
    /// outermost EndChanges.
    /// </summary>
    protected void OnValidationResultChanged()
    {
      if (DeferChanges)
      {
        _validationResultChangedDeferred = true;
        return;
      }

      ValidationResultChanged.SafeInvoke(this, EventArgs.Empty);
    }

    protected void OnValidationNeeded()
    {
      if (DeferChanges)
      {
        _validationNeededDeferred = true;
        return;
      }

      // Position items never raise ValidationNeeded, although the deferred flag is still cleared
      // in EndChanges.
      if (!IsPosition)
        ValidationNeeded.SafeInvoke(this, EventArgs.Empty);
    }

    protected void OnUserMessage(MessageEventArgs args)
    {
      if (DeferChanges)
      {
        // Messages are keyed by type, text and reason. While deferred, a repeated message is
        // dropped and the first one kept.
        string key = string.Concat(args.MessageType, args.Text, args.Reason);
        if (!_deferredUserMessageNotifications.ContainsKey(key))
          _deferredUserMessageNotifications.Add(key, args);
      }
      else
      {
        Parent.OnUserMessage(args.Text, args.MessageType);
      }
    }

    protected override void OnPropertyChanged(string propertyName)
    {
      if (DeferChanges)
      {
        // The first queue position of each name is kept, so deferred notifications fire in the
        // order the properties first changed.
        if (!_deferredPropertyChangedNotifications.Contains(propertyName))
          _deferredPropertyChangedNotifications.Add(propertyName);
        return;
      }

      base.OnPropertyChanged(propertyName);
    }

    private void OnActiveChanged()
    {
      OnPropertyChanged(PropertyNameActive);
      OnValidationNeeded();
    }

    private void OnPriceEnabledChanged()
    {
      OnPropertyChanged(PropertyNamePriceEnabled);
    }

    private void OnLimitPriceEnabledChanged()
    {
      OnPropertyChanged(PropertyNameLimitPriceEnabled);
    }

    private void OnAmountChanged(bool convertValues)
    {
      BeginChanges();

      try
      {
        // Copies the amount into the parameters. GetOrderParameters and the change comparisons
        // read the amount from there, not from AmountInfo.
        _current.Amount = Amount;

        if (convertValues)
          ConvertValues();

        OnPropertyChanged(PropertyNameAmount);
        OnValidationNeeded();
      }
      finally
      {
        EndChanges(false);
      }
    }

    private void OnAmountValueChanged(bool convertValues)
    {
      BeginChanges();

      try
      {
        if (convertValues)
          ConvertValues();

        OnPropertyChanged(PropertyNameAmountValue);
        OnValidationNeeded();
      }
      finally
      {
        EndChanges(false);
      }
    }

    protected void OnAmountValueFormatChanged(bool convertValues)
    {
      BeginChanges();

      try
      {
        if (convertValues)
          ConvertValues();

        OnPropertyChanged(PropertyNameAmountValueFormat);
        OnValidationNeeded();
      }
      finally
      {
        EndChanges(false);
      }
    }

    /// <summary>
    /// Rederives the values that depend on the order type. A zero trailing field becomes
    /// -double.Epsilon unless the original order had a non-zero value. An active item gets its
    /// price reset unless the user set it. A type the user picked brings a default duration when
    /// the duration was not the user's choice.
    /// </summary>
    protected void OnOrderTypeChanged()
    {
      BeginChanges();

      try
      {
        PriceEnabled = !TradeHelper.IsMarketOrder(OrderType);
        LimitPriceEnabled =
          (_current.OrderType == OrderType.StopLimit) ||
          (_current.OrderType == (OrderType.StopLimit | OrderType.Trailing));

        if (TradeHelper.IsTrailingStopOrder(_current.OrderType))
        {
          if (_current.TrailingStopPriceDistance == 0 &&
              (_original == null || _original.TrailingStopPriceDifference == 0))
          {
            TrailingStopPriceDistance = -double.Epsilon;
          }

          if (_current.TrailingStopPriceChangeThreshold == 0 &&
              (_original == null || _original.TrailingStopPriceChangeThreshold == 0))
          {
            TrailingStopPriceChangeThreshold = -double.Epsilon;
          }
        }

        if (Active && !IsPriceSetByUser)
          Price = -double.Epsilon;

        if (!IsOrderDurationSetByUser && IsOrderTypeSetByUser)
          OrderDuration = new OrderDuration(GetDefaultDurationTypeForCurrentOrderSettings());

        OnPropertyChanged(PropertyNameOrderType);
        OnValidationNeeded();
      }
      finally
      {
        EndChanges(false);
      }
    }

    /// <summary>
    /// Market orders default to DayOrder and all other types to GoodTillCancel. Derived types may
    /// override this, and UpdateSupportedOrderDurations and ResetOrderItem follow the override.
    /// </summary>
    protected virtual DurationType GetDefaultDurationTypeForCurrentOrderSettings()
    {
      if (TradeHelper.IsMarketOrder(OrderType))
        return DurationType.DayOrder;

      return DurationType.GoodTillCancel;
    }

    protected void OnOrderDurationChanged()
    {
      OnPropertyChanged(PropertyNameOrderDuration);
      OnValidationNeeded();
    }

    protected virtual void OnBuySellChanged()
    {
      OnPropertyChanged(PropertyNameBuySell);
      OnValidationNeeded();
    }

    protected void OnOpenCloseChanged()
    {
      OnPropertyChanged(PropertyNameOpenClose);
      OnValidationNeeded();
    }

    protected void OnPriceValueFormatChanged()
    {
      OnPropertyChanged(PropertyNamePriceValueFormat);
      OnValidationNeeded();
    }

    protected void OnPriceValueChanged()
    {
      OnPropertyChanged(PropertyNamePriceValue);
      OnValidationNeeded();
    }

    protected void OnPriceChanged()
    {
      OnPropertyChanged(PropertyNamePrice);
      OnValidationNeeded();
    }

    protected void OnStopLimitPriceChanged()
    {
      OnPropertyChanged(PropertyNamePriceLevel2);
      OnValidationNeeded();
    }

    protected void OnTrailingStopPriceDistanceChanged()
    {
      OnPropertyChanged(PropertyNameTrailingStopPriceDistance);
      OnValidationNeeded();
    }

    protected void OnTrailingStopPriceChangeThresholdChanged()
    {
      OnPropertyChanged(PropertyNameTrailingStopPriceChangeThreshold);
      OnValidationNeeded();
    }

    protected void OnDataRefresh()
    {
      DataRefresh.SafeInvoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The AmountInfo handlers pass the event's ConvertValues flag on, so AmountInfo decides
    /// whether a change triggers another conversion.
    /// </summary>
    private void AmountInfo_AmountChanged(object sender, AmountInfoValueChangedEventArgs<double> e)
    {
      OnAmountChanged(e.ConvertValues);
    }

    private void AmountInfo_AmountValueChanged(object sender, AmountInfoValueChangedEventArgs<double> e)
    {
      OnAmountValueChanged(e.ConvertValues);
    }

    private void AmountInfo_AmountValueFormatChanged(object sender, AmountInfoValueChangedEventArgs<AmountInputFormat> e)
    {
      OnAmountValueFormatChanged(e.ConvertValues);
    }

    private void AmountInfo_UserMessage(object sender, MessageEventArgs e)
    {
      OnUserMessage(e);
    }

    #endregion

    #region IValidator members 

    public IValidationResult ValidationResult
    {
      get { return _validationResult ?? Dalneza.FrontEnd.ClientStation.ValidationResult.Empty; }
    }

    #endregion   

    /// <summary>
    /// Amount helper bound to one order item. It listens to the parent's primary order, or to its
    /// own order when there is no primary, and recalculates when that order's price or price
    /// validity changes. Its init scope is the owner's deferral counter, and its base price is the
    /// owner's market-or-order price.
    /// </summary>
    private class AmountInfo : AmountInfoBase
    {
      private readonly OpenOrderItem _order;

      #region constructor

      internal AmountInfo(ITradeLogic tradeLogic, OpenOrderItem order)
        : base(tradeLogic)
      {
        if (order == null) throw new ArgumentNullException("order");

        _order = order;

        if (_order.Parent != null && _order.Parent.OrderPrimary != null)
        {
          _order.Parent.OrderPrimary.PropertyChanged += Order_PropertyChanged;
        }
        else
        {
          _order.PropertyChanged += Order_PropertyChanged;
        }
      }

      #endregion

      #region protected

      protected override bool IsBasePriceValid
      {
        get
        {
          // Valid only when a primary order exists and reports PriceValidity.Valid. Without a
          // primary, price changes never trigger recalculation here.
          return _order.Parent != null && _order.Parent.OrderPrimary != null
            && _order.Parent.OrderPrimary.PriceValidity == PriceValidity.Valid;
        }
      }

      protected override double GetBasePrice()
      {
        return _order.GetMarketOrOrderPrice();
      }

      protected override void BeginInit()
      {
        _order.BeginInit();
      }

      protected override void EndInit()
      {
        _order.EndChanges(false);
      }

      #endregion

      /// <summary>
      /// Only Price and PriceValidity changes matter. Whether the value, the amount or both are
      /// recalculated is decided by the base class.
      /// </summary>
      private void Order_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
        if (e.PropertyName == PropertyNamePrice || e.PropertyName == PropertyNamePriceValidity)
        {
          if (!IsBasePriceValid)
            return;

          bool updateValue = ShouldUpdateAmountValueOnPriceUpdate();
          bool updateAmount = ShouldUpdateAmountOnPriceUpdate();
          UpdateAmountAndValue(updateValue, updateAmount);
        }
      }
    }

    /// <summary>
    /// Tick scheme for percentage input. One percent step matches one absolute price tick of the
    /// order, so percent values snap to prices that can actually be traded.
    /// </summary>
    private class PercentSnappingTickSizeSchemeBase : ITickSizeScheme
    {
      private readonly OpenOrderItem _order;

      internal PercentSnappingTickSizeSchemeBase(OpenOrderItem order)
      {
        if (order == null) throw new ArgumentNullException("order");
        _order = order;
      }


      private bool PrimaryOrderIsBuy
      {
        get
        {
          return _order.Parent.OrderPrimary == null ? false : _order.Parent.OrderPrimary.BuySell == BuySellType.Buy;
        }
      }

      private bool IsStopOrder
      {
        get { return TradeHelper.IsStopOrder(_order.OrderType); }
      }

      /// <summary>
      /// Maps a percent step to a price step. For a stop against a buy primary, a higher percent
      /// means a lower price; for a non-stop against a buy primary, the two move the same way; a
      /// sell primary flips both. Without a primary it returns NoChange.
      /// </summary>
      private PriceDirection GetPriceDirection(PriceDirection percentDirection)
      {
        if (_order.Parent.OrderPrimary == null)
        {
          return PriceDirection.NoChange;
        }

        if (IsStopOrder)
        {
          if (percentDirection == PriceDirection.Increase)
          {
            return PrimaryOrderIsBuy ? PriceDirection.Decrease : PriceDirection.Increase;
          }
          else
          {
            return PrimaryOrderIsBuy ? PriceDirection.Increase : PriceDirection.Decrease;
          }
        }
        else
        {
          if (percentDirection == PriceDirection.Increase)
          {
            return PrimaryOrderIsBuy ? PriceDirection.Increase : PriceDirection.Decrease;
          }
          else
          {
            return PrimaryOrderIsBuy ? PriceDirection.Decrease : PriceDirection.Increase;
          }
        }
      }

      #region ITickSizeScheme

      /// <summary>
      /// Absolute prices have no percent tick, so this overload always returns NaN.
      /// </summary>
      public double GetTickSize(double price)
      {
        return double.NaN;
      }

      /// <summary>
      /// Moves the order price one tick in the mapped direction and measures the percent change.
      /// The result is never below the base percent increment. For example, with an increment of
      /// 0.01 and current 0.50: a next-tick percent of 0.53 gives 0.03, and 0.505 gives max(0.005,
      /// 0.01) = 0.01.
      /// </summary>
      public double GetTickSize(double currentPercentage, PriceDirection percentDirection)
      {
        double tickSize = PriceValueFormatHelper.GetIncrement(_order.Parent.Instrument, PriceValueFormat.Percentile, false);

        if (percentDirection == PriceDirection.NoChange)
        {
          return tickSize;
        }

        var tickDirection = GetPriceDirection(percentDirection) == PriceDirection.Increase ? 1 : -1;
        var price = PriceHelper.AddOrderPriceTicks(_order.Parent.Instrument, _order.Price, tickDirection);
        var percentAtNextTick = PriceValueFormatHelper.ConvertAbsolutePriceToPercentage(_order.Parent.Instrument, _order.GetBasePrice(), price);

        if (currentPercentage == percentAtNextTick)
        {
          // The extra step follows percentDirection itself, not the mapped price direction.
          percentAtNextTick += percentDirection == PriceDirection.Decrease ? tickSize * -1 : tickSize;

          // Order price can already be equal to the next tick.
          // In that case we increment percentage by another step.
        }

        return Math.Max(Math.Abs(percentAtNextTick - currentPercentage), tickSize);
      }

      /// <summary>
      /// The range starts as 0 to double.MaxValue. When a primary exists, the top is capped at the
      /// maximum percent for it. The price argument is passed on as the current percentage.
      /// </summary>
      public double GetTickSizeRange(double price, PriceDirection direction, out double lowPrice, out double highPrice)
      {
        lowPrice = 0;
        highPrice = double.MaxValue;

        if (_order.Parent.OrderPrimary != null)
        {
          highPrice = PriceValueFormatHelper.GetMaximum(
            _order.Parent.Instrument,
            _order.GetBasePrice(),
            PriceValueFormat.Percentile,
            IsStopOrder,
            PrimaryOrderIsBuy);
        }

        return GetTickSize(price, direction);
      }

      #endregion
    }

    /// <summary>
    /// Trailing orders may only use PriceDistance. All other orders take the parent's formats,
    /// minus Percentile when the primary is an existing market order, since that order has no fixed
    /// price.
    /// </summary>
    private class DefaultPriceValueFormatUpdateStrategy : IPriceValueFormatStrategy
    {
      public PriceValueFormat[] GetSupportedPriceValueFormats(IOrderTradeLogic parent, IOpenOrderItem openOrderItem)
      {
          List<PriceValueFormat> formats = new List<PriceValueFormat>();

          if (TradeHelper.IsTrailingStopOrder(openOrderItem.OrderType))
          {
              // For a trailing order, the second clause of IsSupportedPriceValueFormat makes this
              // true even when the item's current list lacks PriceDistance.
              if (IsSupportedPriceValueFormat(openOrderItem,PriceValueFormat.PriceDistance))
              {
                  formats.Add(PriceValueFormat.PriceDistance);
              }
          }
          else
          {
              formats.AddRange(parent.SupportedPriceValueFormats);
          }

          if (parent.OrderPrimary != null && parent.OrderPrimary.OrderId != 0 && TradeHelper.IsMarketOrder(parent.OrderPrimary.OrderType))
          {
            formats.Remove(PriceValueFormat.Percentile);
          }

          return formats.ToArray();
      }

      public bool IsSupportedPriceValueFormat(IOpenOrderItem item, PriceValueFormat format)
      {
        // A type carrying the Trailing flag always accepts PriceDistance, in addition to whatever
        // the item currently lists.
        return item.SupportedPriceValueFormats.Contains(format) || ((item.OrderType & OrderType.Trailing) != 0 && format == PriceValueFormat.PriceDistance);
      }
   }
    private enum ActivePriceProperty
    {
      None,
      Price,
      PriceValue,
    }
    private static readonly OrderBuySellType[] s_defaultSupportedBuySell = { OrderBuySellType.Buy, OrderBuySellType.Sell };
    /// <summary>
    /// A shared array. The SupportedAmountValueFormats getter returns a clone, so callers never
    /// change this default.
    /// </summary>
    private static readonly AmountInputFormat[] s_defaultAmountValueFormats = new[] { AmountInputFormat.NumberOfContracts };
    /// <summary>
    /// Static fields are initialised before any instance exists, so the instance field
    /// _priceValueFormatStrategy can use this one as its starting value.
    /// </summary>
    private static readonly IPriceValueFormatStrategy s_defaultPriceValueFormatUpdateStrategy = new DefaultPriceValueFormatUpdateStrategy();
  }
}
