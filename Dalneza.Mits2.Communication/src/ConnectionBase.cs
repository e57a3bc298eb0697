using System;
using System.Collections.Generic;
using System.ComponentModel;
#if !STANDALONE
#endif
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading;

using Dalneza.Mits2.Communication.InstrumentBitmask;
using Dalneza.Mits2.Communication.Internal;

using log4net;

namespace Dalneza.Mits2.Communication
{
    public abstract class ConnectionBase : AbstractObject, IConnectionBase
    {
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId="Login")]
        protected class LoginParameters
        {
            public UserTypes UserType { get; set; }
            public string AuthenticationToken { get; set; }
            public bool ReconnectAttempt { get; set; }
            public int DisconnectedSessionId { get; set; }
            public object ExtraParameters { get; set; }
        }

        private const int NoActivityCheckTimeout = 1000;
        private const int PingIntervalInSeconds = 10;
        private const int DefaultServerTimeoutIntervalInSeconds = 120; // timeout to trigger automated reconnect

        private const int MaxPendingPings = 30; // 30 pings * 10 seconds = 300 seconds to kick off lost clients

        // 60 seconds default timeout
        private const int DefaultLoginReplyTimeoutInSeconds = 60;
        private const int DefaultAuthenticationChallengeReplyTimeoutInSeconds = 60;

        private const string testKeyPair = "<TEST_MODE_KEY_PAIR>";

        // NOTE: This must never be null as we rely on having a transport
        private static readonly ITransport s_nullTransport = new NullTransport();

        private readonly object _syncRoot = new object();
        private readonly ISynchronizeInvoke _synchronizingObject;
        private readonly int _creatingThreadId;
        private volatile bool _isTerminated;
        private bool _ignoreDisposeNotifications;
        private readonly PollTimer _pingTimer;
        private volatile int _errorCode;
        private volatile string _errorText;
        private volatile bool _keyMismatch;
        private volatile bool _allowReconnect;
        private volatile ITransport _transport;
        private volatile ConnectionState _connectionState;
        private readonly SubObjectArray _subObjects = new SubObjectArray();
        private readonly ThreadPoolScheduledActionQueue<MitsMessage> _actionQueue = new ThreadPoolScheduledActionQueue<MitsMessage>();
        private readonly TimeoutHandler<ConnectionState> _timeoutHandler = new TimeoutHandler<ConnectionState>();
        private readonly SessionState _sessionState = new SessionState();

        private volatile int _partialMessageBufferSize;
        private byte[] _partialMessageBuffer = new byte[32000]; // 32kb initial buffer for tcp packets accumulation - will be resized dynamically

        private readonly ITradableInstrumentsConfig _tradableInstruments = new TradableInstruments();

        protected abstract MsgStream CreateLoginInitiateMessage(LoginParameters parameters);

        protected abstract void CheckState();
        protected abstract void OuterTreatIncomingMessage(MitsMessage message);
        protected abstract void DoInvalidateCachedData();

        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        protected abstract void RaiseServerDisconnecting(DisconnectReason reason, string errorText);

        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        protected abstract void RaiseConnected();

        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        protected abstract void RaiseDisconnected(int errorCode, string errorText);

        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId="Login")]
        protected abstract void RaiseLoginFailed(int errorCode, string errorText);

        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId="Login")]
        protected abstract void RaiseLoginProgressReceived(ConnectionState statusCode, string statusText);

        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId="Login")]
        protected abstract void RaiseLoginCompleted();

        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        protected abstract void RaiseInstrumentBitmapUpdated();

        public event EventHandler<ExceptionEventArgs> ClientEventException;

        protected SubObjectArray SubObjects
        {
            get { return _subObjects; }
        }

        protected string KeyContainerName
        {
            get { return _sessionState.KeyContainerName; }
        }

        protected long BytesSent
        {
            get { return _sessionState.BytesSent; }
        }

        protected long BytesReceived
        {
            get { return _sessionState.BytesReceived; }
        }

        protected string AuthenticationToken
        {
            get { return _sessionState.AuthenticationToken; }
        }

        protected ConnectionBase(ISynchronizeInvoke synchronizingObject)
        {
            if (synchronizingObject == null)
                throw new ArgumentNullException("synchronizingObject");

            _synchronizingObject = synchronizingObject;
            _creatingThreadId = Thread.CurrentThread.ManagedThreadId;

            try
            {
                _isTerminated = false;

                LoginReplyTimeout = DefaultLoginReplyTimeoutInSeconds;
                AuthenticationChallengeReplyTimeout = DefaultAuthenticationChallengeReplyTimeoutInSeconds;
                ServerResponseTimeout = DefaultServerTimeoutIntervalInSeconds;

                NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;

                DataPath = ".";

                _transport = s_nullTransport;
                _connectionState = ConnectionState.Idle;
                _actionQueue.ActionError += actionQueue_ActionError;
                _pingTimer = new PollTimer(OnPingTimer, NoActivityCheckTimeout);
            }
            catch (Exception ex)
            {
                if (IsFatalException(ex))
                    throw;

                throw new ConnectionException(Strings.InitializationFailed, ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            lock (_syncRoot)
            {
                if (!disposing)
                    return;

                _isTerminated = true;

                NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;

                _pingTimer.Dispose();
                _timeoutHandler.Dispose();

                _ignoreDisposeNotifications = true;
                SubObjects.DisposeAll();
                _ignoreDisposeNotifications = false;

                DisposeTransport();
                _actionQueue.Dispose();
                ClientEventException = null;
            }
        }

        private void Reset(bool full)
        {
            _pingTimer.Stop();
            _timeoutHandler.Clear();

            _sessionState.Reset(full);
            _partialMessageBufferSize = 0;

            if (full)
                InvalidateCachedData();
        }

        protected void InitiateConnect(ConnectionSettings connectionSettings, UserTypes userType)
        {
            if (connectionSettings == null)
                throw new ArgumentNullException("connectionSettings");

            // Move we may want to make copy of passed-in settings as they're basically run-time
            // connection information and not persistent configuration. e.g. the port changes when
            // auto-detecting a connection type and we may want to keep this as long as this session
            // lives but not as a design-time setting!
            _sessionState.InitializeConnectSettings(connectionSettings, userType);
            BeginConnect(connectionSettings);
        }

        protected void InitiateLogin(UserCredentials credentials, object extraLoginState)
        {

            if (_connectionState != ConnectionState.Connected)
                return;

            if (credentials == null)
                throw new ArgumentNullException("credentials");

            // Store ClientID, UserName, Password, and SignedPassword, if available in order to
            // re-login and in order to sign next password
            _sessionState.InitializeLoginSettings(credentials, extraLoginState);
            SendLoginInitiate();
        }

        private void BeginConnect(ConnectionSettings connectionSettings)
        {
            if (connectionSettings.ConnectionType == ConnectionType.Invalid)
            {
                _sessionState.AutoDetectConnectionType = true;
            }
            else
            {
                _sessionState.AutoDetectConnectionTypeFailed = false;
            }

            if (_sessionState.AutoDetectConnectionType)
            {
                // Start auto-detecting more secure connection types
                ConnectTryNextConnectionType();
            }
            else
            {
                InitiateConnect(_connectionState == ConnectionState.ConnectionError);
            }
        }

        private void ConnectTryNextConnectionType()
        {
            ConnectionSettings connectionSettings = _sessionState.ConnectionSettings;
            if (!_sessionState.AutoDetectConnectionType)
                return; // Ignore all calls from the scheduled actions queue once the checking is terminated.

            bool finished = false;
            try
            {
                // Order of connection types tried is defined here!
                switch (connectionSettings.ConnectionType)
                {
                case ConnectionType.Invalid:
                    // First try TLS
                    connectionSettings.ConnectionType = ConnectionType.Tls;
                    // TLS port always 1001
                    connectionSettings.Port = 1001;
                    InitiateConnect(true);
                    break;

                case ConnectionType.Tls:
                    // Then try HTTPS
                    connectionSettings.ConnectionType = ConnectionType.Https;
                    connectionSettings.Port = 443;
                    InitiateConnect(true);
                    break;

                case ConnectionType.Https:
                default:
                    // Then give up
                    finished = true;
                    break;
                }
            }
            catch (Exception ex)
            {
                if (IsCriticalException(ex))
                    throw;

                OnConnectionError(-2147221470, ex.Message, ex);
            }

            if (!finished)
                return;

            // Couldn't find a working connection
            connectionSettings.ConnectionType = ConnectionType.Invalid;
            connectionSettings.Port = 0;
            _sessionState.AutoDetectConnectionType = false;
            _sessionState.AutoDetectConnectionTypeFailed = true;

            OnConnectionStateChanged(ConnectionState.Idle);
            OnLoginFailed(-2147221424, Strings.ErrorConnectionTypeAutoDetectFailed);
        }

        private void InitiateConnect(bool reconnectAttempt)
        {
            ConnectionState oldState = _connectionState;

            Reset(!reconnectAttempt);

            // if we are not waiting for user to trigger reconnect
            _keyMismatch = false;
            _allowReconnect = true;
            Interlocked.Exchange(ref _transport, CreateTransport());

            _transport.Connect();
        }

        public void LogOut()
        {
            CheckState();

            ConnectionState state = _connectionState;
            if (state != ConnectionState.Idle)
            {
                if (Log.IsDebugEnabled)
                    Log.Debug("[!] Application requested log out");
            }

            bool isLoggedIn = LoggedInMode != LoginMode.NotLoggedIn;
            bool disconnectReported = _sessionState.DisconnectReported;

            DisposeTransport();
            // Reset Connection state including login state
            Reset(true);
            _sessionState.ResetLoginSettings();
            OnConnectionStateChanged(ConnectionState.Idle);

            if (isLoggedIn && !disconnectReported)
            {
                // Only raise disconnect if user was logged in
                RaiseDisconnected(0, "Application requested log out.");
            }
        }

        protected void InvalidateCachedData()
        {
            _tradableInstruments.Invalidate();

            DoInvalidateCachedData();
        }

        public bool GenerateNewKeyPair()
        {
            CheckState();

            bool sent = false;
            try
            {
                if (_connectionState != ConnectionState.LoggedIn)
                    throw new ConnectionException(Strings.NotLoggedIn);

                byte[] publicKey;
                try
                {
                    CryptoHelper.GenerateNewKeyPair(KeyContainerName, out publicKey);
                }
                catch (CryptoException ex)
                {
                    SetError(ex.ErrorCode, ex.Message);
                    throw;
                }
                catch (Exception ex)
                {
                    if (IsCriticalException(ex))
                        throw;

                    throw new ConnectionException("Unexpected error occured in GenerateNewKeyPair", ex);
                }

                try
                {
                    sent = Send(0, MessageTypes.msgPublicKey, publicKey);
                }
                catch (Exception e)
                {
                    if (IsCriticalException(e))
                        throw;

                    Log.Error("Failed to send public key to server.");
                    if (e is ConnectionException)
                        throw;

                    throw new ConnectionException("Failed to send public key to server.", e);
                }
            }
            catch (ConnectionException e)
            {
                SetError(e.ErrorCode, e.Message);
            }

            return sent;
        }

        public bool SaveKeyPair(string pinCode, string pathFile)
        {
            CheckState();
            try
            {
                CryptoHelper.SaveKeyPair(KeyContainerName, UserLoginId, pinCode, pathFile);
            }
            catch (CryptoException ex)
            {
                SetError(ex.ErrorCode, ex.Message);
                return false;
            }
            return true;
        }

        public bool RestoreKeyPair(string pinCode, string pathFile)
        {
            CheckState();
            try
            {
                CryptoHelper.RestoreKeyPair(KeyContainerName, UserLoginId, pinCode, pathFile);
            }
            catch (CryptoException ex)
            {
                SetError(ex.ErrorCode, ex.Message);
                return false;
            }
            return true;
        }

        public bool DeleteKeyPair()
        {
            CheckState();
            try
            {
                CryptoHelper.DeleteKeyPair(KeyContainerName);
            }
            catch (CryptoException ex)
            {
                SetError(ex.ErrorCode, ex.Message);
                return false;
            }
            return true;
        }

        public bool DetectStrongKey()
        {
            CheckState();

            if (_sessionState.AuthenticationMethod == AuthenticationMethod.MitsOnly)
                return false;

            try
            {
                if (String.IsNullOrEmpty(KeyContainerName))
                    return false;

                return CryptoHelper.DetectStrongKey(KeyContainerName);
            }
            catch (CryptoException ex)
            {
                SetError(ex.ErrorCode, ex.Message);
                return false;
            }
        }

        private MsgStream MakeChallengeResponse2(string keyContainerName, AuthenticationVersion authenticationVersion, byte[] challenge)
        {
            Log.Debug("ConnectionBase - Generate response using a challenge");

            return new MsgLoginResponse2(
                keyContainerName,
                authenticationVersion,
                challenge,
                TestMode,
                ClientId,
                UserId);
        }

        // IConnectionBase implementation
        public ServerType ServerType
        {
            get
            {
                CheckState();

                ServerType serverType = ServerType.None;
                switch (LoggedInMode)
                {
                    case LoginMode.RegularMode:
                    case LoginMode.KeyManagber:
                    case LoginMode.KeyUploadManager:
                    case LoginMode.KeyUploadManagerBp:
                    case LoginMode.ReadOnly2Mode:
                    case LoginMode.OnlyPasswordMode:
                    case LoginMode.OnlyPassword2Mode:
                        serverType = ServerType.Trading;
                        break;

                    case LoginMode.AccountManagerMode:
                    case LoginMode.PasswordAndAccountManagerMode:
                    case LoginMode.ViewOnlyMode:
                        serverType = ServerType.AccountManager;
                        break;
                }

                return serverType;
            }
        }

        public bool Send(int subObjHandle, MessageTypes type, byte[] buffer)
        {
            if (type == MessageTypes.msgLoginInitiate2 || type == MessageTypes.msgLoginAccept2)
            {
                Log.Error("Send: Invalid command");
                throw new ArgumentException("Invalid message type.", "type");
            }

            if (_connectionState != ConnectionState.LoggedIn)
            {
                Log.ErrorFormat("Send: Not logged in while trying to send message: '{0}'", type);
                SetError(-1, Strings.NotLoggedIn);
                return false;
            }

            return InternalSend(subObjHandle, type, buffer, null);
        }

        private bool InternalSend(int subObjHandle, MessageTypes type, byte[] buffer, Action callback)
        {
            bool sent = false;
            try
            {
                Log.DebugFormat("C->S Msg [T:{0} S:{1} H:{2}], {3}", type, buffer.Length, subObjHandle, _connectionState);

                byte[] data = MitsMessage.CreateMessage(subObjHandle, type, buffer);
                sent = _transport.SendBuffer(data, callback);
                if (sent)
                {
                    _sessionState.SetLastMessageSent(type);
                    _sessionState.AddBytesSent(data.Length);
                }
            }
            catch (Exception ex)
            {
                if (IsCriticalException(ex))
                    throw;

                Log.Debug("ConnectionBase.InternalSend failed: " + ex.Message, ex);
            }
            return sent;
        }

        public void CheckThread(object o)
        {
            if (TestMode)
                return;

            if (Thread.CurrentThread.ManagedThreadId != _creatingThreadId)
            {
                string msg = "Invalid cross thread access to object of type: " + o.GetType().Name;
                throw new InvalidOperationException(msg);
            }
        }

        public void MoreDataExpected()
        {
            OnMoreDataExpected();
        }

        // Tells transport that more information is expected and to wait for it. Relevant for HTTP
        public void OnMoreDataExpected()
        {
            CheckState();

            if (_sessionState.ConnectionSettings.ConnectionType != ConnectionType.Tls)
                _transport.SendBuffer(null, null); // this will keep the HTTP request alive while the application processes the response
        }

        #region Message sending

        private void SendLoginInitiate()
        {
            if (AuthenticationMethod == AuthenticationMethod.MitsOnly)
            {
                MsgStream buffer = CreateLoginInitiateMessage(new LoginParameters
                {
                    UserType = _sessionState.UserType,
                    AuthenticationToken = _sessionState.AuthenticationToken,
                    ReconnectAttempt = _sessionState.PreviousSessionId != 0,
                    DisconnectedSessionId = _sessionState.PreviousSessionId,
                    ExtraParameters = _sessionState.ExtraLoginParameters,
                });

                InternalSend(0, MessageTypes.msgLoginInitiate2, buffer.ToBytes(),
                    () => OnConnectionStateChanged(ConnectionState.AuthenticationRequestSent));

            }
        }

        private void SendPing(byte code)
        {
            InternalSend(0, MessageTypes.msgPing, new [] { code }, null);
        }

        protected bool SendConnectData()
        {
            CheckState();
            if (StatusCode != ConnectionState.Connected)
                return false;

            MsgStream buffer = new MsgStream(4);
            buffer.WriteBytes(0, 4);

            return InternalSend(0, MessageTypes.msgConnectData, (byte[])buffer, null);
        }
        #endregion

        #region Message handling

        private void InnerTreatIncomingMessage(MitsMessage message)
        {
            if (_isTerminated)
                return;

            Log.DebugFormat("C<-S {0}, {1}", message, _connectionState);
            _sessionState.SetLastMessageReceived(message.Type);

            if (message.ProtocolType != ProtocolType.ClmTradeProtocol2_0)
            {
                Log.ErrorFormat("Wrong DS communication protocol. Expected value:{0}, received:{1}.",
                    ProtocolType.ClmTradeProtocol2_0, message.ProtocolType);
                _allowReconnect = false;
                OnConnectionError(-2147221496, Strings.ErrorUnsupportedMitsProtocolVersion, null);
                return;
            }

            ConnectionState state = _connectionState;

            switch(state)
            {
            case ConnectionState.Connected:
                {
                    switch(message.Type)
                    {
                    case MessageTypes.msgPing:
                        TreatPingMessage(message);
                        return;

                    case MessageTypes.msgConnectData:
                        OuterTreatIncomingMessage(message);
                        return;

                    default:
                        break;
                    }
                }
                break;

            case ConnectionState.LoginInitiateSent2:
            case ConnectionState.AuthenticationRequestSent:
                {
                    TreatLoginInitiateResponse(state, message);
                    return;
                }

            case ConnectionState.DealerSwitch:
            case ConnectionState.AuthenticationChallengeSent:
                {
                    TreatLoginAccept(state, message);
                    return;
                }

            case ConnectionState.LoggedIn:
                {
                    switch (message.Type)
                    {
                    case MessageTypes.msgTradableInstruments:
                        TreatTradableInstruments(message);
                        return;

                    case MessageTypes.msgContractOptionInstruments:
                        if (message.Data.PeekByte() == 2)
                            TreatTradableInstruments(message);
                        else
                            OuterTreatIncomingMessage(message);
                        return;

                    case MessageTypes.msgPing:
                        TreatPingMessage(message);
                        return;

                    case MessageTypes.msgDisconnect:
                        TreatDisconnectMessage(message);
                        return;

                    default:
                        OuterTreatIncomingMessage(message);
                        break;
                    }
                }
                break;

            case ConnectionState.Idle:
            case ConnectionState.ConnectionError:
                {
                    if(message.Type == MessageTypes.msgDisconnect)
                    {
                        TreatDisconnectMessage(message);
                        return;
                    }

                    Log.DebugFormat("[InnerTreatIncomingMessage] Message: {0} ignored due to invalid ConnectionState: {1}",
                        message.Type, state);
                }
                break;

            default:
                Log.DebugFormat("[InnerTreatIncomingMessage] Message: {0} ignored due to invalid ConnectionState: {1}",
                    message.Type, state);
                break;
            }
        }

        private void TreatLoginInitiateResponse(ConnectionState state, MitsMessage message)
        {
            // dispatch message
            ProcessResponse(delegate
            {
                switch (state)
                {
                    case ConnectionState.LoginInitiateSent2:
                        TreatLoginResponse(message);
                        break;
                    case ConnectionState.AuthenticationRequestSent:
                        TreatAuthorizationResponse(message);
                        break;
                    default:
                        throw new ConnectionException(Strings.OutOfSeqMsg, -2147221494);
                }
            });
        }

        private void TreatAuthorizationResponse(MitsMessage message)
        {
            if (message.Type != MessageTypes.msgLoginAck)
                ClearStateTimeout(ConnectionState.AuthenticationRequestSent);

            switch(message.Type)
            {
            case MessageTypes.msgLoginAck:
                InnerTreatLogicAck(message);
                return;

            case MessageTypes.msgClientGenSessionKey:
                byte[] sessionKey;
                CryptoHelper.GenerateSessionKey(out sessionKey);
                InternalSend(0, MessageTypes.msgClientGenSessionKey, sessionKey, null);
                return;

            case MessageTypes.msgLoginChallenge2:
                InnerTreatLoginChallenge2(message);
                return;

            case MessageTypes.msgLoginAccept2:
                InnerTreatLoginAccept2(message);
                break;

            case MessageTypes.msgDisconnect:
                {
                    OnConnectionStateChanged(ConnectionState.Idle);
                    _allowReconnect = false;
                    MsgDisconnect disconnect = MsgDisconnect.FromStream(message.Body);
                    string msg = string.IsNullOrEmpty(disconnect.Text)
                        ? Strings.LogInFailed
                        : disconnect.Text;
                    throw new ConnectionException(msg, GetDisconnectErrorCode(disconnect.Reason));
                }

            case MessageTypes.msgPing:
                TreatPingMessage(message);
                return;

            default:
                throw new ConnectionException(Strings.OutOfSeqMsg, -2147221494);
            }

            OnConnectionStateChanged(ConnectionState.LoggedIn);
            Log.Debug("[!] Login accepted. LoginMode:" + LoggedInMode);
        }

        private void TreatLoginResponse(MitsMessage message)
        {
            ClearStateTimeout(ConnectionState.LoginInitiateSent2);

            switch (message.Type)
            {
                case MessageTypes.msgClientGenSessionKey:
                    byte[] sessionKey;
                    CryptoHelper.GenerateSessionKey(out sessionKey);
                    InternalSend(0, MessageTypes.msgClientGenSessionKey, sessionKey, null);
                    return;

                case MessageTypes.msgDisconnect:
                    {
                        OnConnectionStateChanged(ConnectionState.Idle);
                        _allowReconnect = false;
                        MsgDisconnect disconnect = MsgDisconnect.FromStream(message.Body);
                        string msg = string.IsNullOrEmpty(disconnect.Text)
                            ? Strings.LogInFailed
                            : disconnect.Text;
                        throw new ConnectionException(msg, GetDisconnectErrorCode(disconnect.Reason));
                    }

                default:
                    break;
            }

            throw new ConnectionException(Strings.OutOfSeqMsg, -2147221494);
        }

        private void TreatLoginAccept(ConnectionState state, MitsMessage message)
        {
            // dispatch message
            ProcessResponse(delegate
            {
                if (message.Type == MessageTypes.msgDisconnect)
                {
                    OnConnectionStateChanged(ConnectionState.Idle);
                    _allowReconnect = false;
                    MsgDisconnect disconnect = MsgDisconnect.FromStream(message.Body);
                    string msg = string.IsNullOrEmpty(disconnect.Text)
                        ? Strings.LogInFailed
                        : disconnect.Text;
                    throw new ConnectionException(msg, GetDisconnectErrorCode(disconnect.Reason));
                }

                switch (state)
                {
                    case ConnectionState.AuthenticationChallengeSent:
                        ClearStateTimeout(ConnectionState.AuthenticationChallengeSent);
                        switch (message.Type)
                        {
                            case MessageTypes.msgPing:
                                TreatPingMessage(message);
                                return;

                            case MessageTypes.msgLoginAccept2:
                                InnerTreatLoginAccept2(message);
                                break;

                            default:
                                throw new ConnectionException(Strings.OutOfSeqMsg,
                                    -2147221494);
                        }
                        break;
                    default:
                        throw new ConnectionException(Strings.OutOfSeqMsg,
                            -2147221494);
                }

                OnConnectionStateChanged(ConnectionState.LoggedIn);
                Log.Debug("[!] Login accepted. LoginMode:" + LoggedInMode);
            });
        }

        private void InnerTreatLoginAccept2(MitsMessage message)
        {
            if (message.Type != MessageTypes.msgLoginAccept2)
                throw new ConnectionException(Strings.OutOfSeqMsg, -2147221494);

            MsgLoginAccept2 accept = MsgLoginAccept2.FromStream(message.Body);

            // Clear keyMismatch-flag
            _keyMismatch = false;

            switch(accept.LoggedInMode)
            {
            case LoginMode.RegularMode:          // Full access
            case LoginMode.ReadOnly2Mode:        // Restricted Read Only
                if (TestMode)
                {
                    CryptoHelper.LoadTestModeKeyPair(KeyContainerName, testKeyPair);
                }

                break;

            case LoginMode.KeyUploadManagerBp:
                // Detect key mismatch
                if (CryptoHelper.UserKeyPairExists(KeyContainerName))
                {
                    _keyMismatch = true;
                }

                break;
            }

            _sessionState.UserId = accept.UserId;
            _sessionState.AuthenticationType = accept.AuthenticationType;
            _sessionState.LoggedInMode = accept.LoggedInMode;
            _sessionState.ServerIndex = accept.ServerIndex;
            _sessionState.ClientId = accept.ClientOrEmployeeId;
            _sessionState.SessionId = accept.SessionId;
            _sessionState.ResetUserToken();
        }

        private void InnerTreatLoginChallenge2(MitsMessage message)
        {
            if (message.Type != MessageTypes.msgLoginChallenge2)
                throw new ConnectionException(Strings.OutOfSeqMsg, -2147221494);

            MsgLoginChallenge2 challenge = MsgLoginChallenge2.FromStream(message.Data);

            string keyContainerName = CreateKeyContainerName(
                    UserLoginId,
                    UserType,
                    challenge.KeyContainerPreamble,
                    challenge.ClientOrEmployeeId,
                    challenge.UserId);
            _sessionState.KeyContainerName = keyContainerName;
            _sessionState.ClientId = challenge.ClientOrEmployeeId;
            _sessionState.UserId = challenge.UserId;

            // Make response
            MsgStream content = MakeChallengeResponse2(KeyContainerName, AuthenticationVersion.Ignore, challenge.GetChallenge());
            InternalSend(0, MessageTypes.msgLoginResponse2, content.ToBytes(),
                () => OnConnectionStateChanged(ConnectionState.AuthenticationChallengeSent));
        }

        private void InnerTreatLogicAck(MitsMessage message)
        {
            if (message.Type != MessageTypes.msgLoginAck)
                throw new ConnectionException(Strings.OutOfSeqMsg, -2147221494);

            MsgLoginAck ack = MsgLoginAck.FromStream(message.Body);
            _sessionState.ServerIndex = ack.ServerIndex;
            _sessionState.UserId = ack.UserId;
        }

        private void ProcessResponse(Action action)
        {
            int errorCode;
            string errorText;
            Exception exception;
            try
            {
                action();
                return;
            }
            catch (ConnectionException ex)
            {
                errorCode = ex.ErrorCode;
                errorText = ex.Message;
                exception = ex;
                if (ex is CryptoException)
                {
                    _allowReconnect = false;
                    if (errorCode == -2146893819 || errorCode == -2146893815)
                    {
                        _keyMismatch = true;
                    }
                }
            }
            catch (Exception ex)
            {
                if (IsCriticalException(ex))
                    throw;

                errorCode = GetHRForException(ex);
                errorText = ex.Message;
                exception = ex;
            }

            if (!_sessionState.DisconnectReported)
            {
                // Note: We should also report disconnect, but we don't in order not
                // to break existing applications. Instead we restore state in 
                // OnConnectionError
                _sessionState.DisconnectReported = true;
                RaiseLoginFailed(errorCode, errorText);
            }

            OnConnectionError(errorCode, errorText, exception);
        }

        private void TreatPingMessage(MitsMessage message)
        {
            if (message.Body.Length != 1)
            {
                Log.DebugFormat("[!]Received Incorrect Ping message.");
            }
            else
            {
                if (message.Body.ReadByte() != 0)
                {
                    _sessionState.PingResponseReceived();
                    Log.DebugFormat("Received Ping Echo. Latency: {0:N} ms", ServerLatency.TotalMilliseconds);
                }
                else
                {
                    SendPing(0xff);
                }
            }
        }

        private void TreatTradableInstruments(MitsMessage message)
        {
            bool updated = false;
            try
            {
                updated = _tradableInstruments.ReceiveTradableMsg(message);
            }
            catch (ConnectionException ex)
            {
                OnConnectionError(ex.ErrorCode, ex.Message, ex);
            }
            catch (Exception ex)
            {
                if (IsCriticalException(ex))
                    throw;

                OnConnectionError(-2147221477, Strings.ErrorMitsProtocolError, ex);
            }

            if (updated)
                RaiseInstrumentBitmapUpdated();
        }

        private void TreatDisconnectMessage(MitsMessage message)
        {
            MsgDisconnect disconnect = MsgDisconnect.FromStream(message.Body);

            switch (disconnect.Reason)
            {
                case DisconnectReason.SessionLimitExceeded:
                case DisconnectReason.BoardOutage:
                case DisconnectReason.SessionTerminatedByAdmin:
                    _allowReconnect = false;
                    break;
            }
            RaiseServerDisconnecting(disconnect.Reason, disconnect.Text);
        }
        #endregion

        #region connection
        private ITransport CreateTransport()
        {
            ConnectionSettings settings = _sessionState.ConnectionSettings;
            Log.InfoFormat("[!] Creating {0} transport! Port: {1}", settings.ConnectionType, settings.Port);

            ITransport transport;
            switch (settings.ConnectionType)
            {
                case ConnectionType.Https:
                    transport = new HttpsTransport(settings, _sessionState.UserLoginId, new TransportCallback(this), CreateUrl);
                    LogWebProxy(settings, CreateUrl());
                    break;

                case ConnectionType.Tls:
                default:
                    transport = new TlsTransport(settings, new TransportCallback(this), !TestMode);
                    break;
            }

            return transport;
        }

        private void DisposeTransport()
        {
            ITransport oldTransport = Interlocked.Exchange(ref _transport, s_nullTransport);
            if (oldTransport != null)
                oldTransport.Dispose();
        }

        private Uri CreateUrl()
        {
            // https://HOST:PORT/uid/i=x&u=y
            ConnectionSettings settings = _sessionState.ConnectionSettings;

            UriBuilder url = new UriBuilder();
            url.Scheme = "https";
            url.Host = settings.Host;
            url.Port = settings.Port;

            // We could probably do better here by using UserLoginId and ClientId fields from SessionState instead
            string path = "/";
            if (UserType == UserTypes.NonBroker)
                path = "/c/";

            if (_sessionState.AuthenticationMethod == AuthenticationMethod.MitsOnly ||
                _sessionState.AuthenticationMethod == AuthenticationMethod.NotSet)
            {
                if (String.IsNullOrEmpty(UserLoginId))
                    path += "-1";
                else
                    path += UserLoginId;
            }
            else
            {
                path += UserLoginId;
            }

            url.Path = path;

            string query = string.Format(CultureInfo.InvariantCulture, "i={0}&u={1}", ServerIndex, ClientId);
            url.Query = query;

            return url.Uri;
        }
        #endregion

        #region Connection state machine
        private void SetStateTimeout(ConnectionState state, int seconds)
        {
            if (seconds > 0)
                _timeoutHandler.SetTimeout(state, new TimeSpan(0, 0, seconds), OnStateTimeout);
        }

        private void ClearStateTimeout(ConnectionState state)
        {
            _timeoutHandler.RemoveTimeout(state);
        }

        private void OnStateTimeout(ConnectionState timeoutState)
        {
            ConnectionState state = _connectionState;
            string emsg = Strings.ErrorTimeoutWaitingForServerResponse;
            if (state == timeoutState)
            {
                int hr = 0;
                switch (state)
                {
                    case ConnectionState.LoginInitiateSent2:
                        hr = -2147221502;
                        break;
                    case ConnectionState.AuthenticationRequestSent:
                        hr = -2147221408;
                        break;
                    case ConnectionState.AuthenticationChallengeSent:
                        hr = -2147221407;
                        break;
                }

                if (hr != 0)
                    OnConnectionError(hr, emsg, null);
            }
        }
        #endregion

        private void OnPingTimer(object state)
        {
            if (_isTerminated)
                return;

            ConnectionState connectionState = _connectionState; // avoid concurrent access
            if (connectionState == ConnectionState.Connected ||
                connectionState == ConnectionState.LoggedIn)
            {
                TimeSpan timeSinceLast = _sessionState.GetTimeSinceLastMessageReceived();
                if (timeSinceLast.TotalSeconds > PingIntervalInSeconds)
                {
                    SendPing(0);
                    _sessionState.SetLastPingSentTime();
                }

                if (ServerResponseTimeout > 0 &&
                    _sessionState.PendingPings > MaxPendingPings &&
                    timeSinceLast.TotalSeconds > ServerResponseTimeout)
                {
                    OnConnectionError(-2147221489, Strings.ErrorTimeoutWaitingForServerResponse, null);
                }
            }
        }

#region TreatIncomingBuffer

        private IEnumerable<MitsMessage> TreatIncomingBuffer(byte[] buffer, int bufferSize)
        {
            int offset = 0;
            if (_partialMessageBufferSize != 0)
            {
                SavePartialMessage(buffer, bufferSize, 0); // all data available to process is internal buffer
                buffer = _partialMessageBuffer;
                bufferSize = _partialMessageBufferSize;
            }

            if (bufferSize > 0)
            {
                int currentOffset = offset;

                foreach (KeyValuePair<MitsMessage, int> pair in MitsMessage.ParseBuffer(buffer, bufferSize, currentOffset))
                {
                    int length = pair.Value;
                    MitsMessage message = pair.Key;
                    
                    offset += length;
                    yield return message;
                }

                if (_partialMessageBufferSize != 0)
                    TrimLeftPartialMessage(offset);
                else if (offset != bufferSize)
                    SavePartialMessage(buffer, bufferSize, offset);
            }
        }

        private void SavePartialMessage(byte[] data, int count, int offset)
        {
            // resize partial message buffer if necessary
            if (_partialMessageBuffer.Length < _partialMessageBufferSize + count - offset)
                Array.Resize(ref _partialMessageBuffer, _partialMessageBufferSize + count - offset);

            // append partial data
            Buffer.BlockCopy(data, offset, _partialMessageBuffer, _partialMessageBufferSize, count - offset);
            _partialMessageBufferSize += count - offset;
        }

        private void TrimLeftPartialMessage(int count)
        {
            // free processed part of buffer
            if (count == _partialMessageBufferSize)
            {
                _partialMessageBufferSize = 0;
            }
            else
            {
                _partialMessageBufferSize -= count;
                Buffer.BlockCopy(_partialMessageBuffer, count, _partialMessageBuffer, 0, _partialMessageBufferSize);
            }
        }
#endregion

#region OnReceiveCompleted
        //Function that is called when async receive completed
        protected virtual void OnReceiveCompleted(byte[] buffer, int bufferSize)
        {
            _sessionState.AddBytesReceived(bufferSize);
            try
            {
                foreach (MitsMessage message in TreatIncomingBuffer(buffer, bufferSize))
                {
                    if (_isTerminated)
                        break;

                    if (message.Type == MessageTypes.msgDisconnect)
                    {
                        // Immediate processing because connection may be dead after "disconnect" message
                        // and there's possibility of multiple "disconnect" message processing.
                        // This may result in "UserLoginId" field swapped while processing.
                        InnerTreatIncomingMessage(message);
                    }
                    else
                    {
                        Schedule(InnerTreatIncomingMessage, message);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("TreatIncomingBuffer failed due to an exception.", ex);
                throw;
            }
        }
#endregion

#region function invocation synchronization
        private void Schedule(Action<MitsMessage> action, MitsMessage message)
        {
            _actionQueue.Push(action, message);
        }

        private void actionQueue_ActionError(object sender, ExceptionEventArgs e)
        {
            Exception ex = e.Exception;
            int errorCode = -1;
            string errorMsg = ex.Message;

            ConnectionException cei = ex as ConnectionException;
            if (cei != null)
            {
                errorCode = cei.ErrorCode;
                errorMsg = cei.Message;
                Log.Debug("[!] ConnectionException.", cei);
            }
            else
            {
                Log.Error("[!] Unexpected exception.", ex);
            }

            OnConnectionError(errorCode, errorMsg, ex);
        }
#endregion

        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            Log.Debug("Network " + (!e.IsAvailable ? "lost" : "available"));
            if (!e.IsAvailable)
            {
                // Mits comm starts reconnecting, await port will wait for the result until the timeout expires.
                OnConnectionError(-2147221472, Strings.TransportErrorNetworkNotAvailable, null);
            }
        }

        private void OnConnectionError(int errorCode, string errorText, Exception exception)
        {
            if (_isTerminated)
                return;

            ConnectionState oldState = _connectionState;

            SetError(errorCode, errorText);

            DisposeTransport();

            _pingTimer.Stop();
            _sessionState.LoggedInMode = LoginMode.NotLoggedIn;

            if (!AllowReconnect(errorCode))
            {
                _allowReconnect = false;
            }

            if (_allowReconnect && !_sessionState.AutoDetectConnectionType)
            {
                // State transition
                OnConnectionStateChanged(ConnectionState.ConnectionError);
            }
            else
            {
                if (_sessionState.AutoDetectConnectionType)
                {
                    _sessionState.AutoDetectConnectionType = !CheckShouldStopAutoDetectConnectionType(errorCode);
                }

                if (_sessionState.AutoDetectConnectionType)
                {
                    OnConnectionStateChanged(ConnectionState.AutoDetectConnectionType);
                }
                else
                {
                    OnConnectionStateChanged(ConnectionState.Idle);
                }
            }

            LogConnectionError(errorCode, errorText, exception, oldState);

            bool raiseDisconnected;
            bool raiseLoginFailed;
            CheckShouldRaiseConnectionErrorEvents(oldState, out raiseDisconnected, out raiseLoginFailed);

            if (raiseLoginFailed)
                OnLoginFailed(errorCode, errorText);

            if (raiseDisconnected)
                OnDisconnected(errorCode, errorText); // Used only if already been logged in
        }

        private static bool AllowReconnect(int code)
        {
            bool allowReconnect = true;
            if (code == -2147221485 ||
                code == -2147221454)
            {
                allowReconnect = false;
            }

            return allowReconnect;
        }

        private void CheckShouldRaiseConnectionErrorEvents(ConnectionState state, out bool raiseDisconnected, out bool raiseLoginFailed)
        {
            raiseDisconnected = false;
            raiseLoginFailed = false;
            switch (state)
            {
                case ConnectionState.Connecting:
                case ConnectionState.LoginInitiateSent2:
                case ConnectionState.ConnectionError:
                case ConnectionState.Connected:
                case ConnectionState.ProxyNegotiateSent:
                case ConnectionState.ProxyLoginSent:
                case ConnectionState.ProxyConnectSent:
                case ConnectionState.CertificateAuthenticating:
                case ConnectionState.AuthenticationRequestSent:
                case ConnectionState.AuthenticationChallengeSent:
                    // Do not report an error during auto detect connection type unless
                    // all auto detect attempts failed
                    if (_sessionState.AutoDetectConnectionType || _sessionState.AutoDetectConnectionTypeFailed)
                        break;

                    raiseLoginFailed = true;
                    break;

                case ConnectionState.LoggedIn:
                case ConnectionState.DealerSwitch:
                    raiseDisconnected = true;
                    break;
                case ConnectionState.Idle:
                    // Intentionally left blank so as to raise nothing for this case
                    break;
                default:
                    raiseDisconnected = true;
                    break;
            }
        }

        private static bool CheckShouldStopAutoDetectConnectionType(int errorCode)
        {
            switch (errorCode)
            {
            // Stop detecting in this case
            case -2147221486:
            case -2147221483:
            case -2147221482:
            case -2147221481:
            case -2147221480:
            case -2147221479:
            case -2147221478:
            case -2147221472:
            case -2147221424:
                return true;
            // Continue detecting in all other cases
            default:
                return false;
            }
        }

        private void OnLoginFailed(int errorCode, string errorText)
        {
            if (!_sessionState.DisconnectReported)
            {
                RaiseLoginFailed(errorCode, errorText);
            }
        }

        private void OnDisconnected(int errorCode, string errorText)
        {
            if (!_sessionState.DisconnectReported)
            {
                _sessionState.DisconnectReported = true;
                RaiseDisconnected(errorCode, errorText);
            }
        }

        private void OnConnectionStateChanged(ConnectionState state)
        {
            if (_isTerminated)
                return;

            if (!ChangeConnectionState(state))
                return;

            _timeoutHandler.ClearIfNot(s => s == state);

            switch (state)
            {
                case ConnectionState.Connecting:
                    RaiseLoginProgressReceived(state, StatusText);
                    break;

                case ConnectionState.Connected:
                    if (_sessionState.AutoDetectConnectionType && _sessionState.ConnectionSettings.ConnectionType != ConnectionType.Https)
                    {
                        // The connection type auto detection succeeded.
                        // Reset to Idle in order not to initialize connection again.
                        _sessionState.AutoDetectConnectionType = false;
                    }

                    // Note: This is called when transport connected
                    RaiseLoginProgressReceived(state, StatusText);
                    RaiseConnected();
                    break;

                case ConnectionState.LoginInitiateSent2:
                    // Note: login initiate sent
                    SetStateTimeout(ConnectionState.LoginInitiateSent2, LoginReplyTimeout);
                    RaiseLoginProgressReceived(state, StatusText);
                    break;

                case ConnectionState.AuthenticationRequestSent:
                    SetStateTimeout(ConnectionState.AuthenticationRequestSent, LoginReplyTimeout);
                    RaiseLoginProgressReceived(state, StatusText);
                    break;

                case ConnectionState.AuthenticationChallengeSent:
                    _sessionState.AutoDetectConnectionType = false;
                    SetStateTimeout(ConnectionState.AuthenticationChallengeSent, AuthenticationChallengeReplyTimeout);
                    RaiseLoginProgressReceived(state, StatusText);
                    break;

                case ConnectionState.LoggedIn:
                    _sessionState.DisconnectReported = false;
                    if (ShouldRequestTradableInstruments(UserType, LoggedInMode))
                    {
                        _tradableInstruments.RequestTradable(this);
                    }
                    _pingTimer.Start();
                    RaiseLoginCompleted();
                    break;

                case ConnectionState.AutoDetectConnectionType:
                    ConnectTryNextConnectionType();
                    break;

                case ConnectionState.Idle:
                    RaiseLoginProgressReceived(state, StatusText);
                    break;
            }
        }

        private bool ChangeConnectionState(ConnectionState newState)
        {
            lock (_syncRoot)
            {
                if (_connectionState == newState)
                    return false;

                ConnectionState oldState = _connectionState;
                _connectionState = newState;
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("[!] ConnectionState changed from: '{0}' to: '{1}'", oldState, newState);
                }

                return true;
            }
        }

        private static bool ShouldRequestTradableInstruments(
            UserTypes userType,
            LoginMode loggedInMode)
        {
            bool shouldRequestTradable = false;
            if (userType == UserTypes.NonBroker)
            {
                switch (loggedInMode)
                {
                case LoginMode.RegularMode:
                case LoginMode.OnlyPasswordMode:
                case LoginMode.ViewOnlyMode:
                case LoginMode.ReadOnly2Mode:
                case LoginMode.AccountManagerMode:
                case LoginMode.PasswordAndAccountManagerMode:
                case LoginMode.OnlyPassword2Mode:
                    shouldRequestTradable = true;
                    break;
                }
            }

            return shouldRequestTradable;
        }

        // ICommunication implementation
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId="Login")]
        public LoginMode LoggedInMode
        {
            get { return IsLoggedIn ? _sessionState.LoggedInMode : LoginMode.NotLoggedIn; }
        }

        public bool IsLoggedIn
        {
            get { return _connectionState == ConnectionState.LoggedIn; }
        }

        public bool IsLoggedInStandard
        {
            get
            {
                switch (LoggedInMode)
                {
                    case LoginMode.RegularMode:
                    case LoginMode.AccountManagerMode:
                    case LoginMode.PasswordAndAccountManagerMode:
                    case LoginMode.OnlyPasswordMode:
                    case LoginMode.ViewOnlyMode:
                    case LoginMode.ReadOnly2Mode:
                    case LoginMode.OnlyPassword2Mode:
                        return true;
                }
                return false;
            }
        }

        // Encryption
        public EncryptionMode Encryption
        {
            get
            {
                CheckState();

                EncryptionMode encryptionMode = EncryptionMode.NONE;
                LoginMode loginMode = LoggedInMode;
                if (loginMode != LoginMode.NotLoggedIn)
                {
                    ConnectionType connectionType = _sessionState.ConnectionSettings.ConnectionType;
                    if (connectionType == ConnectionType.Tls || connectionType == ConnectionType.Https)
                    {
                        encryptionMode = EncryptionMode.SSL;
                    }
                    else
                    {
                        switch (loginMode)
                        {
                            case LoginMode.RegularMode:
                            case LoginMode.ReadOnly2Mode:
                                encryptionMode = EncryptionMode.TLS;
                                break;
                        }
                    }
                }
                return encryptionMode;
            }
        }

        public AuthenticationTypes AuthenticationType
        {
            get { return IsLoggedIn ? _sessionState.AuthenticationType : AuthenticationTypes.None; }
        }

        public AuthenticationMethod AuthenticationMethod
        {
            get { return _sessionState.AuthenticationMethod; }
        }

        // bitmask of states
        public ConnectionState StatusCode
        {
            get { return _connectionState; }
        }

        private string StatusText
        {
            get
            {
                string statusText;
                switch (StatusCode)
                {
                    case ConnectionState.Idle:
                        statusText = Strings.StatusIdle;
                        break;
                    case ConnectionState.Connecting:
                    case ConnectionState.Connected:
                        statusText = Strings.StatusConnecting;
                        break;
                    case ConnectionState.LoginInitiateSent2:
                        statusText = Strings.StatusLogInSent;
                        break;
                    case ConnectionState.AuthenticationRequestSent:
                        statusText = Strings.StatusAuthenticationRequestSent;
                        break;
                    case ConnectionState.AuthenticationChallengeSent:
                        statusText = Strings.StatusAuthenticationChallengeSent;
                        break;
                    case ConnectionState.LoggedIn:
                        statusText = Strings.StatusLoggedIn;
                        break;
                    case ConnectionState.ConnectionError:
                        statusText = Strings.StatusConnectionError;
                        break;
                    case ConnectionState.DealerSwitch:
                        statusText = Strings.StatusDealerSwitch;
                        break;
                    case ConnectionState.ProxyNegotiateSent:
                        statusText = Strings.StatusProxyNegotiateSent;
                        break;
                    case ConnectionState.ProxyLoginSent:
                        statusText = Strings.StatusProxyLoginSent;
                        break;
                    case ConnectionState.ProxyConnectSent:
                        statusText = Strings.StatusProxyConnectSent;
                        break;
                    case ConnectionState.CertificateAuthenticating:
                        statusText = Strings.StatusTlsAuthenticating;
                        break;
                    case ConnectionState.AutoDetectConnectionType:
                        statusText = Strings.StatusAutoDetectConnectionType;
                        break;
                    default:
                        statusText = "Unknown state";
                        break;
                }

                return statusText;
            }
        }

