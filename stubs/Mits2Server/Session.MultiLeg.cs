// Stand-in for the trading server: multi-leg orders (Trade2, 151). A multi-leg order is kept as one
// open order per leg, all carrying the order's link id; it is changed and cancelled as a whole
// (the stand-in does not fill it: its legs would have to fill together at the order's price).
using System.Collections.Generic;
using System.Linq;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		/// <summary>
		/// Trade2: u8 count, then count records of i16 length + TradeData: the order itself, then
		/// its legs (each made by the leg's own trade object). The reply is the order record alone
		/// with the new state, the error and the link id.
		/// </summary>
		private void HandleMultiLegTrade(int handle, MsgStream body)
		{
			var records = new List<TradeData>();
			for (int count = body.ReadByte(); records.Count < count; )
			{
				var record = new MsgStream();
				record.WriteByteArray(body.ReadStream(body.ReadShort()));
				record.Position = 0;
				var trade = new TradeData();
				var ext = new TradeDataExt();
				trade.FromStream(record, ref ext);
				records.Add(trade);
			}
			TradeData order = records[0];
			List<TradeData> legs = records.Skip(1).ToList();
			RejectReason error = OwnAccounts.Contains(order.Account) ? RejectReason.Accepted : RejectReason.IllegalAccount;
			switch (order.TradeState)
			{
				case TradeMsgStates.NewOrderInstrument:
					if (error == RejectReason.Accepted && legs.Any(l => Data.FindInstrument(l.Instrument) == null))
						error = RejectReason.IllegalInstrumentId;
					SendMultiLeg(handle, order, error == RejectReason.Accepted ? TradeMsgStates.PriceUpdate : TradeMsgStates.InvalidInstrument, error);
					break;

				case TradeMsgStates.RequestPlaceOrder:
					foreach (TradeData leg in legs.TakeWhile(l => error == RejectReason.Accepted))
						error = Check(leg, Data.FindInstrument(leg.Instrument), false);
					if (error == RejectReason.Accepted && (order.Amount <= 0 || legs.Count < 2 || double.IsNaN(order.Price)))
						error = RejectReason.IllegalAmount;
					if (error == RejectReason.Accepted)
					{
						order.LinkId = Data.NextId();
						foreach (TradeData leg in legs)
						{
							OrderData placed = NewOrder(leg, Data.FindInstrument(leg.Instrument));
							placed.LinkId = order.LinkId;
							Data.Place(placed);
						}
						KeepMultiLegOrder(order);
					}
					SendMultiLeg(handle, order, error == RejectReason.Accepted ? TradeMsgStates.OrderPlaced : TradeMsgStates.RequestPlaceRejected, error);
					break;

				case TradeMsgStates.RequestChangeOrder:
					List<OrderData> working = Data.OrdersOf(OwnAccounts).Where(o => o.LinkId == order.LinkId).ToList();
					// A leg's request names its option, not its order (the leg's trade object makes it as a new order).
					bool change = working.Count == legs.Count && legs.All(l => l.Amount > 0 && working.Any(o => o.Instrument.Symbol == l.Instrument))
						&& legs.All(l => Data.Change(working.First(o => o.Instrument.Symbol == l.Instrument).Id, l.Amount, OrderPrice(l), l.PlaceOrderType));
					if (change)
						KeepMultiLegOrder(order);
					SendMultiLeg(handle, order, change ? TradeMsgStates.OrderChanged : TradeMsgStates.RequestChangeRejected, change ? RejectReason.Accepted : RejectReason.OrderNotFound);
					break;

				case TradeMsgStates.RequestCancelOrder:
					List<OrderData> cancelled = Data.OrdersOf(OwnAccounts).Where(o => o.LinkId == order.LinkId).ToList();
					cancelled.ForEach(o => Data.Cancel(o.Id));
					SendMultiLeg(handle, order, cancelled.Count > 0 ? TradeMsgStates.OrderCanceled : TradeMsgStates.RequestCancelRejected, cancelled.Count > 0 ? RejectReason.Accepted : RejectReason.OrderNotFound);
					break;
			}
		}

		private void KeepMultiLegOrder(TradeData order)
		{
			Data.KeepMultiLegOrder(new OrderData { LinkId = order.LinkId, Account = order.Account, BuySell = order.BuySell, Amount = order.Amount, Price = order.Price });
		}

		private void SendMultiLeg(int handle, TradeData order, TradeMsgStates state, RejectReason error)
		{
			order.TradeState = state;
			order.ErrorCode = error;
			var record = new MsgStream();
			order.ToStream(record);
			var reply = new MsgStream();
			reply.WriteByte(1);
			reply.WriteShort((short)record.Length);
			reply.WriteByteArray(record.ToBytes());
			Send(MessageTypes.msgTrade2, handle, reply);
		}
	}
}
