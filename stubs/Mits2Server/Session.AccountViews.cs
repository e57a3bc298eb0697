// Stand-in for the trading server: the currency cut (TradeSupport 6) of an exchange rate feed, the
// percentage the conversion of a position's profit/loss into its account's currency moves off the
// mid: half the currency pair's spread, from the FX spot prices.
using System;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		private const byte TradeSupCurrencyCut = 6;   // the client services' MsgTradeSupportSubFunc

		/// <summary>Request: u8 6, i32 cut profile, ustr currency pair, ustr contract type; the reply repeats them and adds the cut (f64, %).</summary>
		private void HandleTradeSupport(int handle, MsgStream body)
		{
			if (body.ReadByte() != TradeSupCurrencyCut)
				return;
			int profile = body.ReadInt();
			string pair = body.ReadUnicodeString(), contractType = body.ReadUnicodeString();
			InstrumentData cross = pair.Length == 6 ? Data.FindInstrument(pair) ?? Data.FindInstrument(pair.Substring(3) + pair.Substring(0, 3)) : null;
			var reply = new MsgStream();
			reply.WriteByte(TradeSupCurrencyCut);
			reply.WriteInt(profile);
			reply.WriteUnicodeString(pair);
			reply.WriteUnicodeString(contractType);
			reply.WriteDouble(cross == null ? 0.0 : Math.Round(100 * (ServerData.Ask(cross) - ServerData.Bid(cross)) / 2 / cross.Price, 6));
			Send(MessageTypes.TradeSupport, handle, reply);
		}

	}
}
