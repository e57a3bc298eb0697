namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Environment the client runs against; None is the default when nothing is set.
	/// </summary>
	public enum EnvironmentMode
	{
		None,

		Live,

		Simulation,

		Custom,

		// Further members the callers use.
		Server,
	}
}
