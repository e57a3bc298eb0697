using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
	/// <summary>
	/// Quick Trade price update event args containing update price information.
	/// </summary>
	[Serializable]
	public class CfdQuickTradePriceUpdateEventArgs : CfdPriceUpdateBaseEventArgs
	{
		/// <summary>
		/// The approximate trade cost if a Sell order filled (in Account currency). Not as percentage.
		/// </summary>
		public double CostSell { get; }

		/// <summary>
		/// The approximate trade cost if a Buy order filled (in Account currency). Not as percentage.
		/// </summary>
		public double CostBuy { get; }

		/// <summary>
		/// Quick Trade price update event args constructor.
		/// </summary>
		/// <param name="dealerBid">The highest bid price. If not applicable this element MUST NOT be returned.</param>
		/// <param name="dealerAsk">The lowest ask price. If not applicable this element MUST NOT be returned.</param>
		/// <param name="costSell">The approximate trade cost if a Sell order filled (in Account currency). Not as percentage.</param>
		/// <param name="costBuy">The approximate trade cost if a Buy order filled (in Account currency). Not as percentage.</param>
		/// <param name="marketBid">The market bid price. If not applicable this element MUST NOT be returned.</param>
		/// <param name="marketAsk">The market ask price. If not applicable this element MUST NOT be returned.</param>
		/// <param name="currency">Margin currency.</param>
		/// <param name="valueDate">Trade value date.</param>
		/// <param name="priceToContractFactor">Factor of Price to contract value.</param>
		/// <param name="tradeDataAttributes">The trade data attributes.</param>
		/// <param name="initialMargin">Initial margin in percent. Expressed in terms of future value.</param>
		/// <param name="maintenanceMargin">Maintenance margin in percent. Expressed in terms of future value.</param>
		/// <param name="maxInMarket">Indicates "in market" range of the automated order (within which similar requests for quote do not result in repricing). Price Feed Subscribers MUST use the percent scale.</param>
		/// <param name="maxFromMarket">Indicates "in market" range of the automated order (within which similar requests for quote do not result in repricing). Trader clients MUST use the pips scale.</param>
		/// <param name="priceInfo">The price information.</param>
		public CfdQuickTradePriceUpdateEventArgs(double dealerBid, double dealerAsk, double costSell, double costBuy, double marketBid, double marketAsk, string currency,
			DateTime valueDate, double priceToContractFactor, TradeDataAttributes tradeDataAttributes, double initialMargin, double maintenanceMargin, PriceFactors maxInMarket,
			PriceFactors maxFromMarket, PriceInfo priceInfo)
			: base(dealerBid, dealerAsk, marketBid, marketAsk, currency, valueDate, priceToContractFactor, tradeDataAttributes, initialMargin, maintenanceMargin, maxInMarket,
				maxFromMarket, priceInfo)
		{
			// The signature puts costSell and costBuy between the dealer prices and the market
			// prices, while the base takes dealer then market prices directly, so the base call
			// reorders them. Six adjacent doubles mean a misplaced argument compiles unnoticed.
			// Costs are amounts in account currency: CostSell 12.5 means 12.5 units of account
			// currency, not 12.5 percent.
			CostSell = costSell;
			CostBuy = costBuy;
		}
	}
}
