/*
 * Exposes a statistics context that callers record into.
 */
namespace Dalneza.FrontEnd.ClientStation.Statistics
{
    public interface IStatisticsService
    {
        IStatisticsContext Statistics { get; }
    }
}
