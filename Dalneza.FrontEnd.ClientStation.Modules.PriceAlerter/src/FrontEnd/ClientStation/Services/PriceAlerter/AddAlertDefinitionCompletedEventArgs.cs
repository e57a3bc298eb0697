using System;
using System.Xml.Serialization;

namespace Dalneza.FrontEnd.ClientStation.Services.PriceAlerter
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    public delegate void AddAlertDefinitionCompletedEventHandler(object sender, AddAlertDefinitionCompletedEventArgs e);
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Dalneza.PriceAlerter.ManagementService/")]
    public enum AlertState {

        /// <remarks/>
        Disabled,

        /// <remarks/>
        Enabled,

        /// <remarks/>
        Suspended,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    public delegate void DeleteAlertDefinitionBulkCompletedEventHandler(object sender, DeleteAlertDefinitionBulkCompletedEventArgs e);
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    public delegate void DeleteAlertDefinitionCompletedEventHandler(object sender, DeleteAlertDefinitionCompletedEventArgs e);
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    public delegate void EnableAlertDefinitionCompletedEventHandler(object sender, EnableAlertDefinitionCompletedEventArgs e);
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    public delegate void GetAlertDefinitionByIDCompletedEventHandler(object sender, GetAlertDefinitionByIDCompletedEventArgs e);
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    public delegate void GetUserAlertDefinitionsCompletedEventHandler(object sender, GetUserAlertDefinitionsCompletedEventArgs e);
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    public delegate void GetUserSettingsCompletedEventHandler(object sender, GetUserSettingsCompletedEventArgs e);
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    public delegate void GetUserSettingsTMCompletedEventHandler(object sender, GetUserSettingsTMCompletedEventArgs e);
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Dalneza.PriceAlerter.ManagementService/")]
    [System.FlagsAttribute()]
    public enum NotificationType {

        /// <remarks/>
        None = 1,

        /// <remarks/>
        Popup = 2,

        /// <remarks/>
        Mail = 4,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    public delegate void PingCompletedEventHandler(object sender, PingCompletedEventArgs e);
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Dalneza.PriceAlerter.ManagementService/")]
    public enum PriceAlerterSound {

        /// <remarks/>
        None,

        /// <remarks/>
        Asterisk,

        /// <remarks/>
        Beep,

        /// <remarks/>
        Exclamation,

        /// <remarks/>
        Hand,

        /// <remarks/>
        Question,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    public delegate void SetAlertDefinitionIsRecurringCompletedEventHandler(object sender, SetAlertDefinitionIsRecurringCompletedEventArgs e);
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    public delegate void UpdateAlertDefinitionCompletedEventHandler(object sender, UpdateAlertDefinitionCompletedEventArgs e);
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    public delegate void UpdateUserSettingsCompletedEventHandler(object sender, UpdateUserSettingsCompletedEventArgs e);
 
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    public delegate void UpdateUserSettingsTMCompletedEventHandler(object sender, UpdateUserSettingsTMCompletedEventArgs e);
}
