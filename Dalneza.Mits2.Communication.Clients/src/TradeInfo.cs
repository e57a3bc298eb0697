/*
 * An immutable record of one trade, filled field by field from a TradeInfoBase in the constructor.
 * Every property has a private setter, so values cannot change after construction. The constructor
 * builds a new Instrument from the base's symbol and instrument type rather than copying one. It
 * also casts the base's CallPut value to PutCallType, so that numeric value must match the
 * PutCallType members. The DebuggerDisplay attribute shows the id, account, instrument and
 * execution time when the object is inspected in a debugger.
 */
using System;
using System.Diagnostics;

namespace Dalneza.Mits2.Communication.Clients
{
	[DebuggerDisplay("ID={Id}, A={AccountId}, I={Instrument}, T={ExecutionTime}")]
	public sealed class TradeInfo
	{
		public TradeInfoTypes Type { get; private set; }
		public TradeInfoEvent EventType { get; private set; }
		public Guid TransactionId { get; private set; }
		public int Id { get; private set; }
		public int UserId { get; private set; }
		public string AccountId { get; private set; }
		public Instrument Instrument { get; private set; }
		public int Decimals { get; private set; }
		public int SourceOrderId { get; private set; }
		public BuySellType BuySell { get; private set; }
		public double Amount { get; private set; }
		public double Price { get; private set; }
		public double TotalCost { get; private set; }
		public string Currency { get; private set; }
		public DateTime ValueDate { get; private set; }
		public DateTime ExecutionTime { get; private set; }
		public double SpotPrice { get; private set; }
		public double Swap { get; private set; }
		public DateTime ExpiryDate { get; private set; }
		public PutCallType PutCallType { get; private set; }
		public double StrikePrice { get; private set; }
		public double LowerBarrier { get; private set; }
		public double UpperBarrier { get; private set; }
		public OpenCloseType OpenClose { get; private set; }
		public TradeType TradeType { get; private set; }

		/// <summary>
		/// Passing a null info throws a NullReferenceException on the first property read, before
		/// any field is set.
		/// </summary>
		public TradeInfo(TradeInfoBase info)
		{
			Type = info.Type;
			EventType = info.EventType;
			TransactionId = info.TransactionId;
			Id = info.Id;
			SourceOrderId = info.SourceOrderId;
			UserId = info.UserId;
			AccountId = info.AccountId;
			Instrument = new Instrument(info.Symbol, info.InstrumentType, true);
			Decimals = info.Decimals;
			BuySell = info.BuySell;
			Amount = info.Amount;
			Price = info.Price;
			TotalCost = info.TotalCost;
			Currency = info.Currency;
			ValueDate = info.ValueDate;
			ExecutionTime = info.ExecutionTime;
			SpotPrice = info.SpotPrice;
			Swap = info.Swap;
			ExpiryDate = info.ExpiryDate;
			// The cast never checks its value, so a number with no matching PutCallType member is
			// stored as it is.
			PutCallType = (PutCallType)info.CallPut;
			StrikePrice = info.StrikePrice;
			LowerBarrier = info.LowerBarrier;
			UpperBarrier = info.UpperBarrier;
			OpenClose = info.OpenClose;
			TradeType = info.TradeType;
		}
	}
}
