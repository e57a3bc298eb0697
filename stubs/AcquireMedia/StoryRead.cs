// Stand-in for the AcquireMedia NewsEdge API, written from the news library's (News) calls: story reads. The
// "XMLNEWS" style sheet returns the story as XML (resource id, wire, date, headline, codes with their
// relevance as code#relevance#rank#count, body); a server style sheet ("run:name") returns HTML.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace AcquireMedia.NewsEdge.API.News
{
    public class StoryReadCompletedEventArgs : CompletedEventArgs
    {
        public StoryReadCompletedEventArgs(Exception error, string resourceId, string content) : base(error)
        {
            ResourceID = resourceId;
            Content = content;
        }

        public string ResourceID { get; private set; }
        public string Content { get; private set; }
    }

    public interface IStoryRead : IDisposable
    {
        string ResourceID { get; set; }
        string StyleSheet { get; set; }
        /// <summary>The store keeps one version of each story, so there is no chain of versions to show.</summary>
        bool ShowChain { get; set; }
        void StartReadAsync(object userState, EventHandler<StoryReadCompletedEventArgs> completed);
    }

    internal class StoryRead : IStoryRead
    {
        private static readonly XNamespace Xn = "urn:newsedge:local:xmlnews";
        private readonly NewsEdgeSession _session;

        public StoryRead(NewsEdgeSession session)
        {
            _session = session;
        }

        public string ResourceID { get; set; }
        public string StyleSheet { get; set; }
        public bool ShowChain { get; set; }

        public void StartReadAsync(object userState, EventHandler<StoryReadCompletedEventArgs> completed)
        {
            _session.CheckConnected();
            string resourceId = ResourceID, styleSheet = StyleSheet ?? "";
            ThreadPool.QueueUserWorkItem(state =>
            {
                string content = null;
                Exception error = null;
                StoredStory story = NewsStore.Instance.Find(resourceId);
                if (story == null || !_session.Account.Wires.Contains(story.Wire.Code))
                    error = new NoResultException("No story '" + resourceId + "'.");
                else if (styleSheet == "XMLNEWS")
                    content = ToXml(story).ToString();
                else if (styleSheet.StartsWith("run:", StringComparison.Ordinal))
                    content = ToHtml(story).ToString();
                else
                    error = new QueryErrorException("Unknown style sheet '" + styleSheet + "'.");
                completed(this, new StoryReadCompletedEventArgs(error, resourceId, content));
            });
        }

        private static XElement ToXml(StoredStory story)
        {
            return new XElement(Xn + "story", new XAttribute(XNamespace.Xmlns + "xn", Xn),
                new XElement(Xn + "resourceID", story.ResourceId),
                new XElement(Xn + "wire", story.Wire.DisplayCode),
                new XElement(Xn + "date", NewsStore.ToServerTime(story.Utc).ToString("s", CultureInfo.InvariantCulture)),
                new XElement(Xn + "headline", story.Headline),
                Codes("companyCode", story.Tickers),
                Codes("industryCode", story.Sectors),
                Codes("subjectCode", story.Subjects),
                Codes("locationCode", story.Regions),
                new XElement(Xn + "body", new XElement("p", story.Body)));
        }

        /// <summary>Codes come most relevant first: relevance falls by 20 a place, from 100.</summary>
        private static XElement[] Codes(string name, System.Collections.Generic.List<string> codes)
        {
            return codes.Select((code, i) => new XElement(Xn + name,
                string.Format(CultureInfo.InvariantCulture, "{0}#{1}#{2}#{3}", code, Math.Max(100 - 20 * i, 10), i + 1, codes.Count))).ToArray();
        }

        private static XElement ToHtml(StoredStory story)
        {
            return new XElement("html", new XElement("body",
                new XElement("h1", story.Headline),
                new XElement("p", new XAttribute("class", "date"), NewsStore.ToServerTime(story.Utc).ToString("g", CultureInfo.InvariantCulture) + " " + story.Wire.Description),
                new XElement("p", story.Body)));
        }

        public void Dispose()
        {
            ResourceID = null;
        }
    }
}
