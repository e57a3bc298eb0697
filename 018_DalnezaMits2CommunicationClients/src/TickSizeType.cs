namespace Dalneza.Mits2.Communication.Clients {
    /// <summary>
    /// There are no explicit values, so members are numbered from 0 in the order listed, and
    /// inserting a member shifts the ones after it.
    /// </summary>
    public enum TickSizeType {
        Order,
        Display,
        UnderlyingInstrument,
        ForexOptionStrike,
        ForexPipSize,
        ForexOptionBarrier,
        ToleranceOrder,
        MultiLegOrder
    }
}
