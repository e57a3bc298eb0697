namespace Dalneza.FrontEnd.ClientStation.Modules.ManagementService
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    /// <summary>
    /// The user's TradeMaker settings kept by the management service: whether trade ideas are also
    /// sent by e-mail, and to which address.
    /// </summary>
    [GeneratedCodeAttribute("System.Xml", "4.6.1590.0")]
    [Serializable()]
    [XmlType(Namespace="http://Dalneza.PriceAlerter.ManagementService/")]
    public class UserSettingsTM
    {
        /// <remarks/>
        public string Email { get; set; }

        /// <remarks/>
        public bool TMEmail { get; set; }

        /// <remarks/>
        public int UserId { get; set; }

        /// <remarks/>
        public bool IsEmailValid { get; set; }
    }
}
