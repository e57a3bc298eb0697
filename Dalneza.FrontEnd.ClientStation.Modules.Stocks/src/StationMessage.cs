namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary>
	/// Icons of the messages a module shows in the Shell's message bar; the values are the icon
	/// ids ModulePlugIn.ShellShowMessage takes.
	/// </summary>
	internal enum StationMessage
	{
		Error = 304,
		Warning = 305,
		Info = 306
	}
}
