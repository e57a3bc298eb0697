using System.Globalization;
using News.Common;

namespace News.Feed.Common.Exception
{
    /// <summary>
    /// A story that came back unusable. The message is a format string for args.
    /// </summary>
    public class NewsStoryException : NewsFeedException
    {
        public NewsStoryException(string message, params object[] args)
            : base(NewsErrorType.NoResultError, string.Format(CultureInfo.InvariantCulture, message, args), null)
        {
        }
    }
}
