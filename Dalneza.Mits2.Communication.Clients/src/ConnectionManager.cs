/*
 * Adds automatic reconnection to a connection, using an Sso provider to obtain a fresh token for
 * each attempt. A disconnect while Idle, or a failed login, schedules a one-shot timer. When the
 * timer fires on a still-disconnected connection, a token is requested. The token replaces the
 * stored credentials and a new connect starts in ReconnectingToFeds, where ReInitiateLogin logs in
 * again. _connectAttempts caps the number of scheduled retries, and a successful login resets it
 * and returns to Idle. State changes and failures are raised through the connection's
 * SynchronizingObject.
 */
using System;
using System.Net.Sockets;
using System.Timers;
using Dalneza.Mits2.Communication.Clients.Authentication;

namespace Dalneza.Mits2.Communication.Clients
{
    public class ConnectionManager : IDisposable
    {
        private const int DefaultReconnectWaitTimeInSeconds = 15;

        /// <summary>
        /// One-shot timer whose Elapsed is marshalled through the connection's SynchronizingObject.
        /// </summary>
        private readonly Timer _reconnectTimer;

        private ConnectionManagerState _state;
        private UserCredentials _credentials;
        private LoginExtraParameters _loginParameters;
        private int _connectAttempts;

        public event EventHandler<ConnectionManagerErrorEventArgs> AutomaticReconnectFailed;

        public event EventHandler<ConnectionManagerStateChangedEventArgs> StateChanged;

        public IConnectionControl Connection { get; }

        public ISsoProvider Sso { get; }

        public ConnectionManagerState State
        {
            get => _state;
            private set
            {
                if (_state != value)
                {
                    _state = value;
                    OnConnectionManagerStateChanged(value);
                }
            }
        }

        public bool AutomaticReconnect { get; set; }

        public int ReconnectWaitTime { get; set; }

        /// <summary>
        /// Upper bound on _connectAttempts; 0 means unlimited.
        /// </summary>
        public int MaxConnectAttempts { get; set; }

        /// <summary>
        /// The subscriptions made here stay in place until Dispose removes them.
        /// </summary>
        public ConnectionManager(IConnectionControl connection, ISsoProvider sso)
        {
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            if (sso == null)
            {
                throw new ArgumentNullException(nameof(sso));
            }

            ReconnectWaitTime = DefaultReconnectWaitTimeInSeconds;

            Sso = sso;
            Sso.AuthenticationTokenCompleted += Sso_GetAuthenticationTokenCompleted;
            Sso.SessionExpired += Sso_SessionExpired;

            Connection = connection;
            Connection.Disconnected += Connection_Disconnected;
            Connection.LoginFailed += Connection_LoginFailed;
            Connection.ConnectionStateChanged += Connection_ConnectionStateChanged;

            _reconnectTimer = new Timer
            {
                AutoReset = false,
                SynchronizingObject = Connection.SynchronizingObject
            };
            _reconnectTimer.Elapsed += ReconnectTimer_Elapsed;
        }

        public void Dispose()
        {
            if (Sso != null)
            {
                Sso.AuthenticationTokenCompleted -= Sso_GetAuthenticationTokenCompleted;
                Sso.SessionExpired -= Sso_SessionExpired;
            }

            if (Connection != null)
            {
                Connection.Disconnected -= Connection_Disconnected;
                Connection.LoginFailed -= Connection_LoginFailed;
                Connection.ConnectionStateChanged -= Connection_ConnectionStateChanged;
            }

            if (_reconnectTimer != null)
            {
                _reconnectTimer.SynchronizingObject = null;
                _reconnectTimer.Elapsed -= ReconnectTimer_Elapsed;
                _reconnectTimer.Stop();
                _reconnectTimer.Dispose();
            }
        }

        /// <summary>
        /// Starts a user-initiated connection as attempt 1 in the Connecting state, which
        /// InitiateLogin requires.
        /// </summary>
        public void InitiateConnect(ConnectionSettings connectionSettings)
        {
            _connectAttempts = 1;
            State = ConnectionManagerState.Connecting;
            Connection.InitiateConnect(connectionSettings);
        }

        /// <summary>
        /// Ignored unless Connecting. The credentials and parameters are kept for reconnects, and
        /// the Sso path needs _loginParameters to be set.
        /// </summary>
        public void InitiateLogin(UserCredentials credentials, LoginExtraParameters loginParameters)
        {
            if (State != ConnectionManagerState.Connecting)
            {
                return;
            }

            _credentials = credentials;
            _loginParameters = loginParameters;
            Connection.InitiateLogin(credentials, loginParameters);
        }

        public void ReInitiateLogin()
        {
            if (State != ConnectionManagerState.ReconnectingToFeds)
            {
                return;
            }

            Connection.InitiateLogin(_credentials, _loginParameters);
        }

        /// <summary>
        /// Schedules one retry after ReconnectWaitTime seconds and returns true. Returns false when
        /// automatic reconnect is off or the limit is reached, and only the limit case is reported.
        /// With MaxConnectAttempts 3 and the counter at 1, two retries are scheduled (counter 2,
        /// then 3), and the third call reports ReconnectAttemptsUsedUp.
        /// </summary>
        private bool Reconnect()
        {
            if (!AutomaticReconnect)
            {
                return false;
            }

            // _connectAttempts is reset by InitiateConnect and on login, and counts each scheduled retry.
            if (_connectAttempts >= MaxConnectAttempts && MaxConnectAttempts != 0)
            {
                OnAutomaticReconnectFailed(ConnectionManagerErrors.ReconnectAttemptsUsedUp, "MaxConnectionAttempts reached");
                return false;
            }

            _connectAttempts++;

            State = ConnectionManagerState.WatingToReconnect;
            _reconnectTimer.Interval = ReconnectWaitTime * 1000;
            _reconnectTimer.Start();
            return true;
        }

