/*
 * Declares the trade logic of a whole order form: a primary order item with OCO, stop loss and
 * take profit items, a position, and the account, instrument and mode over them. It is an
 * IValidator like ITradeLogic, exposes that underlying logic as TradeLogic, and reports data, mode
 * and order results through events. Items are reached through four properties, the Add overloads,
 * Create and Get, while ExecuteOrders and EnableExecuteOrder return bool.
 */
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.Collections.Generic;
using System.ComponentModel;


namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// ISupportInitialize adds BeginInit and EndInit, which by that interface's contract bracket a
    /// batch of initialization.
    /// </summary>
    public interface IOrderTradeLogic : IValidator, INotifyPropertyChanged, ISupportInitialize
    {
        event EventHandler<ApproveOrdersEventArgs> ApproveOrders;
        event EventHandler BidAskChanged;
        event EventHandler DataChanged;
        event EventHandler ModeChanged;
        event EventHandler OrdersRejected;
        event EventHandler OrdersPlaced;
        event EventHandler<EventArgs<int>> PrimaryOrderClosed;
        event EventHandler OrdersChanged;
        event EventHandler<MessageEventArgs> UserMessage;
        event EventHandler BeforeBeginExecuteOrders;

        ITradeLogic TradeLogic { get; }
        /// <summary>
        /// Set-only here, though ITradeLogic exposes AllocatedAccounts with a getter as well.
        /// </summary>
        List<Account> AllocatedAccounts { set; }
        IOpenOrderItem OrderPrimary { get; }
        IOpenOrderItem OrderSecondaryOco { get; }
        IOpenOrderItem OrderSecondaryStopLoss { get; }
        IOpenOrderItem OrderSecondaryTakeProfit { get; }
        bool IsClosePositionMode { get; }
        bool ResetAllocationKeyAfterTrade { get; set; }
        bool AutoAllocationKeySelectionEnabled { get; set; }
        int AllocationKeyId { get; }
        bool CanExecuteOrders { get; }
        bool EnableBeforeOrder { get; }
        bool CanEnableExecuteOrder { get; }
        string RejectReasonText { get; }
        IOpenOrderItem WorkingOrder { get; }
        bool IsChangesDefered { get; }
        bool Working { get; }

        string Account { get; set; }
        AllocationKeyInfo AllocationKey { get; set; }
        InstrumentData Instrument { get; set; }
        bool IsTradingEnabled { get; set; }
        OrderTradeLogicMode Mode { get; set; }
        bool ModeChangeAllowed { get; set; }
        IOpenOrderItem Position { get; set; }
        bool PositionBuildUp { get; set; }
        PositionInfo RelatedPosition { get; set; }
        OrderRelationTypes SupportedOrderRelations { get; }
        TradingSafetyFlags TradingSafetySettings { get; set; }
        OrderType[] SupportedOrderTypes { get; }
        OrderType[] GetSupportedOrderTypes(InstrumentData instrument, TradeSubTypes tradeSubType);
        DurationType[] SupportedOrderDurations { get; }
        DurationType[] GetSupportedOrderDurations(InstrumentData instrument, TradeSubTypes tradeSubType);
        bool IsSupportedOrderDuration(DurationType orderDuration);
        AmountInputFormat[] SupportedAmountValueFormats { get; }
        bool IsSupportedAmountValueFormat(AmountInputFormat amountValueFormat);

        /// <summary>
        /// Allocation can be checked per related OrderItemType here or, through
        /// AllowRelatedOrdersBasedOnAllocation, with no argument.
        /// </summary>
        bool OrderBlockedDueToAllocation(OrderItemType relatedOrderType);
        bool AllowRelatedOrdersBasedOnAllocation();
        PriceValueFormat[] SupportedPriceValueFormats { get; }

        bool EnableAdvancedAmountValueFormats { get; set; }
        bool EnableAdvancedPriceValueFormats { get; set; }
        bool IsOwnerInIntradayNettingMode { get; }

        //Methods
        IOpenOrderItem Add(OrderInfo orderInfo);
        IOpenOrderItem Add(OrderItemType selection);
        IOpenOrderItem Add(IOpenOrderItem item);
        /// <summary>
        /// The only Add overload with no return value; it takes both the item and the OrderItemType
        /// it goes in as.
        /// </summary>
        void Add(IOpenOrderItem item, OrderItemType type);
        IOpenOrderItem Create(OrderInfo orderInfo);
        IOpenOrderItem CreateOpenOrderItem();
        /// <summary>
        /// create defaults to true, so Get(type) alone passes true and a caller must pass false
        /// explicitly to opt out.
        /// </summary>
        IOpenOrderItem Get(OrderItemType selectionId, bool create = true);
        bool EnableExecuteOrder();
        bool ExecuteOrders();
        /// <summary>
        /// Both flags default to false, so a call naming only updateOrderPrice passes false for
        /// alwaysUpdateTradeLogic and settingPrincipalProperty.
        /// </summary>
        bool RequestPriceUpdate(AutoSuggestOrderPrices updateOrderPrice,
            bool alwaysUpdateTradeLogic = false,
            bool settingPrincipalProperty = false);
        void SetAmount(double amountValue, AmountInputFormat amountValueFormat);
        void Validate();
        void OnUserMessage(string text, MessageType messageType);
        void Dispose();

        /// <summary>
        /// The strategy's GetSupportedPriceValueFormats takes an IOrderTradeLogic as its parent
        /// argument, so a strategy set here receives an object of this type when asked.
        /// </summary>
        void SetPriceValueFormatUpdateStrategy(IPriceValueFormatStrategy priceValueFormatStrategy);

        double GetBasePrice();
        bool IsDmaPrice { get; }
        TradeSubTypes TradeSubType { get; }
        TradeSubTypes DefaultTradeSubType(InstrumentData instrument, string account);
        bool IsEditingPositionRelatedOrders { set; }
    }
}
