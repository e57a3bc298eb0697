/*
 * Mutual-fund trading on top of TradeBase. SetInstrument validates the arguments and resets state
 * when the stored subscription differs. It then fills TradeData as a market buy of the given
 * contract count with -1.0 prices and quotes, and sends a Subscribe message. The instrument-info
 * reset and every TradeBase callback override are empty. OnTradeSupportMessage returns false, so
 * price, order and depth events cause no class-specific handling.
 */
using System;
using System.Collections.Generic;

using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
    /// <summary>
    /// Класс используется для реализации торгов взаим. фондами.
    /// </summary>
    internal class MutualFundsTrade : TradeBase, IMutualFundsTrade
    {
        public MutualFundsTrade(IConnectionInternal connection) : base(connection)
        {
            // ResetInstrumentInfo runs once at construction, before any instrument is set.
            this.ResetInstrumentInfo();
        }

        /// <see cref="IMutualFundsTrade.SetInstrument" />
        public bool SetInstrument(string account, Instrument instrument, int contracts, int closePositionId)
        {
            this.CheckState();

            // A null instrument returns false before its Symbol or Type is read. The type must be
            // MutualFunds.
            if (instrument == null || !this.ReadyToSetInstrument(account, instrument.Symbol, instrument.Type, contracts))
                return false;

            // Reset runs only when the stored TradeData does not match the new account and
            // instrument. A repeat call for the same subscription keeps the existing state.
            if (!IsSameInstrumentSubscription(this.TradeData, account, instrument, null, true))
                this.Reset();

            this.TradeData.Account = account;
            this.TradeData.InstrumentType = InstrumentTypes.MutualFunds;
            this.TradeData.Instrument = instrument.Symbol;
            // The order is always built as an at-market buy with OrderId 0, whatever the caller's
            // intent.
            this.TradeData.PlaceOrderType = OrderType.AtMarket;
            this.TradeData.Amount = contracts;
            this.TradeData.OrderId = 0;
            this.TradeData.BuySell = BuySellType.Buy;

            // Price and strike, and the dealer, spot and swap quotes below, are overwritten with
            // -1.0. Values from an earlier instrument therefore do not carry into the new
            // subscription.
            this.TradeData.Price = -1.0;
            this.TradeData.Strike = -1.0;

            this.TradeData.AllocationKeyId = 0;
            this.TradeData.PositionBuildUp = false;

            // The state changes before the message is sent, so it is already InstrumentChanged
            // even if the send fails.
            this.TradeInstanceState = TradeStates.InstrumentChanged;
            this.TradeData.DealerBid = this.TradeData.DealerAsk = -1.0;
            this.TradeData.SpotBid = this.TradeData.SpotAsk = -1.0;
            this.TradeData.SwapBid = this.TradeData.SwapAsk = -1.0;

            // The caller's closePositionId is passed through unchanged as OtherPositionId.
            this.TradeData.OtherPositionId = closePositionId;

            // The method's result is whatever SendTradeMessage returns for the Subscribe state.
            return this.SendTradeMessage(TradeMsgStates.Subscribe, null);
        }

        /// <see cref="TradeBase.DoResetInstrumentInfo" />
        protected override void DoResetInstrumentInfo()
        {
        }

        /// <summary>
        /// Выполняет проверку параметров инструмента для того, чтобы он был пригоден для подписки.
        /// </summary>
        private bool ReadyToSetInstrument(string account, string symbol, InstrumentTypes type, double contracts)
        {
            // The checks run in order and the first failure returns false. Null or empty account
            // or symbol, a non-MutualFunds type, or a negative count is rejected. A count of 0
            // passes.
            if (String.IsNullOrEmpty(account))
                return false;
            if (String.IsNullOrEmpty(symbol))
                return false;
            if (type != InstrumentTypes.MutualFunds)
                return false;
            if (contracts < 0 || Double.IsNaN(contracts) || Double.IsInfinity(contracts))
                return false;

            return true;
        }

        #region TradeBase overrides

        /// <see cref="TradeBase.OnPriceUpdate" />
        protected override void OnPriceUpdate(bool tradeable)
        {
        }

        /// <see cref="TradeBase.OnQuoteTimeout" />
        protected override void OnQuoteTimeout()
        {
        }

        /// <see cref="TradeBase.OnTradeExecuted" />
        protected override void OnTradeExecuted(TradeData msgTradeData)
        {
        }

        /// <see cref="TradeBase.OnOrderPlaced" />
        protected override void OnOrderPlaced(TradeData msgTradeData)
        {
        }

        /// <see cref="TradeBase.OnOrderCanceled" />
        protected override void OnOrderCanceled(TradeData msgTradeData)
        {
        }

        /// <see cref="TradeBase.OnRequestRejected" />
        protected override void OnRequestRejected(TradeData msgTradeData)
        {
        }

        /// <see cref="TradeBase.OnQuoteCancel" />
        protected override void OnQuoteCancel(RejectReason reason)
        {
        }

        /// <see cref="TradeBase.OnOrderPriceUpdate" />
        protected override void OnOrderPriceUpdate()
        {
        }

        /// <see cref="TradeBase.OnMarketDepthUpdate" />
        protected override void OnMarketDepthUpdate(MarketDepthData marketDepthData, bool tradeable, ICollection<FeedData> updates)
        {
        }

        /// <see cref="TradeBase.OnTradeSupportMessage" />
        protected override bool OnTradeSupportMessage(MitsMessage message)
        {
            // Returns false for every message without inspecting it.
            return false;
        }

        #endregion
    }
}
