using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary> In-memory data of an open net position: the server's net row plus the positions it is made of,
	/// as the close-position windows load them. </summary>
	public class OpenNetPositionData
	{
		NetPositionInfo _netPosition;

		public OpenNetPositionData()
		{
		}

		/// <summary> Copies the net row, the related positions and their flags of another data object. </summary>
		public OpenNetPositionData(OpenNetPositionData other)
		{
			_netPosition = other._netPosition;
			IsValid = other.IsValid;
			RelatedPositions = other.RelatedPositions;
			ContainsRelatedOrders = other.ContainsRelatedOrders;
			ContainsReservedPositions = other.ContainsReservedPositions;
		}

		/// <summary> True once a net row has been set by Update. </summary>
		public bool IsValid { get; private set; }
		/// <summary> The positions the net position is made of, oldest first; kept across Reset and Update. </summary>
		public PositionInfoList RelatedPositions { get; set; }
		/// <summary> True when a position of the net position has an order attached. </summary>
		public bool ContainsRelatedOrders { get; set; }
		/// <summary> True when a position of the net position is reserved by a trade maker. </summary>
		public bool ContainsReservedPositions { get; set; }

		public string NetPositionId { get { return _netPosition != null ? _netPosition.NetPositionId : string.Empty; } }
		public string Account { get { return _netPosition != null ? _netPosition.AccountId : string.Empty; } }
		public Instrument Instrument { get { return _netPosition != null ? _netPosition.Instrument : new Instrument("<NONE>", default(InstrumentTypes), true); } }
		public ContractParameters Contract { get { return _netPosition != null ? _netPosition.Contract : new ContractParameters(); } }
		/// <summary> The size of the net position, always positive; its sign gives BuySell. </summary>
		public double Amount { get { return _netPosition != null ? Math.Abs(_netPosition.Amount) : 0; } }
		public BuySellType BuySell { get { return _netPosition == null ? BuySellType.NotSet : _netPosition.Amount < 0 ? BuySellType.Sell : BuySellType.Buy; } }
		public double AverageOpenPrice { get { return _netPosition != null ? _netPosition.AverageOpenPrice : 0; } }
		public DateTime ValueDate { get { return _netPosition != null ? _netPosition.ValueDate : default(DateTime); } }

		public void Reset()
		{
			IsValid = false;
			_netPosition = null;
		}

		/// <summary> Takes a new net row; null leaves the object invalid. </summary>
		public void Update(NetPositionInfo netPosition)
		{
			Reset();
			_netPosition = netPosition;
			IsValid = netPosition != null;
		}

		/// <summary> Same net row (as NetPositionInfo compares it) and same validity. </summary>
		public bool Equals(OpenNetPositionData other)
		{
			return other != null && IsValid == other.IsValid && Equals(_netPosition, other._netPosition);
		}

		/// <summary> Profit or loss of closing amount of the net position at closePrice, NaN on failure. The amount is
		/// taken from the related positions oldest first; while relatedOrdersStayOpen, positions carrying orders are
		/// left open. Without related positions the average open price is used. </summary>
		public double CalculateProfitLoss(Account account, double closePrice, double closeCosts, InstrumentData instrument, double amount, bool relatedOrdersStayOpen,
			double currentExchangeRateInstrumentToAccountRaw, double currentExchangeRateInstrumentToAccountCutPercent, out double closeConversionRate)
		{
			closeConversionRate = double.NaN;
			if (!IsValid || instrument == null || closePrice <= 0 || amount <= 0)
				return double.NaN;

			double openPrice = AverageOpenPrice;
			if (RelatedPositions != null)
			{
				double left = amount, openValue = 0;
				foreach (PositionInfo position in RelatedPositions)
				{
					if (left <= 0)
						break;
					if (relatedOrdersStayOpen && (position.RelatedOrderId > 0 || position.SecondRelatedOrderId > 0))
						continue;
					double part = Math.Min(left, Math.Abs(position.Amount));
					openValue += part * position.OpenPrice;
					left -= part;
				}
				if (left >= amount)
					return double.NaN;
				amount -= left;
				openPrice = openValue / amount;
			}

			var nominalValueAtClose = ProfitLossCalculationLogic.CalculateMarketValue(closePrice, amount, instrument.FigureSize);
			closeConversionRate = ProfitLossCalculationLogic.CalculateExchangeRate(nominalValueAtClose, closeCosts, currentExchangeRateInstrumentToAccountCutPercent, currentExchangeRateInstrumentToAccountRaw);
			ProfitLossCalculationLogic.CalculateProfitLossComponents(BuySell, TradeHelper.IsMarginProduct(instrument.Type), openPrice, closePrice,
				0, closeCosts, closeConversionRate, closeConversionRate, instrument.FigureSize, amount, out _, out var profitLoss);

			return profitLoss != null ? profitLoss.Total : double.NaN;
		}

		/// <summary> As above, closing at the opposite side of the quote for market orders and at the order price otherwise. </summary>
		public double CalculateProfitLoss(Account account, OrderType orderType, double bidPrice, double askPrice, double orderPrice, double closeCost, InstrumentData instrument,
			double amount, bool relatedOrdersStayOpen, double currentExchangeRateInstrumentToAccountRaw, double currentExchangeRateInstrumentToAccountCutPercent, out double closeConversionRate)
		{
			var closePrice = TradeHelper.IsMarketOrder(orderType) || orderType == default(OrderType) ? (BuySell == BuySellType.Buy ? bidPrice : askPrice) : orderPrice;

			return CalculateProfitLoss(account, closePrice, closeCost, instrument, amount, relatedOrdersStayOpen,
				currentExchangeRateInstrumentToAccountRaw, currentExchangeRateInstrumentToAccountCutPercent, out closeConversionRate);
		}
	}
}
