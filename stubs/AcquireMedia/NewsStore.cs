// Stand-in for the AcquireMedia NewsEdge API, written from the news library's (News) calls: the local news store
// (news.xml beside this assembly) that plays the news server. It holds wires, accounts, the stories
// published so far and the alerts each account keeps, and publishes its live stories on a timer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace AcquireMedia.NewsEdge.API.News
{
    internal class Account
    {
        public string User;
        public string Password;
        public List<string> Wires;
        public int AlertsAllowed;
    }

    internal class StoredStory
    {
        public string ResourceId;
        public WireInfo Wire;
        public DateTime Utc;
        public string Headline;
        public string Body;
        public List<string> Tickers;
        public List<string> Sectors;
        public List<string> Subjects;
        public List<string> Regions;
        public bool Hot;

        /// <summary>Story codes as headlines carry them: sectors, subjects, regions, then NT/Hot.</summary>
        public List<string> Codes
        {
            get
            {
                var codes = Sectors.Concat(Subjects).Concat(Regions).ToList();
                if (Hot) codes.Add("NT/Hot");
                return codes;
            }
        }
    }

    internal class NewsStore
    {
        private static NewsStore _instance;
        private static readonly object InstanceLock = new object();

        private readonly List<StoredStory> _published = new List<StoredStory>();
        private readonly List<XElement> _live;
        private readonly Dictionary<string, List<Alert>> _alerts = new Dictionary<string, List<Alert>>(StringComparer.OrdinalIgnoreCase);
        private readonly Timer _publisher;
        private int _nextLive;
        private int _sequence;

        public readonly List<WireInfo> Wires;
        public readonly List<Account> Accounts;
        public readonly string TimeZoneName;
        public readonly int HistoricalDepthDays;
        public readonly int FilterMaxLength;

        /// <summary>Raised with each story the timer publishes.</summary>
        public event Action<StoredStory> Published;

        public static NewsStore Instance
        {
            get
            {
                lock (InstanceLock)
                {
                    if (_instance == null)
                    {
                        _instance = new NewsStore(Path.Combine(Path.GetDirectoryName(typeof(NewsStore).Assembly.Location), "news.xml"));
                    }
                    return _instance;
                }
            }
        }

        private NewsStore(string path)
        {
            XElement root = XDocument.Load(path).Root;
            TimeZoneName = (string)root.Attribute("timeZone");
            HistoricalDepthDays = (int)root.Attribute("historicalDepthDays");
            FilterMaxLength = (int)root.Attribute("filterMaxLength");
            Wires = root.Elements("wire").Select(w => new WireInfo(w)).ToList();
            Accounts = root.Elements("account").Select(a => new Account
            {
                User = (string)a.Attribute("user"),
                Password = (string)a.Attribute("password"),
                Wires = Split((string)a.Attribute("wires")),
                AlertsAllowed = (int)a.Attribute("alerts")
            }).ToList();

            DateTime loaded = DateTime.UtcNow;
            foreach (XElement story in root.Elements("story").Where(s => s.Attribute("minutesAgo") != null)
                .OrderByDescending(s => (int)s.Attribute("minutesAgo")))
            {
                _published.Add(CreateStory(story, loaded.AddMinutes(-(int)story.Attribute("minutesAgo"))));
            }
            _live = root.Elements("story").Where(s => (bool?)s.Attribute("live") == true).ToList();
            int period = (int)root.Attribute("publishSeconds") * 1000;
            _publisher = new Timer(PublishNext, null, period, period);
        }

        internal static List<string> Split(string text)
        {
            return (text ?? "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        private StoredStory CreateStory(XElement story, DateTime utc)
        {
            WireInfo wire = Wires.First(w => w.Code == (string)story.Attribute("wire"));
            return new StoredStory
            {
                // 20 characters, then the wire's 8-character service name, then a sequence number.
                ResourceId = string.Format(CultureInfo.InvariantCulture, "news:NewsEdge.local.{0}.{1:0000000}", wire.ServiceName, ++_sequence),
                Wire = wire,
                Utc = utc,
                Headline = (string)story.Element("headline"),
                Body = (string)story.Element("body"),
                Tickers = Split((string)story.Attribute("tickers")),
                Sectors = Split((string)story.Attribute("sectors")),
                Subjects = Split((string)story.Attribute("subjects")),
                Regions = Split((string)story.Attribute("regions")),
                Hot = (bool?)story.Attribute("hot") == true
            };
        }

        private void PublishNext(object state)
        {
            StoredStory story;
            lock (_published)
            {
                if (_live.Count == 0) return;
                story = CreateStory(_live[_nextLive], DateTime.UtcNow);
                _nextLive = (_nextLive + 1) % _live.Count;
                _published.Add(story);
            }
            Action<StoredStory> published = Published;
            if (published != null) published(story);
        }

        /// <summary>The stories published so far, oldest first.</summary>
        public List<StoredStory> Stories
        {
            get { lock (_published) return new List<StoredStory>(_published); }
        }

        public StoredStory Find(string resourceId)
        {
            lock (_published) return _published.FirstOrDefault(s => s.ResourceId == resourceId);
        }

        /// <summary>The alerts saved on the server for one user (created on first use).</summary>
        public List<Alert> AlertsOf(string user)
        {
            lock (_alerts)
            {
                List<Alert> alerts;
                if (!_alerts.TryGetValue(user, out alerts))
                {
                    alerts = new List<Alert>();
                    _alerts.Add(user, alerts);
                }
                return alerts;
            }
        }

        /// <summary>
        /// Server time is US Eastern: UTC-5, one hour later from the second Sunday of March to the
        /// first Sunday of November (02:00 local).
        /// </summary>
        public static DateTime ToServerTime(DateTime utc)
        {
            DateTime standard = DateTime.SpecifyKind(utc.AddHours(-5), DateTimeKind.Unspecified);
            return IsDaylightTime(standard) ? standard.AddHours(1) : standard;
        }

        private static bool IsDaylightTime(DateTime standard)
        {
            DateTime start = new DateTime(standard.Year, 3, 8, 2, 0, 0);
            while (start.DayOfWeek != DayOfWeek.Sunday) start = start.AddDays(1);
            DateTime end = new DateTime(standard.Year, 11, 1, 1, 0, 0);
            while (end.DayOfWeek != DayOfWeek.Sunday) end = end.AddDays(1);
            return standard >= start && standard < end;
        }
    }
}
