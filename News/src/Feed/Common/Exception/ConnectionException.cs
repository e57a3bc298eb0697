using System.Globalization;
using News.Common;

namespace News.Feed.Common.Exception
{
    /// <summary>
    /// No connection to the news server could be made or used.
    /// </summary>
    public class ConnectionException : NewsFeedException
    {
        public ConnectionException(string message)
            : base(NewsErrorType.SystemError, message, null)
        {
        }

        /// <summary>
        /// The message names the server and the user; a session token is only said to be present,
        /// never written out.
        /// </summary>
        public ConnectionException(string message, string serverAddress, string userName, string sessionAuthentication)
            : base(NewsErrorType.SystemError,
                string.Format(CultureInfo.InvariantCulture, "{0} Server: {1}, user: {2}{3}.", message, serverAddress, userName,
                    string.IsNullOrEmpty(sessionAuthentication) ? "" : ", session authentication"),
                null)
        {
        }

        /// <summary>
        /// The message is a format string for args.
        /// </summary>
        public ConnectionException(string message, System.Exception innerException, params object[] args)
            : base(NewsErrorType.SystemError, string.Format(CultureInfo.InvariantCulture, message, args), innerException)
        {
        }
    }
}
