/*
 * Declares a statistics scope. It records named events, counts and durations, each with optional
 * parameters. It can open sub-contexts, end itself, collect its items and merge another context
 * into itself. It is itself an IStatisticsItem, is disposable, and exposes a ContextClosing event.
 */
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Statistics
{
    public interface IStatisticsContext : IStatisticsItem, System.IDisposable
    {
        bool Active { get; }
        void Track(
            string name, string parameterName, string paramenterValue);
        /// <summary>
        /// parameters defaults to null, so callers can leave it out.
        /// </summary>
        void Track(
            string name, IDictionary<string, string> parameters = null);
        void TrackCount(
            string name, string parameterName, string paramenterValue);
        void TrackCount(
            string name, IDictionary<string, string> parameters = null);
        void TrackStartDuration(
            string name, string parameterName, string paramenterValue);
        void TrackStartDuration(
            string name, IDictionary<string, string> parameters = null);
        /// <summary>
        /// The stop call takes only the name, so the name is what links each stop to its
        /// TrackStartDuration.
        /// </summary>
        void TrackStopDuration(string name);
        /// <summary>
        /// timed defaults to NotTimed.
        /// </summary>
        IStatisticsContext CreateSubContext(string name, TimedStatistics timed = TimedStatistics.NotTimed);
        void EndContext();
        List<IStatisticsItem> Collect();
        IStatisticsContext Parent { get; }

        event System.EventHandler<ContextClosingEventArgs> ContextClosing;
        void Merge(IStatisticsContext context);
    }
}
