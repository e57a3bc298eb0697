using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces
{
    /// <summary>
    /// Adapter for editing one open order; it fills its values only while Active is true.
    /// </summary>
    public interface IOpenOrderItemAdapter : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// this method is to specify an order being edited becomes active, 
        /// only in this case an adapter class fills its internal values with actual data to be shown on GUI
        /// UI has a flag to switch this state on and off
        /// </summary>
        IOpenOrderItem Item { get; }

        /// <summary>
        /// this method is to specify an order being edited becomes active, 
        /// only in this case an adapter class fills its internal values with actual data to be shown on GUI
        /// UI has a flag to switch this state on and off
        /// The value is set through unified method SetItem(), so don't set this property directly, otherwise it gets mixed with the properties which are inside the item object
        /// </summary>
        bool Active { get; set; }

        // InstrumentType.Stock   MonetaryValue, 
        // InstrumentType.Forex   AmountBaseCurrency, AmountTermCurrency
        // InstrumentType.Future  TermCurrency only
        // InstrumentType.Contract NotApplicable, 
        // InstrumentType.ContractOptions TermCurrency only?
        // InstrumentType.Cfd MonetaryValue,
        double Amount { get; }
        /// <summary>
        /// AmountValue is in AmountValueFormat, while Amount holds the plain amount.
        /// </summary>
        double AmountValue { get; }

        // each instrument type has its own set of fields, 
        // e.g the instrument type doesn't allow to set monetary value as amount so we can't modify amount in any other
        // value format that is default for the instrument type
        AmountInputFormat AmountValueFormat { get; set; }

        /// <summary>
        /// Price is the order price; PriceValue is the same price shown in PriceValueFormat.
        /// </summary>
        double Price { get; }
        double PriceValue { get; }
        PriceValueFormat PriceValueFormat { get; }
        PriceValueFormat[] SupportedPriceValueFormats { get; }
        double PriceValueMaximum { get; }
        double PriceIncrement { get; }
        ITickSizeScheme TickSizeScheme { get; }
        bool PriceEnabled { get; }
        /// <summary>
        /// True once an edit has moved the order price to the other side of the market.
        /// </summary>
        bool HasChangedSideOfMarket { get; }
        /// <summary>
        /// Check HasItem before reading order fields.
        /// </summary>
        bool HasItem { get; }
        bool IsOrderProcessing { get; }

        /// <summary>
        /// Enabled only for order types that carry a limit price.
        /// </summary>
        bool LimitPriceEnabled { get; }

        BuySellType BuySell { get; }
        OpenCloseType OpenClose { get; }
        /// <summary>
        /// Buy or sell and open or close are set together through SetBuySellOpenClose.
        /// </summary>
        OrderBuySellType[] SupportedBuySellTypes { get; }
        bool BuySellEnabled { get; }

        OrderDuration OrderDuration { get; }
        DurationType[] SupportedOrderDurations { get; }
        /// <summary>
        /// Maps each duration period to its end date, so the UI can show the expiry.
        /// </summary>
        System.Collections.Generic.Dictionary<DurationPeriod, DateTime> SupportedOrderDurationPeriodEndDates { get; }
        bool OrderDurationEnabled { get; }

        OrderType OrderType { get; }
        OrderType[] SupportedOrderTypes { get; }
        bool OrderTypeEnabled { get; }
        
        double TrailingStopPriceDistance { get; }
        TrailingStopMode TrailingStopMode { get; set; }
        double TrailingStopPriceChangeThreshold { get; }
        /// <summary>
        /// The set-by-user flags stop later automatic updates from overwriting a value the user
        /// entered.
        /// </summary>
        bool IsTrailingStopDistanceSetByUser { get; set; }
        bool IsTrailingStopThresholdSetByUser { get; set; }
        PriceValidity PriceValidity { get; }
        double InterestPerDay { get; }
        double BorrowingCostPerDay { get; }
        double EstimatedCfdPrice { get; }
        bool IsStopLimitPriceSetByUser { get; set; }
        double StopLimitPrice { get; }

        // requires item-ref to be specified in advance via SetItemReference method
        // the item(row) number must be set to \-2\ when new item is added
        // the item(row) number must be set to \-1\ when Current Item should be used (only after editing process started via EditOrder)
        void SetItem(IOpenOrderItem value);
        /// <summary>
        /// Sets value and format together so they stay consistent.
        /// </summary>
        void SetAmount(double amountValue, AmountInputFormat amountValueFormat);

        // this method doesn't imply any marking that price is set by user
        void SetPrice(double value, bool priceSetByUser);
        /// <summary>
        /// priceSetByUser marks whether the user entered the value, as opposed to an automatic
        /// update.
        /// </summary>
        void SetPriceValue(double value, bool priceSetByUser);
        void SetPriceValueFormat(PriceValueFormat format, bool isSetByUser);
        void SetIsPriceValueFormatSetByUser(bool value);

        /// <summary>
        /// Both values are set in one call so an order never gets a mismatched pair.
        /// </summary>
        void SetBuySellOpenClose(BuySellType buySell, OpenCloseType openClose);

        // this method allows to specify that OrderDuration is set by user
        void SetOrderDuration(OrderDuration value, bool isUserInteraction);
        /// <summary>
        /// Check support before calling SetOrderDuration.
        /// </summary>
        bool IsSupportedOrderDuration(DurationType orderDuration);
        bool IsOrderDurationSetByUser { get; }

        // this method allows to specify that OrderType is set by user
        void SetOrderType(OrderType value, bool isUserInteraction);
        /// <summary>
        /// Check support before calling SetOrderType.
        /// </summary>
        bool IsSupportedOrderType(OrderType orderType);

        void SetStopLimitPrice(double value);
        void SetTrailingStopPriceChangeThreshold(double value);
        void SetTrailingStopPriceDistance(double value);

        event EventHandler TradeStateUpdated;
        event EventHandler TradeDataUpdated;

        /// <summary>
        /// Raised when the edited order is canceled.
        /// </summary>
        event EventHandler<OrderCanceledEventArgs> OrderCancelled;

        /// <summary>
        /// Base price from which price value formats are worked out.
        /// </summary>
        double GetBasePrice();
    }
}
