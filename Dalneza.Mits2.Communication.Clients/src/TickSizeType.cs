/*
 * Eight tick size kinds, numbered 0 to 7 by declaration order, followed by aliases that each take
 * a base kind's value. Twelve aliases, from Orders to ForceOutright, resolve to Order (0). Aliases
 * cannot be told apart at run time, and ToString on such a value returns one of the equal names,
 * not necessarily the one the caller used.
 */
namespace Dalneza.Mits2.Communication.Clients {
    public enum TickSizeType {
        Order,
        Display,
        UnderlyingInstrument,
        ForexOptionStrike,
        ForexPipSize,
        ForexOptionBarrier,
        ToleranceOrder,
        MultiLegOrder,

        // Other names callers use for the kinds above.
        Orders = Order,
        Default = Order,
        Normal = Order,
        General = Order,
        Price = Order,
        OrderEntry = Order,
        IncrementsOnEntry = Order,
        MinOrderPriceIncrement = Order,
        Unrounded = Order,
        Undefined = Order,
        Momentary = Order,
        ForceOutright = Order,
        BestPriceGranularity = Display,
        InPips = ForexPipSize,
        FxSpotRounding = ForexPipSize,
        Strike = ForexOptionStrike,
        OptionStrike = ForexOptionStrike,
        Barrier = ForexOptionBarrier,
        Terminal = ForexOptionBarrier,
        InputSize = ForexOptionBarrier,
        MaxSlippage = ToleranceOrder,
        Distances = ToleranceOrder,
        MultiLegged = MultiLegOrder,
        MinOrderPriceIncrementMultiLeg = MultiLegOrder
    }
}
