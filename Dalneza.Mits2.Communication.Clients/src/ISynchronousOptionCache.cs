using System.Collections.Generic;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>An api that provides synchronous access to an Option cache with option chain data.</summary>
    /// <remarks>This api is instansiated by the ReferentialDatacache.cs</remarks>
    public interface ISynchronousOptionCache : IOptionCacheCommon
    {
        #region Methods
        /// <summary>
        /// Blocking counterparts of IOptionCache; they wait for the server and may time out.
        /// </summary>
        IEnumerable<OptionExpiryDate> GetExpiryDates(int optionRootId, bool tradableOnly);
        IEnumerable<IOptionInfo> GetOptionsWithExpiry(int optionRootId, OptionExpiryDate expiry, bool tradableOnly);
        IOptionInfo GetOption(int optionRootId, int optionUic);
        IOptionInfo GetOption(int optionRootId, OptionExpiryDate expiry, double strike, PutCallType putCallType);
        /// <summary>Getting option specifying symbol.</summary>
        /// <param name="optionRootId">The root option Uic.</param>
        /// <param name="symbol"> The option specific symbol. Formatting a symbol: serverSymbol[:exchangeId] where exchangeId would typically be EUREX or CBOE.</param>
        /// <returns>IOptionInfo.</returns>
        IOptionInfo GetOption(int optionRootId, string symbol);
        /// <summary>
        /// Returns the whole chain for the root once loaded.
        /// </summary>
        IList<IOptionInfo> ExpandRoot(int optionRootId);
        #endregion
    }
}
