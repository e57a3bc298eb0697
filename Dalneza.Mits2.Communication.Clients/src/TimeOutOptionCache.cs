/*
 * Wraps an IOptionCache so that each lookup can be made either with a callback or as a call that
 * returns the value directly. The callback versions go straight to the wrapped cache. The
 * returning versions all go through Wait, which gives the wrapped cache a callback that stores the
 * result and signals an event, then blocks on that event. RootExpansionError has no handler list
 * of its own: subscriptions are attached to the wrapped cache.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Blocking access to an option cache: each synchronous call makes the asynchronous request
    /// and waits for its callback, at most RequestTimeout milliseconds. On a timeout it returns no
    /// data and raises RequestTimedOut. The asynchronous calls are passed through.
    /// </summary>
    public class TimeOutOptionCache : ITimeOutOptionCache
    {
        /// <summary>
        /// A time in milliseconds, passed to WaitOne in Wait. It bounds every blocking call.
        /// </summary>
        public const int RequestTimeout = 5000;

        private readonly IOptionCache _optionCache;

        public TimeOutOptionCache(IOptionCache optionCache)
        {
            if (optionCache == null)
                throw new ArgumentNullException("optionCache");
            _optionCache = optionCache;
        }

        public event EventHandler RequestTimedOut;

        /// <summary>
        /// Adding and removing handlers go straight to the wrapped cache, which is where the
        /// handlers are stored.
        /// </summary>
        public event EventHandler<OptionRootExpansionErrorEventArgs> RootExpansionError
        {
            add { _optionCache.RootExpansionError += value; }
            remove { _optionCache.RootExpansionError -= value; }
        }

        #region ISynchronousOptionCache

        public IEnumerable<OptionExpiryDate> GetExpiryDates(int optionRootId, bool tradableOnly)
        {
            // Each blocking method wraps the matching asynchronous request in a lambda that
            // receives Wait's callback. The second argument is what comes back on a timeout: an
            // empty array for collections and null for a single option.
            return Wait<IEnumerable<OptionExpiryDate>>(callback => _optionCache.GetExpiryDates(optionRootId, tradableOnly, callback), new OptionExpiryDate[0]);
        }

        public IEnumerable<IOptionInfo> GetOptionsWithExpiry(int optionRootId, OptionExpiryDate expiry, bool tradableOnly)
        {
            return Wait<IEnumerable<IOptionInfo>>(callback => _optionCache.GetOptionsWithExpiry(optionRootId, expiry, tradableOnly, callback), new IOptionInfo[0]);
        }

        public IOptionInfo GetOption(int optionRootId, int optionUic)
        {
            return Wait<IOptionInfo>(callback => _optionCache.GetOption(optionRootId, optionUic, callback), null);
        }

        public IOptionInfo GetOption(int optionRootId, OptionExpiryDate expiry, double strike, PutCallType putCallType)
        {
            return Wait<IOptionInfo>(callback => _optionCache.GetOption(optionRootId, expiry, strike, putCallType, callback), null);
        }

        public IOptionInfo GetOption(int optionRootId, string symbol)
        {
            return Wait<IOptionInfo>(callback => _optionCache.GetOption(optionRootId, symbol, callback), null);
        }

        public IList<IOptionInfo> ExpandRoot(int optionRootId)
        {
            return Wait<IList<IOptionInfo>>(callback => _optionCache.ExpandRoot(optionRootId, callback), new IOptionInfo[0]);
        }

        /// <summary>
        /// The request's callback may come at once or later on another thread.
        /// </summary>
        private T Wait<T>(Func<Action<T>, bool> request, T noData)
        {
            // The callback may run synchronously inside request. In that case result is already
            // set before the wait begins, and WaitOne returns at once.
            T result = noData;
            var done = new ManualResetEvent(false);
            // The bool the request returns is not checked. A request that reports failure and
            // never calls back makes the caller wait the full RequestTimeout and raises
            // RequestTimedOut.
            request(data =>
            {
                result = data;
                done.Set();
            });
            // A callback that arrives after the timeout still writes result and sets the event,
            // but noData has already been returned and nothing reads them.
            if (!done.WaitOne(RequestTimeout))
            {
                // The handler is copied to a local before the null check, so an unsubscribe on
                // another thread between the check and the call cannot leave it null.
                var handler = RequestTimedOut;
                if (handler != null)
                    handler(this, EventArgs.Empty);
                return noData;
            }
            return result;
        }

        #endregion ISynchronousOptionCache

        #region IOptionCache

        /// <summary>
        /// The asynchronous members only forward their arguments and the wrapped cache's return
        /// value. No timeout applies to them.
        /// </summary>
        public bool GetExpiryDates(int optionRootId, bool tradableOnly, Action<IEnumerable<OptionExpiryDate>> callback)
        {
            return _optionCache.GetExpiryDates(optionRootId, tradableOnly, callback);
        }

        public bool ExpandRoot(int optionRootId, Action<IList<IOptionInfo>> callback)
        {
            return _optionCache.ExpandRoot(optionRootId, callback);
        }

        public bool GetOptionsWithExpiry(int optionRootId, OptionExpiryDate expiry, bool tradableOnly, Action<IEnumerable<IOptionInfo>> callback)
        {
            return _optionCache.GetOptionsWithExpiry(optionRootId, expiry, tradableOnly, callback);
        }

        public bool GetOption(int optionRootId, int optionUic, Action<IOptionInfo> callback)
        {
            return _optionCache.GetOption(optionRootId, optionUic, callback);
        }

        public bool GetOption(int optionRootId, OptionExpiryDate expiry, double strike, PutCallType putCallType, Action<IOptionInfo> callback)
        {
            return _optionCache.GetOption(optionRootId, expiry, strike, putCallType, callback);
        }

        public bool GetOption(int optionRootId, string symbol, Action<IOptionInfo> callback)
        {
            return _optionCache.GetOption(optionRootId, symbol, callback);
        }

        /// <summary>
        /// The wrapped cache belongs to whoever created it and is not disposed here.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion IOptionCache
    }
}
