// Stand-in for the trading server: the margin of a multi-leg order (CheckMarginReqMultiLegOrder, 152),
// the legs' margins summed as CheckMarginRequirement takes each instrument's.
using System;
using System.Linq;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		/// <summary>TypeEquity of the client services' MarginInfoType: the margin of equity (stock option) legs.</summary>
		private const int MarginTypeEquity = 0x0004;

		/// <summary>
		/// Request (the client services' MarginInfo): i16 length, i32 session id, i32 clientId, ustr account, u8 buy/sell,
		/// f64 amount, bid, ask, i32 link id, i16 leg count; per leg i16 length, i32 type, ustr symbol,
		/// u8 buy/sell, f64 amount, contract data; then u8 count, i32 keys. Reply as CheckMarginRequirement:
		/// i32 session id, i32 error, u8 count, i32 keys, f64 values, i32 ask error, i32 bid error, ustr
		/// currency. TypeEquity is each leg's value (amount x price) times its margin rate, summed in the
		/// client's base currency; other keys (override actions) are 0.
		/// </summary>
		private void SendMultiLegMargin(int handle, MsgStream body)
		{
			body.ReadShort();
			int requestId = body.ReadInt();
			body.ReadInt();
			string account = body.ReadUnicodeString();
			body.SkipBytes(1 + 3 * 8 + 4);
			int legs = body.ReadShort();
			string currency = (string)Data.Clients.First(c => (int)c.Attribute("ClientID") == User.ClientId).Attribute("DefaultBaseCurrency");
			double margin = 0;
			RejectReason error = OwnAccounts.Contains(account) ? RejectReason.Accepted : RejectReason.IllegalAccount;
			for (int i = 0; i < legs; i++)
			{
				int start = body.Position;
				int length = body.ReadShort();
				body.ReadInt();
				InstrumentData instrument = Data.FindInstrument(body.ReadUnicodeString());
				body.ReadByte();
				double amount = body.ReadDouble();
				body.Position = start + length;
				if (instrument == null)
					error = RejectReason.IllegalInstrumentId;
				else
					margin += Data.Margin(instrument, amount, currency);
			}
			var keys = new int[body.ReadByte()];
			body.ReadIntArray(keys, keys.Length);

			var reply = new MsgStream();
			reply.WriteInt(requestId);
			reply.WriteInt((int)error);
			if (error == RejectReason.Accepted)
			{
				reply.WriteByte((byte)keys.Length);
				foreach (int key in keys)
					reply.WriteInt(key);
				foreach (int key in keys)
					reply.WriteDouble(key == MarginTypeEquity ? margin : 0);
				reply.WriteInt(0);
				reply.WriteInt(0);
				reply.WriteUnicodeString(currency);
			}
			Send(MessageTypes.msgCheckMarginReqMultiLegOrder, handle, reply);
		}
	}
}
