// Stand-in for the Syncfusion library, written from the Shell's (TorlaRo) calls: the visual style a
// DockingManager is asked to draw in. The stand-in draws one plain style.

namespace Syncfusion.Windows.Forms
{
	/// <summary>Drawing style of the docking windows.</summary>
	public enum VisualStyle
	{
		Default
	}
}
