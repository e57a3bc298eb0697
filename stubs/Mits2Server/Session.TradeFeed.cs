// Stand-in for the trading server: the trade feed of a trade sub-object. A new instrument may carry an
// incremental subscription (TradeDataExt 7) naming market data fields; they are sent with every price
// move as msgTradeExt (130): u8 1, TradeDataExt 8 (u8 type, u8 0, u8 sequence, u8 format 0, i16 size,
// then the fields as the price feed sends them: u16 field, i16 8, f64 value).
using System.Collections.Generic;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		private readonly Dictionary<int, ushort[]> _tradeFeedFields = new Dictionary<int, ushort[]>();

		private void SubscribeTradeFeed(int handle, TradeData trade, TradeDataExt ext)
		{
			if (trade.TradeState != TradeMsgStates.NewInstrument && trade.TradeState != TradeMsgStates.NewOrderInstrument)
				return;
			lock (_tradeFeedFields)
				_tradeFeedFields[handle] = ext.ExtTradeDataType == ExtTradeDataTypes.IncrementalSubscription ? ext.IncrementalSubscriptionData.Fields : new ushort[0];
			PushTradeFeed(handle, trade);
		}

		private void PushTradeFeed(int handle, TradeData trade)
		{
			InstrumentData instrument = Data.FindInstrument(trade.Instrument);
			ushort[] fields;
			lock (_tradeFeedFields)
				_tradeFeedFields.TryGetValue(handle, out fields);
			if (instrument == null || fields == null || fields.Length == 0)
				return;
			var block = new MsgStream();
			foreach (ushort field in fields)
			{
				double? value = FieldValue(instrument, field);
				if (!value.HasValue)
					continue;
				block.WriteUShort(field);
				block.WriteShort(8);
				block.WriteDouble(value.Value);
			}
			byte[] bytes = block.ToBytes();
			var update = new MsgStream();
			update.WriteByte(1);
			update.WriteByte((byte)ExtTradeDataTypes.IncrementalUpdate);
			update.WriteByte(0);
			update.WriteByte(0);
			update.WriteByte(0);
			update.WriteShort((short)bytes.Length);
			update.WriteStream(bytes);
			Send(MessageTypes.msgTradeExt, handle, update);
		}
	}
}
