/*
 * Wraps one streaming news subscription on top of the NewsEdge alert API. The constructor checks
 * its inputs and turns the query into a server filter string and an encoded wire list. Start finds
 * or creates an alert keyed by the subscription id, configures it and pushes it to the server
 * synchronously, then hooks AlertReady and starts streaming. Each headline batch is converted on a
 * worker thread and raised through StreamingNewsReady, and errors go to OnNewsErrorOccurred. Stop
 * unhooks, stops and deletes the alert under a lock, and Dispose calls Stop and then releases the
 * creation event. After a reconnect the alert is sent to the server again, and subscribers get
 * either the error or an empty batch.
 */
namespace News.Feed.AcquireMedia
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;

    using global::AcquireMedia.NewsEdge.API.News;
    using News.Common;
    using Exception = News.Feed.Common.Exception;

    using News.Feed.Common;

    /// <summary>
    /// A subscription that owns one server-side alert, shares _alert between the caller's thread
    /// and the API callback thread, and uses _alertSyncRoot and _alertCreated to order Start and
    /// Stop.
    /// </summary>
    internal class StreamingNews : Subscription
    {
        /// <summary>
        /// Raised from OnSearchResultsReady on a worker thread, not on the API thread. Stop sets it
        /// to null when the alert was streaming, which drops all subscribers.
        /// </summary>
        public event EventHandler<StreamingNewsReadyEventArgs> StreamingNewsReady;

        /// <summary>
        /// The wait in milliseconds (30 seconds) that both Start and Stop allow for _alertCreated
        /// to be signalled.
        /// </summary>
        private const Int32 AlertCreationTimeout = 30000;

        private NewsEdgeSession       _newsTrade;
        private readonly  string      _filter;
        private readonly  string      _includedWires;
        /// <summary>
        /// Guards _alert while Start attaches the handler and while Stop detaches, deletes and
        /// clears it.
        /// </summary>
        private readonly  object      _alertSyncRoot = new object();
        private           IAlert      _alert;
        /// <summary>
        /// Set at the end of a successful CreateAlert and never reset, so every later wait returns
        /// at once. Dispose closes it and sets it to null.
        /// </summary>
        private           ManualResetEvent _alertCreated = new ManualResetEvent( false );
        private           TimeZoneChanger  _tzInfo;
        private readonly  NewsSubscriptionQuery _query;
        /// <summary>
        /// True from the moment Start begins creating the alert. Stop checks it so that teardown
        /// runs at most once for each successful Start.
        /// </summary>
        private           Boolean                 _started;

        internal StreamingNews(NewsEdgeSession newsTrade, SubscriptionInfo subscriptionInfo, 
            NewsSubscriptionQuery query, AMConnectionSettings settings)
            : base (subscriptionInfo)
        {
            // Each null or empty argument is rejected before any field is assigned, so a
            // half-built object never reaches Start.
            if (null == newsTrade)
            {
                throw new ArgumentNullException( "newsTrade", "Parameter 'newsTrade' is null." );
            }

            if (null == subscriptionInfo)
            {
                throw new ArgumentException( "Parameter 'subscriptionInfo' is null.", "subscriptionInfo" );
            }

            if (String.IsNullOrEmpty( subscriptionInfo.SubscriptionId ) )
            {
                throw new ArgumentException( "Parameter 'subscriptionId' is null or empty.", "subscriptionInfo" );
            }

            if (null == query)
            {
                throw new ArgumentNullException( "query", "Parameter 'query' is null." );
            }

            // Holds the timestamp offset and daylight-saving settings that are passed into
            // headline conversion in SearchResultsAsyncWorker.
            this._tzInfo       = new TimeZoneChanger (settings.TimestampAdjustmentMinutes, settings.TimestampObservesDaylightSaving );
            this._newsTrade    = newsTrade;
            this._query        = query;
            this._filter       = FilterString.FilterStringBuilder.Build( query );
            // A "*" filter matches everything. It is only allowed when the query itself asked for
            // everything. For example, Filter "IBM" that builds to "*" throws FilterException,
            // while Filter "*" with an empty SubFilter is accepted.
            if ("*" == this._filter )
            {
                if ( (!String.IsNullOrEmpty( query.Filter ) && query.Filter.Trim() != "*") ||
                    (!String.IsNullOrEmpty( query.SubFilter ) && query.SubFilter.Trim() != "*"))
                {
                    throw new Exception.FilterException("Filter string has become an everything filter.");
                }
            }
            // The built filter must fit the limit reported by the server for this session,
            // otherwise construction fails and the offending string goes into the message.
            if (this._filter.Length > newsTrade.ServerInfo.FilterMaxLength)
            {
                throw new Exception.FilterException(
                    "Filter string is invalid, length {0}, max length {1}, Filter string {2}.",
                    this._filter.Length, newsTrade.ServerInfo.FilterMaxLength, this._filter);
            }
            // Encodes the included and excluded sources against the source tree. An empty result
            // makes Start return without creating an alert.
            this._includedWires= SourcesEncoding.Encode( query.Sources, query.SourcesExcluded, DataStructureResources.Instance.Sources.NodeTree );
        }

        /// <summary>
        /// The alert UID is the subscription id, so CreateAlert reuses any alert the server already
        /// holds under that id.
        /// </summary>
        private String AlertUID
        {
            get { return this.SubscriptionId; }
        }

        /// <summary>
        /// Call order matters. The alert is created, configured and updated on this thread, then
        /// the handler is attached before streaming starts, so no batch arrives while nothing is
        /// listening.
        /// </summary>
        public void Start()
        {
            Singleton<ServiceLocator>.Instance.GetService<ILog>().Trace(
                "News.Feed.AcquireMedia:: StreamingNews.Start(), subscriptionId = {0}, _filter = {1}, _includedWires = {2}", 
                SubscriptionId, this._filter, this._includedWires);

            // No wires means nothing can be streamed. The method logs this and returns with
            // _started still false, so a later Stop does nothing.
            if (String.IsNullOrEmpty(this._includedWires))
            {
                Singleton<ServiceLocator>.Instance.GetService<ILog>().Debug(
                    "Unable to start streaming news subscription '{0}' for user '{1}' as no news wires are specified. Does user have access to any news?",
                    SubscriptionId, 
                    this.UserId);
                return;
            }

            // Set before CreateAlert and cleared again if it throws, so a failed start leaves Stop
            // with no work to do. The exception still reaches the caller.
            this._started = true;
            try
            {
                CreateAlert();
            }
            catch
            {
                this._started = false;
                throw;
            }

            // CreateAlert sets the event only after the update succeeds. If the event is not
            // signalled within AlertCreationTimeout, Start fails with StreamingNewsAlertException.
            if (!this._alertCreated.WaitOne( AlertCreationTimeout, false ) )
            {
                throw new Exception.StreamingNewsAlertException( "Timeout creating alert" );
            }

            lock (this._alertSyncRoot)
            {
                // A Stop running at the same time may already have cleared the alert under the
                // lock. In that case streaming is not started.
                if (null == this._alert)
                {
                    return;
                }
                this._alert.AlertReady += StreamingHeadlineHandler;
                // Streaming is asynchronous. Batches then arrive through StreamingHeadlineHandler.
                this._alert.StartStreamingAsync( null );
            }
        }

        /// <summary>
        /// Tears down the alert that Start created. It is guarded by _started, and it waits for any
        /// creation still in progress so that it can clean up properly.
        /// </summary>
        public void Stop()
        {
            // The flag is cleared before any teardown work, so a second or concurrent call returns
            // at once.
            if (!this._started)
            {
                return;
            }
            this._started = false;

            //
            //  If the alert is still being created when are told to stop, then wait for it to be created
            //  so that we can tidy up properly.
            if (( null != this._alertCreated ) &&
                ( !this._alertCreated.WaitOne( AlertCreationTimeout, false ) ))
            {
                throw new Exception.StreamingNewsAlertException("Alert is not created.");
            }

            // The null test is made again inside the lock because a concurrent Stop or Start may
            // change _alert in between.
            if (null != this._alert)
            {
                lock (this._alertSyncRoot)
                {
                    if (null != this._alert)
                    {
                        Singleton<ServiceLocator>.Instance.GetService<ILog>().Trace(
                            "News.Feed.AcquireMedia:: StreamingNews.Stop(), " +
                            "stopping streaming news from server, subscriptionId = '{0}'.",
                            this.SubscriptionId);

                        // Detached first so that no further batches are dispatched while the alert
                        // is being stopped and deleted.
                        this._alert.AlertReady -= StreamingHeadlineHandler;

                        // StopStreaming is called only in the Streaming state. An alert that was
                        // created but never started skips straight to deletion.
                        if (AlertState.Streaming == this._alert.State)
                        {
                            this._alert.StopStreaming();
                            this.StreamingNewsReady = null;
                        }

                        try 
                        {
                            // Blocks until DeleteAsync completes. A null result is logged as a
                            // timeout, and an Error on the result is logged as a failure.
                            DeleteCompletedEventArgs deleteCompleted = Utilities.CallSynchronously<DeleteCompletedEventArgs>  ( delegate( EventHandler<DeleteCompletedEventArgs> eventHandler )
                            { 
                                this._alert.DeleteAsync( null, eventHandler ); 
                            } );
                            if (null == deleteCompleted)
                            {
                                Singleton<ServiceLocator>.Instance.GetService<ILog>().Warn(
                                    NewsLogEventId.NewsFeedStopStreamingNewsFailed,
                                    "News.Feed.AcquireMedia:: StreamingNews.Stop(), " +
                                    "stopping streaming news from server timed out.");
                            }
                            else
                            {
                                if (null != deleteCompleted.Error )
                                {
                                    Singleton<ServiceLocator>.Instance.GetService<ILog>().ErrorException(
                                        NewsLogEventId.NewsFeedStopStreamingNewsFailed, 
                                        "News.Feed.AcquireMedia:: StreamingNews.Stop(), " +
                                        "stopping streaming news from server failed.", 
                                        deleteCompleted.Error);
                                }
                            }
                        }
                        catch (BusyException ex)
                        {
                            Singleton<ServiceLocator>.Instance.GetService<ILog>().WarnException(
                                NewsLogEventId.NewsFeedStopStreamingNewsFailed, 
                                "News.Feed.AcquireMedia:: StreamingNews.Stop(), " +
                                "cannot clean up as AM Alert is busy.", ex);
                        }
                        catch (InvalidOperationException ex)
                        {
                            Singleton<ServiceLocator>.Instance.GetService<ILog>().WarnException(
                                NewsLogEventId.NewsFeedStopStreamingNewsFailed, 
                                "News.Feed.AcquireMedia:: StreamingNews.Stop(), " +
                                "cannot clean up as AM Alert as it is still streaming.", ex);
                        }
                        catch (NotLoggedInException ex)
                        {
                            Singleton<ServiceLocator>.Instance.GetService<ILog>().InfoException(
                                NewsLogEventId.NewsFeedStopStreamingNewsFailed, 
                                "News.Feed.AcquireMedia:: StreamingNews.Stop(), " +
                                "cannot clean up as not logged in.", ex);
                        }
                        catch (System.Exception ex )
                        {
                            Singleton<ServiceLocator>.Instance.GetService<ILog>().WarnException(
                                NewsLogEventId.NewsFeedStopStreamingNewsFailed,
                                "News.Feed.AcquireMedia:: StreamingNews.Stop(), " +
                                "stopping streaming news from server failed, exception thrown.",
                                ex);
                        }

                        // Clearing the reference and decrementing here balances the Increment in
                        // CreateAlert. The counter may be null, so it is checked each time.
                        this._alert = null;
                        if (Singleton<PerformanceCounters>.Instance.StreamingSubscriptionCount != null)
                        {
                            Singleton<PerformanceCounters>.Instance.StreamingSubscriptionCount.Decrement();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches StreamingHeadlineHandler's payload so that it can be run through BeginInvoke on
        /// a thread-pool thread.
        /// </summary>
        private delegate void StreamingNewsHandler( System.Exception error, List<IHeadline> headlines );

        /// <summary>
        /// Runs on the API's callback thread. It hands the error and headlines to
        /// SearchResultsAsyncWorker through BeginInvoke and returns without waiting for conversion
        /// or subscriber code.
        /// </summary>
        private void StreamingHeadlineHandler( object sender, AlertEventArgs alertEvent )
        {
            Singleton<ServiceLocator>.Instance.GetService<ILog>().Trace(
                "News.Feed.AcquireMedia:: StreamingNews.StreamingHeadlineHandler(), received headlines from alert: {0}",
                this._alert.UID);

            StreamingNewsHandler handler = SearchResultsAsyncWorker;
            handler.BeginInvoke( alertEvent.Error, alertEvent.Headlines, null, null );
        }

        /// <summary>
        /// Runs on Start's thread. It finds or creates the alert, applies the filter, wires and
        /// options, pushes them with UpdateAlert, and then counts the subscription and signals
        /// _alertCreated.
        /// </summary>
        private void CreateAlert()
        {
            Singleton<ServiceLocator>.Instance.GetService<ILog>().Trace(
                "News.Feed.AcquireMedia:: StreamingNews.CreateAlert() for UID '{0}'...", 
                AlertUID);

            IAlertMgr alertMgr = this._newsTrade.GetAlertMgr();

            // An alert the server already holds for this UID is reused, and no new slot is used
            // up.
            this._alert = alertMgr.GetAlertObjectByUID( AlertUID );
            if (null == this._alert)
            {
                // A new alert is needed but the connection has no free slot. The error message
                // reports the TotalAllowed limit.
                if (alertMgr.TotalAvailable == 0)
                {
                    Int32 totalAllowed = alertMgr.TotalAllowed;
                    throw new Exception.StreamingNewsAlertException(
                        String.Format( CultureInfo.InvariantCulture, "Maximum number of alerts {0} has been reached for the connection.", totalAllowed ), 
                        AlertUID );
                }
                this._alert = alertMgr.CreateAlertObject( AlertUID );
            }

            // These settings are only local until UpdateAlert sends them to the server.
            this._alert.FilterString     = this._filter;
            this._alert.IncludeWireCodes( this._includedWires );
            // Backfill is turned on, and metadata is set to the Basic level.
            this._alert.BackFillEnabled  = true;
            this._alert.MetaData         = MetaDataType.Basic;
            // UpdateAlert throws on any failure, so the counter increment and the event signal
            // below are reached only after a successful update.
            UpdateAlert();

            if (Singleton<PerformanceCounters>.Instance.StreamingSubscriptionCount != null)
            {
                Singleton<PerformanceCounters>.Instance.StreamingSubscriptionCount.Increment();
            }

            this._alertCreated.Set();
        }

        /// <summary>
        /// Sends the alert's current settings to the server and blocks for the result. A timeout,
        /// an error result or a thrown call all end in StreamingNewsAlertException. The ones thrown
        /// inside the try are caught by the catch below and wrapped again, with the first as inner
        /// exception.
        /// </summary>
        private void UpdateAlert()
        {
            try
            {
                UpdateCompletedEventArgs updateCompleted = Utilities.CallSynchronously<UpdateCompletedEventArgs>  ( delegate( EventHandler<UpdateCompletedEventArgs> handler )
                { 
                    this._alert.UpdateAsync( null, handler ); 
                } );
                // A null result from CallSynchronously is treated as a timed-out call.
                if (null == updateCompleted)
                {
                    Singleton<ServiceLocator>.Instance.GetService<ILog>().Error(
                        NewsLogEventId.NewsFeedProviderAlertError,
                        "News.Feed.AcquireMedia:: StreamingNews.UpdateAlert(): " + 
                        "Unable to call UpdateAsync on AcquireMedia alert profile for alert {0}: Call timed out.", 
                        AlertUID);

                    throw new Exception.StreamingNewsAlertException(
                        "Alert.UpdateAsync() call timed out.", 
                        AlertUID);
                }
                else
                {
                    if (null != updateCompleted.Error)
                    {
                        // An empty message is replaced by "Unknown Error", so the log and the
                        // exception always carry some text.
                        String errorMessage = String.IsNullOrEmpty(updateCompleted.Error.Message) ? "Unknown Error" : updateCompleted.Error.Message;
                        Singleton<ServiceLocator>.Instance.GetService<ILog>().Error
                            (NewsLogEventId.NewsFeedProviderAlertError,
                             "News.Feed.AcquireMedia:: StreamingNews.UpdateAlert(): " + 
                             "Unable to call UpdateAsync on AcquireMedia alert profile for alert {0}: {1}",
                             AlertUID, errorMessage);

                        throw new Exception.StreamingNewsAlertException(
                            "Alert.UpdateAsync() call failed: " + errorMessage,
                            AlertUID);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Singleton<ServiceLocator>.Instance.GetService<ILog>().ErrorException(
                    NewsLogEventId.NewsFeedProviderAlertError,
                    "News.Feed.AcquireMedia:: StreamingNews.UpdateAlert(): " + 
                    "Unable to call UpdateAsync on AcquireMedia alert profile for alert " + AlertUID,
                    ex);

                throw new Exception.StreamingNewsAlertException(
                    "Alert.UpdateAsync() call threw exception.",
                    AlertUID,
                    ex);
            }

            Singleton<ServiceLocator>.Instance.GetService<ILog>().Trace(
                "News.Feed.AcquireMedia:: StreamingNews.UpdateAlert(): " + 
                "Successfully called UpdateAsync on AcquireMedia alert profile for alert {0}",
                AlertUID) ;
        }

        /// <summary>
        /// Runs on a thread-pool thread. An error is passed to OnNewsErrorOccurred; otherwise the
        /// headlines are converted and raised as one event.
        /// </summary>
        private void SearchResultsAsyncWorker( System.Exception error, List<IHeadline> headlines )
        {
            try
            {
                if (null != error)
                {
                    this.OnNewsErrorOccurred( error );
                }
                else
                {
                    // Conversion applies ReturnAssetsOnly and the timestamp adjustment from
                    // _tzInfo. When the result is empty, no event is raised.
                    List<Headline> articles = Utilities.AcquireHeadlineToNewsHeadline( this._query.ReturnAssetsOnly, headlines, this._tzInfo);
                    if (articles.Count > 0)
                    {
                        StreamingNewsReadyEventArgs e = new StreamingNewsReadyEventArgs( SubscriptionId, articles.ToArray() );
                        this.OnSearchResultsReady( e );
                    }
                }
            }
            catch (System.Exception ex )
            {
                Singleton<ServiceLocator>.Instance.GetService<ILog>().ErrorException(
                    NewsLogEventId.NewsFeedCallbackStreamingNewsReadyFailed,
                    "Exception informing subscription about streaming headlines or error", 
                    ex);
            }
        }

        //
        //  When our provider tells us we have reconnected
        //
        internal override void NotifyReconnected()
        {
            System.Exception error = null;
            try
            {
                //
                //  Update the AM server about our alert
                //
                Singleton<ServiceLocator>.Instance.GetService<ILog>().Trace(
                    "News.Feed.AcquireMedia:: StreamingNews.NotifyReconnected(): " + 
                    "Calling UpdateAlert for alert {0} to sync with server",
                    this.AlertUID);
                UpdateAlert();
            }
            catch (System.Exception ex )
            {
                error = new Exception.StreamingNewsAlertException(
                    "Unable to call UpdateAsync on AcquireMedia alert profile after reconnection for streaming subscription {0}: {1}",
                    SubscriptionId,
                    ex);
            }


            //
            //  Do the common notification processing on a seperate thread, as we're on the thread
            //  that reads our properties and would otherwise be deadlocked.
            //
            NotifyReconnectedWorkerDelegate handler = NotifyReconnectedAsyncWorker;
            // Notification is started on a worker thread, so this method returns to the provider's
            // thread straight away.
            handler.BeginInvoke( error, null, null );
        }

        private delegate void NotifyReconnectedWorkerDelegate( System.Exception error );

        /// <summary>
        /// Subscribers learn of the outcome here: on failure through OnNewsErrorOccurred, on
        /// success through an event with no headlines.
        /// </summary>
        private void NotifyReconnectedAsyncWorker( System.Exception error )
        {
            try
            {
                if (null != error)
                {
                    //
                    //  There was an error...tell our subscriber (the same as for any other error condiditon)
                    //
                    this.OnNewsErrorOccurred( error );
                }
                else
                {
                    //
                    //  All OK: synthesize an empty message 
                    //
                    StreamingNewsReadyEventArgs e = new StreamingNewsReadyEventArgs ( 
                        SubscriptionId,
                        new News.Common.Headline[0]);
                    // An empty headline array is the signal for a successful reconnect. It is
                    // distinct from a real batch, which always has at least one headline.
                    this.OnSearchResultsReady( e );
                }
            }
            catch (System.Exception ex)
            {
                Singleton<ServiceLocator>.Instance.GetService<ILog>().ErrorException(
                    NewsLogEventId.NewsFeedCallbackStreamingNewsReadyFailed,
                    "Exception informing subscription about a recconect", 
                    ex);
            }
        }

        /// <summary>
        /// Copies the delegate to a local first, so that Stop setting the event to null between the
        /// check and the call cannot cause a null dereference.
        /// </summary>
        protected virtual void OnSearchResultsReady( StreamingNewsReadyEventArgs e )
        {
            EventHandler<StreamingNewsReadyEventArgs> handler = StreamingNewsReady;
            if (null != handler)
            {
                handler( this, e );
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Runs the managed cleanup in Dispose(true), then suppresses finalization.
        /// </summary>
        public override void Dispose()
        {
            Dispose(true);

            // Take this object off the Finalization queue 
            // and prevent finalization code for this object 
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// On disposing, the alert is torn down through Stop, any remaining alert reference is
        /// dropped, and the creation event is closed.
        /// </summary>
        protected virtual void Dispose( bool disposing )
        {
            if (disposing)
            {
                //
                // Dispose of managed resources.
                Singleton<ServiceLocator>.Instance.GetService<ILog>().Trace(
                    "News.Feed.AcquireMedia:: StreamingNews.Dispose(), " + 
                    "Releasing subscription '{0}'", 
                    SubscriptionId);
                // Stop does nothing if Start never succeeded, so an alert reference may still be
                // set after it returns. That case is handled below.
                this.Stop();
                this._newsTrade     = null;
                if (null != this._alert)
                {
                    this._alert = null;
                    if (Singleton<PerformanceCounters>.Instance.StreamingSubscriptionCount != null)
                    {
                        Singleton<PerformanceCounters>.Instance.StreamingSubscriptionCount.Decrement();
                    }
                }
                if (null != this._alertCreated)
                {
                    // Close releases the wait handle. Setting the field to null makes Stop's null
                    // test skip the wait if Stop is called again.
                    this._alertCreated.Close();
                    this._alertCreated = null;
                }
            }
        }
    }
}
