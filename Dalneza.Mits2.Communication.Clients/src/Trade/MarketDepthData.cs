/*
 * Holds a market-depth message and converts it to and from a MsgStream. The message is the depth
 * book followed by last-trade, time, state, instrument and price-type fields. ToStream checks
 * string lengths and the space left, then writes everything. FromStream reads the book, then a
 * fixed header and two length-prefixed strings. It stops early and still returns true when the
 * remaining optional tail fields are absent, so messages that omit them can still be read.
 */
using System.Diagnostics;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
    /// <summary>
    /// Это сообщение рынка: Ответ от сервера на запрос о подписке на котирования. Также сервер периодически присылает данный месседж.
    /// </summary>
    [DebuggerDisplay("TS={TradeState} A={Account} S={Instrument} T={InstrumentType} E={ErrorCode}")]
    internal class MarketDepthData
    {
        public MarketDepthBook MarketDepthBook { get; set; }
        public string Account { get; set; }
        public InstrumentTypes InstrumentType { get; set; }
        public string Instrument { get; set; }
        public System.DateTime ServerTime { get; set; }
        public RejectReason ErrorCode { get; set; }
        public TradeMsgStates TradeState { get; set; }

        public byte InstrSpecFlags { get; set; }

        public double LastTradedPrice { get; set; }
        public int LastTradedAmount { get; set; }
        public PriceType PriceTypeBid { get; set; }
        public PriceType PriceTypeAsk { get; set; }

        /// <summary>
        /// Passes false to the book constructor. Account and Instrument stay null, so they must be
        /// set before ToStream, which reads their Length.
        /// </summary>
        public MarketDepthData() : this(false) { }

        private MarketDepthData(bool bUseNoOfOrders)
        {
            MarketDepthBook = new MarketDepthBook(bUseNoOfOrders);
            // ServerTime is set to zero ticks, and the enums start at their neutral members.
            MarketDepthBook.Reset();

            TradeState = TradeMsgStates.Dealable;
            ErrorCode = RejectReason.NoReason;
            ServerTime = new System.DateTime(0);

            InstrumentType = InstrumentTypes.Unknown;
            InstrSpecFlags = 0;

            LastTradedPrice = 0.0;
            LastTradedAmount = 0;
            PriceTypeBid = PriceType.None;
            PriceTypeAsk = PriceType.None;
        }

        /// <summary>
        /// Copies identity, state and price-type fields from a TradeData. It keeps the given book
        /// instance itself rather than a copy. LastTradedPrice and LastTradedAmount are not copied
        /// and stay 0.
        /// </summary>
        private MarketDepthData(TradeData cTradeData, MarketDepthBook cMarketDepth)
        {
            Account = cTradeData.Account;
            InstrumentType = cTradeData.InstrumentType;
            Instrument = cTradeData.Instrument;
            ErrorCode = cTradeData.ErrorCode;
            ServerTime = cTradeData.ServerTime;
            TradeState = cTradeData.TradeState;
            InstrSpecFlags = cTradeData.InstrSpecFlags;

            PriceTypeBid = cTradeData.PriceTypeBid;
            PriceTypeAsk = cTradeData.PriceTypeAsk;

            MarketDepthBook = cMarketDepth;
        }

        ///<summary>
        ///Serialization to stream
        ///</summary>
        ///<exception cref="System.Exception">If protocol restrictions are violated</exception>
        public bool ToStream(Dalneza.Mits2.Communication.MsgStream stream, int maxSize)
        {
            // A limit of 254 characters leaves each string's length byte within range. A string
            // that is too long makes the method return false before anything is written.
            if (Account.Length > 255 - 1)
                return false;

            if (Instrument.Length > 255 - 1)
                return false;

            // The book is written first with room held back for both strings and their length
            // bytes, and the fields below follow it.
            if (false == MarketDepthBook.ToStream(stream, maxSize - Account.Length - 1 - Instrument.Length - 1))
                return false;

            // The 41 fixed bytes are the double, date, two state bytes, int type, flags byte and
            // four trailing ints, plus the two-byte error code; each string adds its length and
            // one length byte.
            if (maxSize - stream.Position < 41 + Account.Length + 1 + Instrument.Length + 1)
                return false;

            stream.WriteDouble(LastTradedPrice);
            stream.WriteDateTime(ServerTime);
            // ErrorCode goes out twice: as a byte here and as a ushort at the end. FromStream
            // reads the byte first and replaces it with the ushort when that trailing field is
            // present.
            stream.WriteByte((byte)ErrorCode);
            stream.WriteByte((byte)TradeState);

            stream.WriteInt((int)InstrumentType);
            stream.WriteANSIString1(Account);
            stream.WriteANSIString1(Instrument);
            stream.WriteByte(InstrSpecFlags);
            stream.WriteInt(LastTradedAmount);
            // This reserved int is read back by FromStream as the initial value of both price
            // types.
            stream.WriteInt(0);					//unused: reserved
            stream.WriteInt((int)PriceTypeBid);
            stream.WriteInt((int)PriceTypeAsk);
            stream.WriteUInt16((ushort)ErrorCode);
            return true;
        }

        ///<summary>
        ///Deserialization from stream
        ///</summary>
        ///<exception cref="System.Exception">If protocol restrictions are violated</exception>
        public bool FromStream(Dalneza.Mits2.Communication.MsgStream stream, int streamSize)
        {
            if (streamSize < 8 + 8 + 4 + 4)
                return false;

            // After the book is read, streamSize is reduced by the bytes it used. All later
            // thresholds therefore count from the end of the book, and each threshold includes
            // every field before it.
            int nStartPosition = stream.Position;
            if (false == MarketDepthBook.FromStream(stream, streamSize))
                return false;
            streamSize -= (stream.Position - nStartPosition);

            if (streamSize < 8 + 8 + 4 + 4)
                return false;

            LastTradedPrice = stream.ReadDouble();
            ServerTime = stream.ReadUtcDateTime();
            ErrorCode = (RejectReason)stream.ReadByte();
            TradeState = (TradeMsgStates)stream.ReadByte();
            InstrumentType = (InstrumentTypes)stream.ReadInt();

            // nLength builds up the string lengths from peeked length bytes. For example, Account
            // "ABC" needs at least 22 + 1 + 3 = 26 remaining bytes. Adding Instrument "EURUSD"
            // raises the total to 22 + 2 + 9 = 33.
            var nLength = (long)stream.PeekByte();
            if (streamSize < 8 + 8 + 1 + 1 + 4 + 1 + nLength)
                return false;
            Account = stream.ReadANSIString1();

            nLength += (long)stream.PeekByte();
            if (streamSize < 8 + 8 + 1 + 1 + 4 + 1 + 1 + nLength)
                return false;
            Instrument = stream.ReadANSIString1();

            // From here on, missing trailing fields return true. Fields that are not read keep
            // whatever value they already held.
            if (streamSize < 8 + 8 + 1 + 1 + 4 + 1 + 1 + 1 + nLength)
                return true;
            InstrSpecFlags = stream.ReadByte();

            if (streamSize < 8 + 8 + 1 + 1 + 4 + 1 + 1 + 1 + 4 + nLength)
                return true;
            LastTradedAmount = stream.ReadInt();

            if (streamSize < 8 + 8 + 1 + 1 + 4 + 1 + 1 + 1 + 4 + 4 + nLength)
                return true;
            //zero due to no backward compatibility
            PriceTypeBid = PriceTypeAsk = (PriceType)stream.ReadInt();

            // When the explicit bid and ask types are absent, a monitor message naming the
            // instrument is logged. The message still counts as read.
            if (streamSize < 8 + 8 + 1 + 1 + 4 + 1 + 1 + 1 + 4 + 4 + 4 + 4 + nLength)
            {
                string strMonitorMsg = string.Format("{0}, {1}.",
                    "MarketDepthData.FromStream: PriceTypeBid and PriceTypeAsk values are missing in the MarketDepth struct (blob)",
                    Instrument + " (" + InstrumentType.ToString() + ")");
                PriceTypeHelper.AddMonitorMessage(strMonitorMsg);

                return true;
            }
            PriceType tmpBid = (PriceType)stream.ReadInt();
            PriceType tmpAsk = (PriceType)stream.ReadInt();
            // The explicit pair replaces the earlier value only if both sides are not None. If
            // either is None, both keep the reserved-int value.
            if (PriceType.None != tmpAsk && PriceType.None != tmpBid)
            {
                PriceTypeBid = tmpBid;
                PriceTypeAsk = tmpAsk;
            }

            if (streamSize < 8 + 8 + 1 + 1 + 4 + 1 + 1 + 1 + 4 + 4 + 4 + 4 + 2 + nLength)
                return true;
            // When the two-byte error code is present, it overwrites the one-byte value read
            // earlier.
            ErrorCode = (RejectReason)stream.ReadUInt16();
            return true;
        }
    }
}
