
/*
 * How a display quantity is given: none, as a share count, or as a percentage of average depth.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Enums
{
    public enum DisplayQuantityMode
    {
        None = 0,
        Shares = 1,
        PercentAverageDepth = 2
    }
}
