namespace Dalneza.PriceAlerter.SharedCommon
{
    /// <summary>
    /// Values are implicit from 0, so inserting an operator renumbers every one after it.
    /// </summary>
    public enum PolishOperatorType
    {
        // DefineStatement is intended for language definitions of the alerter, like define "8.0" as VersionInfo
        DefineStatement,
        Nop,
        Push,
        PushEnum,
        GreaterOrEqual,
        LessOrEqual,
        Tick,
        Volume,
        Traded,
        PercentChange,
        InstrumentUIC
    }
}
