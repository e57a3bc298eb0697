using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary> A class that represents in-memory data associated with an open position. </summary>
	public class OpenPositionData : IOpenPositionData
	{
		/// <summary>
		/// This is null exactly when IsValid is false. Every getter checks it and falls back to a
		/// neutral default.
		/// </summary>
		PositionInfo _position;
		
		/// <summary> True if the data object is valid, false otherwise. When invalid, the data at the object does not represent an actual object,
		/// and reading from the data members will return null or uninitialized values. </summary>
		public bool IsValid { get; private set; }
		/// <summary> The position ID. </summary>
		public int PositionId { get { return (_position != null) ? _position.PositionId : 0; } }
		/// <summary> Gets the account code. </summary>
		public string Account { get { return (_position != null) ? _position.Account : string.Empty; } }
		/// <summary> Gets the allocation key ID. </summary>
		public int AllocationKeyId { get { return (_position != null) ? _position.AllocationKeyId : 0; } }
		/// <summary> A flag that indicates whether the allocation destination account has been locked in the backoffice or not. </summary>
		public bool PositionBuildUp { get { return _position != null && _position.PositionBuildUp; } }

		/// <summary> Gets the correlation type. </summary>
		public CorrelationTypes CorrelationType { get { return (_position != null) ? _position.CorrelationType : CorrelationTypes.None; } }
		/// <summary> Gets the buy or sell direction. </summary>
		public BuySellType BuySell { get { return (_position != null) ? _position.BuySell : BuySellType.NotSet; } }
		/// <summary> Gets if this is an opening or closing transaction. </summary>
		public OpenCloseType OpenClose { get { return (_position != null) ? _position.OpenCloseType : OpenCloseType.NotSet; } }
		/// <summary> Gets the instrument. </summary>
		public Instrument Instrument { get { return (_position != null) ? _position.Instrument : new Instrument("<NONE>", default(InstrumentTypes), true); } }

		/// <summary> Gets the position amount. </summary>
		public double Amount { get { return (_position != null) ? _position.Amount : 0; } }
		/// <summary> Gets the position open price. </summary>
		public double OpenPrice { get { return (_position != null) ? _position.OpenPrice : 0; } }
		/// <summary> Gets the open costs. </summary>
		public double OpenCost { get { return (_position != null) ? _position.OpenCosts.Total : 0; } }
		/// <summary> Gets the position value date. </summary>
		public DateTime ValueDate { get { return (_position != null) ? _position.ValueDate : default(DateTime); } }
		/// <summary> Gets the ID of the related position - the opened position, if one exists for closing positions, or the closing position,
		/// if this is an open position that has been closed already. </summary>
		public int RelatedId { get { return (_position != null) ? _position.RelatedPositionId : 0; } }
	
		/// <summary> Gets the trade maker ID. </summary>
		public int TradeMakerId { get { return (_position != null) ? _position.TradeMakerId : 0; } }
		/// <summary> Gets the strategy ID. </summary>
		public int StrategyId { get { return (_position != null) ? _position.StrategyId : 0; } }
		/// <summary> Gets the contract ID. </summary>
		public int ContractId { get { return (_position != null) ? _position.ContractId : 0; } }
		
		/// <summary> Gets the underlying position info object, which can be used if a field that is not directly available in this class is required. </summary>
		public PositionInfo PositionInfo { get { return _position; } }
		
		/// <summary> Resets the data in the object. </summary>
		public void Reset()
		{
			// Clearing IsValid together with the position keeps the property getters and the
			// profit and loss methods in agreement. Every getter then returns its empty default.
			IsValid = false;
			_position = null;

			// This runs after the base fields are cleared, so an override sees the object already
			// invalid.
			DoReset();
		}

		/// <summary> For deriving classes to override and reset their members. </summary>
		protected virtual void DoReset()
		{
		}

		/// <summary> A helper method that checks if this position is an open, active position that can be closed. </summary>
		public bool IsOpen { get { return IsValid && RelatedId == 0; } }

		/// <summary> Calculates the profit and loss for this position. </summary>
		/// <param name="account">The account in which the position was booked.</param>
		/// <param name="closePrice">The close price for whose profit or loss we are calculating.</param>
		/// <param name="closeCosts">The close fee.</param>
		/// <param name="instrument">The instrument.</param>
		/// <param name="currentExchangeRateInstrumentToAccountRaw">The instrument to account exchange rate raw.</param>
		/// <param name="currentExchangeRateInstrumentToAccountCutPercent">The instrument to account exchange rate cut percentage.</param>
		/// <param name="closeConversionRate">The calculated close conversion rate.</param>
		/// <returns>The profit or loss for this position when it is closed at the given price, NaN on failure.</returns>
		public double CalculateProfitLoss(Account account, double closePrice, double closeCosts, InstrumentData instrument,
			double currentExchangeRateInstrumentToAccountRaw, double currentExchangeRateInstrumentToAccountCutPercent, out double closeConversionRate)
		{
			// An invalid object has a null position, and the position-based branch below reads
			// PositionInfo directly. Returning early keeps those reads away from null.
			if (!IsValid || instrument == null)
			{
				closeConversionRate = double.NaN;
				
				return double.NaN;
			}

			var closeExchangeRateIsAutomatic = false;

			// Cash products use only the signed close value, with a sign opposite to the open
			// value. Margin products add the signed open value, so only the price difference is
			// converted. Example for a buy with market values 1000 at open and 1050 at close: cash
			// gives 1050, margin gives 1050 - 1000 = 50.
			var nominalValueAtClose = TradeHelper.IsCashProduct(instrument.Type) ? CalcNominalValueAtCloseInstrumentCurrency(closePrice, instrument) :
				(CalcNominalValueAtCloseInstrumentCurrency(closePrice, instrument) + CalcNominalValueAtOpenInstrumentCurrency(instrument));
			// The close rate always uses the current rate and cut percent passed in, even when the
			// open rate is locked. A caller gets it back through the out parameter.
			closeConversionRate = ProfitLossCalculationLogic.CalculateExchangeRate(nominalValueAtClose, closeCosts, currentExchangeRateInstrumentToAccountCutPercent, currentExchangeRateInstrumentToAccountRaw);
			//if the account is configured to use locked rates, it doesn't matter if the position is locked or not. if the account isn't configured to use locked rates, it matters
			//if the position is locked or not because if it isn't the calculation should be performed with the non-locked rates (if the account uses locked rates, the calculation is always
			//performed with the locked rates, if the position is locked )
			//if we are not on a locked account and the position is not locked, the calculation needs to use non-locked rates as well
			//if we are not on a locked account and the position is locked, the calculation needs to use the locked rates
			//if the account (of the args) is margin and the backoffice is set to recalc all the account rates we need to take the PLconvrate fields as well,
			//they are already calculated with the recalced open rates
			if (account.IsLockingOfConversionRateEnabled || ((TradeHelper.IsCashProduct(instrument.Type) &&
			                                                  PositionInfo.BackofficeId != 0 && !PositionInfo.LockedByBackoffice) ||
			                                                 (TradeHelper.IsMarginProduct(instrument.Type) &&
			                                                  PositionInfo.BackofficeId != 0 && !PositionInfo.LockedByBackoffice &&
			                                                  PositionInfo.OpenCosts.Total != 0)))
				closeExchangeRateIsAutomatic = true;
			
			// The open rate comes from the position's stored cut percentage, which is held as a
			// whole percent and divided by 100, and its stored PLConvRate, but only when the
			// locked-rate condition above holds. Otherwise it falls back to the current rate
			// passed in. Margin products convert a nominal value of zero, so only the open costs
			// affect their rate.
			var openConversionRate = ProfitLossCalculationLogic.CalculateExchangeRate(TradeHelper.IsCashProduct(instrument.Type) ? CalcNominalValueAtOpenInstrumentCurrency(instrument) : 0, OpenCost,
				closeExchangeRateIsAutomatic ? PositionInfo.CurrencyCutPercentage / 100.0 : currentExchangeRateInstrumentToAccountCutPercent, 
				closeExchangeRateIsAutomatic ? PositionInfo.PLConvRate : currentExchangeRateInstrumentToAccountRaw);

			ProfitLossCalculationLogic.CalculateProfitLossComponents(BuySell, TradeHelper.IsMarginProduct(instrument.Type), OpenPrice, closePrice,
				OpenCost, closeCosts, openConversionRate, closeConversionRate, instrument.FigureSize, Amount, out _, out var profitLoss);

			// A null result from the calculation is reported as NaN, so callers see one failure
			// value for every path.
			return profitLoss != null ? profitLoss.Total : double.NaN;
		}

		/// <summary> Calculates the profit and loss for this position. </summary>
		/// <param name="account">The account in which the position was booked.</param>
		/// <param name="orderType">The order type.</param>
		/// <param name="bidPrice">The bid price.</param>
		/// <param name="askPrice">The ask price.</param>
		/// <param name="orderPrice">The order price.</param>
		/// <param name="closeCost">The close cost.</param>
		/// <param name="instrument">The instrument.</param>
		/// <param name="currentExchangeRateInstrumentToAccountRaw">The current, raw, instrument to account currency exchange rate.</param>
		/// <param name="currentExchangeRateInstrumentToAccountCutPercent">The cut percent part of the instrument to account currency exchange rate.</param>
		/// <param name="closeConversionRate">Receives the close conversion rate used for the profit and loss calculation.</param>
		/// <returns>The profit or loss for this position when it is closed with the given parameters, NaN on failure.</returns>
		public double CalculateProfitLoss(Account account, OrderType orderType, double bidPrice, double askPrice, double orderPrice, double closeCost, InstrumentData instrument,
			double currentExchangeRateInstrumentToAccountRaw, double currentExchangeRateInstrumentToAccountCutPercent, out double closeConversionRate)
		{
			if (!IsValid || instrument == null)
			{
				closeConversionRate = double.NaN;

				return double.NaN;
			}

			// Market orders, and an order type left at its default, close at the opposite side of
			// the quote. A buy closes at the bid and a sell closes at the ask. Every other order
			// type closes at its own order price.
			var closePrice = TradeHelper.IsMarketOrder(orderType) || orderType == default(OrderType) ? (BuySell == BuySellType.Buy ? bidPrice : askPrice) : orderPrice;

			// A zero or negative price, such as a missing quote or an unset order price, gives NaN
			// rather than a wrong profit figure.
			if (closePrice <= 0)
			{
				closeConversionRate = double.NaN;

				return double.NaN;
			}

			return CalculateProfitLoss(account, closePrice, closeCost, instrument, currentExchangeRateInstrumentToAccountRaw, currentExchangeRateInstrumentToAccountCutPercent, out closeConversionRate);
		}

		/// <summary> Updates the data object from a new position info. </summary>
		/// <param name="positionInfo">The new data to be used.</param>
		public void Update(PositionInfo positionInfo)
		{
			// Reset runs first, so a null argument leaves the object invalid instead of keeping
			// the earlier position.
			Reset();

			if (positionInfo == null)
				return;

			BaseUpdate(positionInfo);
			DoUpdate(positionInfo);

			// IsValid is set last, after the derived classes have updated their fields, so the
			// object is never marked valid while half updated.
			IsValid = true;
		}

		/// <summary>
		/// This stores a reference to the caller's object, not a copy. Later changes made through
		/// that object show up here.
		/// </summary>
		void BaseUpdate(PositionInfo positionInfo)
		{
			_position = positionInfo;
		}

		/// <summary> For deriving classes to override and update their specific fields as appropriate. </summary>
		/// <param name="positionInfo">The new data to be used</param>
		protected virtual void DoUpdate(PositionInfo positionInfo)
		{
		}

		/// <summary>
		/// The market value is made signed by direction: negative for a sell and positive
		/// otherwise.
		/// </summary>
		double CalcNominalValueAtCloseInstrumentCurrency(double closePrice, InstrumentData instrument)
		{
			var nomVal = ProfitLossCalculationLogic.CalculateMarketValue(closePrice, Amount, instrument.FigureSize);

			return (BuySell == BuySellType.Sell ? -1 : 1) * nomVal;
		}

		/// <summary>
		/// The open value takes the opposite sign to the close value: negative for a buy and
		/// positive otherwise. Adding the two values therefore gives the change in value over the
		/// life of the position.
		/// </summary>
		double CalcNominalValueAtOpenInstrumentCurrency(InstrumentData instrument)
		{
			var nomVal = ProfitLossCalculationLogic.CalculateMarketValue(OpenPrice, Amount, instrument.FigureSize);

			return (BuySell == BuySellType.Buy ? -1 : 1) * nomVal;
		}
	}
}
