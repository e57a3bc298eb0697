using System;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// The contract an instrument is traded on: the forward (value) date of forex spot and
	/// forwards, and the terms of a forex option (put/call, expiry, cut, strike, barriers,
	/// strategy). Once made read-only, setting a property throws.
	/// </summary>
	public sealed class ContractParameters : FreezableObject, IEquatable<ContractParameters>
	{
		/// <summary>Strikes and barriers are equal when at most this many doubles apart.</summary>
		private const int MaxUlps = 2;

		private ForwardDate _forwardDate;
		private PutCallType _putCallType;
		private DateTime _expiryDate;
		private double _strike;
		private ExpirationCut _expirationCut;
		private double _lowerBarrier;
		private double _upperBarrier;
		private int _contractId = -1;
		private ForexOptionStrategyTypes _strategyType;
		private bool _cashSettled;

		#region Constructors

		public ContractParameters()
		{
		}

		public ContractParameters(ForwardDate forwardDate)
		{
			_forwardDate = forwardDate;
		}

		public ContractParameters(PutCallType putCallType, DateTime expiryDate, double strike, ExpirationCut expirationCut,
			double lowerBarrier, double upperBarrier, int contractId, ForexOptionStrategyTypes strategyType)
			: this(putCallType, expiryDate, strike, expirationCut, lowerBarrier, upperBarrier, contractId, strategyType, ForwardDate.Empty)
		{
		}

		public ContractParameters(PutCallType putCallType, DateTime expiryDate, double strike, ExpirationCut expirationCut,
			double lowerBarrier, double upperBarrier, int contractId, ForexOptionStrategyTypes strategyType, ForwardDate forwardDate)
		{
			_putCallType = putCallType;
			_expiryDate = expiryDate;
			_strike = strike;
			_expirationCut = expirationCut;
			_lowerBarrier = lowerBarrier;
			_upperBarrier = upperBarrier;
			_contractId = contractId;
			_strategyType = strategyType;
			_forwardDate = forwardDate;
		}

		/// <summary>A writable copy.</summary>
		public ContractParameters(ContractParameters source)
			: this(source._putCallType, source._expiryDate, source._strike, source._expirationCut, source._lowerBarrier,
				source._upperBarrier, source._contractId, source._strategyType, source._forwardDate)
		{
			_cashSettled = source._cashSettled;
		}

		#endregion

		#region Properties

		public ForwardDate ForwardDate
		{
			get { return _forwardDate; }
			set { CheckReadOnly(); _forwardDate = value; }
		}

		public PutCallType PutCallType
		{
			get { return _putCallType; }
			set { CheckReadOnly(); _putCallType = value; }
		}

		public DateTime ExpiryDate
		{
			get { return _expiryDate; }
			set { CheckReadOnly(); _expiryDate = value; }
		}

		public double Strike
		{
			get { return _strike; }
			set { CheckReadOnly(); _strike = value; }
		}

		public ExpirationCut ExpirationCut
		{
			get { return _expirationCut; }
			set { CheckReadOnly(); _expirationCut = value; }
		}

		public double LowerBarrier
		{
			get { return _lowerBarrier; }
			set { CheckReadOnly(); _lowerBarrier = value; }
		}

		public double UpperBarrier
		{
			get { return _upperBarrier; }
			set { CheckReadOnly(); _upperBarrier = value; }
		}

		/// <summary>The id of a custom expiry cut; -1 when none.</summary>
		public int ContractId
		{
			get { return _contractId; }
			set { CheckReadOnly(); _contractId = value; }
		}

		public ForexOptionStrategyTypes StrategyType
		{
			get { return _strategyType; }
			set { CheckReadOnly(); _strategyType = value; }
		}

		public bool CashSettled
		{
			get { return _cashSettled; }
			set { CheckReadOnly(); _cashSettled = value; }
		}

		#endregion

		/// <summary>Returns itself if already read-only, otherwise a read-only copy.</summary>
		public ContractParameters AsReadOnly()
		{
			if (IsReadOnly) return this;
			var result = new ContractParameters(this);
			result.MakeReadOnly();
			return result;
		}

		/// <summary>The option these terms make of an instrument of the given type.</summary>
		public OptionType GetOptionType(InstrumentTypes instrumentType)
		{
			return TradeHelper.GetOptionType(instrumentType, _putCallType, _lowerBarrier, _upperBarrier);
		}

		/// <summary>
		/// False for an option whose expiry has passed; terms of other types never stop a trade.
		/// </summary>
		public bool IsTradableAs(InstrumentTypes instrumentType)
		{
			return !Instrument.IsForexOption(instrumentType) || _expiryDate == DateTime.MinValue || _expiryDate.Date >= DateTime.Today;
		}

		/// <summary>
		/// Whether both name the same contract of an instrument of the given type: the same option
		/// terms (barriers may be given in either order) for forex options, the same forward date for
		/// forex spot and forwards. Other types have a single contract.
		/// </summary>
		public bool SameContractAs(ContractParameters other, InstrumentTypes instrumentType)
		{
			if (other == null)
				return false;
			if (Instrument.IsForexOption(instrumentType))
			{
				return GetOptionType(instrumentType) == other.GetOptionType(instrumentType)
					&& _putCallType == other._putCallType
					&& _expiryDate == other._expiryDate
					&& _expirationCut == other._expirationCut
					&& MathHelper.AlmostEqual2(_strike, other._strike, MaxUlps)
					&& (MathHelper.AlmostEqual2(_upperBarrier, other._upperBarrier, MaxUlps) && MathHelper.AlmostEqual2(_lowerBarrier, other._lowerBarrier, MaxUlps)
						|| MathHelper.AlmostEqual2(_upperBarrier, other._lowerBarrier, MaxUlps) && MathHelper.AlmostEqual2(_lowerBarrier, other._upperBarrier, MaxUlps))
					&& IsMatchingStrategyType(_strategyType, other._strategyType);
			}
			if ((instrumentType & (InstrumentTypes.ForexSpot | InstrumentTypes.ForexForward)) != InstrumentTypes.None)
				return _forwardDate == other._forwardDate;
			return true;
		}

		/// <summary>
		/// As SameContractAs, but a forward date of a named period (spot, one week, ...) matches
		/// the same period whatever date it had, so saved contracts still match on later days.
		/// </summary>
		public bool IsSimilarAs(ContractParameters other, InstrumentTypes instrumentType)
		{
			if (other != null && !Instrument.IsForexOption(instrumentType)
				&& (instrumentType & (InstrumentTypes.ForexSpot | InstrumentTypes.ForexForward)) != InstrumentTypes.None
				&& _forwardDate.Type != ForwardDateType.SelectedDate)
			{
				return _forwardDate.Type == other._forwardDate.Type;
			}
			return SameContractAs(other, instrumentType);
		}

		/// <summary>
		/// Equal strategy types always match; otherwise only when one side is Unknown and the other
		/// is Unknown, CallSpread or PutSpread, alone or combined.
		/// </summary>
		public static bool IsMatchingStrategyType(ForexOptionStrategyTypes strategyType1, ForexOptionStrategyTypes strategyType2)
		{
			if (strategyType1 == strategyType2)
				return true;
			const ForexOptionStrategyTypes StrategyTypeMask = ForexOptionStrategyTypes.CallSpread | ForexOptionStrategyTypes.PutSpread | ForexOptionStrategyTypes.Unknown;
			return (strategyType1 | StrategyTypeMask) == StrategyTypeMask
				&& (strategyType2 | StrategyTypeMask) == StrategyTypeMask
				&& (strategyType2 == ForexOptionStrategyTypes.Unknown || strategyType1 == ForexOptionStrategyTypes.Unknown);
		}

		#region Equality

		public bool Equals(ContractParameters other)
		{
			if (other == null)
				return false;
			return _forwardDate == other._forwardDate
				&& _putCallType == other._putCallType
				&& _expiryDate == other._expiryDate
				&& _strike.Equals(other._strike)
				&& _expirationCut == other._expirationCut
				&& _lowerBarrier.Equals(other._lowerBarrier)
				&& _upperBarrier.Equals(other._upperBarrier)
				&& _contractId == other._contractId
				&& _strategyType == other._strategyType
				&& _cashSettled == other._cashSettled;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ContractParameters);
		}

		public override int GetHashCode()
		{
			int result = 17;
			result = 23 * result + _forwardDate.GetHashCode();
			result = 23 * result + _putCallType.GetHashCode();
			result = 23 * result + _expiryDate.GetHashCode();
			result = 23 * result + _strike.GetHashCode();
			result = 23 * result + _expirationCut.GetHashCode();
			result = 23 * result + _lowerBarrier.GetHashCode();
			result = 23 * result + _upperBarrier.GetHashCode();
			result = 23 * result + _contractId;
			result = 23 * result + _strategyType.GetHashCode();
			return result;
		}

		#endregion
	}
}
