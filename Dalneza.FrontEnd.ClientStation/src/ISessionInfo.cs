using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Provides interface to session status and various URLs.
    /// </summary>
    public interface ISessionInfo
    {
        /// <summary>
        /// The connection client id.
        /// </summary>
        int ClientId { get; }
        /// <summary>
        /// The data-centre access group of the connection.
        /// </summary>
        int DcAccessGroupId { get; }
        /// <summary>
        /// The connection partner id.
        /// </summary>
        int PartnerId { get; }
        /// <summary>
        /// The connection session id.
        /// </summary>
        int SessionId { get; }
        /// <summary>
        /// The connection user id.
        /// </summary>
        int UserId { get; }
        /// <summary>
        /// The connection user login id.
        /// </summary>
        string UserLoginId { get; }
        /// <summary>
        /// The connection user authentication type, normal username/password or federated OpenAuth.
        /// </summary>
        AuthenticationTypes AuthenticationType { get; }
        /// <summary>
        /// Base url in https format for transferring files and doing desktop actions.
        /// </summary>
        string BaseUrl { get; }
        /// <summary>
        /// Base url in https format for transferring files and doing desktop actions, supporting TLS1.3 instances.
        /// </summary>
        string BaseUrlSecure { get; }
        /// <summary>
        /// Charts url in string format.
        /// </summary>
        string ChartServerUrl { get; }
        /// <summary>
        /// Update downloads url (not yet supported in webclient).
        /// </summary>
        string DownloadUrl { get; }
        /// <summary>
        /// Documentation url.
        /// </summary>
        string HelpUrl { get; }
        /// <summary>
        /// URL for My account page.
        /// </summary>
        string AccountBaseUrl { get; }
        /// <summary>
        /// News server url.
        /// </summary>
        string NewsServerUrl { get; }
        /// <summary>
        /// The partner virtual directory url.
        /// </summary>
        string PartnerDirectory { get; }
        /// <summary>
        /// The Price Alert service url.
        /// </summary>
        string PriceAlerterServerUrl { get; }
        /// <summary>
        /// The Research service url.
        /// </summary>
        string EquityResearchServerUrl { get; }
        /// <summary>
        /// Client Station display as, modifiable giving each instance with a different
        /// </summary>
        string ShowAs { get;  }

        /// <summary>
        /// The connection session id token.
        /// </summary>
        string GetSessionCookie();
    }
}
