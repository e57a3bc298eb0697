/*
 * Holds trade records and the event that reports them. TradeInfoBase is a plain mutable set of
 * trade attributes. TradeInfoList is a ListBase of TradeInfo with the same frozen-copy AsReadOnly
 * pattern used elsewhere. TradeInfoUpdatedEventArgs copies and freezes the entries it is given,
 * and when it gets none it lazily creates an empty frozen list instead. That means Data never
 * returns null and can't be edited through the event.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    public sealed class TradeInfoBase
    {
        public TradeInfoBase()
        {
            // UserId and SourceOrderId start at -1 rather than 0. Every other property keeps its
            // type's default, so the strings start as null.
            UserId = -1;
            SourceOrderId = -1;
        }

        public TradeInfoTypes Type { get; set; }
        public TradeInfoEvent EventType { get; set; }
        public Guid TransactionId { get; set; }
        public int UserId { get; set; }
        public string AccountId { get; set; }
        public int Id { get; set; }
        public int SourceOrderId { get; set; }
        public InstrumentTypes InstrumentType { get; set; }
        public string Symbol { get; set; }
        public BuySellType BuySell { get; set; }
        public double Amount { get; set; }
        public double Price { get; set; }
        public int Decimals { get; set; }
        public double TotalCost { get; set; }
        public string Currency { get; set; }
        public DateTime ValueDate { get; set; }
        public DateTime ExecutionTime { get; set; }
        public double SpotPrice { get; set; }
        public double Swap { get; set; }
        public DateTime ExpiryDate { get; set; }
        public int CallPut { get; set; }
        public double StrikePrice { get; set; }
        public double LowerBarrier { get; set; }
        public double UpperBarrier { get; set; }
        public OpenCloseType OpenClose { get; set; }
        public TradeType TradeType { get; set; }
    }

    public class TradeInfoList : ListBase<TradeInfo>
    {
        public TradeInfoList()
        { }

        public TradeInfoList(IEnumerable<TradeInfo> source) : base(source)
        { }

        public TradeInfoList(Int32 capacity) : base(capacity)
        { }

        /// <summary>
        /// A frozen list returns itself. Otherwise the entries are copied into a new list, which is
        /// then frozen, and the original stays editable.
        /// </summary>
        public TradeInfoList AsReadOnly()
        {
            if (IsReadOnly)
                return this;

            var copy = new TradeInfoList(this);
            copy.MakeReadOnly();
            return copy;
        }
    }

    #region Events

    public class TradeInfoUpdatedEventArgs : EventArgs
    {
        private TradeInfoList _newEntries;
        private readonly bool _clearCachedData;
        private readonly bool _isUpdate;

        public TradeInfoUpdatedEventArgs()
        { }

        /// <summary>
        /// A null entries argument leaves the list unset until Data is first read. By default
        /// ClearCachedData is false and IsUpdate is true. The parameterless constructor leaves both
        /// flags false.
        /// </summary>
        public TradeInfoUpdatedEventArgs(IEnumerable<TradeInfo> entries, bool clearCachedEntries = false, bool isUpdate = true)
        {
            if (entries != null)
            {
                _newEntries = new TradeInfoList(entries);
                _newEntries.MakeReadOnly();
            }

            _clearCachedData = clearCachedEntries;
            _isUpdate = isUpdate;
        }

        /// <summary>
        /// Creates and freezes an empty list on first access when no entries were given, so callers
        /// always get a non-null, read-only list.
        /// </summary>
        public TradeInfoList Data
        {
            get
            {
                if (_newEntries == null)
                {
                    _newEntries = new TradeInfoList();
                    _newEntries.MakeReadOnly();
                }
                return _newEntries;
            }
        }

        public bool ClearCachedData { get { return _clearCachedData; } }
        public bool IsUpdate { get { return _isUpdate; } }
    }

    #endregion
}
