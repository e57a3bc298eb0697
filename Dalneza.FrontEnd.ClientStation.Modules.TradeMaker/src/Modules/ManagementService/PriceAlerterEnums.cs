namespace Dalneza.FrontEnd.ClientStation.Modules.ManagementService
{
	using System;
	using System.CodeDom.Compiler;
	using System.Xml.Serialization;
	

	/// <remarks/>
    [Flags]
    [XmlType(Namespace="http://Dalneza.PriceAlerter.ManagementService/")]
    [GeneratedCodeAttribute("System.Xml", "4.6.1590.0")]
    [Serializable()]
    public enum NotificationType
    {
        None=1,
        Popup=2,
        Mail=4
    }

	/// <remarks/>
	[XmlType(Namespace="http://Dalneza.PriceAlerter.ManagementService/")]
    [GeneratedCodeAttribute("System.Xml", "4.6.1590.0")]
    [SerializableAttribute()]
    public enum PriceAlerterSound
    {
        None,
        Asterisk,
        Beep,
        Exclamation,
        Hand,
        Question
    }

	/// <remarks/>
	[XmlType(Namespace="http://Dalneza.PriceAlerter.ManagementService/")]
    [GeneratedCodeAttribute("System.Xml", "4.6.1590.0")]
    [SerializableAttribute()]
    public enum AlertState
    {
        Disabled,
        Enabled,
        Suspended
    }
}
