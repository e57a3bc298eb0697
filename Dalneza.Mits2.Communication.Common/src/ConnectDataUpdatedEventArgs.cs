using System;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Additional information about IdP Base Url has been found for SSO login.
    /// </summary>
    [Serializable]
    public class ConnectDataUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// The URL is kept as an unparsed string; null or empty is accepted.
        /// </summary>
        public ConnectDataUpdatedEventArgs(string idpBaseUrl)
        {
            IdpBaseUrl = idpBaseUrl;
        }

        public string IdpBaseUrl { get; private set; }
    }
}
