namespace News.Feed.AcquireMedia
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.XPath;

    using News.Common;
    using News.Feed.Common;
    using News.Feed.Common.Exception;

    using global::AcquireMedia.NewsEdge.API.News;

    /// <summary>
    /// Used to fetch current story, when news arrives
    /// </summary>
    internal class FetchNewsStory : Subscription
    {
        /// <summary>
        /// The StoryResultsHandler declaration.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        private delegate void StoryResultsHandler(StoryReadCompletedEventArgs eventArgs);

        /// <summary>
        /// Used to create the story reader and, for each story, to read the entitled wires and the
        /// connected server name.
        /// </summary>
        private NewsEdgeSession _newsTrade;

        /// <summary>
        /// One reader per subscription, reused by every GetStory call.
        /// </summary>
        private IStoryRead _storyObject;

        /// <summary>
        /// Occurs when story results ready.
        /// </summary>
        public event EventHandler<StoryResultsReadyEventArgs> StoryResultsReady;

        /// <summary>
        /// Initializes a new instance of the <see cref="FetchNewsStory" /> class.
        /// </summary>
        /// <param name="newsTrade">The news edge session object.</param>
        /// <param name="subscriptionInfo">The subscription info.</param>
        internal FetchNewsStory(NewsEdgeSession newsTrade, SubscriptionInfo subscriptionInfo) 
            : base(subscriptionInfo)
        {
            if (newsTrade == null)
            {
                throw new ArgumentNullException("newsTrade", "Parameter 'newsTrade' is null.");
            }

            if (subscriptionInfo == null)
            {
                throw new ArgumentException("Parameter 'subscriptionInfo' is null.", "subscriptionInfo");
            }

            if (string.IsNullOrEmpty(subscriptionInfo.SubscriptionId))
            {
                throw new ArgumentException("Parameter 'subscriptionId' is null or empty.", "subscriptionInfo");
            }

            _newsTrade = newsTrade;
            // The reader is created only after validation, so a rejected argument leaves nothing
            // to dispose.
            _storyObject = _newsTrade.CreateStoryRead();

            // Increment story subscription count performance counter
            if (PerformanceCounters.Instance.FetchStorySubscriptionCount != null)
            {
                // Raised once per instance and lowered in Dispose only while the reader is still
                // set, so double disposal lowers it only once.
                PerformanceCounters.Instance.FetchStorySubscriptionCount.Increment();
            }
        }

        /// <summary>
        /// Fetches the story with the specified resourceId
        /// </summary>
        /// <param name="resourceId">The unique id for the story that need to be fetched.</param>
        /// <param name="useXmlNews">Indicates if stylesheet should be XMLNEWS instead of HTML.</param>
        public void GetStory(string resourceId, bool useXmlNews)
        {
            ServiceLocator.Instance.GetService<ILog>().Trace("News.Feed.AcquireMedia:: FetchNewsStory.GetStory(), subscriptionId = {0}, resourceId = {1}, useXmlNews = {2}.", SubscriptionId, resourceId, useXmlNews);

            if (string.IsNullOrEmpty(resourceId))
            {
                throw new ArgumentException("Parameter 'resourceId' is null or empty.", "resourceId");
            }

            // Each call overwrites the reader's settings; the result arrives later through
            // OnStoryResult.
            _storyObject.ResourceID = resourceId;
            _storyObject.ShowChain = true;                                      // Reference
            _storyObject.StyleSheet = useXmlNews ? "XMLNEWS" : "run:renmebex_html";     // Response format XMLNEWS/HTML

            // story result will be returned in the result container
            _storyObject.StartReadAsync(null, OnStoryResult);
        }

        /// <summary>
        /// Called by AcquireMedia when the story result is ready.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private void OnStoryResult(object sender, StoryReadCompletedEventArgs eventArgs)
        {
            // Hands the work to a thread-pool thread through the delegate's BeginInvoke. The
            // provider's callback returns at once, and parsing and subscriber code run off its
            // thread.
            new StoryResultsHandler(StoryResultsAsyncWorker).BeginInvoke(eventArgs, null, null);
        }

        /// <summary>
        /// Sends the story to the caller.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        private void StoryResultsAsyncWorker(StoryReadCompletedEventArgs eventArgs)
        {
            // A failed read or an empty body is reported as an error instead of a story, and
            // StoryResultsReady is not raised.
            if (eventArgs.Error != null)
            {
                this.OnNewsErrorOccurred(eventArgs.Error);
                return;
            }

            if (string.IsNullOrEmpty(eventArgs.Content))
            {
                this.OnNewsErrorOccurred(new NewsStoryException("Story text received from Acquire Media was empty for ID [{0}]", eventArgs.ResourceID));
                return;
            }

            Story story;
            try
            {
                story = CreateStory(eventArgs.ResourceID, eventArgs.Content, _newsTrade.AccountInfo.EntitledWires, _newsTrade.CxnInfo.ServerName, true);
            }
            catch (Exception e) // Don't miss
            {
                this.OnNewsErrorOccurred(e);
                return;
            }

            // Only raising the event is guarded here, so exceptions thrown by subscribers are
            // logged on this worker thread.
            try
            {
                StoryResultsReadyEventArgs newsResults = new StoryResultsReadyEventArgs(SubscriptionId, story);
                this.OnStoryResultsReady(newsResults);
            }
            catch (Exception e) // Don't miss
            {
                // External code can act upon the news result
                // and throw exceptions
                ServiceLocator.Instance.GetService<ILog>().ErrorException(NewsLogEventId.NewsFeedGetStoryFailed, "Exception informing subscription about news story", e);
            }
        }
        
        /// <summary>
        /// Builds a Story from raw provider text: it rewrites video iframes, resolves the provider
        /// code, and fills the asset, sector, subject and region maps plus one shared relevance
        /// map.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        internal static Story CreateStory(string storyId, string storyText, IEnumerable<IWireInfo> entitledWires, string connectedServerName, bool isRunningInCS2)
        {
            Story story = new Story();
            story.Id = storyId;
            story.StoryText = FixStoryText(storyText, isRunningInCS2);

            // resourceId = news:Ax.AWBI.0070351011156082252221305
            Match match = Regex.Match(story.StoryText, "<xn:resourceID>([^<]*)</xn:resourceID>");

            // Regex.Match never returns null. A failed match yields an empty group 1, which the
            // IsNullOrEmpty check below skips.
            if (match != null)
            {
                var resourceId = match.Groups[1].ToString();

                // service name = AWBI
                if (!string.IsNullOrEmpty(resourceId) && resourceId.IndexOf('.') >= 0)
                {
                    // Takes the part before the last dot, the one the sequence number follows. The
                    // first entitled wire with that service name sets ProviderId; if none matches,
                    // it stays unset.
                    var parts = resourceId.Split('.');
                    var serviceName = parts[parts.Length - 2];
                    foreach (var wire in entitledWires)
                    {
                        if (wire.ServiceName == serviceName)
                        {
                            story.ProviderId = wire.DisplayCode;
                            break;
                        }
                    }
                }
            }

            // Shared by companies, sectors, subjects and regions and keyed by the local code, so
            // when two categories yield the same code, the later score wins. Unlike the maps
            // below, it compares keys case-sensitively.
            var relevance = new Dictionary<string, int>();

            var assetMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Group 1 is the provider code and group 2 the relevance; the other two numbers are
            // ignored. Example: "ABC#85#3#1" gives code ABC with relevance 85. int.Parse throws
            // OverflowException for a score beyond Int32.
            foreach (Match companyMatch in Regex.Matches(story.StoryText, @"<xn:companyCode>([^<]*)#(\d+)#\d+#\d+</xn:companyCode>"))
            {
                var amCode = companyMatch.Groups[1].ToString();
                string amCodeOverride;
                // A reverse override replaces the code before conversion, but the asset map stays
                // keyed by the code as it appears in the story.
                if (!DataStructureResources.Instance.InstrumentOverrideReverse.TryGetValue(amCode, out amCodeOverride))
                {
                    amCodeOverride = amCode;
                }

                var renmebexCode = Utilities.AMCompanyCodeToRenmebexCompanyCode(amCodeOverride);
                // Codes that convert to null are still recorded, with a null value; they just get
                // no relevance entry.
                assetMap[amCode] = renmebexCode;

                if (renmebexCode != null)
                {
                    relevance[renmebexCode] = int.Parse(companyMatch.Groups[2].ToString(), CultureInfo.InvariantCulture);
                }
            }

            story.AssetMap = assetMap;

            var sectorMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match industryMatch in Regex.Matches(story.StoryText, @"<xn:industryCode>([^<]*)#(\d+)#\d+#\d+</xn:industryCode>"))
            {
                var amIndustryCode = industryMatch.Groups[1].ToString();
                // Sector, subject and region codes with no node in their tree are left out of both
                // their map and the relevance.
                var node = DataStructureResources.Instance.Sectors.GetNode(amIndustryCode);
                if (node != null)
                {
                    sectorMap[node.Code] = node.Description;
                    relevance[node.Code] = int.Parse(industryMatch.Groups[2].ToString(), CultureInfo.InvariantCulture);
                }
            }

            story.SectorMap = sectorMap;

            var subjectMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match subjectMatch in Regex.Matches(story.StoryText, @"<xn:subjectCode>([^<]*)#(\d+)#\d+#\d+</xn:subjectCode>"))
            {
                var amSubjectCode = subjectMatch.Groups[1].ToString();
                var node = DataStructureResources.Instance.Subjects.GetNode(amSubjectCode);
                if (node != null)
                {
                    subjectMap[node.Code] = node.Description;
                    relevance[node.Code] = int.Parse(subjectMatch.Groups[2].ToString(), CultureInfo.InvariantCulture);
                }
            }

            story.SubjectMap = subjectMap;

            var regionMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match countryMatch in Regex.Matches(story.StoryText, @"<xn:locationCode>([^<]*)#(\d+)#\d+#\d+</xn:locationCode>"))
            {
                var amCountryCode = countryMatch.Groups[1].ToString();
                var node = DataStructureResources.Instance.Countries.GetNode(amCountryCode);
                if (node != null)
                {
                    regionMap[node.Code] = node.Description;
                    relevance[node.Code] = int.Parse(countryMatch.Groups[2].ToString(), CultureInfo.InvariantCulture);
                }
            }

            story.RegionMap = regionMap;

            story.RelevanceMap = relevance;

            // check if PDF processing should be executed
            if (story.StoryText.Contains("Special Code=PC/ReadAsPDF"))
            {
                // The address ends with an empty rid parameter, so a resource id must be appended
                // before it can be used.
                story.PDFServiceURL = string.Format(
                      CultureInfo.InvariantCulture, "http://{0}/webservice/pdfs?rid=", connectedServerName);
            }

            return story;
        }

        /// <summary>
        /// Some stories contain iframes whose src targets an external video player. This changes the src target so the in-house video player is used instead.
        /// </summary>
        /// <param name="storyText">The story text.</param>
        /// <param name="isRunningInCS2">Indicates if the in-house player address should be used.</param>
        /// <returns>Returns the story text with the iframe targets changed.</returns>
        private static string FixStoryText(string storyText, bool isRunningInCS2)
        {
            // Text without the marker is returned untouched and never parsed. Text with it must be
            // well-formed XML, or LoadXml throws XmlException.
            if (storyText.Contains("//videos.example/v.ihtml"))
            {
                var root = new XmlDocument();
                // A null resolver stops the parser from fetching external DTDs or entities that
                // the story references.
                root.XmlResolver = null;
                root.LoadXml(storyText);
                var navigator = root.CreateNavigator();
                foreach (XPathNavigator iframe in navigator.Select("//iframe[contains(@src, '//videos.example/v.ihtml')]"))
                {
                    if (iframe.MoveToAttribute("src", navigator.NamespaceURI))
                    {
                        var uri = iframe.Value;
                        // In this mode the rewritten address is forced to http, whether it began
                        // protocol-relative or with https. Otherwise only a protocol-relative
                        // player address gains an https prefix, and any other scheme is kept.
                        if (isRunningInCS2)
                        {
                            uri = uri.Replace("//videos.example/v.ihtml", "//player.example/593601.ihtml/player.html");
                            if (uri.StartsWith("//player.example/593601.ihtml/player.html", StringComparison.OrdinalIgnoreCase))
                            {
                                uri = "http:" + uri;
                            }
                            else if (uri.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                            {
                                uri = "http://" + uri.Substring(8, uri.Length - 8);
                            }
                        }
                        else if (uri.StartsWith("//videos.example/v.ihtml", StringComparison.OrdinalIgnoreCase))
                        {
                            uri = "https:" + uri;
                        }

                        iframe.SetValue(uri);
                        // Back on the iframe element. An element without text gets an empty div,
                        // so it always serializes with a closing tag rather than as a self-closing
                        // element.
                        iframe.MoveToParent();
                        if (iframe.Value.Length == 0)
                        {
                            iframe.AppendChild("<div></div>");
                        }
                    }
                }

                // Serializes the whole document, so the returned text is the re-serialized XML
                // rather than the original string.
                navigator.MoveToRoot();
                storyText = navigator.OuterXml;
            }
            
            return storyText;
        }

        /// <summary>
        /// Called to notify the <see cref="Subscription" /> when the connection has been reconnected.
        /// Subscription needs to see if internal state of story subscription is valid and update if if necessary.
        /// </summary>
        internal override void NotifyReconnected()
        {
        }

        /// <summary>
        /// Raises the <see cref="StoryResultsReady"/> event.
        /// </summary>
        /// <param name="e">The <see cref="StoryResultsReadyEventArgs"/> instance containing the event data.</param>
        protected virtual void OnStoryResultsReady(StoryResultsReadyEventArgs e)
        {
            var eventHandler = StoryResultsReady;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        /// <summary>
        /// Releases all unmanaged resources held by the instance
        /// </summary>
        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases all unmanaged resources held by the instance
        /// </summary>
        /// <param name="disposing">indicates whether the method call comes from the IDispose interface or finalizer</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ServiceLocator.Instance.GetService<ILog>().Trace("News.Feed.AcquireMedia:: FetchNewsStory.Dispose(), Releasing subscription '{0}'", SubscriptionId);
                _newsTrade = null;
                // Nulled after disposal, so a second Dispose skips this block and the counter is
                // decremented only once per instance.
                if (_storyObject != null)
                {
                    ((IDisposable)_storyObject).Dispose();
                    _storyObject = null;

                    // Decrement story subscription count performance counter
                    if (PerformanceCounters.Instance.FetchStorySubscriptionCount != null)
                    {
                        PerformanceCounters.Instance.FetchStorySubscriptionCount.Decrement();
                    }
                }
            }
        }
    }
}
