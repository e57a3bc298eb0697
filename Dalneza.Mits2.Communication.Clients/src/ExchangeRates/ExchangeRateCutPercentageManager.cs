/*
 * Keeps a one-minute cache of exchange rate cut percentages in front of the exchange rate feed. A
 * request batch is split in two. Entries with a cached reply younger than a minute are answered at
 * once by raising the update event. The rest go to the feed as one set without duplicates. Replies
 * from the feed refresh the cache and are raised again, so subscribers see one event stream
 * whether a value came from the cache or the server.
 */
using System;
using System.Collections.Concurrent;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients.ExchangeRates
{
    internal class ExchangeRateCutPercentageManager : ConnectionSubObject, IExchangeRateCutPercentageManager
    {
        /// <summary>
        /// One cached answer; its registration time is the local time the reply arrived and decides
        /// whether it is still fresh.
        /// </summary>
        private class CutReply
        {
            public double CutPercentage { get; set; }
            public DateTime RegistrationTime { get; set; }
        }

        private IExchangeRateFeed _feed;

        public event EventHandler<ExchangeRateCutPercentageUpdateEventArgs> ExchangeRateCutPercentageUpdate;

        /// <summary>
        /// Keyed by the cut request itself, so lookups rely on that type's equality. The feed event
        /// handler writes it and request calls read it.
        /// </summary>
        private readonly ConcurrentDictionary<ExchangeRateCutRequest, CutReply> _cache =
            new ConcurrentDictionary<ExchangeRateCutRequest, CutReply>();

        public ExchangeRateCutPercentageManager(IConnectionInternal connection)
            : base(connection)
        {
            _feed = ((IServiceProviderExt)Connection).GetService<IExchangeRateFeed>();
            _feed.ExchangeRateCutPercentageUpdate += ExchangeRateFeed_CutPercentageUpdate;
        }

        protected override void Dispose(bool disposing)
        {
            // Only detaches this handler; the feed itself is not disposed here.
            if (disposing && _feed != null)
            {
                _feed.ExchangeRateCutPercentageUpdate -= ExchangeRateFeed_CutPercentageUpdate;
                _feed = null;
            }
            base.Dispose(disposing);
        }

        public void RequestExchangeRateCutPercentages(System.Collections.Generic.IEnumerable<ExchangeRateCutRequest> cutRequests)
        {
            if (cutRequests == null)
            {
                return;
            }

            // As a set, duplicates within one batch are sent to the feed once.
            var cutRequestsHash = new System.Collections.Generic.HashSet<ExchangeRateCutRequest>();
            // Freshness cutoff: for a call at 12:00:30 the cutoff is 11:59:30, so a reply
            // registered at 11:59:45 is served from the cache and one from 11:59:15 is requested
            // again.
            var notOlderThan = DateTime.Now.AddMinutes(-1);

            foreach (var cutRequest in cutRequests)
            {
                CutReply reply;
                if (_cache.TryGetValue(cutRequest, out reply) && notOlderThan < reply.RegistrationTime)
                {
                    this.RaiseExchangeRateCutPercentageUpdate(cutRequest, reply.CutPercentage);
                }
                else
                {
                    cutRequestsHash.Add(cutRequest);
                }
            }

            // Called even when every request was served from the cache; the feed sends nothing for
            // an empty set.
            _feed.RequestExchangeRateCutPercentages(cutRequestsHash);
        }

        private void ExchangeRateFeed_CutPercentageUpdate(object sender, ExchangeRateCutPercentageUpdateEventArgs e)
        {
            var registrationTime = DateTime.Now;

            // The update path changes the existing reply object in place rather than replacing it.
            _cache.AddOrUpdate(e.CutRequest,
                key => new CutReply
                {
                    CutPercentage = e.CutPercentage,
                    RegistrationTime = registrationTime
                },
                (key, value) =>
                {
                    value.CutPercentage = e.CutPercentage;
                    value.RegistrationTime = registrationTime;
                    return value;
                });

            // Every reply is forwarded, whether or not it answers a request made through this
            // manager.
            this.RaiseExchangeRateCutPercentageUpdate(e.CutRequest, e.CutPercentage);
        }

        private void RaiseExchangeRateCutPercentageUpdate(ExchangeRateCutRequest cutRequest, double cutPercentage)
        {
            var dispatch = ExchangeRateCutPercentageUpdate;
            if (dispatch != null)
            {
                ExchangeRateCutPercentageUpdateEventArgs args =
                    new ExchangeRateCutPercentageUpdateEventArgs(cutRequest, cutPercentage);
                RaiseConnectionEvent(dispatch, args, "ExchangeRateCutPercentageUpdate");
            }
        }

        public override bool IsMessageTypeSupported(MessageTypes type)
        {
            return false;
        }

        public override bool TreatMessage(MitsMessage message)
        {
            return false;
        }

        internal override void InvalidateCachedData()
        {
            base.InvalidateCachedData();
            // The next request for any key goes to the feed.
            _cache.Clear();
        }
    }
}
