/*
 * Margin information for a single instrument or a multi-leg order. Each comes as a refresh taking
 * an EventHandler of MarginInfoEventArgs and as a getter returning a MarginInfoDataList with error
 * codes through out parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalneza.Mits2.Communication.Clients
{
    public interface IMarginInfo : IDisposable
    {
        /// <summary> Unsubscribes all margin current/impact change notifications for this clientid/account. </summary>
        /// <param name="sender"> caller obj. </param>
        /// <returns> True if there were any subscriptions to unsubscribe from. </returns>
        bool UnsubscribeAll(object sender);

        /// <summary>
        /// A call that omits the last two arguments passes OpenCloseType.Open and true.
        /// </summary>
        bool RefreshMarginInformation(int clientId, string account, Instrument instrument, ContractParameters contract, BuySellType buySell, double amount, double bidPrice, double askPrice, EventHandler<MarginInfoEventArgs> handler, OpenCloseType openCloseType = OpenCloseType.Open, bool marketPrices = true);

        /// <summary>
        /// Bid and ask sides report errors separately through errorBid and errorAsk; only this
        /// single-leg getter also returns currency.
        /// </summary>
        MarginInfoDataList GetMarginInfo(int clientId, string account, Instrument instrument, ContractParameters contract, BuySellType buySell, double amount, double bidPrice, double askPrice, OpenCloseType openCloseType, bool marketPrices, out int errorBid, out int errorAsk, out string currency);

        /// <summary>
        /// This refresh takes legs as IList while the getter below needs a List, so an array of
        /// legs fits here but not there.
        /// </summary>
        bool RefreshMarginInformationMultiLeg(int clientId, int linkId, string account, BuySellType buySell, double amount, double bidPrice, double askPrice, IList<IMarginCacheOrderLeg> legs, EventHandler<MarginInfoEventArgs> handler, bool marketPrices);

        MarginInfoDataList GetMarginInfoMultiLeg(int clientId, int linkId, string account, BuySellType buySell, double amount, double bidPrice, double askPrice, List<IMarginCacheOrderLeg> legs, bool marketPrices, out int errorBid, out int errorAsk);
    }
}
