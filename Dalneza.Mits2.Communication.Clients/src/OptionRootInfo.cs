/*
 * Indexes option contracts by expiry date and answers lookups over that index. BuildFromOptions
 * replaces the whole map, grouping each option under its Expiry. Every other method only reads the
 * map, so results reflect the most recent build. The tradable filters are deferred iterators, so
 * they run only when the caller enumerates them.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Helpers;

namespace Dalneza.Mits2.Communication.Clients
{
    internal class OptionRootInfo
    {
        /// <summary>
        /// Lists are created only when an option is being added, so every key present maps to a
        /// non-empty list.
        /// </summary>
        private readonly Dictionary<OptionExpiryDate, ICollection<IOptionInfo>> _specificOptions =
            new Dictionary<OptionExpiryDate, ICollection<IOptionInfo>>();

        /// <summary>
        /// With tradableOnly, yields only expiries whose list holds at least one tradable option.
        /// Otherwise returns the dictionary's own key collection.
        /// </summary>
        public IEnumerable<OptionExpiryDate> ExpiryDates(bool tradableOnly)
        {
            if (tradableOnly)
            {
                return FilterTradableMap(_specificOptions);
            }

            return _specificOptions.Keys;
        }

        /// <summary>
        /// Copies every stored list into a fresh list, so the caller may change the result without
        /// touching the index.
        /// </summary>
        public List<IOptionInfo> AllOptions()
        {
            var retVal = new List<IOptionInfo>();
            foreach (var options in _specificOptions.Values)
            {
                retVal.AddRange(options);
            }

            return retVal;
        }

        /// <summary>
        /// An unknown expiry gives an empty array rather than null. Without the filter, the stored
        /// collection itself is returned.
        /// </summary>
        public IEnumerable<IOptionInfo> OptionsWithExpiry(OptionExpiryDate expiry, bool tradableOnly)
        {
            if (!_specificOptions.TryGetValue(expiry, out var retVal))
            {
                return new IOptionInfo[0];
            }

            if (tradableOnly)
            {
                return FilterByTradable(retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Strikes are compared with an epsilon tolerance. The loop does not stop at a match, so if
        /// several options match, the last one in list order is returned. Returns null when the
        /// expiry is unknown or nothing matches.
        /// </summary>
        public IOptionInfo GetOption(OptionExpiryDate expiry, double strike, PutCallType putCallType)
        {
            if (_specificOptions.TryGetValue(expiry, out var optionsInfo))
            {
                IOptionInfo retVal = null;
                foreach (var optionInfo in optionsInfo)
                {
                    if (DoubleHelper.EqualsWithEpsilon(strike, optionInfo.Strike) &&
                        optionInfo.PutCallType == putCallType)
                    {
                        retVal = optionInfo;
                    }
                }

                return retVal;
            }

            return null;
        }

        /// <summary>
        /// Scans every expiry in turn and returns the first option whose symbol equals the given
        /// one by ordinal comparison, or null.
        /// </summary>
        public IOptionInfo GetOption(string symbol)
        {
            foreach (var optionInfos in _specificOptions.Values)
            {
                foreach (var optionInfo in optionInfos)
                {
                    if (optionInfo.Symbol == symbol)
                    {
                        return optionInfo;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Clears first, so each call replaces earlier content. Options sharing an expiry keep
        /// their input order, and duplicates are kept.
        /// </summary>
        public void BuildFromOptions(IEnumerable<IOptionInfo> optionInfos)
        {
            _specificOptions.Clear();
            foreach (var optionInfo in optionInfos)
            {
                if (!_specificOptions.TryGetValue(optionInfo.Expiry, out var value))
                {
                    value = new List<IOptionInfo>();
                    _specificOptions.Add(optionInfo.Expiry, value);
                }

                value.Add(optionInfo);
            }
        }

        private static IEnumerable<IOptionInfo> FilterByTradable(IEnumerable<IOptionInfo> input)
        {
            foreach (var options in input)
            {
                if (options.Tradable)
                {
                    yield return options;
                }
            }
        }

        private static IEnumerable<OptionExpiryDate> FilterTradableMap(
            IEnumerable<KeyValuePair<OptionExpiryDate, ICollection<IOptionInfo>>> input)
        {
            foreach (var pair in input)
            {
                if (ContainsTradable(pair.Value))
                {
                    yield return pair.Key;
                }
            }
        }

        /// <summary>
        /// Stops at the first tradable option, so an empty collection gives false.
        /// </summary>
        private static bool ContainsTradable(IEnumerable<IOptionInfo> input)
        {
            foreach (var options in input)
            {
                if (options.Tradable)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
