using News.Common;

namespace News.Feed.Common.Exception
{
    /// <summary>
    /// Base of the feed's own exceptions. ErrorType is the error the subscriber is told about when
    /// the exception stops a subscription.
    /// </summary>
    public class NewsFeedException : System.Exception
    {
        public NewsFeedException(NewsErrorType errorType, string message, System.Exception innerException)
            : base(message, innerException)
        {
            ErrorType = errorType;
        }

        public NewsErrorType ErrorType { get; private set; }
    }
}
