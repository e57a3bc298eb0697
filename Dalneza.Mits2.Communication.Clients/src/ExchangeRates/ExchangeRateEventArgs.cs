using System;

namespace Dalneza.Mits2.Communication.Clients.ExchangeRates
{
    #region ExchangeRateUpdateEventArgs
    /// <summary>
    /// Arguments to exchange rate change event
    /// </summary>
    public class ExchangeRateUpdateEventArgs : EventArgs
    {
        #region Constructor

        /// <summary>
        /// constructor of object ExchangeRateUpdateEventArgs 
        /// </summary>
        /// <param name="currencyPair">currencyPair</param>
        /// <param name="updateTime">updateTime</param>
        /// <param name="mid">mid</param>
        public ExchangeRateUpdateEventArgs(CurrencyPair currencyPair,
                                           double mid,
                                           DateTime updateTime)
        {
            // No null check is made on currencyPair; handlers receive whatever the sender passed.
            CurrencyPair = currencyPair;
            Mid = mid;
            UpdateTime = updateTime;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Currency pair 
        /// </summary>
        public CurrencyPair CurrencyPair { get; private set; }

        /// <summary>
        /// Mid price
        /// </summary>
        public double Mid { get; private set; }

        /// <summary>
        /// Update time
        /// </summary>
        public DateTime UpdateTime { get; private set; }

        #endregion
    }
    #endregion

    #region ExchangeRateFeedUpdateEventArgs
    /// <summary>
    /// Arguments to price feed update completion event.
    /// </summary>
    [Serializable]
    public class ExchangeRateFeedUpdateEventArgs : FeedUpdateEventArgs
    {
        /// <summary>
        /// The updates list is passed to the base class; accountId and currencyPair are stored
        /// without validation.
        /// </summary>
        public ExchangeRateFeedUpdateEventArgs(string accountId, CurrencyPair currencyPair, System.Collections.Generic.IList<FeedData> updates)
            : base(updates)
        {
            AccountId = accountId;
            CurrencyPair = currencyPair;
        }

        public string AccountId { get; private set; }

        public CurrencyPair CurrencyPair { get; private set; }
    }
    #endregion

    #region ExchangeRateCutPercentageUpdateEventArgs
    /// <summary>
    /// Arguments to event raised when new exchange rate cut percentage has been received from server.
    /// </summary>
    [Serializable]
    public class ExchangeRateCutPercentageUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor of object ExchangeRateCutPercentageUpdateEventArgs.
        /// </summary>
        /// <param name="cutRequest">Currency pair that cut percentage is received for.</param>
        /// <param name="cutPercentage">Received cut percentage value.</param>
        public ExchangeRateCutPercentageUpdateEventArgs(ExchangeRateCutRequest cutRequest, double cutPercentage)
        {
            // The cut percentage is stored as received; its scale, fraction or whole percent, is
            // set by the sender.
            CutRequest = cutRequest;
            CutPercentage = cutPercentage;
        }

        /// <summary>
        /// Currency pair that cut percentage is received for.
        /// </summary>
        public ExchangeRateCutRequest CutRequest { get; private set; }

        /// <summary>
        /// Received cut percentage value.
        /// </summary>
        public double CutPercentage { get; private set; }
    }
    #endregion
}
