/*
 * Lists the ten legacy chart types; members are numbered from zero in declaration order.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Enumerations
{
    internal enum Legacy_ChartType
    {
        LineChart,
        DotChart,
        LineDotChart,
        ForestChart,
        BarOHLCChart,
        BarHLCChart,
        CandleStickChart,
        BidAskChart,
        Staircase,
        Comparative
    }
}
