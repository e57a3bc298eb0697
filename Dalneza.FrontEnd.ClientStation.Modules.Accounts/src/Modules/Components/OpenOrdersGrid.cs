/*
 * Defines three enums: OpenOrdersGridColumn; PositionStatus, which IPositionModelItem.Status
 * returns; and OpenOrderModelItemTypes.
 */
using Dalneza.FrontEnd.ClientStation.Services;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    /// <summary>
    /// Values are explicit and run from 0 to 42 with no gaps or repeats, so a new member can take
    /// 43 without shifting others; renumbering an existing member would make any integer already
    /// holding that number name a different column.
    /// </summary>
    public enum OpenOrdersGridColumn
    {
        InstrumentTypeIcon = 0,
        Market = 1,
        OrderTypeIcon = 2,
        Instrument = 3,
        InstrumentCategory = 4,
        ClientId = 5,
        ClientName = 6,
        Account = 7,
        AllocationKey = 8,
        PositionBuildUp = 9,
        SharePrice = 10,
        BuySell = 11,
        Amount = 12,
        Price = 13,
        OrderStatus = 14,
        StopLimitPrice = 15,
        DistanceToMarket = 16,
        TrailingStep = 17,
        OrderType = 18,
        Duration = 19,
        Remaining = 20,
        Filled = 21,   
        Order = 22,
        Relation = 23,
        RelatedPosition = 24,
        OrderTime = 25,
        OrderDate = 26,
        Exchange = 27,
        Sector = 28,
        TradeMakerId = 29,
        TradeIdea = 30,
        TrailingDistanceToMarket = 31,
        Symbol = 32,
        Description = 33,
        AlgorithmicOrderStrategy = 34,
        OptionStrike = 35,
        OptionExpiry = 36,
        OptionPutCallType = 37,
        OptionOpenCloseType = 38,
        LinkId = 39,
        OrderKey = 40,
        ForwardDate=41,
        Delay = 42
    }
    /// <summary>
    /// Open is 0, so a PositionStatus field left at its default value reads as Open.
    /// </summary>
    public enum PositionStatus 
    {
        Open          = 0,
        Locked        = 1,
        PartClosed    = 2,
        Closing       = 3,
        Closed        = 4,
        Allocated     = 5,
        Redemption    = 6
    }
    /// <summary>
    /// With no explicit values, Order is 0 and LinkHeader is 1, so inserting or reordering members
    /// changes those numbers, and the default value is Order.
    /// </summary>
    public enum OpenOrderModelItemTypes
    {
        Order,
        LinkHeader,
    }
}
