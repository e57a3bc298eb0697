// Stand-in for the trading server: orders and positions kept per account. Orders fill when the
// price crosses them; fills become open positions (net positions are their sums); related orders
// follow their if-done and OCO links.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	public sealed class OrderData
	{
		public int Id;
		public string Account;
		public InstrumentData Instrument;
		public InstrumentTypes Type;
		public BuySellType BuySell;
		public double Amount;
		public double Price;
		public OrderType OrderType;
		public DurationType Duration;
		public OpenOrderRelation Relation;
		public int RelatedOrderId;
		public int ClosePositionId;
		public DateTime Placed;
		public int LinkId;
		public double Premium;   // an FX option's premium, its fill price
		public TradeData Option;   // an FX option's contract: put/call, strike, expiry
	}

	public sealed class PositionData
	{
		public int Id;
		public int OrderId;
		public string Account;
		public InstrumentData Instrument;
		public InstrumentTypes Type;
		public BuySellType BuySell;
		public double Amount;
		public double OpenPrice;
		public DateTime Opened;
		public TradeData Option;

		public double SignedAmount
		{
			get { return BuySell == BuySellType.Buy ? Amount : -Amount; }
		}
	}

	public sealed partial class ServerData
	{
		private readonly Dictionary<string, double> _cash = new Dictionary<string, double>();
		private readonly List<OrderData> _orders = new List<OrderData>();
		private readonly List<PositionData> _positions = new List<PositionData>();
		private int _lastId = 1000;

		/// <summary>Raised for every fill: the order and the position it opened.</summary>
		public event Action<OrderData, PositionData> Filled;

		public List<OrderData> OrdersOf(ICollection<string> accounts)
		{
			lock (this)
				return _orders.Where(o => accounts.Contains(o.Account)).ToList();
		}

		public List<PositionData> PositionsOf(ICollection<string> accounts)
		{
			lock (this)
				return _positions.Where(p => accounts.Contains(p.Account)).ToList();
		}

		public int NextId()
		{
			return System.Threading.Interlocked.Increment(ref _lastId);
		}

		/// <summary>A trade at the current price: the ask for a buy, the bid for a sell.</summary>
		public PositionData Execute(OrderData order)
		{
			lock (this)
			{
				order.Price = order.Premium > 0 ? order.Premium : order.BuySell == BuySellType.Buy ? Offer(order.Instrument) : Bid(order.Instrument);
				return Fill(order);
			}
		}

		/// <summary>Keeps an order; a market order fills at once.</summary>
		public void Place(OrderData order)
		{
			lock (this)
			{
				_orders.Add(order);
				if (order.OrderType == OrderType.Market && !IsWaitingForMaster(order))
					Execute(order);
				OnOrdersChanged(order.Account);
			}
		}

		public OrderData FindOrder(int orderId)
		{
			lock (this)
				return _orders.FirstOrDefault(o => o.Id == orderId);
		}

		public bool Change(int orderId, double amount, double price, OrderType orderType)
		{
			lock (this)
			{
				OrderData order = FindOrder(orderId);
				if (order == null)
					return false;
				order.Amount = amount;
				order.Price = price;
				if (orderType == OrderType.Market)
					order.OrderType = orderType;   // changed to market: the next price move fills it
				OnOrdersChanged(order.Account);
				return true;
			}
		}

		public bool Cancel(int orderId)
		{
			lock (this)
			{
				OrderData order = FindOrder(orderId);
				if (order == null)
					return false;
				_orders.RemoveAll(o => o.RelatedOrderId == orderId && IsWaitingForMaster(o));
				_orders.Remove(order);
				OnOrdersChanged(order.Account);
				return true;
			}
		}

		private bool IsWaitingForMaster(OrderData order)
		{
			return order.Relation == OpenOrderRelation.IfDoneSlave && _orders.Any(o => o.Id == order.RelatedOrderId);
		}

		/// <summary>Called under the lock after prices move: fills every active order the price has crossed, at the market price.</summary>
		private void FillOrders()
		{
			foreach (OrderData order in _orders.ToList())
			{
				if (!_orders.Contains(order) || IsWaitingForMaster(order) || order.LinkId != 0)
					continue;
				double ask = Offer(order.Instrument), bid = Bid(order.Instrument);
				bool buy = order.BuySell == BuySellType.Buy;
				bool crossed;
				switch (order.OrderType)
				{
					case OrderType.Limit:
						crossed = buy ? ask <= order.Price : bid >= order.Price;
						break;
					case OrderType.StopIfBid:
					case OrderType.StopIfOffered:
					case OrderType.StopIfTraded:
					case OrderType.GuaranteedStop:
					case OrderType.StopLimit:
						crossed = buy ? ask >= order.Price : bid <= order.Price;
						break;
					default:
						crossed = true;
						break;
				}
				if (crossed)
					Execute(order);
			}
		}

		/// <summary>Turns an order into an open position at its price; an OCO partner is cancelled.</summary>
		private PositionData Fill(OrderData order)
		{
			_orders.Remove(order);
			if (order.Relation == OpenOrderRelation.OCO)
				_orders.RemoveAll(o => o.Id == order.RelatedOrderId || (o.RelatedOrderId == order.Id && o.Relation == OpenOrderRelation.OCO));
			var position = new PositionData
			{
				Id = NextId(),
				OrderId = order.Id,
				Account = order.Account,
				Instrument = order.Instrument,
				Type = order.Type,
				BuySell = order.BuySell,
				Amount = order.Amount,
				OpenPrice = order.Price,
				Opened = DateTime.Now,
				Option = order.Option,
			};
			_positions.Add(position);
			if (order.ClosePositionId > 0)
				Close(position, order.ClosePositionId);
			else
				NetIntraday(position);
			var filled = Filled;
			if (filled != null)
				filled(order, position);
			return position;
		}

		public string AccountCurrency(string account)
		{
			return (string)Accounts.First(a => (string)a.Attribute("AccountID") == account).Attribute("BaseCurrency");
		}

		public double MarginRate(InstrumentData instrument)
		{
			return (double?)instrument.Record.Element("MarginRate") ?? 0.1;
		}

		/// <summary>The price-to-contract factor of the instrument: its record's FigureSize (a Euro-Bund's 1,000 EUR a point), 1 where it has none.</summary>
		public static double FigureSize(InstrumentData instrument)
		{
			return (double?)instrument.Record.Element("FigureSize") ?? 1;
		}

		/// <summary>The commission of a trade of the type (its Commission row: Rate of the nominal value plus PerUnit a unit, at least Minimum, in the instrument's currency); 0 for a type without a row.</summary>
		public double Commission(InstrumentTypes type, double amount, double price)
		{
			XElement row = _root.Elements("Commission").FirstOrDefault(c => ParseTypes((string)c.Attribute("Type")) == type);
			return row == null ? 0 : Math.Max((double)row.Attribute("Minimum"), Math.Abs(amount) * ((double)row.Attribute("Rate") * price + (double)row.Attribute("PerUnit")));
		}

		/// <summary>The margin of an amount of the instrument at its price (times its FigureSize), in the currency given.</summary>
		public double Margin(InstrumentData instrument, double amount, string currency)
		{
			return Convert(Math.Abs(amount) * FigureSize(instrument) * instrument.Price, instrument.Currency, currency) * MarginRate(instrument);
		}

		public sealed class Balance
		{
			public double Cash, ProfitLoss, Margin, Exposure;
		}

		/// <summary>Cash, profit/loss, margin and exposure of the accounts' positions at current prices, in the currency.</summary>
		public Balance ComputeBalance(IEnumerable<string> accounts, string currency)
		{
			var result = new Balance();
			lock (this)
			{
				foreach (string account in accounts)
				{
					result.Cash += Convert(_cash[account], AccountCurrency(account), currency);
					foreach (PositionData p in _positions.Where(p => p.Account == account))
					{
						double value = Convert(p.SignedAmount * FigureSize(p.Instrument) * p.Instrument.Price, p.Instrument.Currency, currency);
						result.ProfitLoss += Convert(p.SignedAmount * FigureSize(p.Instrument) * (p.Instrument.Price - p.OpenPrice), p.Instrument.Currency, currency);
						result.Margin += Math.Abs(value) * MarginRate(p.Instrument);
						result.Exposure += Math.Abs(value);
					}
				}
			}
			return result;
		}

		public static string Text(double value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}
	}
}
