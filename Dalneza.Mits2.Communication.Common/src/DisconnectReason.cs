/*
 * Numbers the reasons a session is disconnected, from 0 to 17, as a serializable enum; its later
 * members mostly give second names to earlier codes.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Values are explicit and 2 has no member, so a received 2 casts to an unnamed value without
    /// any error.
    /// </summary>
    [Serializable]
    public enum DisconnectReason
    {
        None = 0,
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Login")]
        InvalidLoginOrPassword = 1,
        EncryptionIsOff = 3,
        InvalidPublicKey = 4,
        AlreadyConnected = 5,
        MissingAuthorization = 6,
        LockedOut = 7,
        PasswordExpired = 8,
        ServiceRefused = 9,
        ServerMaintenance = 10,
        AdminRequest = 11,
        LoggedInElsewhere = 12,
        UnsupportedClientType = 13,
        ClientDeactivated = 14,
        /// <summary>
        /// Aliases share their value, so ToString on 5 may return AlreadyConnected or
        /// SessionLimitExceeded.
        /// </summary>
        Unknown = None,
        AuthenticationFailure = InvalidLoginOrPassword,
        /// <summary>
        /// InvalidMessage takes 2, the only gap among 0 to 14.
        /// </summary>
        InvalidMessage = 2,
        BadAuthenticationRequest = EncryptionIsOff,
        SessionLimitExceeded = AlreadyConnected,
        BadUser = MissingAuthorization,
        MaintenanceMode = ServerMaintenance,
        Admin = AdminRequest,
        SessionTerminatedByAdmin = AdminRequest,
        NonBroker = UnsupportedClientType,
        Disabled = ClientDeactivated,
        /// <summary>
        /// New codes continue from 15, so a further reason would need 18 or above.
        /// </summary>
        SessionExpired = 15,
        ServerShutdown = 16,
        BoardOutage = 17,
    }
}
