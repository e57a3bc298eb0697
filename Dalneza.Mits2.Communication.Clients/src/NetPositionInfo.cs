/*
 * Turns one data row describing a net position into an immutable value object. Every constructor
 * funnels into the IDataRow overload, which reads each column through SafeGetValue, normalises the
 * instrument type and the put/call code, builds a ContractParameters and a PositionCosts total,
 * and stores them in readonly fields. The account id and client id come from the caller, not from
 * the row; the shorter overloads pass null and -1. Equality and hashing both cover all thirteen
 * stored fields.
 */
using System;
using Dalneza.Mits2.Communication.Clients.Internal;
using System.Data;
using System.Diagnostics;

using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// A read only summary of a net position (immutable).<br />
	/// </summary>
	[DebuggerDisplay("Instrument={Instrument}, Amount={Amount}")]
	public sealed class NetPositionInfo : IEquatable<NetPositionInfo>
	{
		/// <summary>
		/// Equals compares this id ignoring case, and the constructor looks at its trimmed suffix
		/// to decide the instrument type.
		/// </summary>
		private readonly string _netPositionId;
		private readonly string _accountId;
		private readonly int _clientId;
		private readonly ContractParameters _contract;
		private readonly Instrument _instrument;
		private readonly double _amount;
		private readonly double _averageOpenPrice;
		private readonly DateTime _valueDate;
		private readonly PositionCosts _closeCosts;
		/// <summary>
		/// Raw bit set from the row; PriceOverride reads bit 4 from it.
		/// </summary>
		private readonly int _infoFlags;
		private readonly bool _barrierEventHasOccurred;
		private readonly double _averageOpenAccruedInterest;
		private readonly PositionLockReason _positionLockReason;

		/// <summary>
		/// The DataRowView and DataRow overloads unwrap to the underlying row and Wrap it into an
		/// IDataRow, so all parsing happens in one constructor.
		/// </summary>
		public NetPositionInfo(DataRowView row) : this(row.Row) { }
		public NetPositionInfo(DataRowView row, string accountId, int clientId) : this(row.Row.Wrap(), accountId, clientId) {}
		public NetPositionInfo(DataRow row) : this(row.Wrap()) { }
		/// <summary>
		/// Without account context the account is null, which AccountId reports as an empty string,
		/// and the client is -1.
		/// </summary>
		public NetPositionInfo(IDataRow row) : this(row, null, -1) {}
		/// <summary>
		/// The value date is read before the contract is built because a ForexSpot contract takes
		/// its forward date from it.
		/// </summary>
		public NetPositionInfo(IDataRow row, string accountId, int clientId)
		{
			_accountId = accountId;
			_clientId = clientId;
			_netPositionId = row.SafeGetValue("NetPositionID", "");
			_valueDate = row.SafeGetValue("ValueDate", DateTime.MinValue);
			var instrumentId = row.SafeGetValue("Instrument", "");
			var instrumentType = row.SafeGetValue("InstrumentType", InstrumentTypes.None);
			// A type carrying all StockCfd bits is reclassified as ForexSpot unless the trimmed id
			// ends with " 0" or, ignoring case, " FxSpot". For example, an id ending " 0" keeps
			// the StockCfd type.
			if ((instrumentType & InstrumentTypes.StockCfd) == InstrumentTypes.StockCfd)
			{
				if (!_netPositionId.Trim().EndsWith(" 0") && !_netPositionId.Trim().EndsWith(" FxSpot", StringComparison.OrdinalIgnoreCase)) 
					instrumentType = InstrumentTypes.ForexSpot;
			}
			// Runs after the reclassification, so any combined type mask ends up as None whatever
			// its origin.
			if (Instrument.IsCombinedInstrumentTypes(instrumentType))
				instrumentType = InstrumentTypes.None;
			_instrument = new Instrument(instrumentId, instrumentType, true);
			// Letter and numeric codes are both accepted: text starting with "C" or equal to "1"
			// means Call, and text starting with "P" or equal to "2" means Put. Anything else,
			// including the "?" fallback, is Unknown.
			var secPutCall = row.SafeGetValue("PutCall", "?");
			PutCallType pc;
			if (secPutCall.StartsWith("C", StringComparison.Ordinal))
				pc = PutCallType.Call;
			else if (secPutCall.StartsWith("P", StringComparison.Ordinal))
				pc = PutCallType.Put;
			else if (secPutCall == "1")
				pc = PutCallType.Call;
			else if (secPutCall == "2")
				pc = PutCallType.Put;
			else
				pc = PutCallType.Unknown;

			var secExpiry = row.SafeGetValue("ExpiryDate", DateTime.MinValue);
			var strike = row.SafeGetValue("StrikePrice", 0.0);
			var lowerBarrier = row.SafeGetValue("LowerBarrier", 0.0);
			var upperBarrier = row.SafeGetValue("UpperBarrier", 0.0);
			var expiryCut = row.SafeGetValue("ExpiryCut", ExpirationCut.Unknown); 
			var customExpiryCutId = row.SafeGetValue("ContractId", -1);
			// Only a ForexSpot instrument gets a forward date, taken from the value date; other
			// types get ForwardDate.Empty. MakeReadOnly is called on the contract before it is
			// stored.
			_contract = new ContractParameters(pc, secExpiry, strike, expiryCut, lowerBarrier, upperBarrier, customExpiryCutId, ForexOptionStrategyTypes.None, (instrumentType == InstrumentTypes.ForexSpot) ? new ForwardDate(_valueDate) : ForwardDate.Empty);
			_contract.MakeReadOnly();
			_amount = row.SafeGetValue("Amount", 0.0);
			_averageOpenPrice = row.SafeGetValue("OpenPriceAvg", 0.0);
			var closeCommission = row.SafeGetValue("CloseCostCommission", -1.0);
			var closeFee = row.SafeGetValue("CloseCostExchangeFee", -1.0);
			var closeStampDuty = row.SafeGetValue("CloseCostStampDuty", -1.0); 
			var closePerformanceFee = row.SafeGetValue("CloseCostPerformanceFee", 0.0);

			// The total is the plain sum of the four parts. For example, commission 2.5, exchange
			// fee 0.5, performance fee 0 and stamp duty 1 give 4; fallback values enter the sum as
			// they are.
			_closeCosts = new PositionCosts(closeCommission, closeFee, closePerformanceFee, closeStampDuty, closeCommission + closeFee + closePerformanceFee + closeStampDuty); 
			_infoFlags = row.SafeGetValue("InfoFlags", 0);
			_barrierEventHasOccurred = row.SafeGetValue("BarrierEventHasOccurred", false);
			_averageOpenAccruedInterest = row.SafeGetValue("OpenDirtyComponentAvg", 0.0);
			var posLockReason = row.SafeGetValue("PositionLockReason", 0);
			// A straight cast of the integer column, so 0 gives PositionLockReason.None and an
			// unlisted number is kept as is.
			_positionLockReason = (PositionLockReason)posLockReason;
		}
		/// <summary>
		/// Bit 4, value 16. InfoFlags 18 has it set, so PriceOverride is true; InfoFlags 8 does
		/// not.
		/// </summary>
		private const int PriceOverrideFlag = 1 << 4;
		/// <summary>
		/// Multiplier applied before each field is XORed into the hash.
		/// </summary>
		private const int ShiftPrime = 63;

		public string AccountId { get { return _accountId ?? ""; } }
		public int ClientId { get { return _clientId; } }
		public int InfoFlags { get { return _infoFlags; } }
		public bool PriceOverride { get { return (_infoFlags & PriceOverrideFlag) != 0; } }
		public Instrument Instrument { get { return _instrument; } }
		public ContractParameters Contract { get { return _contract; } }
		public double Amount { get { return _amount; } }
		public double AverageOpenPrice { get { return _averageOpenPrice; } }
		public string NetPositionId { get { return _netPositionId; } }
		public PositionCosts CloseCosts { get { return _closeCosts; } }
		public DateTime ValueDate { get { return _valueDate; } }
		public bool BarrierEventHasOccurred { get { return _barrierEventHasOccurred; } }
		public double AverageOpenAccruedInterest { get { return _averageOpenAccruedInterest; } }
		/// <summary>
		/// Returns PositionLockReason if Position is Locked, otherwise returns PositionLockReason.None (0).
		/// </summary>
		public PositionLockReason PositionLockReason { get { return _positionLockReason; } }

		#region Equality Operators
		/// <summary>
		/// Both operators go through static object.Equals, which settles null operands and
		/// reference identity before it calls the typed Equals.
		/// </summary>
		public static bool operator ==(NetPositionInfo lhs, NetPositionInfo rhs) { return Equals(lhs, rhs); }
		public static bool operator !=(NetPositionInfo lhs, NetPositionInfo rhs) { return !Equals(lhs, rhs); }
		#endregion Equality Operators

		#region Equals functions
		public override bool Equals(object obj)
		{
			var r = obj as NetPositionInfo;
			return Equals(r);
		}
		public bool Equals(NetPositionInfo other)
		{
			if (other == null)
				return false;
			if (ReferenceEquals(this, other))
				return true;
			// Cheap integer and string checks run first so most mismatches exit early; ids and
			// accounts match ignoring case.
			if (_clientId != other._clientId)
				return false;
			if (String.Compare(_netPositionId, other._netPositionId, StringComparison.OrdinalIgnoreCase) != 0)
				return false;
			if (String.Compare(_accountId, other._accountId, StringComparison.OrdinalIgnoreCase) != 0)
				return false;
			if (_amount != other._amount)
				return false;
			if (_averageOpenPrice != other._averageOpenPrice)
				return false;
			if (_closeCosts != other._closeCosts)
				return false;
			if (_barrierEventHasOccurred != other._barrierEventHasOccurred)
				return false;
			if (_averageOpenAccruedInterest != other._averageOpenAccruedInterest)
				return false;
			if (_instrument != other._instrument)
				return false;
			if (_contract != other._contract)
				return false;
			if (_valueDate != other._valueDate)
				return false;
			if (_infoFlags != other._infoFlags)
				return false;
			if (_positionLockReason != other._positionLockReason)
				return false;
			return true;
		}
		#endregion Equals functions
		#region GetHashCode
		/// <summary>
		/// Folds every field that Equals compares into one value; unchecked lets the repeated
		/// multiplication by 63 wrap instead of throwing.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				var retval = _netPositionId.GetHashCode() * ShiftPrime;
				retval = (retval * ShiftPrime) ^ _clientId.GetHashCode();
				// A null account hashes as the empty string, matching AccountId.
				retval = (retval * ShiftPrime) ^ (_accountId ?? "").GetHashCode();
				retval = (retval * ShiftPrime) ^ _contract.GetHashCode();
				retval = (retval * ShiftPrime) ^ _instrument.GetHashCode();
				retval = (retval * ShiftPrime) ^ _amount.GetHashCode();
				retval = (retval * ShiftPrime) ^ _averageOpenPrice.GetHashCode();
				retval = (retval * ShiftPrime) ^ _valueDate.GetHashCode();
				retval = (retval * ShiftPrime) ^ _closeCosts.GetHashCode();
				retval = (retval * ShiftPrime) ^ _infoFlags.GetHashCode();
				retval = (retval * ShiftPrime) ^ _barrierEventHasOccurred.GetHashCode(); 
				retval = (retval * ShiftPrime) ^ _averageOpenAccruedInterest.GetHashCode();
				retval = (retval * ShiftPrime) ^ _positionLockReason.GetHashCode();

				return retval;
			}
		}
		#endregion GetHashCode
	}
}
