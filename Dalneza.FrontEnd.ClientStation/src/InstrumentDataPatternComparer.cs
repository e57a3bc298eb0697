/*
 * Orders instrument records for search results, first by how well each one matches a search
 * Pattern, then by instrument kind, special subtype, match position and symbol text, and finally
 * CFD before SPOT. Compare takes a cached info object for each instrument from a static map that
 * every comparer instance shares. It refreshes that object's pattern-dependent flags whenever the
 * requesting Pattern differs from the last one applied, then runs a cascade of tie-breakers in
 * which the first nonzero result wins. The nested info class computes separator positions, type
 * rank and special subtype once per instrument, and recomputes the match flags per pattern.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Enums;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Set Pattern before sorting; a null or empty Pattern skips every match tier and position
    /// tie-break, so ordering then uses type, subtype and symbol only.
    /// </summary>
    public class InstrumentDataPatternComparer : IComparer<InstrumentData>, IComparer<object>, IComparerWithPattern
    {
        public int Compare(InstrumentData instrumentX, InstrumentData instrumentY)
        {
            var infoX = GetComparisonInfo(instrumentX);
            var infoY = GetComparisonInfo(instrumentY);

            var patternIsSet = !string.IsNullOrEmpty(Pattern);
            if (patternIsSet)
            {
                int compareResult;
                // Only the first tier in which at least one side matches is tested. If both sides
                // match at that tier the result is 0 and the lower tiers are skipped, so the order
                // falls to instrument type. Example: pattern "ABC", X symbol "ABC", Y symbol
                // "ABCD", neither a keyword: the symbol tier gives ExactMatchComparison(true,
                // false) = -1, so X comes first.
                if (infoX.IsKeyWordMatch || infoY.IsKeyWordMatch)
                {
                    compareResult = ExactMatchComparison(infoX.IsKeyWordMatch, infoY.IsKeyWordMatch);
                    if (compareResult != 0)
                    {
                        return compareResult;
                    }
                }
                else if (infoX.IsSymbolMatch || infoY.IsSymbolMatch)
                {
                    compareResult = ExactMatchComparison(infoX.IsSymbolMatch, infoY.IsSymbolMatch);
                    if (compareResult != 0)
                    {
                        return compareResult;
                    }
                }
                else if (infoX.IsSymbolBeforeSeparatorMatch || infoY.IsSymbolBeforeSeparatorMatch)
                {
                    compareResult = ExactMatchComparison(infoX.IsSymbolBeforeSeparatorMatch, infoY.IsSymbolBeforeSeparatorMatch);
                    if (compareResult != 0)
                    {
                        return compareResult;
                    }
                }
                else if (infoX.IsDescriptionFirstWordMatch || infoY.IsDescriptionFirstWordMatch)
                {
                    compareResult = ExactMatchComparison(infoX.IsDescriptionFirstWordMatch, infoY.IsDescriptionFirstWordMatch);
                    if (compareResult != 0)
                    {
                        return compareResult;
                    }
                }
                else if (infoX.IsIsinCodeMatch || infoY.IsIsinCodeMatch)
                {
                    compareResult = ExactMatchComparison(infoX.IsIsinCodeMatch, infoY.IsIsinCodeMatch);
                    if (compareResult != 0)
                    {
                        return compareResult;
                    }
                }
                else if (infoX.PatternIndexInSymbol != int.MaxValue || infoY.PatternIndexInSymbol != int.MaxValue)
                {
                    compareResult = MatchComparison(infoX.PatternIndexInSymbol, infoY.PatternIndexInSymbol);
                    if (compareResult != 0)
                    {
                        return compareResult;
                    }
                }
                else if (infoX.PatternIndexInDescription != int.MaxValue || infoY.PatternIndexInDescription != int.MaxValue)
                {
                    compareResult = MatchComparison(infoX.PatternIndexInDescription, infoY.PatternIndexInDescription);
                    if (compareResult != 0)
                    {
                        return compareResult;
                    }
                }
            }

            // First sort by instrument type
            var result = CompareInstrumentTypes(infoX, infoY);
            if (result != 0)
            {
                return result;
            }

            // A special subtype sorts ahead of a non-special one within the same type rank.
            if (infoX.IsSpecialCfdSubtype && infoY.IsSpecialCfdSubtype)
            {
                // When both are special, the order comes from their Type and SubType values
                // through the group comparer.
                result = GeneralInstrumentGroupComparer.CompareSubBranches(instrumentX.Type, instrumentX.SubType, instrumentY.Type, instrumentY.SubType);
                if (result != 0)
                {
                    return result;
                }
            }
            else if (infoX.IsSpecialCfdSubtype)
            {
                return -1;
            }
            else if (infoY.IsSpecialCfdSubtype)
            {
                return 1;
            }

            // Position tie-break after type: a pattern at index 0 of the symbol beats any other
            // position. The description is consulted only when neither symbol contains the
            // pattern.
            if (patternIsSet)
            {
                if (infoX.PatternIndexInSymbol != int.MaxValue || infoY.PatternIndexInSymbol != int.MaxValue)
                {
                    result = SortBySearchPatternLocationInSymbol(infoX, infoY);
                    if (result != 0)
                    {
                        return result;
                    }
                }

                else if (infoX.PatternIndexInDescription != int.MaxValue || infoY.PatternIndexInDescription != int.MaxValue)
                {
                    result = SortByPatternLocationInDescription(infoX, infoY);
                    if (result != 0)
                    {
                        return result;
                    }
                }
            }


            // Alphabetic sort for same instrument type
            result = string.Compare(instrumentX.Symbol, instrumentY.Symbol, System.StringComparison.CurrentCultureIgnoreCase);
            if (result != 0)
            {
                return result;
            }

            // Symbols are equal ignoring case here, so a CFD goes before a SPOT of the same name;
            // every other type pair compares equal.
            if (instrumentX.Type == InstrumentTypes.CFD && instrumentY.Type == InstrumentTypes.SPOT)
            {
                return -1;
            }
            if (instrumentX.Type == InstrumentTypes.SPOT && instrumentY.Type == InstrumentTypes.CFD)
            {
                return 1;
            }

            return 0;
        }

        private static int SortByPatternLocationInDescription(CompareOptimisationInfo infoX, CompareOptimisationInfo infoY)
        {
            var xIndex = infoX.PatternIndexInDescription;
            var yIndex = infoY.PatternIndexInDescription;
            var result = StringIndexComparison(xIndex, yIndex);
            if (result != 0)
            {
                return result;
            }
            return 0;
        }

        private static int SortBySearchPatternLocationInSymbol(CompareOptimisationInfo infoX, CompareOptimisationInfo infoY)
        {
            var xIndex = infoX.PatternIndexInSymbol;
            var yIndex = infoY.PatternIndexInSymbol;
            var result = StringIndexComparison(xIndex, yIndex);
            if (result != 0)
            {
                return result;
            }
            return 0;
        }

        /// <summary>
        /// Ranks only index 0 ahead of the others: (0, 5) gives -1, (5, 0) gives 1, and (2, 5)
        /// gives 0, so the later symbol comparison decides.
        /// </summary>
        private static int StringIndexComparison(int x, int y)
        {
            if (x == y)
            {
                return 0;
            }

            if (x == 0)
            {
                return -1;
            }

            if (y == 0)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// true sorts before false: (true, false) gives -1, (false, true) gives 1.
        /// </summary>
        private static int ExactMatchComparison(bool x, bool y)
        {
            if (x == y)
            {
                return 0;
            }

            if (!x)
            {
                return 1;
            }

            return -1;
        }

        /// <summary>
        /// int.MaxValue is the not-found marker, so found beats not found: (3, MaxValue) gives -1,
        /// while (3, 7) gives 0.
        /// </summary>
        private static int MatchComparison(int x, int y)
        {
            if (x == y)
            {
                return 0;
            }

            if (x == int.MaxValue || y == int.MaxValue)
            {
                if (x == int.MaxValue)
                {
                    return 1;
                }

                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Ranks run from 1 to 9 or int.MaxValue, all positive, so the subtraction cannot overflow:
        /// Future (1) against an unranked type (MaxValue) gives -2147483646, which places Future
        /// first.
        /// </summary>
        private static int CompareInstrumentTypes(CompareOptimisationInfo infoX, CompareOptimisationInfo infoY)
        {
            return infoX.InstrumentTypeSortOrder - infoY.InstrumentTypeSortOrder;
        }

        /// <summary>
        /// Creates and stores the info on the first sight of an instrument and reuses it
        /// afterwards. Each call reapplies the current Pattern, which recomputes only if the
        /// pattern changed.
        /// </summary>
        private CompareOptimisationInfo GetComparisonInfo(InstrumentData instrument)
        {
            CompareOptimisationInfo info;
            if (!s_compareOptimisationMap.TryGetValue(instrument, out info))
            {
                info = new CompareOptimisationInfo(instrument);
                s_compareOptimisationMap.Add(instrument, info);
            }
            info.UpdateComparisonResults(Pattern);
            return info;
        }

        /// <summary>
        /// Keyed by instrument and shared by all comparer instances. An entry's match flags reflect
        /// the Pattern of the last comparer that looked it up.
        /// </summary>
        private static readonly Dictionary<InstrumentData, CompareOptimisationInfo> s_compareOptimisationMap = new Dictionary<InstrumentData, CompareOptimisationInfo>();

        /// <summary>
        /// Both arguments must be InstrumentData. A failed cast yields null, which reaches the
        /// dictionary lookup, and Dictionary throws ArgumentNullException for a null key.
        /// </summary>
        public int Compare(object x, object y)
        {
            return Compare(x as InstrumentData, y as InstrumentData);
        }

        public string Pattern { get; set; }

        private class CompareOptimisationInfo
        {
            /// <summary>
            /// ISIN matching needs a pattern of at least four characters; shorter ones never match.
            /// </summary>
            private const int MinIsinCodeFilterLength = 3;
            private static readonly char[] s_symbolSeparators = { ':', '.' };
            private static readonly char[] s_descriptionwordSeparators = { ' ', '\\', '/', '-', '.', ':' };

            private readonly InstrumentData _instrument;
            /// <summary>
            /// Index of the first ':' or '.' in the symbol, or -1 when there is none, so the
            /// before-separator match can then never hold.
            /// </summary>
            private readonly int _symbolPartBeforeColonLength;
            private readonly int _descriptionFirstSeparator;

            /// <summary>
            /// Starts as "", so an empty pattern on first use returns early and leaves the default
            /// flags, which Compare ignores for an empty pattern.
            /// </summary>
            private string _pattern = "";

            public bool IsSpecialCfdSubtype { get; private set; }

            public int InstrumentTypeSortOrder { get; private set; }

            public bool IsKeyWordMatch { get; private set; }

            public bool IsSymbolMatch { get; private set; }

            public bool IsSymbolBeforeSeparatorMatch { get; private set; }

            public int PatternIndexInSymbol { get; private set; }

            public bool IsDescriptionFirstWordMatch { get; private set; }

            public int PatternIndexInDescription { get; private set; }

            public bool IsIsinCodeMatch { get; private set; }

            public CompareOptimisationInfo(InstrumentData instrument)
            {
                _instrument = instrument;
                // Symbol and Description must be non-null, since both are scanned here.
                _symbolPartBeforeColonLength = instrument.Symbol.IndexOfAny(s_symbolSeparators);
                _descriptionFirstSeparator = instrument.Description.IndexOfAny(s_descriptionwordSeparators);
                if (_descriptionFirstSeparator == -1)
                {
                    // With no separator the whole description counts as its first word.
                    _descriptionFirstSeparator = instrument.Description.Length;
                }

                IsSpecialCfdSubtype = CheckIfSpecialCfdSubtype(instrument);
                InstrumentTypeSortOrder = GetInstrumentTypeSortOrder(instrument.Type);
            }

            public void UpdateComparisonResults(string pattern)
            {
                // The ordinal comparison skips recomputation when the same pattern is applied
                // again; a null pattern differs from "" and falls into the reset below.
                if (string.CompareOrdinal(pattern, _pattern) == 0)
                {
                    return;
                }

                if (string.IsNullOrEmpty(pattern))
                {
                    _pattern = "";
                    IsKeyWordMatch = false;
                    IsSymbolMatch = false;
                    // The -1 indexes are never read, because Compare checks the pattern fields
                    // only when Pattern is non-empty.
                    PatternIndexInSymbol = -1;
                    IsSymbolBeforeSeparatorMatch = false;
                    PatternIndexInDescription = -1;
                    IsDescriptionFirstWordMatch = false;
                    IsIsinCodeMatch = false;
                    return;
                }

                _pattern = pattern;
                IsKeyWordMatch = CheckKeyword(pattern, _instrument);
                var symbol = _instrument.Symbol;
                PatternIndexInSymbol = symbol.IndexOf(pattern, 0, System.StringComparison.OrdinalIgnoreCase);
                if (PatternIndexInSymbol == -1)
                {
                    // int.MaxValue marks not found, so MatchComparison and the position checks
                    // sort such instruments last.
                    PatternIndexInSymbol = int.MaxValue;
                }
                // Example: symbol "EUR:USD" has its separator at 3. Pattern "eur" (length 3)
                // matches, and so does "EUR:" (length 4, with its only separator last); "EU" does
                // not.
                IsSymbolBeforeSeparatorMatch = PatternIndexInSymbol == 0 && (pattern.Length == _symbolPartBeforeColonLength || (pattern.Length == _symbolPartBeforeColonLength + 1 && pattern.IndexOfAny(s_symbolSeparators) == pattern.Length - 1));
                IsSymbolMatch = PatternIndexInSymbol == 0 && pattern.Length == symbol.Length;

                var description = _instrument.Description;
                PatternIndexInDescription = description.IndexOf(pattern, 0, System.StringComparison.OrdinalIgnoreCase);
                if (PatternIndexInDescription == -1)
                {
                    PatternIndexInDescription = int.MaxValue;
                }
                // Example: description "Gold Spot" has its first separator at 4. "gold" and "Gold
                // " match, "Gol" does not, and a pattern equal to a separator-free description
                // matches too.
                IsDescriptionFirstWordMatch = PatternIndexInDescription == 0 && (pattern.Length == _descriptionFirstSeparator || (pattern.Length == _descriptionFirstSeparator + 1 && pattern.IndexOfAny(s_descriptionwordSeparators) == pattern.Length - 1));

                var isinCode = _instrument.IsinCode;
                // Matches only when the pattern is found at the very start of the ISIN: IndexOf
                // returning 0 gives true, a later position or -1 gives false.
                IsIsinCodeMatch = CompareIsinCode(isinCode, pattern) == 0;
            }

            private static int CompareIsinCode(string isinCode, string pattern)
            {
                if (pattern.Length <= MinIsinCodeFilterLength)
                {
                    return -1;
                }
                return isinCode.IndexOf(pattern, 0, System.StringComparison.OrdinalIgnoreCase);
            }

            private static bool CheckKeyword(string keyword, InstrumentData instrument)
            {
                return instrument.IsInKeywords(keyword);
            }

            /// <summary>
            /// Special when the type is exactly CFD|CFDIndex or exactly OPTION, or when it has an
            /// OPTION or CFD bit together with a Commodity, Controlled or Derived subtype bit.
            /// </summary>
            private static bool CheckIfSpecialCfdSubtype(InstrumentData instrument)
            {
                return instrument.Type == (InstrumentTypes.CFD | InstrumentTypes.CFDIndex) ||
                       instrument.Type == InstrumentTypes.OPTION ||
                       ((int)(instrument.Type & (InstrumentTypes.OPTION | InstrumentTypes.CFD)) > 0 && ((instrument.SubType & (InstrumentSubTypes.Commodity | InstrumentSubTypes.Controlled | InstrumentSubTypes.Derived)) != InstrumentSubTypes.None));
            }

            /// <summary>
            /// The first matching test wins, so a type with both the Future and CFD bits ranks 1.
            /// CFD|CFDIndex together rank 2, while CFD, SPOT or a lone CFDIndex rank 3. The
            /// remaining flags rank 4 to 9 in the order tested, and anything else gets
            /// int.MaxValue, which places it last.
            /// </summary>
            private static int GetInstrumentTypeSortOrder(InstrumentTypes type)
            {
                if ((int)(type & InstrumentTypes.Future) > 0)
                {
                    return 1;
                }

                if ((int)(type & InstrumentTypes.OPTION) > 0 || (type & (InstrumentTypes.CFD | InstrumentTypes.CFDIndex)) == (InstrumentTypes.CFD | InstrumentTypes.CFDIndex))
                {
                    return 2;
                }

                if ((int)(type & (InstrumentTypes.CFD | InstrumentTypes.SPOT)) > 0 || type == InstrumentTypes.CFDIndex)
                {
                    return 3;
                }

                if ((int)(type & InstrumentTypes.B) > 0)
                {
                    return 4;
                }

                if ((int)(type & InstrumentTypes.F) > 0)
                {
                    return 5;
                }

                if ((int)(type & InstrumentTypes.Endur) > 0)
                {
                    return 6;
                }

                if ((int)(type & InstrumentTypes.C) > 0)
                {
                    return 7;
                }

                if ((int)(type & InstrumentTypes.A) > 0)
                {
                    return 8;
                }

                if ((int)(type & InstrumentTypes.BarChart) > 0)
                {
                    return 9;
                }

                return int.MaxValue;
            }
        }
    }
}
