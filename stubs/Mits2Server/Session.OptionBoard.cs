// Stand-in for the trading server: the FX options board (OptionBoard, 110). A layout is a grid of
// expiries (a week to six months from today) by strikes around the spot; every cell is a call or
// put contract priced by Garman-Kohlhagen (no interest) from the spot and the cross's
// OptionVolatility, quoted as a fraction of the base amount. Mid and contract prices follow the
// price walk.
using System;
using System.Collections.Generic;
using System.Linq;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.ForexOptionsBoard;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		// The client services' OptionBoardSubFunc
		private const byte BoardActivate = 1, BoardSchema = 2, BoardDeactivate = 3, BoardChangeWindow = 4, BoardSubscribe = 5,
			BoardPrices = 6, BoardMidPrice = 7, BoardUnsubscribe = 9, BoardClose = 12;
		private const int BoardStrikes = 11, BoardPut = 2;   // strategy 1 = call, 2 = put (the client services' MapStrategyTypeToServerSideValues)
		private static readonly int[] s_boardExpiryDays = { 7, 14, 30, 61, 91, 182 };

		private sealed class BoardLayout
		{
			public int Handle, Id, Strategy, Version;
			public InstrumentData Instrument;
			public DateTime[] Expiries;
			public double[] Strikes;
		}

		private sealed class BoardData
		{
			public int Handle, Id, First, Last, FirstStrike, LastStrike;
			public BoardLayout Layout;
			public BoardField[] Fields;
		}

		private readonly List<BoardLayout> _boardLayouts = new List<BoardLayout>();
		private readonly List<BoardData> _boardData = new List<BoardData>();
		private int _boardVersion;
		private bool _boardListening;

		private void HandleOptionBoard(int handle, MsgStream body)
		{
			byte function = body.ReadByte();
			lock (_boardLayouts)
			{
				switch (function)
				{
					case BoardActivate:
						ActivateBoardLayout(handle, body.ReadInt(), body.ReadUnicodeString(), body.ReadInt());
						break;
					case BoardDeactivate:
						bool allLayouts = body.ReadByte() == 1;
						int layoutId = allLayouts ? 0 : body.ReadInt();
						_boardLayouts.RemoveAll(l => l.Handle == handle && (allLayouts || l.Id == layoutId));
						break;
					case BoardSubscribe:
						SubscribeBoardData(handle, body);
						break;
					case BoardChangeWindow:
						BoardData data = _boardData.Find(d => d.Handle == handle && d.Id == body.ReadInt());
						if (data != null)
						{
							ReadBoardWindow(data, body);
							SendBoardPrices(data);
						}
						break;
					case BoardUnsubscribe:
						bool allData = body.ReadByte() == 1;
						int dataId = allData ? 0 : body.ReadInt();
						_boardData.RemoveAll(d => d.Handle == handle && (allData || d.Id == dataId));
						break;
					case BoardClose:
						_boardLayouts.RemoveAll(l => l.Handle == handle);
						_boardData.RemoveAll(d => d.Handle == handle);
						break;
				}
			}
		}

		/// <summary>
		/// SchemaUpdate: i32 id, i32 error, i32 previous version, i32 version, f64 contract size, i32 2 dimensions
		/// [i32 type, i32 count, i32 8, f64 values], u16 contracts [i32 id, i32 expiry index, i32 strike index],
		/// u8 fields; then the spot mid (MidPriceUpdate: i32 id, f64 mid).
		/// </summary>
		private void ActivateBoardLayout(int handle, int id, string symbol, int strategy)
		{
			InstrumentData instrument = Data.FindInstrument(symbol);
			var reply = new MsgStream();
			reply.WriteByte(BoardSchema);
			reply.WriteInt(id);
			if (instrument == null || instrument.Record.Element("OptionVolatility") == null || strategy > BoardPut)
			{
				reply.WriteInt((int)(instrument == null ? BoardSubscriptionError.InvalidSchema : BoardSubscriptionError.InvalidStrategy));
				reply.WriteInt(0);
				reply.WriteInt(0);
				reply.WriteDouble(0);
				reply.WriteInt(0);
				Send(MessageTypes.msgOptionBoard, handle, reply);
				return;
			}

			double step = Math.Round(instrument.Price * 0.005, instrument.Decimals - 2);
			double centre = Math.Round(instrument.Price / step) * step;
			var layout = new BoardLayout
			{
				Handle = handle, Id = id, Strategy = strategy, Version = ++_boardVersion, Instrument = instrument,
				Expiries = s_boardExpiryDays.Select(d => BusinessDay(DateTime.Today.AddDays(d))).ToArray(),
				Strikes = Enumerable.Range(0, BoardStrikes).Select(k => Math.Round(centre + (k - BoardStrikes / 2) * step, instrument.Decimals)).ToArray(),
			};
			_boardLayouts.RemoveAll(l => l.Handle == handle && l.Id == id);
			_boardLayouts.Add(layout);

			reply.WriteInt((int)BoardSubscriptionError.None);
			reply.WriteInt(0);
			reply.WriteInt(layout.Version);
			reply.WriteDouble(100 * (double)instrument.Record.Element("LotSize"));
			reply.WriteInt(2);
			reply.WriteInt((int)BoardDimension.Expiry);
			reply.WriteInt(layout.Expiries.Length);
			reply.WriteInt(8);
			foreach (DateTime expiry in layout.Expiries)
				reply.WriteDouble(expiry.ToOADate());
			reply.WriteInt((int)BoardDimension.Strike);
			reply.WriteInt(layout.Strikes.Length);
			reply.WriteInt(8);
			foreach (double strike in layout.Strikes)
				reply.WriteDouble(strike);
			reply.WriteUShort((ushort)(layout.Expiries.Length * layout.Strikes.Length));
			for (int e = 0; e < layout.Expiries.Length; e++)
			{
				for (int s = 0; s < layout.Strikes.Length; s++)
				{
					reply.WriteInt(BoardContractId(e, s));
					reply.WriteInt(e);
					reply.WriteInt(s);
				}
			}
			var fields = new[] { BoardField.Bid, BoardField.Ask, BoardField.PriceType, BoardField.Delta, BoardField.VolatilityMid };
			reply.WriteByte((byte)fields.Length);
			foreach (BoardField field in fields)
				reply.WriteByte((byte)field);
			Send(MessageTypes.msgOptionBoard, handle, reply);
			SendBoardMid(layout);

			if (!_boardListening)
			{
				_boardListening = true;
				Data.OnPricesMoved(this, PushOptionBoards);
			}
		}

		private static int BoardContractId(int expiry, int strike)
		{
			return 1000 * (expiry + 1) + strike;
		}

		private static DateTime BusinessDay(DateTime day)
		{
			return day.DayOfWeek == DayOfWeek.Saturday ? day.AddDays(2) : day.DayOfWeek == DayOfWeek.Sunday ? day.AddDays(1) : day;
		}

		private void SendBoardMid(BoardLayout layout)
		{
			var mid = new MsgStream();
			mid.WriteByte(BoardMidPrice);
			mid.WriteInt(layout.Id);
			mid.WriteDouble(layout.Instrument.Price);
			Send(MessageTypes.msgOptionBoard, layout.Handle, mid);
		}

		/// <summary>Subscribe: i32 id, ustr symbol, i32 strategy, i32 layout version, f64 amount, ustr account, u16 x4 window, u16 n, u8 fields.</summary>
		private void SubscribeBoardData(int handle, MsgStream body)
		{
			var data = new BoardData { Handle = handle, Id = body.ReadInt() };
			string symbol = body.ReadUnicodeString();
			int strategy = body.ReadInt();
			int version = body.ReadInt();
			body.ReadDouble();
			body.ReadUnicodeString();
			ReadBoardWindow(data, body);
			data.Fields = Enumerable.Range(0, body.ReadUShort()).Select(i => (BoardField)body.ReadByte()).ToArray();
			data.Layout = _boardLayouts.Find(l => l.Handle == handle && l.Version == version && l.Instrument.Symbol == symbol && l.Strategy == strategy);
			if (data.Layout == null)
			{
				var failure = new MsgStream();
				failure.WriteByte(8);   // PriceUpdateFailure: i32 id, i32 error
				failure.WriteInt(data.Id);
				failure.WriteInt((int)BoardSubscriptionError.InvalidVersion);
				Send(MessageTypes.msgOptionBoard, handle, failure);
				return;
			}
			_boardData.RemoveAll(d => d.Handle == handle && d.Id == data.Id);
			_boardData.Add(data);
			SendBoardPrices(data);
		}

		private static void ReadBoardWindow(BoardData data, MsgStream body)
		{
			data.First = body.ReadUShort();
			data.Last = body.ReadUShort();
			data.FirstStrike = body.ReadUShort();
			data.LastStrike = body.ReadUShort();
		}

		private void PushOptionBoards()
		{
			lock (_boardLayouts)
			{
				foreach (BoardLayout layout in _boardLayouts)
					SendBoardMid(layout);
				foreach (BoardData data in _boardData)
					SendBoardPrices(data);
			}
		}

		/// <summary>
		/// PriceUpdateFull: i32 id, f64 mid, u8 data type, u16 n [u8 field, u8 packing 8 = double], u16 contracts
		/// [i32 id, f64 per field], the contracts of the window only.
		/// </summary>
		private void SendBoardPrices(BoardData data)
		{
			BoardLayout layout = data.Layout;
			double spot = layout.Instrument.Price;
			double volatility = (double)layout.Instrument.Record.Element("OptionVolatility");
			var cells = new List<int[]>();
			for (int e = data.First; e <= Math.Min(data.Last, layout.Expiries.Length - 1); e++)
				for (int s = data.FirstStrike; s <= Math.Min(data.LastStrike, layout.Strikes.Length - 1); s++)
					cells.Add(new[] { e, s });

			var reply = new MsgStream();
			reply.WriteByte(BoardPrices);
			reply.WriteInt(data.Id);
			reply.WriteDouble(spot);
			reply.WriteByte(0);
			reply.WriteUShort((ushort)data.Fields.Length);
			foreach (BoardField field in data.Fields)
			{
				reply.WriteByte((byte)field);
				reply.WriteByte((byte)PackSizeType.Double);
			}
			reply.WriteUShort((ushort)cells.Count);
			foreach (int[] cell in cells)
			{
				double years = Math.Max(1, (layout.Expiries[cell[0]] - DateTime.Today).TotalDays) / 365;
				double delta;
				double premium = GarmanKohlhagen(layout.Strategy == BoardPut, spot, layout.Strikes[cell[1]], volatility, years, out delta) / spot;
				reply.WriteInt(BoardContractId(cell[0], cell[1]));
				foreach (BoardField field in data.Fields)
				{
					double value = field == BoardField.Bid ? premium * 0.98 : field == BoardField.Ask ? premium * 1.02
						: field == BoardField.PriceType ? (double)PriceType.Tradable : field == BoardField.Delta ? delta
						: field == BoardField.VolatilityMid ? 100 * volatility : double.NaN;
					reply.WriteDouble(Math.Round(value, 6));
				}
			}
			Send(MessageTypes.msgOptionBoard, data.Handle, reply);
		}

		/// <summary>Option value in the quote currency per unit of the base (no interest in either currency).</summary>
		private static double GarmanKohlhagen(bool put, double spot, double strike, double volatility, double years, out double delta)
		{
			double spread = volatility * Math.Sqrt(years);
			double d1 = (Math.Log(spot / strike) + spread * spread / 2) / spread;
			double d2 = d1 - spread;
			delta = put ? NormalCdf(d1) - 1 : NormalCdf(d1);
			return put ? strike * NormalCdf(-d2) - spot * NormalCdf(-d1) : spot * NormalCdf(d1) - strike * NormalCdf(d2);
		}

		/// <summary>Standard normal distribution (Abramowitz and Stegun 26.2.17).</summary>
		private static double NormalCdf(double x)
		{
			double t = 1 / (1 + 0.2316419 * Math.Abs(x));
			double tail = Math.Exp(-x * x / 2) / Math.Sqrt(2 * Math.PI)
				* t * (0.319381530 + t * (-0.356563782 + t * (1.781477937 + t * (-1.821255978 + t * 1.330274429))));
			return x >= 0 ? 1 - tail : tail;
		}
	}
}
