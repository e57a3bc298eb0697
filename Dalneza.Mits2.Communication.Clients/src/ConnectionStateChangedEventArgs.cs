/*
 * Event data reporting two login flags, one named standard and one general, captured in the
 * constructor and exposed read-only.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    [Serializable]
    public class ConnectionStateChangedEventArgs : EventArgs
    {
        private readonly bool _isLoggedInStandard;
        private readonly bool _isLoggedIn;

        /// <summary>
        /// The flags are stored separately, so any combination of true and false can be reported.
        /// </summary>
        public ConnectionStateChangedEventArgs(bool isLoggedInStandard, bool isLoggedIn)
        {
            _isLoggedInStandard = isLoggedInStandard;
            _isLoggedIn = isLoggedIn;
        }

        public bool IsLoggedInStandard
        {
            get { return _isLoggedInStandard; }
        }
        public bool IsLoggedIn
        {
            get { return _isLoggedIn; }
        }
    }
}
