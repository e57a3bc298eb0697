/*
 * Gives a model a common, read-only way to expose the instrument it works on and its trade
 * subtype.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;


namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
	public interface IInstrumentProvider
	{
        
		InstrumentData Instrument { get; }

		TradeSubTypes TradeSubType { get; }
	}
}
