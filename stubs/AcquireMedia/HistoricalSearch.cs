// Stand-in for the AcquireMedia NewsEdge API, written from the news library's (News) calls: historical search.
// It finds the published stories in a date range (server time) that match the filter string and
// wires, newest first, and hands them out HeadlineLimit at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace AcquireMedia.NewsEdge.API.News
{
    public class HistoricalSearchCompletedEventArgs : CompletedEventArgs
    {
        public HistoricalSearchCompletedEventArgs(Exception error, List<IHeadline> headlines, bool isNextPageAvailable) : base(error)
        {
            Headlines = headlines;
            IsNextPageAvailable = isNextPageAvailable;
        }

        public List<IHeadline> Headlines { get; private set; }
        public bool IsNextPageAvailable { get; private set; }
    }

    public interface IHistoricalSearch : IDisposable
    {
        string FilterString { get; set; }
        int HeadlineLimit { get; set; }
        void IncludeWireCodes(string wireCodes);
        /// <summary>Start and end in the server's time zone.</summary>
        void Range(DateTime start, DateTime end);
        void StartAsync(object userState);
        void StartNextPageAsync(object userState);
        event EventHandler<HistoricalSearchCompletedEventArgs> Completed;
    }

    internal class HistoricalSearch : IHistoricalSearch
    {
        private readonly NewsEdgeSession _session;
        private HashSet<string> _wires = new HashSet<string>();
        private DateTime _start = DateTime.MinValue;
        private DateTime _end = DateTime.MaxValue;
        private List<StoredStory> _results;
        private int _nextPage;
        private bool _disposed;

        public HistoricalSearch(NewsEdgeSession session)
        {
            _session = session;
        }

        public string FilterString { get; set; }
        public int HeadlineLimit { get; set; }
        public event EventHandler<HistoricalSearchCompletedEventArgs> Completed;

        public void IncludeWireCodes(string wireCodes)
        {
            _wires = _session.EntitledOf(NewsStore.Split(wireCodes));
        }

        public void Range(DateTime start, DateTime end)
        {
            _start = start;
            _end = end;
        }

        /// <summary>Runs the search and delivers its first page; nothing found is a NoResultException.</summary>
        public void StartAsync(object userState)
        {
            _session.CheckConnected();
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    if (_start < NewsStore.ToServerTime(DateTime.UtcNow).AddDays(-_session.ServerInfo.HistoricalDepth))
                        throw new RefineQueryErrorException("The range starts before the " + _session.ServerInfo.HistoricalDepth + " days of history the server keeps.");
                    Filter filter = Filter.Parse(FilterString);
                    _results = NewsStore.Instance.Stories
                        .Where(s => _wires.Contains(s.Wire.Code))
                        .Where(s => NewsStore.ToServerTime(s.Utc) >= _start && NewsStore.ToServerTime(s.Utc) <= _end)
                        .Where(filter.Matches)
                        .OrderByDescending(s => s.Utc).ToList();
                    if (_results.Count == 0) throw new NoResultException("No headlines match the search.");
                    _nextPage = 0;
                    DeliverPage(_results);
                }
                catch (Exception ex)
                {
                    Raise(new HistoricalSearchCompletedEventArgs(ex, null, false));
                }
            });
        }

        public void StartNextPageAsync(object userState)
        {
            _session.CheckConnected();
            List<StoredStory> results = _results;
            if (results == null) throw new InvalidOperationException("The search has not been started.");
            ThreadPool.QueueUserWorkItem(state => DeliverPage(results));
        }

        private void DeliverPage(List<StoredStory> results)
        {
            List<IHeadline> page = results.Skip(_nextPage * HeadlineLimit).Take(HeadlineLimit)
                .Select(s => (IHeadline)new Headline(s, MetaDataType.Basic)).ToList();
            _nextPage++;
            Raise(new HistoricalSearchCompletedEventArgs(null, page, _nextPage * HeadlineLimit < results.Count));
        }

        private void Raise(HistoricalSearchCompletedEventArgs args)
        {
            EventHandler<HistoricalSearchCompletedEventArgs> handler = Completed;
            if (handler != null && !_disposed) handler(this, args);
        }

        public void Dispose()
        {
            _disposed = true;
            _results = null;
        }
    }
}
