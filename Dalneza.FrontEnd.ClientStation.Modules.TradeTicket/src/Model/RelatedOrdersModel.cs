/*
 * Presents a trade ticket's take-profit (limit) and stop-loss orders as bindable properties over
 * an IRelatedOrdersProvider. Reads and setters go straight to the provider's order adapters. The
 * constructor subscribes to change events on the provider and on its primary, take-profit and
 * stop-loss adapters, and Dispose removes the same five handlers. Those handlers turn provider
 * property names into this class's own notifications, sometimes switching orders off first. The
 * only state held locally is a collapsed flag, a visible flag and a per-order-type cache of the
 * chosen stop price value format, which is cleared when the instrument or the primary order's Item
 * changes.
 */
using System;
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
    public class RelatedOrdersModel : NotifyPropertyChangedBase, IRelatedOrdersModel, IDisposable
    {
        #region Constants

        /// <summary>
        /// These are the names passed to OnPropertyChanged by the handlers below. Listeners compare
        /// against the string values, which do not always equal the member names
        /// (LimitPriceIncrementProperty is "LimitIncrement"). Changing a value changes what bound
        /// consumers observe.
        /// </summary>
        public const string SupportedStopOrderTypesProperty = "SupportedStopOrderTypes";
        public const string SupportedStopPriceValueFormatsProperty = "SupportedStopPriceValueFormats";
        public const string SupportedLimitPriceValueFormatsProperty = "SupportedLimitPriceValueFormats";
        public const string StopOrderTypeProperty = "StopOrderType";
        public const string ValidationProviderProperty = "ValidationProvider";
        public const string PrimaryOrderTypeProperty = "PrimaryOrderType";
        public const string StopPriceValueProperty = "StopPriceValue";
        public const string LimitPriceValueProperty = "LimitPriceValue";
        public const string StopPriceValueFormatProperty = "StopPriceValueFormat";
        public const string LimitPriceValueFormatProperty = "LimitPriceValueFormat";
        public const string LimitActiveProperty = "LimitActive";
        public const string StopActiveProperty = "StopActive";
        public const string LimitPriceIncrementProperty = "LimitIncrement";
        public const string StopPriceIncrementProperty = "StopIncrement";
        public const string PrimaryPriceProperty = "PrimaryPrice";
        public const string TrailingStepProperty = "TrailingStep";
        public const string StopLimitProperty = "StopLimit";
        public const string LimitOrdersEnabledProperty = "LimitOrdersEnabled";
        public const string StopOrdersEnabledProperty = "StopOrdersEnabled";
        /// <summary>
        /// This is not a property of this class: it is raised when the primary order type, its
        /// buy/sell side or the provider's Items change, as a signal to rebuild order state.
        /// </summary>
        public const string PropertyNameResetOrders = "ResetOrders";
        public const string ShouldMapAmountValidationProperty = "ShouldMapAmountValidation";
        #endregion

        /// <summary>
        /// Holds all order state except the format cache and the collapsed/visible flags; most
        /// members simply read from or write to its adapters.
        /// </summary>
        private readonly IRelatedOrdersProvider _model;
        /// <summary>
        /// Only two keys are ever written: OrderType.Stop and OrderType.TrailingStop, chosen by
        /// PreferredStopPriceValueFormat.
        /// </summary>
        private readonly Dictionary<OrderType, PriceValueFormat> _orderTypeToPriceValueFormatMap = new Dictionary<OrderType, PriceValueFormat>();
        private bool _isCollapsed;
        private bool _isVisible;

        /// <summary>
        /// shell and moduleProperties are null-checked but not stored. The provider's PrimaryOrder,
        /// TakeProfitOrder and StopLossOrder are dereferenced here without checks, so they must
        /// already exist.
        /// </summary>
        public RelatedOrdersModel(IRelatedOrdersProvider model, IShell shell, ITradeTicketModuleProperties moduleProperties)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            if (shell == null)
                throw new ArgumentNullException("shell");

            if (moduleProperties == null)
                throw new ArgumentNullException("moduleProperties");

            _model = model;
            // Every subscription here must have a matching removal in Dispose, or the provider
            // keeps this instance alive and keeps calling its handlers.
            _model.PropertyChanged += ModelPropertyChanged;
            _model.LocaleChanged += ModelLocaleChanged;
            _model.PrimaryOrder.PropertyChanged += PrimaryOrderPropertyChanged;
            _model.TakeProfitOrder.PropertyChanged += LimitOrderPropertyChanged;
            _model.StopLossOrder.PropertyChanged += StopOrderPropertyChanged;
            // If there is no real instrument yet, the initial synchronisation waits for the
            // provider's "Instrument" notification, which also calls OnInstrumentChanged.
            if (_model.Instrument != null && _model.Instrument != InstrumentData.NoInstrument)
            {
                OnInstrumentChanged();
            }
        }

        /// <summary>
        /// Removes the same five handlers that were attached in the constructor; it disposes
        /// nothing else.
        /// </summary>
        public void Dispose()
        {
            _model.PropertyChanged -= ModelPropertyChanged;
            _model.PrimaryOrder.PropertyChanged -= PrimaryOrderPropertyChanged;
            _model.TakeProfitOrder.PropertyChanged -= LimitOrderPropertyChanged;
            _model.StopLossOrder.PropertyChanged -= StopOrderPropertyChanged;
            _model.LocaleChanged -= ModelLocaleChanged;
        }

        #region IRelatedOrdersModel Members

        public PriceFormatFlags PriceFormatFlags => _model.PriceFormatFlags;
        public InstrumentData Instrument => _model.Instrument;

        public OrderType[] SupportedStopOrderTypes => _model.StopLossOrder.SupportedOrderTypes;

        public IValidator StopValidator => _model.StopLossOrder.Item;

        public IValidator LimitValidator => _model.TakeProfitOrder.Item;

        /// <summary>
        /// The setter writes through to the provider, so the provider's RelatedOrdersPanelCollapsed
        /// is the persisted value. The equality guard stops a loop when SetVisibility copies that
        /// value back.
        /// </summary>
        public bool IsCollapsed
        {
            get { return _isCollapsed; }
            set
            {
                if (_isCollapsed != value)
                {
                    _isCollapsed = value;
                    _model.RelatedOrdersPanelCollapsed = value;
                    OnPropertyChanged("IsCollapsed");
                }
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            protected set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }
        /// <summary>
        /// Any value other than Buy, including an unset side, yields false.
        /// </summary>
        public bool PrimaryOrderIsBuy => _model.PrimaryOrder.BuySell == BuySellType.Buy;

        /// <summary>
        /// Returns NaN unless the provider marks the price Valid and it is not NaN or the
        /// auto-suggest marker, so callers only need a single NaN check.
        /// </summary>
        public double LimitPrice
        {
            get
            {
                if (_model.TakeProfitOrder.PriceValidity != PriceValidity.Valid)
                    return double.NaN;
                double price = _model.TakeProfitOrder.Price;
                return PriceHelper.IsNaNOrAutoSuggestPriceValue(price) ? double.NaN : price;
            }
        }

        /// <summary>
        /// Applies the same filtering as LimitPrice, to the stop-loss order.
        /// </summary>
        public double StopPrice
        {
            get
            {
                if (_model.StopLossOrder.PriceValidity != PriceValidity.Valid)
                    return double.NaN;
                double price = _model.StopLossOrder.Price;
                return PriceHelper.IsNaNOrAutoSuggestPriceValue(price) ? double.NaN : price;
            }
        }

        /// <summary>
        /// Unlike LimitPrice, this does not check PriceValidity; it only maps NaN and the
        /// auto-suggest marker to NaN.
        /// </summary>
        public double LimitPriceValue
        {
            get
            {
                double priceValue = _model.TakeProfitOrder.PriceValue;
                return PriceHelper.IsNaNOrAutoSuggestPriceValue(priceValue) ? double.NaN : priceValue;
            }
        }

        /// <summary>
        /// Only the exact value -1.0 is mapped to NaN; every other value, including NaN, is
        /// returned unchanged.
        /// </summary>
        public double StopPriceValue
        {
            get
            {
                double priceValue = _model.StopLossOrder.PriceValue;
                return priceValue != -1.0 ? priceValue : double.NaN;
            }
        }

        public double LimitPriceValueMaximum => _model.TakeProfitOrder.PriceValueMaximum;

        public double StopPriceValueMaximum => _model.StopLossOrder.PriceValueMaximum;

        public double LimitPriceIncrement => _model.TakeProfitOrder.PriceIncrement;

        public double StopPriceIncrement => _model.StopLossOrder.PriceIncrement;

        public ITickSizeScheme LimitTickSizeScheme => _model.TakeProfitOrder.TickSizeScheme;

        public ITickSizeScheme StopTickSizeScheme => _model.StopLossOrder.TickSizeScheme;

        public bool LimitOrderActive
        {
            get { return _model.TakeProfitOrder.Active; }
            set { SetLimitOrderActive(value); }
        }

        public bool StopOrderActive
        {
            get { return _model.StopLossOrder.Active; }
            set { SetStopOrderActive(value); }
        }

        /// <summary>
        /// A nonzero OrderId means an existing order is being edited rather than a new one created.
        /// </summary>
        public bool IsEditingLimitOrder => _model.TakeProfitOrder.Item != null && _model.TakeProfitOrder.Item.OrderId != 0;

        public bool IsEditingStopOrder => _model.StopLossOrder.Item != null && _model.StopLossOrder.Item.OrderId != 0;

        /// <summary>
        /// The preference is recorded first, keyed by the current stop order type, and then the
        /// format is applied to the adapter with the flag set to true.
        /// </summary>
        public PriceValueFormat StopPriceValueFormat
        {
            get { return _model.StopLossOrder.PriceValueFormat; }
            set
            {
                PreferredStopPriceValueFormat = value;
                _model.StopLossOrder.SetPriceValueFormat(value, true);
            }
        }

        /// <summary>
        /// Any trailing stop variant collapses to the TrailingStop key and everything else to Stop,
        /// so one preference is kept per family. For example, picking a format while the stop is
        /// trailing stores it under TrailingStop; after switching to a plain stop, the Stop entry
        /// is read, or the current format is used when there is none.
        /// </summary>
        public PriceValueFormat PreferredStopPriceValueFormat
        {
            get
            {
                PriceValueFormat format;
                OrderType orderType = TradeHelper.IsTrailingStopOrder(StopOrderType) ? OrderType.TrailingStop : OrderType.Stop;
                return _orderTypeToPriceValueFormatMap.TryGetValue(orderType, out format) ? format : StopPriceValueFormat;
            }
            private set
            {
                OrderType orderType = TradeHelper.IsTrailingStopOrder(StopOrderType) ? OrderType.TrailingStop : OrderType.Stop;
                _orderTypeToPriceValueFormatMap[orderType] = value;
            }
        }

        /// <summary>
        /// Unlike the stop side, no preference is cached for the limit format.
        /// </summary>
        public PriceValueFormat LimitPriceValueFormat
        {
            get { return _model.TakeProfitOrder.PriceValueFormat; }
            set { _model.TakeProfitOrder.SetPriceValueFormat(value, true); }
        }

        /// <summary>
        /// SetOrderType is called only on a real change, so assigning the current type raises
        /// nothing from the adapter.
        /// </summary>
        public OrderType StopOrderType
        {
            get { return _model.StopLossOrder.OrderType; }
            set
            {
                IOpenOrderItemAdapter stopLossOrder = _model.StopLossOrder;
                if (stopLossOrder.OrderType != value)
                {
                    stopLossOrder.SetOrderType(value, true);
                }
            }
        }

        /// <summary>
        /// On top of IsOrderEnabled, the Exclusive relation flag is required, even though
        /// IsOrderEnabled accepts CreateNew alone. For example, relations of CreateNew without
        /// Exclusive give false. PositionBuildUp also disables limit orders.
        /// </summary>
        public bool LimitOrdersEnabled => IsOrderEnabled(isStopOrder: false) && ((_model.SupportedOrderRelationTypes & OrderRelationTypes.Exclusive) != OrderRelationTypes.None) && !_model.PositionBuildUp;

        /// <summary>
        /// Uses the same extra conditions as LimitOrdersEnabled, applied to the stop-loss side.
        /// </summary>
        public bool StopOrdersEnabled => IsOrderEnabled(isStopOrder: true) && ((_model.SupportedOrderRelationTypes & OrderRelationTypes.Exclusive) != OrderRelationTypes.None) && !_model.PositionBuildUp;

        public double TrailingStep
        {
            get { return _model.StopLossOrder.TrailingStopPriceChangeThreshold; }
            set { _model.StopLossOrder.SetTrailingStopPriceChangeThreshold(value); }
        }

        public double StopLimitPrice
        {
            get { return _model.StopLossOrder.StopLimitPrice; }
            set { _model.StopLossOrder.SetStopLimitPrice(value); }
        }

        public PriceValueFormat[] SupportedStopPriceValueFormats => _model.StopLossOrder.SupportedPriceValueFormats;

        public PriceValueFormat[] SupportedLimitPriceValueFormats => _model.TakeProfitOrder.SupportedPriceValueFormats;

        #endregion

        /// <summary>
        /// Visibility needs an instrument and both panel flags equal to true. The collapsed state
        /// is copied back from the provider through the IsCollapsed setter, which does nothing when
        /// the value is unchanged.
        /// </summary>
        private void SetVisibility()
        {
            IsVisible = ((_model.Instrument != null) && (_model.RelatedOrdersPanelEnabledFromSettings == true) && (_model.RelatedOrdersPanelEnabledFromState == true));
            IsCollapsed = _model.RelatedOrdersPanelCollapsed;
        }

        public void SetLimitOrderActive(bool desiredActiveState)
        {
            _model.TakeProfitOrder.Active = desiredActiveState;
        }

        public void SetStopOrderActive(bool desiredActiveState)
        {
            _model.StopLossOrder.Active = desiredActiveState;
        }

        public void SetLimitPriceValue(double value, bool priceSetByUser)
        {
            _model.TakeProfitOrder.SetPriceValue(value, priceSetByUser);
        }

        public void SetStopPriceValue(double value, bool priceSetByUser)
        {
            _model.StopLossOrder.SetPriceValue(value, priceSetByUser);
        }

        /// <summary>
        /// When the requested format matches the current one, the stored value is returned
        /// directly. Otherwise the validated LimitPrice is converted relative to the primary
        /// order's base price.
        /// </summary>
        public double GetLimitPriceValue(PriceValueFormat format)
        {
            // avoid unnecessary conversion
            if (LimitPriceValueFormat == format)
                return LimitPriceValue;
            double value;
            PriceValueFormatHelper.ConvertPriceToPriceValue(LimitPrice, GetBasePrice(), format, Instrument, true, out value);
            return value;
        }

        /// <summary>
        /// Same as GetLimitPriceValue, but it converts the validated StopPrice.
        /// </summary>
        public double GetStopPriceValue(PriceValueFormat format)
        {
            // avoid unnecessary conversion
            if (StopPriceValueFormat == format)
                return StopPriceValue;
            double value;
            PriceValueFormatHelper.ConvertPriceToPriceValue(StopPrice, GetBasePrice(), format, Instrument, true, out value);
            return value;
        }

        /// <summary>
        /// Decides each order separately. A closing primary order disables both. Otherwise an order
        /// needs instrument support, plus either CreateNew or Exclusive while the other order is
        /// not being edited. It then needs a free or absent allocation key, must not be blocked,
        /// and the primary order must not be algorithmic.
        /// </summary>
        private bool IsOrderEnabled(bool isStopOrder)
        {
            if (_model.PrimaryOrder != null && _model.PrimaryOrder.OpenClose == OpenCloseType.Close)
                return false;

            OrderRelationTypes orderRelationTypes = _model.SupportedOrderRelationTypes;
            InstrumentData instrumentData = _model.Instrument;
            IOpenOrderItemAdapter stopOrder = _model.StopLossOrder;
            IOpenOrderItemAdapter limitOrder = _model.TakeProfitOrder;

            bool isNew = (orderRelationTypes & OrderRelationTypes.CreateNew) != OrderRelationTypes.None;
            bool isExclusivelyExisting = (orderRelationTypes & OrderRelationTypes.Exclusive) != OrderRelationTypes.None;
            bool includeStopOrders = instrumentData != null && OrderTradeLogic.IncludeStopOrders(instrumentData.GetOrderTypes(_model.TradeSubType));
            bool includeLimitOrders = instrumentData != null && instrumentData.SupportsOrderType(OrderType.Limit, _model.TradeSubType);
            bool editingStop = stopOrder.Item != null && stopOrder.Item.OrderId != 0;
            bool editingLimit = limitOrder.Item != null && limitOrder.Item.OrderId != 0;

            // For example, with only Exclusive set and an existing limit order (nonzero OrderId)
            // being edited, the stop order is disabled while the limit order stays enabled if the
            // instrument supports Limit.
            bool stopOrderEnabled = includeStopOrders && (isNew || isExclusivelyExisting && !editingLimit);
            bool limitOrderEnabled = includeLimitOrders && (isNew || isExclusivelyExisting && !editingStop);
            AllocationKeyInfo allocationKey = _model.AllocationKey;
            // A missing allocation key counts as allowed; any status other than Free disables both
            // orders.
            bool allowOrder = allocationKey == null || allocationKey.Status == AllocationKeyStatus.Free;
            if (!allowOrder)
            {
                stopOrderEnabled = limitOrderEnabled = false;
            }

            // Applied after the allocation rule, so a blocked order stays off even when everything
            // else allows it.
            stopOrderEnabled &= !_model.IsOrderBlocked(OrderItemType.StopLoss);
            limitOrderEnabled &= !_model.IsOrderBlocked(OrderItemType.TakeProfit);

            if (_model.PrimaryOrder != null && TradeHelper.IsAlgorithmicOrder(_model.PrimaryOrder.OrderType)) // algo orders do not permit related orders
            {
                stopOrderEnabled = limitOrderEnabled = false;
            }

            return isStopOrder ? stopOrderEnabled : limitOrderEnabled;
        }

        /// <summary>
        /// Returns NaN when there is no primary order, which feeds straight into the price value
        /// conversions above.
        /// </summary>
        public double GetBasePrice()
        {
            var primaryOrder = _model.PrimaryOrder;
            return primaryOrder == null ? double.NaN : primaryOrder.GetBasePrice();
        }

        /// <summary>
        /// Both notifications are always raised together because each enablement depends on the
        /// other order's editing state.
        /// </summary>
        private void RaiseOrdersEnabledChanged()
        {
            OnPropertyChanged(LimitOrdersEnabledProperty);
            OnPropertyChanged(StopOrdersEnabledProperty);
        }

        /// <summary>
        /// Order matters: visibility is updated first, and orders that the new instrument does not
        /// allow are switched off before any notification, so listeners never see an active but
        /// disabled order.
        /// </summary>
        private void OnInstrumentChanged()
        {
            SetVisibility();

            if (!LimitOrdersEnabled)
                SetLimitOrderActive(false);

            if (!StopOrdersEnabled)
                SetStopOrderActive(false);

            // Several of these names are raised even though their values come from adapters that
            // may not have changed; listeners re-read everything for the new instrument.
            OnPropertyChanged(ShouldMapAmountValidationProperty);
            OnPropertyChanged(LimitOrdersEnabledProperty);
            OnPropertyChanged(StopOrdersEnabledProperty);
            OnPropertyChanged(SupportedLimitPriceValueFormatsProperty);
            OnPropertyChanged(SupportedStopPriceValueFormatsProperty);
            OnPropertyChanged(StopPriceValueFormatProperty);
            OnPropertyChanged(LimitPriceValueFormatProperty);
            OnPropertyChanged("Instrument");

            // Since Instruments are always loaded new objects, the price value format cache must
            // be clear at this point.
            _orderTypeToPriceValueFormatMap.Clear();
            // After the cache is cleared, it is seeded with the stop order's current format under
            // the key for the current stop type, so PreferredStopPriceValueFormat has a starting
            // value.
            if (_model != null && _model.StopLossOrder != null)
                PreferredStopPriceValueFormat = _model.StopLossOrder.PriceValueFormat;
        }

        #region RelatedOrdersProvider Event Handlers

        /// <summary>
        /// Maps provider property names to this class's notifications; names not listed are
        /// ignored.
        /// </summary>
        private void ModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Instrument":
                    OnInstrumentChanged();
                    break;

                // IsCollapsed is raised again even when SetVisibility left it unchanged, so
                // bindings always refresh.
                case "RelatedOrdersPanelCollapsed":
                case "RelatedOrdersPanelEnabledFromSettings":
                    SetVisibility();
                    OnPropertyChanged("IsCollapsed");
                    break;

                case "VisualState":
                    SetVisibility();
                    OnPropertyChanged("IsCollapsed");
                    break;

                case ValidationProviderProperty:
                    OnPropertyChanged(ValidationProviderProperty);
                    break;

                // A closing primary order makes IsOrderEnabled return false, so both related
                // orders are switched off before the enabled notifications go out.
                case "BuySell":
                    if (_model.PrimaryOrder != null && _model.PrimaryOrder.OpenClose == OpenCloseType.Close)
                    {
                        SetLimitOrderActive(false);
                        SetStopOrderActive(false);
                    }
                    RaiseOrdersEnabledChanged();
                    break;

                // Both affect the enablement rules, so only the enabled notifications are raised.
                case "SupportedOrderRelations":
                case "ValidationResult":
                    RaiseOrdersEnabledChanged();
                    break;

                case "Items":
                    OnPropertyChanged(PropertyNameResetOrders);
                    break;

                // A quote change produces a PrimaryPrice notification only when the primary order
                // is a market order.
                case "BidAsk":
                    if (_model.PrimaryOrder != null && _model.PrimaryOrder.OrderType == OrderType.Market)
                        OnPropertyChanged(PrimaryPriceProperty);
                    break;

                // Active orders are switched off, and their adapters raise Active themselves. The
                // enabled notifications are raised only if at least one order was already
                // inactive. For example, with both orders active, both are switched off and
                // nothing is raised here; with both inactive, both enabled notifications are
                // raised.
                case "PositionBuildUp":
                    bool settingsRaiseProperty = false;

                    if (LimitOrderActive)
                        SetLimitOrderActive(false);
                    else
                        settingsRaiseProperty = true;

                    if (StopOrderActive)
                        SetStopOrderActive(false);
                    else
                        settingsRaiseProperty = true;

                    if (settingsRaiseProperty)
                        RaiseOrdersEnabledChanged();

                    break;

            }
        }

        #region PrimaryOrder Event Handlers

        /// <summary>
        /// Forwards primary order changes. A buy/sell change resets the user-set format flag on
        /// both related orders, and a new Item empties the stop format cache.
        /// </summary>
        private void PrimaryOrderPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "OrderType":
                    OnPropertyChanged(PrimaryOrderTypeProperty);
                    OnPropertyChanged(PropertyNameResetOrders);
                    break;

                case "Price":
                    OnPropertyChanged(PrimaryPriceProperty);
                    break;

                case "BuySell":
                    _model.TakeProfitOrder.SetIsPriceValueFormatSetByUser(false);
                    _model.StopLossOrder.SetIsPriceValueFormatSetByUser(false);
                    OnPropertyChanged(PropertyNameResetOrders);
                    break;

                case "Item":
                    _orderTypeToPriceValueFormatMap.Clear();
                    break;
            }
        }

        #endregion

        #region Limit Order Event Handlers

        /// <summary>
        /// Translates take-profit adapter names into the Limit-prefixed names this class publishes.
        /// </summary>
        private void LimitOrderPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Active":
                    OnPropertyChanged(LimitActiveProperty);
                    break;

                case "PriceValue":
                    OnPropertyChanged(LimitPriceValueProperty);
                    break;

                case "PriceIncrement":
                    OnPropertyChanged(LimitPriceIncrementProperty);
                    break;

                case "PriceValueFormat":
                    OnPropertyChanged(LimitPriceValueFormatProperty);
                    break;

                case "SupportedPriceValueFormats":
                    OnPropertyChanged(SupportedLimitPriceValueFormatsProperty);
                    break;
            }
        }

        #endregion

        #region Stop Order Event Handlers

        /// <summary>
        /// Translates stop-loss adapter names; both trailing stop fields map to the single
        /// TrailingStep notification.
        /// </summary>
        private void StopOrderPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "OrderType":
                    OnPropertyChanged(StopOrderTypeProperty);
                    break;

                case "SupportedOrderTypes":
                    OnPropertyChanged(SupportedStopOrderTypesProperty);
                    break;

                case "SupportedPriceValueFormats":
                    OnPropertyChanged(SupportedStopPriceValueFormatsProperty);
                    break;

                case "Active":
                    OnPropertyChanged(StopActiveProperty);
                    break;

                case "PriceValue":
                    OnPropertyChanged(StopPriceValueProperty);
                    break;

                case "TrailingStopPriceChangeThreshold":
                case "TrailingStopPriceDistance":
                    OnPropertyChanged(TrailingStepProperty);
                    break;

                case "StopLimitPrice":
                    OnPropertyChanged(StopLimitProperty);
                    break;

                case "PriceValueFormat":
                    OnPropertyChanged(StopPriceValueFormatProperty);
                    break;

                case "PriceIncrement":
                    OnPropertyChanged(StopPriceIncrementProperty);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Re-raised under the name "Locale" so that bound formatting can refresh.
        /// </summary>
        private void ModelLocaleChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("Locale");
        }
        #endregion
    }
}
