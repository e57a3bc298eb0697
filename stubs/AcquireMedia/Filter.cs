// Stand-in for the AcquireMedia NewsEdge API, written from the news library's (News) calls: filter strings as
// the news library's FilterStringBuilder writes them. A filter is a list of clauses separated by spaces;
// "+x" must match, "-x" must not, and of the plain clauses at least one must match. A clause is a
// group "( ... )" or a term: "*" (everything), "quoted text" (a phrase in the headline or body),
// "/EXCH:SYM" (a ticker), "XC/EXCH" (any ticker on that exchange), "IS/fin.forex" (a story code or
// one of its sub-codes), or a word of the headline or body ("appl*" matches words starting appl).
using System;
using System.Collections.Generic;
using System.Linq;

namespace AcquireMedia.NewsEdge.API.News
{
    internal class Filter
    {
        private readonly List<KeyValuePair<char, Func<StoredStory, bool>>> _clauses = new List<KeyValuePair<char, Func<StoredStory, bool>>>();

        /// <summary>Throws QueryErrorException when the brackets or quotes do not pair up.</summary>
        public static Filter Parse(string filterString)
        {
            string text = filterString ?? "";
            int position = 0;
            Filter filter = ParseGroup(text, ref position);
            if (position < text.Length)
                throw new QueryErrorException("Unexpected ')' at position " + position + " of filter string.");
            return filter;
        }

        private static Filter ParseGroup(string text, ref int position)
        {
            var filter = new Filter();
            while (true)
            {
                while (position < text.Length && char.IsWhiteSpace(text[position])) position++;
                if (position == text.Length || text[position] == ')') return filter;

                char occur = ' ';
                if (text[position] == '+' || text[position] == '-') occur = text[position++];
                if (position == text.Length) throw new QueryErrorException("Filter string ends after '" + occur + "'.");

                Func<StoredStory, bool> clause;
                if (text[position] == '(')
                {
                    position++;
                    clause = ParseGroup(text, ref position).Matches;
                    if (position == text.Length) throw new QueryErrorException("Missing ')' in filter string.");
                    position++;
                }
                else if (text[position] == '"')
                {
                    int end = text.IndexOf('"', position + 1);
                    if (end < 0) throw new QueryErrorException("Missing closing quote in filter string.");
                    string phrase = text.Substring(position + 1, end - position - 1).ToLowerInvariant();
                    clause = story => Text(story).Contains(phrase);
                    position = end + 1;
                }
                else
                {
                    int start = position;
                    while (position < text.Length && !char.IsWhiteSpace(text[position]) && text[position] != '(' && text[position] != ')') position++;
                    clause = Term(text.Substring(start, position - start));
                }
                filter._clauses.Add(new KeyValuePair<char, Func<StoredStory, bool>>(occur, clause));
            }
        }

        private static Func<StoredStory, bool> Term(string term)
        {
            if (term == "*") return story => true;
            if (term.StartsWith("/", StringComparison.Ordinal))
                return story => story.Tickers.Any(t => string.Equals("/" + t, term, StringComparison.OrdinalIgnoreCase));
            if (term.StartsWith("XC/", StringComparison.OrdinalIgnoreCase))
                return story => story.Tickers.Any(t => t.StartsWith(term.Substring(3) + ":", StringComparison.OrdinalIgnoreCase));
            if (term.Contains("/"))
                return story => story.Codes.Any(c => string.Equals(c, term, StringComparison.OrdinalIgnoreCase)
                    || c.StartsWith(term + ".", StringComparison.OrdinalIgnoreCase));

            string word = term.TrimEnd('*').ToLowerInvariant();
            bool prefix = term.EndsWith("*", StringComparison.Ordinal);
            return story => Words(story).Any(w => prefix ? w.StartsWith(word, StringComparison.Ordinal) : w == word);
        }

        private static string Text(StoredStory story)
        {
            return (story.Headline + " " + story.Body).ToLowerInvariant();
        }

        private static IEnumerable<string> Words(StoredStory story)
        {
            string text = Text(story);
            return text.Split(text.Where(c => !char.IsLetterOrDigit(c)).Distinct().ToArray(), StringSplitOptions.RemoveEmptyEntries);
        }

        public bool Matches(StoredStory story)
        {
            bool anyOptional = false, optionalMatched = false;
            foreach (var clause in _clauses)
            {
                bool matched = clause.Value(story);
                if (clause.Key == '+' && !matched) return false;
                if (clause.Key == '-' && matched) return false;
                if (clause.Key == ' ')
                {
                    anyOptional = true;
                    optionalMatched |= matched;
                }
            }
            return !anyOptional || optionalMatched;
        }
    }
}
