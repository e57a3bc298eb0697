namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// An instrument together with the contract (forward date, option terms) it is traded on.
	/// </summary>
	public sealed class InstrumentContract
	{
		public InstrumentContract(InstrumentData instrument)
			: this(instrument, null)
		{
		}

		public InstrumentContract(InstrumentData instrument, ContractParameters contract)
		{
			Instrument = instrument;
			Contract = contract;
		}

		public InstrumentData Instrument { get; private set; }

		/// <summary>Null when the instrument is used without contract terms.</summary>
		public ContractParameters Contract { get; private set; }

		/// <summary>
		/// The same instrument on the same contract; a side without contract terms matches any. The
		/// net alerters find their subscription's rows (made by the netter) so.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as InstrumentContract;
			return !ReferenceEquals(other, null) && Instrument == other.Instrument
				&& (Contract == null || other.Contract == null || Contract.SameContractAs(other.Contract, Instrument.Type));
		}

		public override int GetHashCode()
		{
			return ReferenceEquals(Instrument, null) ? 0 : Instrument.GetHashCode();
		}

		public static bool operator ==(InstrumentContract lhs, InstrumentContract rhs)
		{
			return ReferenceEquals(lhs, null) ? ReferenceEquals(rhs, null) : lhs.Equals(rhs);
		}

		public static bool operator !=(InstrumentContract lhs, InstrumentContract rhs)
		{
			return !(lhs == rhs);
		}
	}
}
