/*
 * Prefixes its terms with "-": one term writes as -term, and several nested terms write as -(a b).
 */
using System.Collections.Generic;
using System.Text;

namespace News.Feed.AcquireMedia.FilterString
{
    internal class NotGroupMatch : CombineMatch
    {
        public NotGroupMatch(List<IMatch> terms) : base(terms)
        {
        }

        public override void WriteToFilterString(StringBuilder queryMatch, bool bottomLevel)
        {
            queryMatch.Append("-");
            base.WriteToFilterString(queryMatch, bottomLevel);
        }
    }
}
