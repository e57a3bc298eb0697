namespace Dalneza.FrontEnd.ClientStation.PriceManager
{
    using System;
    using System.ComponentModel;
    using System.Threading;

    using Dalneza.Mits2.Communication.Clients;

    /// <summary>
    /// Fetches one last traded price by opening a short-lived price subscription.
    /// </summary>
    public class LastTradedPriceProvider : ILastTradedPriceProvider
    {
        private readonly IServiceProviderExt _serviceProvider;
        private readonly ISynchronizeInvoke _synchronizeObject;
        private const int PriceFeedTimeout = 10000; // 10 seconds

        public LastTradedPriceProvider(IServiceProviderExt serviceProvider, ISynchronizeInvoke synchronizeObject)
        {
            this._serviceProvider = serviceProvider;
            this._synchronizeObject = synchronizeObject;
        }

        /// <summary>
        /// This method is for getting a single price from the server.  When the price is received, <paramref name="callback"/> is invoked with the price.  
        /// If no price is returned within the timeout defined internally in this method, <paramref name="callback"/> is called with the value double.NaN.
        /// Note: After the timeout occurs, callback is invoked on the thread this inst was constructed on, meaning it will be invoked on the
        /// primary UI thread.
        /// </summary>
        public void RequestPrice(string account, InstrumentData instrumentData, int amount, Action<double> callback)
        {
            // Signalled when a price arrives, so the pool thread stops waiting before the timeout.
            AutoResetEvent priceReceivedEvent = new AutoResetEvent(false);

            //Used in exclusive-or fashion for whether we've received current price info or timed out
            bool gotPriceOrTimedOut = false;
            object lockObject = new object();

            var si = new SingleInstrumentSubscriptionList();
            var priceMgr = new PriceManager<InstrumentPriceSubscriptionModelItem>(si, _serviceProvider, false, false);

            // If we get a price in time, send it back to the caller
            si.PriceChanged += (s, e) =>
                {
                    // Price event and timeout share this lock and the flag, so the callback runs
                    // exactly once.
                    lock (lockObject)
                    {
                        var updatedItem = e.UpdatedItem;
                        // NaN updates are ignored, so only a real price ends the wait.
                        if (!gotPriceOrTimedOut && !double.IsNaN(updatedItem.LastValue))
                        {
                            var lastTradedPrice = updatedItem.LastValue;

                            // A received price calls back on the thread that raised the event, not
                            // through the sync object.
                            callback.Invoke(lastTradedPrice);
                            priceMgr.Dispose();
                            gotPriceOrTimedOut = true;
                            priceReceivedEvent.Set();
                        }
                    }
                };

            // Handler is attached before the instrument is set, so an immediate price is not
            // missed.
            si.TheInstrument = new InstrumentPriceSubscriptionModelItem(account, amount, instrumentData);

            ThreadPool.QueueUserWorkItem((o) =>
                {
                    // Waits up to 10000 ms, i.e. 10 seconds; on timeout reports NaN through the UI
                    // sync object.
                    if (!priceReceivedEvent.WaitOne(PriceFeedTimeout, false))
                    {
                        lock (lockObject)
                        {
                            if (!gotPriceOrTimedOut)
                            {
                                //The following invocation of callback is not a cross-thread invocation attempt 
                                //since ISynchronizeInvoke has the thread affinity to the thread this inst was constructed on
                                _synchronizeObject.BeginInvoke(new Action<double>(callback.Invoke), new object[]{double.NaN});                                
                                priceMgr.Dispose();
                                gotPriceOrTimedOut = true;
                            }
                        }
                    }
                });

        }
    }
}
