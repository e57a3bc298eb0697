/*
 * Defines a parameter that checks a value and expands it into a list of IMatch elements.
 */
using System.Collections.Generic;
using News.Feed.AcquireMedia.FilterString;

namespace News.Feed.AcquireMedia
{
    internal interface IParameterDetails
    {
        IList<IMatch> GetFullParameter(string value);
        bool IsValid(string value);
    }
}
