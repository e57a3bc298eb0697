using System.Globalization;
using News.Common;

namespace News.Feed.Common.Exception
{
    /// <summary>
    /// The server-side alert behind a streaming subscription could not be created, saved or
    /// removed. The message may refer to the alert id as {0} and to the cause as {1}.
    /// </summary>
    public class StreamingNewsAlertException : NewsFeedException
    {
        public StreamingNewsAlertException(string message)
            : this(message, null, null)
        {
        }

        public StreamingNewsAlertException(string message, string alertUid)
            : this(message, alertUid, null)
        {
        }

        public StreamingNewsAlertException(string message, string alertUid, System.Exception innerException)
            : base(NewsErrorType.SystemError, string.Format(CultureInfo.InvariantCulture, message, alertUid, innerException), innerException)
        {
        }
    }
}
