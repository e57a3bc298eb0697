using DravaRia.Control.Providers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Components
{
	/// <summary>
	/// The client's icons for the chart: it draws with the library's own.
	/// </summary>
	internal class CSIconsProvider : IIconsProvider
	{
	}
}
