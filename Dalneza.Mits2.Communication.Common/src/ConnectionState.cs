using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// The connection to the server status.
    /// </summary>
    [Serializable]
    public enum ConnectionState
    {
        /// <summary>
        /// Idle.
        /// </summary>
        [ComAliasName("mtcsIdle")]
        Idle = 0,

        /// <summary>
        /// Socket connecting.
        /// </summary>
        [ComAliasName("mtcsConnecting")]
        Connecting = 1,

        /// <summary>
        /// Sending login information.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "LogIn")]
        [ComAliasName("mtcsLogInSend")]
        LogInSent = 2,

        /// <summary>
        /// Logged in.
        /// </summary>
        [ComAliasName("mtcsLoggedIn")]
        LoggedIn = 4,

        /// <summary>
        /// Communication / connect error.
        /// </summary>
        CommunicationError = 5,

        /// <summary>
        /// Connected to dealer platform and is switching to back office server.
        /// </summary>
        [ComAliasName("mtcsDealerSwitch")]
        DealerSwitch = 6,

        /// <summary>
        /// Is connect to the server connect service and is ready to switch to the primary platform server.
        /// </summary>
        Connected = 9,

        /// <summary>
        /// SOCKS5 proxy negotiation initiated.
        /// </summary>
        [ComAliasName("mtcsSOCKSProxyNegotiateSend")]
        ProxyNegotiateSent = 11,

        /// <summary>
        /// SOCKS5 proxy negotiation initiated.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Login")]
        [ComAliasName("mtcsSOCKSProxyLoginSend")]
        ProxyLoginSent = 12,
        /// <summary>
        /// SOCKS5 proxy login information sent.
        /// </summary>
        [ComAliasName("mtcsSOCKSProxyConnectSend")]
        ProxyConnectSent = 13,

        /// <summary>
        /// TLS connection has been created, authenticating...
        /// </summary>
        TlsAuthenticating = 15,

        /// <summary>
        /// Automatic detection of connection type is activated.
        /// </summary>
        AutoDetectConnectionType = 16,

        /// <summary>
        /// The authentication request (initial login) has been sent.
        /// </summary>
        AuthenticationRequestSent = 17,
        /// <summary>
        /// The authentication challenge response has been sent to the server.
        /// </summary>
        AuthenticationChallengeResponseSent = 18,
        LoginInitiateSent2 = LogInSent,
        ConnectionError = CommunicationError,
        Disconnected = CommunicationError,
        CertificateAuthenticating = TlsAuthenticating,
        TlsAuthenticated = Connected,
        Identifying = Connected,
        AuthenticationChallengeSent = AuthenticationChallengeResponseSent,
        Initial = Idle,
        Closed = Idle,
        Disconnecting = Idle,
        Authenticating = 19,
        Authenticated = 20,
        Ready = 21,
        Running = 22,
        Synchronizing = 23,
    }
}
