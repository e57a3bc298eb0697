using System;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// The mode the server grants at login; it travels as the first byte of LoginAccept2.
    /// Names used by the shell for the same mode are aliases with the same value.
    /// </summary>
    [Serializable]
    public enum LoginMode : byte
    {
        NotLoggedIn = 0,
        Disconnected = NotLoggedIn,
        /// <summary>Full access.</summary>
        RegularMode = 1,
        Normal = RegularMode,
        StandardLogin = RegularMode,
        /// <summary>Restricted read only.</summary>
        ReadOnly2Mode = 2,
        ReadOnlyLogin = ReadOnly2Mode,
        OnlyPasswordMode = 3,
        FallBackLogon = OnlyPasswordMode,
        /// <summary>Key management only: no key pair registered, a new one is generated.</summary>
        KeyManagber = 4,
        IntegratedLogin = KeyManagber,
        KeyMaintenanceSessionKeyMissing = KeyManagber,
        /// <summary>Key management only: the key pair is loaded (imported) again.</summary>
        KeyUploadManager = 5,
        RecoveryLogin = KeyUploadManager,
        KeyMaintenanceInvalidSessionKey = KeyUploadManager,
        /// <summary>Key management only: the server holds no key for this user.</summary>
        KeyUploadManagerBp = 6,
        KeyMaintenanceNoSessionKeyOnServer = KeyUploadManagerBp,
        AccountManagerMode = 7,
        PasswordAndAccountManagerMode = 8,
        ViewOnlyMode = 9,
        OnlyPassword2Mode = 10,
        SecondaryLogin = OnlyPassword2Mode,
        ForceLogon = 11,
        TrialExpired = 12,
        AccountCreated = 13,
        SingleSignOn = 14,
        FederatedLogin = SingleSignOn,
        AccountVerificationRequired = 15,
        DemoLogin = 16,
    }
}
