using System.Collections.Generic;
using BeltaRio.Feed.Common;

namespace BeltaRio.Feed.AcquireMedia.FilterString
{
    internal class ParameterMatch
    {
        /// <summary>
        /// Splits on single spaces; words the validator rejects are logged and skipped.
        /// </summary>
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
                    Singleton<ServiceLocator>.Instance.GetService<BeltaRio.Common.ILog>().Debug(
                        "BeltaRio.Feed.AcquireMedia.FilterString:: ParameterMatch.GetMatches(), unknown / invalid parameter value, ignoring: {0}", word);
                }
            }
            return matches;
        }
    }
}
