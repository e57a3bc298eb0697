using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Translation of some elements in the IDL file.<br/>
    /// IDL file is ms/mt/mtmessages.h
    /// </summary>
    /// <remarks>
    /// <para>
    /// [?]: Seems to not be used anywhere
    /// </para>
    /// </remarks>
    [Serializable]

    public enum TradeCommError
    {
        /// <summary>No error.</summary>
        None = 0,

        /// <summary>Buffer is too short.</summary>
        [ComAliasName("mtceTooShortBuffer")]
        TooShortBuffer = unchecked((int)0x80040001),

        /// <summary>No login reply from server.</summary>
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Login")]
        [ComAliasName("mtceLoginReplyTimeout")]
        LoginReplyTimeout = unchecked((int)0x80040002),

        /// <summary>Client wanted to send too many messages.</summary>
        [ComAliasName("mtceTooManyWrites")]
        [Obsolete("Unused.")]
        TooManyWrites = unchecked((int)0x80040004),

        /// <summary>Overflow in message area (server internal).</summary>
        [ComAliasName("mtceWriteBufError")]
        [Obsolete("Unused.")]
        WriteBufferError = unchecked((int)0x80040005),

        /// <summary>Received message is too short.</summary>
        [ComAliasName("mtceTooShortMessage")]
        TooShortMessage = unchecked((int)0x80040006),

        /// <summary>Received message has illegal message length.</summary>
        [ComAliasName("mtceMsgLengthError")]
        MsgLengthError = unchecked((int)0x80040007),

        /// <summary>Received message has an unknown message type.</summary>
        [ComAliasName("mtceIllegalProtocol")]
        IllegalProtocol = unchecked((int)0x80040008),

        /// <summary>The username or password is invalid.</summary>
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Login")]
        [ComAliasName("mtceLoginRejected")]
        LoginRejected = unchecked((int)0x80040009),

        /// <summary>The sequence numbers are wrong.</summary>
        [ComAliasName("mtceSequenceError")]
        SequenceError = unchecked((int)0x8004000A),

        /// <summary>The provided new password is identical to or too similar to the old password.</summary>
        [ComAliasName("mtcePasswordChangeRejected")]
        PasswordChangeRejected = unchecked((int)0x8004000B),

        /// <summary>Received message is too long.</summary>
        [ComAliasName("mtceIllegalSize")]
        IllegalSize = unchecked((int)0x8004000C),

        /// <summary>The server has not responded in the defined time period.</summary>
        ServerResponseTimeout = unchecked((int)0x8004000F),

        /// <summary>Error in establishing connection to SOCKS server (no or incorrect reply from SOCKS).</summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "SOCKS")]
        [ComAliasName("mtceSOCKSerror")]
        SOCKSError = unchecked((int)0x80040010),

        /// <summary>Timeout while establishing connection to SOCKS server.</summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "SOCKS")]
        [ComAliasName("mtceSOCKStimeout")]
        SOCKSTimeout = unchecked((int)0x80040011),

        /// <summary>A user with this name is already logged in.</summary>
        [ComAliasName("mtceAlreadyLoggedIn")]
        AlreadyLoggedIn = unchecked((int)0x80040012),

        /// <summary>Encryption is off, but should be on (security breach).</summary>
        [ComAliasName("mtceEncryptionIsOff")]
        EncryptionIsOff = unchecked((int)0x80040013),

        /// <summary>The sent public key could not accepted.</summary>
        [ComAliasName("mtceIllegalPublicKey")]
        IllegalPublicKey = unchecked((int)0x80040014),

        /// <summary>The server encryption is turned on, but the client is not encrypting.</summary>
        [ComAliasName("mtceMissingAuthorization")]
        MissingAuthorization = unchecked((int)0x80040015),

        /// <summary>The server has locked out the user due to too many wrong login attempts.</summary>
        [ComAliasName("mtceLockedOut")]
        LockedOut = unchecked((int)0x80040016),

        /// <summary>The password for this user has expired.</summary>
        [ComAliasName("mtcePasswordExpired")]
        PasswordExpired = unchecked((int)0x80040017),

        /// <summary>The user's access has been removed (not the same as ClientServices Logout).</summary>
        [ComAliasName("mtceServiceRefused")]
        ServiceRefused = unchecked((int)0x80040018),

        /// <summary>The server is down for maintenance.</summary>
        [ComAliasName("mtceServerMaintenance")]
        ServerMaintenance = unchecked((int)0x80040019),

        /// <summary>
        /// Incorrect client type in login message.
        /// </summary>
        UnsupportedClientType = unchecked((int)0x8004001A),
        /// <summary>
        /// Internal client/network protocol error. MITS protocol payload (controller content) was missing/failed.
        /// </summary>
        MitsProtocolError = unchecked((int)0x8004001B),

        /// <summary>Cannot connect (socket error or connect timeout) to server.</summary>
        NetworkNotAvailable = unchecked((int)0x80040020),

        /// <summary>Client has retried connecting the max number of times (without success) and has given up.</summary>
        TooManyFailedConnectAttempts = unchecked((int)0x80040021),

        /// <summary>
        /// Client was unable to decide which Client-Server connection type to use.
        /// </summary>
        TransportProtocolError = unchecked((int)0x80040022),

        /// <summary>Connection over TLS I/O did not succeed within time limit.</summary>
        TlsConnectTimeout = unchecked((int)0x80040030),

        /// <summary>Connection over TLS I/O could not be initiated due to errors in TLS protocol.</summary>
        TlsConnectError = unchecked((int)0x80040031),

        /// <summary>Connection over TLS did not succeed because the client's certificate has been rejected by the server.</summary>
        TlsAuthenticationError = unchecked((int)0x80040032),

        /// <summary>Problem occurred when connecting to proxy server.</summary>
        ProxyConnectionError = unchecked((int)0x80040040),

        /// <summary>Proxy authentication failed.</summary>
        ProxyAuthenticationError = unchecked((int)0x80040042),

        /// <summary>
        /// Client was unable to automatic detection of client-server connection type.
        /// </summary>
        ConnectionTypeAutoDetectFailed = unchecked((int)0x80040050),

        /// <summary>The server has not responded to the login request in the defined time period.</summary>
        AuthenticationReplyTimeout = unchecked((int)0x80040060),

        /// <summary>The server has not responded to the login challenge-response request in the defined time period.</summary>
        AuthenticationChallengeReplyTimeout = unchecked((int)0x80040061)
    }
}
