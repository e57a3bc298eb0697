/*
 * Turns asset subscription values into search-term matches. Each value is a backslash-separated
 * string whose third segment names an instrument, exchange, currency pair, future or commodity.
 * Three caller-supplied dictionaries drive every lookup: an override table, an exchange code
 * table, and a table of regex patterns to terms that futures and commodities share.
 * GetFullParameters builds either a flat list of exchange terms or two forced OR groups.
 * GetFullParameter is the older single-value form, and IsValid applies similar segment rules to
 * decide whether a value can be translated.
 */
using News.Common;
using News.Feed.AcquireMedia.FilterString;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace News.Feed.AcquireMedia
{
    class AssetParameterDetails : IParameterDetails
    {
        /// <summary>
        /// Maps the exchange part of a value to the code used in "/code:instrument" and "XC/code"
        /// terms.
        /// </summary>
        Dictionary<string, string> _exchangeMap;
        /// <summary>
        /// Keys are regex patterns tested against the text after the three-character prefix, and
        /// values are the terms emitted on a match. Both the futures and the commodities branches
        /// use it.
        /// </summary>
        Dictionary<string, string> _futuresMap;
        /// <summary>
        /// Keyed by the whole third segment. A value without '+' is emitted as one term, and a
        /// value with '+' is split into two terms.
        /// </summary>
        Dictionary<string, string> _instrumentOverride;

        /// <summary>
        /// The dictionaries are kept by reference, not copied, so later changes made by the caller
        /// are seen here. Null is not checked and surfaces at the first lookup.
        /// </summary>
        public AssetParameterDetails(Dictionary<string,string> exchangeMap, Dictionary<string, string> futuresMap, Dictionary<string, string> instrumentOverride)
        {
            _exchangeMap = exchangeMap;
            _futuresMap = futuresMap;
            _instrumentOverride = instrumentOverride;
        }

        /// <summary>
        /// Collects terms into three de-duplicated lists and combines them at the end. Empty input,
        /// or tokens without exactly three backslash segments, contribute nothing.
        /// </summary>
        public List<IMatch> GetFullParameters(string values)
        {
            List<IMatch> InstrumetIDs = new List<IMatch>();
            List<IMatch> InstrumetExtraIDs = new List<IMatch>();
            List<IMatch> exchsnagesIDs = new List<IMatch>();
            // Repeated spaces yield empty tokens, which fail the three-segment check below and are
            // skipped.
            foreach (string value in values.Split(' '))
            {
                var rasstzknVals = value.Split('\\');
                if (rasstzknVals.Length == 3)
                {
                    string overrideInstrumentsCode;
                    // The override is checked before any other parsing, so an overridden segment
                    // never reaches the exchange or prefix rules.
                    if (_instrumentOverride.TryGetValue(rasstzknVals[2], out overrideInstrumentsCode))
                    {
                        int pInd = overrideInstrumentsCode.IndexOf('+');
                        if (pInd == -1)
                        {
                            RawMatch _instrument = new RawMatch(overrideInstrumentsCode);
                            AddIfNotPresent(exchsnagesIDs, _instrument);
                        }
                        else
                        {
                            // For example, an override "AAA+XC/B" yields "AAA" in the extra list
                            // and "XC/B" in the identifier list; only the first part is trimmed.
                            string insID = overrideInstrumentsCode.Substring(0, pInd);
                            string exchID = overrideInstrumentsCode.Substring(pInd + 1);
                            RawMatch _ins = new RawMatch(insID.Trim());          
                            AddIfNotPresent(InstrumetExtraIDs, _ins);
                            RawMatch _exch = new RawMatch(exchID);
                            AddIfNotPresent(InstrumetIDs, _exch);
                        }
                    }
                    else
                    {
                        var valueSp = rasstzknVals[2].Split(':');

                        // "IBM:NYS" gives "/code:IBM" when "NYS" is in the exchange map. With a
                        // third colon part, that part is also added verbatim, even when the
                        // exchange lookup fails.
                        if (valueSp.Length == 2 || valueSp.Length == 3)
                        {
                            string exchcode = null;

                            if (_exchangeMap.TryGetValue(valueSp[1], out exchcode))
                            {
                                AddIfNotPresent(exchsnagesIDs, new RawMatch("/" + exchcode + ":" + valueSp[0]));
                            }
                            if (valueSp.Length == 3)
                            {
                                AddIfNotPresent(exchsnagesIDs, new RawMatch(valueSp[2]));
                            }
                        }
                        else if (rasstzknVals[2].StartsWith(NewsSubscriptionQuery.AssetForexPrefix + "/", StringComparison.Ordinal))
                        {
                            // Drops the first three characters and requires exactly six left, read
                            // as two three-letter halves.
                            var parms = rasstzknVals[2].Substring(3);
                            if (parms.Length == 6)
                            {
                                var firstPair = parms.Substring(0, 3);
                                var secondPair = parms.Substring(3, 3);
                                RawMatch identifier;
                                var match = new List<IMatch>();
                                match.Add(new RawMatch(firstPair + secondPair));
                                // For "EURUSD" the four terms are EURUSD, "EUR-USD", USDEUR and
                                // "USD-EUR", so either order and the hyphenated phrase match.
                                match.Add(new RawMatch("\"" + firstPair + "-" + secondPair + "\""));
                                match.Add(new RawMatch(secondPair + firstPair));
                                match.Add(new RawMatch("\"" + secondPair + "-" + firstPair + "\""));
                                foreach (RawMatch key in match)
                                { AddIfNotPresent(InstrumetExtraIDs, key); }
                                identifier = new RawMatch("IS/fin.forex");                          
                                AddIfNotPresent(InstrumetIDs, identifier);
                            }

                        }
                        else if (rasstzknVals[2].StartsWith(NewsSubscriptionQuery.AssetFuturesPrefix + "/", StringComparison.Ordinal))
                        {
                            var parms = rasstzknVals[2].Substring(3);
                            // Every matching pattern contributes its term, while the category
                            // identifier is added only once because of AddIfNotPresent.
                            foreach (var kvp in _futuresMap)
                            {
                                if (Regex.IsMatch(parms, kvp.Key))
                                {
                                    var match = new RawMatch(kvp.Value);
                                    AddIfNotPresent(InstrumetExtraIDs, match);
                                    var identifier = new RawMatch("IS/fin.futures");
                                    AddIfNotPresent(InstrumetIDs, identifier);
                                }
                            }
                        }
                        else if (rasstzknVals[2].StartsWith(NewsSubscriptionQuery.AssetCommoditiesPrefix + "/", StringComparison.Ordinal))
                        {
                            var parms = rasstzknVals[2].Substring(3);
                            // Uses the same pattern table as futures; only the category identifier
                            // differs.
                            foreach (var kvp in _futuresMap)
                            {
                                if (Regex.IsMatch(parms, kvp.Key))
                                {
                                    var match = new RawMatch(kvp.Value);
                                    AddIfNotPresent(InstrumetExtraIDs, match);
                                    var identifier = new RawMatch("IS/fin.commod");
                                    AddIfNotPresent(InstrumetIDs, identifier);
                                }
                            }
                        }
                        else if (rasstzknVals[2].StartsWith(NewsSubscriptionQuery.AssetExchangePrefix + "/", StringComparison.Ordinal))
                        {
                            var parms = rasstzknVals[2].Substring(3);
                            string exchcode = null;

                            if (_exchangeMap.TryGetValue(parms, out exchcode))
                            {
                                AddIfNotPresent(exchsnagesIDs, new RawMatch("XC/" + exchcode));
                            }
                        }
                    }
                }
            }

            // Every branch that fills the identifier list also fills the extra list, so this test
            // covers both. Exchange terms are appended to each group, giving two OR groups that
            // must both be satisfied.
            if (InstrumetExtraIDs.Count > 0)
            {
                InstrumetExtraIDs.AddRange(exchsnagesIDs);
                InstrumetIDs.AddRange(exchsnagesIDs);
                return new List<IMatch>() { new OrGroupMatch(InstrumetExtraIDs, BracketBehaviour.ForceUse), new OrGroupMatch(InstrumetIDs, BracketBehaviour.ForceUse) };
            }

            // Only exchange or plain override terms were found, so they are returned ungrouped.
            return exchsnagesIDs;
        }

        /// <summary>
        /// Presence is judged by the element type's Equals, so duplicate detection depends on how
        /// RawMatch defines equality.
        /// </summary>
        private static void AddIfNotPresent<T>(List<T> list, T t)
        {
            if (!list.Contains(t))
            {
                list.Add(t);
            }
        }

        /// <summary>
        /// Handles one value and returns at most one kind of result. Later branches replace the
        /// list instead of appending to it.
        /// </summary>
        [Obsolete]
        public IList<IMatch> GetFullParameter(string value)
        {
            List<IMatch> g = new List<IMatch>();
            // asset\asset:major_and_middle\IRN:TEH 
            var vals = value.Split('\\');
            if (vals.Length == 3)
            {
                var valueSplit = vals[2].Split(':');
                if (valueSplit.Length == 2)
                {
                    string code = null;
                    if (_exchangeMap.TryGetValue(valueSplit[1], out code))
                    {
                        var result = code + ":" + valueSplit[0];
                        string overrideCode;
                        // Here the override is looked up on the composed "code:instrument" string,
                        // not on the raw segment. Only exactly two colon parts reach this branch.
                        if (_instrumentOverride.TryGetValue(result, out overrideCode))
                            result = overrideCode;
                        g.Add(new RawMatch("/" + result));
                    }
                }
                else
                {
                    string overrideCode;
                    // Values with one or three colon parts come here. The raw segment is looked up
                    // as an override before the prefix rules.
                    if (_instrumentOverride.TryGetValue(vals[2], out overrideCode))
                    {
                        g.Add(new RawMatch(overrideCode));
                    }
                    else if (vals[2].StartsWith(NewsSubscriptionQuery.AssetForexPrefix + "/", StringComparison.Ordinal))
                    {
                        var forexParams = vals[2].Substring(3);
                        if (forexParams.Length == 6)
                        {
                            var firstPair = forexParams.Substring(0, 3);
                            var secondPair = forexParams.Substring(3, 3);
                            // Same four spellings as GetFullParameters, but with no forex category
                            // identifier.
                            g = new List<IMatch>
                            {
                                new RawMatch(firstPair + secondPair),
                                new RawMatch("\"" + firstPair + "-" + secondPair + "\""),
                                new RawMatch(secondPair + firstPair),
                                new RawMatch("\"" + secondPair + "-" + firstPair + "\"")
                            };
                        }
                    }
                    else if (vals[2].StartsWith(NewsSubscriptionQuery.AssetFuturesPrefix + "/", StringComparison.Ordinal))
                    {
                        var parms = vals[2].Substring(3);
                        foreach (var kvp in _futuresMap)
                        {
                            // Each match replaces the list, so the last matching pattern in
                            // dictionary enumeration order wins. The category is embedded in the
                            // term text.
                            if (Regex.IsMatch(parms, kvp.Key))
                            {
                                g = new List<IMatch> { new RawMatch("(" + kvp.Value + " +IS/fin.futures)") };
                            }
                        }
                    }
                    else if (vals[2].StartsWith(NewsSubscriptionQuery.AssetCommoditiesPrefix + "/", StringComparison.Ordinal))
                    {
                        var parms = vals[2].Substring(3);
                        foreach (var kvp in _futuresMap)
                        {
                            if (Regex.IsMatch(parms, kvp.Key))
                            {
                                g = new List<IMatch> { new RawMatch("(" + kvp.Value + " +IS/fin.commod)") };
                            }
                        }
                    }
                    else if (vals[2].StartsWith(NewsSubscriptionQuery.AssetExchangePrefix + "/", StringComparison.Ordinal))
                    {
                        var parms = vals[2].Substring(3);
                        string code = null;
                        if (_exchangeMap.TryGetValue(parms, out code))
                        {
                            g = new List<IMatch> { new RawMatch("XC/" + code) };
                        }
                    }
                }
            }
            return g;
        }

        /// <summary>
        /// Only values with exactly three backslash segments can pass.
        /// </summary>
        public bool IsValid(string value)
        {
            var splitVal = value.Split('\\');
            if (splitVal.Length == 3)
            {
                var presentation_vals_split = splitVal[2].Split(':');
                string code = null;
                // An override key is accepted whatever its shape, matching the priority used by
                // GetFullParameters.
                if (_instrumentOverride.ContainsKey(splitVal[2]))
                {
                    return true;
                }
                // Exactly two colon parts are valid only when the exchange part is known.
                // Three-part values fall through to the prefix checks.
                if (presentation_vals_split.Length == 2)
                {
                    return _exchangeMap.TryGetValue(presentation_vals_split[1], out code);
                }
                else if (splitVal[2].StartsWith(NewsSubscriptionQuery.AssetForexPrefix + "/", StringComparison.Ordinal))
                {
                    // Nine characters means the three prefix characters plus a six-letter pair.
                    return splitVal[2].Length == 9;
                }
                else if (splitVal[2].StartsWith(NewsSubscriptionQuery.AssetFuturesPrefix + "/", StringComparison.Ordinal))
                {
                    // Accepted without testing the patterns, so a value can pass here yet produce
                    // no terms.
                    return true;
                }
                else if (splitVal[2].StartsWith(NewsSubscriptionQuery.AssetCommoditiesPrefix + "/", StringComparison.Ordinal))
                {
                    return true;
                }
                else if (splitVal[2].StartsWith(NewsSubscriptionQuery.AssetExchangePrefix + "/", StringComparison.Ordinal))
                {
                    // The exchange must exist in the map, mirroring the "XC/" branch of
                    // GetFullParameters.
                    return _exchangeMap.TryGetValue(splitVal[2].Substring(3), out code);
                }
            }
            return false;
        }

    }
}
