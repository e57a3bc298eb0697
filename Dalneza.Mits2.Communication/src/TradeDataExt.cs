/*
 * Holds one extended trade-data record and converts it to and from a MsgStream. Each record starts
 * with a one-byte type and a padding byte, and the type decides which nested container is written
 * or filled; the other containers are left alone. The constructor creates every container, so none
 * of them is null. FromStream resets only the Greeks, NewInstrBasic and PriceInfo containers on
 * each call, so the other containers keep earlier values until their own case overwrites them.
 * Both methods return false for a type they do not handle and for input that is too short, and
 * FromStream also logs any non-fatal exception and returns false.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;

namespace Dalneza.Mits2.Communication
{
    [DebuggerDisplay("Type={ExtTradeDataType}")]
    public class TradeDataExt
    {
        /// <summary>
        /// Byte count that ToStream requires a fixed-size stream to report as available before it
        /// writes anything.
        /// </summary>
        private const int SizeOf_TradeDataExt = 58;

        /// <summary>
        /// Selects the container that ToStream writes and that FromStream fills; FromStream sets it
        /// from the first byte it reads.
        /// </summary>
        public ExtTradeDataTypes ExtTradeDataType { get; set; }

        #region Data containers

        public NewInstrBasic NewInstrumentBasic { get; private set; }

        public Greeks ForexOptionsGreeks { get; private set; }

        public PriceInfo PriceInformation { get; private set; }

        public OptionRFQInfo OptionRFQInformation { get; private set; }

        public SpotRFQInfo SpotRFQInformation { get; private set; }

        public IncrementalSubscription IncrementalSubscriptionData { get; private set; }

        public IncrementalUpdate IncrementalUpdateData { get; private set; }

        public RawAlgorithmicStrategyData AlgorithmicData { get; private set; }

        #endregion Data containers

        /// <summary>
        /// Starts as UnknownType, which has no case in ToStream, so a record written before its
        /// type is set returns false.
        /// </summary>
        public TradeDataExt()
        {
            ExtTradeDataType = ExtTradeDataTypes.UnknownType;
            NewInstrumentBasic = new NewInstrBasic();
            ForexOptionsGreeks = new Greeks();
            PriceInformation = new PriceInfo();
            OptionRFQInformation = new OptionRFQInfo();
            SpotRFQInformation = new SpotRFQInfo();
            IncrementalSubscriptionData = new IncrementalSubscription();
            IncrementalUpdateData = new IncrementalUpdate();
            AlgorithmicData = new RawAlgorithmicStrategyData();
        }

        /// <summary>
        /// Writes the type byte, a zero padding byte and then the fields of the selected container,
        /// in the order FromStream reads them back. Types without a case here, such as PriceInfo
        /// and IncrementalUpdate, return false after the two header bytes have already been
        /// written.
        /// </summary>
        internal bool ToStream(MsgStream stream)
        {
            // Applies only to fixed-size streams: if CanReadBytes does not report 58 bytes,
            // nothing is written and the method returns false.
            if (stream.FixedSize && !stream.CanReadBytes(SizeOf_TradeDataExt))
                return false;

            stream.WriteByte((byte)ExtTradeDataType);
            // Padding byte; FromStream skips it with SkipByte, so both sides must keep this
            // two-byte header.
            stream.WriteByte(0);

            switch (ExtTradeDataType)
            {
                // Field order is five doubles, the DataProvider as an int, then a double/boolean
                // pair for MaxFromMarketInTicks and another for MaxInMarketInTicks, which matches
                // the length checks in FromStream.
                case ExtTradeDataTypes.NewInstrBasic:
                    {
                        stream.WriteDouble(NewInstrumentBasic.InitialMarginReq);
                        stream.WriteDouble(NewInstrumentBasic.MaintenanceMarginReq);
                        stream.WriteDouble(NewInstrumentBasic.MaxFromMarket);
                        stream.WriteDouble(NewInstrumentBasic.MaxInMarket);
                        stream.WriteDouble(NewInstrumentBasic.MaxGStopOrderSize);
                        stream.WriteInt((int)NewInstrumentBasic.DataProvider);
                        stream.WriteDouble(NewInstrumentBasic.MaxFromMarketInTicks);
                        stream.WriteBoolean(NewInstrumentBasic.UseMaxFromMarketInTicks);
                        stream.WriteDouble(NewInstrumentBasic.MaxInMarketInTicks);
                        stream.WriteBoolean(NewInstrumentBasic.UseMaxInMarketInTicks);
                    }
                    break;
                case ExtTradeDataTypes.Greeks:
                    {
                        stream.WriteDouble(ForexOptionsGreeks.Delta);
                        stream.WriteDouble(ForexOptionsGreeks.Theta);
                        stream.WriteDouble(ForexOptionsGreeks.Vega);
                        stream.WriteDouble(ForexOptionsGreeks.Rho);
                        stream.WriteDouble(ForexOptionsGreeks.Phi);
                        stream.WriteDouble(ForexOptionsGreeks.Gamma);
                        stream.WriteDouble(ForexOptionsGreeks.MidVol);
                    }
                    break;
                case ExtTradeDataTypes.OptionRFQ:
                    {
                        stream.WriteDouble(OptionRFQInformation.PartnerBid);
                        stream.WriteDouble(OptionRFQInformation.PartnerAsk);
                        stream.WriteDouble(OptionRFQInformation.TraderBid);
                        stream.WriteDouble(OptionRFQInformation.TraderAsk);
                        stream.WriteDouble(OptionRFQInformation.Delta);
                        stream.WriteDouble(OptionRFQInformation.MidVol);
                        stream.WriteInt(OptionRFQInformation.RFQReason);
                    }
                    break;
                case ExtTradeDataTypes.SpotRFQ:
                    {
                        stream.WriteInt(SpotRFQInformation.RFQReason);
                    }
                    break;
                case ExtTradeDataTypes.IncrementalSubscription:
                    {
                        stream.WriteInt16(IncrementalSubscriptionData.SubscriptionId);
                        stream.WriteBoolean(IncrementalSubscriptionData.AlwaysSendFullTradeData);
                        stream.WriteByte(IncrementalSubscriptionData.SubscriptionFlags);
                        stream.WriteByte(IncrementalSubscriptionData.SubscriptionCommand);
                        // FieldCount is computed from Fields, so the count written here always
                        // equals the number of values the loop below writes.
                        stream.WriteInt16(IncrementalSubscriptionData.FieldCount);
                        // A null Fields array gives a FieldCount of 0 and writes no entries, so
                        // the reader builds an empty array.
                        if (IncrementalSubscriptionData.Fields != null)
                        {
                            foreach (ushort item in IncrementalSubscriptionData.Fields)
                            {
                                stream.WriteUInt16(item);
                            }
                        }
                    }
                    break;
                case ExtTradeDataTypes.RawAlgorithmicStrategyData:
                    {
                        stream.WriteInt32(AlgorithmicData.AlgorithmicStrategyID);
                        // DataSize is the sum of the item sizes. This length prefix tells
                        // FromStream when to stop reading items, so it stays correct only while
                        // each item's Size equals the bytes its WriteToStream writes.
                        stream.WriteUInt32((uint)AlgorithmicData.DataSize);
                        foreach (var item in AlgorithmicData.Items)
                        {
                            item.WriteToStream(stream);
                        }
                    }
                    break;
                // No bytes follow the header for unhandled types, and the false result tells the
                // caller that the record is incomplete.
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the two-byte header, checks that the type byte names a defined ExtTradeDataTypes
        /// value, and then fills the matching container. A false return can leave a container
        /// partly filled with the fields read before the failing check.
        /// </summary>
        public bool FromStream(MsgStream stream)
        {
            try
            {
                // Clears the three containers that use NaN or -1 defaults, so values from an
                // earlier call cannot show through when this record omits them.
                ForexOptionsGreeks.Init();
                NewInstrumentBasic.Init();
                PriceInformation.Init();

                // Covers the type byte and the padding byte together.
                if (!stream.CanReadBytes(2))
                    return false;

                byte trTypeRaw = stream.ReadByte();
                // An undefined type byte is logged and rejected before it is cast, so
                // ExtTradeDataType keeps its previous value.
                if (!System.Enum.IsDefined(typeof(ExtTradeDataTypes), trTypeRaw))
                {
                    Logger.Log.Error("TradeDataExt.FromStream: Incorrect ExtTradeDataType:" + trTypeRaw);
                    return false;
                }
                ExtTradeDataType = (ExtTradeDataTypes)trTypeRaw;
                stream.SkipByte();

                switch (ExtTradeDataType)
                {
                    case ExtTradeDataTypes.NewInstrBasic:
                        {
                            // Checks room for the first four doubles only; the fields after them
                            // are checked in smaller steps, so a shorter body still delivers the
                            // margins and limits it does contain.
                            if (!stream.CanReadDoubleArray(4))
                            {
                                NewInstrumentBasic.Init();
                                return false;
                            }

                            NewInstrumentBasic.InitialMarginReq = stream.ReadDouble();
                            NewInstrumentBasic.MaintenanceMarginReq = stream.ReadDouble();
                            NewInstrumentBasic.MaxFromMarket = stream.ReadDouble();
                            NewInstrumentBasic.MaxInMarket = stream.ReadDouble();

                            if (!stream.CanReadBytes(8))
                                return false;
                            NewInstrumentBasic.MaxGStopOrderSize = stream.ReadDouble();

                            if (!stream.CanReadInt())
                                return false;
                            NewInstrumentBasic.DataProvider = (DataProvider)stream.ReadInt();

                            // The 18 bytes cover the two remaining doubles and their two boolean
                            // flags.
                            if (!stream.CanReadBytes(18))
                                return false;
                            NewInstrumentBasic.MaxFromMarketInTicks = stream.ReadDouble();
                            NewInstrumentBasic.UseMaxFromMarketInTicks = stream.ReadBoolean();
                            NewInstrumentBasic.MaxInMarketInTicks = stream.ReadDouble();
                            NewInstrumentBasic.UseMaxInMarketInTicks = stream.ReadBoolean();
                        }
                        break;
                    case ExtTradeDataTypes.Greeks:
                        {
                            if (!stream.CanReadDoubleArray(6))  // 2.193 changes: 6 - MidVol should be sent now as last double
                            {
                                ForexOptionsGreeks.Init();
                                return false;
                            }

                            ForexOptionsGreeks.Delta = stream.ReadDouble();
                            ForexOptionsGreeks.Theta = stream.ReadDouble();
                            ForexOptionsGreeks.Vega = stream.ReadDouble();
                            ForexOptionsGreeks.Rho = stream.ReadDouble();
                            ForexOptionsGreeks.Phi = stream.ReadDouble();
                            ForexOptionsGreeks.Gamma = stream.ReadDouble();

                            if (stream.CanReadBytes(8))  // This value can be not sent in old protocol
                                ForexOptionsGreeks.MidVol = stream.ReadDouble();
                        }
                        break;
                    case ExtTradeDataTypes.PriceInfo:
                        {
                            // The body is a single int; if it is missing, DataProvider stays at
                            // the -1 that Init set above.
                            if (!stream.CanReadInt())
                                return false;
                            PriceInformation.DataProvider = (DataProvider)stream.ReadInt();
                        }
                        break;
                    case ExtTradeDataTypes.OptionRFQ:
                        {
                            // Reads six doubles and an int in the same order that ToStream writes
                            // them.
                            OptionRFQInformation.PartnerBid = stream.ReadDouble();
                            OptionRFQInformation.PartnerAsk = stream.ReadDouble();
                            OptionRFQInformation.TraderBid = stream.ReadDouble();
                            OptionRFQInformation.TraderAsk = stream.ReadDouble();
                            OptionRFQInformation.Delta = stream.ReadDouble();
                            OptionRFQInformation.MidVol = stream.ReadDouble();
                            OptionRFQInformation.RFQReason = stream.ReadInt();
                        }
                        break;
                    case ExtTradeDataTypes.SpotRFQ:
                        {
                            SpotRFQInformation.RFQReason = stream.ReadInt();
                        }
                        break;
                    case ExtTradeDataTypes.IncrementalUpdate:
                        {
                            // This type has a read case but no write case in ToStream.
                            IncrementalUpdateData.SequenceCounter = stream.ReadByte();
                            IncrementalUpdateData.Format = stream.ReadByte();
                            // The blob length is a signed 16-bit value, stored as read, and
                            // checked against the remaining bytes before ReadStream takes that
                            // many bytes.
                            short blobSize = stream.ReadShort();
                            IncrementalUpdateData.BlobSize = blobSize;
                            if (!stream.CanReadBytes(blobSize))
                                return false;
                            IncrementalUpdateData.Blob = stream.ReadStream(blobSize);
                        }
                        break;
                    case ExtTradeDataTypes.IncrementalSubscription:
                        {
                            IncrementalSubscriptionData.SubscriptionId = stream.ReadInt16();
                            IncrementalSubscriptionData.AlwaysSendFullTradeData = stream.ReadBoolean();
                            IncrementalSubscriptionData.SubscriptionFlags = stream.ReadByte();
                            IncrementalSubscriptionData.SubscriptionCommand = stream.ReadByte();
                            short fieldCount = stream.ReadInt16();
                            // A zero or negative count gives an empty array, so the loop below
                            // reads nothing.
                            IncrementalSubscriptionData.Fields = new ushort[fieldCount > 0 ? fieldCount : 0];
                            for (int i = 0; i < IncrementalSubscriptionData.Fields.Length; i++)
                            {
                                IncrementalSubscriptionData.Fields[i] = stream.ReadUInt16();
                            }
                        }
                        break;
                    case ExtTradeDataTypes.RawAlgorithmicStrategyData:
                        {
                            AlgorithmicData.AlgorithmicStrategyID = stream.ReadInt32();
                            // A length of zero or less reads no items. Items is cleared first, so
                            // only the items of this message remain.
                            AlgorithmicData.Items.Clear();
                            int length = stream.ReadInt32();
                            // Checks at least length bytes remain, then reads items until their
                            // sizes add up to length bytes.
                            if (length > 0 && !stream.CanReadBytes(length))
                                return false;
                            // Example: for length 16 and items of Size 10 and 6, readSize goes 0,
                            // 10, 16 and the loop ends with two items. The loop stops once
                            // readSize reaches or passes length, so an item that runs past length
                            // is still kept.
                            int readSize = 0;
                            while (readSize < length)
                            {
                                var item = RawAlgorithmicStrategyDataItem.ReadFromStream(stream);
                                // A null item ends parsing with false, and the items added before
                                // it stay in Items.
                                if (item == null)
                                    return false;
                                AlgorithmicData.Items.Add(item);
                                readSize += item.Size;
                            }
                        }
                        break;
                    // Reached by a defined type with no case here, such as UnknownType; the two
                    // containers are cleared again before the method returns false.
                    default:
                        ForexOptionsGreeks.Init();
                        NewInstrumentBasic.Init();
                        return false;
                }
            }
            catch (System.Exception ex)
            {
                // Fatal exceptions, as ExceptionHelper classifies them, are rethrown; any other
                // exception is logged and reported as false.
                if (ExceptionHelper.IsFatalException(ex))
                    throw;
                Logger.Log.Error("TradeDataExt.FromStream: Incorrect message body", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Risk-limit and margin fields for a new instrument. Init gives the limits NaN and the
        /// provider -1, so a caller can tell a value that was never received from a real zero.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
        public class NewInstrBasic
        {
            private double _initialMarginReq;

            private double _maintenanceMarginReq;

            private double _maxFromMarket;

            private double _maxFromMarketInTicks;

            private bool _useMaxFromMarketInTicks;

            private double _maxInMarket;

            private double _maxInMarketInTicks;

            private bool _useMaxInMarketInTicks;

            private double _maxGStopOrderSize;

            /// <summary>
            /// Stored as an int so that -1 can be held whatever DataProvider defines; the property
            /// casts it in both directions.
            /// </summary>
            private int _dataProvider;

            [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId="Req")]
            public double InitialMarginReq
            {
                get { return _initialMarginReq; }
                set { _initialMarginReq = value; }
            }

            [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId="Req")]
            public double MaintenanceMarginReq
            {
                get { return _maintenanceMarginReq; }
                set { _maintenanceMarginReq = value; }
            }

            public double MaxFromMarket
            {
                get { return _maxFromMarket; }
                set { _maxFromMarket = value; }
            }

            public double MaxFromMarketInTicks
            {
                get { return _maxFromMarketInTicks; }
                set { _maxFromMarketInTicks = value; }
            }

            public bool UseMaxFromMarketInTicks
            {
                get { return _useMaxFromMarketInTicks; }
                set { _useMaxFromMarketInTicks = value; }
            }

            public double MaxInMarket
            {
                get { return _maxInMarket; }
                set { _maxInMarket = value; }
            }

            public double MaxInMarketInTicks
            {
                get { return _maxInMarketInTicks; }
                set { _maxInMarketInTicks = value; }
            }

            public bool UseMaxInMarketInTicks
            {
                get { return _useMaxInMarketInTicks; }
                set { _useMaxInMarketInTicks = value; }
            }

            public double MaxGStopOrderSize
            {
                get { return _maxGStopOrderSize; }
                set { _maxGStopOrderSize = value; }
            }

            public DataProvider DataProvider
            {
                get { return (DataProvider)_dataProvider; }
                set { _dataProvider = (int)value; }
            }

            internal NewInstrBasic()
            {
                Init();
            }
            
            /// <summary>
            /// Called from the constructor and from FromStream. Margins and the stop order size
            /// reset to 0, both limits and both tick limits to NaN, both flags to false.
            /// </summary>
            internal void Init()
            {
                _initialMarginReq = _maintenanceMarginReq = 0.0;
                _maxFromMarket = _maxInMarket = double.NaN;
                _maxFromMarketInTicks = _maxInMarketInTicks = double.NaN;
                _useMaxFromMarketInTicks = _useMaxInMarketInTicks = false;
                _maxGStopOrderSize = 0.0;
                _dataProvider = -1;
            }
        }

        /// <summary>
        /// Seven option sensitivities; Init sets all of them, MidVol included, to 0, so an older
        /// message without MidVol reads back as 0.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
        public class Greeks
        {
            public double Delta { get; set; }

            public double Theta { get; set; }

            public double Vega { get; set; }

            public double Rho { get; set; }

            public double Phi { get; set; }

            public double Gamma { get; set; }

            [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Vol")]
            public double MidVol { get; set; }

            internal Greeks()
            {
                Init();
            }

            internal void Init()
            {
                Delta = Theta = Vega = Rho = Phi = Gamma = 0.0;
                MidVol = 0.0;
            }
        }

        /// <summary>
        /// Carries only a DataProvider, which Init and FromStream reset to -1 before each read.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
        public class PriceInfo
        {
            private int _dataProvider;

            internal PriceInfo()
            {
                Init();
            }

            internal void Init()
            {
                _dataProvider = -1;
            }

            public DataProvider DataProvider
            {
                get { return (DataProvider)_dataProvider; }
                set { _dataProvider = (int)value; }
            }
        }

        /// <summary>
        /// Its fields are written by ToStream and read by FromStream in declaration order: id,
        /// flag, flags byte, command byte, count, then the field codes.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
        public class IncrementalSubscription
        {
            /// <summary>
            /// Arbitrary ID which identifies subscription. If this Id is 0, ongoing subscription must be cancelled
            /// </summary>
            public short SubscriptionId { get; set; }

            /// <summary>
            /// If true, always send full trade data   
            /// </summary>
            public bool AlwaysSendFullTradeData { get; set; }

            /// <summary>
            /// Controls what information should be sent as part of subscription
            /// 0x01 - Spread adjustments and order titles
            /// 0x02 - Automation flags and TT (MITS-4954)
            /// </summary>
            [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Flags")]
            public byte SubscriptionFlags { get; set; }

            /// <summary>
            /// Controls delivery of incremental updates
            /// 0x00 - periodic incremental updates
            /// 0x01 - event based incremental updates
            /// </summary>
            public byte SubscriptionCommand { get; set; }

            /// <summary>
            /// Number of fields in this subscription. This value must be equal to number of fields sent with this subscription
            /// </summary>
            public short FieldCount => (short)(this.Fields == null ? 0 : this.Fields.Length);

            // list of fields to be sent by counterparty
            [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
            [System.CLSCompliant(false)]
            public ushort[] Fields { get; set; }
        }

        /// <summary>
        /// Filled only by FromStream; its blob is copied from the stream without being parsed here.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
        public class IncrementalUpdate
        {
            /// <summary>
            /// Starts with message:0 and keeps on increasing with each message. Counter to check if the client has missed any message.
            /// </summary>
            public byte SequenceCounter { get; set; }

            /// <summary>
            /// Format/version of incremental updates in the message.
            /// 0x0 - Legacy/Deep binary format
            /// 0x01 - MFF binary format
            /// </summary>
            public byte Format { get; set; }

            /// <summary>
            /// MsgType informs if this is legacy(0) or MFF(current) format
            /// This size can help identify parts of mff block properly.
            /// </summary>
            public short BlobSize { get; set; }

            /// <summary>
            /// MsgType = 0: Deep block containing Incremental updates field(s) and their data
            /// MsgType = 1: MFF block containing Incremental updates in form of FIX components
            /// </summary>
            [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
            public byte[] Blob { get; set; }
        }

        /// <summary>
        /// Serialized as six doubles followed by RFQReason as an int.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
        public class OptionRFQInfo
        {
            /// <summary>
            /// Partner's bid price
            /// </summary>
            public double PartnerBid { get; set; }
            /// <summary>
            /// Partner's ask price
            /// </summary>
            public double PartnerAsk { get; set; }
            /// <summary>
            /// Trader's bid price
            /// </summary>
            public double TraderBid { get; set; }
            /// <summary>
            /// Trader's ask price
            /// </summary>
            public double TraderAsk { get; set; }
            /// <summary>
            /// Options delta
            /// </summary>
            public double Delta { get; set; }
            /// <summary>
            /// Options mid vol
            /// </summary>
            public double MidVol { get; set; }
            /// <summary>
            /// Reason code for RFQ
            /// 0: OK, RFQ received successfully
            /// 2: UI Not running
            /// 3: No RFQ email address for counterparty
            /// 4: The negotiation is locked, user timed out, RFQ refused
            /// 5: SendRFQMain was called, but the count of negotiations is 0
            /// 6: Dealing script error
            /// 7: SendRequest message is NULL or Failed.
            /// 8: UI Doesn't exist
            /// 9: No Negotiation with given ID currently exist
            /// </summary>
            public int RFQReason { get; set; }
        }

        /// <summary>
        /// Serialized as a single int, RFQReason.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
        public class SpotRFQInfo
        {
            /// <summary>
            /// Reason code for RFQ
            /// 0: OK, RFQ received successfully
            /// 1: RFQ Timeout
            /// 2: UI Not running
            /// 3: No RFQ email address for counterparty
            /// 4: The negotiation is locked, user timed out, RFQ refused
            /// 5: SendRFQMain was called, but the count of negotiations is 0
            /// </summary>
            public int RFQReason { get; set; }
        }

        /// <summary>
        /// An algorithmic strategy id followed by a list of raw items whose total byte size is sent
        /// as a length prefix.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
        public class RawAlgorithmicStrategyData
        {
            /// <summary>
            /// Identifies the binary structure. ID of the algorithmic strategy
            /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId="ID")]
            public int AlgorithmicStrategyID { get; set; }

            /// <summary>
            /// Recomputed on every read by summing the Size of each item; it is 0 when Items is
            /// empty.
            /// </summary>
            public int DataSize
            {
                get
                {
                    int size = 0;
                    foreach(var item in Items)
                    {
                        size += item.Size;
                    }

                    return size;
                }
            }

            /// <summary>
            /// The setter is private so the list object is never replaced; FromStream clears it and
            /// refills it in place.
            /// </summary>
            public IList<RawAlgorithmicStrategyDataItem> Items { get; private set; }

            public RawAlgorithmicStrategyData()
            {
                Items = new List<RawAlgorithmicStrategyDataItem>();
            }
        }
    }
}
