namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary>
	/// The icon ids a module's info bar message is shown with (IModuleHost.ShowMessage); None
	/// shows no icon, and with an empty text clears the bar.
	/// </summary>
	internal enum ToolStripMessages
	{
		None = 0,
		Error = StatusIcon.Error,
		Warning = StatusIcon.Warning,
		Info = StatusIcon.Information
	}
}
