using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
	/// <summary>
	/// Futures Strategies order price update event args, containing initial information.
	/// </summary>
	[Serializable]
	public class FuturesStrategiesInitialOrderPriceUpdateEventArgs : FuturesStrategiesOrderPriceUpdateEventArgs
	{
		/// <summary>
		/// All fields are readonly and assigned once, in the constructor. Under [Serializable]
		/// these fields are what gets serialized, so renaming or retyping one changes the
		/// serialized form. The layout matches ContractFuturesInitialOrderPriceUpdateEventArgs
		/// field for field, so keep the two in step.
		/// </summary>
		private readonly double _costIfFilled;
		private readonly string _currency;
		private readonly DateTime _expiryDate;
		private readonly DateTime _noticeDate;
		private readonly double _priceToContractFactor;
		private readonly double _initialMargin;
		private readonly double _maintenanceMargin;
		private readonly double _tickSize;
		private readonly bool _marketDepthSupported;
		private readonly bool _pitTrade;
		private readonly bool _delayedPrices;
		private readonly PriceFactors _maxInMarket;
		private readonly PriceFactors _maxFromMarket;

		///<summary>
		/// FuturesStrategiesInitialOrderPriceUpdateEventArgs constructor.
		///</summary>
		///<param name="bid">The bid price.</param>
		///<param name="ask">The ask price.</param>
		///<param name="bidSize">The bid size.</param>
		///<param name="askSize">The ask size.</param>
		///<param name="costIfFilled">Trade cost if order is filled (in Account currency). Not as percentage.</param>
		///<param name="currency">Currency (derived - set in Contract Details)</param>
		///<param name="expiryDate">The overall expiry date of the futures Strategies.</param>
		///<param name="noticeDate">The final notice date for exercise (derived - set in Contract Details)</param>
		///<param name="priceToContractFactor">Factor of Price to contract value. </param>
		///<param name="initialMargin">Initial margin (derived - set in Contract Details).</param>
		///<param name="maintenanceMargin">Maintenance margin (derived - set in Contract Details)</param>
		///<param name="tickSize">The tick size.</param>
		///<param name="marketDepthSupported">True if the price update provides market depth details, false otherwise.</param>
		/// <param name="pitTrade">True if the price update was made available via pit trade.</param>
		/// <param name="delayedPrices">True if the price update was delayed, false otherwise.</param>
		///<param name="maxInMarket">Indicates "in market" range of the automated order (within which similar requests for quote do not result in repricing). Uses percent scale.</param>
		///<param name="maxFromMarket">Indicates "in market" range of the automated order (within which similar requests for quote do not result in repricing). Uses pips scale.</param>
		/// <param name="priceInfo">The price information.</param>
		public FuturesStrategiesInitialOrderPriceUpdateEventArgs(double bid, double ask, int bidSize,
																 int askSize, double costIfFilled, string currency, DateTime expiryDate,
																 DateTime noticeDate, double priceToContractFactor, double initialMargin, double maintenanceMargin, double tickSize,
																 bool marketDepthSupported, bool pitTrade, bool delayedPrices,
																 PriceFactors maxInMarket, PriceFactors maxFromMarket, PriceInfo priceInfo)
			: base(bid, ask, bidSize, askSize, priceInfo)
		{
			// Bid, ask and both sizes go to the base together with priceInfo, which is the last
			// argument of this constructor. Everything else is kept by this class.
			_costIfFilled = costIfFilled;
			_currency = currency;
			// Expiry and notice dates are adjacent DateTime arguments and are not checked, so
			// default or swapped dates are stored as given.
			_expiryDate = expiryDate;
			_noticeDate = noticeDate;
			// priceToContractFactor, initialMargin, maintenanceMargin and tickSize arrive as four
			// doubles in a row. A swapped argument compiles and is stored unnoticed, so check the
			// order at every call site when this list changes.
			_priceToContractFactor = priceToContractFactor;
			_initialMargin = initialMargin;
			_maintenanceMargin = maintenanceMargin;
			_tickSize = tickSize;
			// Three bools follow in sequence: market depth, pit trade and delayed prices. They
			// carry the same positional risk.
			_marketDepthSupported = marketDepthSupported;
			_pitTrade = pitTrade;
			_delayedPrices = delayedPrices;
			// Both ranges are PriceFactors. MaxInMarket carries the percent scale and
			// MaxFromMarket the pips scale, and nothing here tells them apart if they are passed
			// in the wrong order.
			_maxInMarket = maxInMarket;
			_maxFromMarket = maxFromMarket;
		}

		/// <summary>
		/// Trade cost if order is filled (in Account currency). Not as percentage.
		/// </summary>
		public double CostIfFilled { get { return _costIfFilled; } }

		/// <summary>
		/// Currency (derived - set in Contract Details).
		/// </summary>
		public string Currency { get { return _currency; } }

		/// <summary>
		/// The overall expiry date of the futures Strategies.
		/// </summary>
		public DateTime ExpiryDate { get { return _expiryDate; } }

		/// <summary>
		/// The final notice date for exercise (derived - set in Contract Details).
		/// </summary>
		public DateTime NoticeDate { get { return _noticeDate; } }

		/// <summary>
		/// Factor of Price to contract value.
		/// </summary>
		public double PriceToContractFactor { get { return _priceToContractFactor; } }

		/// <summary>
		/// Initial margin (derived - set in Contract Details).
		/// </summary>
		public double InitialMargin { get { return _initialMargin; } }

		/// <summary>
		/// Maintenance margin (derived - set in Contract Details).
		/// </summary>
		public double MaintenanceMargin { get { return _maintenanceMargin; } }

		/// <summary>
		/// The tick size.
		/// </summary>
		public double TickSize { get { return _tickSize; } }

		/// <summary>
		/// True if the price update provides market depth details, false otherwise.
		/// </summary>
		public bool MarketDepthSupported { get { return _marketDepthSupported; } }

		/// <summary>
		/// True if the price update was made available via pit trade.
		/// </summary>
		public bool PitTrade { get { return _pitTrade; } }

		/// <summary>
		/// True if the price update was delayed, false otherwise.
		/// </summary>
		public bool DelayedPrices { get { return _delayedPrices; } }

		/// <summary>
		/// Indicates "in market" range of the automated order (within which similar requests for quote do not result in repricing). Uses percent scale.
		/// </summary>
		public PriceFactors MaxInMarket { get { return _maxInMarket; } }

		/// <summary>
		/// Indicates "in market" range of the automated order (within which similar requests for quote do not result in repricing). Uses pips scale.
		/// </summary>
		public PriceFactors MaxFromMarket { get { return _maxFromMarket; } }
	}
}
