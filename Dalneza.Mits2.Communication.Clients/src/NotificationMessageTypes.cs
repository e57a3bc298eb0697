using System;
using System.Runtime.InteropServices;

namespace Dalneza.Mits2.Communication.Clients {
    /// <summary>
    /// This is a bit set. Single flags take one bit each, and the combinations further down are
    /// sums of distinct bits, so + works the same as |.
    /// </summary>
    [Serializable, Flags]
    // ReSharper disable once InconsistentNaming
    public enum NotificationMessageTypes {
        /// <summary>
        /// Bits 0x20 to 0x80 are unused, so Trade starts at 0x100.
        /// </summary>
        None = 0,

        /// <summary>
        /// Message requires Confirmation
        ///</summary>
        [ComAliasName("ClmNMTConfirmed")]
        Confirmed = 0x01,

        /// <summary>
        /// Message can be discarded by User
        ///</summary>
        [ComAliasName("ClmNMTDiscardable")]
        Discardable = 0x02,

        /// <summary>
        /// Message contains an URL for help
        ///</summary>
        [ComAliasName("ClmNMTIsURL")]
        IsUrl = 0x04,

        /// <summary>
        /// Warning Message
        ///</summary>
        [ComAliasName("ClmNMTWarning")]
        Warning = 0x08,

        /// <summary>
        /// Global broadcast message
        ///</summary>
        [ComAliasName("ClmNMTBrodcast")]
        Broadcast = 0x10,

        /// <summary>
        /// Message related to a trade
        ///</summary>
        [ComAliasName("ClmNMTTrade")]
        Trade = 0x100,

        /// <summary>
        /// Margin related
        ///</summary>
        [ComAliasName("ClmNMTMargin")]
        Margin = 0x200,

        /// <summary>
        /// Trailing stop price moved
        ///</summary>
        [ComAliasName("ClmNMTTrailingOrderPriceMoved")]
        TrailingOrderPriceMoved = 0x400,

        /// <summary>
        /// MIFID related
        /// </summary>
        [ComAliasName("ClmMFIDRelated")]
        MifidRelated = 0x800,

        /// <summary>
        /// Contains XmlBlob
        /// </summary>
        [ComAliasName("ClmNMTBlob")]
        XmlBlobMessage = 0x1000,

        /// <summary>
        /// Contains PublishId
        /// </summary>
        [ComAliasName("ClmNMTContainsPublishId")]
        ContainsPublishId = 0x2000,

        /// <summary>
        /// Contains Json Blob
        /// </summary>
        JsonBlobMessage = 0x4000,

        /// <summary>
        /// Blocking message
        /// </summary>
        BlockingMessage = 0x8000,

        //Combinations


        /// <summary>
        /// Broadcast + Discardable
        /// </summary>
        // ReSharper disable once InconsistentNaming
        [ComAliasName("ClmNMTBrodcastMessage")]
        BroadcastMessage = Broadcast + Discardable,

        /// <summary>
        /// Trade + Confirmed + ContainsPublishId
        /// </summary>
        [ComAliasName("ClmNMTTradeConfirmation")]
        TradeConfirmation = Trade + Confirmed + ContainsPublishId,

        /// <summary>
        /// Sum of four distinct bits: 0x200 + 0x08 + 0x01 + 0x2000 = 0x2209.
        /// </summary>
        [ComAliasName("ClmNMTMarginCall")]
        MarginCall = Margin + Warning + Confirmed + ContainsPublishId,


        /// <summary>
        /// TrailingOrderPriceMoved + Discardable
        /// </summary>
        [ComAliasName("ClmNMTTrailingOrderPriceMovedMessage")]
        [Obsolete("Removed from COM interface?")]
        TrailingOrderPriceMovedMessage = TrailingOrderPriceMoved + Discardable,

        /// <summary>
        /// MifidRelated + Confirmed
        /// </summary>
        [ComAliasName("ClmMFIDChangeNotification")]
        MifidChangeNotification = MifidRelated + Confirmed,

        /// <summary>
        /// XmlBlobMessage + Confirmed
        /// </summary>
        [ComAliasName("ClmNMTBlobConfirmed")]
        XmlBlobMessageConfirmed = XmlBlobMessage + Confirmed,

        /// <summary>
        /// XmlBlobMessage + Discardable
        /// </summary>
        [ComAliasName("ClmNMTBlobDiscardable")]
        XmlBlobMessageDiscardable = XmlBlobMessage + Discardable,


        /// <summary>
        /// XmlBlobMessage + Confirmed + Discardable
        /// </summary>
        [ComAliasName("ClmNMTBlobConfirmedDiscardable")]
        XmlBlobMessageConfirmedDiscardable = XmlBlobMessage + Confirmed + Discardable,

        // Names the connection and the shell test the flags by
        IsConfirmable = Confirmed,
        HasTime = ContainsPublishId,
        ServerEvent = XmlBlobMessage,
        ClientResponse = JsonBlobMessage,
        Blocking = BlockingMessage,
        ForceInfo = Confirmed,
        RemoteBroadcast = BroadcastMessage,
        Alart = XmlBlobMessageConfirmed
    }
}
