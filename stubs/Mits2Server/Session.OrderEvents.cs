// Stand-in for the trading server: the open-orders server event. When an order of one of the user's
// accounts is placed, changed or cancelled, the client gets ForceInfoExt (15) with <msg type="OO"/>,
// on which the client services' Connection refreshes the client's open orders list; and the open-orders rows name
// the orders related to each (an if-done master its take profit and stop loss).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		private const int ServerEvent = (int)NotificationMessageTypes.ServerEvent;   // XmlBlobMessage

		/// <summary>Hooks this session to order changes of its accounts (from ListenOnce).</summary>
		private void ListenOrders()
		{
			Action<string> changed = account =>
			{
				if (OwnAccounts.Contains(account))
					PushOrdersEvent(account);
			};
			Data.OrdersChanged += changed;
			_onClose += () => Data.OrdersChanged -= changed;
		}

		/// <summary>ForceInfoExt (15, handle 0): i32 type, i32 id, i32 user, i32 client, i32 order, ustr account, ustr time, ustr text.</summary>
		private void PushOrdersEvent(string account)
		{
			var body = new MsgStream();
			body.WriteInt(ServerEvent);
			body.WriteInt(0);
			body.WriteInt(User.UserId);
			body.WriteInt(User.ClientId);
			body.WriteInt(0);
			body.WriteUnicodeString(account);
			body.WriteUnicodeString(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
			body.WriteUnicodeString("<msg type=\"OO\"/>");
			Send(MessageTypes.msgForceInfoExt, 0, body);
		}

		/// <summary>
		/// The relation and related order ids of an open-order row. An order that if-done orders wait on is
		/// their master (IfDoneOco, as the client's trade logic places one) and names its take profit (the
		/// limit) first and its stop loss second, where the trade logic's OrderTradeLogic.ExpectedOrderId looks for them;
		/// any other order names the order it was placed against, or the OCO partner placed against it.
		/// </summary>
		private static Tuple<OpenOrderRelation, int, int> Related(OrderData order, List<OrderData> orders)
		{
			List<OrderData> waiting = orders.Where(o => o.RelatedOrderId == order.Id && (o.Relation == OpenOrderRelation.IfDoneSlave || o.Relation == OpenOrderRelation.IfDoneLimit)).ToList();
			Func<bool, int> slave = limit => waiting.Where(o => (o.OrderType == OrderType.Limit) == limit).Select(o => o.Id).FirstOrDefault();
			if (waiting.Count > 0)
				return Tuple.Create(OpenOrderRelation.IfDoneOco, slave(true), slave(false));
			return Tuple.Create(order.Relation, order.RelatedOrderId != 0 ? order.RelatedOrderId : orders.Where(o => o.RelatedOrderId == order.Id).Select(o => o.Id).FirstOrDefault(), 0);
		}
	}
}
