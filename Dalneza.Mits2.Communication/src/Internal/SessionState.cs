/*
 * Holds one connection's session data: connection and login settings, identifiers assigned to the
 * session, login mode, last-message and ping timing, and byte counters, all readable from several
 * threads. Simple fields are volatile, while DateTime, TimeSpan and long values, which C# cannot
 * mark volatile, are guarded by _syncObject or updated with Interlocked. Reset(false) ends a
 * session but keeps message history and byte totals; Reset(true), which the constructor runs,
 * clears everything. InitializeConnectSettings and InitializeLoginSettings fill the login data,
 * and ResetLoginSettings clears it.
 */
using System;
using System.Threading;

namespace Dalneza.Mits2.Communication.Internal
{
	internal class SessionState
    {
		#region Locals

		/// <summary>
		/// Guards the DateTime and TimeSpan fields and groups updates that touch several fields;
		/// readers of a single volatile field don't take it.
		/// </summary>
		private readonly object _syncObject = new object();

		private volatile ConnectionSettings _connectionSettings;
        private volatile bool _autoDetectConnectionType;
		private volatile bool _autoDetectConnectionTypeFailed;

        private volatile UserTypes _userType;
        private volatile string _userLoginId;
        private volatile string _authenticationToken;
        private volatile AuthenticationMethod _authenticationMethod;
        private volatile object _extraLoginParameters;

        private volatile int _clientId;
        private volatile int _userId;
        private volatile int _sessionId;
        private volatile int _serverIndex;
        private volatile int _previousSessionId;
        private volatile string _keyContainerName;

		private volatile LoginMode _loggedInMode;
		private volatile AuthenticationTypes _authenticationType;
		private volatile bool _disconnectReported;

		/// <summary>
		/// Stays DateTime.MinValue from a full reset until SetLastMessageReceived runs.
		/// </summary>
		private DateTime _lastMessageReceivedTime;
		private volatile MessageTypes _lastMessageReceived;
		private volatile MessageTypes _lastMessageSent;

		private DateTime _lastPingSentTime;
		/// <summary>
		/// Counts pings sent since the last response; it is only changed through Interlocked, while
		/// reads go through the volatile field.
		/// </summary>
		private volatile int _pendingPings;
		private TimeSpan _serverLatency;

		/// <summary>
		/// Running totals changed with Interlocked.Add so that concurrent senders and receivers
		/// don't lose counts; reads use Interlocked.Read because a 64-bit read may not be atomic on
		/// 32-bit platforms.
		/// </summary>
		private long _bytesSent;
		private long _bytesReceived;
		#endregion Locals

		#region Ctor

		public SessionState()
		{
			Reset(true);
		}

		#endregion Ctor

		#region Properties

		public ConnectionSettings ConnectionSettings
		{
			get { return _connectionSettings; }
		}

		public UserTypes UserType
		{
			get { return _userType; }
		}

		public string UserLoginId
		{
			get { return _userLoginId; }
		}

		public string AuthenticationToken
		{
			get { return _authenticationToken; }
			set { _authenticationToken = value; }
		}

		public AuthenticationMethod AuthenticationMethod
		{
			get { return _authenticationMethod; }
		}

