/*
 * Turns rows of position data into immutable PositionInfo objects, each with its costs held as a
 * PositionCosts value. The main constructor reads every column through SafeGetValue with a
 * fallback, so a missing column yields that default rather than an error. When the row has no
 * instrument type, it works one out from the contract type, the net position id or the instrument
 * cache. An internal copy constructor makes a partial-close view that shares all data with the
 * source and adds a remaining amount and scaled open costs. Equality and hashing compare field
 * values, leaving out the remaining amount and remaining costs.
 */
using System;
using System.Data;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// Immutable set of cost components compared by value. Total is stored on its own and is never
	/// recomputed from the other four, so callers may supply a total that differs from their sum.
	/// </summary>
	public sealed class PositionCosts : IEquatable<PositionCosts>
	{
		#region properties
		public double Commission { get; private set; }
		public double ExchangeFee { get; private set; }
		public double PerformanceFee { get; private set; }
		public double StampDuty { get; private set; }
		public double Total { get; private set; }
		#endregion

		public PositionCosts (double commission, double exchangeFee, double performanceFee, double stampDuty, double total)
		{
			Commission = commission;
			ExchangeFee = exchangeFee;
			PerformanceFee = performanceFee;
			StampDuty = stampDuty;
			Total = total;
		}

		/// <summary>
		/// Scales every component by the same factor, which is a fraction and not a whole percent:
		/// a Total of 10 with percentage 0.6 gives 6, and 1.0 copies the source unchanged.
		/// </summary>
		public PositionCosts (PositionCosts source, double percentage)
		{
			Commission = source.Commission * percentage;
			ExchangeFee = source.ExchangeFee * percentage;
			PerformanceFee = source.PerformanceFee * percentage;
			StampDuty = source.StampDuty * percentage;
			Total = source.Total * percentage;     
		}

		/// <summary>
		/// A null operand acts as zero and the other operand's own instance is returned rather than
		/// a copy; null + null gives null. Otherwise each component, Total included, is added
		/// separately.
		/// </summary>
		public static PositionCosts operator + (PositionCosts element1, PositionCosts element2)
		{
			if (element1 == null)
				return element2;
			if (element2 == null)
				return element1;
			return new PositionCosts(element1.Commission + element2.Commission, element1.ExchangeFee + element2.ExchangeFee, element1.PerformanceFee + element2.PerformanceFee, element1.StampDuty + element2.StampDuty, element1.Total + element2.Total);
		}

		/// <summary>
		/// The two-argument Equals here is the static object.Equals. It treats two nulls as equal
		/// and a single null as unequal, and only then calls the virtual Equals, so the operators
		/// never recurse.
		/// </summary>
		public static bool operator == (PositionCosts lhs, PositionCosts rhs)
		{
			return Equals(lhs, rhs);
		}

		public static bool operator != (PositionCosts lhs, PositionCosts rhs)
		{
			return !Equals(lhs, rhs);
		}

		#region IEquatable<PositionCosts> Members
		public override bool Equals(object obj)
		{
			var other = obj as PositionCosts;
			return Equals(other);
		}

		/// <summary>
		/// Exact double comparison is used on every component, so totals such as 0.1 + 0.2 and 0.3
		/// count as different. The comparison to null goes through operator ==, which resolves
		/// without calling back into this method.
		/// </summary>
		public bool Equals(PositionCosts other)
		{
			if (other == null)
				return false;
			if (ReferenceEquals(this, other))
				return true;
			if (Total != other.Total)
				return false;
			if (Commission != other.Commission)
				return false;
			if (ExchangeFee != other.ExchangeFee)
				return false;
			if (PerformanceFee != other.PerformanceFee)
				return false;
			if (StampDuty != other.StampDuty)
				return false;
			return true;
		}

		/// <summary>
		/// Multiplies the running value by 63 and XORs in each component's hash, the first one
		/// twice. Integer overflow wraps unless the build turns on overflow checking. The hash
		/// reads the same five fields that Equals compares, so equal costs always give equal
		/// hashes.
		/// </summary>
		public override int GetHashCode()
		{
			int hashcode = Commission.GetHashCode() * 63;
			hashcode = (hashcode * 63) ^ ExchangeFee.GetHashCode();
			hashcode = (hashcode * 63) ^ PerformanceFee.GetHashCode();
			hashcode = (hashcode * 63) ^ StampDuty.GetHashCode();
			hashcode = (hashcode * 63) ^ Total.GetHashCode();
			return hashcode;
		}
		#endregion
	}

	/// <summary>
	/// Read-only snapshot of one position. The row constructor parses data columns into its fields,
	/// and the internal copy constructor makes a partial-close view of an existing snapshot.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("ID={PositionId}, Instrument={Instrument}, Account={Account}")]
	public sealed class PositionInfo : IEquatable<PositionInfo>
    {
		#region private constructor parameters
		/// <summary>
		/// Set only by the copy constructor. When true, Amount and OpenCosts report what is left
		/// after a partial close rather than the original values.
		/// </summary>
		private readonly bool _interdayNettingMode;
		private readonly int _positionId;
		private readonly string _netPositionId;
		private readonly DateTime _executionTime;
		private readonly int _clientId;
		private readonly string _accountId;
		private readonly Instrument _instrument;
		private readonly ContractParameters _contract;
		private readonly BuySellType _buySell;
		private readonly OpenCloseType _openCloseType;
		private readonly double _amount;
		/// <summary>
		/// Null on objects built from a row, which makes RemainingAmount fall back to _amount.
		/// </summary>
		private readonly double? _remainingAmount;
		private readonly double _openPrice;
		private readonly DateTime _valueDate;
		private readonly PositionCosts _openCosts;
		/// <summary>
		/// Null on objects built from a row, which makes RemainingOpenCosts fall back to
		/// _openCosts.
		/// </summary>
		private readonly PositionCosts _remainingOpenCosts;
		private readonly PositionCosts _closeCosts;
		private readonly string _currencyCode;
		private readonly int _relatedPositionId;
		private readonly int _relatedOrderId;
		private readonly int _secondRelatedOrderId;
		private readonly int _tradeMakerId;
		private readonly int _strategyId;
		private readonly int _contractId;
		private readonly int _infoFlags;
		private readonly int _originatingAlgorithmicOrderStrategyId;
		private readonly AlgorithmicOrderStrategyInfo _originatingAlgorithmicOrderStrategy;
		private readonly double _openSwap;
		private readonly DateTime _premiumDate;
		private readonly DateTime _spotDate;
		private readonly int _allocationKeyId;
		private readonly bool _positionBuildUp;
		private readonly CorrelationTypes _correlationType;
		private readonly bool _cashSettled;
		private readonly double _marketValue;
		private readonly double _closeAccruedInterest;
		private readonly double _openAccruedInterest;
		private readonly double _bondDuration;
		private readonly double _effectiveYield;
		private readonly int _priceDecimals;
		private readonly int _backofficeId;
		private readonly bool _lockedByBackoffice;
		private readonly bool _barrierEventHasOccurred;
		private readonly double _pLConvRate;
		private readonly double _currencyCutPercentage;
		private readonly int _sourceOrderId;
		private readonly PositionLockReason _positionLockReason;
		#endregion

		#region constructors
		/// <summary>
		/// Both DataRowView and DataRow overloads reduce to the IDataRow constructor, the
		/// DataRowView through its underlying Row and the DataRow through Wrap.
		/// </summary>
		public PositionInfo(DataRowView row, IInstrumentCache instrumentCache, AlgorithmicOrderInfoList<AlgorithmicOrderStrategyInfo> algorithmicOrderStrategies) : this(row.Row, instrumentCache, algorithmicOrderStrategies) { }

		public PositionInfo(DataRow row, IInstrumentCache instrumentCache, AlgorithmicOrderInfoList<AlgorithmicOrderStrategyInfo> algorithmicOrderStrategies) : this(row.Wrap(), instrumentCache, algorithmicOrderStrategies) { }

		public PositionInfo(IDataRow row, IInstrumentCache instrumentCache, AlgorithmicOrderInfoList<AlgorithmicOrderStrategyInfo> algorithmicOrderStrategies = null)
		{
			// The position id comes from the OrderID column, with -1 when the column is absent.
			_positionId = row.SafeGetValue("OrderID", -1);
			_netPositionId = row.SafeGetValue("NetPositionID", "");
			_executionTime = row.SafeGetValue("ExecutionTime", DateTime.MinValue);
			_clientId = row.SafeGetValue("ClientId", 0);
			_accountId = row.SafeGetValue("AccountID", "");
			_valueDate = row.SafeGetValue("ValueDate", DateTime.MinValue);


			string instrumentstring = row.SafeGetValue("Instrument", "");
			var instrumentType = row.SafeGetValue("InstrumentType", InstrumentTypes.None);
			// Derives an instrument type only when the row gives none. With contract type "VT", a
			// blank net position id or one ending in " 0" or " FxSpot" (case-insensitive) gives
			// FxSpot, so "X 0" is FxSpot and "X 3" is FxForward. Any other non-empty contract type
			// is resolved through the instrument cache, and an empty one leaves None.
			if (instrumentType == InstrumentTypes.None)
			{
				string contractType = row.SafeGetValue("ContractType", "");
				if (contractType == "VT")
				{
					if ((_netPositionId.Trim().Length == 0) || (_netPositionId.Trim().EndsWith(" 0"))
						|| (_netPositionId.Trim().EndsWith(" FxSpot", StringComparison.OrdinalIgnoreCase)))
						instrumentType = InstrumentTypes.FxSpot;
					else
						instrumentType = InstrumentTypes.FxForward;
				}
				else if (!string.IsNullOrEmpty(contractType))
					instrumentType = instrumentCache.GetInstrumentTypes(contractType, instrumentstring, true);
			}
			// Combined instrument types are reduced to None before the Instrument is built,
			// whether they came from the row or from the cache.
			if (Instrument.IsCombinedInstrumentTypes(instrumentType))
				instrumentType = InstrumentTypes.None;
			_instrument = new Instrument(instrumentstring, instrumentType, true);

			// The BuySell text encodes two things. Its first character picks buy or sell, and its
			// last character picks call or put further down. "BC" gives Buy and Call, "SP" gives
			// Sell and Put, and a single "B" gives Buy with no put/call. The "?" default maps both
			// to None.
			string symbol = row.SafeGetValue("BuySell", "?");
			if (symbol.StartsWith("B", StringComparison.Ordinal))
				_buySell = BuySellType.Buy;
			else if (symbol.StartsWith("S", StringComparison.Ordinal))
				_buySell = BuySellType.Sell;
			else
				_buySell = BuySellType.None;

			_openCloseType = row.SafeGetEnumValue("ToOpenClose", OpenCloseType.None);

			PutCallType putcall;
			if (symbol.EndsWith("C", StringComparison.Ordinal))
				putcall = PutCallType.Call;
			else if (symbol.EndsWith("P", StringComparison.Ordinal))
				putcall = PutCallType.Put;
			else
				putcall = PutCallType.None;

			DateTime expiry = row.SafeGetValue("ExpiryDate", DateTime.MinValue);
			double strike = row.SafeGetValue("Strike", 0.0);
			double lowerbarrier = row.SafeGetValue("LowerBarrier", 0.0);
			double upperbarrier = row.SafeGetValue("UpperBarrier", 0.0);
			ExpirationCut expiryCut = row.SafeGetValue("ExpiryCut", ExpirationCut.NewYork);
			int contractid = row.SafeGetValue("ContractId", -1);
			// A forward date is attached only for FxForward positions, taken from the value date;
			// every other type gets ForwardDate.Empty. The option strategy type is always Other
			// here.
			_contract = new ContractParameters(putcall, expiry, strike, expiryCut, lowerbarrier, upperbarrier, contractid, ForexOptionStrategyTypes.Other, instrumentType == InstrumentTypes.FxForward ? new ForwardDate(_valueDate) : ForwardDate.Empty);
			// MakeReadOnly is called before the contract is stored. The copy constructor later
			// shares this same ContractParameters instance between the source and the copy.
			_contract.MakeReadOnly();

			_amount = row.SafeGetValue("Amount", 0.0);
			_cashSettled = row.SafeGetValue("CashSettled", false);

			_openPrice = row.SafeGetValue("OpenPrice", 0.0);

			// get order infoFlags
			_infoFlags = row.SafeGetValue("InfoFlags", 0);

			// populate OpenCosts
			double commission = row.SafeGetValue("OpenCostCommission", 0.0);
			double exchangeFee = row.SafeGetValue("OpenCostExchangeFee", 0.0);
			double stampDuty = row.SafeGetValue("OpenCostStampDuty", 0.0);
			// When no OpenCostTotal column is present, the total defaults to the sum of the three
			// parts, so 5 + 2 + 1 gives 8. The performance fee is always 0 for costs read from a
			// row.
			double total = row.SafeGetValue("OpenCostTotal", commission + exchangeFee + stampDuty);
			_openCosts = new PositionCosts(commission, exchangeFee, 0.0, stampDuty, total);

			// populate CloseCosts
			double closecommission = row.SafeGetValue("CloseCostCommission", 0.0);
			double closeexchangeFee = row.SafeGetValue("CloseCostExchangeFee", 0.0);
			double closestampDuty = row.SafeGetValue("CloseCostStampDuty", 0.0);
			// Same rule for closing costs: CloseCostTotal falls back to commission plus exchange
			// fee plus stamp duty, with a zero performance fee.
			double closetotal = row.SafeGetValue("CloseCostTotal", closecommission + closeexchangeFee + closestampDuty);
			_closeCosts = new PositionCosts(closecommission, closeexchangeFee, 0.0, closestampDuty, closetotal);

			_currencyCode = row.SafeGetValue("CurrencyCode", "");

			//
			//	initialize hidden columns
			//
			_relatedPositionId = row.SafeGetValue("RelatedPositionID", 0);
			// RelatedOrderId and SecondRelatedOrderId are read from the TakeProfitOrderID and
			// StopLossOrderID columns, and TradeMakerId from RecommendationID.
			_relatedOrderId = row.SafeGetValue("TakeProfitOrderID", 0);
			_secondRelatedOrderId = row.SafeGetValue("StopLossOrderID", 0);
			_tradeMakerId = row.SafeGetValue("RecommendationID", 0);
			_strategyId = row.SafeGetValue("StrategyId", 0);
			// The same ContractId column is read again here with a default of 0, while the id
			// placed inside the contract parameters defaults to -1. An absent column therefore
			// gives different values for ContractId and the contract's own id.
			_contractId = row.SafeGetValue("ContractId", 0);
			_originatingAlgorithmicOrderStrategyId = row.SafeGetValue("OriginatingAlgoOrderStrategyID", 0);
			_openSwap = row.SafeGetValue("OpenSwap", 0.0);
			// With no PremiumValueDate column, the premium date falls back to the value date read
			// earlier, which is why _valueDate has to be assigned before this line.
			_premiumDate = row.SafeGetValue("PremiumValueDate", _valueDate);
			_spotDate = row.SafeGetValue("SpotDate", DateTime.MinValue);
			_allocationKeyId = row.SafeGetValue("KeysSettingsID", 0);
			_positionBuildUp = row.SafeGetValue("PartOfPositionBuild", false);
			// Read as a long and cast to the enum, so any number from the row is accepted even if
			// no enum member has that value.
			long correlationType = row.SafeGetValue("CorrelationType", 0L);
			_correlationType = (CorrelationTypes)correlationType;

			// NaN marks "no market value". The MarketValue property also returns NaN unless the
			// position is a bond or has a price override.
			_marketValue = row.SafeGetValue("MarketValue", Double.NaN);
			_priceDecimals = row.SafeGetValue("PriceDecimals", 0);
			_closeAccruedInterest = row.SafeGetValue("CloseDirtyComponent", 0.0);
			_openAccruedInterest = row.SafeGetValue("OpenDirtyComponent", 0.0);
			_bondDuration = row.SafeGetValue("BondDuration", 0.0);
			_effectiveYield = row.SafeGetValue("EffectiveYield", 0.0);


			// The strategy object is looked up only when a list is supplied and the id is
			// non-zero. Otherwise the reference stays null while the id is kept.
			if (algorithmicOrderStrategies != null)
				if (_originatingAlgorithmicOrderStrategyId != 0)
					_originatingAlgorithmicOrderStrategy = algorithmicOrderStrategies.Find(t => { return t.AlgorithmicOrderStrategyId == _originatingAlgorithmicOrderStrategyId; });

			//
			// Backoffice related properties
			//
			_backofficeId = row.SafeGetValue("BackOfficeID", 0);
			_lockedByBackoffice = row.SafeGetValue("LockedByBackoffice", false);
			_barrierEventHasOccurred = row.SafeGetValue("BarrierEventHasOccurred", false);
			_pLConvRate = row.SafeGetValue("PLConvRate", 0.0);
			_currencyCutPercentage = row.SafeGetValue("CurrencyCutPercentage", 0.0);
			_sourceOrderId = row.SafeGetValue("SourceOrderID", 0);
			// Read as an int and cast straight to PositionLockReason, with no check that the value
			// is a defined member.
			int positionLockReason = row.SafeGetValue("PositionLockReason", 0);
			_positionLockReason = (PositionLockReason)positionLockReason;
		}
		#endregion


		/// <summary>
		/// Builds a partial-close view of an existing position. Every field is shared with the
		/// source, including the instrument, contract and cost objects. closedAmount is always
		/// subtracted from the source's full _amount, not from its remaining amount, so a copy of a
		/// copy measures the close against the original size.
		/// </summary>
		internal PositionInfo(PositionInfo original, double closedAmount, bool interdayNettingMode)
		{
			_interdayNettingMode = interdayNettingMode;
			_positionId = original._positionId;
			_netPositionId = original._netPositionId;
			_executionTime = original._executionTime;
			_clientId = original._clientId;
			_accountId = original._accountId;

			_instrument = original._instrument;

			_contract = original._contract;


			_buySell = original._buySell;

			_openCloseType = original._openCloseType;

			_amount = original._amount;
			_remainingAmount = original._amount - closedAmount;

			_openPrice = original._openPrice;

			_valueDate = original._valueDate;

			_openCosts = original._openCosts;

			// Open costs are scaled by the fraction still open. With an amount of 1000 and 400
			// closed the factor is 0.6, so an open cost total of 10 becomes 6. Closing costs are
			// not scaled.
			_remainingOpenCosts = new PositionCosts(original._openCosts, (original._amount - closedAmount) / original._amount) ;

			_closeCosts = original._closeCosts;

			_currencyCode = original._currencyCode;

			//
			//	initialize hidden columns
			//
			_relatedPositionId = original._relatedPositionId;
			_relatedOrderId = original._relatedOrderId;
			_secondRelatedOrderId = original._secondRelatedOrderId;
			_tradeMakerId = original._tradeMakerId;
			_strategyId = original._strategyId;
			_contractId = original._contractId;
			_infoFlags = original._infoFlags;
			_originatingAlgorithmicOrderStrategyId = original._originatingAlgorithmicOrderStrategyId;
			_originatingAlgorithmicOrderStrategy = original._originatingAlgorithmicOrderStrategy;
			_openSwap = original._openSwap;
			_premiumDate = original._premiumDate;
			_spotDate = original._spotDate;
			_allocationKeyId = original._allocationKeyId;
			_positionBuildUp = original._positionBuildUp;
			_correlationType = original._correlationType;
			_cashSettled = original._cashSettled;

			_marketValue = original._marketValue;
			_closeAccruedInterest = original._closeAccruedInterest;
			_openAccruedInterest = original._openAccruedInterest;
			_bondDuration = original._bondDuration;
			_effectiveYield = original._effectiveYield;
			_priceDecimals = original._priceDecimals;
			_backofficeId = original._backofficeId;
			_lockedByBackoffice = original._lockedByBackoffice;
			_barrierEventHasOccurred = original._barrierEventHasOccurred;
			_pLConvRate = original._pLConvRate;
			_currencyCutPercentage = original._currencyCutPercentage;
			_sourceOrderId = original._sourceOrderId;
			_positionLockReason = original._positionLockReason;


		}

		#region public properties
		public int PositionId { get { return _positionId; } }

		public string NetPositionId { get { return _netPositionId; } }

		public int ClientId { get { return _clientId; } }

		public int InfoFlags { get { return _infoFlags; } }
		private const int PriceOverrideFlag = 16;
		/// <summary>
		/// Tests bit 16 of InfoFlags: a value of 18 has the bit set and reports true, while 2 does
		/// not.
		/// </summary>
		public bool PriceOverride { get { return (_infoFlags & PriceOverrideFlag) != 0; } }

		public string Account { get { return _accountId; } }

		public ContractParameters Contract { get { return _contract; } }

		public Instrument Instrument { get { return _instrument; } }

		public DateTime ExecutionTime { get { return _executionTime; } }

		public BuySellType BuySell { get { return _buySell; } }

		public OpenCloseType OpenCloseType { get { return _openCloseType; } }

		/// <summary>
		/// Outside netting mode this is the original amount. In netting mode it is the amount left
		/// after the close, so 1000 with 400 closed reports 600.
		/// </summary>
		public double Amount { get { return this._interdayNettingMode ? this.RemainingAmount : this._amount; } }

		/// <summary>
		/// Falls back to the full amount when no partial close has been applied, so on a position
		/// built from a row it always equals _amount.
		/// </summary>
		public double RemainingAmount { get { return this._remainingAmount ?? this._amount; ; } }

		public bool CashSettled { get { return _cashSettled; } }


		public double OpenPrice
		{
			get
			{
				// For bonds the stored open price includes accrued interest, which is removed
				// here: 101.5 with 0.75 accrued reports 100.75. Equals and the hash use the raw
				// stored price.
				if (Instrument.Type == InstrumentTypes.Bond)
					return _openPrice - _openAccruedInterest;
				return _openPrice;
			}
		}

		/// <summary>
		/// Mirrors Amount: in netting mode it returns the proportionally scaled costs, otherwise
		/// the full open costs.
		/// </summary>
		public PositionCosts OpenCosts { get { return _interdayNettingMode ? RemainingOpenCosts : _openCosts; } }

		public PositionCosts RemainingOpenCosts { get { return _remainingOpenCosts ?? _openCosts; } }

		public PositionCosts CloseCosts { get { return _closeCosts; } }

		public string CurrencyCode { get { return _currencyCode; } }

		public DateTime ValueDate { get { return _valueDate; } }

		#region hidden columns
		public int RelatedPositionId
		{
			get { return _relatedPositionId; }
		}

		public int RelatedOrderId { get { return _relatedOrderId; } }

		public int SecondRelatedOrderId { get { return _secondRelatedOrderId; } }

		public int TradeMakerId { get { return _tradeMakerId; } }

		public double OpenSwap { get { return _openSwap; } }

		/// <summary>
		/// The option properties below read through to the shared contract parameters rather than
		/// to fields of their own.
		/// </summary>
		public PutCallType PutCall { get { return _contract.PutCallType; } }

		public double Strike { get { return _contract.Strike; } }

		public double LowerBarrier { get { return _contract.LowerBarrier; } }

		public double UpperBarrier { get { return _contract.UpperBarrier; } }

		public ExpirationCut ExpirationCut { get { return _contract.ExpirationCut; } }

		public DateTime ExpiryDate { get { return _contract.ExpiryDate; } }

		public DateTime PremiumDate { get { return _premiumDate; } }

		public DateTime SpotDate { get { return _spotDate; } }

		public int StrategyId { get { return _strategyId; } }

		public int ContractId { get { return _contractId; } }

		public int OriginatingAlgorithmicOrderStrategyId { get { return _originatingAlgorithmicOrderStrategyId; } }

		public AlgorithmicOrderStrategyInfo OriginatingAlgorithmicOrderStrategy { get { return _originatingAlgorithmicOrderStrategy; } }
		
		/// <summary>
		/// A position counts as open only while it has no related position id, that is, while
		/// RelatedPositionID was 0 or absent.
		/// </summary>
		public bool IsOpen
		{
			get { return _relatedPositionId == 0; }
		}

		public int AllocationKeyId
		{
			get { return _allocationKeyId; }
		}

        // is part of a position build
		public bool PositionBuildUp { get { return _positionBuildUp; } }

		public CorrelationTypes CorrelationType { get { return _correlationType; } }

		public double MarketValue
		{
			get
			{
				// Hides the stored value unless the instrument is a bond or the price override bit
				// is set. In that case NaN is returned whatever the row held.
				if (this.Instrument.Type != InstrumentTypes.Bond && !this.PriceOverride)
					return Double.NaN;
				return _marketValue;
			}
		}

		public int PriceDecimals
		{
			get { return _priceDecimals; }
		}

		public double CloseAccruedInterest
		{
			get { return _closeAccruedInterest; }
		}

		public double OpenAccruedInterest
		{
			get { return _openAccruedInterest; }
		}

		public double BondDuration
		{
			get { return _bondDuration; }
		}

		public double EffectiveYield
		{
			get { return _effectiveYield; }
		}

		public int BackofficeId { get { return _backofficeId; } }

		public bool LockedByBackoffice { get { return _lockedByBackoffice; } }

		public bool BarrierEventHasOccurred { get { return _barrierEventHasOccurred; } }

		public double PLConvRate { get { return _pLConvRate; } }

		public double CurrencyCutPercentage { get { return _currencyCutPercentage; } }

		public int SourceOrderId { get { return _sourceOrderId; } }

		public PositionLockReason PositionLockReason { get { return _positionLockReason; } }
		#endregion
		#endregion

		#region IEquatable<PositionInfo> Members
		public static bool operator == (PositionInfo a, PositionInfo b)
		{
			return Equals(a, b);
		}

		public static bool operator != (PositionInfo a, PositionInfo b)
		{
			return !Equals(a, b);
		}

		public override bool Equals(object obj)
		{
			var other = obj as PositionInfo;
			return Equals(other);
		}

		/// <summary>
		/// Compares field values and leaves out the netting mode, the remaining amount, the
		/// remaining open costs, the premium date and the strategy object, so a partial-close view
		/// equals its source. Net position id, account and currency compare without regard to case.
		/// Contract, instrument and costs compare through their own == operators.
		/// </summary>
		public bool Equals(PositionInfo other)
		{
			if (other == null)
				return false;
			if (ReferenceEquals(this, other))
				return true;
			if (_positionId != other._positionId)
				return false;
			if (String.Compare(_netPositionId, other._netPositionId, StringComparison.OrdinalIgnoreCase) != 0)
				return false;
			if (String.Compare(_accountId, other._accountId, StringComparison.OrdinalIgnoreCase) != 0)
				return false;
			if (_executionTime != other._executionTime)
				return false;
			if (_clientId != other._clientId)
				return false;

			if (_contract != other._contract)
				return false;
			if (_instrument != other._instrument)
				return false;
			if (_buySell != other._buySell)
				return false;
			if (_openCloseType != other._openCloseType)
				return false;
			if (_amount != other._amount)
				return false;
			if (_openPrice != other._openPrice)
				return false;
			if (_valueDate != other._valueDate)
				return false;
			if (_openCosts != other._openCosts)
				return false;
			if (_closeCosts != other._closeCosts)
				return false;
			if (String.Compare(_currencyCode, other._currencyCode, StringComparison.OrdinalIgnoreCase) != 0)
				return false;
			if (_relatedPositionId != other._relatedPositionId)
				return false;
			if (_relatedOrderId != other._relatedOrderId)
				return false;
			if (_secondRelatedOrderId != other._secondRelatedOrderId)
				return false;
			if (_tradeMakerId != other._tradeMakerId)
				return false;
			if (_strategyId != other._strategyId)
				return false;
			if (_contractId != other._contractId)
				return false;
			if (_infoFlags != other._infoFlags)
				return false;
			if (_originatingAlgorithmicOrderStrategyId != other._originatingAlgorithmicOrderStrategyId)
				return false;
			if (_openSwap != other._openSwap)
				return false;
			if (_spotDate != other._spotDate)
				return false;
			if (_allocationKeyId != other._allocationKeyId)
				return false;
			if (_positionBuildUp != other._positionBuildUp)
				return false;
			if (_correlationType != other._correlationType)
				return false;
			if (_cashSettled != other._cashSettled)
				return false;
			// The market value is compared only when this instance is a bond or has a price
			// override. The decision rests on this side alone, which matches the MarketValue
			// property that the hash uses.
			if (this.Instrument.Type == InstrumentTypes.Bond || this.PriceOverride)
			{
				if (_marketValue != other._marketValue)
					return false;
			}
			if (_closeAccruedInterest != other._closeAccruedInterest)
				return false;
			if (_openAccruedInterest != other._openAccruedInterest)
				return false;
			if (_bondDuration != other._bondDuration)
				return false;
			if (_effectiveYield != other._effectiveYield)
				return false;
			if (_priceDecimals != other._priceDecimals)
				return false;
			if (_backofficeId != other._backofficeId)
				return false;
			if (_lockedByBackoffice != other._lockedByBackoffice)
				return false;
			if (_barrierEventHasOccurred != other._barrierEventHasOccurred)
				return false;
			if (_pLConvRate != other._pLConvRate)
				return false;
			if (_currencyCutPercentage != other._currencyCutPercentage)
				return false;
			if (_sourceOrderId != other._sourceOrderId)
				return false;
			if (_positionLockReason != other._positionLockReason)
				return false;

			return true;
		}

		/// <summary>
		/// Unlike Equals, the hash uses case-sensitive string hashes, while Equals compares the ids,
		/// account and currency ignoring case.
		/// </summary>
		public override int GetHashCode()
		{
			// Uses the same 63-multiply-and-XOR scheme as PositionCosts over the fields that
			// Equals compares, leaving out the same fields. It goes through the MarketValue
			// property, so positions whose stored value is hidden all contribute NaN's hash.
			int hashcode = _positionId.GetHashCode() * 63;
			hashcode = (hashcode * 63) ^ _netPositionId.GetHashCode();
			hashcode = (hashcode * 63) ^ _accountId.GetHashCode();
			hashcode = (hashcode * 63) ^ _executionTime.GetHashCode();
			hashcode = (hashcode * 63) ^ _clientId.GetHashCode();
			hashcode = (hashcode * 63) ^ _contract.GetHashCode();
			hashcode = (hashcode * 63) ^ _instrument.GetHashCode();
			hashcode = (hashcode * 63) ^ _buySell.GetHashCode();
			hashcode = (hashcode * 63) ^ _openCloseType.GetHashCode();
			hashcode = (hashcode * 63) ^ _amount.GetHashCode();
			hashcode = (hashcode * 63) ^ _openPrice.GetHashCode();
			hashcode = (hashcode * 63) ^ _valueDate.GetHashCode();
			hashcode = (hashcode * 63) ^ _openCosts.GetHashCode();
			hashcode = (hashcode * 63) ^ _closeCosts.GetHashCode();
			hashcode = (hashcode * 63) ^ _currencyCode.GetHashCode();
			hashcode = (hashcode * 63) ^ _relatedPositionId.GetHashCode();
			hashcode = (hashcode * 63) ^ _relatedOrderId.GetHashCode();
			hashcode = (hashcode * 63) ^ _secondRelatedOrderId.GetHashCode();
			hashcode = (hashcode * 63) ^ _tradeMakerId.GetHashCode();
			hashcode = (hashcode * 63) ^ _strategyId.GetHashCode();
			hashcode = (hashcode * 63) ^ _contractId.GetHashCode();
			hashcode = (hashcode * 63) ^ _infoFlags.GetHashCode();
			hashcode = (hashcode * 63) ^ _originatingAlgorithmicOrderStrategyId.GetHashCode();
			hashcode = (hashcode * 63) ^ _openSwap.GetHashCode();
			hashcode = (hashcode * 63) ^ _spotDate.GetHashCode();
			hashcode = (hashcode * 63) ^ _allocationKeyId.GetHashCode();
			hashcode = (hashcode * 63) ^ _positionBuildUp.GetHashCode();
			hashcode = (hashcode * 63) ^ _correlationType.GetHashCode();
			hashcode = (hashcode * 63) ^ _cashSettled.GetHashCode();
			hashcode = (hashcode * 63) ^ MarketValue.GetHashCode();
			hashcode = (hashcode * 63) ^ _closeAccruedInterest.GetHashCode();
			hashcode = (hashcode * 63) ^ _openAccruedInterest.GetHashCode();
			hashcode = (hashcode * 63) ^ _bondDuration.GetHashCode();
			hashcode = (hashcode * 63) ^ _effectiveYield.GetHashCode();
			hashcode = (hashcode * 63) ^ _priceDecimals.GetHashCode();
			hashcode = (hashcode * 63) ^ _backofficeId.GetHashCode();
			hashcode = (hashcode * 63) ^ _lockedByBackoffice.GetHashCode();
			hashcode = (hashcode * 63) ^ _barrierEventHasOccurred.GetHashCode();
			hashcode = (hashcode * 63) ^ _pLConvRate.GetHashCode();
			hashcode = (hashcode * 63) ^ _currencyCutPercentage.GetHashCode();
			hashcode = (hashcode * 63) ^ _sourceOrderId.GetHashCode();
			hashcode = (hashcode * 63) ^ _positionLockReason.GetHashCode();
			return hashcode;
		}

		#endregion
	}
}
