// Stand-in for the AcquireMedia NewsEdge API, written from the news library's (News) calls: the session, its
// connection details, server and account information, and the library's event logging.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;

namespace AcquireMedia.NewsEdge.API.News
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error
    }

    /// <summary>Receives the library's events at or above EventLoggerConfig.LogLvl.</summary>
    public interface IEventListener
    {
        void LogEvent(LogLevel level, string message, Exception error);
    }

    public class EventLoggerConfig
    {
        public LogLevel LogLvl { get; set; }
    }

    public class ConnectionInfo
    {
        /// <summary>
        /// sessionAuthentication ("uid=..; sid=..; tid=..") logs in by session token instead of
        /// user name and password. No proxy is used to reach the local store.
        /// </summary>
        public ConnectionInfo(string serverName, string port, string userName, string password, string proxy,
            string applicationName, string applicationVersion, string sessionAuthentication)
        {
            ServerName = serverName;
            Port = port;
            UserName = userName;
            Password = password;
            ApplicationName = applicationName;
            ApplicationVersion = applicationVersion;
            SessionAuthentication = sessionAuthentication;
        }

        public string ServerName { get; private set; }
        public string Port { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }
        public string ApplicationName { get; private set; }
        public string ApplicationVersion { get; private set; }
        public string SessionAuthentication { get; private set; }
    }

    public class ServerInfo
    {
        public IList<IWireInfo> AllWires { get; internal set; }
        public string ServerTimeZoneName { get; internal set; }
        /// <summary>Days of history the server searches.</summary>
        public int HistoricalDepth { get; internal set; }
        public int FilterMaxLength { get; internal set; }
    }

    public class AccountInfo
    {
        public List<IWireInfo> EntitledWires { get; internal set; }
    }

    public class ConnectionStatusChangedEventArgs : EventArgs
    {
        public ConnectionStatusChangedEventArgs(Exception error, ServerInfo serverInfo)
        {
            Error = error;
            ServerInfo = serverInfo;
        }

        /// <summary>Null when the session is connected.</summary>
        public Exception Error { get; private set; }
        public ServerInfo ServerInfo { get; private set; }
    }

    public class NewsEdgeSession
    {
        private readonly IEventListener _listener;
        private readonly AlertMgr _alertMgr;

        public NewsEdgeSession(ConnectionInfo connectionInfo, IEventListener listener)
        {
            CxnInfo = connectionInfo;
            _listener = listener;
            EventLoggerConfig = new EventLoggerConfig();
            _alertMgr = new AlertMgr(this);
        }

        public event EventHandler<ConnectionStatusChangedEventArgs> ConnectionStatusChanged;

        public ConnectionInfo CxnInfo { get; private set; }
        public EventLoggerConfig EventLoggerConfig { get; private set; }
        public ServerInfo ServerInfo { get; private set; }
        public AccountInfo AccountInfo { get; private set; }
        internal Account Account { get; private set; }
        internal string User { get; private set; }
        internal bool IsConnected { get; private set; }

        /// <summary>Logs in on a worker thread; the outcome arrives as ConnectionStatusChanged.</summary>
        public void Start(object userState)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                Exception error = null;
                try
                {
                    LogIn();
                    Log(LogLevel.Info, "Connected to news server " + CxnInfo.ServerName + " as " + User, null);
                }
                catch (Exception ex)
                {
                    error = new StoppedException("Session stopped: " + ex.Message);
                    Log(LogLevel.Error, error.Message, ex);
                }
                EventHandler<ConnectionStatusChangedEventArgs> handler = ConnectionStatusChanged;
                if (handler != null) handler(this, new ConnectionStatusChangedEventArgs(error, ServerInfo));
            });
        }

        private void LogIn()
        {
            int port;
            if (!int.TryParse(CxnInfo.Port, out port) || port <= 0)
                throw new ArgumentException("Invalid port '" + CxnInfo.Port + "'.");
            if (!IsThisMachine(CxnInfo.ServerName))
                throw new ConnectionFailureException("No news server at '" + CxnInfo.ServerName + "': the local store serves this machine only.");

            NewsStore store = NewsStore.Instance;
            if (!string.IsNullOrEmpty(CxnInfo.UserName))
            {
                Account = store.Accounts.FirstOrDefault(a => string.Equals(a.User, CxnInfo.UserName, StringComparison.OrdinalIgnoreCase));
                if (Account == null || Account.Password != CxnInfo.Password)
                    throw new UnauthorizedAccessException("Login failed for user '" + CxnInfo.UserName + "'.");
                User = Account.User;
            }
            else
            {
                // A session token is checked by the trading server that issued it; the store only
                // needs one to be present, and entitles token sessions to every wire.
                Dictionary<string, string> token = (CxnInfo.SessionAuthentication ?? "").Split(';')
                    .Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                    .ToDictionary(p => p[0].Trim(), p => p[1].Trim());
                string uid, sid;
                if (!token.TryGetValue("uid", out uid) || !token.TryGetValue("sid", out sid) || uid.Length == 0 || sid.Length == 0)
                    throw new UnauthorizedAccessException("No user name and no session token given.");
                Account = new Account { User = uid, Wires = store.Wires.Select(w => w.Code).ToList(), AlertsAllowed = store.Accounts.Max(a => a.AlertsAllowed) };
                User = "uid:" + uid;
            }

            ServerInfo = new ServerInfo
            {
                AllWires = store.Wires.Select(w => (IWireInfo)w.ForAccount(Account)).ToList(),
                ServerTimeZoneName = store.TimeZoneName,
                HistoricalDepth = store.HistoricalDepthDays,
                FilterMaxLength = store.FilterMaxLength
            };
            AccountInfo = new AccountInfo { EntitledWires = ServerInfo.AllWires.Where(w => w.Entitled).ToList() };
            IsConnected = true;
        }

        private static bool IsThisMachine(string serverName)
        {
            IPAddress[] local = NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(u => u.Address).ToArray();
            return Dns.GetHostAddresses(serverName).Any(a => IPAddress.IsLoopback(a) || local.Contains(a));
        }

        /// <summary>Ends the session; alerts still streaming are told the connection is gone.</summary>
        public void Stop()
        {
            IsConnected = false;
            _alertMgr.SessionStopped();
        }

        public IAlertMgr GetAlertMgr()
        {
            return _alertMgr;
        }

        public IStoryRead CreateStoryRead()
        {
            return new StoryRead(this);
        }

        public IHistoricalSearch CreateHistoricalSearch()
        {
            return new HistoricalSearch(this);
        }

        internal void CheckConnected()
        {
            if (!IsConnected) throw new NotLoggedInException("The session is not logged in.");
        }

        /// <summary>The asked-for wire codes this account is entitled to.</summary>
        internal HashSet<string> EntitledOf(IEnumerable<string> wireCodes)
        {
            return new HashSet<string>(wireCodes.Where(Account.Wires.Contains));
        }

        internal void Log(LogLevel level, string message, Exception error)
        {
            if (_listener != null && level >= EventLoggerConfig.LogLvl)
            {
                _listener.LogEvent(level, message, error);
            }
        }
    }
}
