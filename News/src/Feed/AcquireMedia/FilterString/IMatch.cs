/*
 * Defines one filter-string element that appends its text to a shared StringBuilder, given a
 * bottomLevel flag.
 */
using System.Text;

namespace News.Feed.AcquireMedia.FilterString
{
    internal interface IMatch
    {
        void WriteToFilterString(StringBuilder queryMatch, bool bottomLevel);
    }
}
