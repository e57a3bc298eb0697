using System.Collections.Generic;
using BeltaRio.Feed.AcquireMedia.FilterString;

namespace BeltaRio.Feed.AcquireMedia
{
    internal interface IParameterDetails
    {
        /// <summary>
        /// IsValid tests a value, and GetFullParameter expands a value into IMatch items.
        /// </summary>
        IList<IMatch> GetFullParameter(string value);
        bool IsValid(string value);
    }
}
