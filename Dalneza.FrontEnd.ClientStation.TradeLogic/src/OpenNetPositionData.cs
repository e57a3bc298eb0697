using System;
using System.Linq;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary> A class that represents in-memory data associated with an open net position. </summary>
	public class OpenNetPositionData
	{
		/// <summary> This is null exactly when IsValid is false. </summary>
		NetPositionInfo _netPosition;

		/// <summary> Creates an empty (invalid) net position data object. </summary>
		public OpenNetPositionData()
		{
		}

		/// <summary> Creates a copy of the given net position data. </summary>
		public OpenNetPositionData(OpenNetPositionData source)
		{
			_netPosition = source._netPosition;
			IsValid = source.IsValid;
			ContainsRelatedOrders = source.ContainsRelatedOrders;
			ContainsReservedPositions = source.ContainsReservedPositions;
			RelatedPositions = source.RelatedPositions;
		}

		/// <summary> True if the data object holds a net position, false otherwise. </summary>
		public bool IsValid { get; private set; }
		/// <summary> Gets the net position ID. </summary>
		public string NetPositionId { get { return (_netPosition != null) ? _netPosition.NetPositionId : string.Empty; } }
		/// <summary> Gets the account code. </summary>
		public string Account { get { return (_netPosition != null) ? _netPosition.AccountId : string.Empty; } }
		/// <summary> Gets the direction of the net position: the sign of its amount. </summary>
		public BuySellType BuySell { get { return (_netPosition == null) ? BuySellType.NotSet : (_netPosition.Amount < 0 ? BuySellType.Sell : BuySellType.Buy); } }
		/// <summary> Gets the instrument. </summary>
		public Instrument Instrument { get { return (_netPosition != null) ? _netPosition.Instrument : new Instrument("<NONE>", default(InstrumentTypes), true); } }
		/// <summary> Gets the contract parameters (options, forward date). </summary>
		public ContractParameters Contract { get { return (_netPosition != null) ? _netPosition.Contract : new ContractParameters(); } }
		/// <summary> Gets the net amount, without sign. </summary>
		public double Amount { get { return (_netPosition != null) ? Math.Abs(_netPosition.Amount) : 0; } }
		/// <summary> Gets the average open price. </summary>
		public double AverageOpenPrice { get { return (_netPosition != null) ? _netPosition.AverageOpenPrice : 0; } }
		/// <summary> Gets the value date. </summary>
		public DateTime ValueDate { get { return (_netPosition != null) ? _netPosition.ValueDate : default(DateTime); } }

		/// <summary> Whether a position of the net position has related (stop/limit) orders; set from the positions list. </summary>
		public bool ContainsRelatedOrders { get; set; }
		/// <summary> Whether a position of the net position is reserved (trade maker); set from the positions list. </summary>
		public bool ContainsReservedPositions { get; set; }
		/// <summary> The positions the net position is made of, oldest first; set from the positions list, null until then. </summary>
		public PositionInfoList RelatedPositions { get; set; }

		/// <summary> Clears the net position. The flags and related positions come from the positions list and stay until it sets them again. </summary>
		public void Reset()
		{
			IsValid = false;
			_netPosition = null;
		}

		/// <summary> Updates the data object from a net position info; null leaves it invalid. </summary>
		public void Update(NetPositionInfo netPositionInfo)
		{
			Reset();
			_netPosition = netPositionInfo;
			IsValid = netPositionInfo != null;
		}

		/// <summary> True when both objects hold the same net position data. </summary>
		public override bool Equals(object obj)
		{
			var other = obj as OpenNetPositionData;
			return other != null && other.IsValid == IsValid && Equals(other._netPosition, _netPosition);
		}

		public override int GetHashCode()
		{
			return (_netPosition != null) ? _netPosition.GetHashCode() : 0;
		}

		/// <summary> Calculates the profit and loss of closing part of the net position. </summary>
		/// <param name="account">The account in which the positions are booked.</param>
		/// <param name="closePrice">The close price.</param>
		/// <param name="closeCosts">The close fee for the amount closed.</param>
		/// <param name="instrument">The instrument.</param>
		/// <param name="amount">The amount closed.</param>
		/// <param name="keepRelatedOrders">True when the related orders stay open: positions with related orders are then closed last.</param>
		/// <param name="currentExchangeRateInstrumentToAccountRaw">The instrument to account exchange rate raw.</param>
		/// <param name="currentExchangeRateInstrumentToAccountCutPercent">The instrument to account exchange rate cut percentage.</param>
		/// <param name="closeConversionRate">The calculated close conversion rate.</param>
		/// <returns>The profit or loss, NaN on failure.</returns>
		public double CalculateProfitLoss(Account account, double closePrice, double closeCosts, InstrumentData instrument, double amount, bool keepRelatedOrders,
			double currentExchangeRateInstrumentToAccountRaw, double currentExchangeRateInstrumentToAccountCutPercent, out double closeConversionRate)
		{
			closeConversionRate = double.NaN;
			var closeAmount = Math.Min(amount, Amount);
			if (!IsValid || instrument == null || closeAmount <= 0)
				return double.NaN;

			if (RelatedPositions == null)
			{
				// Without the positions, the amount closes at the average open price.
				var nominalValue = ProfitLossCalculationLogic.CalculateMarketValue(closePrice - AverageOpenPrice, closeAmount, instrument.FigureSize);
				closeConversionRate = ProfitLossCalculationLogic.CalculateExchangeRate(nominalValue, closeCosts, currentExchangeRateInstrumentToAccountCutPercent, currentExchangeRateInstrumentToAccountRaw);
				ProfitLossCalculationLogic.CalculateProfitLossComponents(BuySell, TradeHelper.IsMarginProduct(instrument.Type), AverageOpenPrice, closePrice, 0, closeCosts,
					closeConversionRate, closeConversionRate, instrument.FigureSize, closeAmount, out _, out var netProfitLoss);
				return netProfitLoss != null ? netProfitLoss.Total : double.NaN;
			}

			// The positions close oldest first; the order is stable, so those with related orders only move behind the others.
			var profitLoss = 0.0;
			var remaining = closeAmount;
			foreach (var position in RelatedPositions.OrderBy(p => keepRelatedOrders && (p.RelatedOrderId > 0 || p.SecondRelatedOrderId > 0)))
			{
				if (remaining <= 0)
					break;

				var part = Math.Min(remaining, position.Amount);
				remaining -= part;

				// A part of a position makes the same share of its profit or loss, with its share of the close costs.
				var positionData = new OpenPositionData();
				positionData.Update(position);
				var positionProfitLoss = positionData.CalculateProfitLoss(account, closePrice, closeCosts * position.Amount / closeAmount, instrument,
					currentExchangeRateInstrumentToAccountRaw, currentExchangeRateInstrumentToAccountCutPercent, out closeConversionRate);
				profitLoss += positionProfitLoss * part / position.Amount;
			}

			return profitLoss;
		}

		/// <summary> Calculates the profit and loss of closing part of the net position with an order. </summary>
		/// <returns>The profit or loss, NaN on failure.</returns>
		public double CalculateProfitLoss(Account account, OrderType orderType, double bidPrice, double askPrice, double orderPrice, double closeCost, InstrumentData instrument,
			double amount, bool keepRelatedOrders, double currentExchangeRateInstrumentToAccountRaw, double currentExchangeRateInstrumentToAccountCutPercent, out double closeConversionRate)
		{
			// Market orders, and an order type left at its default, close at the opposite side of the quote; other orders at their own price.
			var closePrice = TradeHelper.IsMarketOrder(orderType) || orderType == default(OrderType) ? (BuySell == BuySellType.Buy ? bidPrice : askPrice) : orderPrice;
			if (closePrice <= 0)
			{
				closeConversionRate = double.NaN;
				return double.NaN;
			}

			return CalculateProfitLoss(account, closePrice, closeCost, instrument, amount, keepRelatedOrders, currentExchangeRateInstrumentToAccountRaw,
				currentExchangeRateInstrumentToAccountCutPercent, out closeConversionRate);
		}
	}
}
