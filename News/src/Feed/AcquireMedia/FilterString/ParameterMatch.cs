/*
 * Splits space-separated codes and expands each word the details object accepts into its full
 * matches, so one word can yield several. Rejected words are logged at debug level and skipped, so
 * the list may come back empty.
 */
using System.Collections.Generic;
using News.Feed.Common;

namespace News.Feed.AcquireMedia.FilterString
{
    internal class ParameterMatch
    {
        public static List<IMatch> GetMatches(string text, IParameterDetails details)
        {
            List<IMatch> matches = new List<IMatch>();
            foreach (string word in text.Split(' '))
            {
                if (details.IsValid(word))
                {
                   matches.AddRange(details.GetFullParameter(word));
                }
                else
                {
                    Singleton<ServiceLocator>.Instance.GetService<News.Common.ILog>().Debug(
                        "News.Feed.AcquireMedia.FilterString:: ParameterMatch.GetMatches(), unknown / invalid parameter value, ignoring: {0}", word);
                }
            }
            return matches;
        }
    }
}
