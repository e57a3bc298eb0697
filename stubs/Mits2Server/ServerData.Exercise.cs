// Stand-in for the trading server: exercising exchange-traded options. A long option position
// (whole, by position id, or part, by amount) is reduced by the exercised contracts, and the
// underlying is delivered at the strike: bought for a call, sold for a put, the contracts times
// the option root's contract size. An option's ask is no lower than its intrinsic value.
using System;
using System.Linq;
using System.Xml.Linq;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	public sealed partial class ServerData
	{
		/// <summary>
		/// The ask an instrument is offered at. An option's never lies below its intrinsic value (exercising it and
		/// dealing the underlying at its cash price): a lower ask is offered at that value, priced from the underlying cash.
		/// </summary>
		public double Offer(InstrumentData i)
		{
			if (i.Record.Element("UnderlyingUIC") == null || i.Record.Element("Strike") == null)
				return Ask(i);
			InstrumentData underlying = FindInstrument((int)i.Record.Element("UnderlyingUIC"));
			double strike = (double)i.Record.Element("Strike");
			double intrinsic = (string)i.Record.Element("PutCall") == "C" ? Bid(underlying) - strike : strike - Ask(underlying);
			return Math.Max(Ask(i), Math.Round(intrinsic, i.Decimals));
		}

		/// <summary>Exercises <paramref name="amount"/> contracts (all of the position when a position id is given).</summary>
		public RejectReason Exercise(string account, InstrumentData option, int positionId, double amount)
		{
			lock (this)
			{
				var longs = _positions.Where(p => p.Account == account && p.Instrument == option && p.BuySell == BuySellType.Buy
					&& (positionId <= 0 || p.Id == positionId)).OrderBy(p => p.Id).ToList();
				if (positionId > 0)
					amount = longs.Sum(p => p.Amount);
				if (longs.Count == 0)
					return RejectReason.RelatedPositionNotFound;
				if (amount <= 0 || amount > longs.Sum(p => p.Amount))
					return RejectReason.IllegalAmount;

				double left = amount;
				foreach (PositionData position in longs)
				{
					double part = Math.Min(left, position.Amount);
					position.Amount -= part;
					left -= part;
				}
				_positions.RemoveAll(p => p.Amount <= 0);

				XElement root = _root.Descendants("RootId").First(r => (int)r == option.OptionRootId).Parent;
				var delivery = new OrderData
				{
					Id = NextId(),
					Account = account,
					Instrument = FindInstrument((int)option.Record.Element("UnderlyingUIC")),
					BuySell = (string)option.Record.Element("PutCall") == "C" ? BuySellType.Buy : BuySellType.Sell,
					Amount = amount * (double)root.Element("ContractSizeDecimal"),
					Price = (double)option.Record.Element("Strike"),
					OrderType = OrderType.Market,
					Placed = DateTime.Now,
				};
				delivery.Type = delivery.Instrument.Type;
				Fill(delivery);
				return RejectReason.Accepted;
			}
		}
	}
}
