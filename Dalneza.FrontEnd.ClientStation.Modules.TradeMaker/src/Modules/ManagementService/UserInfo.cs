namespace Dalneza.FrontEnd.ClientStation.Modules.ManagementService
{
    using System;
    using System.Diagnostics;
    using System.Xml.Serialization;

    /// <summary>
    /// The user a call to the management service is made for; sent with every operation, in the
    /// service's XML namespace.
    /// </summary>
    [Serializable()]
    [XmlType(Namespace="http://Dalneza.PriceAlerter.ManagementService/")]
    [DebuggerDisplay("ClientId: {ClientId}; UserId: {UserId}; SessionId: {SessionId}")]
    public class UserInfo
    {
        public UserInfo()
        {
            SessionType = "CS2";
        }

        public string Version { get; set; }
        public int UserId { get; set; }
        public int ClientId { get; set; }
        public int SessionId { get; set; }
        public string SessionType { get; set; }
    }
}
