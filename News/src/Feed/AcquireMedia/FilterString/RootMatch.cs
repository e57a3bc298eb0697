/*
 * Writes the top-level list without brackets and puts "+" before each plain term, while group
 * terms bring their own "+" or "-"; for example, a literal then a nested OR group gives +x +(a b).
 * A lone term gets no "+".
 */
using System.Collections.Generic;
using System.Text;

namespace News.Feed.AcquireMedia.FilterString
{
    internal class RootMatch : CombineMatch
    {
        public RootMatch(IList<IMatch> terms) : base(terms)
        {
        }

        protected override void AddCombineSymbol(IMatch term, StringBuilder queryMatch)
        {
            if (term is CombineMatch) return;
            queryMatch.Append("+");
        }

        public void AddMatch(StringBuilder queryMatch)
        {
            WriteToFilterString(queryMatch, true);
        }
    }
}
