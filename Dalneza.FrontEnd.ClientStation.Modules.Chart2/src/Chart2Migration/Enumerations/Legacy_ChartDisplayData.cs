/*
 * Lists the two legacy chart data sides: Bid and Ask.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Enumerations
{
    internal enum Legacy_ChartDisplayData
    {
        Bid,
        Ask
    }
}
