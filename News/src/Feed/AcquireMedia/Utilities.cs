/*
 * Provides helpers for the feed code. One wrapper blocks on an event-style callback until it fires
 * or a timeout passes. Another converts the provider's IHeadline objects into Headline objects,
 * and two properties look up the calling assembly's product name and version. The converter fills
 * text, id, hot flag and provider, marks right-to-left text with Unicode direction controls, and
 * converts the display time to UTC through a TimeZoneChanger. It also builds a space-separated
 * Assets string from ticker symbols mapped through DataStructureResources. For currency-related
 * story codes, it adds currency pairs found in the headline text.
 */
#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.Reflection;

using AcquireMedia.NewsEdge.API.News;

using News.Common;

namespace News.Feed.AcquireMedia
{
    static class Utilities
    {
        /// <summary>
        /// Default wait in milliseconds, that is, 30 seconds.
        /// </summary>
        const int AsyncCallDefaultTimeout = 30000;

        public static TEventArgs CallSynchronously<TEventArgs>(SynchronousEventCall<TEventArgs> functionCall)
            where TEventArgs : EventArgs
        {
            return CallSynchronously<TEventArgs>(functionCall, AsyncCallDefaultTimeout);
        }

        /// <summary>
        /// functionCall is handed a callback and is expected to start work that later invokes it.
        /// The calling thread waits up to timeout milliseconds. If the callback has run by then,
        /// its event args are returned; otherwise the result is default(TEventArgs), which is null.
        /// </summary>
        public static TEventArgs CallSynchronously<TEventArgs>(SynchronousEventCall<TEventArgs> functionCall, int timeout)
            where TEventArgs : EventArgs
        {
            bool givenUp = false;

            using (System.Threading.ManualResetEvent mre = new System.Threading.ManualResetEvent(false))
            {
                TEventArgs returnedEventArgs = default(TEventArgs);
                // If the callback runs before WaitOne is reached, the event is already set and the
                // wait returns at once.
                functionCall((sender, eventArgs) =>
                {
                    if (givenUp)
                    {
                        return;
                    }
                    returnedEventArgs = eventArgs;
                    mre.Set();
                });

                mre.WaitOne(timeout, false);
                // Marks the call as abandoned, so a callback arriving after the timeout returns
                // without touching the result or the closed event.
                givenUp = true;
                mre.Close();

                return returnedEventArgs;
            }
        }

