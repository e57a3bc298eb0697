// Stand-in for the trading server: clients (21), accounts (22), calculation entities (144) and
// balance (146), from the data file and the positions the server keeps.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		private const int EntityClient = 1, EntityAccount = 3;   // ClientInformation.CalculationEntityType

		private void HandleLoggedIn(MessageTypes type, int handle, MsgStream body)
		{
			switch (type)
			{
				case MessageTypes.msgTradableInstruments:
					SendTradableBitmasks(true, false);
					break;
				case MessageTypes.msgContractOptionInstruments:
					byte subType = body.ReadByte();
					if (subType == OptionRootTradable)
						SendTradableBitmasks(false, true);
					else
						SendOptionSeries(handle, subType, body.ReadInt());
					break;
				case MessageTypes.msgClientData:
					SendClients(handle, body.ReadInt());
					break;
				case MessageTypes.msgAccountList:
					SendAccounts(handle, body.ReadInt());
					break;
				case MessageTypes.msgClientCalculationEntityList:
					SendCalculationEntities(handle, body.ReadInt());
					break;
				case MessageTypes.msgAccountData2:
					SendBalance(handle, body.ReadInt(), body.ReadUnicodeString());
					break;
				default:
					HandleTrading(type, handle, body);
					break;
			}
		}

		private bool IsOwnClient(int clientId)
		{
			return clientId == User.ClientId;
		}

		/// <summary>ClientData: i32 clientId, u8 one chunk, table ClientData, bool more data.</summary>
		private void SendClients(int handle, int clientId)
		{
			var table = new AdoTable();
			foreach (XElement client in Data.Clients.Where(c => IsOwnClient((int)c.Attribute("ClientID"))))
				table.Add(client);
			var reply = new MsgStream();
			reply.WriteInt(clientId);
			reply.WriteByte(1);
			table.WriteTo(reply);
			reply.WriteBoolean(false);
			Send(MessageTypes.msgClientData, handle, reply);
		}

		/// <summary>AccountList: i32 clientId (positive: one chunk), table AccountList.</summary>
		private void SendAccounts(int handle, int clientId)
		{
			var table = new AdoTable();
			foreach (XElement account in Data.AccountsOf(User.ClientId))
				table.Add(account, "ClientID", User.ClientId);
			var reply = new MsgStream();
			reply.WriteInt(User.ClientId);
			table.WriteTo(reply);
			Send(MessageTypes.msgAccountList, handle, reply);
		}

		/// <summary>
		/// ClientCalculationEntityList: i32 clientId, i16 spare, table AccountgroupList: the client
		/// as a whole (entity id "C" + client id) and each account (entity id = account id).
		/// </summary>
		private void SendCalculationEntities(int handle, int clientId)
		{
			var table = new AdoTable();
			table.Add("EntityType", EntityClient, "CalculationEntity", "C" + User.ClientId, "AccountId", "", "GroupId", 0);
			foreach (XElement account in Data.AccountsOf(User.ClientId))
				table.Add("EntityType", EntityAccount, "CalculationEntity", (string)account.Attribute("AccountID"), "AccountId", (string)account.Attribute("AccountID"), "GroupId", 0);
			var reply = new MsgStream();
			reply.WriteInt(User.ClientId);
			reply.WriteShort(0);
			table.WriteTo(reply);
			Send(MessageTypes.msgClientCalculationEntityList, handle, reply);
		}

		/// <summary>
		/// AccountData2: i32 clientId, ustr entity id, u8 error (0 = none), then 15 doubles and the 4 optional ones computed
		/// from the entity's cash and its positions at current prices, in the first account's currency.
		/// </summary>
		private void SendBalance(int handle, int clientId, string entityId)
		{
			List<XElement> accounts = Data.AccountsOf(User.ClientId)
				.Where(a => entityId == "C" + User.ClientId || entityId == "" || (string)a.Attribute("AccountID") == entityId).ToList();
			var reply = new MsgStream();
			reply.WriteInt(clientId);
			reply.WriteUnicodeString(entityId);
			if (accounts.Count == 0)
			{
				reply.WriteByte(1);
				Send(MessageTypes.msgAccountData2, handle, reply);
				return;
			}

			string currency = (string)accounts[0].Attribute("BaseCurrency");
			ServerData.Balance b = Data.ComputeBalance(accounts.Select(a => (string)a.Attribute("AccountID")), currency);
			reply.WriteByte(0);
			double equity = b.Cash + b.ProfitLoss;
			foreach (double value in new[]
			{
				0.0,                        // collateral market value (every position is a margin position: its P/L counts, not its value)
				b.ProfitLoss,               // margin products P/L
				0.0,                        // cost to close positions
				b.Cash,                     // cash balance
				0.0,                        // transactions not booked
				0.0,                        // securities
				0.0,                        // maintenance collateral deduction
				b.Margin,                   // maintenance margin required
				b.Exposure,                 // net exposure
				equity > 0 ? 100 * b.Margin / equity : 0.0,   // maintenance margin utilisation (%)
				1.0,                        // margin trading allowed
				equity - b.Margin,          // maintenance net free balance
				equity,                     // maintenance net equity for margin
				0.0,                        // not used
				0.0,                        // maintenance intraday margin discount
				b.ProfitLoss,               // margin products P/L of open positions
				0.0,                        // margin products P/L of closed positions
				0.0,                        // market value of option positions
				0.0,                        // collateral market value
			})
			{
				reply.WriteDouble(value);
			}
			Send(MessageTypes.msgAccountData2, handle, reply);
		}
	}
}
