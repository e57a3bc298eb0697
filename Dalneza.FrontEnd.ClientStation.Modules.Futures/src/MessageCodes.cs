namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary>
	/// Icon ids of the Shell's message bar (ModulePlugIn.ShellShowMessage) for the messages the
	/// module shows.
	/// </summary>
	internal static class MessageCodes
	{
		public const int Error = 304;
		public const int Warning = 305;
	}
}