        /// <summary>
        /// The SuppressMessage attribute stays in the build only because CODE_ANALYSIS is defined
        /// at the top of the file. Null or empty input returns an empty list. In assetsOnly mode
        /// only DateTime and Assets are set, and headlines whose Assets string is empty are
        /// dropped. In the other mode every input yields a headline.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1309:UseOrdinalStringComparison", MessageId = "System.String.Compare(System.String,System.String,System.Boolean,System.Globalization.CultureInfo)", Justification = "Fix later")]
        public static List<Headline> AcquireHeadlineToNewsHeadline(bool assetsOnly, List<IHeadline> acquireHeadlines, TimeZoneChanger tzInfo)
        {
            List<Headline> headlines = new List<Headline>();

            if (acquireHeadlines != null && acquireHeadlines.Count > 0)
            {
                for (int i = 0; i < acquireHeadlines.Count; i++)
                {
                    List<string> storyCodes = acquireHeadlines[i].StoryCodeList;
                    Headline headline = new Headline();

                    if (!assetsOnly)
                    {
                        headline.HeadlineText = acquireHeadlines[i].HeadlineText;
                        // Headlines of one character or less are left as they are. The scan skips
                        // leading symbols, separators, punctuation and white space. If the first
                        // remaining character is an RTL character, the text is prefixed with a
                        // Unicode right-to-left embedding and suffixed with a right-to-left mark
                        // and a pop-directional-formatting character. For example, a quotation
                        // mark followed by a Hebrew letter triggers the wrap, while a text made
                        // only of neutral characters does not.
                        if (headline.HeadlineText.Length > 1)
                        {
                            int j = 0;

                            for (; j < headline.HeadlineText.Length; j++)
                            {
                                if (!IsNeutralCharacter(headline.HeadlineText[j]))
                                {
                                    break;
                                }
                            }

                            if (j < headline.HeadlineText.Length)
                            {
                                if (IsRTLCharacter(headline.HeadlineText[j]))
                                {
                                    headline.HeadlineText = "\u202B" + headline.HeadlineText;

                                    j = headline.HeadlineText.Length - 1;
                                    for (; j > 0; j--)
                                    {
                                        if (!IsNeutralCharacter(headline.HeadlineText[j]))
                                        {
                                            break;
                                        }
                                    }
                                    headline.HeadlineText = headline.HeadlineText + "\u200F";
                                    headline.HeadlineText = headline.HeadlineText + "\u202C";
                                }
                            }
                        }

                        headline.Id = acquireHeadlines[i].ResourceID;
                        headline.IsHot = false;
                        // IsHot becomes true when any story code equals NT/Hot, ignoring case.
                        foreach (string storyCode in storyCodes)
                        {
                            if (string.Compare(storyCode, "NT/Hot", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                            {
                                headline.IsHot = true;
                                break;
                            }
                        }
                        headline.Provider = acquireHeadlines[i].DisplayWireID;
                    }

                    System.DateTime displayDateTime = acquireHeadlines[i].DisplayDateTime;
                    // The display time is read as local to tzInfo's zone and stored as UTC.
                    System.DateTime gmtDateTime = tzInfo.ToUTC(displayDateTime);
                    headline.DateTime = gmtDateTime;

                    //process the ExchangeTickerSymbolList to build the Assets string
                    List<string> tickerSymbols = acquireHeadlines[i].ExchangeTickerSymbolList;
                    string instruments = "";
                    // Each ticker is first replaced by its reverse override, if one exists, and
                    // then converted to the internal code. Tickers that fail conversion are
                    // skipped, and the rest are joined with single spaces.
                    foreach (string tickerSymbol in tickerSymbols)
                    {
                        string symbol;
                        if (!DataStructureResources.Instance.InstrumentOverrideReverse.TryGetValue(tickerSymbol, out symbol))
                        {
                            symbol = tickerSymbol;
                        }

                        string instrument = AMCompanyCodeToRenmebexCompanyCode(symbol);
                        if (instrument != null)
                        {
                            instruments += (instruments.Length > 0 ? " " : "") + instrument;
                        }
                    }

                    bool retrieveForexAssets = false;
                    // Currency pairs are looked for only when some story code contains FOREX or
                    // IS/FIN., ignoring case.
                    foreach (string storyCode in storyCodes)
                    {
                        string storyCodeUpperCase = storyCode.ToUpperInvariant();
                        if (storyCodeUpperCase.Contains("FOREX") || storyCodeUpperCase.Contains("IS/FIN."))
                        {
                            retrieveForexAssets = true;
                            break;
                        }
                    }

                    if (retrieveForexAssets)
                    {
                        instruments += (instruments.Length > 0 ? " " : "") + RetrieveForexAssets(acquireHeadlines[i].HeadlineText);
                    }
                    
                    headline.Assets = instruments;

                    if (!assetsOnly || !string.IsNullOrEmpty(instruments))
                    {
                        headlines.Add(headline);
                    }
                }
            }

            return headlines;
        }

        static bool IsRTLCharacter(char ch)
        {
            // True for code points 0x590 through 0x77F; 0x780 itself falls outside the range.
            return ch < 0x780 && ch >= 0x590;
        }

        static bool IsNeutralCharacter(char ch)
        {
            return char.IsSymbol(ch) || char.IsSeparator(ch) || char.IsPunctuation(ch) || char.IsWhiteSpace(ch);
        }

        /// <summary>
        /// Expects exactly one colon. For example, "EX:SYM" with EX mapped to "E" in
        /// ExchangeReverse.Map becomes "SYM:E". Any other shape, or an exchange missing from the
        /// map, gives null.
        /// </summary>
        public static string AMCompanyCodeToRenmebexCompanyCode(string amCompanyCode)
        {
            string renmebexCompanyCode = null;
            string[] amCompanyCodeFragments = amCompanyCode.Split(':');
            string exchange;
            if (amCompanyCodeFragments.Length == 2 && DataStructureResources.Instance.ExchangeReverse.Map.TryGetValue(amCompanyCodeFragments[0], out exchange))
            {
                renmebexCompanyCode = amCompanyCodeFragments[1] + ":" + exchange;
            }
            return renmebexCompanyCode;
        }

        /// <summary>
        /// First adds the mapped value of every ForexMap key found anywhere in the headline. It
        /// then treats each upper-case six-character word, or seven-character word with '/' or '-' in position
        /// 3, as a pair, so "EUR/USD," yields EURUSD.
        /// </summary>
        static string RetrieveForexAssets(string headline)
        {
            string headlineUpperCase = headline.ToUpperInvariant();
            string instruments = "";

            // foreach already known assets
            foreach (string foreignExchange in DataStructureResources.Instance.ForexMap.Keys)
            {
                // The headline is already upper-cased and the comparison also ignores case, so
                // keys match in any case. Each matching key adds its mapped value without a
                // duplicate check.
                if (headlineUpperCase.IndexOf(foreignExchange, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    instruments += (instruments.Length > 0 ? " " : "") + DataStructureResources.Instance.ForexMap[foreignExchange];
                }
            }

            // foreach not yet known assets
            string[] headlineWords = headline.Split(' ');
            // Words come from splitting on single spaces only, so text joined by other white space
            // stays one word.
            foreach (string word in headlineWords)
            {
                string trimedWord = word.Trim(new []{',', ';', ':', '.', '?'});
                // The test keeps any word with no lower-case letters, so a word made only of
                // digits or symbols also passes. For example, "123456" is added as 123456.
                if (trimedWord == trimedWord.ToUpper(System.Globalization.CultureInfo.InvariantCulture))
                {
                    string exchangeSource = null;
                    string exchangeTarget = null;
                    if (trimedWord.Length == 6)
                    {
                        exchangeSource = trimedWord.Substring(0, 3);
                        exchangeTarget = trimedWord.Substring(3, 3);
                    }
                    else if (trimedWord.Length == 7)
                    {
                        if (trimedWord[3] == '/' || trimedWord[3] == '-')
                        {
                            exchangeSource = trimedWord.Substring(0, 3);
                            exchangeTarget = trimedWord.Substring(4, 3);
                        }
                    }

                    // Only a six-character word, or a seven-character word with '/' or '-' at
                    // index 3, sets exchangeSource. The Contains check on the whole instruments
                    // string skips a pair already present, including one added by the ForexMap
                    // loop.
                    if (exchangeSource != null && !instruments.Contains(exchangeSource + exchangeTarget))
                    {
                        instruments += (instruments.Length > 0 ? " " : "") + exchangeSource + exchangeTarget;
                    }
                }
            }

            return instruments;
        }

        /// <summary>
        /// Reads AssemblyProductAttribute from the assembly whose code called this getter, and
        /// falls back to News.Service when that assembly has none.
        /// </summary>
        public static string CallingAssemblyProductName
        {
            get
            {
                object[] attributes = Assembly.GetCallingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (attributes.Length > 0)
                {
                    return ((AssemblyProductAttribute)attributes[0]).Product;
                }
                return "News.Service";
            }
        }

        /// <summary>
        /// Returns the version from the calling assembly's name, resolved the same way as
        /// CallingAssemblyProductName.
        /// </summary>
        public static Version CallingAssemblyVersion
        {
            get
            {
                return Assembly.GetCallingAssembly().GetName().Version;
            }
        }
    }
}
