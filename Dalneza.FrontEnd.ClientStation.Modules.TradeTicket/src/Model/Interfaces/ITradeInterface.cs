using System;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Netting;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    /// <summary>
    /// A trade interface holds trade data and validates it. BeginChanges and EndChanges bracket a
    /// batch of updates, and IsPropertyChangeAllowed guards the setters.
    /// </summary>
    public interface ITradeInterface : IValidator, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Must run before any other member; the trade logic is made through the factory for the
        /// given interface type.
        /// </summary>
        void Initialize(ITradeLogicFactory tradeLogicFactory, TradeInterfaceType tradeInterfaceType,
            IShell shell, IServiceProviderExt serviceProvider, ISynchronizeInvoke synchronize);
        /// <summary>
        /// Pair every BeginChanges with one EndChanges so batched updates are raised together.
        /// </summary>
        void BeginChanges();
        void EndChanges();
        
        // a trade logic should be directly accessible to configure trade process redirection
        // ResumeTradeLogic and SuspendTradeLogic are obsolete for redirection
        ITradeLogic TradeLogic { get; }
        /// <summary>
        /// Trade logic seen as an order trade logic, for order specific work.
        /// </summary>
        IOrderTradeLogic OrderTradeLogic { get; }

        event EventHandler TradeDataUpdated;
        event EventHandler TradeStateUpdated;
        event EventHandler<MessageEventArgs> UserMessage;
        event EventHandler<ApproveOrderTradeEventArgs> ApproveOrderTrade;
        event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;

        /// <summary>
        /// Check this before setting properties, for example while a trade is pending.
        /// </summary>
        bool IsPropertyChangeAllowed { get; }
        InstrumentData Instrument { get; }
        bool IsTradingEnabled { get; }
        BuySellType BuySell { get; set; }
        double Amount { get; }
        double AmountValue { get; set; }
        AmountInputFormat AmountValueFormat { get; set; }
        AmountInputFormat[] SupportedAmountValueFormats { get; }
        /// <summary>
        /// Converts an amount between input formats. canTradeZeroAndNegativePrices allows a
        /// conversion at a zero or negative price, which is refused by default.
        /// </summary>
        double ConvertAmount(double valueToConvert, AmountInputFormat from, AmountInputFormat to, bool canTradeZeroAndNegativePrices = false);
        /// <summary>
        /// AmountValue must stay within MaxAmount.
        /// </summary>
        double MaxAmount { get; }
        double NominalValueBuy { get; }
        double NominalValueSell { get; }
        double OrderNominalValue { get; }
        double CurrencyPerTickValue { get; }
        Account Account { get; }
        /// <summary>
        /// The allocation key affects SupportedOrderTypes; see SetSupportedOrderTypesFilter.
        /// </summary>
        AllocationKeyInfo AllocationKey { get; set; }
        bool AutoAllocationKeySelectionEnabled { get; set; }
        bool ResetAllocationKeyAfterTrade { get; set; }
        NetPosition NetPosition { get; }
        bool PositionBuildUp { get; set; }
        /// <summary>
        /// While a trade is pending, a second trade should not be placed.
        /// </summary>
        bool IsTradePending { get; }
        bool IsTradeDataValid { get; }
        Price DealerBid { get; }
        Price DealerAsk { get; }
        bool SupportsBoxedPrice { get; }
        double BoxedPrice { get; }
        bool IsDirtyPrice { get; }
        bool IsDmaPrice { get; }
        TradeSubTypes TradeSubType { get; }
        /// <summary>
        /// Valid prices are not always valid for trade or for margin; check the matching flag
        /// before each use.
        /// </summary>
        bool HasValidPrices { get; }
        bool AreCurrentPricesValidForTrade { get; }
        bool AreCurrentPricesValidForMargin { get; }
        bool EnableTradeFeed { get; set; }
        OrderDuration OrderDuration { get; }
        /// <summary>
        /// Second price level, used by order types that need two prices.
        /// </summary>
        double PriceLevel2 { get; }
        double TrailingStopPriceDistance { get; }
        double TrailingStopPriceChangeThreshold { get; }
        
        // OrderParameters contains everything to place an order
        // if instrument type isn't forex - parameters won't contain any info about trade direction
        // if instrument type is forex - parameters will contain info about trade type - sell|buy
        OrderParameters GetAdvancedOrderTradeOrderParameters(AdvancedTradeType trade);

        /// <summary>
        /// Used with OrderType; for non forex instruments OrderType is always Limit.
        /// </summary>
        double OrderPrice { get; set; }
        
        // OrderType will be always Limit for an instrument being not forex
        // there is a method OrderType SupportedOrderTypes(); to gets a supported on a current alias order types
        OrderType OrderType { get; set; }
        OrderType[] SupportedOrderTypes { get; }

        // SupportedOrderTypes property must be updated barely setting filter for it.
        // This method is used to resolve situation with recursion dependencies between SupportedOrderTypes and AllocationKeyInfo
        //
        // Note that order types that were set in a filter are subjects to valid filtering 
        // so even when you're calling SetSupportedOrderTypesFilter(OrderTypes.Limit, OrderTypes.MarketOnClose) and all of this means that
        // the instrument supports Limit order type - they will not be returned from SupportedOrderTypes until SupportedOrderTypes is subsequently updated.
        void SetSupportedOrderTypesFilter(OrderType[] orderTypes);

        /// <summary>
        /// When true, the trade also carries an open or close flag.
        /// </summary>
        bool SupportsOpenCloseType { get; }
        /// <summary>
        /// Sets value and format in one step so they never disagree.
        /// </summary>
        void SetAmount(double amountValue, AmountInputFormat amountValueFormat);
        /// <summary>
        /// The ContractParameter object with all current selected paramaters(amount, side, etc...).
        /// For the instrument which allows to combine trade parameters in a single order we must have a possibility to specify
        /// each type of trade esplicitly without a need to change one on the model.
        /// E.g try convert a slider position to order parameters - this property can't return slided data, because current trade mode may be different.
        /// So sliderCombineProperty is needed.
        /// Please use it to convert slider values to the ContractParameter class object.
        /// </summary>        
        ContractParameters GetContractParameters();
        /// <summary>
        /// Capability flags for the current instrument and trade logic; UI sections are shown only
        /// when their flag is true.
        /// </summary>
        bool SupportsAllocation { get; }
        bool SupportsPositionBuildUp { get; }
        bool SupportsPositions { get; }
        bool SupportsOrders { get; }
        bool SupportsMargin { get; }
        bool SupportsVolatilityAndGreeks { get; }

        /// <summary>
        /// This properties shows whether this trade sub-type is suspended or not.
        /// Only in a non suspended state a TradeTicketController could use this TradeInterface.
        /// In another case a TradeInterface is reserved for special needs (mainly while this TradeInterface is playing a role of a temporary holder for UnderlyingTradeInterface)
        /// </summary>
        bool IsTradeLogicSuspended { get; }

        // the method to suspend a current trade logic to prevent its further usage
        void SuspendTradeLogic();

        // the method to resume a suspended earlier trade logic to be able to use it again
        void ResumeTradeLogic();

        /// <summary>
        /// This method returns a value indicating whether an order type is supported
        /// by the trading logic or not.
        /// </summary>
        /// <param name="orderType">The order type to be checked whether it is supported.</param>
        /// <returns>A value indicating whether the specified order type is supported or not.</returns>
        bool IsSupportedOrderType(OrderType orderType);
    }
}
