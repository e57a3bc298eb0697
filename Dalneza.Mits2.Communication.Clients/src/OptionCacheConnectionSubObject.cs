/*
 * Sends option-root requests over the connection and turns the matching replies into calls on the
 * attached OptionCache. RequestByOptionRootId writes a sub-type byte, the root id and a
 * length-prefixed hash, and sends them as a contract-option message. Incoming messages go through
 * TreatMessage, which rewinds the body, reads the sub-type and hands root-id replies to
 * TreatRequestByOptionRootIdMessage. That handler reports an error code, or tells the cache to
 * keep its data when the hash matches, or feeds the body to the shared ADO handler and converts
 * the finished table into option records. Invalidate resets both the base cached data and that
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Enums;

namespace Dalneza.Mits2.Communication.Clients
{
	internal class OptionCacheConnectionSubObject : ConnectionSubObject, IOptionCacheConnectionHandler, IDisposable
	{
        private readonly AdoDataStreamHandler _adoHandler;
        
        public override bool         RequireThreadSyncForTreatMessage
        {
            get { return false; }
        }

        public OptionCacheConnectionSubObject(IConnectionInternal connection)
            : base (connection)
        {
            this._adoHandler    = new AdoDataStreamHandler();
        }
        
        public bool  RequestByOptionRootId(int optionRootId, byte[] dataHash)
        {
            var   message = new MsgStream();
            message.WriteByte((byte)ContractOptionMessageSubTypes.RequestByOptionRootId);
            message.WriteInt(optionRootId);

            // A null hash becomes a 16-byte zeroed array, so the length prefix and the byte block
            // are still written.
            if (dataHash == null)
                dataHash = new byte[16];
            message.WriteInt(dataHash.Length);
            message.WriteByteArray(dataHash);

            return Send(MessageTypes.CONTRACT_OPTION_MESSAGE, message);
        }
        
        public override bool  IsMessageTypeSupported(MessageTypes type)
        {
            return (type == MessageTypes.CONTRACT_OPTION_MESSAGE);
        }
        
        public override bool  TreatMessage(MitsMessage message)
        {
            if (!IsMessageTypeSupported(message.Type))
                return false;
            
            // The body is read again from its start, so the sub-type byte is always the first
            // value read, whatever read it before.
            message.Body.Position = 0;
            if (Log.IsDebugEnabled)
                Log.DebugFormat("OptionCache msg: Type={0} Length={1} ", message.Type, message.Length);
            
            switch(message.Type)
            {
                case MessageTypes.CONTRACT_OPTION_MESSAGE:
                {
                    var   subType = (ContractOptionMessageSubTypes) message.Body.ReadByte();

                    switch(subType)
                    {
                        case ContractOptionMessageSubTypes.RequestByOptionRootId:
                            return TreatRequestByOptionRootIdMessage(message);
                    }
                    // Unknown sub-types and other message types return false, and nothing reaches
                    // the cache.
                    return false;
                }
                        
                default:
                    return false;
            }
        }

        private bool  TreatRequestByOptionRootIdMessage(MitsMessage message)
        {
            // The first int is an error code when non-zero: the cache is then called with null
            // options and a null hash, and nothing more is read. On the success path it is 0 and
            // is still passed on.
            var   errorOrChunkSize = message.Body.ReadInt();
            var   optionRootId     = message.Body.ReadInt();
            if (errorOrChunkSize != 0)
                return OptionCache.ReceiveOptionDataFromOptionRootIdQuery(optionRootId, errorOrChunkSize, null, null);

            var   hasMoreData  = message.Body.ReadBoolean();
            var   hashSize     = message.Body.ReadInt();
            // A negative size, or one larger than the bytes left, returns false before any
            // allocation or cache call.
            if (hashSize < 0 || !message.Body.CanReadBytes(hashSize))
                return false;
            var   dataHash     = new byte[hashSize];

            message.Body.Read(dataHash, 0, hashSize);
            // When the cache reports that the hash matches, no table data is read, and the cache
            // is told to keep what it holds.
            if (OptionCache.ValidHashMatch(optionRootId, dataHash))
            {
                OptionCache.KeepExistingData(optionRootId);
                return true;
            }
            
            // At least one byte must remain for the first-chunk flag; otherwise the reply is
            // rejected.
            if (!message.Body.CanReadBytes(1))
                return false;
            var   isFirstChunk       = message.Body.ReadBoolean();
            var   headers            = new AdoDataMessageHeader { FirstChunk = isFirstChunk, MoreData = hasMoreData };
            // The root id, as a string, is passed to the ADO handler together with the first-chunk
            // and more-data flags, so it can join chunks across messages. Only a non-null table is
            // converted and delivered.
            if (_adoHandler.ReadDataTableFromMultipartAdoFormat(message.Body, false, headers, optionRootId.ToString(), out var table) && table != null)
                return OptionCache.ReceiveOptionDataFromOptionRootIdQuery(optionRootId, errorOrChunkSize, BuildOptionInfos(optionRootId, table), dataHash);
            
            // With no table and no further chunks announced, the query still ends with an empty
            // list. With more chunks to come, it returns true and waits for the next message.
            if (!hasMoreData)
                return OptionCache.ReceiveOptionDataFromOptionRootIdQuery(optionRootId, errorOrChunkSize, new List<IOptionInfo>(0), dataHash);
            return true;
        }
        
        /// <summary>
        /// Builds one OptionInfo per table row, all tagged with the requested root id, and keeps
        /// the rows' order.
        /// </summary>
        private static List<IOptionInfo>  BuildOptionInfos(int optionRootId, DataTable table)
        {
            var   list = new List<IOptionInfo>(table.Rows.Count);
            
            foreach (DataRow row in table.Rows)
            {
                var   uic              = row.GetFieldValue<int>("UIC");
                var   expiryDate       = row.GetFieldValue<DateTime>("ExpiryDate", DateTimeKind.Unspecified);
                var   lastTrading      = row.GetFieldValue<DateTime>("LastTradingDate", expiryDate, DateTimeKind.Unspecified);

                // Only the hour and minute are checked. An expiry at 00:00 (seconds ignored) with
                // last trading at 17:30:15 becomes the expiry day at 17:30:15.
                if (expiryDate.Hour == 0 && expiryDate.Minute == 0)
                    expiryDate         = new DateTime(expiryDate.Year, expiryDate.Month, expiryDate.Day, lastTrading.Hour, lastTrading.Minute, lastTrading.Second, DateTimeKind.Unspecified);

                var   expiryDay        = row.GetFieldValue<int>("ExpiryDay");
                var   expiryMonth      = row.GetFieldValue<int>("ExpiryMonth");
                var   expiryYear       = row.GetFieldValue<int>("ExpiryYear");
                            
                // Only the exact strings "P" and "C" are mapped; any other value, null included,
                // gives NA.
                var   putCall          = row.GetFieldValue<string>("PutCall") switch
                                         {
                                             "P" => PutCallType.Put,
                                             "C" => PutCallType.Call,
                                             _   => PutCallType.NA,
                                         };

                var   strike           = row.GetFieldValue<double>("Strike");
                var   underlyingUic    = row.GetFieldValue<int>("UnderlyingUIC");
                var   tradable         = row.GetFieldValue<bool>("Tradable");
                var   symbolCode       = row.GetFieldValue<string>("SymbolCode");
                
                list.Add(new OptionInfo
                         {
                             OptionRootId  = optionRootId,
                             Uic           = uic,
                             Symbol        = symbolCode,
                             UnderlyingUic = underlyingUic,
                             Expiry        = new OptionExpiryDate(expiryDay, expiryMonth, expiryYear, expiryDate, lastTrading),
                             Strike        = strike,
                             PutCallType   = putCall,
                             Tradable      = tradable,
                         });
            }
            
            return list;
        }

        public IConnectionSubObject  SubObject
        {
            get { return this; }
        }

        public OptionCache  OptionCache { get; set; }
        
        /// <summary>
        /// Clears cached data in the base and resets the ADO handler, so chunks held for a partly
        /// received table are not joined with later replies.
        /// </summary>
        public void  Invalidate()
        {
            InvalidateCachedData();
            _adoHandler.Clear();
        }
	}
}