        private void StopReconnect()
        {
            State = ConnectionManagerState.Idle;
            _reconnectTimer.Stop();
        }

        private void OnAutomaticReconnectFailed(ConnectionManagerErrors error, string errorText)
        {
            var handler = AutomaticReconnectFailed;
            if (handler != null)
            {
                // BeginInvoke queues the handler, so it runs after this method returns.
                Connection.SynchronizingObject.BeginInvoke(handler, new object[] { this, new ConnectionManagerErrorEventArgs(error, errorText) });
            }
        }

        private void OnConnectionManagerStateChanged(ConnectionManagerState state)
        {
            var handler = StateChanged;
            if (handler != null)
            {
                Connection.SynchronizingObject.BeginInvoke(handler, new object[] { this, new ConnectionManagerStateChangedEventArgs(state) });
            }
        }

        /// <summary>
        /// Does nothing if the connection is no longer Disconnected when the timer fires. Only Sso
        /// authentication can reconnect. Any other method reports UnsupportedAuthenticationMethod
        /// and leaves the state at WatingToReconnect.
        /// </summary>
        private void ReconnectTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (Connection == null)
            {
                throw new NullReferenceException(nameof(Connection));
            }

            if (Connection.StatusCode != ConnectionState.Disconnected)
            {
                return;
            }

            if (Connection.AuthenticationMethod == AuthenticationMethod.Sso)
            {
                State = ConnectionManagerState.ReconnectingToSso;
                Sso.RequestAuthenticationToken();
            }
            else
            {
                OnAutomaticReconnectFailed(
                    ConnectionManagerErrors.UnsupportedAuthenticationMethod,
                    "Unsupported authentication method: " + Connection.AuthenticationMethod);
            }
        }

        /// <summary>
        /// A successful login resets the counter and returns to Idle, which lets
        /// Connection_Disconnected act again.
        /// </summary>
        private void Connection_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            if (e.IsLoggedIn)
            {
                _connectAttempts = 1;
                State = ConnectionManagerState.Idle;
            }
        }

        private void Sso_SessionExpired(object sender, EventArgs e)
        {
            State = ConnectionManagerState.Idle;
            OnAutomaticReconnectFailed(ConnectionManagerErrors.AuthenticatinoSessionExpiered, string.Empty);
        }

        /// <summary>
        /// On a token error another retry is scheduled, and the error is reported only if that
        /// retry was scheduled. On success the state moves to ReconnectingToFeds, the credentials
        /// are rebuilt with the same login id and the new token, and a connect starts with the
        /// connection's current settings.
        /// </summary>
        private void Sso_GetAuthenticationTokenCompleted(object sender, GetAuthenticationTokenCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                if (!Reconnect())
                {
                    return;
                }

                OnAutomaticReconnectFailed(ConnectionManagerErrors.AuthenticatinoTokenFailedToReceive, e.Error.ToString());
            }
            else if (e.Error == null)
            {
                if (_loginParameters == null)
                {
                    // _loginParameters is set only by InitiateLogin, so a token arriving before
                    // any login throws here.
                    throw new ArgumentException("LoginParameters");
                }

                State = ConnectionManagerState.ReconnectingToFeds;

                _credentials = new UserCredentials(_credentials.UserLoginId, e.AuthenticationToken, AuthenticationMethod.Sso);
                Connection.InitiateConnect(Connection.ConnectionSettings);
            }
        }

        /// <summary>
        /// Acts only while Idle, so disconnects during the initial connect or a reconnect cycle are
        /// ignored here. Disconnecting stops retrying, while Disconnected schedules a retry.
        /// </summary>
        private void Connection_Disconnected(object sender, ConnectionErrorEventArgs e)
        {
            if (State != ConnectionManagerState.Idle)
            {
                return;
            }

            switch (Connection.StatusCode)
            {
                case ConnectionState.Disconnecting:
                    StopReconnect();
                    break;

                case ConnectionState.Disconnected:
                    Reconnect();
                    break;
            }
        }

        /// <summary>
        /// Runs in any state. When a retry was scheduled, timeout, refused, unreachable,
        /// host-not-found and no-data socket errors are also reported as ReconnectFailed while the
        /// retry proceeds. Other error codes go unreported.
        /// </summary>
        private void Connection_LoginFailed(object sender, ConnectionErrorEventArgs e)
        {
            switch (Connection.StatusCode)
            {
                case ConnectionState.Disconnecting:
                    StopReconnect();
                    break;

                case ConnectionState.Disconnected:
                    if (!Reconnect())
                    {
                        break;
                    }

                    switch (e.ErrorCode)
                    {
                        case (int)SocketError.TimedOut:
                        case (int)SocketError.ConnectionRefused:
                        case (int)SocketError.HostUnreachable:
                        case (int)SocketError.HostNotFound:
                        case (int)SocketError.NoData:
                            OnAutomaticReconnectFailed(ConnectionManagerErrors.ReconnectFailed, e.Text);
                            break;
                    }

                    break;
            }
        }
    }
}
