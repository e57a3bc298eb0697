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
	}
}
