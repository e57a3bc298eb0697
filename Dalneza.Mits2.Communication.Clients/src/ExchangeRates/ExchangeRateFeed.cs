/*
 * Turns one trade-style subscription into a plain exchange rate feed and also carries currency cut
 * requests over trade support messages. SetSubscription resets the inherited trade state to a
 * zero-amount currency instrument for one account and subscribes a set of fields. Feed updates are
 * then filtered to those fields and raised as ExchangeRateFeedUpdate. A cut request is written as
 * a sub-function byte, profile id, symbol and contract type. A matching reply is read back in the
 * same order with a trailing double and raised as ExchangeRateCutPercentageUpdate. The base's
 * trade lifecycle callbacks are ignored.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Clients.Trade;

namespace Dalneza.Mits2.Communication.Clients.ExchangeRates
{
    internal class ExchangeRateFeed : TradeBase, IExchangeRateFeed
    {
        public event EventHandler<ExchangeRateFeedUpdateEventArgs> ExchangeRateFeedUpdate;
        public event EventHandler<ExchangeRateCutPercentageUpdateEventArgs> ExchangeRateCutPercentageUpdate;

        /// <summary>
        /// Fields used when SetSubscription gets null: both symbols of the pair, mid and bank
        /// spread.
        /// </summary>
        private readonly List<TradeFeedField> _defaultFields = new List<TradeFeedField>
        {
            TradeFeedField.XRateSymbol_1,
            TradeFeedField.XRateSymbol_2,
            TradeFeedField.Mid,
            TradeFeedField.BankSpread
        };

        public ExchangeRateFeed(IConnectionInternal connection)
            : base(connection)
        {
        }

        public bool SetSubscription(string accountId,
            CurrencyPair currencyPair, IEnumerable<TradeFeedField> fields = null)
        {
            CheckState();

            if (accountId == null)
            {
                throw new ArgumentNullException(nameof(accountId));
            }
            if (currencyPair == null)
            {
                throw new ArgumentNullException(nameof(currencyPair));
            }

            // Every trade value that could describe an order, amount, allocation or position is
            // reset, so the message sent below describes only the currency pair for the account.
            IsExchangeRateSubscription = true;
            this.TradeData.Account = accountId;
            this.TradeData.Instrument = currencyPair.ToSymbol();
            this.TradeData.InstrumentType = InstrumentTypes.Curncy;
            this.TradeData.Amount = 0;
            this.TradeData.AmountInPriceCurrency = false;
            this.TradeData.AllocationKeyId = 0;
            this.TradeData.PositionBuildUp = false;
            this.TradeData.DealerBid = TradeData.DealerAsk = -1;
            this.TradeData.SpotBid = TradeData.SpotAsk = -1;
            this.TradeData.SwapBid = TradeData.SwapAsk = -1;
            this.TradeData.OtherPositionId = 0;

            // Only null selects the defaults; an empty list is passed on as it is.
            if (fields == null)
            {
                fields = _defaultFields;
            }

            // Fields and state are set before the instrument change is sent, and the send result
            // is the return value.
            this.SetFieldSubscription(TradeFeedSubscriptionOptions.Mid, fields);
            this.TradeInstanceState = TradeStates.InstrumentChanged;
            return this.SendTradeMessage(TradeMsgStates.InstrumentChanged, null);
        }

        public bool Unsubscribe()
        {
            CheckState();
            return this.SetNoInstrument();
        }

        public void RequestExchangeRateCutPercentages(IEnumerable<ExchangeRateCutRequest> cutRequests)
        {
            // Each request goes out as its own message. If one fails validation and throws, those
            // before it have already been sent. Per-request send results are not reported.
            foreach (var cutRequest in cutRequests)
            {
                this.RequestExchangeRateCutPercentage(cutRequest);
            }
        }

        public bool RequestExchangeRateCutPercentage(ExchangeRateCutRequest cutRequest)
        {
            this.CheckState();

            // Both values are written into the message, so a request missing either throws, naming
            // "cutRequest" as the parameter.
            if (cutRequest.CurrencyPair == null || cutRequest.ContractTypeOfPosition == null)
            {
                throw new ArgumentNullException(
                    "cutRequest",
                    "Request Exchange Rate Cut: Incorrect Currency Pair or Contract Type");
            }

            // Layout: sub-function byte, profile id as int, pair symbol, contract type;
            // OnTradeSupportMessage reads a reply in the same order.
            MsgStream outMessage = new MsgStream();
            outMessage.WriteByte((byte)MsgTradeSupportSubFunc.TradeSupCurrencyCut);
            outMessage.WriteInt(cutRequest.CurrencyCutProfileId);
            outMessage.WriteUnicodeString(cutRequest.CurrencyPair.ToSymbol());
            outMessage.WriteUnicodeString(cutRequest.ContractTypeOfPosition);

            return this.Send(MessageTypes.TradeSupport, outMessage);
        }

        /// <summary>
        /// These empty overrides mean the feed reacts to none of the base's depth, price, order,
        /// quote or trade events.
        /// </summary>
        protected override void DoResetInstrumentInfo()
        {
        }

        protected override void OnMarketDepthUpdate(MarketDepthData marketDepthData, bool tradeable, ICollection<FeedData> updates)
        {
        }
        protected override void OnPriceUpdate(bool tradeable)
        {
        }
        protected override void OnOrderPriceUpdate()
        {
        }
        protected override void OnTradeExecuted(TradeData msgTradeData)
        {
        }
        protected override void OnRequestRejected(TradeData msgTradeData)
        {
        }
        protected override void OnOrderPlaced(TradeData msgTradeData)
        {
        }
        protected override void OnOrderCanceled(TradeData msgTradeData)
        {
        }
        protected override void OnQuoteCancel(RejectReason reason)
        {
        }
        protected override void OnQuoteTimeout()
        {
        }

        protected override bool OnTradeSupportMessage(MitsMessage message)
        {
            // Length is taken before any read, so it covers the whole body including the
            // sub-function byte.
            long bufferSize = message.Body.Length;
            if (bufferSize < 1)
            {
                return false;
            }

            MsgTradeSupportSubFunc subFunc = (MsgTradeSupportSubFunc)message.Body.ReadByte();

            if (subFunc == MsgTradeSupportSubFunc.TradeSupCurrencyCut)
            {
                // A cut reply shorter than 37 bytes is refused with false before anything past the
                // sub-function byte is read.
                if (bufferSize < 37)
                {
                    return false;
                }

                var currencyCutProfileId = message.Body.ReadInt();
                var instrument = message.Body.ReadUnicodeString();
                // The reply's symbol is rebuilt into a CurrencyPair for the request carried by the
                // event.
                var currencyPair = new CurrencyPair(instrument);
                var contractTypeOfPosition = message.Body.ReadUnicodeString();
                var cutPercentage = message.Body.ReadDouble();

                // The request is rebuilt from the reply, not matched against sent requests, so the
                // cut percentage manager caches under what the server returned.
                this.RaiseExchangeRateCutPercentageUpdate(
                    currencyPair,
                    currencyCutProfileId,
                    contractTypeOfPosition,
                    cutPercentage);

                return true;
            }

            // Any other sub-function is left to other handling and reported as not treated.
            return false;
        }

        protected override void OnInvalidInstrument(RejectReason reason)
        {
            this.RaiseInvalidInstrument(reason);
        }

        protected override void OnTradeFeedUpdate(bool tradable, ICollection<FeedData> updatedFields)
        {
            // Only subscribed fields survive the filter; an update carrying none of them raises
            // nothing.
            List<FeedData> updated = new List<FeedData>();
            TradeDataHelper.FilterFields(updatedFields, this.SubscribedFields, updated);

            if (updated.Count > 0)
            {
                RaiseExchangeRateUpdate(updated);
            }
        }

        protected void RaiseExchangeRateUpdate(IList<FeedData> updatedFields)
        {
            var dispatch = ExchangeRateFeedUpdate;
            if (dispatch != null)
            {
                // Account and pair are read from the current trade data, so the event names the
                // instrument subscribed when it is raised.
                ExchangeRateFeedUpdateEventArgs args =
                    new ExchangeRateFeedUpdateEventArgs(
                        this.TradeData.Account,
                        new CurrencyPair(this.TradeData.Instrument),
                        updatedFields);
                RaiseConnectionEvent(dispatch, args, "ExchangeRateUpdate");
            }
        }

        protected void RaiseExchangeRateCutPercentageUpdate(
            CurrencyPair currencyPair,
            int currencyCutProfileId,
            string contractTypeOfPosition,
            double cutPercentage)
        {
            var dispatch = ExchangeRateCutPercentageUpdate;
            if (dispatch != null)
            {
                ExchangeRateCutPercentageUpdateEventArgs args =
                    new ExchangeRateCutPercentageUpdateEventArgs(
                        new ExchangeRateCutRequest
                        {
                            CurrencyPair = currencyPair,
                            ContractTypeOfPosition = contractTypeOfPosition,
                            CurrencyCutProfileId = currencyCutProfileId
                        },
                        cutPercentage);
                RaiseConnectionEvent(dispatch, args, "ExchangeRateCutPercentageUpdate");
            }
        }
    }
}
