// Stand-in for the trading server: the trade blotter subscription (38). The trades are the fills
// ServerData keeps (each fill opens a position): a subscriber gets those of its own accounts
// executed in the days it asks for, then every new fill as it happens.
using System;
using System.Collections.Generic;
using System.Linq;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		// TradeInfoSupport.TbSubscrSubFunc
		private const byte BlotterUnsubscribe = 2, BlotterUpdate = 4, BlotterSubscribe = 7, BlotterSnapshot = 8, BlotterRequestMore = 9, BlotterMoreData = 10;
		private const int TradeEntity = (int)TradeInfoTypes.Trades, NewEvent = (int)TradeInfoEvent.New;

		private int _blotterMask;           // 0 while not subscribed
		private DateTime _blotterFrom;      // the oldest execution time sent so far (UTC)
		private bool _blotterListening;

		/// <summary>u8 sub function; SubscribeBulk: i32 type mask, i32 days back, i32 max rows; RequestMoreDataBulk: i32 days back, i32 max rows.</summary>
		private void HandleBlotter(MsgStream body)
		{
			switch (body.ReadByte())
			{
				case BlotterSubscribe:
					_blotterMask = body.ReadInt();
					_blotterFrom = FromDaysBack(body.ReadInt());
					ListenForBlotterFills();
					SendBlotterRows(BlotterSnapshot, BlotterTrades(_blotterFrom, DateTime.MaxValue, body.ReadInt()));
					break;
				case BlotterRequestMore:
					DateTime from = FromDaysBack(body.ReadInt());
					List<PositionData> older = BlotterTrades(from, _blotterFrom, body.ReadInt());
					_blotterFrom = from;
					SendBlotterRows(BlotterMoreData, older);
					break;
				case BlotterUnsubscribe:
					_blotterMask = 0;
					break;
			}
		}

		/// <summary>The first day of a days-back count as the client counts it: 1 is today (UTC).</summary>
		private static DateTime FromDaysBack(int daysBack)
		{
			return DateTime.UtcNow.Date.AddDays(1 - daysBack);
		}

		/// <summary>The own accounts' fills executed from (inclusive) to (exclusive), the newest max of them.</summary>
		private List<PositionData> BlotterTrades(DateTime from, DateTime to, int max)
		{
			if ((_blotterMask & TradeEntity) == 0)
				return new List<PositionData>();
			return Data.PositionsOf(OwnAccounts).Where(p => p.Opened.ToUniversalTime() >= from && p.Opened.ToUniversalTime() < to)
				.OrderByDescending(p => p.Opened).Take(max > 0 ? max : int.MaxValue).OrderBy(p => p.Opened).ToList();
		}

		private void ListenForBlotterFills()
		{
			if (_blotterListening)
				return;
			_blotterListening = true;
			Action<OrderData, PositionData> filled = (order, position) =>
			{
				if ((_blotterMask & TradeEntity) != 0 && OwnAccounts.Contains(position.Account))
					SendBlotterRows(BlotterUpdate, new List<PositionData> { position });
			};
			Data.Filled += filled;
			_onClose += () => Data.Filled -= filled;
		}

		/// <summary>
		/// TradeBlotterSubscr (38, handle 0): u8 sub function; a snapshot first names its columns (i16 count;
		/// astr name, i16 ADO type, i16 size, i32 attributes); then i16 row count and the rows; a snapshot
		/// with rows and a more-data reply end with bool "all data sent".
		/// </summary>
		private void SendBlotterRows(byte subFunction, List<PositionData> trades)
		{
			var message = new MsgStream();
			message.WriteByte(subFunction);
			if (subFunction == BlotterSnapshot)
			{
				var columns = new[]
				{
					"EntityType", "EntityEvent", "UserID", "AccountID", "EntityID", "SourceOrderId", "TransactionId", "InstrumentType",
					"Symbol", "BuySell", "Amount", "Price", "Decimals", "Currency", "ValueDate", "ExecutionTime",
				};
				message.WriteShort((short)columns.Length);
				foreach (string column in columns)
				{
					message.WriteANSIString(column);
					AdoDataTypes type = BlotterColumnType(column);
					message.WriteShort((short)type);
					message.WriteShort(type == AdoDataTypes.Integer ? (short)4 : type == AdoDataTypes.GUID ? (short)16 : type == AdoDataTypes.VarChar ? (short)-1 : (short)8);
					message.WriteInt((int)AdoFieldAttributes.None);
				}
			}
			message.WriteShort((short)trades.Count);
			foreach (PositionData trade in trades)
			{
				message.WriteInt(TradeEntity);
				message.WriteInt(NewEvent);
				message.WriteInt(User.UserId);
				message.WriteANSIString(trade.Account);
				message.WriteInt(trade.Id);
				message.WriteInt(trade.OrderId);
				message.WriteByteArray(new Guid(trade.Id, 0, 0, new byte[8]).ToByteArray());
				message.WriteInt((int)trade.Type);
				message.WriteANSIString(trade.Instrument.Symbol);
				message.WriteInt((int)trade.BuySell);
				message.WriteDouble(trade.Amount);
				message.WriteDouble(trade.OpenPrice);
				message.WriteInt(trade.Instrument.Decimals);
				message.WriteANSIString(trade.Instrument.Currency);
				message.WriteDateTime(trade.Opened.Date);
				message.WriteDateTime(trade.Opened.ToUniversalTime());
			}
			if (subFunction == BlotterMoreData || (subFunction == BlotterSnapshot && trades.Count > 0))
				message.WriteBoolean(true);
			Send(MessageTypes.msgTradeBlotterSubscr, 0, message);
		}

		private static AdoDataTypes BlotterColumnType(string column)
		{
			switch (column)
			{
				case "AccountID":
				case "Symbol":
				case "Currency":
					return AdoDataTypes.VarChar;
				case "TransactionId":
					return AdoDataTypes.GUID;
				case "Amount":
				case "Price":
					return AdoDataTypes.Double;
				case "ValueDate":
				case "ExecutionTime":
					return AdoDataTypes.Date;
				default:
					return AdoDataTypes.Integer;
			}
		}
	}
}
