using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System;

namespace Dalneza.Mits2.Communication
{

    /// <summary>
    /// Translation of some elements in the IDL file.<br/>
    /// IDL file is ms/mt/mtmessages.h
    /// 
    /// <para>
    /// [?]: Seems to not be used anywhere
    /// </para>
    /// </summary>
    /// <remarks>Probably the best description of what the different flags are for is SourceContols/Client_Metatrader3/ClientAttributes.cs (or the combination of IDL file and MMP Messages documentation)</remarks>
    [Serializable]
    [Flags]

    public enum TradeDataAttributes
    {

        /// <summary>No attributes.</summary>
        None = 0,

        /// <summary>
        /// CFD Market Making Mode.
        /// </summary>
        [ComAliasName("ClmAttrCFDMM")]
        CfdMarketMakingMode = 1, // [?]

        /// <summary>
        /// Price is a Volume-Weighted-Average-Price
        /// </summary>
        [ComAliasName("ClmAttrPriceVWAP")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Vwap")]
        PriceVwap = 2, // [?]

        ///<summary>
        /// Only permitted if using a ClientType = UserClient, and user have GroupWebAccess and AllowedToUseSites for a site
        /// specifying the new "UseStpInSite" attribute.
        ///</summary>
        [ComAliasName("ClmAttrOrderSTP")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Stp")]
        OrderStp = 4,

        ///<summary>
        /// DMA-Quote indicator (client). 
        /// </summary>
        [ComAliasName("ClmAttrOrderDMA")]
        OrderDma = 8,

        /// <summary>
        /// Order size exceeds 120% of max size for instrument. (BrokerLib sets for policy?) Read JSON instead!!!
        /// </summary>
        [ComAliasName("ClmAttrOrderSizeWarning")]
        OrderSizeWarning = 16,

        /// <summary>
        /// Order price is too far from market price. (BrokerLib sets for policy?) Read JSON instead!!!
        /// </summary>
        [ComAliasName("ClmAttrOrderPriceWarning")]
        OrderPriceWarning = 32, // [?]

        ///<summary>
        /// Exported Heavy orders which need a trade ticket.
        /// </summary>
        [ComAliasName("ClmAttrOrderTradeTicketRequest")]
        OrderTradeTicketRequest = 64,

        /// <summary>
        /// Request to view a quote outside opening hours.
        /// </summary>
        [ComAliasName("ClmAttrMarketClosedWarning")]
        MarketClosedWarning = 128,

        /// <summary>The user has entered a manual price.</summary>
        [ComAliasName("ClmAttrManualQuote")]
        ManualQuote = 256,

        /// <summary>Overruled Spot Limits (SIMON aggregate option)?!!!</summary>
        [ComAliasName("ClmAttrMarketMakingSuspended")]
        MarketMakingSuspended = 512,

        /// <summary>
        /// The user has chosen to see manipulated prices.
        /// </summary>
        [ComAliasName("ClmManipulatedPrices")]
        ManipulatedPrices = 1024,

        /// <summary>
        /// The user has chosen to see delayed prices.
        /// </summary>
        [ComAliasName("ClmDelayedPrices")]
        DelayedPrices = 2048,

        /// <summary>
        /// SIMON have updated Price by request from the Join/Pass button.
        /// </summary>
        [ComAliasName("ClmAttrOrderJoinRequest")]
        OrderJoinRequest = 4096,

        ///<summary>
        /// SIMON has received a quote with the "ReasonIndicative" flag set on the price event.
        ///</summary>
        [ComAliasName("ClmAttrShortTradeDisabled")]
        ShortTradeDisabled = 8192,

        /// <summary>
        /// Order size exceeds the maximum order size for the instrument. (BrokerLib sets for policy?) Read JSON instead!!!
        /// </summary>
        [ComAliasName("ClmAttrLargeOrderWarning")]
        LargeOrderError = 32768,
        JoinRequest = OrderJoinRequest,
        DelayedPrice = DelayedPrices,
        PriceDelayed = DelayedPrices,
        PricesManipulated = ManipulatedPrices,
        ModifiedPrice = ManipulatedPrices,
        PriceModified = ManipulatedPrices,
        AccountIsMMOrDMA = CfdMarketMakingMode,
        Dma = OrderDma,
        Direct = OrderDma,
        PriceDma = OrderDma,
        IsForexDMA = OrderStp,
        ExceedsValueLimit = OrderSizeWarning,
        LargeOrderValueWarning = OrderSizeWarning,
        ExceedsAmountLimit = LargeOrderError,
        LargeOrderAmountError = LargeOrderError,
        CallbackRequest = OrderTradeTicketRequest,
        ModelPrice = 0x4000,
        Headstack = 0x10000,
        LargeIocOrderAmountError = 0x20000,
        PriceConverting = 0x40000,
        PriceInvalid = 0x80000,

    }
}
