/*
 * Reports a panel's minimum width, minimum height and minimum panel height.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public interface IMinSizePanel
	{
		int MinimumWidth { get; }
		int MinimumHeight { get; }
		int MinimumPanelHeight { get; }
	}
}