		public bool AutoDetectConnectionType
		{
			get { return _autoDetectConnectionType; }
			set { _autoDetectConnectionType = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether [auto detect failed].
		/// </summary>
		/// <value><c>true</c> if [auto detect failed]; otherwise, <c>false</c>.</value>
		public bool AutoDetectConnectionTypeFailed
		{
			get { return _autoDetectConnectionTypeFailed; }
			set { _autoDetectConnectionTypeFailed = value; }
		}

		public object ExtraLoginParameters
		{
			get { return _extraLoginParameters; }
		}

		public int ClientId
		{
			get { return _clientId; }
			set { _clientId = value; }
		}

		public int UserId
		{
			get { return _userId; }
			set { _userId = value; }
		}

		public int SessionId
		{
			get { return _sessionId; }
			set { _sessionId = value; }
		}

		public int PreviousSessionId
		{
			get { return _previousSessionId; }
		}

        public int ServerIndex
        {
			get { return _serverIndex; }
			set { _serverIndex = value; }
        }

		public string KeyContainerName
        {
            get { return _keyContainerName; }
            set { _keyContainerName = value; }
        }

		public LoginMode LoggedInMode
		{
			get { return _loggedInMode; }
			set { _loggedInMode = value; }
		}

		public AuthenticationTypes AuthenticationType
		{
			get { return _authenticationType; }
			set { _authenticationType = value; }
		}

		public bool DisconnectReported
		{
			get { return _disconnectReported; }
			set { _disconnectReported = value; }
		}

		public DateTime LastMessageReceivedTime
		{
			get
			{
				lock (_syncObject) { return _lastMessageReceivedTime; }
			}
		}

		public MessageTypes LastMessageReceived
		{
			get { return _lastMessageReceived; }
		}

		public MessageTypes LastMessageSent
		{
			get { return _lastMessageSent; }
		}

		public DateTime LastPingSentTime
		{
			get
			{
				lock (_syncObject) { return _lastPingSentTime; }
			}
		}

		public int PendingPings
		{
			get { return _pendingPings; }
		}

		public TimeSpan ServerLatency
		{
			get
			{
				lock (_syncObject) { return _serverLatency; }
			}
		}

		public long BytesSent
		{
			get { return Interlocked.Read(ref _bytesSent); }
		}

		public long BytesReceived
		{
			get { return Interlocked.Read(ref _bytesReceived); }
		}

		#endregion Properties

		#region Session Routines

		public void InitializeConnectSettings(ConnectionSettings settings, UserTypes userType)
		{
			lock (_syncObject)
			{
				// Stores a new ConnectionSettings built from the argument rather than keeping the
				// caller's instance.
				_connectionSettings = new ConnectionSettings(settings);
				_userType = userType;
			}
		}


		public void InitializeLoginSettings(UserCredentials credentials, object extraLoginParameters)
		{
			lock (_syncObject)
			{
				_authenticationMethod = credentials.AuthenticationMethod;
				_userLoginId = credentials.UserLoginId;

				// Only AccessToken is accepted. For any other method, the exception leaves the
				// method and the login id already updated, while the token, the extra parameters
				// and the key container name keep their earlier values.
				if (_authenticationMethod == AuthenticationMethod.AccessToken)
				{
					_authenticationToken = credentials.Token;
				}
				else
				{
					throw new ArgumentException(string.Format("The value \"{0}\" of the AuthenticationMethod parameter is not supported", _authenticationMethod), "credentials.AuthenticationMethod");
				}

				_extraLoginParameters = extraLoginParameters;
				_keyContainerName = "";
			}
		}

		public void ResetLoginSettings()
		{
			lock (_syncObject)
			{
				// Clears only the login inputs; identifiers, login mode and counters are left to
				// Reset.
				_connectionSettings = new ConnectionSettings();
				_userType = 0;
                _userLoginId = "";
				_authenticationToken = null;
				_extraLoginParameters = null;
			}
		}

		/// <summary>
		/// Unlike the other reset routines, this one changes a single volatile field and takes no
		/// lock.
		/// </summary>
		public void ResetUserToken()
		{
			_authenticationToken = null;
		}

		public void Reset(bool full)
		{
			lock (_syncObject)
			{
				_loggedInMode = LoginMode.Disconnected;
				_disconnectReported = false;
				_serverIndex = -1;
				// Must run before _sessionId is zeroed so the ending session's id survives.
				// Example: with SessionId 42, Reset(false) leaves PreviousSessionId 42 and
				// SessionId 0, while Reset(true) zeroes both.
				_previousSessionId = _sessionId;
				_sessionId = 0;
				_clientId = 0;
				_userId = 0;
				_lastPingSentTime = DateTime.MinValue;
				_pendingPings = 0;
				_serverLatency = TimeSpan.Zero;

				if (full)
				{
					_previousSessionId = 0;
					_lastMessageReceived = MessageTypes.None;
					_lastMessageReceivedTime = DateTime.MinValue;
					_lastMessageSent = MessageTypes.None;
					Interlocked.Exchange(ref _bytesSent, 0);
					Interlocked.Exchange(ref _bytesReceived, 0);
				}
			}
		}

		public void AddBytesSent(int length)
		{
			Interlocked.Add(ref _bytesSent, length);
		}

		public void AddBytesReceived(int length)
		{
			Interlocked.Add(ref _bytesReceived, length);
		}

		public void SetLastMessageSent(MessageTypes messageType)
		{
			_lastMessageSent = messageType;
		}

		public void SetLastMessageReceived(MessageTypes messageType)
		{
			lock (_syncObject)
			{
				_lastMessageReceived = messageType;
				_lastMessageReceivedTime = DateTime.UtcNow;
			}
		}

		/// <summary>
		/// If no message has arrived since a full reset, _lastMessageReceivedTime is
		/// DateTime.MinValue, so the result is the whole span from year 1 to now.
		/// </summary>
		public TimeSpan GetTimeSinceLastMessageReceived()
		{
			lock (_syncObject)
			{
				return DateTime.UtcNow - _lastMessageReceivedTime;
			}
		}

		public void SetLastPingSentTime()
		{
			lock (_syncObject)
			{
				_lastPingSentTime = DateTime.UtcNow;
				// Each call raises the pending count and moves the send time forward, so several
				// unanswered pings keep only the latest send time.
				Interlocked.Increment(ref _pendingPings);
			}
		}

		public void PingResponseReceived()
		{
			// Any response clears all pending pings, and latency is measured from the most recent
			// ping. Example: pings sent at 0 s and 5 s and a reply at 6 s give PendingPings 0 and
			// ServerLatency 1 s, even if the reply answers the first ping.
			Interlocked.Exchange(ref _pendingPings, 0);

			lock (_syncObject)
			{
				_serverLatency = DateTime.UtcNow - _lastPingSentTime;
			}
		}

		#endregion Session Routines
	}
}
