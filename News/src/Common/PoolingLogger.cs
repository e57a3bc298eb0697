/*
 * Wraps another ILog so that repeated Error and Warn entries are condensed. The first entry for an
 * event id is passed straight through, and later entries with the same id are held in a per-id
 * cache until the timer calls Flush, which writes one summary with the repeat count and the held
 * messages. Trace, Info and Debug entries go straight to the wrapped log, and so does every entry
 * when there is no timer. All public logging methods funnel into ProcessLogItem, and both it and
 * Flush work on the shared cache under _syncRoot. Dispose flushes what is held and removes the
 * timer, after which all entries pass straight through.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;

namespace News.Common
{
    public class PoolingLogger : ILog, IDisposable
    {
        #region Consts

        /// <summary>
        /// Chunk length used by SplitMessageIfNecessary; each chunk also gets up to two
        /// "&gt;&gt;&gt;&gt;&gt;" markers and two spaces, so a written piece can reach 7012
        /// characters.
        /// </summary>
        private const int MaxLogMessageLength = 7000;

        #endregion

        #region Classes

        /// <summary>
        /// One held occurrence keeps only its level and its already-formatted message, so an
        /// exception passed with a repeated entry never appears in the later summary.
        /// </summary>
        private class LogInfo
        {
            public LogInfo(LogLevel logLevel, string message)
            {
                LogLevel = logLevel;
                Message = message;
            }

            public LogLevel LogLevel { get; private set; }
            public string Message { get; private set; }
        }

        #endregion

        #region Fields

        private ILog _log;
        private Timer _poolingTimer;
        /// <summary>
        /// Keyed by event id. Index 0 of each list stands for the occurrence already written when
        /// the id was first seen, and later indexes are the repeats waiting for the next Flush. An
        /// id is removed once a Flush finds no repeats for it.
        /// </summary>
        private readonly Dictionary<NewsLogEventId, List<LogInfo>> _logsCache;
        /// <summary>
        /// Guards both _logsCache and _poolingTimer; Monitor locks are reentrant, so Dispose can
        /// call Flush while already holding this lock.
        /// </summary>
        private readonly object _syncRoot = new object();

        #endregion Fields

        #region Constructors..

        public PoolingLogger(ILog log, int poolingPeriod)
        {
            // The period is in seconds; zero is allowed and means no timer is created, so every
            // entry is written straight through.
            if (poolingPeriod < 0)
            {
                throw new ArgumentException("PoolingPeriod should be positive", "poolingPeriod");
            }

            if (log == null)
            {
                throw new ArgumentException("The passed ILog shouldn't be null","log");                
            }
            _logsCache = new Dictionary<NewsLogEventId, List<LogInfo>>();
            _log = log; 
            if (poolingPeriod > 0)
            {
                // Due time and interval are both the period in milliseconds: 30 gives a first
                // Flush after 30000 ms and one every 30000 ms after that. Periods above 2147483
                // seconds overflow the int product to a negative value, which Timer rejects with
                // ArgumentOutOfRangeException.
                _poolingTimer = new Timer(Flush, null, poolingPeriod * 1000, poolingPeriod * 1000);
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// The event id is prefixed to the message here, so the text that is cached and later
        /// summarized already carries it; the Warn and Info overloads do the same.
        /// </summary>
        public void Error(NewsLogEventId eventId, string message)
        {
            ProcessLogItem(LogLevel.Error, eventId,
                string.Format(CultureInfo.InvariantCulture, "{0} - {1}", eventId, message), null);
        }

        /// <summary>
        /// The caller's format string is applied first and then wrapped in the prefix; a format
        /// string whose placeholders don't match args throws FormatException here, before anything
        /// is cached.
        /// </summary>
        public void Error(NewsLogEventId eventId, string message, params object[] args)
        {
            ProcessLogItem(LogLevel.Error, eventId,
                string.Format(CultureInfo.InvariantCulture, "{0} - {1}", eventId,
                    string.Format(CultureInfo.InvariantCulture, message, args)), null);
        }

        public void ErrorException(NewsLogEventId eventId, string message, Exception exception)
        {
            ProcessLogItem(LogLevel.Error, eventId,
                string.Format(CultureInfo.InvariantCulture, "{0} - {1}", eventId, message), exception);
        }

        public void Warn(NewsLogEventId eventId, string message)
        {
            ProcessLogItem(LogLevel.Warn, eventId,
                string.Format(CultureInfo.InvariantCulture, "{0} - {1}", eventId, message), null);
        }

        public void Warn(NewsLogEventId eventId, string message, params object[] args)
        {
            ProcessLogItem(LogLevel.Warn, eventId,
                string.Format(CultureInfo.InvariantCulture, "{0} - {1}", eventId,
                    string.Format(CultureInfo.InvariantCulture, message, args)), null);
        }

        public void WarnException(NewsLogEventId eventId, string message, Exception exception)
        {
            ProcessLogItem(LogLevel.Warn, eventId,
                string.Format(CultureInfo.InvariantCulture, "{0} - {1}", eventId, message), exception);
        }

        public void Info(NewsLogEventId eventId, string message)
        {
            ProcessLogItem(LogLevel.Info, eventId,
                string.Format(CultureInfo.InvariantCulture, "{0} - {1}", eventId, message), null);
        }

        public void Info(NewsLogEventId eventId, string message, params object[] args)
        {
            ProcessLogItem(LogLevel.Info, eventId,
                string.Format(CultureInfo.InvariantCulture, "{0} - {1}", eventId,
                    string.Format(CultureInfo.InvariantCulture, message, args)), null);
        }

        public void InfoException(NewsLogEventId eventId, string message, Exception exception)
        {
            ProcessLogItem(LogLevel.Info, eventId,
                string.Format(CultureInfo.InvariantCulture, "{0} - {1}", eventId, message), exception);
        }

        /// <summary>
        /// Debug and Trace take no event id from the caller; they use NewsLogEventId.Default with
        /// no prefix, and ProcessLogItem always writes them straight through.
        /// </summary>
        public void Debug(string message)
        {
            ProcessLogItem(LogLevel.Debug, NewsLogEventId.Default, message, null);
        }

        public void Debug(string message, params object[] args)
        {
            ProcessLogItem(LogLevel.Debug, NewsLogEventId.Default,
                string.Format(CultureInfo.InvariantCulture, message, args), null);
        }

        public void DebugException(string message, Exception exception)
        {
            ProcessLogItem(LogLevel.Debug, NewsLogEventId.Default, message, exception);
        }

        public void Trace(string message)
        {
            ProcessLogItem(LogLevel.Trace, NewsLogEventId.Default, message, null);
        }

        public void Trace(string message, params object[] args)
        {
            ProcessLogItem(LogLevel.Trace, NewsLogEventId.Default,
                string.Format(CultureInfo.InvariantCulture, message, args), null);
        }

        public void TraceException(string message, Exception exception)
        {
            ProcessLogItem(LogLevel.Trace, NewsLogEventId.Default, message, exception);
        }
        /// <summary>
        /// Useful for testing..
        /// </summary>
        internal int CountByEventId(NewsLogEventId id)
        {
            // The count includes the occurrence at index 0 that was written at once, so three
            // Error calls with one id while the timer runs give 3; an id not in the cache gives 0.
            var count = 0;
            List<LogInfo> list;
            if(_logsCache.TryGetValue(id,out list))
            {
                count = list.Count;
            }
            return count;
        }
        #endregion

        #region from IDisposable

        ~PoolingLogger()
        {
            // do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path does any work; when called from the finalizer, nothing is
        /// flushed and the timer is not disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            lock (_syncRoot)
            {
                if (disposing)
                {
                    //MUST BE CALLED IN ORDER TO FLUSH THE REMAINi LOGS FOR GOOD... 
                    Flush(null);
                    // Setting the field to null switches ProcessLogItem to pass-through, so
                    // entries logged after Dispose are still written, just not condensed.
                    if (_poolingTimer != null)
                    {
                        _poolingTimer.Dispose();
                        _poolingTimer = null;                        
                    }
                }
            }
        }
        #endregion from IDisposable
        private void ProcessLogItem(LogLevel logLevel, NewsLogEventId eventId, string message, Exception exception)
        {
            lock (_syncRoot)
            {
                // Levels other than Trace, Info and Debug are condensed, and only while a timer
                // exists; every other entry goes to the wrapped log immediately, with its
                // exception if one was given.
                if (_poolingTimer == null || logLevel == LogLevel.Trace ||
                    logLevel == LogLevel.Info || logLevel == LogLevel.Debug)
                {
                    if (exception != null)
                    {
                        WriteLogException(logLevel, eventId, message, exception);
                    }
                    else
                    {
                        WriteLog(logLevel, eventId, message);
                    }
                    return; 
                }
                List<LogInfo> list;
                // On the first sighting of an id since it was last trashed, the entry is written
                // at once and also stored, becoming the index 0 placeholder that Flush keeps.
                // Grouping is by event id alone, so different messages under one id are summarized
                // together.
                if (!_logsCache.TryGetValue(eventId, out list))
                {
                    list = new List<LogInfo>();
                    _logsCache.Add(eventId, list);
                    if (exception != null)
                    {
                        WriteLogException(logLevel, eventId, message, exception);
                    }
                    else
                    {
                        WriteLog(logLevel, eventId, message);
                    }
                }
                // Repeats are only stored, without their exception, and they surface in the next
                // Flush summary.
                var item = new LogInfo(logLevel, message);
                list.Add(item);
            }
        }

        /// <summary>
        /// Runs on a timer thread and from Dispose. For example, five Error calls with one id in a
        /// period write the first entry at once; here that list has 5 items, so a summary with
        /// count 4 is written and the list is cut back to its first item. If the next period brings
        /// no repeats, the id is removed and its next entry is written at once again.
        /// </summary>
        private void Flush(object obj)
        {            
            try
            {
                lock (_syncRoot)
                {//NOTE: useless but no conflicting, not preventing Dispose to be called by the same thread
                    //List of event id to trash
                    var trashList = new List<NewsLogEventId>();
                    // Removal is deferred to trashList because removing from a Dictionary while
                    // enumerating it throws InvalidOperationException.
                    foreach (var pair in _logsCache)
                    {
                        var eventId = pair.Key;
                        var logList = pair.Value;
                        //keep 1 element in the list at least, this one indicate
                        //the time..
                        if (logList.Count > 1)
                        {
                            //Flush the Message in the ILog of choice...                    
                            WriteLog(eventId, logList);
                            // Removes from the end back to index 1, keeping index 0 so the id
                            // stays known and further repeats keep being held rather than written.
                            for (var i = logList.Count - 1; i > 0; i--)
                            {
                                logList.RemoveAt(i);
                            }
                        }
                        else
                        {
                            //empty the log, so trash this cache                    
                            trashList.Add(eventId);
                        }
                    }
                    //trash all useless list
                    foreach (var trashEventId in trashList)
                    {
                        _logsCache.Remove(trashEventId);
                    }
                }
            }
            catch (Exception ex)
            {
                // This catch sits outside the lock statement, so the lock is already released when
                // the error goes back through ProcessLogItem.
                ErrorException(NewsLogEventId.NewsLoggerError,
                    "News.Common:: MainLogger.Flush(), Exception: = {0}", ex);
            }
        }

        private void WriteLog(NewsLogEventId eventId, IList<LogInfo> logInfos)
        {
            // The count excludes index 0, whose entry was already written when the id was first
            // seen; the level of every written piece is taken from that first entry.
            var message = GenerateLogMessage(
                string.Format(CultureInfo.InvariantCulture, "Event Happened (Times): {0}",
                    (logInfos.Count - 1).ToString(CultureInfo.InvariantCulture))
                , logInfos);

            //NOTE: Message should not be more than MaxLogMessageLength (7000) characters
            //because of the Buffer size (8Ko) on Client (ICAP) side when UDP protocol is used
            var splitMessage = SplitMessageIfNecessary(message);
            foreach (var msg in splitMessage)
            {
                WriteLog(logInfos[0].LogLevel, eventId, msg);
            }
        }

        /// <summary>
        /// Fatal is written as Error, and Debug and Trace drop the event id because the wrapped
        /// log's methods for them take none; any other level writes nothing.
        /// </summary>
        private void WriteLog(LogLevel logLevel, NewsLogEventId eventId, string message)
        {
            //WriteLog
            if (logLevel == LogLevel.Fatal)
            {
                _log.Error(eventId, message);
            }
            else if (logLevel == LogLevel.Error)
            {
                _log.Error(eventId, message);
            }
            else if (logLevel == LogLevel.Warn)
            {
                _log.Warn(eventId, message);
            }
            else if (logLevel == LogLevel.Info)
            {
                _log.Info(eventId, message);
            }
            else if (logLevel == LogLevel.Debug)
            {
                _log.Debug(message);
            }
            else if (logLevel == LogLevel.Trace)
            {
                _log.Trace(message);
            }
        }

        /// <summary>
        /// Uses the same level mapping as WriteLog, but calls the exception overloads.
        /// </summary>
        private void WriteLogException(LogLevel logLevel, NewsLogEventId eventId, string message, Exception exception)
        {
            //WriteLog
            if (logLevel == LogLevel.Fatal)
            {
                _log.ErrorException(eventId, message, exception);
            }
            else if (logLevel == LogLevel.Error)
            {
                _log.ErrorException(eventId, message, exception);
            }
            else if (logLevel == LogLevel.Warn)
            {
                _log.WarnException(eventId, message, exception);
            }
            else if (logLevel == LogLevel.Info)
            {
                _log.InfoException(eventId, message, exception);
            }
            else if (logLevel == LogLevel.Debug)
            {
                _log.DebugException(message, exception);
            }
            else if (logLevel == LogLevel.Trace)
            {
                _log.TraceException(message, exception);
            }
        }

        /// <summary>
        /// The header is followed by a blank line, then messages are appended from the last index
        /// back to index 1. The summary therefore lists repeats newest first and leaves out the
        /// entry already written, and empty messages are skipped.
        /// </summary>
        private static string GenerateLogMessage(string header, IList<LogInfo> logInfos)
        {
            var builder = new StringBuilder();
            if (!string.IsNullOrEmpty(header))
            {
                builder.Append(header);
                builder.Append(Environment.NewLine);
                builder.Append(Environment.NewLine);
            }

            for (var i = logInfos.Count - 1; i > 0; i--)
            {
                var logInfo = logInfos[i];
                if (!string.IsNullOrEmpty(logInfo.Message))
                {
                    builder.Append(logInfo.Message);
                    builder.Append(Environment.NewLine);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// A 15000-character message gives split 2 and three pieces of lengths 7000, 7000 and 1000.
        /// Every piece but the first starts with "&gt;&gt;&gt;&gt;&gt;" and every piece but the
        /// last ends with it, marking continuation. A message of 7000 characters or fewer is
        /// returned as a single piece.
        /// </summary>
        private static List<string> SplitMessageIfNecessary(string message)
        {
            var currentMessage = new List<string>();

            var size = message.Length;
            if (size > MaxLogMessageLength)
            {
                var split = size / MaxLogMessageLength;
                for (var i = 0; i <= split; i++)
                {
                    currentMessage.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}",
                        i > 0 ? ">>>>>" : "",
                        message.Substring(i * MaxLogMessageLength,
                            Math.Min(size - (i * MaxLogMessageLength), MaxLogMessageLength)),
                        i < split ? ">>>>>" : ""));
                }
            }
            else
            {
                currentMessage.Add(message);
            }
            return currentMessage;
        }
    }
}
