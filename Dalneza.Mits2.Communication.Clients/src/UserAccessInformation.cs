/*
 * Holds a user's login-access settings, read once from an IDataRow into readonly fields. Each
 * column goes through DataHelper.SafeGetValue with a fallback value, and the old login date and
 * the IP number are normalised as they are read. AutoLogoutDisabledOnServer is derived from the
 * minimum and maximum minutes, and AutoLogoutCanBeOff depends on it. Default is a shared instance
 * with all fields at their type defaults.
 */
using System;
using System.Net;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    public sealed class UserAccessInformation
    {
        private readonly int _autoLogoutMinMinutes;
        private readonly int _autoLogoutMaxMinutes;
        private readonly int _autoLogoutDefaultMinutes;
        private readonly bool _autoLogoutCanBeOff;
        private readonly DateTime _lastLoginDate;
        private readonly IPAddress _lastLoginIpAddress;
        private readonly double _expireDays;
        private readonly bool _showLastLoginAttemptInformation;
        private readonly bool _lastLoginAttemptSuccessful;

        /// <summary>
        /// All fields keep their defaults: zeros, false, DateTime.MinValue and a null IP address,
        /// so AutoLogoutDisabledOnServer and AutoLogoutCanBeOff are true.
        /// </summary>
        public UserAccessInformation()
        {

        }

        public UserAccessInformation(IDataRow row)
        {
            _autoLogoutMinMinutes = DataHelper.SafeGetValue(row, "AutoLogoutMinMinutes", 0);
            _autoLogoutMaxMinutes = DataHelper.SafeGetValue(row, "AutoLogoutMaxMinutes", 0);
            _autoLogoutCanBeOff = DataHelper.SafeGetValue(row, "AutoLogoutCanBeOff", true);
            _autoLogoutDefaultMinutes = DataHelper.SafeGetValue(row, "AutoLogoutDefaultMinutes", 0);

            var tmpDt = DataHelper.SafeGetValue(row, "LastLoginDate", DateTime.MinValue);

            // Any date before 1980 becomes DateTime.MinValue; for example, a stored 1900-01-01
            // reads as MinValue.
            _lastLoginDate = tmpDt.Year < 1980 ? DateTime.MinValue : tmpDt;

            // The cast to uint makes a negative stored value wrap; for example, -1 becomes
            // 4294967295. Widening that to long keeps it non-negative for the IPAddress
            // constructor.
            var tmpIpL = (uint) DataHelper.SafeGetValue(row, "LastLoginIP", 0);

            _lastLoginIpAddress = new IPAddress((long) tmpIpL);
            _lastLoginAttemptSuccessful = DataHelper.SafeGetValue(row, "LastLoginAttemptSuccessful", false);

            _expireDays = Convert.ToDouble(DataHelper.SafeGetValue(row, "ExpireDays", 0.0));
            _showLastLoginAttemptInformation = DataHelper.SafeGetValue(row, "ShowLastLoginAttemptInformation", false);
        }

        public int AutoLogoutMinMinutes
        {
            get { return _autoLogoutMinMinutes; }
        }

        public int AutoLogoutMaxMinutes
        {
            get { return _autoLogoutMaxMinutes; }
        }

        public bool AutoLogoutCanBeOff
        {
            // Reports true whenever the server range is unusable, even if the row said the logout
            // cannot be turned off.
            get { return AutoLogoutDisabledOnServer || _autoLogoutCanBeOff; }
        }

        public int AutoLogoutDefaultMinutes
        {
            get { return _autoLogoutDefaultMinutes; }
        }

        public bool AutoLogoutDisabledOnServer
        {
            get
            {
                // Only a positive, ordered range enables it: min 5 and max 60 give false, while
                // min 0, max 0, or min 60 with max 5 give true.
                if (_autoLogoutMinMinutes > 0 && _autoLogoutMaxMinutes > 0 && _autoLogoutMinMinutes <= _autoLogoutMaxMinutes)
                    return false;

                return true;
            }
        }

        public DateTime LastLoginDate
        {
            get { return _lastLoginDate; }
        }

        public IPAddress LastLoginIpAddress
        {
            get { return _lastLoginIpAddress; }
        }

        public bool LastLoginAttemptSuccessful
        {
            get { return _lastLoginAttemptSuccessful; }
        }

        public double ExpireDays
        {
            get { return _expireDays; }
        }

        public bool ShowLastLoginAttemptInformation
        {
            get { return _showLastLoginAttemptInformation; }
        }

        /// <summary>
        /// Its fields are readonly, so this one shared instance cannot change after it is created.
        /// </summary>
        public static readonly UserAccessInformation Default = new UserAccessInformation();
    }
}
