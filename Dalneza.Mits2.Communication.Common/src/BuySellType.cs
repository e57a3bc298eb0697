using System;
using System.Runtime.InteropServices;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// The type of buy/sell.
    /// </summary>
    [Serializable]
    public enum BuySellType
    {
        /// <summary>
        /// No buy/sell type specified.
        /// </summary>
        None = 0,

        /// <summary>
        /// An ordinary buy.
        /// </summary>
        [ComAliasName("ClmBuy")]
        Buy = 1,

        /// <summary>
        /// An ordinary sell (short sell allowed).
        /// </summary>
        [ComAliasName("ClmSell")]
        Sell = 2,

        /// <summary>
        /// A maximum slippage buy/sell.
        /// </summary>
        MaxSlippage = 3,
        BUY = Buy,
        BuyTrade = Buy,
        Bid = Buy,
        Ask = Sell,
        Offer = Sell,
        SellTrade = Sell,
        NotSet = None,
        NotApplicable = None,
        Undefined = None,
        Unknown = None,
        Unspecified = None,
        Empty = None,
        NoSide = None,
        InvalidBuySell = None,
        sNone = None,
    }
}
