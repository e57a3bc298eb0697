using System.Text;

namespace News.Feed.AcquireMedia.FilterString
{
    /// <summary>
    /// A match that is not going to be changed. It will be written exactly as it is to the filter string.
    /// </summary>
    internal class RawMatch : IMatch
    {
        private string _text;

        public RawMatch(string text)
        {
            _text = text;
        }

        /// <summary>
        /// The bottomLevel flag is ignored; the text is appended unchanged.
        /// </summary>
        public void WriteToFilterString(StringBuilder queryMatch, bool bottomLevel)
        {
            queryMatch.Append(_text);
        }

        /// <summary>
        /// Equality compares the stored text ordinally; GetHashCode throws if the text is null.
        /// </summary>
        public override bool Equals(object obj)
        {
            var match = obj as RawMatch;
            return match != null && _text == match._text;
        }

        public override int GetHashCode()
        {
            return _text.GetHashCode();
        }
    }
}
