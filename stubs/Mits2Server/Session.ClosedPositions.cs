// Stand-in for the trading server: the closed positions list (PositionList with list type
// NettingDetails), one row per closing kept by ServerData.
using System.Collections.Generic;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		private const byte NettingDetails = 4;   // PositionsAndOrdersCache.PositionsListType

		/// <summary>
		/// PositionList reply for NettingDetails: u8 list, ustr entity, i32 error, bool columns,
		/// bool more, table NettingDetailsList.
		/// </summary>
		private void SendNettingDetails(int handle, string entityId)
		{
			var table = new AdoTable("AccountId", "", "InstrumentName", "", "InstrumentType", 0, "ValueDate", System.DateTime.MinValue,
				"OpeningPositionId", 0, "OpeningExecutionTime", System.DateTime.MinValue, "OpeningPrice", 0.0,
				"ClosingPositionId", 0, "ClosingExecutionTime", System.DateTime.MinValue, "ClosingPrice", 0.0,
				"IsExplicitClose", false, "AmountClosed", 0.0, "ClosedProfitLoss", 0.0, "ClosedValue", 0.0, "TradeDate", System.DateTime.MinValue,
				"OpeningInstrumentToEntityCurrencyConversionRate", 0.0, "ClosingInstrumentToEntityCurrencyConversionRate", 0.0, "ExpiryDate", System.DateTime.MinValue);
			foreach (NettingData n in Data.NettingsOf(EntityAccounts(entityId)))
			{
				table.Add("AccountId", n.Opening.Account, "InstrumentName", n.Opening.Instrument.Symbol, "InstrumentType", (int)n.Opening.Type,
					"ValueDate", n.Opening.Opened.Date, "OpeningPositionId", n.Opening.Id, "OpeningExecutionTime", n.Opening.Opened,
					"OpeningPrice", n.Opening.OpenPrice, "ClosingPositionId", n.Closing.Id, "ClosingExecutionTime", n.Closed,
					"ClosingPrice", n.Closing.OpenPrice, "IsExplicitClose", true, "AmountClosed", n.Opening.BuySell == BuySellType.Sell ? -n.Amount : n.Amount, "ClosedProfitLoss", n.ProfitLoss,   // signed by the opening's side (the account views read it so)
					"ClosedValue", n.Amount * ServerData.FigureSize(n.Closing.Instrument) * n.Closing.OpenPrice, "TradeDate", n.Closed.Date,
					// The client services' NettingDetails converts both sides at these (read as 0 when left out, so every P/L was 0): the rate the profit/loss was booked at;
					// the expiry: an FX option's, a listed option's series', else the value date a spot settles on
					"OpeningInstrumentToEntityCurrencyConversionRate", n.Rate, "ClosingInstrumentToEntityCurrencyConversionRate", n.Rate,
					"ExpiryDate", n.Opening.Option?.ExpiryDate ?? (System.DateTime?)n.Opening.Instrument.Record.Element("ExpiryDate") ?? n.Opening.Opened.Date);
			}
			var reply = new MsgStream();
			reply.WriteByte(NettingDetails);
			reply.WriteUnicodeString(entityId);
			reply.WriteInt(0);
			reply.WriteBoolean(true);
			reply.WriteBoolean(false);
			table.WriteTo(reply);
			Send(MessageTypes.msgPositionList, handle, reply);
		}
	}
}
