// Stand-in for the AcquireMedia NewsEdge API, written from the news library's (News) calls: alerts. An alert is a
// filter saved on the server under its UID (UpdateAsync saves it, DeleteAsync removes it); while it
// streams it delivers the stories the store publishes that match its filter and wires, first
// backfilled with the latest matching stories already published.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace AcquireMedia.NewsEdge.API.News
{
    public enum AlertState
    {
        Idle,
        Streaming
    }

    /// <summary>How much metadata headlines carry: Basic adds story codes and tickers.</summary>
    public enum MetaDataType
    {
        None,
        Basic
    }

    public class CompletedEventArgs : EventArgs
    {
        public CompletedEventArgs(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; private set; }
    }

    public class UpdateCompletedEventArgs : CompletedEventArgs
    {
        public UpdateCompletedEventArgs(Exception error) : base(error) { }
    }

    public class DeleteCompletedEventArgs : CompletedEventArgs
    {
        public DeleteCompletedEventArgs(Exception error) : base(error) { }
    }

    public class AlertMgrRetrievalCompletedEventArgs : CompletedEventArgs
    {
        public AlertMgrRetrievalCompletedEventArgs(Exception error, List<IAlert> alerts, int totalAllowed) : base(error)
        {
            Alerts = alerts;
            TotalAllowed = totalAllowed;
        }

        public List<IAlert> Alerts { get; private set; }
        public int TotalAllowed { get; private set; }
    }

    public class AlertEventArgs : CompletedEventArgs
    {
        public AlertEventArgs(Exception error, List<IHeadline> headlines) : base(error)
        {
            Headlines = headlines;
        }

        public List<IHeadline> Headlines { get; private set; }
    }

    public interface IAlertMgr
    {
        void RetrieveAsync(object userState, EventHandler<AlertMgrRetrievalCompletedEventArgs> completed);
        int TotalAllowed { get; }
        int TotalInUse { get; }
        int TotalAvailable { get; }
        IAlert CreateAlertObject(string uid);
        IAlert GetAlertObjectByUID(string uid);
    }

    public interface IAlert
    {
        string UID { get; }
        string FilterString { get; set; }
        void IncludeWireCodes(string wireCodes);
        bool BackFillEnabled { get; set; }
        MetaDataType MetaData { get; set; }
        AlertState State { get; }
        event EventHandler<AlertEventArgs> AlertReady;
        void UpdateAsync(object userState, EventHandler<UpdateCompletedEventArgs> completed);
        void DeleteAsync(object userState, EventHandler<DeleteCompletedEventArgs> completed);
        void StartStreamingAsync(object userState);
        void StopStreaming();
    }

    internal class AlertMgr : IAlertMgr
    {
        private readonly NewsEdgeSession _session;

        public AlertMgr(NewsEdgeSession session)
        {
            _session = session;
        }

        private List<Alert> Saved
        {
            get
            {
                _session.CheckConnected();
                return NewsStore.Instance.AlertsOf(_session.User);
            }
        }

        public int TotalAllowed
        {
            get { _session.CheckConnected(); return _session.Account.AlertsAllowed; }
        }

        public int TotalInUse
        {
            get
            {
                List<Alert> saved = Saved;
                lock (saved) return saved.Count;
            }
        }

        public int TotalAvailable
        {
            get { return Math.Max(0, TotalAllowed - TotalInUse); }
        }

        public void RetrieveAsync(object userState, EventHandler<AlertMgrRetrievalCompletedEventArgs> completed)
        {
            List<Alert> saved = Saved;
            int totalAllowed = TotalAllowed;
            ThreadPool.QueueUserWorkItem(state =>
            {
                List<IAlert> alerts;
                lock (saved) alerts = saved.Select(a => (IAlert)a.Attach(_session)).ToList();
                completed(this, new AlertMgrRetrievalCompletedEventArgs(null, alerts, totalAllowed));
            });
        }

        public IAlert CreateAlertObject(string uid)
        {
            _session.CheckConnected();
            return new Alert(_session, uid);
        }

        public IAlert GetAlertObjectByUID(string uid)
        {
            List<Alert> saved = Saved;
            lock (saved) return saved.Where(a => a.UID == uid).Select(a => a.Attach(_session)).FirstOrDefault();
        }

        /// <summary>Alerts this session streams learn that the connection has gone.</summary>
        internal void SessionStopped()
        {
            if (_session.User == null) return;
            List<Alert> saved = NewsStore.Instance.AlertsOf(_session.User);
            List<Alert> streaming;
            lock (saved) streaming = saved.Where(a => a.Session == _session && a.State == AlertState.Streaming).ToList();
            foreach (Alert alert in streaming)
            {
                alert.StopStreaming();
                alert.Raise(new ConnectionFailureException("The news session was stopped."), null);
            }
        }
    }

    internal class Alert : IAlert
    {
        private const int BackFillLimit = 50;
        private HashSet<string> _wires = new HashSet<string>();
        private Filter _filter;
        private bool _busy;

        public Alert(NewsEdgeSession session, string uid)
        {
            Session = session;
            UID = uid;
        }

        internal NewsEdgeSession Session { get; private set; }
        public string UID { get; private set; }
        public string FilterString { get; set; }
        public bool BackFillEnabled { get; set; }
        public MetaDataType MetaData { get; set; }
        public AlertState State { get; private set; }
        public event EventHandler<AlertEventArgs> AlertReady;

        public void IncludeWireCodes(string wireCodes)
        {
            _wires = Session.EntitledOf(NewsStore.Split(wireCodes));
        }

        /// <summary>A saved alert picked up by a later session streams to that session.</summary>
        internal Alert Attach(NewsEdgeSession session)
        {
            Session = session;
            return this;
        }

        /// <summary>Saves the alert on the server; a bad filter string or a full account fails it.</summary>
        public void UpdateAsync(object userState, EventHandler<UpdateCompletedEventArgs> completed)
        {
            BeginCall();
            List<Alert> saved = NewsStore.Instance.AlertsOf(Session.User);
            ThreadPool.QueueUserWorkItem(state =>
            {
                Exception error = null;
                try
                {
                    _filter = Filter.Parse(FilterString);
                    lock (saved)
                    {
                        if (!saved.Contains(this))
                        {
                            if (!saved.Any(a => a.UID == UID) && saved.Count >= Session.Account.AlertsAllowed)
                                throw new InvalidOperationException("All " + Session.Account.AlertsAllowed + " alerts of the account are in use.");
                            saved.RemoveAll(a => a.UID == UID);
                            saved.Add(this);
                        }
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                _busy = false;
                completed(this, new UpdateCompletedEventArgs(error));
            });
        }

        /// <summary>Removes the alert from the server; a streaming alert must be stopped first.</summary>
        public void DeleteAsync(object userState, EventHandler<DeleteCompletedEventArgs> completed)
        {
            if (State == AlertState.Streaming) throw new InvalidOperationException("The alert is streaming.");
            BeginCall();
            List<Alert> saved = NewsStore.Instance.AlertsOf(Session.User);
            ThreadPool.QueueUserWorkItem(state =>
            {
                lock (saved) saved.Remove(this);
                _busy = false;
                completed(this, new DeleteCompletedEventArgs(null));
            });
        }

        public void StartStreamingAsync(object userState)
        {
            BeginCall();
            List<Alert> saved = NewsStore.Instance.AlertsOf(Session.User);
            lock (saved)
            {
                if (!saved.Contains(this))
                {
                    _busy = false;
                    throw new InvalidOperationException("The alert has not been saved.");
                }
            }
            State = AlertState.Streaming;
            NewsStore.Instance.Published += OnPublished;
            ThreadPool.QueueUserWorkItem(state =>
            {
                _busy = false;
                if (BackFillEnabled)
                {
                    List<StoredStory> latest = NewsStore.Instance.Stories.Where(Matches).ToList();
                    Raise(null, latest.Skip(Math.Max(0, latest.Count - BackFillLimit)).ToList());
                }
            });
        }

        public void StopStreaming()
        {
            NewsStore.Instance.Published -= OnPublished;
            State = AlertState.Idle;
        }

        private void BeginCall()
        {
            Session.CheckConnected();
            if (_busy) throw new BusyException("Alert '" + UID + "' has a call in progress.");
            _busy = true;
        }

        private bool Matches(StoredStory story)
        {
            return _wires.Contains(story.Wire.Code) && _filter.Matches(story);
        }

        private void OnPublished(StoredStory story)
        {
            if (State == AlertState.Streaming && Matches(story))
            {
                Raise(null, new List<StoredStory> { story });
            }
        }

        internal void Raise(Exception error, List<StoredStory> stories)
        {
            EventHandler<AlertEventArgs> handler = AlertReady;
            if (handler != null)
            {
                handler(this, new AlertEventArgs(error, stories == null ? null : stories.Select(s => (IHeadline)new Headline(s, MetaData)).ToList()));
            }
        }
    }
}
