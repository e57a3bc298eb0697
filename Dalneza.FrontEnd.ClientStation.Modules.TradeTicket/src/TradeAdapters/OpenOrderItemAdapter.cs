/*
 * Wraps one open order item (a primary, stop-loss or take-profit order) as a bindable view model.
 * Each getter reads through to the item, and when no item is attached it returns a neutral value:
 * NaN, None, false or an empty collection. SetItem swaps the wrapped item and moves its
 * PropertyChanged subscription. It carries over the Active flag and trailing stop mode, and turns
 * related orders on when the instrument asks for prefill. Selected item notifications are
 * re-raised under this adapter's names. When the supported order types change, the last order type
 * chosen through SetOrderType is restored or a replacement is picked. Dispose detaches the
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Dalneza.FrontEnd.ClientStation.Modules.Helpers;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters
{
    public class OpenOrderItemAdapter : ViewModelBase, IOpenOrderItemAdapter
    {
        /// <summary>
        /// These public names are the ones this adapter raises in OnPropertyChanged, several of
        /// them when re-raising an item notification of the same name.
        /// </summary>
        public const string ItemProperty = "Item";
        public const string ActiveProperty = "Active";
        public const string PriceProperty = "Price";
        public const string PriceValueProperty = "PriceValue";
        public const string PriceEnabledProperty = "PriceEnabled";
        public const string PriceValueFormatProperty = "PriceValueFormat";
        public const string PriceIncrementProperty = "PriceIncrement";
        public const string BuySellProperty = "BuySell";
        public const string OrderDurationProperty = "OrderDuration";
        public const string TrailingStopPriceDistanceProperty = "TrailingStopPriceDistance";
        public const string TrailingStopPriceChangeThresholdProperty = "TrailingStopPriceChangeThreshold";
        public const string TrailingStopModeProperty = "TrailingStopMode";
        public const string SupportedOrderTypesProperty = "SupportedOrderTypes";
        public const string SupportedPriceValueFormatsProperty = "SupportedPriceValueFormats";

        // Stop orders
        public const string StopLimitPriceProperty = "StopLimitPrice";

        /// <summary>
        /// These names are raised only for the adapter's own user-set flags, which live here and
        /// not on the item.
        /// </summary>
        private const string IsTrailingStopDistanceSetByUserProperty = "IsTrailingStopDistanceSetByUser";
        private const string IsTrailingStopThresholdSetByUserProperty = "IsTrailingStopThresholdSetByUser";

        private const string IsStopLimitPriceSetByUserProperty = "IsStopLimitPriceSetByUser";

        /// <summary>
        /// The order type most recently passed to SetOrderType. It is used as the preferred type
        /// when the supported order types change. Before the first call it holds the enum's default
        /// value.
        /// </summary>
        private OrderType _lastSelectedOrderType;
        private IOpenOrderItem _item;
        private bool _isTrailingStopDistanceSetByUser;
        private bool _isTrailingStopThresholdSetByUser;
        private bool _isStopLimitPriceSetByUser;

        #region Properties Item, Active, AmountValue, Amount, Price, PriceValue
        public IOpenOrderItem Item
        {
            get
            {
                return _item;
            }

            // Private, so only SetItem can replace the item. That keeps the event subscription and
            // the item in step.
            private set
            {
                _item = value;
            }
        }

        public bool Active
        {
            get
            {
                if (Item == null)
                {
                    return false;
                }

                return Item.Active;
            }

            set
            {
                if (Item == null)
                {
                    return;
                }

                Item.Active = value;
            }
        }

        public double AmountValue
        {
            get
            {
                if (Item == null)
                {
                    // NaN stands for "no item" in every double getter, so callers must test with
                    // double.IsNaN, since NaN never equals NaN.
                    return double.NaN;
                }

                return Item.AmountValue;
            }
        }

        public AmountInputFormat AmountValueFormat
        {
            get
            {
                if (Item == null)
                {
                    return AmountInputFormat.NotSet;
                }

                return Item.AmountValueFormat;
            }

            set
            {
                if (Item == null)
                {
                    return;
                }

                Item.AmountValueFormat = value;
            }
        }

        public double Amount
        {
            get
            {
                if (Item == null)
                {
                    return double.NaN;
                }

                return Item.Amount;
            }
        }

        public double Price
        {
            get
            {
                if (Item == null)
                {
                    return double.NaN;
                }

                return Item.Price;
            }
        }

        public double PriceValue
        {
            get
            {
                if (Item == null)
                {
                    return double.NaN;
                }

                return Item.PriceValue;
            }
        }

        public double PriceValueMaximum
        {
            get
            {
                if (Item == null)
                {
                    return double.NaN;
                }

                return Item.PriceValueMaximum;
            }
        }

        public bool PriceEnabled
        {
            get
            {
                if (Item == null)
                {
                    return false;
                }

                return Item.PriceEnabled;
            }
        }

        public double PriceIncrement
        {
            get
            {
                if (Item == null)
                {
                    return double.NaN;
                }

                return Item.PriceIncrement;
            }
        }

        public ITickSizeScheme TickSizeScheme
        {
            get
            {
                if (Item == null)
                {
                    return null;
                }

                return Item.TickSizeScheme;
            }
        }

        public BuySellType BuySell
        {
            get
            {
                if (Item == null)
                {
                    return BuySellType.None;
                }

                return Item.BuySell;
            }
        }

        public OpenCloseType OpenClose
        {
            get
            {
                if (Item == null)
                {
                    return OpenCloseType.None;
                }

                return Item.OpenClose;
            }
        }

        public OrderBuySellType[] SupportedBuySellTypes
        {
            get
            {
                if (Item == null)
                {
                    // With no item, a new single-entry array of None is built on each call, so a
                    // list bound to it is never empty.
                    return new [] { OrderBuySellType.None };
                }

                return Item.SupportedBuySell;
            }
        }

        public bool BuySellEnabled
        {
            get
            {
                if (Item == null)
                {
                    return false;
                }

                return Item.BuySellEnabled;
            }
        }

        public OrderDuration OrderDuration
        {
            get
            {
                if (Item == null)
                {
                    return OrderDuration.None;
                }

                return Item.OrderDuration;
            }
        }

        public DurationType[] SupportedOrderDurations
        {
            get
            {
                if (Item == null)
                {
                    return new [] { DurationType.None };
                }

                return Item.SupportedOrderDurations;
            }
        }

        public Dictionary<DurationPeriod, DateTime> SupportedOrderDurationPeriodEndDates
        {
            get
            {
                if (Item == null)
                {
                    // With no item, a fresh empty dictionary is returned each time. Changes to it
                    // do not persist.
                    return new Dictionary<DurationPeriod, DateTime>();
                }

                return Item.SupportedOrderDurationPeriodEndDates;
            }
        }

        public bool OrderDurationEnabled
        {
            get
            {
                if (Item == null)
                {
                    return false;
                }

                return Item.OrderDurationEnabled;
            }
        }

        public OrderType OrderType
        {
            get
            {
                if (Item == null)
                {
                    return OrderType.None;
                }

                return Item.OrderType;
            }
        }

        public OrderType[] SupportedOrderTypes
        {
            get
            {
                if (Item == null)
                {
                    return new [] { OrderType.None };
                }

                return Item.SupportedOrderTypes;
            }
        }

        public bool OrderTypeEnabled
        {
            get
            {
                if (Item == null)
                {
                    return false;
                }

                return Item.OrderTypeEnabled;
            }
        }

        public double TrailingStopPriceDistance
        {
            get
            {
                if (Item == null)
                {
                    return double.NaN;
                }

                return Item.TrailingStopPriceDistance;
            }
        }

        public TrailingStopMode TrailingStopMode
        {
            get
            {
                if (Item == null)
                {
                    return TrailingStopMode.None;
                }

                return Item.TrailingStopMode;
            }

            set
            {
                if (Item == null)
                {
                    return;
                }

                Item.TrailingStopMode = value;
            }
        }

        public double TrailingStopPriceChangeThreshold
        {
            get
            {
                if (Item == null)
                {
                    return double.NaN;
                }

                return Item.TrailingStopPriceChangeThreshold;
            }
        }

        /// <summary>
        /// Kept on the adapter, not on the item. A change notification is raised only when the
        /// value actually changes.
        /// </summary>
        public bool IsTrailingStopDistanceSetByUser
        {
            get
            {
                return _isTrailingStopDistanceSetByUser;
            }

            set
            {
                if (_isTrailingStopDistanceSetByUser != value)
                {
                    _isTrailingStopDistanceSetByUser = value;
                    OnPropertyChanged(IsTrailingStopDistanceSetByUserProperty);
                }
            }
        }

        public bool IsTrailingStopThresholdSetByUser
        {
            get
            {
                return _isTrailingStopThresholdSetByUser;
            }

            set
            {
                if (_isTrailingStopThresholdSetByUser != value)
                {
                    _isTrailingStopThresholdSetByUser = value;
                    OnPropertyChanged(IsTrailingStopThresholdSetByUserProperty);
                }
            }
        }

        public PriceValidity PriceValidity
        {
            get
            {
                if (Item == null)
                {
                    return PriceValidity.Undefined;
                }

                return Item.PriceValidity;
            }
        }

        public double InterestPerDay
        {
            get
            {
                // Only a CfdOpenOrderItem carries interest. Any other item type, or no item at all
                // (as yields null), gives NaN. The two properties below use the same rule.
                var cfdItem = Item as CfdOpenOrderItem;
                if (cfdItem != null)
                {
                    return cfdItem.Interest;
                }

                return double.NaN;
            }
        }

        public double BorrowingCostPerDay
        {
            get
            {
                var cfdItem = Item as CfdOpenOrderItem;
                if (cfdItem != null)
                {
                    return cfdItem.BorrowingCost;
                }

                return double.NaN;
            }
        }

        public double EstimatedCfdPrice
        {
            get
            {
                var cfdItem = Item as CfdOpenOrderItem;
                if (cfdItem != null)
                {
                    return cfdItem.EstimatedCfdPrice;
                }

                return double.NaN;
            }
        }

        public bool IsStopLimitPriceSetByUser
        {
            get
            {
                return _isStopLimitPriceSetByUser;
            }

            set
            {
                if (_isStopLimitPriceSetByUser != value)
                {
                    _isStopLimitPriceSetByUser = value;
                    OnPropertyChanged(IsStopLimitPriceSetByUserProperty);
                }
            }
        }

        /// <summary>
        /// The stop-limit price is stored in the item's PriceLevel2. The item's "PriceLevel2"
        /// notification is re-raised under StopLimitPrice.
        /// </summary>
        public double StopLimitPrice
        {
            get
            {
                if (Item == null)
                {
                    return double.NaN;
                }
                return Item.PriceLevel2;
            }
        }

        public bool LimitPriceEnabled
        {
            get { return Item != null && Item.LimitPriceEnabled; }
        }

        public PriceValueFormat PriceValueFormat
        {
            get
            {
                if (Item == null)
                {
                    return PriceValueFormat.NotDefined;
                }

                return Item.PriceValueFormat;
            }
        }

        public PriceValueFormat[] SupportedPriceValueFormats
        {
            get
            {
                if (Item == null)
                {
                    return new PriceValueFormat[] { };
                }

                return Item.SupportedPriceValueFormats;
            }
        } 
        #endregion Properties Item, Active, AmountValue, Amount, Price, PriceValue

        /// <summary>
        /// Set only in SetOrderType, and left unchanged when the requested type equals the current
        /// one.
        /// </summary>
        public bool HasChangedSideOfMarket { get; private set; }

        public bool HasItem
        {
            get { return Item != null; }
        }

        public bool IsOrderProcessing
        {
            get
            {
                // A processing item counts only while the adapter is Active, so an inactive
                // related order never shows as processing.
                return Item != null && Active && Item.State == OpenOrderItemState.Processing;
            }
        }

        /// <summary>
        /// Replaces the wrapped item and does nothing when the same item is passed again. The
        /// incoming item's changes are batched between BeginChanges and EndChanges, and the finally
        /// block ends the batch even if a step throws.
        /// </summary>
        public void SetItem(IOpenOrderItem value)
        {
            var oldActive = false;
            // Default mode for a fresh item: StopOrder for no item or a primary order,
            // StopLossOrder otherwise. The previous item's mode replaces this default when there
            // was one.
            var oldTrailingStopMode = (value == null || value.IsPrimaryOrder) ? TrailingStopMode.StopOrder : TrailingStopMode.StopLossOrder;

            if (Item != value)
            {
                if (Item != null)
                {
                    // Unsubscribe before switching so the old item no longer drives this adapter's
                    // notifications. Active and mode are read while Item still refers to the old
                    // item.
                    Item.PropertyChanged -= OpenOrderItem_OnPropertyChanged;
                    oldActive = Active;
                    oldTrailingStopMode = TrailingStopMode;
                }

                Item = value;

                if (Item != null)
                {
                    Item.BeginChanges();
                    Item.PropertyChanged += OpenOrderItem_OnPropertyChanged;

                    try
                    {
                        // A primary order is always active, and a related order inherits the old
                        // item's Active state. Example: switching from an inactive item to a
                        // stop-loss gives false | false = false, unless the prefill check below
                        // sets it to true.
                        Active = Item.IsPrimaryOrder | oldActive;

                        // For stop-loss and take-profit orders, the parent instrument's price
                        // distance data can force activation so related orders are pre-filled.
                        if (Item.IsStopLossOrder || Item.IsTakeProfitOrder)
                        {
                            if (Item.Parent.Instrument != null
                                && ClientStation.Shell.Instruments.GetPriceDistanceData(Item.Parent.Instrument).PrefillRelatedOrdersForOrders)
                            {
                                Active = true;
                            }
                        }

                        // Applied last, inside the batch, so the new item keeps the old mode.
                        TrailingStopMode = oldTrailingStopMode;
                    }
                    finally
                    {
                        Item.EndChanges(true);
                    }
                }

                // Raised after the batch ends and also when the new item is null, so bindings
                // re-read every forwarded property.
                OnPropertyChanged(ItemProperty);
            }
        }

        public void SetAmount(double amountValue, AmountInputFormat amountValueFormat)
        {
            if (Item == null)
            {
                return;
            }

            Item.SetAmount(amountValue, amountValueFormat);
        }

        public void SetPrice(double value, bool priceSetByUser)
        {
            if (Item == null)
            {
                return;
            }

            // Only a real change writes anything. The user flag is set before the price so the
            // item already knows the source when its Price changes. A NaN value always passes this
            // check because NaN never equals itself.
            if (Item.Price != value)
            {
                Item.IsPriceSetByUser = priceSetByUser;
                Item.Price = value;
            }
        }

        public void SetPriceValue(double value, bool priceSetByUser)
        {
            if (Item == null)
            {
                return;
            }

            if (Item.PriceValue != value)
            {
                Item.IsPriceSetByUser = priceSetByUser;
                Item.PriceValue = value;
            }
        }

        public void SetBuySellOpenClose(BuySellType buySell, OpenCloseType openClose)
        {
            if (Item == null)
            {
                return;
            }

            try
            {
                // Both fields change inside one batch, so the item handles side and open/close
                // together rather than one at a time.
                Item.BeginChanges();
                Item.BuySell = buySell;
                Item.OpenClose = openClose;
            }
            finally
            {
                Item.EndChanges(false);
            }
        }

        public void SetOrderDuration(OrderDuration value, bool isUserInteraction)
        {
            if (Item == null)
            {
                return;
            }

            // A repeated value and a duration type the item does not support are both ignored,
            // without an error.
            if (Item.OrderDuration == value)
            {
                return;
            }

            if (!IsSupportedOrderDuration(value.Duration))
            {
                return;
            }
            
            Item.SetOrderDuration(value, isUserInteraction);
        }

        public bool IsSupportedOrderDuration(DurationType orderDuration)
        {
            if (Item == null)
            {
                return false;
            }

            return Item.IsSupportedOrderDuration(orderDuration);
        }

        public bool IsOrderDurationSetByUser
        {
            get
            {
                if (Item == null)
                {
                    return false;
                }

                return Item.IsOrderDurationSetByUser;
            }
        }

        public void SetOrderType(OrderType value, bool isUserInteraction)
        {
            if (Item == null)
            {
                return;
            }

            if (Item.OrderType == value)
            {
                return;
            }

            // The flag is true when the change crosses between a stop type and Limit in either
            // direction, or when either the old or the new type is Market. Example: Limit to
            // Market gives true, and a change between two types that are neither Limit, Market nor
            // stop types gives false. The flag is computed from the old type, so it must run
            // before Item.SetOrderType.
            HasChangedSideOfMarket = TradeHelper.IsStopOrder(Item.OrderType) && value == OrderType.Limit
                                    || TradeHelper.IsStopOrder(value) && Item.OrderType == OrderType.Limit
                                    || value == OrderType.Market || Item.OrderType == OrderType.Market;
            Item.SetOrderType(value, isUserInteraction);
            // Recorded after every accepted change, including automatic ones from
            // ReselectPreviousOrderTypeIfNecessary.
            _lastSelectedOrderType = value;
        }

        public bool IsSupportedOrderType(OrderType orderType)
        {
            if (Item == null)
            {
                return false;
            }

            return Item.IsSupportedOrderType(orderType);
        }

        public void SetTrailingStopPriceDistance(double value)
        {
            if (Item == null)
            {
                return;
            }

            Item.TrailingStopPriceDistance = value;
        }

        public void SetPriceValueFormat(PriceValueFormat format, bool isSetByUser)
        {
            // Unlike the other setters, these two call Item directly without a null check.
            Item.SetPriceValueFormat(format, isSetByUser);
        }

        public void SetIsPriceValueFormatSetByUser(bool value)
        {
            Item.SetIsPriceFormatSetByUser(value);
        }

        public void SetTrailingStopPriceChangeThreshold(double value)
        {
            if (Item == null)
            {
                return;
            }

            Item.TrailingStopPriceChangeThreshold = value;
        }

        public void SetStopLimitPrice(double value)
        {
            if (Item == null)
            {
                return;
            }

            Item.PriceLevel2 = value;
        }

        /// <summary>
        /// Re-raises only the names listed here. Any other item notification, such as
        /// OrderTypeEnabled, does not reach this adapter's listeners.
        /// </summary>
        private void OpenOrderItem_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PriceLevel2")
            {
                OnPropertyChanged(StopLimitPriceProperty);
            }
            else if (e.PropertyName == TrailingStopPriceChangeThresholdProperty)
            {
                OnPropertyChanged(TrailingStopPriceChangeThresholdProperty);
            }
            else if(e.PropertyName == TrailingStopPriceDistanceProperty)
            {
                OnPropertyChanged(TrailingStopPriceDistanceProperty);
            }
            else if (e.PropertyName == "OrderType")
            {
                OnPropertyChanged("OrderType");
            }
            else if (e.PropertyName == OrderDurationProperty)
            {
                OnPropertyChanged(OrderDurationProperty);
            }
            else if (e.PropertyName == BuySellProperty)
            {
                OnPropertyChanged(BuySellProperty);
            }
            else if (e.PropertyName == "Amount")
            {
                OnPropertyChanged("Amount");
            }
            else if (e.PropertyName == "AmountValue")
            {
                OnPropertyChanged("AmountValue");
            }
            else if (e.PropertyName == "AmountValueFormat")
            {
                OnPropertyChanged("AmountValueFormat");
            }
            else if (e.PropertyName == TrailingStopModeProperty)
            {
                OnPropertyChanged(TrailingStopModeProperty);
            }
            else if (e.PropertyName == PriceEnabledProperty)
            {
                OnPropertyChanged(PriceEnabledProperty);
            }
            else if (e.PropertyName == ActiveProperty)
            {
                OnPropertyChanged(ActiveProperty);
            }
            else if (e.PropertyName == SupportedOrderTypesProperty)
            {
                // The order type is adjusted before SupportedOrderTypes is announced, so listeners
                // reading the new list also see a type drawn from it when a suggestion was found.
                ReselectPreviousOrderTypeIfNecessary();
                OnPropertyChanged(SupportedOrderTypesProperty);
            }
            else if (e.PropertyName == PriceProperty)
            {
                OnPropertyChanged(PriceProperty);
            }
            else if (e.PropertyName == PriceValueProperty)
            {
                OnPropertyChanged(PriceValueProperty);
            }
            else if (e.PropertyName == PriceIncrementProperty)
            {
                OnPropertyChanged(PriceIncrementProperty);
            }
            else if (e.PropertyName == PriceValueFormatProperty || e.PropertyName == SupportedPriceValueFormatsProperty)
            {
                OnPropertyChanged(e.PropertyName);
            }
        }

        /// <summary>
        /// Returns at once while the current order type is still in the supported list. Otherwise
        /// OrderHelper suggests a type from the last selected one, the new list and the side. The
        /// suggestion is applied as a non-user change, and if there is no suggestion the type is
        /// left as it is.
        /// </summary>
        private void ReselectPreviousOrderTypeIfNecessary()
        {
            // Only do this if the previously selected order type is no longer supported
            foreach (var orderType in SupportedOrderTypes)
            {
                if (orderType == OrderType)
                {
                    return;
                }
            }

            OrderType suggestedOrderType;
            if (OrderHelper.GetSuggestedOrderType(_lastSelectedOrderType, SupportedOrderTypes, BuySell, out suggestedOrderType))
            {
                SetOrderType(suggestedOrderType, false);
            }
        }

        /// <summary>
        /// NaN when no item is attached, otherwise the item's own base price.
        /// </summary>
        public double GetBasePrice() { return Item == null ? double.NaN : Item.GetBasePrice(); }

        /// <summary>
        /// Only detaches the handler. Because an event holds a reference to its subscriber, a
        /// still-attached item would keep this adapter alive and keep forwarding to it. The item
        /// itself is not disposed.
        /// </summary>
        public void Dispose()
        {
            if (Item != null)
            {
                Item.PropertyChanged -= OpenOrderItem_OnPropertyChanged;
            }
        }
    }
}
