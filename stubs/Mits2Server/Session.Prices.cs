// Stand-in for the trading server: the price feed (73). Subscriptions by field; every price move
// is pushed to the sub-object that subscribed, until it unsubscribes.
using System;
using System.Collections.Generic;
using System.Linq;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients.PriceFeed;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		private const byte PriceUpdate = 2, Suspend = 4, Resume = 5, DisposeFeed = 6;   // the client services' SubscribeSubFunc / SendPriceFeedSubFunc

		private sealed class PriceSubscription
		{
			public int Handle;
			public int Id;
			public InstrumentData Instrument;
			public List<ushort> Fields;
		}

		// Keyed by the sub-object (each client price feed) and its id: every feed numbers its ids from 1000000.
		private readonly Dictionary<Tuple<int, int>, PriceSubscription> _prices = new Dictionary<Tuple<int, int>, PriceSubscription>();
		private readonly HashSet<int> _suspendedFeeds = new HashSet<int>();

		/// <summary>
		/// Subscribe: u8 function, 00 00, u8 n, n x [i32 type, ustr symbol, ustr account, f64 amount,
		/// (date for forwards), i32 id, u8 n, u16 fields]. Unsubscribe: u8 function, u8 n, n x [i32 id,
		/// u8 n (0 = all), u16 fields]. A one-byte body suspends (4), resumes (5) or drops every
		/// subscription of the sub-object (unsubscribe all, dispose: 6 also ends its suspension).
		/// </summary>
		private void HandlePriceFeed(int handle, MsgStream body)
		{
			byte[] bytes = body.GetInternalStream();
			body.ReadByte();
			if (bytes[0] == PriceFeedTrade)
			{
				HandlePriceFeedTrade(handle, body);
				return;
			}
			var added = new List<PriceSubscription>();
			lock (_prices)
			{
				if (body.Length == 1)
				{
					if (bytes[0] == Suspend)
						_suspendedFeeds.Add(handle);
					else if (bytes[0] == Resume)
						_suspendedFeeds.Remove(handle);
					else
					{
						if (bytes[0] == DisposeFeed)
							_suspendedFeeds.Remove(handle);   // the client gives a closed feed's handle to a later one
						foreach (var s in _prices.Values.Where(p => p.Handle == handle).ToList())
							_prices.Remove(Tuple.Create(handle, s.Id));
					}
				}
				else if (bytes[1] == 0 && bytes[2] == 0)
				{
					body.SkipBytes(2);
					for (int n = body.ReadByte(); n > 0; n--)
					{
						var type = (InstrumentTypes)body.ReadInt();
						string symbol = body.ReadUnicodeString();
						body.ReadUnicodeString();   // account
						body.ReadDouble();          // amount
						if (type == InstrumentTypes.ForexForward)
							body.ReadDateTime();
						var subscription = new PriceSubscription { Handle = handle, Id = body.ReadInt(), Instrument = Data.FindInstrument(symbol), Fields = new List<ushort>() };
						for (int f = body.ReadByte(); f > 0; f--)
							subscription.Fields.Add(body.ReadUShort());
						_prices[Tuple.Create(handle, subscription.Id)] = subscription;
						added.Add(subscription);
					}
				}
				else
				{
					for (int n = body.ReadByte(); n > 0; n--)
					{
						PriceSubscription subscription;
						var id = Tuple.Create(handle, body.ReadInt());
						int fields = body.ReadByte();
						_prices.TryGetValue(id, out subscription);
						if (fields == 0)
							_prices.Remove(id);
						for (; fields > 0; fields--)
						{
							ushort field = body.ReadUShort();
							if (subscription != null)
								subscription.Fields.Remove(field);
						}
					}
				}
			}
			PushPrices(added);

			// An instrument the server does not know was answered with -1 in every field: rejected.
			lock (_prices)
			{
				foreach (var rejected in added.Where(s => s.Instrument == null))
					_prices.Remove(Tuple.Create(handle, rejected.Id));
			}
		}

		private void PushPrices()
		{
			List<PriceSubscription> all;
			lock (_prices)
			{
				all = _prices.Values.Where(s => !_suspendedFeeds.Contains(s.Handle)).ToList();
			}
			PushPrices(all);
		}

		/// <summary>Update: u8 2, u8 n, n x [i32 id, u8 n, n x [u16 field, i16 8, f64 value]], one message per sub-object.</summary>
		private void PushPrices(List<PriceSubscription> subscriptions)
		{
			foreach (var group in subscriptions.GroupBy(s => s.Handle))
			{
				foreach (var chunk in group.Select((s, i) => new { s, i }).GroupBy(x => x.i / 200, x => x.s))
				{
					var update = new MsgStream();
					update.WriteByte(PriceUpdate);
					update.WriteByte((byte)chunk.Count());
					foreach (PriceSubscription s in chunk)
					{
						var values = s.Fields.Select(f => new KeyValuePair<ushort, double?>(f, s.Instrument == null ? -1 : FieldValue(s.Instrument, f)))
							.Where(v => v.Value.HasValue).ToList();
						update.WriteInt(s.Id);
						update.WriteByte((byte)values.Count);
						foreach (var v in values)
						{
							update.WriteUShort(v.Key);
							update.WriteShort(8);
							update.WriteDouble(v.Value.Value);
						}
					}
					Send(MessageTypes.msgPriceSubscribeEx, group.Key, update);
				}
			}
		}

		private const byte PriceFeedTrade = 8, TradeResponse = 16;   // the client services' SubscribeSubFunc.Trade2, TradeMulti2

		/// <summary>
		/// Trade from a price: u8 8, i32 subscription id, TradeData at the price the client saw. It is
		/// executed like a trade request; the answer is u8 16, the id and the TradeData with the order
		/// id, the fill price and the error.
		/// </summary>
		private void HandlePriceFeedTrade(int handle, MsgStream body)
		{
			int id = body.ReadInt();
			var trade = new TradeData();
			trade.FromStream(body);
			InstrumentData instrument = Data.FindInstrument(trade.Instrument);
			trade.ErrorCode = Check(trade, instrument, false);
			if (trade.ErrorCode == RejectReason.Accepted)
			{
				OrderData deal = NewOrder(trade, instrument);
				trade.OrderId = deal.Id;
				trade.Price = Data.Execute(deal).OpenPrice;
				trade.TradeState = TradeMsgStates.OrderExecuted;
			}
			var reply = new MsgStream();
			reply.WriteByte(TradeResponse);
			reply.WriteInt(id);
			trade.ToStream(reply);
			Send(MessageTypes.msgPriceSubscribeEx, handle, reply);
		}

		/// <summary>The value of a PriceFeedField (Dalneza.Mits2.Communication.Clients) for an instrument; null for fields the stand-in does not compute.</summary>
		private static double? FieldValue(InstrumentData i, ushort field)
		{
			switch ((PriceFeedField)field)
			{
				case PriceFeedField.Bid: return ServerData.Bid(i);
				case PriceFeedField.Ask: return ServerData.Ask(i);
				case PriceFeedField.Mid: case PriceFeedField.LastTraded: case PriceFeedField.LastPrice: return i.Price;
				case PriceFeedField.Open: case PriceFeedField.LastClose: case PriceFeedField.Close: return i.Seed;
				case PriceFeedField.Low: return i.Low;
				case PriceFeedField.High: return i.High;
				case PriceFeedField.UpdateTime: return DateTime.UtcNow.ToOADate();
				case PriceFeedField.Decimals: return i.Decimals;
				case PriceFeedField.Tradeable: case PriceFeedField.IsMarketOpen: return 1;
				case PriceFeedField.NetChange: return Math.Round(i.Price - i.Seed, i.Decimals);
				case PriceFeedField.PercentChange: return Math.Round(100 * (i.Price - i.Seed) / i.Seed, 2);
				case PriceFeedField.Uic: return i.Uic;
				case PriceFeedField.Delay: return 0;                        // minutes: prices here are live
				case PriceFeedField.TradingFrozen: return 1;                // 1: trading from the price allowed
				default: return null;
			}
		}
	}
}