#region IConnectionBase
        public ConnectionSettings ConnectionSettings
        {
            get { return new ConnectionSettings(_sessionState.ConnectionSettings); }
        }
#endregion

        public T GetInternalService<T>() where T : class
        {
            CheckState();
            Type subType = typeof(T);

            if (subType == typeof(IBalanceService))
            {
                BalanceService balanceService = new BalanceService(this);
                AddSubObject(balanceService);
                return balanceService as T;
            }

            Log.ErrorFormat("ConnectionBase.GetBaseService: Unknown communication sub-object type: {0}.", subType);
            throw new ArgumentException("Unknown communication sub-object type.", "subType");
        }

        protected void AddSubObject(IConnectionSubObject subObject)
        {
            SubObjects.Add(subObject);
        }

        public string ErrorText
        {
            get { return _errorText; }
        }

        public int ErrorCode
        {
            get { return _errorCode; }
        }

        private void SetError(int errorCode, string errorText)
        {
            _errorCode = errorCode;
            _errorText = errorText;
        }

        public UserTypes UserType
        {
            get { return _sessionState.UserType; }
        }

        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId="Login")]
        public string UserLoginId
        {
            get { return _sessionState.UserLoginId; }
        }

        public int ClientId
        {
            get { return _sessionState.ClientId; }
        }

        public int UserId
        {
            get { return _sessionState.UserId; }
        }

        public int SessionId
        {
            get { return _sessionState.SessionId; }
        }

        public int ServerIndex
        {
            get { return _sessionState.ServerIndex; }
        }

        public TimeSpan ServerLatency
        {
            get { return _sessionState.ServerLatency; }
        }

        public bool PasswordOnlyMode
        {
            get
            {
                LoginMode loginMode = LoggedInMode;
                return loginMode == LoginMode.OnlyPasswordMode || loginMode == LoginMode.OnlyPassword2Mode;
            }
        }

        public bool KeyMismatch
        {
            get { return _keyMismatch; }
        }

        public ITradableInstruments TradableInstruments
        {
            get { return _tradableInstruments; }
        }

        public bool KeyManagementOnly
        {
            get
            {
                CheckState();

                bool keyManagementOnly = false;
                switch (LoggedInMode)
                {
                    case LoginMode.KeyManagber:
                    case LoginMode.KeyUploadManager:
                    case LoginMode.KeyUploadManagerBp:
                        keyManagementOnly = true;
                        break;
                }

                return keyManagementOnly;
            }
        }

        public ISynchronizeInvoke SynchronizingObject
        {
            get { return _synchronizingObject; }
        }

        public bool TestMode { get; set; }
        public string DataPath { get; set; }

        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId="Login")]
        public int LoginReplyTimeout { get; set; }
        public int AuthenticationChallengeReplyTimeout { get; set; }

        public int ServerResponseTimeout { get; set; }

        public virtual ILogManager LogManager
        {
            get { return Logger.LogManager; }
            set { Logger.LogManager = value; }
        }

        public void SubObjectDisposed(IConnectionSubObject subObject, ISynchronizeInvoke synchronizingObject)
        {
            if (!_ignoreDisposeNotifications)
                SubObjects.Remove(subObject, synchronizingObject);
        }

        public void OnClientEventException(Exception e)
        {
            Log.Error("Connection.OnClientEventException: an exception was trown in an event handler", e);
            try
            {
                ClientEventException.SafeInvoke(
                    this,
                    new ExceptionEventArgs(e)
                );
            }
            catch (Exception ex)
            {
                if (IsFatalException(ex))
                    throw;

                Log.Error("Connection.OnClientEventException: exception when reporting Connection event exception", ex);
            }
        }

        private static string CreateKeyContainerName(string userLoginId, UserTypes userType, string keyContainerPreamble, int clientOrEmployeeId, int userId)
        {
            if (userType == UserTypes.NonBroker && clientOrEmployeeId != 0)
            {
                // Use user-id if available, otherwise use client-id (again)
                if (userId != 0)
                    keyContainerPreamble += userId.ToString(CultureInfo.InvariantCulture);
                else
                    keyContainerPreamble += clientOrEmployeeId.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                keyContainerPreamble += userLoginId;
            }
            return keyContainerPreamble;
        }

        protected static int GetDisconnectErrorCode(DisconnectReason serverErrorCode)
        {
            switch (serverErrorCode)
            {
            case DisconnectReason.InvalidMessage: return -2147221495;
            case DisconnectReason.BadAuthenticationRequest: return -2147221485;
            case DisconnectReason.AuthenticationFailure: return -2147221484;
            case DisconnectReason.SessionExpired: return -2147221486;
            case DisconnectReason.NonBroker: return -2147221483;
            case DisconnectReason.BadUser: return -2147221482;
            case DisconnectReason.Disabled: return -2147221481;
            case DisconnectReason.MaintenanceMode: return -2147221480;
            case DisconnectReason.ServerShutdown: return -2147221479;
            default: return -2147221495;
            }
        }

        private static int GetHRForException(Exception ex)
        {
            int code = -1;
            int errorCode = Marshal.GetHRForException(ex);
            if (errorCode != 0)
                code = errorCode;

            return code;
        }

        [Conditional("CONNECTIONBASE_DEBUGLOG")]
        protected static void DebugPrint(string message, params object[] args)
        {
        }

        private sealed class TransportCallback : ITransportCallback
        {
            private readonly ConnectionBase _connection;

            public TransportCallback(ConnectionBase connection)
            {
                _connection = connection;
            }

            public ConnectionState ConnectionState
            {
                get { return _connection._connectionState; }
            }

            // Callback methods
            public void OnBufferReceived(byte[] buffer, int bytesReceived)
            {
                _connection.OnReceiveCompleted(buffer, bytesReceived);
            }

            public void OnConnectionStateChanged(ConnectionState state)
            {
                _connection.OnConnectionStateChanged(state);
            }

            public void OnTransportError(int code, string text, Exception exception)
            {
                _connection.OnConnectionError(code, text, exception);
            }
        }

        private void LogWebProxy(ConnectionSettings settings, Uri destinationAddress)
        {
            IWebProxy proxyToUse = ProxyHelper.DetectWebProxy(settings.HttpProxyDetectionMethod, settings.HttpProxy);
            switch (settings.HttpProxyDetectionMethod)
            {
                case ProxyDetectionMethod.UseProxySettings:
                case ProxyDetectionMethod.UseIEProxy:
                    if (proxyToUse.IsBypassed(destinationAddress))
                    {
                        Log.InfoFormat("[!] Web proxy is bypassed.");
                    }
                    else
                    {
                        Log.InfoFormat("[!] Using web proxy {0}", proxyToUse.GetProxy(destinationAddress));
                    }
                    break;
                case ProxyDetectionMethod.Disabled:
                    Log.Info("[!] No web proxy to use.");
                    break;
            }
        }

        private void LogConnectionError(int errorCode, string errorText, Exception exception, ConnectionState state)
        {
            string errorMessage = string.Format(CultureInfo.InvariantCulture,
                "Connection error: {0}, {1} - ({2}) - Connection closed.", FormatErrorCode(errorCode), errorText, state);
            if (exception != null)
                Log.Error(errorMessage, exception);
            else
                Log.Error(errorMessage);

            if (Log.IsDebugEnabled)
            {
                Log.DebugFormat("LastMessageSent: {0}, LastMessageReceived: {1}", _sessionState.LastMessageSent, _sessionState.LastMessageReceived);
            }
        }

        protected static string FormatErrorCode(int errorCode)
        {
            string result;
            if (errorCode < 0)
                result = "0x" + errorCode.ToString("x8", CultureInfo.InvariantCulture);
            else
                result = errorCode.ToString(CultureInfo.InvariantCulture);
            return result;
        }
    }
}
