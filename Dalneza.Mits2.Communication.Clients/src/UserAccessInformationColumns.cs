/*
 * Column names for user access information, held as constants: auto-logout limits in minutes,
 * last-login details and expiry days. LastLoginIpAddress is the only constant whose name differs
 * from its column string, LastLoginIP.
 */
namespace Dalneza.Mits2.Communication.Clients {
    internal static class UserAccessInformationColumns {
        public const string AutoLogoutMinMinutes = "AutoLogoutMinMinutes";
        public const string AutoLogoutMaxMinutes = "AutoLogoutMaxMinutes";
        public const string AutoLogoutCanBeOff = "AutoLogoutCanBeOff";
        public const string AutoLogoutDefaultMinutes = "AutoLogoutDefaultMinutes";
        public const string LastLoginDate = "LastLoginDate";
        public const string LastLoginIpAddress = "LastLoginIP";
        public const string LastLoginAttemptSuccessful = "LastLoginAttemptSuccessful";
        public const string ExpireDays = "ExpireDays";
        public const string ShowLastLoginAttemptInformation = "ShowLastLoginAttemptInformation";
    }
}
