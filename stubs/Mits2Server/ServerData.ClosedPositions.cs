// Stand-in for the trading server: closing positions. A trade that names an open position
// (TradeData.OtherPositionId) closes that position by the traded amount, up to its size; each
// closing is kept as a netting detail (opening and closing position, amount, prices, realized
// profit/loss), and the realized profit/loss is booked to the account's cash. A client netting in real
// time has a new position netted so against the opposite ones.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	public sealed class NettingData
	{
		public PositionData Opening;
		public PositionData Closing;
		public double Amount;
		public double ProfitLoss;
		public DateTime Closed;
		/// <summary>The instrument's currency to the account's at the closing: the rate its profit/loss is booked at.</summary>
		public double Rate;
	}

	public sealed partial class ServerData
	{
		private readonly List<NettingData> _nettings = new List<NettingData>();

		public List<NettingData> NettingsOf(ICollection<string> accounts)
		{
			lock (this)
				return _nettings.Where(n => accounts.Contains(n.Opening.Account)).ToList();
		}

		/// <summary>
		/// The amount a position is listed with: for a client netting intraday, whose list carries the day's trades
		/// (the client services' cache takes the netting details off them), the amount its trade opened; else what is left of it.
		/// </summary>
		public double ListedAmount(PositionData position)
		{
			lock (this)
				return position.Amount + (NetsIntraday(position.Account) ? _nettings.Where(n => n.Opening == position || n.Closing == position).Sum(n => n.Amount) : 0);
		}

		private bool NetsIntraday(string account)
		{
			return (int?)Accounts.First(a => (string)a.Attribute("AccountID") == account).Parent.Attribute("PositionNettingMode") == (int)PositionNettingMode.Intraday;
		}

		/// <summary>
		/// Called under the lock by Fill: nets the new position against the open position it names
		/// (same account and instrument, other side). Positions left with no amount are removed.
		/// </summary>
		private void Close(PositionData closing, int openingId)
		{
			PositionData opening = _positions.FirstOrDefault(p => p.Id == openingId && p != closing && p.Account == closing.Account
				&& p.Instrument == closing.Instrument && p.BuySell != closing.BuySell);
			if (opening == null)
				return;
			double amount = Math.Min(opening.Amount, closing.Amount);
			double profitLoss = (opening.BuySell == BuySellType.Buy ? 1 : -1) * amount * FigureSize(closing.Instrument) * (closing.OpenPrice - opening.OpenPrice);
			double rate = Convert(1, closing.Instrument.Currency, AccountCurrency(closing.Account));
			_nettings.Add(new NettingData { Opening = opening, Closing = closing, Amount = amount, ProfitLoss = profitLoss, Closed = DateTime.Now, Rate = rate });
			_cash[closing.Account] += profitLoss * rate;
			opening.Amount -= amount;
			closing.Amount -= amount;
			_positions.RemoveAll(p => p.Amount <= 0);
		}

		/// <summary>
		/// Called under the lock by Fill for a position that names none to close: a client netting in real time
		/// (PositionNettingMode 1) has it netted against the account's opposite positions in the instrument, oldest first.
		/// </summary>
		private void NetIntraday(PositionData position)
		{
			if (!NetsIntraday(position.Account))
				return;
			foreach (PositionData opening in _positions.Where(p => p.Account == position.Account && p.Instrument == position.Instrument && p.BuySell != position.BuySell).OrderBy(p => p.Opened).ToList())
				if (position.Amount > 0)
					Close(position, opening.Id);
		}
	}
}
