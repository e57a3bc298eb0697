using News.Common;

namespace News.Feed.Common.Exception
{
    /// <summary>
    /// Connection settings that cannot be used.
    /// </summary>
    public class ConfigurationException : NewsFeedException
    {
        public ConfigurationException(string message)
            : base(NewsErrorType.SystemError, message, null)
        {
        }
    }
}
