/*
 * Keeps a client-side table of price subscriptions for one connection, turns subscribe,
 * unsubscribe and trade requests into sTmPriceFeed messages, and turns incoming ones back into
 * cached values and events. Callers name a subscription by its UniqueId, but the wire and
 * _subscriptions use a ServerSubscriptionId from a separate counter, so FindSubscription bridges
 * the two by scanning. Outgoing entries are packed into SubscriptionMessageData batches and sent
 * together, and after each standard login every stored subscription is queued again. Incoming
 * updates pass ValidateMessage, then TreatMessage caches the values, settles Pending status and
 * raises events while DeferEvents is on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Text;

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients.Trade;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients.PriceFeed
{
    internal class PriceFeed : ConnectionSubObject, IPriceFeed
    {

        /// <summary>
        /// Specifies the maximum number of fields for a single price subscription, i.e. the maximum of fields that can be subscribed to
        /// via <see cref="SubscribeList" /> or <see cref="Subscribe(PriceFeedSubscriptionParameters, PriceFeedField[])"/>.
        /// </summary>
        public Int32 PriceSubscriptionExMaxFields { get; } = PRICE_SUBSCRIPTION_EX_MAX_FIELDS;


        // M2.1 sTd_PriceSubscriptionEx compatible, base subscription available via GetSubscribedFields(...)
        private const int PRICE_SUBSCRIPTION_EX_MAX_FIELDS = 40;

        /// <summary>
        /// Next caller-facing id handed out by GetSubscriptionId when a caller passes a negative
        /// SubscriptionId. It starts at 0 and ClearAllSubscriptions sets it back to 0, so ids are
        /// handed out again from 0 after UnsubscribeAll or Dispose.
        /// </summary>
        private int _nextSubscriptionId;
        /// <summary>
        /// Stored subscriptions keyed by ServerSubscriptionId, the id that incoming update and
        /// trade reply messages carry. Lookups by the caller's UniqueId need FindSubscription's
        /// linear scan instead. A subscription replaced because its parameters changed gets a new
        /// key rather than reusing the old one.
        /// </summary>
        private readonly Dictionary<int, PriceSubscription> _subscriptions = new Dictionary<int, PriceSubscription>();
        /// <summary>
        /// Server-side ids begin at 1000000 and only grow. Unlike _nextSubscriptionId this counter
        /// is never reset, so within this object a recreated or replaced subscription does not
        /// share a wire id with an earlier one.
        /// </summary>
        private int _nextServerSubscriptionId = 1000000;

        #region Constructor/Destructor

        public PriceFeed(IConnectionInternal connection)
            : base(connection)
        {
        }


        /// <summary>
        /// Supression for disposing
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup runs only when disposing is true. The DisposePriceFeed message goes
            // out only if this object was not disposed before and the connection is still logged
            // in, so a repeated Dispose, or one after logout, sends nothing. The check runs before
            // base.Dispose is called.
            if (disposing)
            {
                if ((false == IsDisposed)
                  && (Connection.IsLoggedIn)
                  )
                {
                    // Do not send the last unsubscription, it makes no fraction as the server sends:
                    //  "Invalid subscription message." (Program error)

                    // Send disposed Message
                    MsgStream streamLogOutUk = new MsgStream(1);
                    streamLogOutUk.WriteByte((byte)SubscribeSubFunc.DisposePriceFeed);
                    Send(MessageTypes.sTmPriceFeed, streamLogOutUk);
                }

                // Local state is cleared whether or not the message was sent, which also resets
                // the caller id counter to 0.
                ClearAllSubscriptions();

                // Dropping every handler releases the subscribers this object holds, and the raise
                // methods below skip a null handler, so nothing raised later reaches them.
                PriceFeedUpdate = null;
                SubscriptionRejected = null;
                RequestExecuteTradeRejected = null;
                TradeExecuted = null;
            }

            base.Dispose(disposing);
        }


        /// <summary>
        /// Resets the list of subscriptions. Also resets the subscription ID count to 0.<br/>
        /// (It is assumed the subscriptions cleared are immediately recreated in the same order with the same IDs.
        /// </summary>
        /// <remarks>
        /// NOTE:
        /// This function must not be called if resubscribings are to be done on reconnection. However, throwing away all
        /// subscriptions also requires to reset the subscription ID count.
        /// </remarks>
        protected void ClearAllSubscriptions()
        {
            // Only the local table and the caller id counter are touched; nothing is sent to the
            // server here, and _nextServerSubscriptionId keeps counting, so server ids are not
            // reused.
            _subscriptions.Clear();
            _nextSubscriptionId = 0;
        }
        #endregion Constructor/Destructor


        /// <summary>
        /// nach Login bereits vorhandene Subscriptions erneut ausführen
        /// </summary>
        public override void TreatLogInCompleted()
        {
            // ReSubscribe runs only for a standard login; any other login leaves the stored
            // subscriptions unsent.
            if (Connection.IsLoggedInStandard == false)
                return;

            // Resending keeps each entry's stored server id, so updates after the new login land
            // on the same _subscriptions entries and the caller's UniqueIds stay valid.
            ReSubscribe();
        }


        public override bool IsMessageTypeSupported(MessageTypes type)
        {
            // TreatMessage uses this as its first filter and returns false for every other message
            // type.
            return (type == MessageTypes.sTmPriceFeed);
        }


        /// <summary>
        /// Returns a <see cref="bool"/> indicating whether the specified field is allwed for subscription
        /// in this priceFeed object. <br/>
        /// It differs from the definitions in dealing and tradingService, and from special IDs like
        /// Activate- or DeactivateReason.
        /// </summary>
        /// <param name="fieldId">The <see cref="PriceFeedField"/> to check.</param>
        /// <returns>A <see cref="bool"/> value indicating whether the specified field is allowed for subscription.</returns>
        private static bool IsSubscriptionAllowed(PriceFeedField fieldId)
        {
            // The plain market-data fields (Bid, Ask, Mid, ...; ids below the 32768 flag bit) are
            // what the price modules subscribe to; the list below adds the special ids allowed here.
            if ((int)fieldId > 0 && (int)fieldId < 32768 && Enum.IsDefined(typeof(PriceFeedField), fieldId))
                return true;

            // Ids that fail the range test above (zero or negative, at or above 32768, or not
            // defined in the enum) pass only if listed here; any other value makes ValidateFields
            // throw an ArgumentException naming the field.
            switch (fieldId)
            {
                case PriceFeedField.PriceTypeBid:
                case PriceFeedField.PriceTypeAsk:
                case PriceFeedField.PriceTypeHigh:
                case PriceFeedField.PriceTypeLow:
                case PriceFeedField.PriceTypeLastPrice:
                case PriceFeedField.PriceTypeHistOpen:
                case PriceFeedField.PriceTypeHistHigh:
                case PriceFeedField.PriceTypeHistLow:
                case PriceFeedField.PriceTypeHistClose:
                case PriceFeedField.TradingFrozen:
                case PriceFeedField.TradingFrozenReason:
                case PriceFeedField.Open:
                case PriceFeedField.Close:
                case PriceFeedField.SpotExposurePrimary:
                case PriceFeedField.MarketCode:
                case PriceFeedField.Quality:
                case PriceFeedField.ActualPrice:
                case PriceFeedField.LotSize:
                case PriceFeedField.MinQuoteLifeTime:
                case PriceFeedField.ValueDate:
                case PriceFeedField.FxSpotBid:
                case PriceFeedField.FxSpotAsk:
                case PriceFeedField.SpotExposureSecondary:
                case PriceFeedField.UseReceiveTime:
                case PriceFeedField.MaxLimitStopMarkupValue:
                case PriceFeedField.SupportedOrderTypes:
                case PriceFeedField.TickId:
                case PriceFeedField.LotSizeStep:
                case PriceFeedField.MinLots:
                case PriceFeedField.MaxLots:
                case PriceFeedField.StepLots:
                case PriceFeedField.DefaultLots:
                case PriceFeedField.AskTime:
                case PriceFeedField.Currency1:
                case PriceFeedField.Currency2:
                case PriceFeedField.NonEstablishedPeriod:
                case PriceFeedField.MarkToMarketBookId:
                case PriceFeedField.Symbol:
                case PriceFeedField.PriceConversionFactor:
                case PriceFeedField.InstrumentName:
                case PriceFeedField.ContractSize:
                case PriceFeedField.PriceLastTradeTime:
                case PriceFeedField.BuyMarginAmount:
                case PriceFeedField.SellMarginAmount:
                case PriceFeedField.PriceTypeMasterBid:
                case PriceFeedField.PriceTypeMasterAsk:
                case PriceFeedField.PriceTypeMasterLastPrice:
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Returns false for foreign message types, packets too short to hold a sub-function, and
        /// packets that fail ValidateMessage. Returns true once a price-feed message has been
        /// consumed, including acknowledgements it ignores and updates for ids that are not stored.
        /// </summary>
        public override bool TreatMessage(MitsMessage message)
        {
            if (IsMessageTypeSupported(message.Type)==false)
                return false;

            // The data is rewound before the body is read, so the first byte read below is the
            // sub-function that selects the branch.
            message.Data.Position = 0;

            if (!message.Body.CanReadBytes(1))
            {
                Log.Error("PriceFeed: Message is invalid. Packet too short. < 2 bytes");
                return false;
            }

            SubscribeSubFunc subFunc = (SubscribeSubFunc)message.Body.ReadByte();

            if (Log.IsDebugEnabled)
                Log.DebugFormat("PriceFeed.TreatMessage: SubscribeSubFunc={0}", subFunc);

            // Trade2 and UnSubscribeAll replies carry nothing this object acts on and are consumed
            // without parsing; UnsubscribeAll already cleared the local table before sending its
            // request.
            if (subFunc == SubscribeSubFunc.Trade2 ||
                subFunc == SubscribeSubFunc.UnSubscribeAll)
            {
                return true;
            }
            else if (subFunc == SubscribeSubFunc.TradeMulti2)
            {
                // TradeMulti2 carries the outcome of a RequestExecuteTrade and is parsed by
                // TreatTradeResponseMessage from the position right after the sub-function byte.
                return TreatTradeResponseMessage(message);
            }

            // Debug: Validate message
            string errorText;

            // ValidateMessage walks the whole packet from offset 0 and restores the position
            // afterwards, so the loop below starts just after the sub-function with the full
            // layout already known to fit. Any remaining sub-function other than Update fails here
            // and the message is reported as not treated.
            if (!ValidateMessage(message.Body, out errorText))
            {
                Log.ErrorFormat("PriceFeed.ValidateMessage: Message is invalid. {0}", errorText);
                return false;
            }

            // Got price feed updating messages
            try
            {
                // Events raised inside the loop go through the deferred mode switched on here; the
                // finally block switches it off, where the deferred events are processed, even
                // when reading throws.
                DeferEvents(true);

                // Update layout: a byte with the number of updates, then per update an int server
                // subscription id, a byte field count and that many fields, each a ushort id, a
                // short length and the data.
                int no_of_updates = message.Body.ReadByte();

                for (int i = 0; i < no_of_updates; i++)
                {
                    int subscriptionId = message.Body.ReadInt();
                    int noFields = message.Body.ReadByte();

                    List<PriceFeedData> fields;

                    // An id not in the table gets no list, but its fields are still read below so
                    // the stream stays aligned for the next update in the same packet.
                    if (_subscriptions.ContainsKey(subscriptionId))
                        fields = new List<PriceFeedData>(noFields);
                    else
                        fields = null;

                    for (int j = 0; j < noFields; j++)
                    {
                        PriceFeedField fieldId = (PriceFeedField)message.Body.ReadUShort();


                        Int32 valueLength = message.Body.ReadShort();

                        if (fields != null)
                        {    
                           // The value is taken as a double from the start of the field data; the
                           // SkipBytes call below is what moves past the declared length, whatever
                           // that length is.
                           Double value = message.Body.PeekDouble();
                           fields.Add(new PriceFeedData(fieldId, value));
                        }
                        message.Body.SkipBytes(valueLength);
                    }

                    PriceSubscription subscription;

                    // An update with no fields raises nothing and leaves the status unchanged; the
                    // lookup here fetches the entry the ContainsKey check above already found.
                    if (fields != null && 
                        fields.Count > 0 && 
                        _subscriptions.TryGetValue(subscriptionId, out subscription))
                    {
                        // Cached values and trade data are updated before the status check, so
                        // they hold the newest values even when the subscription is rejected in
                        // the same step.
                        UpdateSubscriptionData(subscription, fields);

                        if (subscription.Status == SubscribeStatus.Pending)
                        {
                            // Pending means that no data was received yet
                            bool dataReceived = fields.Exists( pfd => pfd.Value != -1d && 
                                                                pfd.Field != PriceFeedField.PriceTypeMasterBid && 
                                                                pfd.Field != PriceFeedField.PriceTypeMasterAsk && 
                                                                pfd.Field != PriceFeedField.PriceTypeMasterLastPrice);

                            // Example: a Pending subscription whose first update holds Bid=-1 and
                            // MasterBid=1.2 has no dataReceived, since -1 marks a missing value
                            // and master prices do not count. It becomes OK only if that update is
                            // exactly one TradingFrozen field; otherwise it is rejected.
                            bool activateResultNOK = 
                                        fields.Count == 1 && 
                                        fields[0].Field== PriceFeedField.TradingFrozen;
   
                            // In the rejection branch Status must be set to Error before
                            // RejectReason is assigned, because the Status setter resets
                            // RejectReason to sTrR_NoRejectError for every status other than
                            // Error.
                            if (dataReceived || activateResultNOK)
                            {
                                // Set to OK
                                subscription.Status = SubscribeStatus.OK;
                            }
                            else
                            {
                                // Reject
                                subscription.Status = SubscribeStatus.Error;

                                // default Reason
                                RejectReason rejectReason = RejectReason.sTrR_Denied;

                                // Some checks for Reason
                                if (subscription.Instrument.Type == InstrumentTypes.InstrumentForward && noFields == 1)
                                {
                                    // InvalidDate is reported only for a forward whose update held
                                    // exactly one field, ValueDate, with the value -1; noFields is
                                    // the wire count, which for a stored subscription equals
                                    // fields.Count. Every other rejection keeps sTrR_Denied.
                                    if (fields[0].Field == PriceFeedField.ValueDate)
                                    {
                                        if (fields[0].Value == -1d)
                                        {
                                            rejectReason = RejectReason.sTrR_InvalidDate;
                                        }
                                    }
                                }

                                // Set Reason
                                subscription.RejectReason = rejectReason;

                                // Raise event
                                RaiseSubScriptionRejected(subscription);
                            }
                        }

                        // Checked again after the Pending step, so the very update that turns a
                        // subscription OK is also delivered. Subscriptions in Error raise no
                        // PriceFeedUpdate.
                        if (subscription.Status == SubscribeStatus.OK)
                        {
                            RaisePriceUpdate( subscription, fields);
                        }
                    }
                }
            }
            finally
            {
                // Now process defered messages
                DeferEvents(false);
            }

            return true;
        }

        /// <summary>
        /// Only fields already in the subscription are cached, since SetData ignores the rest;
        /// RaisePriceUpdate still receives the full list, including fields the server sent that
        /// were not subscribed.
        /// </summary>
        private void UpdateSubscriptionData(PriceSubscription subscription, IEnumerable<PriceFeedData> fields)
        {
            if (fields != null)
            {
                foreach (PriceFeedData pfd in fields)
                {
                    subscription.SetData(pfd.Field, pfd.Value);

                    // For a forward, a ValueDate update replaces the ForwardDate in the
                    // subscription's own contract copy, keeping its date type; later
                    // PriceFeedUpdate and rejection events carry that updated copy.
                    if (pfd.Field == PriceFeedField.ValueDate)
                    {
                        // Pass value (will use DateTime conversion from Double)
                        DateTime newValueDate = pfd.ValueAsDateTime;
                        subscription.UpdateValueDate(newValueDate);
                    }

                    // Update trade data as well.
                    if (subscription.TradeData != null)
                    {
                        // TradeData exists only while TradingFrozen is subscribed. Bid and Ask
                        // become the spot prices TradeInternal later copies into dealer prices,
                        // and ValueDate becomes the trade's value date; these writes happen even
                        // for fields the subscription does not cache.
                        switch (pfd.Field)
                        {
                            case PriceFeedField.PriceTypeBid:
                                subscription.TradeData.SpotBid = pfd.Value;
                                break;
                            case PriceFeedField.PriceTypeAsk:
                                subscription.TradeData.SpotAsk = pfd.Value;
                                break;
                            case PriceFeedField.ValueDate:
                                // Pass value (will use DateTime conversion from Double)
                                DateTime newValueDate = pfd.ValueAsDateTime;
                                subscription.TradeData.ValueDate = newValueDate;
                                break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Gets the instrument type for subscription accounting for indices in shares
        /// Fixes Incident 772464 - no real-time price for UK 100 and some other shares
        /// JIRA MTRADERM2CSC-60 Instrument type Share Index1(1024) no longer works in protocol version 8.1.36.1 with CsComm 2.97 / 868
        /// When subscribing for Instrument Shares with the new InstrumentType ShareIndex (1024), server ignores the type, and subscribes the Share as InstrumentTypeShare
        /// Fixed for this specific scenario, while keeping it working with blotters / our previous implementation
        /// </summary>
        /// <param name="instrumentType"></param>
        /// <returns></returns>
        private static InstrumentTypes CompensateShareIndices(InstrumentTypes instrumentType)
        {
            // Only the exact ShareIndex value is widened by adding the stock-share flag; values
            // that already combine flags, and all other types, are returned unchanged.
            // PrepareForSendingSubscription applies this to the wire value only, so the stored
            // Instrument keeps its own type.
            if (instrumentType == InstrumentTypes.ShareIndex)
                return InstrumentTypes.ShareIndex | InstrumentTypes.InstrumentStockShare;

            return instrumentType;
        }

        private void ReSubscribe()
        {
            // With an empty table nothing is sent.
            if (_subscriptions.Count > 0)
            {
                IList<SubscriptionMessageData> moreSubscriptionData = null;

                // put all subscription in one stream 
                foreach (KeyValuePair<int, PriceSubscription> subsr in _subscriptions) // iterate all subscriptions
                {
                    // Resetting to Pending means the first update after login settles OK or Error
                    // again, and may raise SubscriptionRejected a second time.
                    PriceSubscription subscription = subsr.Value;
                    // Pending, in case ReSubscribe is repeated:
                    subscription.Status = SubscribeStatus.Pending;

                    // Each entry is queued with its full stored field set and its existing server
                    // id; IsFullSubscriptionMessage decides how many batches that takes.
                    PrepareForSendingSubscription(subscription, subscription.PriceFeedFields, ref moreSubscriptionData);
                } // end iterate all subscriptions

                // Sending stops at the first failing batch; statuses of unsent entries stay
                // Pending and nothing is retried here.
                bool sendResult = SendSubscriptionMessages(moreSubscriptionData);
                // next lines of code are left for the future because of possible diagnostic need
                if (sendResult == false)
                    Log.Error("PriceFeed.ReSubscribe - failed to send subscription message");
            }
        }

        /// <summary>
        /// Appends one entry to the current batch: int instrument type, symbol and account as
        /// Unicode strings, double amount, the forward date for forwards only, int server id, then
        /// a byte field count and one ushort per field. The count fits one byte because field sets
        /// are held to at most 40 by ValidateFields and ValidateExistingSubscriptions.
        /// </summary>
        private static void PrepareForSendingSubscription(PriceSubscription subscription, ICollection<PriceFeedField> fields, ref IList<SubscriptionMessageData> subscriptionData)
        {
            // Assemble subscriptions in one send stream
            SubscriptionMessageData messageData = GetSubscriptionMessageData(ref subscriptionData);
            // The batch count is raised before the entry is written; SendSubscriptionMessage later
            // writes it as the header's count byte.
            messageData.SubscriptionCount++;
            MsgStream sendSubscriptions = messageData.MessageData;

            // Subscribe to the subscripton object with the exchange
            // ADD Subscription to the list of Instruments
            sendSubscriptions.WriteInt((Int32)CompensateShareIndices(subscription.Instrument.Type));
            sendSubscriptions.WriteUnicodeString(subscription.Instrument.Symbol);
            sendSubscriptions.WriteUnicodeString(subscription.AccountId);

            sendSubscriptions.WriteDouble(subscription.Amount);
            // Forward entries carry one extra date; without ContractParameters DateTime.MinValue
            // is written, although ValidateSubscriptionParameters demands them when a forward is
            // subscribed.
            if (subscription.Instrument.Type == InstrumentTypes.InstrumentForward)
            {
                DateTime valueDate = subscription.ContractParameters != null ? subscription.ContractParameters.ForwardDate.Date : DateTime.MinValue;
                sendSubscriptions.WriteDateTime(valueDate.Date);
            }

            sendSubscriptions.WriteInt(subscription.ServerSubscriptionId);

            // Only the fields passed in are listed: for AddSubscriptions that is the caller's
            // field array of this call, for ReSubscribe the whole stored set.
            sendSubscriptions.WriteByte((byte)fields.Count);
            foreach (PriceFeedField priceFeedField in fields)
            {
                sendSubscriptions.WriteUShort((UInt16)priceFeedField);
            }
        }

        /// <summary>
        /// Appends an unsubscribe entry: int server id, then either a zero byte, meaning the whole
        /// subscription, or the number of removedFields followed by their ushort ids. The form is
        /// chosen by whether the caller's fields are empty, not by removedFields.
        /// </summary>
        private static void PrepareForSendingUnsubscribe(PriceSubscription subscription, ICollection<PriceFeedField> fields, ICollection<PriceFeedField> removedFields, ref IList<SubscriptionMessageData> subscriptionData)
        {
            // Assemble subscriptions in one send stream
            SubscriptionMessageData messageData = GetSubscriptionMessageData(ref subscriptionData);
            messageData.SubscriptionCount++;
            MsgStream sendSubscriptions = messageData.MessageData;

            // Subscribe to the subscripton object with the exchange
            // ADD Subscription to the list of Instruments
            sendSubscriptions.WriteInt(subscription.ServerSubscriptionId);

            if (fields == null || fields.Count == 0)
            {
                sendSubscriptions.WriteByte((byte)0);
            }
            else
            {
                sendSubscriptions.WriteByte((byte)removedFields.Count);
                foreach (PriceFeedField priceFeedField in removedFields)
                {
                    sendSubscriptions.WriteUShort((UInt16)priceFeedField);
                }
            }
        }

        /// <summary>
        /// Creates the list on first use through the ref parameter, so callers start with null and
        /// get the list back. It returns the last batch while it has room and otherwise appends a
        /// new one; example: 300 small entries give batches of 255 and 45, while large entries open
        /// a new batch once the stream has passed 2800 bytes.
        /// </summary>
        private static SubscriptionMessageData GetSubscriptionMessageData(ref IList<SubscriptionMessageData> subscriptionData)
        {
            if (subscriptionData == null)
            {
                subscriptionData = new List<SubscriptionMessageData>();
            }

            SubscriptionMessageData messageData = null;
            if (subscriptionData.Count > 0)
            {
                messageData = subscriptionData[subscriptionData.Count - 1];
            }

            if (messageData != null && IsFullSubscriptionMessage(messageData.SubscriptionCount, messageData.MessageData))
            {
                messageData = null;
            }

            if (messageData == null)
            {
                messageData = new SubscriptionMessageData();
                subscriptionData.Add(messageData);
            }

            return messageData;
        }

        /// <summary>
        /// The 255 cap matches the single count byte written by both the subscribe and the
        /// unsubscribe header.
        /// </summary>
        private static bool IsFullSubscriptionMessage(Int32 subscriptionCount, MsgStream msgStream)
        {
            // NOTE
            // Is there enough space for subscription, 0xFFFF is the maximum lenght
            // if the lenght is greater than 2800 then start new msg. We also should subtract the
            // lenght of the header. Must be careful so we don't divide the packet to two.
            // Start new message if greater than 2800 bytes.
            return (msgStream.Position > 2800) || (subscriptionCount >= 255);
        }

        /// <summary>
        /// Sends batches in order and returns false at the first one whose send fails, leaving
        /// later batches unsent. Batches with no entries are skipped, and a null list counts as
        /// success with nothing sent.
        /// </summary>
        private bool SendSubscriptionMessages(IEnumerable<SubscriptionMessageData> subscriptionData)
        {
            if (subscriptionData != null)
            {
                foreach (SubscriptionMessageData messageData in subscriptionData)
                {
                    if (messageData.SubscriptionCount > 0)
                    {
                        bool sendResult = SendSubscriptionMessage(messageData.SubscriptionCount, messageData.MessageData);
                        if (!sendResult)
                        {
                            Log.Error("PriceFeed.SendSubscriptionMessages - failed to send subscription message");
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same pattern as SendSubscriptionMessages, applied to unsubscribe batches.
        /// </summary>
        private bool SendUnsubscriptionMessages(IEnumerable<SubscriptionMessageData> subscriptionData)
        {
            if (subscriptionData != null)
            {
                foreach (SubscriptionMessageData messageData in subscriptionData)
                {
                    if (messageData.SubscriptionCount > 0)
                    {
                        bool sendResult = SendUnSubscriptionMessage(messageData.SubscriptionCount, messageData.MessageData);
                        if (!sendResult)
                        {
                            Log.Error("PriceFeed.SendUnsubscriptionMessages - failed to send unsubscription message");
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Header: SubscribeEx sub-function, two reserved zero bytes, the entry count as one byte,
        /// then the batch bytes in the order they were written.
        /// </summary>
        private Boolean SendSubscriptionMessage(Int32 noOfSubscriptions, MsgStream sendSubscriptions)
        {
            // Send it off
            MsgStream subscribeMsg = new MsgStream();
            subscribeMsg.WriteByte((byte)SubscribeSubFunc.SubscribeEx);
            subscribeMsg.WriteByte(0x00); // Reserved fields. Must be zero!
            subscribeMsg.WriteByte(0x00);
            subscribeMsg.WriteByte((byte)noOfSubscriptions);
            subscribeMsg.WriteStream((byte[])sendSubscriptions);

            return Send(MessageTypes.sTmPriceFeed, subscribeMsg);
        }

        /// <summary>
        /// The unsubscribe header has no reserved bytes: sub-function, entry count byte, then the
        /// batch.
        /// </summary>
        private Boolean SendUnSubscriptionMessage(Int32 noOfSubscriptions, MsgStream sendSubscriptions)
        {
            // Send it off
            MsgStream unsubscribeMsg = new MsgStream();
            unsubscribeMsg.WriteByte((byte)SubscribeSubFunc.Unsubscribe);
            unsubscribeMsg.WriteByte((byte)noOfSubscriptions);
            unsubscribeMsg.WriteStream((byte[])sendSubscriptions);

            return Send(MessageTypes.sTmPriceFeed, unsubscribeMsg);
        }

        /// <summary>
        /// Reply layout after the sub-function: int server subscription id, then a TradeData
        /// record. An unreadable record returns false; a reply for an id no longer stored is
        /// consumed with true and raises nothing.
        /// </summary>
        private bool TreatTradeResponseMessage(MitsMessage message)
        {
            Int32 serverSicedId = message.Body.ReadInt();

            TradeData data = new TradeData();
            if (data.FromStream(message.Body) == false)
            {
                return false;
            }

            PriceSubscription subscription;
            if (_subscriptions.TryGetValue(serverSicedId, out subscription))
            {
                // sTrR_NoRejectError marks success; any other code raises
                // RequestExecuteTradeRejected with the side, amount and price read from the reply.
                if (data.ErrorCode != RejectReason.sTrR_NoRejectError)
                {
                    RaiseTradeRejected(serverSicedId,
                                       subscription.UniqueId,
                                       subscription.Instrument,
                                       subscription.AccountId,
                                       data.BuySell,
                                       data.Amount,
                                       data.Price,
                                       data.ErrorCode
                                      );
                }
                else
                {
                    RaiseTradeExecuted(serverSicedId,
                                       subscription.UniqueId,
                                       subscription.Instrument,
                                       subscription.AccountId,
                                       data.OrderId,
                                       data.BuySell,
                                       data.Amount,
                                       data.Price,
                                       data.ValueDate
                                      );
                }
            }

            return true;
        }


        /// <summary>
        /// Dry-runs the Update layout from offset 0 without interpreting values, counting bytes as
        /// it goes, and requires the count to equal the stream length exactly, so truncated and
        /// trailing data both fail. Example: one update with one 8-byte field totals 1+1+4+1+2+2+8
        /// = 19 bytes. The finally block restores the caller's position on every path.
        /// </summary>
        private static bool ValidateMessage(MsgStream checkData, out string errorText)
        {
            Int32 bodyPos = checkData.Position;

            try
            {
                checkData.Position = 0;

                Int32 thePacketSize = 0;

                if (!checkData.CanReadBytes(2))
                {
                    errorText = "Packet too short. < 2 bytes";
                    return false;
                }

                // read sub function
                SubscribeSubFunc subFunc = (SubscribeSubFunc)checkData.ReadByte();
                thePacketSize++;

                // Trade2 packets pass without any further structure check.
                if (subFunc == SubscribeSubFunc.Trade2)
                {
                    errorText = "";
                    return true;
                }
                else if (subFunc != SubscribeSubFunc.Update)
                {
                    errorText = string.Format("Packet subtype not Update(2). subFunc == {0}", subFunc);
                    return false;
                }

                // read no of updates
                int noUpdates = checkData.ReadByte();
                thePacketSize++;

                for (int updateId = 0; updateId < noUpdates; updateId++)
                {
                    if (!checkData.CanReadBytes(5))
                    {
                        errorText = "Packet too short. No room for Updateid and no of fields";
                        return false;
                    }

                    // Read updateid and no of fields
                    checkData.SkipInt32();
                    thePacketSize += 4;
                    int noFields = checkData.ReadByte();
                    thePacketSize++;

                    for (int fieldId = 0; fieldId < noFields; fieldId++)
                    {
                        if (!checkData.CanReadBytes(4))
                        {
                            errorText = "Packet too short. No room for field identifier and field length";
                            return false;
                        }

                        // Read field id & length
                        checkData.SkipInt16();
                        thePacketSize += 2;
                        short fieldLength = checkData.ReadShort();
                        thePacketSize += 2;

                        if (!checkData.CanReadBytes(fieldLength))
                        {
                            errorText = "Packet too short. No room for field data";
                            return false;
                        }

                        // Skip the field's data part
                        checkData.SkipBytes(fieldLength);
                        thePacketSize += fieldLength;
                    }   // end for no of fields

                }   // end for no of updates

                // Finaly, check if there is more data than expected
                if ( thePacketSize == checkData.Length)
                {
                    errorText = "";
                    return true;
                }
                else
                {
                    errorText = string.Format("Packet too long. {0} extra bytes found", (checkData.Length - thePacketSize));
                    return false;
                }
            }
            finally
            {
                checkData.Position = bodyPos;
            }
        }


        /// <summary>
        /// A negative id asks for a new one from the counter; any id of 0 or more is returned
        /// unchanged, which is how Subscribe addresses an existing subscription to add fields or
        /// change parameters. Example: two calls with -1 return 0 and then 1. At Int32.MaxValue the
        /// counter stops with InvalidOperationException instead of wrapping.
        /// </summary>
        private Int32 GetSubscriptionId(Int32 id)
        {
            if (id < 0)
            {
                if (_nextSubscriptionId == Int32.MaxValue)
                    throw new InvalidOperationException("Subscription ID out of range");
                else
                    id = _nextSubscriptionId++;
            }

            return id;
        }


        /// <summary>
        /// Each call takes the next number from the server id counter.
        /// </summary>
        private Int32 GetServerSubscriptionId()
        {
            var id = _nextServerSubscriptionId++;
            return id;
        }


        /// <summary>
        /// Linear scan over all stored entries by caller id; it returns the first match, or false
        /// with subscription set to null when none matches.
        /// </summary>
        private bool FindSubscription(Int32 uniqueId, out PriceSubscription subscription)
        {
            subscription = null;

            foreach (PriceSubscription priceSubscription in _subscriptions.Values)
            {
                if (priceSubscription.UniqueId == uniqueId)
                {
                    subscription = priceSubscription;
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Single-parameter form of the batch overload below, so one subscription follows the same
        /// validation and send path.
        /// </summary>
        private bool AddSubscriptions(PriceFeedSubscriptionParameters parameters, ICollection<PriceFeedField> fields)
        {
            return AddSubscriptions(new[] { parameters }, fields);
        }


        /// <summary>
        /// All validation runs before any state changes, so an exception or false from it leaves
        /// the table untouched. Per parameter set, an existing subscription with a changed
        /// instrument, account, amount or forward date is replaced by a new entry with a fresh
        /// server id and the old server id is unsubscribed afterwards; otherwise only new fields
        /// are added. New or changed entries are queued and the batches are sent last.
        /// </summary>
        private bool AddSubscriptions(IEnumerable<PriceFeedSubscriptionParameters> parameters, ICollection<PriceFeedField> fields)
        {
            if (!ValidateSubscriptionParameters(parameters))
            {
                return false;
            }

            if (!ValidateFields(fields))
            {
                return false;
            }

            if (!ValidateExistingSubscriptions(parameters, fields))
            {
                return false;
            }

            IList<SubscriptionMessageData> moreSubscriptionData = null;
            List<Int32> sids = new List<Int32>();

            foreach (PriceFeedSubscriptionParameters subscriptionParams in parameters)
            {

                bool subscriptionChanged = false;
                PriceSubscription subscription;

                // The caller id is looked up, not the server id; an id of 0 or more with no stored
                // subscription simply creates a new one under that id.
                if ( FindSubscription(subscriptionParams.SubscriptionId, out subscription))
                {
                    if (IsNewServerSubscriptionRequired(subscription, subscriptionParams))
                    {
                        sids.Add(subscription.ServerSubscriptionId);
                        
                        // Cleanup all _subscriptions. No reuse if parameters changed
                        subscription = null; // => create new
                    }
                    else
                    {
                       // Something is sent only when at least one field is new; asking again for
                       // fields already present sends nothing. TradeData is rebuilt here because
                       // TradingFrozen may just have been added.
                       if (subscription.AddFields(fields) > 0)
                       {
                         subscriptionChanged = true;
                         InitializeTradeData(subscription);
                       }

                       // A stored subscription already in Error has its rejection raised again for
                       // this call.
                       if (subscription.Status == SubscribeStatus.Error)
                       {
                         RaiseSubScriptionRejected(subscription);
                       }
                    }
                }

                // Both new ids and replaced subscriptions end up here. The new entry starts
                // Pending with all requested fields and is stored under its fresh server id, so
                // the old entry, still under its old key, is untouched until the removal below.
                if (subscription == null)
                {
                    subscriptionChanged = true;
                    subscription = CreateSubscription(subscriptionParams, fields);
                    _subscriptions[subscription.ServerSubscriptionId] = subscription;
                }

                if ( subscriptionChanged)
                {
                    PrepareForSendingSubscription(subscription, fields, ref moreSubscriptionData);
                }
            }

            // Removal of replaced entries runs after the new ones are stored and sends its
            // unsubscribe messages before the subscribe batches go out; its result is not checked.
            // With null fields each listed server id is unsubscribed entirely and dropped from the
            // table.
            if (sids.Count > 0)
            {
                // Remove all subscriptions where the parameters where changed without changing the
                // the subscription id. (To avoid data mixup). UniqueId must be changed!
                bool ret = RemoveServerSubscriptions(sids, null);
            }

            // The result reflects only the subscribe batches.
            return SendSubscriptionMessages(moreSubscriptionData);
        }


        /// <summary>
        /// Null parameters, instrument or account throw; an empty account returns false without an
        /// exception, which Subscribe turns into -1. Forwards also need ContractParameters with a
        /// valid ForwardDate. Checking stops at the first failing element.
        /// </summary>
        private static bool ValidateSubscriptionParameters(IEnumerable<PriceFeedSubscriptionParameters> parameters)
        {
            if (parameters == null)
                throw new ArgumentNullException("parameters");

            foreach (PriceFeedSubscriptionParameters parameter in parameters)
            {
                if (parameter.Instrument == null)
                    throw new ArgumentNullException("Instrument");
                if (parameter.AccountId == null)
                    throw new ArgumentNullException("AccountId");
                if (String.IsNullOrEmpty(parameter.AccountId))
                    return false;
                if (parameter.Instrument.Type == InstrumentTypes.InstrumentForward)
                {
                    if (parameter.ContractParameters == null)
                        throw new ArgumentNullException("ContractParameters");
                    if (!parameter.ContractParameters.ForwardDate.IsValid)
                        throw new ArgumentException("ForwardDate");
                }
            }

            return true;
        }


        /// <summary>
        /// Requires 1 to 40 fields, each passing IsSubscriptionAllowed; violations throw
        /// ArgumentException rather than returning false. Repeated fields within the array are not
        /// checked here.
        /// </summary>
        private static bool ValidateFields(ICollection<PriceFeedField> fields)
        {
            if (fields == null)
                throw new ArgumentNullException("fields");
            if (fields.Count == 0 || fields.Count > PRICE_SUBSCRIPTION_EX_MAX_FIELDS)
                throw new ArgumentException("Invalid number of price feed fields.", "fields");
            if (fields != null)
            {
                foreach (PriceFeedField field in fields)
                {
                    if (IsSubscriptionAllowed(field) == false)
                        throw new ArgumentException("Unsupported field: '" + field + "'.");
                }
            }

            return true;
        }


        /// <summary>
        /// Guards the union of stored and requested fields. Example: a subscription holding 30
        /// fields asked for 15, of which 5 it already has, totals 40 and passes; with only 4 of
        /// them present the total is 41 and an ArgumentException is thrown. The check also applies
        /// when the parameters changed and the entry will be replaced.
        /// </summary>
        private bool ValidateExistingSubscriptions(IEnumerable<PriceFeedSubscriptionParameters> parameters,
                                                   ICollection<PriceFeedField> fields)
        {
            foreach (PriceFeedSubscriptionParameters parameter in parameters)
            {
                PriceSubscription subscription;
                if (FindSubscription(parameter.SubscriptionId, out subscription))
                {
                    if (subscription.GetTotalFieldCount(fields) > PRICE_SUBSCRIPTION_EX_MAX_FIELDS)
                        throw new ArgumentException("Invalid number of price feed fields.", "fields");
                }
            }

            return true;
        }


        /// <summary>
        /// True when the stored entry's instrument, account, amount or forward date differs from
        /// the new parameters; the UniqueId test always holds for the caller here, since
        /// FindSubscription matched on it.
        /// </summary>
        private static bool IsNewServerSubscriptionRequired(PriceSubscription subscription,
                                                 PriceFeedSubscriptionParameters parameters)
        {
            // Contract parameters are compared by their forward date, the only part sent to the
            // server, because the subscription keeps its own copy of them.
            return subscription.UniqueId == parameters.SubscriptionId &&
                   (subscription.Instrument != parameters.Instrument ||
                    subscription.AccountId != parameters.AccountId ||
                    subscription.Amount != parameters.Amount ||
                    !AreContractParametersEqual(subscription.ContractParameters, parameters.ContractParameters));
        }


        /// <summary>
        /// Two nulls count as equal and one null as different; otherwise only the calendar day of
        /// the forward dates is compared, so the time of day and ForwardDate.Type are ignored.
        /// </summary>
        private static bool AreContractParametersEqual(ContractParameters a, ContractParameters b)
        {
            if (a == null || b == null)
                return a == null && b == null;
            return a.ForwardDate.Date.Date == b.ForwardDate.Date.Date;
        }


        /// <summary>
        /// New entries take the next server id, keep their own copy of ContractParameters, start
        /// Pending, and hold every requested field with a NaN value until updates arrive.
        /// </summary>
        private PriceSubscription CreateSubscription(PriceFeedSubscriptionParameters parameters, IEnumerable<PriceFeedField> fields)
        {
            int serverSubscriptionId = GetServerSubscriptionId();
            PriceSubscription subscription = new PriceSubscription(serverSubscriptionId, parameters.SubscriptionId, parameters.AccountId, parameters.Instrument, parameters.ContractParameters, parameters.Amount);
            subscription.AddFields(fields);
            InitializeTradeData(subscription);

            return subscription;
        }


        /// <summary>
        /// Can run after every field change: without TradingFrozen any TradeData is dropped; with
        /// it, an existing TradeData is kept with its latest spot prices, and a missing one is
        /// created with NaN spots until Bid and Ask updates fill them.
        /// </summary>
        private void InitializeTradeData(PriceSubscription subscription)
        {
            // Prepare trade data for possible trading request.
            // NOTE. Some tradingServices require an account selection for Activate/Deactivate subscriptions.
            //       It is possible to determine the account, but the design of this feature is unclear.
            //       Therefore it was decided not to support it.
            //       Having an acoount for the default software Bid/Ask implementation would in that case possibly avoid
            //       unsupported trading requests.

            // Prevent trading request if Bid or Ask is not available.
            if (!subscription.IsFieldPresent(PriceFeedField.TradingFrozen))
            {
                subscription.TradeData = null;
            }
            else
            {
                if (subscription.TradeData == null)
                {
                    subscription.TradeData = new TradeData();
                    subscription.TradeData.Instrument = subscription.Instrument.Symbol;
                    subscription.TradeData.InstrumentType = subscription.Instrument.Type;
                    subscription.TradeData.Account = subscription.AccountId;

                    // Continuously updated data items
                    subscription.TradeData.Amount = subscription.Amount;
                    subscription.TradeData.SpotBid = Double.NaN;
                    subscription.TradeData.SpotAsk = Double.NaN;

                    // Special values are required for Forward
                    if (subscription.Instrument.Type == InstrumentTypes.InstrumentForward &&
                         subscription.ContractParameters != null)
                    {
                        // Forward trades take the value date from the subscription's contract
                        // copy; UpdateSubscriptionData overwrites it whenever a ValueDate update
                        // arrives.
                        subscription.TradeData.ValueDate = subscription.ContractParameters.ForwardDate.Date;
                        subscription.TradeData.TradeDataAttributes = 0;
                    }
                }
            }
        }


        /// <summary>
        /// Returns false unless the caller id is stored, TradeData exists, the cached TradingFrozen
        /// value is exactly 1.0 (the NaN held before any update fails this), the TradeData
        /// serializes and Send succeeds. The stored TradeData itself is modified, so the last
        /// request's side and price remain on it.
        /// </summary>
        private bool TradeInternal(Int32 uniqueId, BuySellType buySell, AllocationParameters allocationParameters)
        {
            bool bResult = false;

            PriceSubscription subscription;
            if (FindSubscription(uniqueId, out subscription) && subscription.TradeData != null)
            {
                TradeData tradeData = subscription.TradeData;

                // Request is only allowed when subscription without request for TradingFrozen was made
                if (subscription.GetData(PriceFeedField.TradingFrozen) == 1.0)
                {
                    tradeData.TradeState = TradeMsgStates.Request;
                }
                else
                {
                    return false;
                }

                tradeData.PlaceCFDatMarketPrice = true;
                tradeData.PlaceOrderDuration = DurationType.sTrD_Unspecified;

                // Dealer prices are copied from the latest spot values, which are still NaN if no
                // Bid or Ask update has arrived yet.
                tradeData.DealerBid = tradeData.SpotBid;
                tradeData.DealerAsk = tradeData.SpotAsk;

                // Buy is priced at the ask; any other value of buySell is treated as Sell and
                // priced at the bid.
                switch (buySell)
                {
                    case BuySellType.Buy:
                        tradeData.BuySell = BuySellType.Buy;
                        tradeData.Price = tradeData.DealerAsk;
                        break;
                    case BuySellType.Sell:
                    default:
                        tradeData.BuySell = BuySellType.Sell;
                        tradeData.Price = tradeData.DealerBid;
                        break;
                }

                tradeData.PlaceMarketPrice = tradeData.Price;

                // Without allocation parameters, key 0 and no position build-up are sent.
                tradeData.AllocationKeyId = allocationParameters != null ? allocationParameters.AllocationKeyId : 0;
                tradeData.PositionBuildUp = allocationParameters != null ? allocationParameters.PositionBuildUp : false;


                // Send the trade request
                MsgStream priceFeedTradeMsg = new MsgStream();
                // Layout: PriceFeedTrade sub-function, int server id, then the TradeData record;
                // the same server id is what TreatTradeResponseMessage looks up in a TradeMulti2
                // reply.
                priceFeedTradeMsg.WriteByte(((byte)SubscribeSubFunc.PriceFeedTrade));
                priceFeedTradeMsg.WriteInt(subscription.ServerSubscriptionId);
                if (tradeData.ToStream(priceFeedTradeMsg))
                {
                    // Add to debug package
                    if (Log.IsDebugEnabled) TraceLog(tradeData);

                    // JIRA MTRADERM2CSC-92 Check the return value of Send and signal error via event if false
                    if (Send(MessageTypes.sTmPriceFeed, priceFeedTradeMsg))
                    {
                        bResult = true;
                    }
                }
            }

            return bResult;
        }


        /// <summary>
        /// Maps caller ids to server ids, skipping unknown ones; when none is found nothing is sent
        /// and the result is true.
        /// </summary>
        private bool RemoveSubscriptions(IEnumerable<Int32> uniqueIds, ICollection<PriceFeedField> fields)
        {
            var sids = new List<Int32>();

            foreach (Int32 uniqueId in uniqueIds)
            {
                PriceSubscription subscription;
                if (FindSubscription(uniqueId, out subscription))
                {
                   sids.Add(subscription.ServerSubscriptionId);
                }
            }
            return (sids.Count <= 0) || RemoveServerSubscriptions(sids, fields);
        }


        /// <summary>
        /// Null or empty fields unsubscribe an entry entirely and remove it; otherwise only listed
        /// fields that are present are removed and sent, and the entry is dropped once none remain.
        /// Example: an entry with Bid and Ask asked to drop Bid sends one field and stays; a later
        /// request for Ask empties it and it is removed. A request naming no present field sends
        /// nothing.
        /// </summary>
        private bool RemoveServerSubscriptions(IEnumerable<Int32> serverSubscriptionIds, ICollection<PriceFeedField> fields)
        {
            IList<SubscriptionMessageData> moreSubscriptionData = null;

            foreach (Int32 serverSubscriptionId in serverSubscriptionIds)
            {
                ICollection<PriceFeedField> removedFields = null;
                bool subscriptionChanged = false;
                PriceSubscription subscription;
                if (_subscriptions.TryGetValue(serverSubscriptionId, out subscription))
                {
                    if (fields == null || fields.Count == 0)
                    {
                        subscriptionChanged = true;
                    }
                    else
                    {
                        removedFields = subscription.RemoveFields(fields);
                        if (removedFields != null && removedFields.Count > 0)
                        {
                            subscriptionChanged = true;
                        }
                        // Runs even when nothing was removed; removing TradingFrozen discards
                        // TradeData, after which RequestExecuteTrade returns false for this
                        // subscription.
                        InitializeTradeData(subscription);
                    }

                    if (subscriptionChanged)
                    {
                        PrepareForSendingUnsubscribe(subscription, fields, removedFields, ref moreSubscriptionData);

                        if (fields == null || fields.Count == 0 || subscription.FieldCount == 0)
                        {
                            // Entries are removed at queue time, before the batches are sent, so a
                            // failed send does not bring them back.
                            _subscriptions.Remove(subscription.ServerSubscriptionId);
                        }
                    }
                }
            }

            return SendUnsubscriptionMessages(moreSubscriptionData);
        }


        /// <summary>
        /// All public unsubscribe overloads end here. Non-fatal exceptions are logged and reported
        /// as false; those IsFatalException selects are rethrown.
        /// </summary>
        private bool UnsubscribeList(Int32[] subscriptionIds, PriceFeedField[] fields)
        {
            CheckState();

            bool ret = false;

            try
            {
                ret = RemoveSubscriptions(subscriptionIds, fields);
            }
            catch (Exception e)
            {
                if (IsFatalException(e))
                    throw;
                Log.Error("PriceFeed.UnsubscribeList", e);
            }

            return ret;
        }


        #region Public Methods
        /// <summary>
        /// Suspends price subscriptions - deactivates all subscriptions.
        /// </summary>
        public void Suspend()
        {
            // Unlike Resume, Suspend skips CheckState and does nothing once disposed; no local
            // state changes, and the table and statuses stay as they are.
            if (IsDisposed)
                return; //already disposed - no need to send Suspend.

            MsgStream suspendUk = new MsgStream(1);
            suspendUk.WriteByte((byte)SubscribeSubFunc.Suspend);
            Send(MessageTypes.sTmPriceFeed, suspendUk);
        }


        /// <summary>
        /// Resume price subscriptions after it was suspended.
        /// </summary>
        public void Resume()
        {
            // Only the Resume sub-function is sent; no subscription is queued again.
            CheckState();

            MsgStream resumeUk = new MsgStream(1);
            resumeUk.WriteByte((byte)SubscribeSubFunc.Resume);
            Send(MessageTypes.sTmPriceFeed, resumeUk);
        }


        /// <summary>
        /// Unsubscribe all subscriptions that are placed on this price feed object.<br />
        /// NOTE:<br />
        /// The execution of price or trading request messages that are currently
        /// in the queue might be partially completed. While this call is executed,
        /// the connection object is locked!
        /// </summary>
        public void UnsubscribeAll()
        {
            // With an empty table nothing is sent. Otherwise the table and caller id counter are
            // cleared before the message goes out, so ids restart at 0 and updates still arriving
            // for old server ids are skipped; there is no CheckState and the send result is
            // ignored.
            if (_subscriptions.Count > 0)
            {
                ClearAllSubscriptions();

                // Build unsubscribe all message
                MsgStream unsubscribeAll = new MsgStream(1);
                unsubscribeAll.WriteByte((byte)SubscribeSubFunc.UnSubscribeAll);
                Send(MessageTypes.sTmPriceFeed, unsubscribeAll);
            }
        }


        /// <summary>
        /// Sends a request to trade the specified cfd, forward price from a subscriptionId.
        /// NOTE: This function is not supported for <see cref="T:InstrumentTypes.Share"/>
        /// and <see cref="T:InstrumentTypes.Bond"/>.
        /// Data for the trading request is taken from last received price feed update for the subscription.
        /// Use <see cref="TradeMode.RollBack"/> trading mode of <see cref="IConnectionTrading.TradingMode"/>
        /// to detect rejected requests.<br/>
        /// Occured errors will be reported with the following events that can be registered within the
        /// <see cref="Dalneza.Mits2.Communication.Clients.Internal.IConnectionInternal" /> interface:
        /// <see cref="IPriceFeed.RequestExecuteTradeRejected" /><br/>
        /// </summary>
        /// <param name="subscriptionId">The instrument's subscription ID to trade.</param>
        /// <param name="buySell">The type of the trade (<see cref="BuySellType" />).</param>
        /// <param name="allocationParameters">
        /// Specifies options for position allocation and position build up.
        /// The trading <see cref="IConnectionTrading.TradingMode">TradingMode</see> must be set to
        /// <see cref="TradeMode.Manual">Manual</see> in order for this feature to work.
        /// </param>
        /// <returns>A <see cref="bool" /> value indicating whether the trade request
        /// was sent successfully to the server.</returns>
        /// <exception cref="System.InvalidOperationException">
        /// When the trading mode is set to <see cref="F:Dalneza.Mits2.Communication.Clients.TradeMode.AutoExecute"/></exception>
        public bool RequestExecuteTrade(Int32 subscriptionId, BuySellType buySell, AllocationParameters allocationParameters)
        {
            // Non-fatal exceptions are logged with the id and turned into false.
            CheckState();

            bool ret = false;

            try
            {
                ret = TradeInternal(subscriptionId, buySell, allocationParameters);
            }
            catch (Exception e)
            {
                if (IsFatalException(e))
                    throw;
                Log.Error("PriceFeed.Trade failed, ID = " + subscriptionId, e);
            }

            return ret;
        }


        /// <summary>
        /// Registers subscriptions for the specified instrument using a specified set of parameters.
        /// Occured errors will be reported with the following events that can be registered within the
        /// <see cref="IConnection" /> interface:<br />
        /// <see cref="IPriceFeed.SubscriptionRejected" />
        /// </summary>
        /// <param name="parameters">The parameters to use for the subscription.</param>
        /// <param name="fields">The fields to subscribe to.</param>
        /// <returns>An ID value for the new subscription that is unique within the price feed.</returns>
        /// <see cref="PriceSubscriptionExMaxFields" />
        public int Subscribe(PriceFeedSubscriptionParameters parameters, PriceFeedField[] fields)
        {
            // A negative parameters.SubscriptionId asks for a new id, which is written back into
            // the caller's parameters object; a value of 0 or more targets an existing
            // subscription. Returns the id on success and -1 when validation returns false or a
            // batch fails to send; invalid arguments throw instead.
            CheckState();

            if (parameters == null)
                throw new ArgumentNullException("parameters");

            parameters.SubscriptionId = GetSubscriptionId(parameters.SubscriptionId);
            bool ret = AddSubscriptions(parameters, fields);

            return ret ? parameters.SubscriptionId : -1;
        }


        /// <summary>
        /// Registers subscriptions for the specified instruments using an array of subscription
        /// parameters for each instrument.<br />
        /// Occured errors will be reported with the following events that can be registered within the
        /// <see cref="IConnection" /> interface:<br />
        /// <see cref="IPriceFeed.SubscriptionRejected" />
        /// </summary>
        /// <param name="parameters">An array of parameters to use for the subscription, one set
        /// per subscription.</param>
        /// <param name="fields">The fields to subscribe to.</param>
        /// <returns>A <see cref="bool" /> value indicating whether the subscription
        /// request was sent successfully to the server.</returns>
        /// <see cref="PriceSubscriptionExMaxFields" />
        public bool SubscribeList(PriceFeedSubscriptionParameters[] parameters, PriceFeedField[] fields)
        {
            CheckState();

            if (parameters == null)
                throw new ArgumentNullException("parameters");
            // Ids are resolved and written back into each element before any validation runs, so
            // the elements keep their assigned ids whatever AddSubscriptions returns.
            for (int i = 0; i < parameters.Length; i++)
            {
                parameters[i].SubscriptionId = GetSubscriptionId(parameters[i].SubscriptionId);
            }
            bool ret = AddSubscriptions(parameters, fields);

            return ret;
        }


        /// <summary>
        /// Unsubscribes the subscription with the corresponding subscription ID within this
        /// price feed object.
        /// </summary>
        /// <param name="subscriptionId">The subscription ID of the subscription to unsubscribe.</param>
        /// <returns>A <see cref="bool" /> value indicating whether the unsubscription
        /// request was sent successfully to the server.</returns>
        public bool Unsubscribe(Int32 subscriptionId)
        {
            // An empty field array means the whole subscription is unsubscribed.
            return UnsubscribeList(new[] { subscriptionId }, new PriceFeedField[0]);
        }


        /// <summary>
        /// With fields, only those present are removed; the subscription itself goes away once its
        /// last field is removed.
        /// </summary>
        public bool Unsubscribe(Int32 subscriptionId, PriceFeedField[] fields)
        {
            return UnsubscribeList(new[] { subscriptionId }, fields);
        }


        /// <summary>
        /// Unsubscribes the subscription with the corresponding subscription
        /// IDs within this price feed object.
        /// </summary>
        /// <param name="subscriptionIds">An array of subscription IDs identifying the
        /// subscriptions to unsubscribe.</param>
        /// <returns>A <see cref="bool" /> value indicating whether the unsubscription
        /// request was sent successfully to the server.</returns>
        public bool UnsubscribeList(Int32[] subscriptionIds)
        {
            // Empty field array, so every listed subscription is unsubscribed entirely.
            return UnsubscribeList(subscriptionIds, new PriceFeedField[0]);
        }
        #endregion Public Methods


        #region Events
        // Public
        public event EventHandler<PriceFeedUpdateEventArgs> PriceFeedUpdate;
        public event EventHandler<SubscriptionRejectedEventArgs> SubscriptionRejected;
        public event EventHandler<PriceFeedRequestExecuteTradeRejectedEventArgs> RequestExecuteTradeRejected;
        public event EventHandler<PriceFeedTradeExecutedEventArgs> TradeExecuted;



        /// <summary>
        /// Nothing is computed without a subscriber. The event carries both ids, the subscription's
        /// current contract copy and the update's raw field list, which may include fields the
        /// subscription does not cache.
        /// </summary>
        private void RaisePriceUpdate(PriceSubscription subscription, IList<PriceFeedData> fields)

        {
            // local copy against race
            EventHandler<PriceFeedUpdateEventArgs> tmp = PriceFeedUpdate;
    
         if (tmp != null)
         {
           // add check for missing MBid MAsk while Bid Ask present
           Int32 DebugBidAskCount = 0;

           // Bid and Ask count +1 each, MasterBid -2, MasterAsk and MasterLastPrice -1 each, and a
           // positive total adds a monitor message. Example: Bid and Ask alone give 2 and are
           // reported; Bid, Ask and MasterBid give 0 and are not.
           foreach (PriceFeedData currdata in fields)
           {
              if (currdata.Field == PriceFeedField.PriceTypeBid) { DebugBidAskCount++; }
                  if (currdata.Field == PriceFeedField.PriceTypeAsk) { DebugBidAskCount++; }
                  if (currdata.Field == PriceFeedField.PriceTypeMasterBid) { DebugBidAskCount -= 2; }
                  if (currdata.Field == PriceFeedField.PriceTypeMasterAsk) { DebugBidAskCount--; }
                  if (currdata.Field == PriceFeedField.PriceTypeMasterLastPrice) { DebugBidAskCount--; }
              }

              if (DebugBidAskCount > 0)
              {

                PriceTypeHelper.AddMonitorMessage(string.Format( "PriceFeed.RaisePriceUpdate: Bid or Ask was present without a PriceTypeBid and PriceTypeAsk! Instrument={0}", 
                    subscription.Instrument));
              }

              // monitor end

              RaiseConnectionEvent(tmp, 
                         new PriceFeedUpdateEventArgs(subscription.ServerSubscriptionId,
                                                      subscription.UniqueId,
                                                      subscription.Instrument,
                                                      subscription.AccountId,
                                                      subscription.ContractParameters,
                                                      subscription.Amount,
                                                      fields),
                          "PriceFeed.PriceFeedUpdate");
          }
        }


        /// <summary>
        /// Reports the RejectReason stored on the subscription, so Status and RejectReason must
        /// already be set when this is called.
        /// </summary>
        private void RaiseSubScriptionRejected(PriceSubscription subscription)
        {
            // local copy against race
            EventHandler<SubscriptionRejectedEventArgs> tmp = SubscriptionRejected;
            if (tmp != null)
            {
                RaiseConnectionEvent(tmp,
                                     new SubscriptionRejectedEventArgs(subscription.ServerSubscriptionId,
                                                                       subscription.UniqueId,
                                                                       subscription.Instrument,
                                                                       subscription.AccountId,
                                                                       subscription.ContractParameters,
                                                                       subscription.Amount,
                                                                       subscription.RejectReason),
                                     "PriceFeed.SubscriptionRejected");
            }
        }

        /// <summary>
        /// Server id, side, amount, price and code come from the trade reply; caller id, instrument
        /// and account come from the matching stored subscription.
        /// </summary>
        private void RaiseTradeRejected(Int32 serverSubscriptionId, Int32 subscriptionId, Instrument instrument, String accountId, BuySellType buySell,
                                        Double amount, Double price, RejectReason rejectReason)
        {
            // local copy against race
            EventHandler<PriceFeedRequestExecuteTradeRejectedEventArgs> tmp = RequestExecuteTradeRejected;
            if (tmp != null)
            {
                RaiseConnectionEvent(tmp,
                                     new PriceFeedRequestExecuteTradeRejectedEventArgs(serverSubscriptionId,
                                                                                       subscriptionId,
                                                                                       instrument,
                                                                                       accountId,
                                                                                       buySell,
                                                                                       amount,
                                                                                       price,
                                                                                       rejectReason),
                                     "PriceFeed.RequestExecuteTradeRejected");
            }
        }

        /// <summary>
        /// The connection is notified through OnTradeActionCompleted before TradeExecuted is
        /// raised, and that call is made whether or not a TradeExecuted handler is attached.
        /// </summary>
        private void RaiseTradeExecuted(Int32 serverSubscriptionId, Int32 subscriptionId, Instrument instrument, String accountId,
            Int32 orderId, BuySellType buySell, Double amount, Double price, DateTime valueDate)
        {
            PriceFeedTradeExecutedEventArgs e =
                new PriceFeedTradeExecutedEventArgs(
                   serverSubscriptionId, subscriptionId, instrument, accountId, orderId, buySell, amount, price, valueDate);
            Connection.OnTradeActionCompleted(e);
            RaiseConnectionEvent(TradeExecuted, e, "PriceFeed.TradeExecuted");
        }
        #endregion Events


        #region Private
        /// <summary>
        /// Per-subscription state: identity and parameters fixed at creation, a map whose keys are
        /// the subscribed fields and whose values are the last received values, a status with
        /// reject reason, and optional TradeData. The identity fields are readonly, so changed
        /// parameters mean a new instance.
        /// </summary>
        [DebuggerDisplay("ID={ServerSubscriptionId} UID={UniqueId} - I={Instrument}")]
        private class PriceSubscription
        {
            private readonly Int32 _serverSubscriptionId = -1;

            private readonly Int32 _uniqueId;
            private readonly String _accountId;
            private readonly Instrument _instrument;
            private readonly ContractParameters _contractParameters;
            private readonly double _amount;

            private SubscribeStatus _status;
            private RejectReason _rejectReason;

            public Int32 ServerSubscriptionId
            {
                get { return _serverSubscriptionId; }
            }

            public Int32 UniqueId
            {
                get { return _uniqueId; }
            }

            public String AccountId
            {
                get { return _accountId; }
            }

            public Instrument Instrument
            {
                get { return _instrument; }
            }

            public ContractParameters ContractParameters
            {
                get { return _contractParameters; }
            }

            public double Amount
            {
                get { return _amount; }
            }

            /// <summary>
            /// Number of subscribed fields; RemoveServerSubscriptions drops the entry when this
            /// reaches 0.
            /// </summary>
            public Int32 FieldCount
            {
                get { return _priceFields.Count; }
            }

            /// <summary>
            /// Builds a new array of the subscribed field ids in dictionary enumeration order;
            /// ReSubscribe sends it as the full field list.
            /// </summary>
            public PriceFeedField[] PriceFeedFields
            {
                get
                {
                    PriceFeedField[] fields = new PriceFeedField[_priceFields.Keys.Count];
                    int i = 0;
                    foreach (PriceFeedField @field in _priceFields.Keys)
                    {
                        fields[i++] = @field;
                    }

                    return fields;
                }
            }


            public SubscribeStatus Status
            {
                get
                {
                    return _status;
                }
                // Any status other than Error clears the reject reason, so RejectReason has to be
                // assigned after Error is set, as TreatMessage does.
                set
                {
                    _status = value;
                    if (_status != SubscribeStatus.Error)
                    {
                        _rejectReason = RejectReason.sTrR_NoRejectError;
                    }
                }
            }

            public RejectReason RejectReason
            {
                get
                {
                    return _rejectReason;
                }
                set
                {
                    _rejectReason = value;
                }
            }

            /// <summary>
            /// Null unless the subscription includes TradingFrozen; the outer InitializeTradeData
            /// creates and drops it.
            /// </summary>
            public TradeData TradeData { get; set; }


            /// <summary>
            /// Keys are the subscribed fields; values are the last received values, or NaN until an
            /// update arrives.
            /// </summary>
            private readonly Dictionary<PriceFeedField, Double> _priceFields =
                new Dictionary<PriceFeedField, Double>();


            /// <summary>
            /// The account id is stored trimmed, and the contract parameters go through the
            /// ContractParameters constructor into a new object, so UpdateValueDate changes this
            /// instance's object rather than the caller's.
            /// </summary>
            public PriceSubscription(Int32 serverSubscriptionId, Int32 uniqueId, String accountId, Instrument instrument, ContractParameters contractParameters, double amount)
            {
                _serverSubscriptionId = serverSubscriptionId;
                _uniqueId = uniqueId;
                _accountId = accountId.Trim();
                _instrument = instrument;
                _contractParameters = contractParameters != null ? new ContractParameters(contractParameters) : null;
                _amount = amount;

                _status = SubscribeStatus.Pending;
                _rejectReason = RejectReason.sTrR_NoRejectError;

                TradeData = null;
            }


            /// <summary>
            /// Only forwards react; a date equal to the current one changes nothing, otherwise a
            /// new ForwardDate with the old date type is set.
            /// </summary>
            public void UpdateValueDate(DateTime valueDate)
            {
                if (_instrument.Type == InstrumentTypes.InstrumentForward)
                {
                    if (_contractParameters.ForwardDate.Date != valueDate)
                    {
                        ForwardDate newForwardDate = new ForwardDate(valueDate, _contractParameters.ForwardDate.Type);
                        _contractParameters.ForwardDate = newForwardDate;
                    }
                }
            }


            /// <summary>
            /// Returns false and keeps the existing value when the field is already present.
            /// </summary>
            private bool AddField(PriceFeedField fieldId, double value)
            {
                if (IsFieldPresent(fieldId))
                {
                    return false;
                }

                _priceFields[fieldId] = value;
                return true;
            }


            /// <summary>
            /// Returns how many fields were actually new; AddSubscriptions treats zero as nothing
            /// to send. A field repeated in the input is counted once.
            /// </summary>
            public Int32 AddFields(IEnumerable<PriceFeedField> fields, double value = double.NaN)
            {
                Int32 changeCount = 0;
                foreach (PriceFeedField field in fields)
                {
                    if (AddField(field, value))
                    {
                        changeCount++;
                    }
                }

                return changeCount;
            }


            private bool RemoveField(PriceFeedField fieldId)
            {
                if (IsFieldPresent(fieldId))
                {
                    _priceFields.Remove(fieldId);
                    return true;
                }

                return false;
            }


            /// <summary>
            /// Returns only the fields that were present and got removed, in input order; a
            /// repeated field is listed once since the second removal finds nothing.
            /// </summary>
            public ICollection<PriceFeedField> RemoveFields(IEnumerable<PriceFeedField> fields)
            {
                List<PriceFeedField> removedFields = new List<PriceFeedField>();
                foreach (PriceFeedField field in fields)
                {
                    if (RemoveField(field))
                    {
                        removedFields.Add(field);
                    }
                }

                return removedFields;
            }


            /// <summary>
            /// Fields not subscribed are ignored with false, which keeps unrequested fields out of
            /// the cache.
            /// </summary>
            public bool SetData(PriceFeedField fieldId, Double value)
            {
                if (IsFieldPresent(fieldId))
                {
                    _priceFields[fieldId] = value;
                    return true;
                }

                return false;
            }


            public bool IsFieldPresent(PriceFeedField fieldId)
            {
                return _priceFields.ContainsKey(fieldId);
            }


            /// <summary>
            /// NaN for an absent field, which never equals the 1.0 TradeInternal requires.
            /// </summary>
            public Double GetData(PriceFeedField fieldId)
            {
                if (IsFieldPresent(fieldId))
                {
                    return _priceFields[fieldId];
                }

                return Double.NaN;
            }


            /// <summary>
            /// Counts stored fields plus each requested field not yet present; a requested field
            /// that is absent and repeated is counted every time. Example: 3 stored fields and a
            /// request of Bid, Bid, Ask with Ask already stored give 5.
            /// </summary>
            public Int32 GetTotalFieldCount(IEnumerable<PriceFeedField> fields)
            {
                Int32 count = FieldCount;

                foreach (PriceFeedField field in fields)
                {
                    if (!IsFieldPresent(field))
                    {
                        count++;
                    }
                }

                return count;
            }
        }


        /// <summary>
        /// One outgoing batch: the number of entries and the bytes written so far, which the send
        /// methods prefix with their header.
        /// </summary>
        private class SubscriptionMessageData
        {
            public Int32 SubscriptionCount { get; set; }
            public MsgStream MessageData { get; private set; }


            public SubscriptionMessageData()
            {
                SubscriptionCount = 0;
                MessageData = new MsgStream();
            }
        }


        [Conditional("DEBUG")]
        private static void DebugPrint(object value)
        {
        }


        [Conditional("DEBUG")]
        private static void DebugPrint(string format, params object[] args)
        {
        }


        #region Trace log
        /// <summary>
        /// Writes one debug line summarising a trade message: a state-specific description, an
        /// instrument-type label, and the account, amount and prices; it returns at once when debug
        /// logging is off.
        /// </summary>
        private void TraceLog(TradeData tradeData)
        {
            if (!Log.IsDebugEnabled)
                return;

            StringBuilder sb = new StringBuilder(256);

            switch (tradeData.TradeState)
            {
                case TradeMsgStates.Request:
                    if (tradeData.BuySell == BuySellType.Buy)
                        sb.AppendFormat("Request Buy {0} @ {1}", tradeData.Amount, tradeData.Price);
                    else
                        sb.AppendFormat("Request Sell {0} @ {1}", tradeData.Amount, tradeData.Price);
                    // Allocation details are added only for a positive allocation key.
                    if (tradeData.AllocationKeyId > 0)
                    {
                        sb.AppendFormat(" AllocKeyId={0} PositionBuildUp={1}", tradeData.AllocationKeyId,
                                            tradeData.PositionBuildUp);
                    }
                    break;

                case TradeMsgStates.Place:
                    if (tradeData.BuySell == BuySellType.Buy)
                        sb.AppendFormat("Request Place Buy {0} @ {1}", tradeData.Amount, tradeData.Price);
                    else
                        sb.AppendFormat("Request Place Sell {0} @ {1}", tradeData.Amount, tradeData.Price);

                    // Place requests also name the order type and duration; values without a label
                    // are written as the enum value's text.
                    switch (tradeData.PlaceOrderType)
                    {
                        case OrderType.sTrO_PlaceMarket:
                            sb.Append(" Market");
                            break;
                        case OrderType.sTrO_PlaceLimit:
                            sb.Append(" Limit");
                            break;
                        case OrderType.sTrO_PlaceStopBid:
                            sb.Append(" Stop Bid");
                            break;
                        case OrderType.sTrO_PlaceStopOffer:
                            sb.Append(" Stop Offer");
                            break;
                        case OrderType.sTrO_PlaceStopTraded:
                            sb.Append(" Stop Traded");
                            break;
                        case OrderType.sTrO_PlaceGoodStop:
                            sb.Append(" G. Stop");
                            break;
                        case OrderType.sTrO_PlaceStopLimit:
                            sb.Append(" Stop/Limit");
                            break;
                        default:
                            sb.Append(" OrderType " + tradeData.PlaceOrderType);
                            break;
                    }
                    switch (tradeData.PlaceOrderDuration)
                    {
                        case DurationType.sTrD_GoodTillCancel:
                            sb.Append(" GTC");
                            break;
                        case DurationType.sTrD_GoodForDay:
                            sb.Append(" DO");
                            break;
                        case DurationType.sTrD_FillOrKill:
                            sb.Append(" FOK");
                            break;
                        case DurationType.sTrD_ImmOrCancel:
                            sb.Append(" IOC");
                            break;
                        case DurationType.sTrD_AllOrNone:
                            sb.Append(" AO");
                            break;
                        case DurationType.sTrD_AllNowOrCancel:
                            sb.Append(" AC");
                            break;
                        case DurationType.sTrD_GoodTillDate:
                            sb.Append(" GTD");
                            break;
                        default:
                            sb.Append(" DurationType " + tradeData.PlaceOrderDuration);
                            break;
                    }

                    if (tradeData.AllocationKeyId > 0)
                    {
                        sb.AppendFormat(" AllocKeyId={0} PositionBuildUp={1}", tradeData.AllocationKeyId,
                                            tradeData.PositionBuildUp);
                    }
                    break;

                case TradeMsgStates.Change:
                    sb.Append("Request Change");
                    break;

                case TradeMsgStates.Cancel:
                    sb.Append("Request Cancel");
                    break;

                case TradeMsgStates.New:
                    sb.Append("New Place Order Instrument");
                    break;

                default:
                    sb.AppendFormat("Type: {0}", tradeData.TradeState);
                    break;
            }

            String sType;

            // Types without a label, including combined flag values, fall back to "Market: " plus
            // the enum value's text.
            switch (tradeData.InstrumentType)
            {
                case InstrumentTypes.NotSet:
                    sType = "No Instr.";
                    break;
                case InstrumentTypes.InstrumentFxSpot:
                    sType = "FX Spot";
                    break;
                case InstrumentTypes.InstrumentForward:
                    sType = "FX Forward";
                    break;
                case InstrumentTypes.InstrumentFxOption:
                case InstrumentTypes.InstrumentFxOptionAverageRate:
                case InstrumentTypes.InstrumentFxOptionBarrier:
                case InstrumentTypes.InstrumentFxOptionBarrierUsedFutStyle:
                case InstrumentTypes.InstrumentCMFxCapOption:
                case InstrumentTypes.InstrumentCMFxFloorOption:
                    sType = "FX Option";
                    break;
                case InstrumentTypes.InstrumentFuture:
                    sType = "Contract Future";
                    break;
                case InstrumentTypes.InstrumentFutureOption:
                    sType = "Futures Option";
                    break;
                case InstrumentTypes.InstrumentStockShare:
                    sType = "Share";
                    break;
                case InstrumentTypes.InstrumentStockOption:
                    sType = "Stock Option";
                    break;
                case InstrumentTypes.InstrumentStockIndexOption:
                    sType = "Stock Index Option";
                    break;
                case InstrumentTypes.InstrumentCFD:
                    sType = "CFD";
                    break;
                case InstrumentTypes.InstrumentBond:
                    sType = "Bond";
                    break;
                case InstrumentTypes.InstrumentMutualFund:
                    sType = "Mutual Fund";
                    break;
                default:
                    sType = "Market: " + tradeData.InstrumentType;
                    break;
            }

            Log.DebugFormat("Trd. msg. from object {0}: {1}, {2} {3}, Acnt: {4} Amnt: {5}, Prc: {6}, Prc2: {7}, MPrc: {8}",
                SubObjectHandle,
                sb.ToString(),
                sType, tradeData.Instrument, tradeData.Account, tradeData.Amount, tradeData.Price, tradeData.PriceLevel2, tradeData.PlaceMarketPrice);
        }
        #endregion Trace log

        #endregion Private
    }
}
