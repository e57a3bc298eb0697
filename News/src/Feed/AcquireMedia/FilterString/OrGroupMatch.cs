/*
 * Prefixes a nested group with "+" unless ForceNone is set, so two nested terms write as +(a b).
 * ForceNone writes them bare and space-separated, and at the bottom level no "+" is added.
 */
using System.Collections.Generic;
using System.Text;

namespace News.Feed.AcquireMedia.FilterString
{
    internal class OrGroupMatch : CombineMatch
    {
        public OrGroupMatch(IList<IMatch> terms) : base(terms)
        {
        }

        public OrGroupMatch(IList<IMatch> terms, BracketBehaviour behaviour) : base(terms, behaviour)
        {
        }

        public override void WriteToFilterString(StringBuilder queryMatch, bool bottomLevel)
        {
            if (!bottomLevel && Behaviour != BracketBehaviour.ForceNone)
                queryMatch.Append("+");

            base.WriteToFilterString(queryMatch, bottomLevel);
        }
    }
}
