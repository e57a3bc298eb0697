namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Icon kinds for application files.
	/// </summary>
	public enum ApplicationFileIcon
	{
		Default,
		Workspace,
		WorkspaceTemplate,

		// Further members the callers use.
		ApplicationTemplate = WorkspaceTemplate,
	}
}
