/*
 * Extends ITrade with quoting: request a quote against a position id, cancel it, and hear back
 * through timeout, cancel, rejection and execution events.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    public interface IDirectTrade : ITrade
    {
        bool RequestQuote(int closePositionId);

        bool CancelQuoteRequest();

        event EventHandler QuoteTimeout;

        event EventHandler<RejectedEventArgs> QuoteCanceled;

        event EventHandler<QuoteRequestRejectedEventArgs> QuoteRequestRejected;

        event EventHandler<TradeExecutedEventArgs> TradeExecuted;
        event EventHandler<RequestExecuteTradeRejectedEventArgs> RequestExecuteTradeRejected;
    }
}
