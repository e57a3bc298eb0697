/*
 * Declares the trade logic of an order leg and a set of property name strings; the leg reports
 * changes through two events and PropertyChanged, exposes prices, cost, amount and validation,
 * builds its parameters and can switch side.
 */
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IOrderLegSubTradeLogic : IInstrumentPriceFormattingAware, System.ComponentModel.INotifyPropertyChanged
    {
        event EventHandler TradeDataUpdated;
        event EventHandler<TradeFeedUpdateEventArgs> TradeFeedUpdate;

        bool IsTradingEnabled { get; set; }
        int OrderId { get; }
        IList<OrderBuySellType> SupportedOrderBuySellTypes { get; }
        string AccountId { get; }
        OrderBuySellType BuySell { get; }
        int Ratio { get; }
        IPrice Ask { get; }
        IPrice Bid { get; }
        IPrice Mid { get; }
        double Cost { get; }
        double OrderPrice { get; set; }
        double Amount { get; set; }
        bool HasValidTradeState { get; }
        IValidationResult ValidationResult { get; }
        IValidationResult AdditionalValidation { set; }

        //Methods
        IOrderLegTradeParameters CreateOrderLegParameters();

        //Limitations
        //BuySell can only be changed when there is no working order and SupportedOrderBuySellTypes has at least two values
        void SwitchBuySell();
    }

    /// <summary>
    /// Being const, each value is copied into calling assemblies when they compile, so changing one
    /// needs those callers rebuilt.
    /// </summary>
    public static class OrderLegSubTradeLogicConsts
    {
        /// <summary>
        /// These strings do not all match this interface's members: no InstrumentData property is
        /// declared, and AskPrice, BidPrice and MidPrice differ from Ask, Bid and Mid, so nameof on
        /// the members does not yield them.
        /// </summary>
        public const string PropertyNameInstrumentData = "InstrumentData";
        public const string PropertyNameAccountId = "AccountId";
        public const string PropertyNameBuySell = "BuySell";
        public const string PropertyNameRatio = "Ratio";
        public const string PropertyNameAskPrice = "AskPrice";
        public const string PropertyNameBidPrice = "BidPrice";
        public const string PropertyNameMidPrice = "MidPrice";
        public const string PropertyNameCost = "Cost";
        public const string PropertyNameOrderPrice = "OrderPrice";
    }
}
