using System.Text;

namespace News.Feed.AcquireMedia.FilterString
{
    /// <summary>
    /// Writes a search term as one filter-string match, quoting it when it holds symbols,
    /// punctuation or spaces.
    /// </summary>
    internal class EscapedTextMatch : IMatch
    {
        private string _text;

        public EscapedTextMatch(string text)
        {
            _text = text;
        }

        public void WriteToFilterString(StringBuilder queryMatch, bool bottomLevel)
        {
            // Overwrites the stored text, so later writes see the stripped, asterisk-free value.
            _text = _text.Replace("\n", " ");
            _text = _text.Replace("\r", " ");

            // check for wild card and trim for simple evaluation, we won't need it anymore
            bool asteriskEnd = _text.EndsWith("*", System.StringComparison.Ordinal);


            // Every asterisk is removed, not only the trailing one, so inner wildcards never reach
            // the query.
            _text = _text.Replace("*", ""); // trim asterisk


            bool symbolUsed = false;
            int charCount = 0;

            foreach (char c in _text)
            {
                if (char.IsSymbol(c)
                    || char.IsPunctuation(c)
                    || char.IsWhiteSpace(c))
                {
                    switch(c)
                    {
                        case '\'':        // single quote
                        case '`':         // grave
                            continue;     // these characters will be handled natively by AcquireMedia
                        default:
                            symbolUsed = true;
                            break;
                    }
                }
                else
                {
                    charCount++;
                }
                // One quoting character settles the result, so counting stops early; charCount
                // then only covers letters before it.
                if (symbolUsed) break;
            }

            if (symbolUsed)
                queryMatch.Append("\"");
            queryMatch.Append(_text);

            // Wildcards are limited in terms of accepted lengths.
            // This is a rough attempt to not perform wildcard matches on very short (likely already exact) strings.
            if (!symbolUsed && asteriskEnd && charCount >= 2) 
                queryMatch.Append("*"); // put asterisk back

            if (symbolUsed)
                queryMatch.Append("\"");
        }
    }
}
