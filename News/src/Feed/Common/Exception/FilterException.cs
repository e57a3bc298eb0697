using System.Globalization;
using News.Common;

namespace News.Feed.Common.Exception
{
    /// <summary>
    /// A query that gives no usable filter string. The message is a format string for args.
    /// </summary>
    public class FilterException : NewsFeedException
    {
        public FilterException(string message, params object[] args)
            : base(NewsErrorType.QueryError, string.Format(CultureInfo.InvariantCulture, message, args), null)
        {
        }
    }
}
