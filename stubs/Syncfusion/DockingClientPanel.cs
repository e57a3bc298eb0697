// Stand-in for the Syncfusion library, written from the Shell's (TorlaRo) calls: the panel that fills
// the part of the host control that the docked windows leave free.

using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
	/// <summary>Client area of a docking host: fills what the docked windows leave.</summary>
	public class DockingClientPanel : Panel
	{
		public DockingClientPanel()
		{
			Dock = DockStyle.Fill;
		}
	}
}
