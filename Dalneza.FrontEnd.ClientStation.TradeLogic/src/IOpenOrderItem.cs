using System;
using System.Collections.Generic;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
  /// <summary>
  /// One order of a possibly linked group; raises change and validation events and supports batched
  /// edits.
  /// </summary>
  public interface IOpenOrderItem : IValidator, INotifyPropertyChanged, ISupportInitialize
  {
    /// <summary>
    ///   Occurs when data refreshed
    /// </summary>
    event EventHandler DataRefresh;

    /// <summary>
    /// Raised when the item should be validated again.
    /// </summary>
    event EventHandler ValidationNeeded;

    PriceValidity PriceValidity { get; set; }

    /// <summary>
    /// Whether the price was entered by the user.
    /// </summary>
    bool IsPriceSetByUser { get; set; }

    double Cost { get; set; }

    double TotalOrNominalValue { get; set; }

    /// <summary>
    ///   The provided data is a position that is considered as closed (netted).
    /// </summary>
    bool IsPosition { get; set; }

    /// <summary>
    ///   Only the order types that can be set for this order
    /// </summary>
    OrderType[] SupportedOrderTypes { get; }

    /// <summary>
    /// Exactly one role among primary, stop loss, take profit and secondary OCO is expected.
    /// </summary>
    bool IsPrimaryOrder { get; }

    bool IsStopLossOrder { get; }

    bool IsTakeProfitOrder { get; }

    bool IsSecondaryOcoOrder { get; }

    ///<summary>Visual properties</summary>
    bool PriceEnabled { get; }

    bool LimitPriceEnabled { get; }

    bool BuySellEnabled { get; }

    bool OrderTypeEnabled { get; }

    bool OrderDurationEnabled { get; }

    /// <summary>
    /// Zero means the order has not been placed yet; validators treat that case more mildly.
    /// </summary>
    int OrderId { get; set; }

    OrderStatus OrderStatus { get; }

    OrderItemType ItemType { get; }

    /// <summary>
    ///   Current state of the object. Default value is Enabled.
    /// </summary>
    OpenOrderItemState State { get; set; }

    /// <summary>
    /// Link to other orders; if-done relations are handled as closing slaves by the validators.
    /// </summary>
    OpenOrderRelation OrderRelation { get; set; }

    bool Active { get; set; }

    double Price { get; set; }

    double PriceValue { get; set; }

    /// <summary>
    /// Upper limit for PriceValue.
    /// </summary>
    double PriceValueMaximum { get; }

    // 
    // Summary:
    //     Price value format
    PriceValueFormat[] SupportedPriceValueFormats { get; }

    PriceValueFormat PriceValueFormat { get; set; }

    double PriceIncrement { get; }

    double PriceLevel2 { get; set; }

    double TrailingStopPriceDistance { get; set; }

    double TrailingStopPriceChangeThreshold { get; set; }

    TrailingStopMode TrailingStopMode { get; set; }

    BuySellType BuySell { get; set; }

    OrderDuration OrderDuration { get; set; }
    /// <summary>
    /// Sets order duration from UI components.
    /// </summary>
    /// <param name="userInteraction"> Indicates if method is called from UI component </param>
    void SetOrderDuration(OrderDuration orderDuration, bool userInteraction);

    DurationType[] SupportedOrderDurations { get; }

    bool IsSupportedOrderDuration(DurationType orderDuration);

    Dictionary<DurationPeriod, DateTime> SupportedOrderDurationPeriodEndDates { get; }

    bool IsOrderDurationSetByUser { get; set; }

    bool IsAmountValid { get; }

    bool IsAmountValueValid { get; }

    double AmountValue { get; set; }

    AmountInputFormat AmountValueFormat { get; set; }

    double Amount { get; set; }

    double AmountFilled { get; set; }

    /// <summary>
    /// Amount minus AmountFilled; this is what validators compare with positions.
    /// </summary>
    double AmountRemaining { get; }

    AmountInputFormat[] SupportedAmountValueFormats { get; }

    OrderType OrderType { get; set; }

    /// <summary>
    /// Sets the order type.
    /// </summary>
    /// <param name="userInteraction">
    /// Indicates if method is called from UI component
    /// </param>
    void SetOrderType(OrderType orderType, bool userInteraction);

    // 
    // Summary:
    //     Indicates that OrderType is set by user. This property is available and set
    //     only if the object is under the hood of an OrderTradeLogic object, i.e. the
    //     OpenOrderItem can not work independently.
    bool IsOrderTypeSetByUser { get; set; }

    /// <summary>
    /// Owning trade logic.
    /// </summary>
    IOrderTradeLogic Parent { get; }

    /// <summary>
    ///   Has change ever happened
    /// </summary>
    bool HasOrderItemChanged { get; }

    /// <summary>
    ///   Has change happened since last check
    /// </summary>
    bool CheckOrderItemChanged(bool checkOrderRelations);

    /// <summary>
    ///   Sets the related position id.
    /// </summary>
    int RelatedPositionId { get; set; }

    /// <summary>
    ///   Sets the related position remaining amount.
    /// </summary>
    double RelatedPositionRemainingAmount { get; set; }

    /// <summary>
    ///   Sets the related order id.
    /// </summary>
    int RelatedOrderId { get; set; }

    /// <summary>
    ///   Sets the second related order id.
    /// </summary>
    int SecondRelatedOrderId { get; set; }

    /// <summary>
    ///   Sets the trade maker id.
    /// </summary>
    int TradeMakerId { get; set; }

    //
    // Summary:
    //     Allocation key id
    int AllocationKeyId { get; }
    /// <summary>
    ///   Gets the position build up.
    /// </summary>
    bool PositionBuildUp { get; }

    /// <summary>
    ///   Gets the correlation type.
    /// </summary>
    CorrelationTypes CorrelationType { get; }

    /// <summary>
    ///   Gets the original order.
    /// </summary>
    OrderInfo OriginalOrder { get; }

    /// <summary>
    /// Gets or sets the open order close.
    /// </summary>
    OpenCloseType OpenClose { get; set; }

    OrderBuySellType[] SupportedBuySell { get; }

    ITickSizeScheme TickSizeScheme { get; }

    bool IsSupportedOrderType(OrderType orderType);

    /// <summary>
    /// Pair each call with EndChanges so the batched notifications are released.
    /// </summary>
    void BeginChanges();

    /// <summary>
    /// Pass true to end the batch without sending a property change notification.
    /// </summary>
    void EndChanges(bool suppressProperyChangeNotification);

    /// <summary>
    /// Resets the item after the instrument changes.
    /// </summary>
    void ResetOrderItem(InstrumentData newInstrument, InstrumentData prevInstrument);

    /// <summary>
    /// Updates the item after the account changes.
    /// </summary>
    void OnAccountChanged(string account);

    void ResetAmount(InstrumentData instrument);

    void ResetAmount(InstrumentTypes instrumentType);

    /// <summary>
    /// Returns a copy, so the original can be compared with it.
    /// </summary>
    IOpenOrderItem Copy();

    /// <summary>
    /// Snapshot used by the contract option validators.
    /// </summary>
    OrderParameters GetOrderParameters();

    OrderTradeInfo GetOrderTradeInfo();

    void NotifyRefresh();

    /// <summary>
    /// Sets the amount in the given format, so AmountValue and Amount stay consistent.
    /// </summary>
    void SetAmount(double amountValue, AmountInputFormat amountValueFormat);

    /// <summary>
    /// Applies a validation result; the return value tells whether it was accepted.
    /// </summary>
    bool SetValidationResult(ValidationResult result);

    void UpdateSupportedOrderTypes(OrderType[] supportedOrderTypes);

    void UpdateSupportedOrderDurations(DurationType[] supportedOrderDurations);
    /// <summary>
    ///   Update the price, amount, order type, order duration and rls from the specified original orders.
    /// </summary>
    /// <param name="original"> original order informations. </param>
    /// <returns> <c>true</c> if successful; <c>false</c> otherwise. </returns>
    bool UpdateOriginalOrder(OrderInfo original);

    void UpdateSupportedAmountValueFormats();

    void UpdateAmount();

    void UpdatePrice(double price);

    void UpdateSupportedPriceValueFormats();

    void ResetPriceValueFormat(PriceDistanceData pdd);

    /// <summary>
    /// Sets the price value format.
    /// </summary>
    void SetPriceValueFormat(PriceValueFormat format, bool isSetByUser);

    void SetIsPriceFormatSetByUser(bool value);

    /// <summary>
    /// Limits SupportedOrderTypes to this filter.
    /// </summary>
    void SetSupportedOrderTypeFilter(OrderType[] orderTypesFilter);

    void SetPriceValueFormatUpdateStrategy(IPriceValueFormatStrategy strategy);

    /// <summary>
    /// Reference price for price distances and value formats.
    /// </summary>
    double GetBasePrice();

    /// <summary>
    /// Call this just before trading, so the parameters match the trade.
    /// </summary>
    void AdjustOrderParametersForTrade();
    ///<summary>Update order duration and rls for different orders</summary>
    IOpenOrderItem Update(IOpenOrderItem other);
  }
}
