// Stand-in for the trading server: contract futures. A futures trade sub-object learns the margin of
// one contract (TradeExt, NewInstrBasic) before its first price: initial and maintenance margin are
// the contract's current value (its price times its FigureSize) times the margin rates of its record.
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		private const byte TradeDataExtSubFunction = 1;   // the client services' MsgTradeExtSubFunc.TradeDataExt

		/// <summary>TradeExt (130): u8 sub function, then TradeDataExt: u8 type, u8 0, f64 initial and maintenance margin, f64 x3, i32 data provider, f64, bool, f64, bool.</summary>
		private void SendFuturesMargins(int handle, InstrumentData instrument)
		{
			if (instrument == null || (instrument.Type & InstrumentTypes.ContractFutures) == 0)
				return;
			double initialRate = Data.MarginRate(instrument);
			double maintenanceRate = (double?)instrument.Record.Element("MaintenanceMarginRate") ?? initialRate;
			var ext = new MsgStream();
			ext.WriteByte(TradeDataExtSubFunction);
			ext.WriteByte((byte)ExtTradeDataTypes.NewInstrBasic);
			ext.WriteByte(0);
			ext.WriteDouble(instrument.Price * ServerData.FigureSize(instrument) * initialRate);
			ext.WriteDouble(instrument.Price * ServerData.FigureSize(instrument) * maintenanceRate);
			ext.WriteDouble(0);    // max from market: no limit
			ext.WriteDouble(0);    // max in market
			ext.WriteDouble(0);    // max guaranteed stop size
			ext.WriteInt(-1);      // data provider: unset
			ext.WriteDouble(0);
			ext.WriteBoolean(false);
			ext.WriteDouble(0);
			ext.WriteBoolean(false);
			Send(MessageTypes.msgTradeExt, handle, ext);
		}
	}
}
