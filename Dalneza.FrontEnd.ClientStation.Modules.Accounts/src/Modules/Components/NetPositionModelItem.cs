/*
 * Presents one net position as a single row built from a NetPositionInfo snapshot and from the
 * child positions handed in through SetRelatedPositions. The snapshot supplies the signed amount,
 * average open price, contract, close costs and lock reason. Everything else is read from the
 * first child, summed over the children, or taken from flags that SetRelatedPositions works out in
 * one pass and caches in fields. The profit-loss getters call the inherited
 * CalculateProfitLossIfNeeded and then read the cached components that CalculateProfitLoss fills.
 * CalculateProfitLoss averages the children's rates first, then gathers costs, then splits profit
 * loss into open and closed parts. Setting children or changing the client-base rate sets
 * RecalculateProfitLoss, which leads to a recalculation on the next read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

using ContractParameters = Dalneza.Mits2.Communication.Clients.ContractParameters;
using NetPositionInfo = Dalneza.Mits2.Communication.Clients.NetPositionInfo;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
	/// <summary>
	/// Until SetRelatedPositions is called, RelatedPositions is a shared empty list and every
	/// cached child flag keeps its field default, so most child-derived getters return their empty
	/// fallbacks.
	/// </summary>
	public class NetPositionModelItem : PositionModelItemBase
	{
		/// <summary>
		/// netPositionInfo must not be null, because its NetPositionId is read while the base
		/// constructor arguments are built; account may be null, and the account id passed to the
		/// base is then null.
		/// </summary>
		public NetPositionModelItem(NetPositionInfo netPositionInfo, InstrumentData instrumentData,
			Account account,
			string clientBaseCurrencyCode,
			bool useSidedProfitLossCalculations, NetOrders netOrders = null)
			: base(instrumentData, account?.AccountId,
			netPositionInfo.NetPositionId, -1, clientBaseCurrencyCode, useSidedProfitLossCalculations,netOrders)
		{
			_netPositionInfo = netPositionInfo;
			// Reads base.AccountID because the AccountID override in this class returns
			// _accountId, which has not been set yet at this point.
			_accountId = base.AccountID;

			// The DMA flag is taken from the account only for FX instruments with both instrument
			// data and account present; in every other case IsDmaPrice keeps the value the base
			// gives it.
			if (instrumentData != null         &&
			    instrumentData.Type == InstrumentTypes.FX &&
			    account != null)
			{
				this.IsDmaPrice = account.IsDmaAccount;
			}

			// This is only the starting value date. SetRelatedPositions replaces it with the
			// children's common open value date, or with MinValue when the children differ.
			this._valueDate = netPositionInfo.ValueDate;

			// An empty account base currency code means the account currency is unknown. While it
			// stays empty, the exchange-rate and exposure getters convert straight from instrument
			// to client base currency.
			this._accountBaseCurrencyCode = String.Empty;

			// Runs after the fields above are set. SetRelatedPositions runs it again whenever the
			// children change.
			CalculateMarketSide();
		}

		/// <summary>
		/// Set by SetRelatedPositions. It is also true when there are no children, because the scan
		/// then finds no mismatch.
		/// </summary>
		public bool AllOneAccount { get; private set; }

		public override bool HasParentPosition
		{
			get => false;
		}

		public override Dalneza.Mits2.Communication.Clients.Instrument Instrument
		{
			get => _netPositionInfo.Instrument;
		}

		public override string AccountID
		{
			get => _accountId;
		}

		public override int ClientId
		{
			get => _clientId;
		}

		protected override bool PriceOverride
		{
			get => _netPositionInfo.PriceOverride;
		}

		public override bool SocialTradeRelated
		{
			get;
			set;
		}

		public override DateTime OpenValueDate
		{
			get => _valueDate;
		}

		public override DateTime CloseValueDate
		{
			get => DateTime.MinValue;
		}

		public override PositionTypes PositionType
		{
			get => PositionTypes.NetPosition;
		}

		public override Dalneza.Mits2.Communication.Clients.TradeType TradeType
		{
			get => Dalneza.Mits2.Communication.Clients.TradeType.InvalidTradeType;
		}

		public override bool TradeMakerRelated
		{
			get ;
			set ;
		}

		public override string NetPositionId
		{
			get => _netPositionInfo.NetPositionId;
		}

		public override Dalneza.Mits2.Communication.Clients.ContractParameters ContractParameters
		{
			get => _netPositionInfo.Contract;
		}

		public override double Amount
		{
			// The size is always shown without a sign, and the direction lives only in BuySell; a
			// net amount of -5000 gives Amount 5000 and BuySell Sell.
			get => Math.Abs(_netPositionInfo.Amount);
		}

		public override bool LockedByBackoffice
		{
			// True only when every child is locked by back office; with no children the flag stays
			// false.
			get => _allChildPositionsLocked;
		}

		public override Dalneza.Mits2.Communication.BuySellType BuySell
		{
			get
			{
				// Uses the signed net amount: positive is a buy, negative is a sell, and an amount
				// of exactly zero gives InvalidBuySell.
				if (_netPositionInfo.Amount > 0)
				{
					return Dalneza.Mits2.Communication.BuySellType.Buy;
				}
				else if (_netPositionInfo.Amount < 0)
				{
					return Dalneza.Mits2.Communication.BuySellType.Sell;
				}
				return Dalneza.Mits2.Communication.BuySellType.InvalidBuySell;
			}
		}

		public override int Decimals
		{
			get
			{
				// For combo instruments, or when instrument data is missing or invalid, the
				// precision comes from the first child; with no children the base value is used.
				if (Instrument.Type == InstrumentTypes.Combo ||
					InstrumentData == null || !InstrumentData.IsValid)
				{
					if (RelatedPositions.Any())
					{
						return RelatedPositions[0].Decimals;
					}
				}

				return base.Decimals;
			}
		}

		public override int DisplayDecimals
		{
			get
			{
				// Follows the same fallback rule as Decimals, this time for display precision.
				if (Instrument.Type == InstrumentTypes.Combo ||
					InstrumentData == null || !InstrumentData.IsValid)
				{
					if (RelatedPositions.Any())
					{
						return RelatedPositions[0].DisplayDecimals;
					}
				}

				return base.DisplayDecimals;
			}
		}

		public override DateTime SpotDate
		{
			get
			{
				// The first child's spot date stands for the whole net position; the base value is
				// used only when there are no children.
				if (!RelatedPositions.Any())
                {
					return base.SpotDate;
				}

				return RelatedPositions[0].SpotDate;
			}
		}

		public override DateTime PremiumDate
		{
			get
			{
				if (!RelatedPositions.Any())
				{
					return base.PremiumDate;
				}

				return RelatedPositions[0].PremiumDate;
			}
		}

		public override IPrice CurrentPrice
		{
			get
			{
				// A net position whose children are all closed has no price. A null price here
				// also makes Squarable false.
				if (_allChildPositionsClosed)
				{
					return null;
				}

				// Combo instruments and overridden prices take the price of the first child when
				// one exists; otherwise the code falls through to the checks below.
				if (Instrument.Type == InstrumentTypes.Combo || PriceOverride)
				{
					if (RelatedPositions.Any())
					{
						return RelatedPositions[0].CurrentPrice;
					}
				}

				// A closed net position that values profit loss at mid shows the mid price rather
				// than the side price from the base.
				if (!IsOpen && ProfitLossPrice == ProfitLossPriceType.Mid)
                {
					return MidPrice;
				}

				return base.CurrentPrice;
			}
		}

		public override IPrice ClosePrice
		{
			get
			{
				if (!IsOpen)
                {
					//close price for closed net positions not applicable: amount of lots that is closed will differ per child positions
					return null;
				}

				return base.ClosePrice;
			}
		}

		public override double Close
		{
			get
			{
				// Only an open combo with children takes its close level from the first child.
				if (IsOpen && Instrument.Type == InstrumentTypes.Combo && RelatedPositions.Any())
				{
					return RelatedPositions[0].Close;
				}
				return base.Close;
			}
		}

		public override bool Squarable
		{
			get
			{
				// Squaring is allowed only when all of these hold together: the position is open,
				// the price is valid and quotable, the price is not overridden, the instrument is
				// tradable, the children are not all locked, no child has a nonzero TradeMakerId,
				// every child is on this item's account, and the contract is tradable as the
				// instrument type. InstrumentData is dereferenced once the earlier checks pass.
				return IsOpen &&
					CurrentPrice != null && CurrentPrice.PriceType != PriceType.Invalid && CurrentPrice.PriceType != PriceType.DoNotQuote &&
					!PriceOverride && InstrumentData.IsTradable &&
					!LockedByBackoffice &&
					!HasReservedPositionsOnChildPositions &&
					HasSameAccountOnAllChildPositions &&
					ContractParameters.IsTradableAs(InstrumentData.Type);
			}
		}

		public override bool Closable
		{
			// A net position can never be closed through Closable; Squarable is the only route to
			// closing it.
			get => false;
		}

		public override double EffectiveYield
		{
			get
			{
				// Yield, bond duration and close accrued interest are reported only for combo
				// instruments that have children; in every other case they are 0.
				if (Instrument.Type != InstrumentTypes.Combo || !RelatedPositions.Any())
				{
					return 0d;
				}

				return RelatedPositions[0].EffectiveYield;
			}
		}

		public override double BondDuration
		{
			get
			{
				if (Instrument.Type != InstrumentTypes.Combo || !RelatedPositions.Any())
				{
					return 0d;
				}

				return RelatedPositions[0].BondDuration;
			}
		}

		public override double OpenAccruedInterest
		{
			get => _netPositionInfo.AverageOpenAccruedInterest;
		}

		public override double CloseAccruedInterest
		{
			get
			{
				if (Instrument.Type != InstrumentTypes.Combo || !RelatedPositions.Any())
				{
					return 0d;
				}

				return RelatedPositions[0].CloseAccruedInterest;
			}
		}

		public override double ClosePriceForProfitLossCalculation
		{
			get
			{
				// Non-combo instruments, and combos without children, use the base close price for
				// profit-loss calculation.
				if (Instrument.Type != InstrumentTypes.Combo || !RelatedPositions.Any())
                {
					return base.ClosePriceForProfitLossCalculation;
                }

				return RelatedPositions[0].ClosePriceForProfitLossCalculation;
			}
		}

		public override double ProfitLossPercent
		{
			get
			{
				// Once any child is closed the percentage is not meaningful for the whole net, so
				// NaN is returned.
				if (_someChildPositionsClosed)
                {
					return Double.NaN; //profit loss percent calculated only for open amount (amount remaining after net)
				}

				return base.ProfitLossPercent;
			}
		}

		public override double NominalValueAtCloseInstrumentCurrency
		{
			get
			{
				if (Instrument.Type == InstrumentTypes.Combo && RelatedPositions.Any())
				{
					// For combo instruments, the close nominal value is the sum over all children,
					// closed ones included.
					return RelatedPositions.Sum(item => item.NominalValueAtCloseInstrumentCurrency);
				}
				return base.NominalValueAtCloseInstrumentCurrency;
			}
		}

		public override double NominalValueAtOpenInstrumentCurrency
		{
			get
			{
				//note: RemainingAmount is equal to child positions remaining amount (amount remaining after net between them)
				return RelatedPositions.Where(item => item.IsOpen)
					.Sum(item => item.NominalValueAtOpenInstrumentCurrency);
			}
		}

		public override double NominalValueAtCloseAccountCurrency
		{
			// Converts the client-base value into account currency by dividing by the
			// account-to-client-base rate. For example, 1200 at a rate of 1.2 gives 1000. A NaN
			// rate makes the result NaN.
			get => NominalValueAtCloseClientBaseCurrency / ExchangeRateAccountToClientBase;
		}

		public override double NominalValueAtOpenAccountCurrency
		{
			get => NominalValueAtOpenClientBaseCurrency / ExchangeRateAccountToClientBase;
		}

		public override double NominalValueAtCloseClientBaseCurrency
		{
			get
			{
				// The nominal values come from the client-base profit-loss components, so they are
				// NaN whenever the last calculation produced no components.
				CalculateProfitLossIfNeeded();
				if (_profitLossClientBaseCurrency == null)
				{
					return double.NaN;
				}

				return _profitLossClientBaseCurrency.NominalValueAtClose;
			}
		}

		public override double NominalValueAtOpenClientBaseCurrency
		{
			get
			{
				CalculateProfitLossIfNeeded();
				if (_profitLossClientBaseCurrency == null)
				{
					return double.NaN;
				}

				return _profitLossClientBaseCurrency.NominalValueAtOpen;
			}
		}

		public override double ExposureClientBaseCurrency
		{
			get
			{
				// A NaN exposure, or one already in client base currency, is returned unchanged.
				var cashAmount = ExposureInstrumentCurrency;
				if (Double.IsNaN(cashAmount) ||
					ExposureCurrencyCode == ClientBaseCurrencyCode)
				{
					return cashAmount;
				}

				// When the account currency is unknown, the conversion goes straight from
				// instrument to client base currency. CFD and future exposure is first replaced by
				// the close nominal value, and FX exposure is first multiplied by the mid spot.
				if (String.IsNullOrEmpty(AccountBaseCurrencyCode))
				{
					switch (InstrumentType)
					{
						case InstrumentTypes.CFD:
						case InstrumentTypes.Future:
							cashAmount = NominalValueAtCloseInstrumentCurrency;
							break;
						case InstrumentTypes.FX:
							cashAmount *= FxoSpecialFields.MidSpot;
							break;
						case InstrumentTypes.Stock:
						case InstrumentTypes.Option:
						default:
							break;
					}

					// Multiplies by the direct instrument-to-client-base rate. For example, an
					// exposure of 10000 at a rate of 0.9 gives 9000.
					return cashAmount * CurrentExchangeRateInstrumentToClientBaseRaw;
				}

				return base.ExposureClientBaseCurrency;
			}
		}

		public override String ExposureClientBaseCurrencyCalculationTip
		{
			get
			{
				var toolTip = Strings.ToolTipExposureBaseCurrencyInfoText;
				if (ExposureCurrencyCode == ClientBaseCurrencyCode)
				{
					return toolTip;
				}

				// The displayed rate is built through the account currency, that is
				// account-to-client-base times instrument-to-account. When the account currency is
				// unknown, the direct instrument-to-client-base rate is used instead.
				var rate = ExchangeRateAccountToClientBase * CurrentExchangeRateInstrumentToAccountRaw;

				if (String.IsNullOrEmpty(AccountBaseCurrencyCode))
				{
					rate = CurrentExchangeRateInstrumentToClientBaseRaw;
				}

				// The tooltip shows the rate multiplied by the mid price for CFDs and futures, by
				// the mid spot for FX, and on its own for other types, formatted to 8 decimals.
				// For example, a mid price of 1.1 and a rate of 0.9 show 0.99.
				switch (InstrumentType)
				{
					case InstrumentTypes.CFD:
					case InstrumentTypes.Future:
						// Without a mid price no tooltip can be built for CFDs and futures, so
						// null is returned.
						if (this.MidPrice == null)
						{
							return null;
						}

						return toolTip +
							Environment.NewLine +
							String.Format(Strings.ToolTipExposureCurrencyRate1,
								Formatting.FormatPrice(this.MidPrice.Value * rate, 8));
					case InstrumentTypes.FX:
						return toolTip +
							Environment.NewLine +
							String.Format(Strings.ToolTipExposureCurrencyRate1,
								Formatting.FormatPrice(FxoSpecialFields.MidSpot * rate, 8));
					case InstrumentTypes.Stock:
					case InstrumentTypes.Option:
					default:
						return toolTip +
							Environment.NewLine +
							String.Format(Strings.ToolTipExposureCurrencyRate1,
								Formatting.FormatPrice(rate, 8));
				}
			}
		}

		public override PositionCosts OpenCostsInstrumentCurrency
		{
			get
			{
				// Built lazily: the first read fills all four cost sets in a single GetCosts call.
				// The cut-percent average is computed first because GetCosts reads the close rate,
				// and when the account currency is unknown that rate depends on the average.
				if (this._openCostsInstrumentCurrency == null)
				{
					CalculateCurrentExchangeRateInstrumentToAccountCutPercentIfMissing();
					GetCosts(out _openCostsInstrumentCurrency, out _openCostsClientBaseCurrency,
						out _closeCostsInstrumentCurrency, out _closeCostsClientBaseCurrency);
				}

				return this._openCostsInstrumentCurrency;
			}
		}

		public override PositionCosts CloseCostsInstrumentCurrency
		{
			get
			{
				// Applies the same lazy fill as OpenCostsInstrumentCurrency, keyed on the close
				// costs field.
				if (this._closeCostsInstrumentCurrency == null)
				{
					CalculateCurrentExchangeRateInstrumentToAccountCutPercentIfMissing();
					GetCosts(out _openCostsInstrumentCurrency, out _openCostsClientBaseCurrency,
						out _closeCostsInstrumentCurrency, out _closeCostsClientBaseCurrency);
				}

				return this._closeCostsInstrumentCurrency;
			}
		}

		public override double ClosePremium
		{
			get
			{
				// NaN premiums from children count as 0. A sum of exactly 0 is reported as NaN, so
				// premiums that cancel out also show as NaN.
				var res = this.RelatedPositions.Sum(pmi => Double.IsNaN(pmi.ClosePremium) ? 0d : pmi.ClosePremium);

				if (res == 0)
                {
					return Double.NaN;
                }

				return res;
			}
		}

		private double InternalCloseCostsInstrumentCurrency
		{
			// The close costs reported in the net snapshot, without the recalculation that
			// GetCloseCostsInstrumentCurrency applies.
			get => _netPositionInfo.CloseCosts.Total;
		}

		public override double ClosedProfitLossInstrumentCurrency
		{
			get
			{
				CalculateProfitLossIfNeeded();
				// These instrument-currency getters return NaN when the calculation left no
				// components.
				return _profitLossInstrumentCurrency?.Closed ?? double.NaN;
			}
		}

		public override double RateProfitLossInstrumentCurrency
		{
			get
			{
				CalculateProfitLossIfNeeded();
				return _profitLossInstrumentCurrency?.Rate ?? double.NaN;
			}
		}

		public override double ProfitLossIncludingCostsInstrumentCurrency
		{
			get
			{
				CalculateProfitLossIfNeeded();
				return _profitLossInstrumentCurrency?.Total ?? double.NaN;
			}
		}

		public override PositionCosts OpenCostsAccountCurrency
		{
			get
			{
				// Each client-base cost component is divided by the account-to-client-base rate,
				// and a NaN rate gives all-NaN costs. OpenCostsClientBaseCurrency must already be
				// filled by GetCosts; otherwise dereferencing it fails.
				var cutRate = ExchangeRateAccountToClientBase;
				if (Double.IsNaN(cutRate))
				{
					return new PositionCosts(
						Double.NaN, Double.NaN, Double.NaN,
						Double.NaN, Double.NaN);
				}

				return new PositionCosts(
					OpenCostsClientBaseCurrency.Commission / cutRate,
					OpenCostsClientBaseCurrency.ExchangeFee / cutRate,
					OpenCostsClientBaseCurrency.PerformanceFee / cutRate,
					OpenCostsClientBaseCurrency.StampDuty / cutRate,
					OpenCostsClientBaseCurrency.Total / cutRate);
			}
		}

		public override PositionCosts CloseCostsAccountCurrency
		{
			get
			{
				// Converts the close costs the same way, so CloseCostsClientBaseCurrency must
				// already have been filled by GetCosts.
				var cutRate = ExchangeRateAccountToClientBase;
				if (Double.IsNaN(cutRate))
				{
					return new PositionCosts(
						Double.NaN, Double.NaN, Double.NaN,
						Double.NaN, Double.NaN);
				}

				return new PositionCosts(
					CloseCostsClientBaseCurrency.Commission / cutRate,
					CloseCostsClientBaseCurrency.ExchangeFee / cutRate,
					CloseCostsClientBaseCurrency.PerformanceFee / cutRate,
					CloseCostsClientBaseCurrency.StampDuty / cutRate,
					CloseCostsClientBaseCurrency.Total / cutRate);
			}
		}

		public override double ClosedProfitLossAccountCurrency
		{
			// Like the other account-currency totals here, this is the client-base figure divided
			// by the account-to-client-base rate.
			get => ClosedProfitLossClientBaseCurrency / ExchangeRateAccountToClientBase;
		}

		public override double RateProfitLossAccountCurrency
		{
			get => RateProfitLossClientBaseCurrency / ExchangeRateAccountToClientBase;
		}

		public override double ConversionProfitLossAccountCurrency
		{
			get => ConversionProfitLossClientBaseCurrency / ExchangeRateAccountToClientBase;
		}

		public override double CostsAccountCurrency
		{
			get => CostsClientBaseCurrency / ExchangeRateAccountToClientBase;
		}

		public override double ProfitLossIncludingCostsAccountCurrency
		{
			get => ProfitLossIncludingCostsClientBaseCurrency / ExchangeRateAccountToClientBase;
		}

		public override PositionCosts OpenCostsClientBaseCurrency
		{
			// Returns the cached field without starting a calculation, so it is null until
			// GetCosts has run.
			get => this._openCostsClientBaseCurrency;
		}

		public override PositionCosts CloseCostsClientBaseCurrency
		{
			// Like the open costs, null until GetCosts has run.
			get => this._closeCostsClientBaseCurrency;
		}

		public override double ClosedProfitLossClientBaseCurrency
		{
			get
			{
				CalculateProfitLossIfNeeded();
				return _profitLossClientBaseCurrency?.Closed ?? double.NaN;
			}
		}

		public override double RateProfitLossClientBaseCurrency
		{
			get
			{
				CalculateProfitLossIfNeeded();
				return _profitLossClientBaseCurrency?.Rate ?? double.NaN;
			}
		}

		public override double ConversionProfitLossClientBaseCurrency
		{
			get
			{
				CalculateProfitLossIfNeeded();
				return _profitLossClientBaseCurrency?.Conversion ?? double.NaN;
			}
		}

		public override double CostsClientBaseCurrency
		{
			get
			{
				CalculateProfitLossIfNeeded();
				return _profitLossClientBaseCurrency?.Costs ?? double.NaN;
			}
		}

		public override double ProfitLossIncludingCostsClientBaseCurrency
		{
			get
			{
				CalculateProfitLossIfNeeded();
				return _profitLossClientBaseCurrency?.Total ?? double.NaN;
			}
		}

		public override bool UsesLockingOfConversionRates
		{
			// These rate flags are true only when every child has them, and false when there are
			// no children.
			get => _allChildPositionsUseConversionRateLocking;
		}

		public override bool OpenUsesRealConversionRate
		{
			get => _allChildPositionsUsesRealOpenRates;
		}

		public override bool CloseUsesRealConversionRate
		{
			get => _allChildPositionsUsesRealCloseRates;
		}

		public override string AccountDisplayName
		{
			get => _accountDisplayName;
		}

		public override double Open
		{
			get
			{
				// A closed net position has no open price, so NaN is returned; an open one uses
				// the snapshot's average open price.
				if (!IsOpen)
				{
					return double.NaN;
				}

				return _netPositionInfo.AverageOpenPrice;
			}
		}

		/// <summary>
		/// Amount-weighted averages over the open children. CalculateProfitLoss fills them, and
		/// they read 0 until then.
		/// </summary>
		private double OpenAverageExchangeRateInstrumentToAccountRaw { get; set; }

		private double OpenAverageExchangeRateInstrumentToAccountCutPercent { get; set; }

		public override bool IsOpen
		{
			// The net is open when the absolute amount differs from zero under
			// MathHelper.DoublesDiffer with precision argument 10.
			get => MathHelper.DoublesDiffer(Amount, 0, 10);
		}

		public override PositionStatus Status
		{
			get
			{
				// A pending redemption takes priority over every other status. After it come all
				// children closed, then all children locked, then Closing when every child has a
				// related market order, and Open otherwise. With no children none of the all-child
				// flags are set, so the result is Open.
				if (PositionLockReason != PositionLockReason.RedemptionRequestPending)
				{
					if (_allChildPositionsClosed)
					{
						return PositionStatus.Closed;
					}
					else if (_allChildPositionsLocked)
					{
						return PositionStatus.Locked;
					}
					else if (HasRelatedMarketOrder)
					{
						return PositionStatus.Closing;
					}
					return PositionStatus.Open;
				}

				return PositionStatus.Redemption;
			}
		}

		public override string InstrumentCurrencyCode
		{
			get
			{
				// The instrument currency is taken from the first child, and is null when there
				// are no children.
				if (!RelatedPositions.Any())
				{
					return null;
				}

				return RelatedPositions[0].InstrumentCurrencyCode;
			}
		}

		public override double Strike
		{
			get
			{
				if (!RelatedPositions.Any())
				{
					// Without children there is no strike, so NaN is returned.
					return Double.NaN;
				}

				return RelatedPositions[0].Strike;
			}
		}

		public override OpenCloseType OpenClose
		{
			get => OpenCloseType.InvalidOpenClose;
		}

		public override PutCallType PutCall
		{
			get
			{
				if (!RelatedPositions.Any())
				{
					return PutCallType.InvalidPutCall;
				}

				return RelatedPositions[0].PutCall;
			}
		}

		public override bool CanExercise
		{
			get
			{
				// InstrumentData must be non-null once BuySell is Buy, because its exercise style
				// and tradability are read.
				return BuySell == BuySellType.Buy && // any open buy option position - long option
					InstrumentData.ExerciseStyle == ContractOptionExerciseStyle.European &&
					InstrumentData.IsTradable;
			}
		}

		public override DateTime ExpiryDate
		{
			get
			{
				if (!RelatedPositions.Any())
				{
					return DateTime.MinValue;
				}

				return RelatedPositions[0].ExpiryDate;
			}
		}

		public override ExpirationCut ExpirationCut
		{
			get => _netPositionInfo.Contract.ExpirationCut;
		}

		public override double LowerBarrier
		{
			get => this._netPositionInfo.Contract.LowerBarrier;
		}

		public override double UpperBarrier
		{
			get => this._netPositionInfo.Contract.UpperBarrier;
		}

		protected override Dalneza.Mits2.Communication.Clients.Instrument PositionInstrument
		{
			get => _netPositionInfo.Instrument;
		}

		public override string AccountBaseCurrencyCode
		{
			get => _accountBaseCurrencyCode;
		}

		public override bool BarrierEventHasOccurred => _netPositionInfo.BarrierEventHasOccurred;

		/// <summary>
		/// Never null: the shared empty list stands in until children are set.
		/// </summary>
		public ReadOnlyCollection<PositionModelItem> RelatedPositions => _relatedPositions ?? s_emptyRelatedPositionsList;


		public double CurrentExchangeRateInstrumentToClientBaseRaw
		{
			get
			{
				// Matching currencies give a rate of 1. A stored rate that is about zero is
				// returned as NaN instead of zero; otherwise the stored raw rate is returned.
				if (InstrumentCurrencyCode == ClientBaseCurrencyCode)
				{
					return 1.0;
				}
				else if (MathHelper.AlmostEqual2(this._exchangeRateInstrumentToClientBaseRaw, 0d, 2))
				{
					return Double.NaN;
				}

				return this._exchangeRateInstrumentToClientBaseRaw;
			}
			set
			{
				// Only a changed value is stored, and storing it marks profit loss for
				// recalculation; setting the same value again causes no recalculation.
				if (MathHelper.DoublesDiffer(this._exchangeRateInstrumentToClientBaseRaw, value))
				{
					this._exchangeRateInstrumentToClientBaseRaw = value;
					this.RecalculateProfitLoss = true;
				}
			}
		}

		public override double OpenExchangeRateInstrumentToClientBase
		{
			get
			{
				//for IOI use current rate if not present on position since account is not known on open
				if (String.IsNullOrEmpty(AccountBaseCurrencyCode))
				{
					// Only cash products pass their open nominal value. The rate uses the current
					// cut percent and the current raw rate, because no open-time account rate
					// exists here.
					return GetExchangeRate(
						this.IsCashProduct ? this.NominalValueAtOpenInstrumentCurrency : 0d,
						this.OpenCostsInstrumentCurrency?.Total ?? double.NaN,
						this.CurrentExchangeRateInstrumentToAccountCutPercent,
						this.CurrentExchangeRateInstrumentToClientBaseRaw);
				}

				return base.OpenExchangeRateInstrumentToClientBase;
			}
		}

		protected override double CloseExchangeRateInstrumentToClientBase
		{
			get
			{
				//for IOI use current rate if not present on position since account is not known on open
				//but will not be used for internal account position (IOI accounts are CFD only for now)
				if (String.IsNullOrEmpty(AccountBaseCurrencyCode))
				{
					// Cash products pass the close nominal value; other products pass close plus
					// open nominal value. Both use the internal close costs and the current rates.
					return GetExchangeRate(
						this.IsCashProduct ? this.NominalValueAtCloseInstrumentCurrency :
						this.NominalValueAtCloseInstrumentCurrency + this.NominalValueAtOpenInstrumentCurrency,
						this.InternalCloseCostsInstrumentCurrency,
						this.CurrentExchangeRateInstrumentToAccountCutPercent,
						this.CurrentExchangeRateInstrumentToClientBaseRaw);
				}

				return base.CloseExchangeRateInstrumentToClientBase;
			}
		}

		protected override double OpenExchangeRateInstrumentToAccount
		{
			// Uses the open-rate averages computed from the children, so its value depends on
			// CalculateProfitLoss having run first.
			get => GetExchangeRate(
					this.IsCashProduct ? this.NominalValueAtOpenInstrumentCurrency : 0d,
					this.OpenCostsInstrumentCurrency?.Total ?? double.NaN,
					this.OpenAverageExchangeRateInstrumentToAccountCutPercent,
					this.OpenAverageExchangeRateInstrumentToAccountRaw);
		}

		public override double OpenExchangeRateInstrumentToAccountCutPercent
		{
			// Always NaN for a net position.
			get => Double.NaN;
		}

		protected override double CloseExchangeRateInstrumentToAccount
		{
			// Values the close against the current raw rate, with the nominal chosen by the same
			// cash or non-cash rule as the client-base variant.
			get => GetExchangeRate(
					this.IsCashProduct ? this.NominalValueAtCloseInstrumentCurrency :
					this.NominalValueAtCloseInstrumentCurrency + this.NominalValueAtOpenInstrumentCurrency,
					this.InternalCloseCostsInstrumentCurrency,
					this.CloseExchangeRateInstrumentToAccountCutPercent,
					this.CurrentExchangeRateInstrumentToAccountRaw);
		}

		public override bool CloseExchangeRateInstrumentToAccountIsAnEstimate
		{
			//margin products always use current rates (not rates at open)
			get => base.CloseExchangeRateInstrumentToAccountIsAnEstimate || IsMarginProduct;
		}

		public override double CloseExchangeRateInstrumentToAccountCutPercent
		{
			// When the account currency is unknown, this is the amount-weighted current cut
			// percent of the open children.
			get => this.CurrentExchangeRateInstrumentToAccountCutPercent;
		}

		public override PositionLockReason PositionLockReason
		{
			get => this._netPositionInfo.PositionLockReason;
		}

		public bool HasRelatedMarketOrderOnChildPositions
		{
			get => _someChildPositionsHasRelatedMarketOrder;
		}

		public bool HasRelatedTakeProfitOrderOnChildPositions
		{
			get => _someChildPositionsHasRelatedTakeProfitOrder;
		}

		public bool HasRelatedStopLossOrderOnChildPositions
		{
			get => _someChildPositionsHasRelatedStopLossOrder;
		}

		/// <summary>
		/// Both values come from SetRelatedPositions. A reserved position means a child with a
		/// nonzero TradeMakerId.
		/// </summary>
		private bool HasSameAccountOnAllChildPositions => _allUseSameAccount;
		private bool HasReservedPositionsOnChildPositions => !_allWithoutReservedPositions;


		private void SetRelatedPositions(ReadOnlyCollection<PositionModelItem> relatedPositions)
		{
			if (relatedPositions != null)
			{
				// Each incoming child's ParentPosition is cleared first; the scan below then
				// assigns this item as the parent.
				foreach (PositionModelItem pmi in relatedPositions)
				{
					pmi.ParentPosition = null;
				}
			}

			this._relatedPositions = relatedPositions;

			// Accumulators for one pass over the children. The all-flags start true and are ANDed
			// per child, and the some-flags start false and are ORed per child.
			string accountId = null;
			string accountDisplayName = null;
			bool allHaveSameAccount = true;
			bool allUseSameAccount = true;
			int clientId = 0;
			bool allHaveSameClientId = true;

			DateTime valueDate = DateTime.MinValue;
			bool allHaveSameValueDate = true;

			bool allChildPositionsClosed = true;
			bool someChildPositionsClosed = false;

			bool allChildPositionsLocked = true;
			bool allChildPositionsUseConversionRateLocking = true;
			bool allChildPositionsUsesRealOpenRates = true;
			bool allChildPositionsUsesRealCloseRates = true;
			bool allChildPositionsHasRelatedMarketOrder = true;

			bool someChildPositionsHasRelatedMarketOrder = false;
			bool someChildPositionsHasRelatedTakeProfitOrder = false;
			bool someChildPositionsHasRelatedStopLossOrder = false;

			bool allChildPositionsTradeMakerIdZero = true;
			if (relatedPositions != null)
			{
				// Closed children set someChildPositionsClosed, and any open child clears
				// allChildPositionsClosed.
				foreach (PositionModelItem pmi in relatedPositions)
				{
					if (pmi.IsOpen)
					{
						allChildPositionsClosed = false;
					}
					else
					{
						someChildPositionsClosed = true;
					}
					pmi.ParentPosition = this;

					// Closing status needs every child to have a related market order. The three
					// some-flags only need one child each.
					allChildPositionsHasRelatedMarketOrder &= pmi.HasRelatedMarketOrder;
					someChildPositionsHasRelatedMarketOrder = someChildPositionsHasRelatedMarketOrder || pmi.HasRelatedMarketOrder;
					someChildPositionsHasRelatedTakeProfitOrder = someChildPositionsHasRelatedTakeProfitOrder || pmi.HasRelatedTakeProfitOrder;
					someChildPositionsHasRelatedStopLossOrder = someChildPositionsHasRelatedStopLossOrder || pmi.HasRelatedStopLossOrder;

					// Checks each child's TradeMakerId for zero; this flag later becomes
					// _allWithoutReservedPositions.
					allChildPositionsTradeMakerIdZero = allChildPositionsTradeMakerIdZero && pmi.TradeMakerId == 0;

					allChildPositionsLocked &= pmi.LockedByBackoffice;
					allChildPositionsUseConversionRateLocking &= pmi.UsesLockingOfConversionRates;
					allChildPositionsUsesRealOpenRates &= pmi.OpenUsesRealConversionRate;
					allChildPositionsUsesRealCloseRates &= pmi.CloseUsesRealConversionRate;

					// Compares against this item's AccountID, which still returns the value held
					// before this call, because _accountId is only reassigned after the loop.
					allUseSameAccount = allUseSameAccount && AccountID == pmi.AccountID;

					// The first child's account id and display name become the reference. Any
					// later child with a different id marks the accounts as mixed.
					if (accountId == null)
					{
						accountId = pmi.AccountID;
						accountDisplayName = pmi.AccountDisplayName;
					}
					else if (accountId != pmi.AccountID)
					{
						allHaveSameAccount = false;
					}

					// A client id of 0 counts as not yet set, so a child with 0 does not fix the
					// reference. For example, children with ids 0, 7, 7 give 7 and still count as
					// all the same.
					if (clientId == 0)
					{
						clientId = pmi.ClientId;
					}
					else if (clientId != pmi.ClientId)
					{
						allHaveSameClientId = false;
					}

					// MinValue plays the same not-yet-set role for value dates as 0 does for
					// client ids.
					if (valueDate == DateTime.MinValue)
					{
						valueDate = pmi.OpenValueDate;
					}
					else if (valueDate != pmi.OpenValueDate)
					{
						allHaveSameValueDate = false;
					}
				}
			}
			else
			{
				//position does not have related positions - net position is not temporary object and it has no childs
				allChildPositionsClosed = false;
				// Clearing these flags means a net without children reads as Open, unlocked, and
				// not using rate locking or real rates.
				allChildPositionsLocked = false;
				allChildPositionsHasRelatedMarketOrder = false;

				allChildPositionsUseConversionRateLocking = false;
				allChildPositionsUsesRealOpenRates = false;
				allChildPositionsUsesRealCloseRates = false;
			}

			this._accountId = accountId;
			// The display name is shown only when all children share one account; mixed accounts
			// get null.
			this._accountDisplayName = allHaveSameAccount ? accountDisplayName : null;
			this.AllOneAccount = allHaveSameAccount;
			// Reset to empty, which means unknown. The currency is copied from the first child
			// only when every child has the same account.
			this._accountBaseCurrencyCode = String.Empty;
			if (relatedPositions != null)
			{
				if (allHaveSameAccount && relatedPositions.Any())
				{
					this._accountBaseCurrencyCode = relatedPositions[0].AccountBaseCurrencyCode;
				}
			}
			this.HasRelatedMarketOrder = allChildPositionsHasRelatedMarketOrder;
			// A mixed client id becomes 0 and a mixed value date becomes MinValue.
			this._clientId = allHaveSameClientId ? clientId : 0;
			this._valueDate = allHaveSameValueDate ? valueDate : DateTime.MinValue;
			this._allChildPositionsClosed = allChildPositionsClosed;
			this._someChildPositionsClosed = someChildPositionsClosed;
			this._allChildPositionsLocked = allChildPositionsLocked;
			this._allChildPositionsUseConversionRateLocking = allChildPositionsUseConversionRateLocking;
			this._allChildPositionsUsesRealOpenRates = allChildPositionsUsesRealOpenRates;
			this._allChildPositionsUsesRealCloseRates = allChildPositionsUsesRealCloseRates;

			this._someChildPositionsHasRelatedMarketOrder = someChildPositionsHasRelatedMarketOrder;
			this._someChildPositionsHasRelatedTakeProfitOrder = someChildPositionsHasRelatedTakeProfitOrder;
			this._someChildPositionsHasRelatedStopLossOrder = someChildPositionsHasRelatedStopLossOrder;

			this._allUseSameAccount = allUseSameAccount;
			this._allWithoutReservedPositions = allChildPositionsTradeMakerIdZero;

			// The children have changed, so profit loss is flagged for recalculation and the
			// market side is worked out again from the new set.
			this.RecalculateProfitLoss = true;

			this.CalculateMarketSide();
		}

		public void SetRelatedPositions(List<PositionModelItem> relatedPositions)
		{
			// relatedPositions must not be null, because AsReadOnly is called on it directly.
			this.SetRelatedPositions(relatedPositions.AsReadOnly());
		}

		public override bool UpdateState(PositionModelItemBase updatedState)
		{
			// The base comparison runs first. The net-specific fields below are checked and copied
			// only when the incoming state is also a net position.
			var res = base.UpdateState(updatedState);

			if (updatedState is NetPositionModelItem updatedPositionInfo)
			{
				// Any difference in id, value date, account, client, trade flags, children set,
				// child order flags or NetOrders makes the update count as a change.
				res = res || NetPositionId != updatedPositionInfo.NetPositionId || this._valueDate != updatedPositionInfo._valueDate ||
						this._accountId != updatedPositionInfo._accountId || this._accountDisplayName != updatedPositionInfo._accountDisplayName || this._clientId != updatedPositionInfo._clientId ||
						TradeMakerRelated != updatedPositionInfo.TradeMakerRelated || SocialTradeRelated != updatedPositionInfo.SocialTradeRelated ||
						!Algorithms.AreEquivalent(RelatedPositions, updatedPositionInfo.RelatedPositions) ||
						HasRelatedMarketOrderOnChildPositions != updatedPositionInfo.HasRelatedMarketOrderOnChildPositions ||
						HasRelatedTakeProfitOrderOnChildPositions != updatedPositionInfo.HasRelatedTakeProfitOrderOnChildPositions ||
						HasRelatedStopLossOrderOnChildPositions != updatedPositionInfo.HasRelatedStopLossOrderOnChildPositions ||
						NetOrders != updatedState.NetOrders;

				if (!res)
				{
					// Returns false without copying anything when neither the base nor the
					// net-specific fields differ.
					return false;
				}

				_netPositionInfo = updatedPositionInfo._netPositionInfo;
				this._valueDate = updatedPositionInfo._valueDate;
				this._accountId = updatedPositionInfo._accountId;
				this._accountDisplayName = updatedPositionInfo._accountDisplayName;
				this._clientId = updatedPositionInfo._clientId;
				this.TradeMakerRelated = updatedPositionInfo.TradeMakerRelated;
				this.SocialTradeRelated = updatedPositionInfo.SocialTradeRelated;
				// Runs after the fields above have been copied. It recomputes account id, display
				// name, client id and value date from the incoming children, so those copied
				// values are replaced, and the incoming children get this item as their parent.
				this.SetRelatedPositions(updatedPositionInfo.RelatedPositions);

				this.NetOrders = updatedState.NetOrders;
			}

			return res;
		}

		private void CalculateCurrentExchangeRateInstrumentToAccountCutPercentIfMissing()
		{
			// Runs only when the account currency is unknown and there are children. It takes the
			// amount-weighted current cut percent of the open children: 1000 at 0.5 and 3000 at
			// 1.0 give (500 + 3000) / 4000 = 0.875. No open amount gives 0.
			if (String.IsNullOrEmpty(AccountBaseCurrencyCode) && RelatedPositions.Any())
			{
				//calculate average: for conversions acount rate is calculated as weighted average rate
				//for all balance chain positions rate can be different if rate or cut percent coming from backoffice has changed in meantime
				double amount = 0;
				double weightedAccumulated = 0;
				foreach (var childPosition in RelatedPositions)
				{
					if (childPosition.IsOpen) //exclude closed
					{
						amount += childPosition.Amount;
						weightedAccumulated += childPosition.Amount * childPosition.CurrentExchangeRateInstrumentToAccountCutPercent;
					}
				}

				if (amount != 0)
				{
					this.CurrentExchangeRateInstrumentToAccountCutPercent = weightedAccumulated / amount;
				}
				else
				{
					this.CurrentExchangeRateInstrumentToAccountCutPercent = 0;
				}
			}
		}

		private void CalculateAverageExchangeRateInstrumentToAccountIfMissing()
		{
			// Weights each open child's open raw rate by its RemainingAmount, leaving out children
			// with nothing remaining: 2000 at 1.10 and 1000 at 1.16 give 3360 / 3000 = 1.12.
			// Without children the property keeps its old value.
			if (RelatedPositions.Any())
			{
				//calculate weighted average
				double amount = 0;
				double weightedAccumulated = 0;

				foreach (var childPosition in RelatedPositions)
				{
					if (childPosition.IsOpen && childPosition.RemainingAmount > 0) //exclude fully closed
					{
						//use net remaining at open calculation for net closed positions
						amount += childPosition.RemainingAmount;
						weightedAccumulated += childPosition.RemainingAmount * childPosition.OpenExchangeRateInstrumentToAccountRaw;
					}
				}

				if (amount != 0)
				{
					this.OpenAverageExchangeRateInstrumentToAccountRaw = weightedAccumulated / amount;
				}
				else
				{
					this.OpenAverageExchangeRateInstrumentToAccountRaw = 0;
				}
			}
		}

		private void CalculateAverageExchangeRateInstrumentToAccountCutPercentIfMissing()
		{
			// Uses the same remaining-amount weighting as the raw rate, applied to the children's
			// open cut percent. A zero total weight gives 0.
			if (RelatedPositions.Any())
			{
				//calculate average: for conversions acount rate is calculated as weighted average rate
				//for all balance chain positions rate can be different if rate or cut percent coming from backoffice has changed in meantime
				double amount = 0;
				double weightedAccumulated = 0;
				foreach (var childPosition in RelatedPositions)
				{
					//use net remaining at open calculation for net closed positions
					if (childPosition.IsOpen && childPosition.RemainingAmount > 0)	//exclude fully closed
					{
						amount += childPosition.RemainingAmount;
						weightedAccumulated += childPosition.RemainingAmount * childPosition.OpenExchangeRateInstrumentToAccountCutPercent;
					}
				}

				if (amount != 0)
				{
					this.OpenAverageExchangeRateInstrumentToAccountCutPercent = weightedAccumulated / amount;
				}
				else
				{
					this.OpenAverageExchangeRateInstrumentToAccountCutPercent = 0;
				}
			}
		}

		protected override bool CalculateProfitLoss()
		{
			// The order matters here. GetCosts and the component calculation read these averaged
			// rates, and the component calculation also reads the cost fields that GetCosts fills.
			CalculateCurrentExchangeRateInstrumentToAccountCutPercentIfMissing();
			CalculateAverageExchangeRateInstrumentToAccountIfMissing();
			CalculateAverageExchangeRateInstrumentToAccountCutPercentIfMissing();

			GetCosts(out _openCostsInstrumentCurrency, out _openCostsClientBaseCurrency,
				out _closeCostsInstrumentCurrency, out _closeCostsClientBaseCurrency);

			// Returns the negation of the component calculation's success flag.
			return !CalculateProfitLossComponents(
				out _profitLossInstrumentCurrency, out _profitLossClientBaseCurrency);
		}

		private bool CalculateProfitLossComponents(out ProfitLossComponents instrumentProfitLoss, out ProfitLossComponents clientBaseProfitLoss)
		{
			// There are three cases: an open net amount above Epsilon, a closed net that has
			// children, and anything else, which yields no components.
			if (Amount > double.Epsilon)
			{
				//for net position amount of open and closed by net is displayed, so open costs and
				//amount at open needs to be calculated from open and closed positions remaining after net

				//for open part nominal value is always remaining amount
				double openNominalValueRemaining = 0;
				double openCostsTotalInstrumentCurrency = 0;

				double openCostsTotalClientBaseCurrency = 0;
				double nominalValueRemainingClientBaseCurrency = 0;

				//for net positions calculate profit loss components from child positions to support conversion profit loss
				double nominalValueRemainingCashBaseCurrency = 0;
				double nominalValueAmountAtCloseForProfitLossCalculationStrict = 0;

				ProfitLossComponents openPositionsClosedPart = null;
				ProfitLossComponents openPositionsClientBasePart = null;

				// Open children feed the remaining nominal, the open costs and the rate sums.
				// Closed children have their costs and realized profit loss pooled into the
				// closed-part objects, which are created on the first closed child.
				foreach (var addPosition in RelatedPositions)
                {
                    if (addPosition.IsOpen) //for child open position not fully closed by net just remaining amount needs to be used
                    {
                        openCostsTotalInstrumentCurrency += addPosition.OpenCostsInstrumentCurrency.Total; //costs total without close costs - close costs not applicable (not closed)
                        openNominalValueRemaining += addPosition.NominalValueAtOpenInstrumentCurrency;

                        //note: in case of conversion partial profit / loss should be displayed
                        //this will happen only if position is fully closed by net
                        nominalValueAmountAtCloseForProfitLossCalculationStrict += addPosition.NominalValueAtOpenInstrumentCurrency + addPosition.NominalValueAtCloseInstrumentCurrency;
                        
                        openCostsTotalClientBaseCurrency += addPosition.OpenCostsClientBaseCurrency.Total; //costs total without close costs - close costs not applicable (not closed)
                        nominalValueRemainingClientBaseCurrency += addPosition.NominalValueAtOpenClientBaseCurrency;

                        // For each open child, the open plus close nominal value is converted at
                        // that child's open rate to client base and added to the cash base total.
                        nominalValueRemainingCashBaseCurrency += (addPosition.NominalValueAtOpenInstrumentCurrency + addPosition.NominalValueAtCloseInstrumentCurrency) * addPosition.OpenExchangeRateInstrumentToClientBase;
                    }
                    else //closed position
                    {
                        //profit loss components will go to closed position, opened position open components and avg rate will go to remaining amount
                        if (openPositionsClosedPart == null)
                        {
                            //init objects for closed components
                            openPositionsClosedPart = new ProfitLossComponents()
                            {
                                OpenCosts = 0.0, //prevent showing NaN on ProfitLossComponents.Total during aggregation
                                CloseCosts = 0.0,
                                ClosedFromClosed = 0.0,
                            };

                            openPositionsClientBasePart = new ProfitLossComponents()
                            {
                                OpenCosts = 0.0, //prevent showing NaN on ProfitLossComponents.Total during aggregation
                                CloseCosts = 0.0,
                                ClosedFromClosed = 0.0,
                            };
                        }

                        openPositionsClosedPart.OpenCosts += addPosition.OpenCostsInstrumentCurrency.Total;
                        openPositionsClosedPart.CloseCosts += addPosition.CloseCostsInstrumentCurrency.Total;
                        openPositionsClosedPart.ClosedFromClosed += addPosition.RateProfitLossInstrumentCurrency;

                        openPositionsClientBasePart.OpenCosts += addPosition.OpenCostsClientBaseCurrency.Total;
                        openPositionsClientBasePart.CloseCosts += addPosition.CloseCostsClientBaseCurrency.Total;
                        openPositionsClientBasePart.ClosedFromClosed += addPosition.RateProfitLossClientBaseCurrency + addPosition.ConversionProfitLossClientBaseCurrency;
                    }
                }

                // Derives the average open price from the remaining nominal value: nominal /
                // amount / figure size, with the sign flipped for buys. For example, a buy with
                // nominal -110000, amount 100000 and figure size 1 gives 1.1.
                double openPriceForProfitLossCalculation = openNominalValueRemaining / Amount / FigureSize * (BuySell == BuySellType.Buy ? -1 : 1);
                // Averages rates by nominal weight. With no open children both sums are 0, and 0 /
                // 0 gives NaN.
                var avgRateOpenClientBaseCurrency = nominalValueRemainingClientBaseCurrency / openNominalValueRemaining;
                var avgRateClientBaseCurrency = nominalValueRemainingCashBaseCurrency / nominalValueAmountAtCloseForProfitLossCalculationStrict;

                // The ratio of client-base open costs to instrument open costs serves as the
                // account rate at close; zero instrument costs give NaN or infinity.
                var avgRateAccountCurrencyAtClose = openCostsTotalClientBaseCurrency / openCostsTotalInstrumentCurrency;

                double actualClosingCostsTotalInstrumentCurrency = InternalCloseCostsInstrumentCurrency;

                // Computes components for the whole net amount from the derived open price to the
                // current close price, using the averaged rates.
                ProfitLossCalculationLogic.CalculateProfitLossComponents(
                    BuySell,
                    IsMarginProduct,
                    openPriceForProfitLossCalculation,
                    this.ClosePriceForProfitLossCalculation,
                    openCostsTotalInstrumentCurrency,
                    actualClosingCostsTotalInstrumentCurrency,
                    avgRateOpenClientBaseCurrency,    //use average open rate on profit loss calculation - it will differ from current one for IOI
                    avgRateClientBaseCurrency,
                    avgRateAccountCurrencyAtClose,
                    CloseExchangeRateInstrumentToClientBase,    //use average close rate on profit loss calculation - it will differ from current one for IOI
                    this.FigureSize,
                    this.Amount,
                    out instrumentProfitLoss,
                    out clientBaseProfitLoss);

                // A missing result or a NaN total counts as failure, and both outputs are cleared.
                if (instrumentProfitLoss == null || Double.IsNaN(instrumentProfitLoss.Total))
                {
                    instrumentProfitLoss = null;
                    clientBaseProfitLoss = null;
                    return false;
                }

                //use average open rate for open rate calculation - we need to find average rate at open for net position
                //that will represent child positions open rate
                //then calculate open profit loss at that rate using current cost close percent rate and add to open rate
                //profit loss that is already calculated
                ProfitLossComponents openPnLNetChild;
                ProfitLossComponents openPnLNetChildClientBaseCurrency;
                // When the derived price differs from OpenPriceForProfitLossCalculation under
                // MathHelper.DoublesDiffer with precision 2, the profit loss between the two
                // prices is computed with zero costs. That part is then moved out of Rate into
                // ClosedFromOpen.
                if (MathHelper.DoublesDiffer(openPriceForProfitLossCalculation, OpenPriceForProfitLossCalculation, 2))
                {
                    openPnLNetChild = ProfitLossCalculationLogic.CalculateProfitLossComponents(
                        BuySell,
                        openPriceForProfitLossCalculation,
                        OpenPriceForProfitLossCalculation,
                        0,
                        0,
                        this.FigureSize,
                        this.Amount);

                    double clientCurrencyRateAtOpen;
                    // With rate locking, the client-currency rate at open is built from the
                    // averaged open rates and becomes NaN if either average is NaN. Without
                    // locking, the current rates are used. Both results are multiplied by the
                    // account-to-client-base rate.
                    if (UsesLockingOfConversionRates)
                    {
                        if (Double.IsNaN(OpenAverageExchangeRateInstrumentToAccountRaw) ||
                            Double.IsNaN(OpenAverageExchangeRateInstrumentToAccountCutPercent))
                        {
                            clientCurrencyRateAtOpen = Double.NaN;
                        }
                        else
                        {
                            clientCurrencyRateAtOpen = GetExchangeRate(
                                this.IsCashProduct ? -NominalValueAtCloseInstrumentCurrency : 0,
                                this.CloseCostsInstrumentCurrency.Total,
                                OpenAverageExchangeRateInstrumentToAccountCutPercent,
                                OpenAverageExchangeRateInstrumentToAccountRaw)
                                * ExchangeRateAccountToClientBase;
                        }
                    }
                    else
                    {
                        clientCurrencyRateAtOpen = GetExchangeRate(
                            this.IsCashProduct ? -NominalValueAtCloseInstrumentCurrency : 0,
                            this.CloseCostsInstrumentCurrency.Total,
                            CurrentExchangeRateInstrumentToAccountCutPercent,
                            CurrentExchangeRateInstrumentToAccountRaw)
                            * ExchangeRateAccountToClientBase;
                    }

                    // Computes client-base components from the snapshot open price to the close
                    // price with zero open costs; the instrument-currency result is discarded.
                    ProfitLossCalculationLogic.CalculateProfitLossComponents(
                        BuySell,
                        this.IsMarginProduct,
                        OpenPriceForProfitLossCalculation,
                        this.ClosePriceForProfitLossCalculation,
                        0,
                        actualClosingCostsTotalInstrumentCurrency,
                        clientCurrencyRateAtOpen,
                        this.CloseExchangeRateInstrumentToClientBase,    //use actual rate for close profit loss to avoid showing estimated profit loss at close
                        this.FigureSize,
                        this.Amount,
                        out _,
                        out openPnLNetChildClientBaseCurrency);
                }
                else
                {
					//prevent null on aggregation
					openPnLNetChild = new ProfitLossComponents() { Rate = 0 };
					// A zero-rate object keeps the subtraction below valid. A null client-base
					// part sends the code to the branch that sets ClosedFromOpen to 0.
					openPnLNetChildClientBaseCurrency = null;
                }

                //closed part set on net
                instrumentProfitLoss.ClosedFromOpen = openPnLNetChild.Rate;

                instrumentProfitLoss.NominalValueAtOpen = Double.NaN; // it is not meaningful for net position since two values exist
                instrumentProfitLoss.NominalValueAtClose = Double.NaN; // it is not meaningful for net position since two values exist


                //closed part handling
                instrumentProfitLoss.Rate -= openPnLNetChild.Rate;    //correct not open part to exclude open part that is calculated from open costs not from pnl components
                instrumentProfitLoss.Conversion = double.NaN; // no conversion result available for current instrument

                // The closed children's open and close costs are added, and their realized profit
                // loss becomes ClosedFromClosed; with no closed child, ClosedFromClosed is 0.
                if (openPositionsClosedPart != null)
                {
                    instrumentProfitLoss.ClosedFromClosed = openPositionsClosedPart.ClosedFromClosed;
                    instrumentProfitLoss.OpenCosts += openPositionsClosedPart.OpenCosts;
                    instrumentProfitLoss.CloseCosts += openPositionsClosedPart.CloseCosts;
                }
                else
                {
                    instrumentProfitLoss.ClosedFromClosed = 0.0;
                }

                if (clientBaseProfitLoss != null)
                {
                    if (openPnLNetChildClientBaseCurrency != null)
                    {
                        // Everything except the snapshot-price part goes into ClosedFromOpen. For
                        // example, Rate 400 and Conversion 50 against a part of 300 and 20 give
                        // ClosedFromOpen 130, Rate 300 and Conversion 20.
                        clientBaseProfitLoss.ClosedFromOpen = clientBaseProfitLoss.Rate + clientBaseProfitLoss.Conversion -
                            (openPnLNetChildClientBaseCurrency.Rate + openPnLNetChildClientBaseCurrency.Conversion);
                        clientBaseProfitLoss.Rate = openPnLNetChildClientBaseCurrency.Rate;
                        clientBaseProfitLoss.Conversion = openPnLNetChildClientBaseCurrency.Conversion;
                    }
                    else
					{
						clientBaseProfitLoss.ClosedFromOpen = 0.0;
					}

					// Adds the closed children's client-base costs, and their rate plus conversion
					// profit loss, in the same way as the instrument side.
					if (openPositionsClientBasePart != null)
					{
						clientBaseProfitLoss.OpenCosts += openPositionsClientBasePart.OpenCosts;
						clientBaseProfitLoss.CloseCosts += openPositionsClientBasePart.CloseCosts;
						clientBaseProfitLoss.ClosedFromClosed = openPositionsClientBasePart.ClosedFromClosed;
                    }
                    else
                    {
                        clientBaseProfitLoss.ClosedFromClosed = 0.0;
                    }
                }

                return true;
            }
			else if (RelatedPositions.Any())
			{
				//closed net position
				instrumentProfitLoss = new ProfitLossComponents() {
					OpenCosts = 0,
					CloseCosts = 0,
					ClosedFromOpen = 0,
					ClosedFromClosed = 0,
				};
				// For a closed net, both component sets start at zero and are summed over all
				// children below.
				clientBaseProfitLoss = new ProfitLossComponents()
				{
					OpenCosts = 0,
					CloseCosts = 0,
					ClosedFromOpen = 0,
					ClosedFromClosed = 0,
				};

				foreach (var childPosition in RelatedPositions)
				{
					//for closed position we need to sum up both open and close components (nothing is remaining
					//since it is closed so no open profit loss component - sum of two equals overall profit loss)
					//for closed position costs are split in open and close costs
					//while for fully closed positions part of costs is actually open and part close costs (stamp duty open,
					//commission or exchange fee close)
					//current behavior is to set open costs remaining (for open costs remaining) and allow user to see total costs as: open+close costs
					//since after net position can be open again and user can be close it again
					if (childPosition.IsOpen)
					{
						// An open child under a closed net contributes the open nominal value of
						// its own components, computed with a NaN argument, to ClosedFromOpen. A
						// null result sets ClosedFromOpen to NaN, and later additions keep it NaN.
						childPosition.CalculateProfitLossComponents(Double.NaN,
							out var componentsTmp, out var componentsClientBaseTmp);

						instrumentProfitLoss.OpenCosts += childPosition.OpenCostsInstrumentCurrency.Total;
                        if (componentsTmp == null)
						{
							instrumentProfitLoss.ClosedFromOpen = Double.NaN;
						}
						else
						{
							instrumentProfitLoss.ClosedFromOpen += componentsTmp.NominalValueAtOpen;
						}

						// A null client-base result turns every client-base field into NaN, and
						// the later += steps cannot undo that.
						if (componentsClientBaseTmp == null)
						{
							clientBaseProfitLoss.OpenCosts = Double.NaN;
							clientBaseProfitLoss.CloseCosts = Double.NaN;
							clientBaseProfitLoss.ClosedFromOpen = Double.NaN;
							clientBaseProfitLoss.ClosedFromClosed = Double.NaN;
							clientBaseProfitLoss.Conversion = Double.NaN;
						}
						else
						{
							clientBaseProfitLoss.OpenCosts += childPosition.OpenCostsClientBaseCurrency.Total;
							// Converts the child's nominal value using that child's own
							// account-to-client-base rate.
							clientBaseProfitLoss.ClosedFromOpen += componentsClientBaseTmp.NominalValueAtOpen * childPosition.ExchangeRateAccountToClientBase;
						}
					}
                    else
                    {
                        // Closed children add both cost sets and their realized profit loss; on
                        // the client-base side, conversion profit loss is included.
                        instrumentProfitLoss.OpenCosts += childPosition.OpenCostsInstrumentCurrency.Total;
                        instrumentProfitLoss.CloseCosts += childPosition.CloseCostsInstrumentCurrency.Total;
                        instrumentProfitLoss.ClosedFromClosed += childPosition.RateProfitLossInstrumentCurrency;

                        clientBaseProfitLoss.OpenCosts += childPosition.OpenCostsClientBaseCurrency.Total;
                        clientBaseProfitLoss.CloseCosts += childPosition.CloseCostsClientBaseCurrency.Total;
                        clientBaseProfitLoss.ClosedFromClosed += childPosition.RateProfitLossClientBaseCurrency + childPosition.ConversionProfitLossClientBaseCurrency;
                    }
				}

				// For margin products only ClosedFromOpen is rebuilt, from the instrument value
				// times the close rate; other NaN fields stay NaN.
				if (IsMarginProduct && Double.IsNaN(clientBaseProfitLoss.ClosedFromOpen))
				{
					clientBaseProfitLoss.ClosedFromOpen = instrumentProfitLoss.ClosedFromOpen * this.CloseExchangeRateInstrumentToClientBase;
				}

				// A NaN total is reported as failure, but the components are still handed back.
				if (Double.IsNaN(clientBaseProfitLoss.Total))
                {
					return false;
                }

				return true;
			}

			// A zero amount with no children yields no components.
			instrumentProfitLoss = null;
			clientBaseProfitLoss = null;
			return false;
		}

        private void GetCosts(
            out PositionCosts openCosts, out PositionCosts openCostsClientBase,
            out PositionCosts closeCosts, out PositionCosts closeCostsClientBase)
        {
            // Open costs start from null and are accumulated over every child, open or closed,
            // through the PositionCosts + operator.
            openCosts = null;
            openCostsClientBase = null;

            // For an open net, the recalculated close costs are converted to client base at the
            // close rate per component. For example, a total of 20 at a rate of 0.9 gives 18.
            if (Amount > Double.Epsilon)
            {
                closeCosts = GetCloseCostsInstrumentCurrency();
                var cutRate = this.CloseExchangeRateInstrumentToClientBase;
				closeCostsClientBase = new PositionCosts(
					closeCosts.Commission * cutRate,
					closeCosts.ExchangeFee * cutRate,
					closeCosts.PerformanceFee * cutRate,
					closeCosts.StampDuty * cutRate,
					closeCosts.Total * cutRate);
            }
            else
            {
                // For a closed net both outputs refer to one shared zero-cost instance.
                closeCostsClientBase = closeCosts
                    = new PositionCosts(0, 0, 0, 0, 0);
            }
            foreach (PositionModelItem pmi in RelatedPositions)
            {
                openCosts = openCosts + pmi.OpenCostsInstrumentCurrency;
                openCostsClientBase = openCostsClientBase + pmi.OpenCostsClientBaseCurrency;
                // Only closed children add their close costs on top of the net's close costs.
                if (!pmi.IsOpen)
                {
                    closeCosts = closeCosts + pmi.CloseCostsInstrumentCurrency;
					this._closeCostsClientBaseCurrency += pmi.CloseCostsClientBaseCurrency;
                }
            }
        }

		//call is needed for close now (for fully closed calls) since net close costs by backoffice are calculated on current average rate
		//which is not equal to what is calculated on sum of child positions costs. Costs are displayed from netting but recalculated close
		//costs should be used
        private PositionCosts GetCloseCostsInstrumentCurrency()
        {
            // Needs a valid current price and instrument price. A short net closes by buying, so
            // it takes CostBuy; a long takes CostSell. Only the Total is filled and the other
            // components are NaN, and this happens only when the cost is not NaN and differs from
            // the snapshot total; otherwise the snapshot close costs are returned.
            if (CurrentPrice != null && CurrentPrice.IsValid && CurrentInstrumentPrice != null)
            {
                if (BuySell == BuySellType.Sell
                    && !Double.IsNaN(CurrentInstrumentPrice.CostBuy)
                    && CurrentInstrumentPrice.CostBuy != _netPositionInfo.CloseCosts.Total)
                {

                    return new PositionCosts(
                        Double.NaN, Double.NaN, Double.NaN,
                        Double.NaN, CurrentInstrumentPrice.CostBuy);
                }

                if (BuySell == BuySellType.Buy
                    && !Double.IsNaN(CurrentInstrumentPrice.CostSell)
                    && CurrentInstrumentPrice.CostSell != _netPositionInfo.CloseCosts.Total)
                {

                    return new PositionCosts(
                        Double.NaN, Double.NaN, Double.NaN,
                        Double.NaN, CurrentInstrumentPrice.CostSell);
                }
            }

            return _netPositionInfo.CloseCosts;
        }


		/// <summary>
		/// Replaced as a whole by UpdateState; amount, prices, contract and lock reason are all
		/// read from it.
		/// </summary>
		private NetPositionInfo _netPositionInfo;

		/// <summary>
		/// Null until SetRelatedPositions runs; RelatedPositions then falls back to the shared
		/// empty list.
		/// </summary>
		private ReadOnlyCollection<PositionModelItem> _relatedPositions;

		/// <summary>
		/// Set to 0 when the children have different client ids or none sets one.
		/// </summary>
		private int _clientId;
		private string _accountId;
		private string _accountDisplayName;

		/// <summary>
		/// Child summary flags, all written together at the end of SetRelatedPositions.
		/// </summary>
		private bool _allChildPositionsClosed;
		private bool _someChildPositionsClosed;

		private bool _allChildPositionsLocked;
		private bool _allChildPositionsUseConversionRateLocking;
		private bool _allChildPositionsUsesRealOpenRates;
		private bool _allChildPositionsUsesRealCloseRates;

		private bool _someChildPositionsHasRelatedMarketOrder;
		private bool _someChildPositionsHasRelatedTakeProfitOrder;
		private bool _someChildPositionsHasRelatedStopLossOrder;

		private bool _allUseSameAccount;
		/// <summary>
		/// True when no child has a nonzero TradeMakerId; Squarable needs it.
		/// </summary>
		private bool _allWithoutReservedPositions;

		private DateTime _valueDate = DateTime.MinValue;

		private string _accountBaseCurrencyCode;
		private ProfitLossComponents _profitLossInstrumentCurrency;
		private ProfitLossComponents _profitLossClientBaseCurrency;

		/// <summary>
		/// Starts as NaN. The setter is the only place that changes it, and each change marks
		/// profit loss for recalculation.
		/// </summary>
		private double _exchangeRateInstrumentToClientBaseRaw = Double.NaN;

		/// <summary>
		/// Null until GetCosts runs, which happens through the lazy cost getters or
		/// CalculateProfitLoss.
		/// </summary>
		private PositionCosts _openCostsInstrumentCurrency;
		private PositionCosts _closeCostsInstrumentCurrency;

		private PositionCosts _openCostsClientBaseCurrency;
		private PositionCosts _closeCostsClientBaseCurrency;

		/// <summary>
		/// A single empty list shared by every instance that has no children.
		/// </summary>
		private static readonly ReadOnlyCollection<PositionModelItem> s_emptyRelatedPositionsList
			= new List<PositionModelItem>().AsReadOnly();
	}
}
