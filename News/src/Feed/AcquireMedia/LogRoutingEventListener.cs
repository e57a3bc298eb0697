using System;
using News.Common;
using ANN = AcquireMedia.NewsEdge.API.News;

namespace News.Feed.AcquireMedia
{
    /// <summary>
    /// Routes the NewsEdge library's events to the feed's log. While LogAsDebug is set (retrying a
    /// connection that failed before) every event is logged at debug level only.
    /// </summary>
    internal class LogRoutingEventListener : ANN.IEventListener
    {
        private readonly ILog _log;

        public LogRoutingEventListener(ILog log)
        {
            _log = log;
        }

        public bool LogAsDebug { get; set; }

        public void LogEvent(ANN.LogLevel level, string message, Exception error)
        {
            if (LogAsDebug || level == ANN.LogLevel.Debug)
            {
                _log.DebugException(message, error);
            }
            else if (level == ANN.LogLevel.Info)
            {
                _log.InfoException(NewsLogEventId.AcquireMediaLogMessage, message, error);
            }
            else if (level == ANN.LogLevel.Warning)
            {
                _log.WarnException(NewsLogEventId.AcquireMediaLogMessage, message, error);
            }
            else
            {
                _log.ErrorException(NewsLogEventId.AcquireMediaLogMessage, message, error);
            }
        }
    }
}
