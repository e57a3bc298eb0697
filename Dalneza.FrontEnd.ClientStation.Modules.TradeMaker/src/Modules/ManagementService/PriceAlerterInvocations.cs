namespace Dalneza.FrontEnd.ClientStation.Modules.ManagementService
{
	using System.CodeDom.Compiler;
	using System.Web.Services;
	using System.Web.Services.Protocols;
	using System.Xml.Serialization;
	

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
	public delegate void PingCompletedEventHandler(object sender, PingCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
	public delegate void AddAlertDefinitionCompletedEventHandler(object sender, AddAlertDefinitionCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
	public delegate void DeleteAlertDefinitionCompletedEventHandler(object sender, DeleteAlertDefinitionCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
	public delegate void DeleteAlertDefinitionBulkCompletedEventHandler(object sender, DeleteAlertDefinitionBulkCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
	public delegate void GetUserAlertDefinitionsCompletedEventHandler(object sender, GetUserAlertDefinitionsCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
	public delegate void GetAlertDefinitionByIDCompletedEventHandler(object sender, GetAlertDefinitionByIDCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
	public delegate void UpdateAlertDefinitionCompletedEventHandler(object sender, UpdateAlertDefinitionCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
	public delegate void SetAlertDefinitionIsRecurringCompletedEventHandler(object sender, SetAlertDefinitionIsRecurringCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
	public delegate void EnableAlertDefinitionCompletedEventHandler(object sender, EnableAlertDefinitionCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
	public delegate void UpdateUserSettingsCompletedEventHandler(object sender, UpdateUserSettingsCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
	public delegate void GetUserSettingsCompletedEventHandler(object sender, GetUserSettingsCompletedEventArgs e);

    /// <remarks/>
    [GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    public delegate void UpdateUserSettingsTMCompletedEventHandler(object sender, UpdateUserSettingsTMCompletedEventArgs e);

    /// <remarks/>
    [GeneratedCodeAttribute("System.Web.Services", "4.6.1590.0")]
    public delegate void GetUserSettingsTMCompletedEventHandler(object sender, GetUserSettingsTMCompletedEventArgs e);
}
