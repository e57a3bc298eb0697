using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    public class OptionCache : IOptionCache
    {
        private readonly IOptionCacheConnectionHandler _connectionHandler;

        public event EventHandler<OptionRootExpansionErrorEventArgs> RootExpansionError;

        /// <summary>
        /// Wraps the connection in a sub-object that serves as this cache's handler.
        /// </summary>
        public OptionCache(IConnectionInternal connection)
            : this(new OptionCacheConnectionSubObject(connection))
        {
        }

        public OptionCache(IOptionCacheConnectionHandler connectionHandler)
        {
            _connectionHandler = connectionHandler;
            // The handler is given this cache so it can report received data back to it.
            _connectionHandler.OptionCache = this;
        }

        readonly Dictionary<int, OptionRootCacheElement> _optionRootCache = new Dictionary<int, OptionRootCacheElement>();
        readonly Dictionary<int, OptionInfoCacheElement> _specificOptionCache = new Dictionary<int, OptionInfoCacheElement>();

        /// <summary>
        /// Gets all distinct displayable expiries of the specified option root.
        /// </summary>
        /// <param name="optionRootId">The UIC of the option root.</param>
        /// <param name="tradableOnly">If false all options of the optionRoot will be included. 
        /// If true only tradable options will be included.</param>
        /// <param name="callback"></param>
        /// <returns>True if data was available immediately, false if callback will be invoked at a later time.</returns>
        public bool GetExpiryDates(int optionRootId, bool tradableOnly, Action<IEnumerable<OptionExpiryDate>> callback)
        {
            return OptionRootCacheLookUp(optionRootId, cacheElement => callback(cacheElement.Data.ExpiryDates(tradableOnly)));
        }

        /// <summary>
        /// Gets all options of the specified option root with a specific expiry.
        /// </summary>
        /// <param name="optionRootId"></param>
        /// <param name="expiry"></param>
        /// <param name="tradableOnly">If false all options of the optionRoot will be included. 
        /// If true only tradable options will be included.</param>
        /// <param name="callback"></param>
        /// <returns>True if data was available immediately, false if callback will be invoked at a later time.</returns>
        public bool GetOptionsWithExpiry(int optionRootId, OptionExpiryDate expiry, bool tradableOnly, Action<IEnumerable<IOptionInfo>> callback)
        {
            return OptionRootCacheLookUp(optionRootId, cacheElement => callback(cacheElement.Data.OptionsWithExpiry(expiry, tradableOnly)));
        }

        /// <summary>
        /// Gets an option info object if the UIC matches an option of the specified option root.
        /// </summary>
        /// <param name="optionRootId"></param>
        /// <param name="optionUic">The UIC of the option.</param>
        /// <param name="callback"></param>
        /// <returns>True if data was available immediately, false if callback will be invoked at a later time.</returns>
        public bool GetOption(int optionRootId, int optionUic, Action<IOptionInfo> callback)
        {
            return SpecificOptionCacheLookUp(optionUic, optionRootId,
                cacheElement => callback(cacheElement == null || cacheElement.LastError != 0 ? null : cacheElement.Data));
        }

        /// <summary>
        /// Get an option info object if the expiry, strike and put/call type match a specific option of the option root.
        /// </summary>
        /// <param name="optionRootId"></param>
        /// <param name="expiry"></param>
        /// <param name="strike"></param>
        /// <param name="putCallType"></param>
        /// <param name="callback"></param>
        /// <returns>True if data was available immediately, false if callback will be invoked at a later time.</returns>
        public bool GetOption(int optionRootId, OptionExpiryDate expiry, double strike, PutCallType putCallType, Action<IOptionInfo> callback)
        {
            return OptionRootCacheLookUp(optionRootId, cacheElement => callback(cacheElement.Data.GetOption(expiry, strike, putCallType)));
        }

        /// <summary>
        /// Gets an option if the symbol matches the symbol of an option of the specified option root.
        /// </summary>
        /// <param name="optionRootId"></param>
        /// <param name="symbol"></param>
        /// <param name="callback"></param>
        /// <returns>True if data was available immediately, false if callback will be invoked at a later time.</returns>
        public bool GetOption(int optionRootId, string symbol, Action<IOptionInfo> callback)
        {
            return OptionRootCacheLookUp(optionRootId, cacheElement => callback(cacheElement.Data.GetOption(symbol)));
        }

        private bool SpecificOptionCacheLookUp(int optionUic, int optionRootId, Action<OptionInfoCacheElement> callback)
        {
            OptionInfoCacheElement cacheElement;
            lock (_specificOptionCache)
            {
                if (_specificOptionCache.TryGetValue(optionUic, out cacheElement))
                {
                    // An existing specific element answers directly, without touching the root
                    // cache.
                    return cacheElement.ProcessCacheRequest(e => callback(cacheElement));
                }
            }
            // No specific element exists yet, so the whole root is fetched and the option is
            // looked up afterwards. The callback gets null if the root's cleaned data has no
            // option with this UIC, for example because it was dropped as a duplicate.
            return OptionRootCacheLookUp(optionRootId, e => callback(_specificOptionCache.TryGetValue(optionUic, out cacheElement) ? cacheElement : null));
        }

        private bool OptionRootCacheLookUp(int optionRootId, Action<OptionRootCacheElement> callback)
        {
            lock (_optionRootCache)
            {
                OptionRootCacheElement cacheElement;
                if (!_optionRootCache.TryGetValue(optionRootId, out cacheElement))
                {
                    cacheElement = new OptionRootCacheElement(optionRootId, _connectionHandler);
                    // The first lookup of a root creates its element. The element itself is asked
                    // for the data, so later lookups reuse it while the data is pending.
                    _optionRootCache[optionRootId] = cacheElement;
                }
                // The result tells whether the callback ran at once (true) or will run later
                // (false).
                return cacheElement.ProcessCacheRequest(e => callback(cacheElement));
            }
        }

        /// <summary>
        /// Called by the connection handler when expansion data is recieved.
        /// </summary>
        /// <param name="optionRootId"></param>
        /// <param name="error"></param>
        /// <param name="data"></param>
        /// <param name="dataHash"></param>
        /// <returns>False if the root does not exist or belong to this optionRoot. True if data was succesfully processed.</returns>
        public bool ReceiveOptionDataFromOptionRootIdQuery(int optionRootId, int error, List<IOptionInfo> data, byte[] dataHash)
        {
            // Cleanup runs before the root lookup, so the list is changed in place even when this
            // cache no longer holds the root.
            if (data != null) {
                CleanupOptionInfos(data);
            }

            OptionRootCacheElement ocele;
            lock (_optionRootCache)
            {
                if (!_optionRootCache.TryGetValue(optionRootId, out ocele))
                {
                    return false;
                }
            }

            ocele.LastError = error;
            if (ocele.LastError != 0)
            {
                // On error the waiting element gets an empty list and an empty hash, and is then
                // removed. The next lookup for this root creates a new element, and an empty hash
                // never passes HashArrayMatch.
                ocele.ReceiveData(new List<IOptionInfo>(), new byte[0]);
                lock (_optionRootCache)
                {
                    _optionRootCache.Remove(optionRootId);
                }
                RaiseRootExpansionError(optionRootId);
            }
            else
            {
                // The specific cache is filled before the root element gets its data, so a
                // callback queued by SpecificOptionCacheLookUp, which reads _specificOptionCache,
                // can find the option once the root element hands out its data.
                CacheDataToSpecificOptionCache(data, dataHash);
                ocele.ReceiveData(data, dataHash);
            }
          
            return true;
        }

        static void CleanupOptionInfos(List<IOptionInfo> optionInfoList)
        {
            // The order matters: per-key duplicates go first, then extra underlyings per expiry,
            // then groups whose display month, display year or actual date disagree within an
            // expiry.
            RemoveDuplicateOptions(optionInfoList);
            RemoveDuplicateExpiryGroups(optionInfoList);
            RemoveCorruptExpiryGroups(optionInfoList);
        }

        /// <summary>
        /// Some option roots are the result of merging several UICs together. This may cause corrupt data. When options with the same
        /// expiry differ in display month, display year or actual date, this method keeps only the group with the most tradable options.
        /// </summary>
        /// <param name="optionInfoList"></param>
        static void RemoveCorruptExpiryGroups(List<IOptionInfo> optionInfoList)
        {
            // get distinct expiries
            IList<OptionExpiryDate> distinctExpiries = CreateSet(optionInfoList, option => option.Expiry);
            foreach (OptionExpiryDate expiry in distinctExpiries)
            {
                List<IOptionInfo> optionsWithExpiry = optionInfoList.FindAll(option => option.Expiry == expiry);
                IList<OptionExpiryUniqueKey> distinctExpiryUniqueKeys = CreateSet(optionsWithExpiry, option => new OptionExpiryUniqueKey(option));
                if (distinctExpiryUniqueKeys.Count > 1)
                {
                    // Find the group with the most tradable options and remove all other groups.
                    var groupWithMostOptions = distinctExpiryUniqueKeys[0];
                    // The comparison is strict and starts at 0. If no group has a tradable option,
                    // or groups tie, the earlier entry of distinctExpiryUniqueKeys is kept.
                    // Example: groups with 3 and 5 tradable options keep the group with 5 and
                    // remove every option of the other.
                    int maxOptions = 0;
                    foreach (var group in distinctExpiryUniqueKeys)
                    {
                        int winCount = optionsWithExpiry.FindAll(option => option.Tradable && new OptionExpiryUniqueKey(option).Equals(group)).Count;
                        if (winCount > maxOptions)
                        {
                            maxOptions = winCount;
                            groupWithMostOptions = group;
                        }
                    }
                    List<IOptionInfo> corruptGroup = optionsWithExpiry.FindAll(option => new OptionExpiryUniqueKey(option).Equals(groupWithMostOptions) == false);
                    foreach (IOptionInfo option in corruptGroup)
                    {
                        optionInfoList.Remove(option);
                    }
                }
            }
        }

        /// <summary>
        /// Some option roots are the result of merging several option roots together. This can cause some groups of expiry+strike+putCal 
        /// to appear more than once. This method removes some groups to make sure that only one input exist per expiry+strike+putCall.
        /// </summary>
        /// <param name="optionInfoList"></param>
        static void RemoveDuplicateExpiryGroups(List<IOptionInfo> optionInfoList)
        {
            IList<OptionExpiryDate> distinctExpiries = CreateSet(optionInfoList, option => option.Expiry);
            foreach (var expiry in distinctExpiries)
            {
                List<IOptionInfo> optionsWithExpiry = optionInfoList.FindAll(option => option.Expiry == expiry);
                IList<int> distinctUnderlyingUics = CreateSet(optionsWithExpiry, option => option.UnderlyingUic);
                if (distinctUnderlyingUics.Count > 1)
                {
                    // Find the underlying uic that has the most tradable options and remove all other underlyings.
                    int bestUicIndex = 0;
                    // Starting at -1 makes the first underlying the candidate even when it has no
                    // tradable option. Despite its name, bestUicIndex holds an underlying UIC, not
                    // an index.
                    int maxOptions = -1;
                    foreach (var underlyingUic in distinctUnderlyingUics)
                    {
                        int winCount = optionInfoList.FindAll(option => option.Expiry == expiry && option.UnderlyingUic == underlyingUic && option.Tradable).Count;
                        if (winCount > maxOptions)
                        {
                            maxOptions = winCount;
                            bestUicIndex = underlyingUic;
                        }
                    }
                    List<IOptionInfo> remove = optionInfoList.FindAll(option => option.Expiry == expiry && option.UnderlyingUic != bestUicIndex);
                    foreach (var option in remove)
                    {
                        optionInfoList.Remove(option);
                    }
                }
            }
        }

        /// <summary>
        /// A Dictionary with key and value the same acts as a set, using the key type's Equals and
        /// GetHashCode. Output order is that of Dictionary.Values.
        /// </summary>
        static IList<T> CreateSet<T>(List<IOptionInfo> optionInfoList, Func<IOptionInfo, T> keyFunction)
        {
            var distinct = new Dictionary<T, T>();
            foreach (var info in optionInfoList)
            {
                T key = keyFunction(info);
                // The first occurrence of each key is kept. An empty list gives an empty result.
                if (distinct.ContainsKey(key) == false)
                {
                    distinct.Add(key, key);
                }
            }
            return new List<T>(distinct.Values);
        }

        /// <summary>
        /// Removes options that share expiry, strike and put/call type with another option. Tradable options are preferred,
        /// and among the candidates the option with the lowest UIC is kept.
        /// </summary>
        /// <param name="optionInfoList"></param>
        static void RemoveDuplicateOptions(List<IOptionInfo> optionInfoList)
        {
            IList<OptionUniqueKey> distinctKeys = CreateSet(optionInfoList, option => new OptionUniqueKey(option));
            foreach (var key in distinctKeys)
            {
                List<IOptionInfo> duplicates = optionInfoList.FindAll(option => new OptionUniqueKey(option).Equals(key));
                if (duplicates.Count > 1)
                {
                    IOptionInfo optionToKeep;
                    List<IOptionInfo> tradableDuplicates = duplicates.FindAll(option => option.Tradable);
                    if (tradableDuplicates.Count > 0)
                    {
                        // Tradable duplicates win. Among them the lowest UIC is kept. Example: UIC
                        // 12 not tradable, UICs 15 and 20 tradable keeps 15. If none is tradable,
                        // 12 is kept.
                        tradableDuplicates.Sort(OptionUicComparer.Instance);
                        optionToKeep = tradableDuplicates[0];
                    }
                    else
                    {
                        duplicates.Sort(OptionUicComparer.Instance);
                        optionToKeep = duplicates[0];
                    }
                    foreach (var option in duplicates)
                    {
                        // Reference comparison keeps exactly the chosen instance even if other
                        // duplicates compare equal to it.
                        if (!ReferenceEquals(option, optionToKeep))
                        {
                            optionInfoList.Remove(option);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Orders options by ascending UIC. Both arguments must be non-null.
        /// </summary>
        private class OptionUicComparer : IComparer<IOptionInfo>
        {
            static readonly OptionUicComparer instance = new OptionUicComparer();
            public static OptionUicComparer Instance { get { return instance; } }

            public int Compare(IOptionInfo x, IOptionInfo y)
            {
                return x.Uic.CompareTo(y.Uic);
            }
        }

        /// <summary>
        /// Identity used to detect duplicates: expiry, strike and put/call type. It must be used as
        /// a dictionary key, so Equals and GetHashCode use the same three fields.
        /// </summary>
        private class OptionUniqueKey
        {
            private OptionExpiryDate Expiry { get; set; }
            private double Strike { get; set; }
            private PutCallType PutCallType { get; set; }

            public OptionUniqueKey(IOptionInfo optionInfo)
            {
                Expiry = optionInfo.Expiry;
                Strike = optionInfo.Strike;
                PutCallType = optionInfo.PutCallType;
            }

            public override bool Equals(object obj)
            {
                var other = obj as OptionUniqueKey;
                if (other == null)
                {
                    return false;
                }

                return Expiry.Equals(other.Expiry) 
                    && Strike.Equals(other.Strike)
                    && PutCallType.Equals(other.PutCallType);
            }

            public override int GetHashCode()
            {
                const int multiplier = 31;
                int hash = Expiry.GetHashCode();
                // Combines the field hashes with factor 31. Overflow wraps in the default
                // unchecked context.
                hash = multiplier*hash + Strike.GetHashCode();
                hash = multiplier*hash + PutCallType.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Key used to split one expiry into groups by display month, display year and actual date.
        /// </summary>
        private class OptionExpiryUniqueKey
        {
            private OptionExpiryDate Expiry { get; set; }

            public OptionExpiryUniqueKey(IOptionInfo optionInfo)
            {
                Expiry = optionInfo.Expiry;
            }

            public override bool Equals(object obj)
            {
                var other = obj as OptionExpiryUniqueKey;
                if (other == null)
                {
                    return false;
                }

                return Expiry.DisplayMonth == other.Expiry.DisplayMonth 
                    && Expiry.DisplayYear == other.Expiry.DisplayYear
                    && Expiry.ActualDate == other.Expiry.ActualDate;
            }

            public override int GetHashCode()
            {
                const int multiplier = 31;
                int hash = Expiry.GetHashCode();
                hash = multiplier * hash + Expiry.DisplayMonth.GetHashCode();
                hash = multiplier * hash + Expiry.DisplayYear.GetHashCode();
                hash = multiplier * hash + Expiry.ActualDate.GetHashCode();
                return hash;
            }
        }

        private void RaiseRootExpansionError(int optionRootId)
        {
            if (RootExpansionError != null)
            {
                RootExpansionError(this, new OptionRootExpansionErrorEventArgs(optionRootId));
            }
        }

        public bool ValidHashMatch(int optionRootId, byte[] dataHash)
        {
            OptionRootCacheElement oce;
            lock (_optionRootCache)
            {
                _optionRootCache.TryGetValue(optionRootId, out oce);
            }
            // An uncached root gives false, so fresh data is processed.
            return oce != null && HashArrayMatch(dataHash, oce.DataHash);
        }

        public void KeepExistingData(int optionRootId)
        {
            // Precondition: the root must be cached, or the indexer throws KeyNotFoundException.
            OptionRootCacheElement oce;
            lock (_optionRootCache)
            {
                oce = _optionRootCache[optionRootId];
            }
            oce.KeepExistingData();
            if (_specificOptionCache != null)
            {
                // Every specific element keeps its data, not only those of optionRootId.
                foreach (var kvp in _specificOptionCache)
                {
                    OptionInfoCacheElement soce = kvp.Value;
                    soce.KeepExistingData();
                }
            }
        }

        private static bool HashArrayMatch(byte[] currentHash, byte[] newHash)
        {
            // Null hashes, an empty current hash and hashes of different length never match.
            if (currentHash == null || newHash == null || currentHash.Length == 0 || currentHash.Length != newHash.Length)
            {
                return false;
            }

            for (int i = 0; i < currentHash.Length; i++)
            {
                if (currentHash[i] != newHash[i])
                {
                    return false;
                }
            }

            return true;
        }

        private void CacheDataToSpecificOptionCache(IEnumerable<IOptionInfo> data, byte[] dataHash)
        {
            lock (_specificOptionCache)
            {
                // iterate over all recieved option info
                foreach (var info in data)
                {
                    OptionInfoCacheElement optionInfoCacheElement;
                    // check if we already have a data object for the option
                    if (!_specificOptionCache.TryGetValue(info.Uic, out optionInfoCacheElement))
                    {
                        // if we dont have it, create a new object and cache it.
                        optionInfoCacheElement = new OptionInfoCacheElement(info.OptionRootId, _connectionHandler);
                        // Keyed by option UIC across all roots. The element is created with the
                        // option's own root id.
                        _specificOptionCache[info.Uic] = optionInfoCacheElement;
                    }
                    // Each element stores the root's hash, so all options of a root share it.
                    optionInfoCacheElement.ReceiveData(info, dataHash);
                }
            }
        }

        public void Dispose()
        {
            // When IgnoreDispose is set, Dispose does nothing, the handler stays alive and
            // finalization is not suppressed.
            if (!IgnoreDispose)
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        ~OptionCache()
        {
            // The finalizer passes false, so managed objects such as the handler are not touched.
            Dispose(false);
        }

        private void Dispose(bool disposing)
        {
            if (disposing && !IgnoreDispose)
            {
                // Free other state (managed objects).
                _connectionHandler.Dispose();
            }
        }

        /// <summary>
        /// Stored on the handler's sub-object, not on this cache.
        /// </summary>
        public bool IgnoreDispose { get { return SubObject.IgnoreDispose; } set { SubObject.IgnoreDispose = value; } }

        public void InvalidateCachedData()
        {
            // Each dictionary is invalidated under its own lock, roots first, then the handler.
            lock (_optionRootCache)
            {
                foreach (var cache in _optionRootCache.Values)
                {
                    cache.Invalidate();
                }
            }
            lock (_specificOptionCache)
            {
                foreach (var cache in _specificOptionCache.Values)
                {
                    cache.Invalidate();
                }
            }
            _connectionHandler.Invalidate();
        }

        public IConnectionSubObject SubObject { get { return _connectionHandler.SubObject; } }

        public bool ExpandRoot(int optionRootId, Action<IList<IOptionInfo>> callback)
        {
            // Returns every option left after cleanup.
            return OptionRootCacheLookUp(optionRootId, cacheElement => callback(cacheElement.Data.AllOptions()));
        }
    }
}
