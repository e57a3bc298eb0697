/*
 * Describes an amount picker that is given an instrument, a trade subtype and an OrderTypefilter
 * predicate over OrderType values.
 */
using System;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public interface IAmountSelector
	{
		Dalneza.Mits2.Communication.Clients.InstrumentData Instrument { get; set; }
		Dalneza.Mits2.Communication.Clients.TradeSubTypes TradeSubType { get; set; }
		Func<OrderType, bool> OrderTypefilter { get; set; } 
	}
}
