using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Dalneza.FrontEnd.ClientStation.IO;

namespace Dalneza.FrontEnd.ClientStation.Statistics
{
    /// <summary>
    /// Provides access to statistics settings and functionality.
    /// </summary>
    [ClientStationService]
    internal class StatisticsService : ClientStationServiceBase, IStatisticsService
    {
        /// <summary>
        /// Local list of collected statistics items.
        /// </summary>
        readonly List<IStatisticsItem> _collectedItems = new List<IStatisticsItem>();
        /// <summary>
        /// Local application context.
        /// </summary>
        readonly StatisticsContext _appContext;
        /// <summary>
        /// Timer for periodic flushing.
        /// </summary>
        readonly Timer _timer;
        /// <summary>
        /// Local reference to shell.
        /// </summary>
        IShell _shell;
        /// <summary>
        /// Cache of the "statistics enabled" value.
        /// </summary>
        bool _statisticsEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="StatisticsService"/> class.
        /// </summary>
        public StatisticsService()
        {
            // The application context is the root context returned by Statistics and is collected
            // on every flush.
            _appContext = new StatisticsContext("Application", null, TimedStatistics.None);
            _timer = new Timer();
            // 3600000 ms is one hour between periodic flushes.
            _timer.Interval = 3600000;
            _timer.Tick += Timer_Tick;
            _timer.Start();
        }

        /// <summary>
        /// Initializes the service.
        /// </summary>
        /// <param name="shell">Shell object.</param>
        public override void Initialize(IShell shell)
        {
            base.Initialize(shell);
            _shell = shell;
            // The setting is cached here and refreshed only by the SettingsChanged notification,
            // so a flush uses the value from the last notification.
            _statisticsEnabled = _shell.Settings.StatisticsEnabled;
            _shell.Notification += Shell_Notification;
        }

        /// <summary>
        /// Refreshes the cached "statistics enabled" value when the setting changes.
        /// </summary>
        private void Shell_Notification(object sender, NotifyEventArgs e)
        {
            ClientStationEvent eventType = e.EventType;
            // Only the StatisticsEnabled setting refreshes the cache; other setting changes are
            // ignored.
            if (eventType == ClientStationEvent.SettingsChanged && e.Data.ToString() == "StatisticsEnabled")
            {
                _statisticsEnabled = _shell.Settings.StatisticsEnabled;
            }
        }

        /// <summary>
        /// Releases resources and flushes the remaining statistics.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_shell != null)
                {
                    _shell.Notification -= Shell_Notification;
                }

                if (_timer != null)
                {
                    _timer.Stop();
                    _timer.Dispose();
                }

                // The last statistics are collected and flushed before the context is disposed,
                // after the timer is stopped so no tick runs during the final flush.
                if (_appContext != null)
                {
                    CollectStats();
                    _appContext.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Collects statistics from the application context and flushes them.
        /// </summary>
        private void CollectStats()
        {
            // Failures are logged and swallowed so that a timer tick or disposal is never
            // interrupted by a statistics error.
            try
            {
                _collectedItems.AddRange(_appContext.Collect());
                Flush();
            }
            catch (Exception ex)
            {
                ClientStation.Log.Error("Error while collecting statistics.", ex);
            }
        }

        /// <summary>
        /// Saves the collected items if statistics are enabled and clears the list.
        /// </summary>
        private void Flush()
        {
            // An empty list skips the file entirely, so no empty document or archive work occurs.
            if (_collectedItems.Count == 0)
            {
                return;
            }

            // When statistics are disabled, items are still dropped below, so nothing collected
            // while disabled is saved later.
            if (_statisticsEnabled)
            {
                string path = Path.Combine(_shell.GetLocalGenericApplicationDataFolder(), "TorlaRo-stats.xml");
                // A new repository is created on every flush, so the file is reloaded and the
                // archive checked each time.
                StatisticsRepository repository = new StatisticsRepository(path);
                repository.Save(_collectedItems);
            }

            _collectedItems.Clear();
        }

        /// <summary>
        /// Periodically collects statistics.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            CollectStats();
        }

        #region IStatisticsService Members

        /// <summary>
        /// Gets the context of the application. This is the root context for statistics.
        /// </summary>
        public IStatisticsContext Statistics
        {
            get { return _appContext; }
        }

        #endregion
    }
}
