/*
 * Lists legacy chart field names: value slots, time, open/high/low/close data, volume, interest
 * and bid/ask fields. Members take implicit values from zero in declaration order, so inserting or
 * moving one renumbers every later member.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Enumerations
{
    internal enum Legacy_FieldNames
    {
        VALUE1,
        VALUE2,
        VALUE3,
        VALUE4,
        VALUE5,
        INTERNAL_VALUE1,
        INTERNAL_VALUE2,
        INTERNAL_VALUE3,
        INTERNAL_VALUE4,
        TIME,
        CHART_OPEN_DATA,
        CHART_HIGH_DATA,
        CHART_LOW_DATA,
        CHART_CLOSE_DATA,
        Mid,
        HLC3,
        OC2,
        OHLC4,
        CHART_VOLUME_DATA,
        CHART_INTEREST_DATA,
        CHART_OPEN_ASK_DATA,
        CHART_CLOSE_ASK_DATA,
        CHART_HIGH_ASK_DATA,
        CHART_LOW_ASK_DATA,
        OPEN_BID,
        CLOSE_BID,
        OPEN_ASK,
        CLOSE_ASK,
        HIGH_BID,
        LOW_BID,
        HIGH_ASK,
        LOW_ASK,
    }
}
