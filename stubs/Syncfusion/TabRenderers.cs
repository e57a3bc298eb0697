// Stand-in for the Syncfusion library, written from the Shell's (TorlaRo) calls: the header styles a
// TabControlAdv's TabStyle names.

using System.Drawing;

namespace Syncfusion.Windows.Forms.Tools
{
	/// <summary>Draws the background and outline of one tab header.</summary>
	public abstract class TabRendererBase
	{
		internal abstract void DrawTab(Graphics g, Rectangle r, bool selected, bool hot);

		/// <summary>Room left free before a header's image and text.</summary>
		internal virtual int LeadingInset
		{
			get { return 0; }
		}
	}

	/// <summary>Flat headers: only the selected and the hot one are filled.</summary>
	public class TabRendererDockingWhidbey : TabRendererBase
	{
		internal override void DrawTab(Graphics g, Rectangle r, bool selected, bool hot)
		{
			if (selected || hot)
			{
				g.FillRectangle(selected ? SystemBrushes.Window : SystemBrushes.ControlLightLight, r);
				g.DrawLines(SystemPens.ControlDark, new[] { new Point(r.Left, r.Bottom), new Point(r.Left, r.Top), new Point(r.Right - 1, r.Top), new Point(r.Right - 1, r.Bottom) });
			}
		}
	}

	/// <summary>Filled headers with a slanted leading edge.</summary>
	public class OneNoteStyleRenderer : TabRendererBase
	{
		internal override int LeadingInset
		{
			get { return 8; }
		}

		internal override void DrawTab(Graphics g, Rectangle r, bool selected, bool hot)
		{
			var shape = new[] { new Point(r.Left, r.Bottom), new Point(r.Left + r.Height / 2, r.Top), new Point(r.Right - 2, r.Top), new Point(r.Right, r.Top + 2), new Point(r.Right, r.Bottom) };
			g.FillPolygon(selected ? SystemBrushes.Window : hot ? SystemBrushes.ControlLightLight : SystemBrushes.ControlLight, shape);
			g.DrawPolygon(SystemPens.ControlDark, shape);
		}
	}
}
