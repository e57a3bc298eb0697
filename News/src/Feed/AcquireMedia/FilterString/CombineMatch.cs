/*
 * Base for matches that write a list of child terms into a filter string, separated by spaces,
 * each optionally prefixed by AddCombineSymbol. BracketBehaviour and nesting depth decide whether
 * brackets surround the list.
 */
using System.Collections.Generic;
using System.Text;

namespace News.Feed.AcquireMedia.FilterString
{
    internal abstract class CombineMatch : IMatch
    {
        private IList<IMatch> _terms;
        protected BracketBehaviour Behaviour { get; set; }

        protected CombineMatch(IList<IMatch> terms)
            : this(terms, BracketBehaviour.Default)
        {
        }

        protected CombineMatch(IList<IMatch> terms, BracketBehaviour behaviour)
        {
            _terms = terms;
            Behaviour = behaviour;
        }

        protected virtual void AddCombineSymbol(IMatch term, StringBuilder queryMatch)
        {
            // Do nothing by default
        }

        public virtual void WriteToFilterString(StringBuilder queryMatch, bool bottomLevel)
        {
            bool firstMatch = true;
            // A single term is written as the term itself, with no brackets and the caller's
            // bottomLevel passed on, unless ForceUse demands brackets.
            if (_terms.Count == 1 && Behaviour != BracketBehaviour.ForceUse)
            {
                _terms[0].WriteToFilterString(queryMatch, bottomLevel);
                return;
            }

            // Brackets surround nested groups only; at the bottom level, or with ForceNone, the
            // terms are written bare. Each child is then written as not bottom level.
            if (Behaviour == BracketBehaviour.ForceUse || 
                (!bottomLevel && Behaviour != BracketBehaviour.ForceNone))
                queryMatch.Append("(");
            
            foreach (IMatch term in _terms)
            {
                if (!firstMatch) queryMatch.Append(" ");
                AddCombineSymbol(term, queryMatch);
                term.WriteToFilterString(queryMatch, false);
                firstMatch = false;
            }

            if (Behaviour == BracketBehaviour.ForceUse || 
                (!bottomLevel && Behaviour != BracketBehaviour.ForceNone)) 
                    queryMatch.Append(")");
        }
    }
}
