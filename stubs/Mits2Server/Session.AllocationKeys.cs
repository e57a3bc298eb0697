// Stand-in for the trading server: allocation keys (msgTradeAllocation, 84), from the AllocationKey
// rows of the data file. A key's positions are the open forex positions of the accounts it
// allocates to; a trade on the key closes those positions, each in its own account.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		private const byte AllocationKeyList = 1, AllocationRuleList = 2, AllocationDeleteKey = 3, AllocationPositions = 4;   // the client services' TradeAllocationSubFunc
		private readonly List<int> _deletedAllocationKeys = new List<int>();

		/// <summary>Requests: u8 sub function, i32 clientId, then u8 one chunk (lists) or i32 key id (positions, delete).</summary>
		private void HandleTradeAllocation(int handle, MsgStream body)
		{
			byte function = body.ReadByte();
			body.ReadInt();
			var reply = new MsgStream();
			reply.WriteByte(function);
			reply.WriteInt(User.ClientId);
			switch (function)
			{
				case AllocationKeyList:
					var keys = new AdoTable("KeysSettingsID", 0, "SetName", "", "BrokerAccountID", "", "Units", 0L, "Status", 0, "HasRemaining", false);
					foreach (XElement key in AllocationKeys())
						keys.Add("KeysSettingsID", (int)key.Attribute("KeysSettingsID"), "SetName", (string)key.Attribute("SetName"), "BrokerAccountID", (string)key.Attribute("BrokerAccountID"),
							"Units", (long)key.Attribute("Units"), "Status", (int)key.Attribute("Status"), "HasRemaining", false);
					reply.WriteBoolean(true);   // no table name
					keys.WriteTo(reply);
					break;
				case AllocationRuleList:
					reply.WriteBoolean(true);
					new AdoTable("RuleID", 0, "KeysSettingsID", 0, "BrokerAccountID", "", "InstrumentType", 0, "Uic", 0, "AmountCondition", 0, "Amount", 0.0).WriteTo(reply);
					break;
				case AllocationPositions:
					int keyId = body.ReadInt();
					var table = new AdoTable("NetPositionID", "", "OrderID", 0, "AccountID", "", "ClientId", 0, "Instrument", "", "InstrumentType", 0,
						"ContractType", "", "BuySell", "", "Amount", 0.0, "OpenPrice", 0.0, "ExecutionTime", System.DateTime.MinValue, "ValueDate", System.DateTime.MinValue);
					foreach (PositionData p in AllocatedPositions(keyId))
						table.Add("NetPositionID", NetPositionId(p), "OrderID", p.Id, "AccountID", p.Account, "ClientId", User.ClientId, "Instrument", p.Instrument.Symbol, "InstrumentType", (int)p.Type,
							"ContractType", ((int)p.Type).ToString(), "BuySell", p.BuySell == BuySellType.Buy ? "Buy" : "Sell", "Amount", p.SignedAmount, "OpenPrice", p.OpenPrice,
							"ExecutionTime", p.Opened, "ValueDate", p.Opened.Date);
					reply.WriteInt(keyId);
					table.WriteTo(reply);
					break;
				case AllocationDeleteKey:
					lock (_deletedAllocationKeys)
						_deletedAllocationKeys.Add(body.ReadInt());
					reply.WriteByte(0);
					break;
				default:
					return;
			}
			Send(MessageTypes.msgTradeAllocation, handle, reply);
		}

		private IEnumerable<XElement> AllocationKeys()
		{
			lock (_deletedAllocationKeys)
				return Data.Root.Elements("AllocationKey").Where(k => (int)k.Attribute("ClientID") == User.ClientId && !_deletedAllocationKeys.Contains((int)k.Attribute("KeysSettingsID"))).ToList();
		}

		private List<PositionData> AllocatedPositions(int keyId)
		{
			XElement key = Data.Root.Elements("AllocationKey").FirstOrDefault(k => (int)k.Attribute("ClientID") == User.ClientId && (int)k.Attribute("KeysSettingsID") == keyId);
			if (key == null)
				return new List<PositionData>();
			return Data.PositionsOf(((string)key.Attribute("Accounts")).Split(' ')).Where(p => (p.Type & InstrumentTypes.ForexAll) != 0).ToList();
		}

		/// <summary>
		/// A trade or order on an allocation key closes the key's positions in the instrument whose side is the
		/// trade's opposite at market, each by an order in the position's account; the reply (executed or placed)
		/// carries the last of them.
		/// </summary>
		private bool ExecuteAllocated(int handle, TradeData trade, InstrumentData instrument, TradeMsgStates done, TradeMsgStates rejected)
		{
			if (trade.AllocationKeyId <= 0 || instrument == null)
				return false;
			List<PositionData> positions = AllocatedPositions(trade.AllocationKeyId).Where(p => p.Instrument == instrument && p.BuySell != trade.BuySell).ToList();
			if (positions.Count == 0)
			{
				SendTrade(handle, trade, rejected, RejectReason.CloseAllAlreadyClosed);
				return true;
			}
			foreach (PositionData position in positions)
			{
				OrderData close = NewOrder(trade, instrument);
				close.Account = position.Account;
				close.Amount = position.Amount;
				close.ClosePositionId = position.Id;
				trade.OrderId = close.Id;
				trade.Price = Data.Execute(close).OpenPrice;
			}
			SendTrade(handle, trade, done, RejectReason.Accepted);
			return true;
		}
	}
}
