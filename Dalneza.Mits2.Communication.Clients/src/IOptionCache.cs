using System;
using System.Collections.Generic;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary> An API that makes it possible for a client to subscribe to option root expansions. An option root expansion means getting the entire option chain for a given option root. </summary>
    /// <remarks> This API is purely asynchronous for end-users. There is also a wrapper that provides a synchronous interface in SynchronousOptionCache.cs </remarks>
    public interface IOptionCache : IOptionCacheCommon, IDisposable
    {
        /// <summary>
        /// Asynchronous; the callback delivers the result. A false return means the request was not
        /// started.
        /// </summary>
        bool GetExpiryDates(int optionRootId, bool tradableOnly, Action<IEnumerable<OptionExpiryDate>> callback);

        /// <summary>
        /// Delivers the whole option chain for the root through the callback.
        /// </summary>
        bool ExpandRoot(int optionRootId, Action<IList<IOptionInfo>> callback);

        bool GetOptionsWithExpiry(int optionRootId, OptionExpiryDate expiry, bool tradableOnly, Action<IEnumerable<IOptionInfo>> callback);

        /// <summary>
        /// Lookup by option Uic within the given root.
        /// </summary>
        bool GetOption(int optionRootId, int optionUic, Action<IOptionInfo> callback);

        /// <summary>
        /// Lookup by expiry, strike and put or call within the root.
        /// </summary>
        bool GetOption(int optionRootId, OptionExpiryDate expiry, double strike, PutCallType putCallType, Action<IOptionInfo> callback);

        /// <param name="optionRootId">The root option Uic.</param>
        /// <param name="symbol">The option specific symbol. Formatting a symbol: serverSymbol[:exchangeId] where exchangeId would typically be EUREX or CBOE.</param>
        /// <param name="callback">The callback.</param>
        /// <returns>The call result.</returns>
        bool GetOption(int optionRootId, string symbol, Action<IOptionInfo> callback);
    }

    /// <summary>
    /// Shared by the asynchronous and the synchronous option caches, so both report expansion
    /// failures the same way.
    /// </summary>
    public interface IOptionCacheCommon
    {
        /// <summary>This event is raised when the expansion of an option root failed, either because of a timeout or for other reasons.</summary>
        event EventHandler<OptionRootExpansionErrorEventArgs> RootExpansionError;
    }
}
