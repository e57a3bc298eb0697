/*
 * Keeps a per-connection cache of margin requests, each identified by its request parameters and
 * by a numeric Id that is sent to the server as the session id. A refresh call finds or creates
 * the matching cache element, subscribes the caller's handler to it, and sends a request unless
 * one is already outstanding. TreatMessage matches each reply to an element by session id, stores
 * the error codes, currency and values on it, and raises that element's handlers. The Get methods
 * only read what an earlier reply stored. UnsubscribeAll, InvalidateCachedData and Dispose remove
 * handlers or drop the cache.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Dalneza.Mits2.Communication.Clients.Internal;
    using Dalneza.FrontEnd.Utils;

    [DebuggerDisplay("Instrument={Instrument}, Account={Account}")]
    internal class MarginInfo : ConnectionSubObject, IMarginInfo
    {
        /// <summary>
        /// Stays null until the first refresh creates it, and CleanUpCache sets it back to null.
        /// While it is null, lookups return null.
        /// </summary>
        private List<CacheElement> _marginInfos;

        public MarginInfo(IConnectionInternal connection)
            : base(connection)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CleanUpCache();
            }

            base.Dispose(disposing);
        }

        public bool UnsubscribeAll(object sender)
        {
            // A disposed object or an empty cache counts as success, and nothing is changed.
            if (IsDisposed)
            {
                return true;
            }

            CheckThread();
            if (_marginInfos == null)
            {
                return true;
            }

            foreach (CacheElement e in _marginInfos)
            {
                UnsubscribeSenderFromCacheElement(e, sender);
            }

            // Elements left with no handler at all are dropped from the cache, so a later refresh
            // with the same parameters creates a new element with a new Id.
            RemoveUnusedCacheElements(_marginInfos);
            return true;
        }

        public bool RefreshMarginInformation(int clientId, string account, Instrument instrument, ContractParameters contract,
                                          BuySellType buySell, double amount, double bidPrice, double askPrice, EventHandler<MarginInfoEventArgs> handler, OpenCloseType openCloseType = OpenCloseType.NotSet, bool marketPrices = true)
        {
            var cid = new CacheInputData(clientId, account, instrument, contract, buySell, amount, bidPrice, askPrice, openCloseType, marketPrices);
            // The three common keys are always requested. A Buy adds the buy pair and a Sell adds
            // the sell pair, giving 5 keys each. Any other side value adds both pairs, giving 7
            // keys.
            var keys = new List<MarginInfoType> { MarginInfoType.TypeSecurityMargin, MarginInfoType.TypeCfdMargin, MarginInfoType.TypeEquity };
            if (buySell != BuySellType.Buy)
            {
                keys.AddRange(new[] { MarginInfoType.TypeSellOverrideDiff, MarginInfoType.TypeSellOverrideMarkPrice });
            }

            if (buySell != BuySellType.Sell)
            {
                keys.AddRange(new[] { MarginInfoType.TypeBuyOverrideDiff, MarginInfoType.TypeBuyOverrideMarkPrice });
            }

            return InternalRefreshMarginInformation(cid, handler, keys.ToArray());
        }

        public MarginInfoDataList GetMarginInfo(int clientId, string account, Instrument instrument, ContractParameters contract,
                                             BuySellType buySell, double amount, double bidPrice, double askPrice, OpenCloseType openCloseType, bool marketPrices, out int errorBid, out int errorAsk, out string currency)
        {
            CacheInputData cid = new CacheInputData(clientId, account, instrument, contract, buySell, amount, bidPrice, askPrice, openCloseType, marketPrices);
            // The lookup uses CacheInputData equality, so when both sides ask for market prices a
            // different bid or ask still finds the same element. If no element matches, the result
            // is null, both error codes are 0 and the currency is empty.
            CacheElement e = FindCacheElement(cid);
            if (e != null)
            {
                errorBid = e.LastErrorBid;
                errorAsk = e.LastErrorAsk;
                currency = e.Currency;
                return e.Values;
            }

            errorBid = errorAsk = 0;
            currency = string.Empty;
            return null;
        }

        public bool RefreshMarginInformationMultiLeg(int clientId, int linkId, string account, BuySellType buySell, double amount,
                                                     double bidPrice, double askPrice, IList<IMarginCacheOrderLeg> legs, EventHandler<MarginInfoEventArgs> handler, bool marketPrices)
        {
            CacheInputDataMultiLeg cid = new CacheInputDataMultiLeg(clientId, linkId, account, buySell, amount, bidPrice, askPrice, marketPrices, legs);

            // A multi-leg request asks for equity only. A buy or sell side adds that side's
            // override-action key.
            MarginInfoType[] keys = { MarginInfoType.TypeEquity };
            if (buySell == BuySellType.Buy)
            {
                keys = new[] { MarginInfoType.TypeEquity, MarginInfoType.TypeBuyOverrideAction };
            }
            else if (buySell == BuySellType.Sell)
            {
                keys = new[] { MarginInfoType.TypeEquity, MarginInfoType.TypeSellOverrideAction };
            }

            return InternalRefreshMarginInformationMultiLeg(cid, handler, keys);
        }

        public MarginInfoDataList GetMarginInfoMultiLeg(int clientId, int linkId, string account, BuySellType buySell, double amount,
                                                           double bidPrice, double askPrice, List<IMarginCacheOrderLeg> legs, bool marketPrices, out int errorBid, out int errorAsk)
        {
            CacheInputDataMultiLeg cid = new CacheInputDataMultiLeg(clientId, linkId, account, buySell, amount, bidPrice, askPrice, marketPrices, legs);
            // Unlike the single-instrument variant, this one does not return a currency.
            CacheElement e = FindCacheElement(cid);
            if (e != null)
            {
                errorBid = e.LastErrorBid;
                errorAsk = e.LastErrorAsk;
                return e.Values;
            }

            errorBid = errorAsk = 0;
            return null;
        }

        public override bool IsMessageTypeSupported(MessageTypes type)
        {
            if (type == MessageTypes.MarginReqValues || type == MessageTypes.MarginReqValuesMultiLeg)
            {
                return true;
            }

            return false;
        }

        public override bool TreatMessage(MitsMessage message)
        {
            if (!IsMessageTypeSupported(message.Type))
            {
                return false;
            }

            message.Body.Position = 0;
            if (Log.IsDebugEnabled)
            {
                Log.DebugFormat("MarginInfo msg: Type={0} Length={1} ", message.Type, message.Length);
            }

            switch (message.Type)
            {
                case MessageTypes.MarginReqValues:
                case MessageTypes.MarginReqValuesMultiLeg:

                    // The 8 bytes cover the session id and the first error code.
                    if (!message.Body.CanReadBytes(8))
                    {
                        return false;
                    }

                    int sessionId = message.Body.ReadInt();

                    // The session id is the CacheElement.Id that the request carried. A reply for
                    // an unknown id, for example one that arrives after the cache was cleared, is
                    // rejected.
                    CacheElement e = FindCacheElement(sessionId);
                    if (e == null)
                    {
                        return false;
                    }

                    int error = message.Body.ReadInt();
                    // The first error code applies to both sides. If it is nonzero, both
                    // timestamps are cleared so the next refresh sends again, handlers are
                    // notified, and the stored values are left as they were.
                    e.LastErrorBid = e.LastErrorAsk = error;
                    e.Currency = string.Empty;
                    if (error != 0)
                    {
                        e.DataReceived = 0;
                        e.RequestSent = 0;

                        Log.Error("Margin - CheckRequierments failed, Error code returned: " + error);
                        RaiseCacheElementUpdated(e);
                        break;
                    }

                    // After the count byte come that many int keys and then that many double
                    // values, stored in the same order.
                    byte marginDataCount = message.Body.ReadByte();

                    int[] marginDataKeys = new int[marginDataCount];
                    message.Body.ReadIntArray(marginDataKeys, marginDataCount);

                    double[] marginDataValues = new double[marginDataCount];
                    message.Body.ReadDoubleArray(marginDataValues, marginDataCount);

                    // An optional trailer follows: the ask error, then the bid error, then an
                    // optional currency string. Only when both side errors are nonzero is the
                    // reply treated as a failure. An error on one side keeps the new values.
                    if (message.Body.CanReadBytes(8))
                    {
                        e.LastErrorAsk = message.Body.ReadInt();
                        e.LastErrorBid = message.Body.ReadInt();

                        if (message.Body.CanReadString())
                        {
                            e.Currency = message.Body.ReadUnicodeString();
                        }

                        if (e.LastErrorAsk != 0 && e.LastErrorBid != 0)
                        {
                            e.DataReceived = 0;
                            e.RequestSent = 0;

                            Log.Error("Margin - CheckRequierments failed, Error code returned: " + e.LastErrorBid + " (bid), " + e.LastErrorAsk + " (ask)");
                            RaiseCacheElementUpdated(e);
                            break;
                        }
                    }

                    bool isNewData = false;
                    // DataReceived holds the tick count of the last reply that carried values, or
                    // 0 for an empty reply. Clearing RequestSent allows the next refresh to send
                    // again.
                    e.DataReceived = marginDataCount > 0 ? Environment.TickCount : 0;
                    e.RequestSent = 0;

                    // check for change only in case we already have values
                    // for a specified request recieved didnt change

                    // Make sure we replaced empty default list
                    // We had to do it like this, so that MarginInfo object
                    // has a default value, so that we can databind it
                    if (e.Values == null)
                    {
                        // we didnt have any values before, so isNewData = true
                        isNewData = true;
                    }
                    else if (marginDataCount == e.Values.Count)
                    {
                        // checks if new values are the same as the old ones
                        // we loop up through received data of margin data (type and value)  
                        for (int i = 0; i < marginDataCount; i++)
                        {
                            // we recieved value of type (as int)
                            MarginInfoType type = (MarginInfoType)marginDataKeys[i];

                            // we are looking for a type with the same id in our list
                            MarginInfoData marginData = e.Values.Find(mid => mid.Field == type);

                            // if we find it, we compare the values
                            if (marginData != null)
                            {
                                // if values are the same we do nothing, we keep isNewData = false 
                                // and leave check
                                if (marginData.Value == marginDataValues[i])
                                {
                                    continue;
                                }
                                else // if they are different we are going to replace all values, we know that we found a field but
                                {    // with a new value for the field
                                    isNewData = true;
                                    break;
                                }
                            }
                            else // didnt find the field with the same type that was recieved,
                            {    // we break whole cycle and replace al values
                                isNewData = true;
                                break;
                            }
                        }
                    }
                    else // we have a different amout of fiels than previous one, we destroy all of the fields
                    {    // and repopulate them
                        isNewData = true;
                    }

                    // replace all data for specified cache element with a new data
                    if (isNewData)
                    {
                        // When nothing changed, the existing read-only list instance is kept, so
                        // consumers already holding it see the same object. Otherwise it is
                        // replaced as a whole, and both the items and the list are made read-only.
                        e.Values = new MarginInfoDataList();
                        for (int i = 0; i < marginDataCount; i++)
                        {
                            MarginInfoData md = new MarginInfoData((MarginInfoType)marginDataKeys[i], marginDataValues[i]);
                            md.MakeReadOnly();
                            e.Values.Add(md);
                        }

                        e.Values.MakeReadOnly();
                    }

                    // Handlers are raised whether or not any value changed.
                    RaiseCacheElementUpdated(e);
                    break;

                default:
                    return false;
            }

            return true;
        }

        internal override void InvalidateCachedData()
        {
            base.InvalidateCachedData();
            // The base class clears its own cached data before this object drops its margin cache.
            CleanUpCache();
        }

        private void CleanUpCache()
        {
            if (_marginInfos == null)
            {
                return;
            }

            // Disposing an element clears only its Cid. The list is then set to null, so the next
            // refresh starts a new one, while element Ids keep counting up from the static
            // counter.
            foreach (CacheElement ce in _marginInfos)
            {
                ce.Dispose();
            }

            _marginInfos.Clear();
            _marginInfos = null;
        }

        private CacheElement GetCacheElement(CacheInputData cid, EventHandler<MarginInfoEventArgs> handler)
        {
            // This returns null only when the cache list does not exist, and both refresh paths
            // create the list before calling here.
            if (_marginInfos == null)
            {
                return null;
            }

            CacheElement e = FindCacheElement(cid);
            if (e != null)
            {
                // A matching element is reused. The handler is added unless the same delegate is
                // already subscribed.
                SubscribeHandleToCacheElement(handler, e);
                return e;
            }

            e = new CacheElement();
            // The new element stores its own copy of the key. The multi-leg copy takes its own leg
            // list, so later changes to the caller's list do not alter the stored key.
            CacheInputDataMultiLeg cidMulti = cid as CacheInputDataMultiLeg;
            if (cidMulti != null)
            {
                e.Cid = new CacheInputDataMultiLeg(cidMulti);
            }
            else
            {
                e.Cid = new CacheInputData(cid);
            }

            // A new element needs no duplicate check, so the handler is assigned directly.
            e.Handler = handler;
            _marginInfos.Add(e);
            return e;
        }

        private CacheElement FindCacheElement(int id)
        {
            CheckState();
            if (_marginInfos == null)
            {
                return null;
            }

            foreach (CacheElement e in _marginInfos)
            {
                if (e.Id == id)
                {
                    return e;
                }
            }

            return null;
        }

        private CacheElement FindCacheElement(CacheInputData cid)
        {
            CheckState();
            if (_marginInfos == null)
            {
                return null;
            }

            foreach (CacheElement e in _marginInfos)
            {
                // A multi-leg key is compared with each element's Cid as a multi-leg key, and a
                // plain element casts to null and fails that comparison. A plain key goes through
                // the element's virtual Equals.
                CacheInputDataMultiLeg cidMulti = cid as CacheInputDataMultiLeg;

                // If cid is not multi leg compare normally, if is compare equals only in case e.Cid is also multi leg otherwise continue loop
                if (cidMulti != null)
                {
                    if (!cidMulti.Equals(e.Cid as CacheInputDataMultiLeg))
                    {
                        continue;
                    }

                    return e;
                }

                if (e.Cid.Equals(cid))
                {
                    return e;
                }
            }

            return null;
        }

        private bool InternalRefreshMarginInformation(CacheInputData cid, EventHandler<MarginInfoEventArgs> handler, MarginInfoType[] keys)
        {
            CheckState();
            if (_marginInfos == null)
            {
                _marginInfos = new List<CacheElement>();
            }

            CacheElement e = GetCacheElement(cid, handler);
            if (e == null)
            {
                return false;
            }

            // A positive RequestSent marks a request still waiting for its reply. The handler is
            // already subscribed, so the call returns true without sending again.
            if (e.RequestSent > 0)
            {
                return true;
            }

            MsgStream stream = new MsgStream();
            WriteToStream(stream, e.Id, cid, keys);

            // The stream is converted to a byte array for sending. After a failed send RequestSent
            // is reset, so the next call tries again.
            if (Send(MessageTypes.MarginReqValues, (byte[])stream))
            {
                e.RequestSent = Environment.TickCount;
                return true;
            }

            e.RequestSent = 0;
            return false;
        }

        private static void WriteToStream(MsgStream stream, int sessionId, CacheInputData cid, MarginInfoType[] marginInfoTypes)
        {
            // Layout: session id, client id, account, instrument type and symbol, amount, bid,
            // ask, then a contract block whose leading byte depends on the instrument type, then
            // the key count and keys, and finally the open/close byte.
            stream.WriteInt(sessionId);
            stream.WriteInt(cid.ClientId);
            stream.WriteUnicodeString(cid.Account);

            stream.WriteInt((int)cid.Instrument.Type);
            stream.WriteUnicodeString(cid.Instrument.Symbol);
            stream.WriteDouble(cid.Amount);
            stream.WriteDouble(cid.BidPrice);
            stream.WriteDouble(cid.AskPrice);

            // The test passes if any of the listed option flags is set. Dalneza.Mits2.Communication.Common's InstrumentTypes has
            // options on futures (FuturesOptions) and on CFDs (CfdOnIndexOptions), but no members for
            // options on synthetic futures or on quoted spreads.
            if ((cid.Instrument.Type & (InstrumentTypes.FuturesOptions | InstrumentTypes.CfdOnIndexOptions)) != 0)
            {
                stream.WriteByte(0x25);
                stream.WriteByte((byte)cid.Contract.PutCallType);
                stream.WriteDouble(cid.Contract.Strike);
                stream.WriteDateTime(cid.Contract.ExpiryDate);
                stream.WriteInt((int)cid.Contract.ExpirationCut);
                stream.WriteDouble(cid.Contract.LowerBarrier);
                stream.WriteDouble(cid.Contract.UpperBarrier);
            }
            else if ((cid.Instrument.Type & InstrumentTypes.FuturesAndForwards) != 0)
            {
                stream.WriteByte(0x08);
                // Only the date part of the forward date is sent, with the time of day removed.
                stream.WriteDateTime(cid.Contract.ForwardDate.Date);
            }
            else
            {
                stream.WriteByte(0x08);
                // Instruments that are neither options nor futures/forwards send DateTime.MinValue
                // in the date slot.
                stream.WriteDateTime(DateTime.MinValue);
            }

            // The key count is written as a single byte, so at most 255 keys fit.
            stream.WriteByte((byte)marginInfoTypes.Length);
            foreach (var type in marginInfoTypes)
            {
                stream.WriteInt((int)type);
            }

            stream.WriteByte((byte)cid.OpenClose);
        }

        private bool InternalRefreshMarginInformationMultiLeg(CacheInputDataMultiLeg cid, EventHandler<MarginInfoEventArgs> handler, MarginInfoType[] keys)
        {
            CheckState();
            if (_marginInfos == null)
            {
                _marginInfos = new List<CacheElement>();
            }

            CacheElement cacheElement = GetCacheElement(cid, handler);
            if (cacheElement == null)
            {
                return false;
            }

            if (cacheElement.RequestSent > 0)
            {
                return true;
            }

            MsgStream stream = new MsgStream();
            WriteToStreamMultiLeg(stream, cacheElement.Id, cid, keys);

            if (Send(MessageTypes.MarginReqValuesMultiLeg, (byte[])stream))
            {
                cacheElement.RequestSent = Environment.TickCount;
                return true;
            }

            cacheElement.RequestSent = 0;
            return false;
        }

        private static void WriteToStreamMultiLeg(MsgStream stream, int sessionId, CacheInputDataMultiLeg cid, MarginInfoType[] marginInfoTypes)
        {
            // The header and each leg are written as blocks prefixed by a short. SkipInt16
            // reserves the prefix, and it is filled in once the block's size is known. The value
            // is measured from startPos, which is before the prefix, so it includes the prefix's
            // own 2 bytes.
            int startPos = stream.Position;
            stream.SkipInt16();

            stream.WriteInt(sessionId);
            stream.WriteInt(cid.ClientId);

            stream.WriteUnicodeString(cid.Account);

            stream.WriteByte((byte)cid.BuySell);
            stream.WriteDouble(cid.Amount);
            stream.WriteDouble(cid.BidPrice);
            stream.WriteDouble(cid.AskPrice);

            stream.WriteInt(cid.LinkId);
            // The leg count is written as a short. The legs themselves follow the back-filled
            // header length.
            stream.WriteShort((short)cid.Legs.Count);

            short streamLength = (short)(stream.Position - startPos);
            WriteShortAtPosition(stream, streamLength, startPos);
            foreach (IMarginCacheOrderLeg leg in cid.Legs)
            {
                startPos = stream.Position;
                stream.SkipInt16();

                stream.WriteInt((int)leg.Instrument.Type);
                stream.WriteUnicodeString(leg.Instrument.Symbol);
                stream.WriteByte((byte)leg.BuySell);
                stream.WriteDouble(leg.Amount);

                // Every leg writes all of its contract fields, whatever its instrument type.
                stream.WriteDateTime(leg.ContractParameters.ForwardDate.Date);
                stream.WriteDateTime(leg.ContractParameters.ExpiryDate);
                stream.WriteDouble(leg.ContractParameters.Strike);
                stream.WriteByte((byte)leg.ContractParameters.PutCallType);
                stream.WriteInt((int)leg.ContractParameters.ExpirationCut);
                stream.WriteDouble(leg.ContractParameters.LowerBarrier);
                stream.WriteDouble(leg.ContractParameters.UpperBarrier);
                stream.WriteByte((byte)leg.OpenClose);

                streamLength = (short)(stream.Position - startPos);
                WriteShortAtPosition(stream, streamLength, startPos);
            }

            // The key list comes after the last leg and has no length prefix. Unlike the
            // single-instrument layout, this one has no trailing open/close byte, because each leg
            // carries its own.
            stream.WriteByte((byte)marginInfoTypes.Length);
            foreach (MarginInfoType type in marginInfoTypes)
            {
                stream.WriteInt((int)type);
            }
        }

        private static void WriteShortAtPosition(MsgStream stream, short value, int position)
        {
            // The write position is saved and restored, so writing continues at the end of the
            // stream after the back-fill.
            int lastWritePos = stream.Position;
            stream.Position = position;

            stream.WriteShort(value);
            stream.Position = lastWritePos;
        }

        private static void UnsubscribeSenderFromCacheElement(CacheElement e, object sender)
        {
            if (e.Handler != null)
            {
                Delegate[] handlers = e.Handler.GetInvocationList();
                // Only the first delegate whose Target equals the sender is removed. Any further
                // handlers from the same sender stay subscribed.
                foreach (Delegate d in handlers)
                {
                    if (d.Target.Equals(sender))
                    {
                        e.Handler -= (EventHandler<MarginInfoEventArgs>)d;
                        return;
                    }
                }
            }
        }

        private static void SubscribeHandleToCacheElement(EventHandler<MarginInfoEventArgs> handler, CacheElement e)
        {
            if (handler != null)
            {
                // check ends false only when the loop breaks on an equal delegate. For example,
                // with [h1, h2] and handler equal to h2, the first pass sets check back to true
                // and the second pass breaks with check false, so nothing is added.
                bool check = true;

                // check delegate for previously added delegates and make sure we dont add
                // a duplicate one - target+method must differ
                if (e.Handler != null)
                {
                    Delegate[] handlers = e.Handler.GetInvocationList();
                    foreach (Delegate d in handlers)
                    {
                        check = false;
                        if (d.Equals(handler))
                        {
                            break;
                        }

                        check = true;
                    }
                }

                // if everything OK, add new delegate (may result into
                // duplicity for separate instances)
                if (check)
                {
                    // Delegate equality means the same target and the same method. So the same
                    // method on two different instances is added twice.
                    e.Handler = (EventHandler<MarginInfoEventArgs>)MulticastDelegate.Combine(e.Handler, handler);
                }
            }
        }

        private static void RemoveUnusedCacheElements(List<CacheElement> list)
        {
            // Elements are first collected and then removed, so the list is not changed while it
            // is being enumerated.
            List<CacheElement> rem = new List<CacheElement>();
            foreach (CacheElement e in list)
            {
                if (e.Handler == null)
                {
                    rem.Add(e);
                }
            }

            foreach (CacheElement e in rem)
            {
                list.Remove(e);
            }
        }

        private void RaiseCacheElementUpdated(CacheElement e)
        {
            // The local copy keeps the checked delegate from being swapped out before it is
            // invoked. The event args carry only the client id and account, so handlers read the
            // values through GetMarginInfo.
            var handlerCopy = e.Handler;
            if (handlerCopy != null)
            {
                RaiseConnectionEvent(handlerCopy, new MarginInfoEventArgs(e.Cid.ClientId, e.Cid.Account), "MarginInfo.RaiseCacheElementUpdated");
            }
        }

        /// <summary>
        /// Cache key for a single-instrument request. FindCacheElement compares keys with Equals in
        /// a linear search.
        /// </summary>
        private class CacheInputData : IEquatable<CacheInputData>
        {
            public CacheInputData(int clientId, string account, Instrument instrument, ContractParameters contract,
                BuySellType buySell, double amount, double buyPrice, double sellPrice, OpenCloseType openCloseType, bool marketPrices)
            {
                Instrument = instrument;
                ClientId = clientId;
                Account = account;
                Contract = contract;
                BuySell = buySell;
                Amount = amount;
                // The buyPrice argument becomes BidPrice and sellPrice becomes AskPrice.
                BidPrice = buyPrice;
                AskPrice = sellPrice;
                OpenClose = openCloseType;
                MarketPrices = marketPrices;
            }

            public CacheInputData(CacheInputData orig)
            {
                Instrument = orig.Instrument;
                ClientId = orig.ClientId;
                Account = orig.Account;
                Contract = orig.Contract;
                BuySell = orig.BuySell;
                Amount = orig.Amount;
                BidPrice = orig.BidPrice;
                AskPrice = orig.AskPrice;
                OpenClose = orig.OpenClose;
                MarketPrices = orig.MarketPrices;
            }

            public Instrument Instrument { get; private set; }

            public int ClientId { get; private set; }

            public string Account { get; private set; }

            public ContractParameters Contract { get; private set; }

            public BuySellType BuySell { get; private set; }

            public bool MarketPrices { get; private set; }

            public double Amount { get; private set; }

            public double BidPrice { get; private set; }

            public double AskPrice { get; private set; }

            public OpenCloseType OpenClose { get; private set; }

            public static bool operator ==(CacheInputData a, CacheInputData b)
            {
                return Equals(a, b);
            }

            public static bool operator !=(CacheInputData a, CacheInputData b)
            {
                return !Equals(a, b);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                {
                    return false;
                }

                if (ReferenceEquals(this, obj))
                {
                    return true;
                }

                CacheInputData rs = obj as CacheInputData;
                if (ReferenceEquals(null, rs))
                {
                    return false;
                }

                return Equals(rs);
            }

            public virtual bool Equals(CacheInputData other)
            {
                if (ReferenceEquals(null, other))
                {
                    return false;
                }

                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                // Prices are skipped only when both keys use market prices. For example, two
                // market-price keys with bids 1.10 and 1.20 are equal, but if either key has
                // MarketPrices false, both bid and ask must match exactly.
                bool b1 = ClientId == other.ClientId &&
                           Account == other.Account &&
                           Instrument == other.Instrument &&
                           Equals(Contract, other.Contract) &&
                           BuySell == other.BuySell &&
                           Amount == other.Amount &&
                           ((MarketPrices && other.MarketPrices) || (BidPrice == other.BidPrice && AskPrice == other.AskPrice)) &&
                           OpenClose == other.OpenClose;

                return b1;
            }

            public override int GetHashCode()
            {
                int result = 27;
                result = result * 31 + ClientId.GetHashCode();
                result = result * 31 + Account.GetHashCode();
                result = result * 31 + Instrument.GetHashCode();
                result = result * 31 + Contract.GetHashCode();
                result = result * 31 + AskPrice.GetHashCode();
                result = result * 31 + BuySell.GetHashCode();
                result = result * 31 + Amount.GetHashCode();
                result = result * 31 + MarketPrices.GetHashCode();

                // bid price and open close type need to be included in hash code only when prices are not market
                if (!MarketPrices)
                {
                    result = result * 31 + BidPrice.GetHashCode();
                    result = result * 31 + OpenClose.GetHashCode();
                }

                return result;
            }
        }

        /// <summary>
        /// Multi-leg key. Its base part is built with NoInstrument, a null contract and NotSet
        /// open/close, so only the client, account, side, amount, prices and market-price flag
        /// distinguish it at the base level.
        /// </summary>
        private class CacheInputDataMultiLeg : CacheInputData, IEquatable<CacheInputDataMultiLeg>
        {
            public CacheInputDataMultiLeg(int clientId, int linkId, string account, 
                BuySellType buySell, double amount, double buyPrice, double sellPrice, bool marketPrices, IList<IMarginCacheOrderLeg> legs)
                    : base(clientId, account, InstrumentData.NoInstrument, null, buySell, amount, buyPrice, sellPrice, OpenCloseType.NotSet, marketPrices)
            {
                LinkId = linkId;
                Legs = legs;
            }

            public int LinkId { get; private set; }

            public CacheInputDataMultiLeg(CacheInputDataMultiLeg original)
                : base(original)
            {
                Legs = new List<IMarginCacheOrderLeg>(original.Legs);
            }

            public IList<IMarginCacheOrderLeg> Legs { get; private set; }

            public static bool operator ==(CacheInputDataMultiLeg a, CacheInputDataMultiLeg b)
            {
                return Equals(a, b);
            }

            public static bool operator !=(CacheInputDataMultiLeg a, CacheInputDataMultiLeg b)
            {
                return !Equals(a, b);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                {
                    return false;
                }

                if (ReferenceEquals(this, obj))
                {
                    return true;
                }

                CacheInputDataMultiLeg rs = obj as CacheInputDataMultiLeg;
                if (ReferenceEquals(null, rs))
                {
                    return false;
                }

                return Equals(rs);
            }

            /// <summary>
            /// A multi-leg argument is sent to the typed comparison. A plain one falls back to
            /// comparing the shared base fields.
            /// </summary>
            public override bool Equals(CacheInputData other)
            {
                if (ReferenceEquals(null, other))
                {
                    return false;
                }

                if (System.Object.ReferenceEquals(this, other))
                {
                    return true;
                }

                CacheInputDataMultiLeg otherMulti = other as CacheInputDataMultiLeg;
                if (ReferenceEquals(null, otherMulti))
                {
                    return base.Equals(other);
                }

                return Equals(otherMulti);
            }

            public bool Equals(CacheInputDataMultiLeg other)
            {
                if (ReferenceEquals(null, other))
                {
                    return false;
                }

                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                // After the base comparison, the legs must be the same in number and pass
                // Algorithms.AreEquivalent. LinkId takes no part in equality.
                if (base.Equals(other))
                {
                    if (Account != other.Account ||
                        Amount != other.Amount ||
                        AskPrice != other.AskPrice ||
                        BidPrice != other.BidPrice ||
                        BuySell != other.BuySell ||
                        ClientId != other.ClientId ||
                        Contract != other.Contract ||
                        Legs.Count != other.Legs.Count ||
                        MarketPrices != other.MarketPrices)
                    {
                        return false;
                    }

                    if (!Algorithms.AreEquivalent(Legs, other.Legs))
                    {
                        return false;
                    }

                    return true;
                }

                return false;
            }

            public override int GetHashCode()
            {
                // The hash comes from the base fields only, so keys that differ only in their legs
                // hash the same.
                return base.GetHashCode();
            }
        }

        private class CacheElement : IDisposable
        {
            /// <summary>
            /// The counter is shared by all elements. The prefix increment makes the first Id 1,
            /// and Ids are not reused after the cache is cleared.
            /// </summary>
            private static int s_NextId;

            public CacheElement()
            {
                Id = ++s_NextId;
            }

            public CacheInputData Cid { get; set; }

            public EventHandler<MarginInfoEventArgs> Handler { get; set; }

            /// <summary>
            /// Holds the Environment.TickCount value of the last successful send, or 0 when no
            /// request is outstanding.
            /// </summary>
            public int RequestSent { get; set; }

            public int DataReceived { get; set; }

            public int LastErrorBid { get; set; }

            public int LastErrorAsk { get; set; }

            public MarginInfoDataList Values { get; set; }

            public string Currency { get; set; }

            public int Id { get; private set; }

            /// <summary>
            /// Disposing clears only the key. The handler and the values stay on the element.
            /// </summary>
            public void Dispose()
            {
                Cid = null;
            }
        }
    }
}
