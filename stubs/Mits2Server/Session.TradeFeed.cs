// Stand-in for the trading server: the trade feed of a trade sub-object. A new instrument may carry an
// incremental subscription (TradeDataExt 7) naming market data fields; they are sent with every price
// move as msgTradeExt (130): u8 1, TradeDataExt 8 (u8 type, u8 0, u8 sequence, u8 format 0, i16 size,
// then the fields as the price feed sends them: u16 field, i16 8, f64 value). An exchange rate
// subscription gets the rate between its two currencies as its mid.
using System.Collections.Generic;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		private const byte ExchangeRateSubscription = 0x02;   // the client services' IncrementalSubscriptionFlags

		private readonly Dictionary<int, ushort[]> _tradeFeedFields = new Dictionary<int, ushort[]>();
		private readonly Dictionary<int, TradeData> _exchangeRates = new Dictionary<int, TradeData>();

		/// <summary>Keeps the fields a new instrument subscribes; true for an exchange rate subscription, answered here alone.</summary>
		private bool SubscribeTradeFeed(int handle, TradeData trade, TradeDataExt ext)
		{
			bool rate = ext.ExtTradeDataType == ExtTradeDataTypes.IncrementalSubscription && (ext.IncrementalSubscriptionData.SubscriptionFlags & ExchangeRateSubscription) != 0;
			lock (_exchangeRates)
			{
				if (trade.TradeState == TradeMsgStates.InstanceClosed && _exchangeRates.Remove(handle))
					return true;
				if (rate)
					_exchangeRates[handle] = new TradeData(trade);
			}
			if (trade.TradeState != TradeMsgStates.NewInstrument && trade.TradeState != TradeMsgStates.NewOrderInstrument)
				return false;
			lock (_tradeFeedFields)
				_tradeFeedFields[handle] = ext.ExtTradeDataType == ExtTradeDataTypes.IncrementalSubscription ? ext.IncrementalSubscriptionData.Fields : new ushort[0];
			PushTradeFeed(handle, trade);
			return rate;
		}

		/// <summary>The mid (3) of each exchange rate subscription: the rate between its two currencies from the FX spot prices.</summary>
		private void PushExchangeRates()
		{
			lock (_exchangeRates)
			{
				foreach (var rate in _exchangeRates)
					PushTradeFeed(rate.Key, rate.Value);
			}
		}

		private void PushTradeFeed(int handle, TradeData trade)
		{
			InstrumentData instrument = Data.FindInstrument(trade.Instrument);
			string from = trade.Instrument.Length == 6 ? trade.Instrument.Substring(0, 3) : null, to = trade.Instrument.Length == 6 ? trade.Instrument.Substring(3) : null;
			bool rate;
			lock (_exchangeRates)
				rate = _exchangeRates.ContainsKey(handle) && (Data.FindInstrument(from + to) ?? Data.FindInstrument(to + from)) != null;
			ushort[] fields;
			lock (_tradeFeedFields)
				_tradeFeedFields.TryGetValue(handle, out fields);
			if ((instrument == null && !rate) || fields == null || fields.Length == 0)
				return;
			var block = new MsgStream();
			foreach (ushort field in fields)
			{
				double? value = rate ? (field == (ushort)TradeFeedField.Mid ? Data.Convert(1, from, to) : (double?)null) : FieldValue(instrument, field);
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
