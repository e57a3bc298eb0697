/*
 * Ties the chart's instruments to price feed subscriptions: Subscribe stores each symbol's
 * subscription id, the update handler stores the latest mid price under that id, and GetLastPrice
 * joins the two maps. Both dictionaries are guarded by the one lock on _prices. Dispose detaches
 * the handler before it unsubscribes and disposes the feed.
 */
using System;
using System.Collections.Generic;
using DravaRia.Common;
using DravaRia.Control.Providers;
using Dalneza.Mits2.Communication.Clients;
using Instrument = DravaRia.Common.Instrument;
using Dalneza.Mits2.Communication.Clients.PriceFeed;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Components
{
	/// <summary>
	/// Gives the chart the live mid price of its instruments from the client's price feed; each
	/// instrument is subscribed once, on the chart's first request.
	/// </summary>
	internal class CSPricesProvider : IPricesProvider, IDisposable
	{
		private readonly IPriceFeed _priceFeed;
		/// <summary>
		/// Keyed by symbol, so instruments that share a symbol share one subscription.
		/// </summary>
		private readonly Dictionary<string, int> _subscriptions = new Dictionary<string, int>();
		/// <summary>
		/// Holds the latest valid mid per subscription id; an invalid mid leaves the previous value
		/// in place.
		/// </summary>
		private readonly Dictionary<int, double> _prices = new Dictionary<int, double>();

		public CSPricesProvider(IShell shell)
		{
			_priceFeed = shell.Services.GetService<IPriceFeed>();
			_priceFeed.PriceFeedUpdate += PriceFeed_PriceFeedUpdate;
		}

		public void Subscribe(Instrument instrument)
		{
			lock (_prices)
			{
				if (_subscriptions.ContainsKey(instrument.Symbol))
				{
					return;
				}
				// The cast throws unless the chart instrument carries a CSInstrument.
				var instrumentData = ((CSInstrument)instrument.ExternalInstrument).InstrumentData;
				_subscriptions[instrument.Symbol] = _priceFeed.Subscribe(new PriceFeedSubscriptionParameters(instrumentData, null), new[] { PriceFeedField.Mid });
			}
		}

		/// <summary>
		/// NaN until a price of the instrument has come.
		/// </summary>
		public double GetLastPrice(Instrument instrument)
		{
			lock (_prices)
			{
				int subscriptionId;
				double price;
				// For example, a symbol subscribed as id 7 with no update stored under 7 yet gives
				// NaN.
				return _subscriptions.TryGetValue(instrument.Symbol, out subscriptionId) && _prices.TryGetValue(subscriptionId, out price) ? price : double.NaN;
			}
		}

		public void Dispose()
		{
			_priceFeed.PriceFeedUpdate -= PriceFeed_PriceFeedUpdate;
			_priceFeed.UnsubscribeAll();
			_priceFeed.Dispose();
		}

		private void PriceFeed_PriceFeedUpdate(object sender, PriceFeedUpdateEventArgs e)
		{
			PriceFeedData mid;
			if (e.GetFieldData(PriceFeedField.Mid, out mid) && mid.IsValid)
			{
				lock (_prices)
				{
					_prices[e.SubscriptionId] = mid.Value;
				}
			}
		}
	}
}
