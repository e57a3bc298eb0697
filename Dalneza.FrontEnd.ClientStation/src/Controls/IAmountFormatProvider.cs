/*
 * Exposes an amount entry mode and an input format, and raises ModeChanged or
 * AmountValueFormatChanged when they change. Only the format can be set.
 */
using System;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public interface IAmountFormatProvider
	{
		event EventHandler ModeChanged;
		event EventHandler AmountValueFormatChanged;
		AdvancedAmountSelectorMode Mode { get; }
		AmountInputFormat AmountValueFormat { get; set; }
	}
}
