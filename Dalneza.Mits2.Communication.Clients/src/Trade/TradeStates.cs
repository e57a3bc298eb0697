/*
 * Defines nine serializable trade states whose implicit values run from 0 to 8 in declaration
 * order, so inserting or reordering members shifts later values; NoInstrumentSet is the default.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
	[Serializable]
	enum TradeStates
	{
		  NoInstrumentSet
		, InstrumentChanged
		, ValidInstrument
		, ValidQuote
		, ExecutePending
		, InvalidInstrument
		, OrderInstrumentChanged
		, ValidOrderInstrument
		, InvalidOrderInstrument
	}
}
