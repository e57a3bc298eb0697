// Stand-in for the Syncfusion library, written from the Shell's (TorlaRo) calls: the strip at an edge
// of the host control that holds the tabs of auto-hidden windows.

using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
	/// <summary>Edge strip with a tab per auto-hidden control; clicking a tab slides the control out or in.</summary>
	internal class AutoHideBar : Control
	{
		private const int Thickness = 22;

		private readonly DockingManager _manager;

		internal readonly List<DockHostController> Hosts = new List<DockHostController>();

		internal AutoHideBar(DockingManager manager, DockingStyle side)
		{
			_manager = manager;
			Side = side;
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			Dock = DockStateControllerBase.ToDockStyle(side);
			Width = Height = Thickness;
			Visible = false;
		}

		internal DockingStyle Side { get; private set; }

		private bool Vertical
		{
			get { return Side == DockingStyle.Left || Side == DockingStyle.Right; }
		}

		internal void UpdateBar()
		{
			Visible = Hosts.Any(h => h.Visible);
			Invalidate();
		}

		private List<KeyValuePair<DockHostController, Rectangle>> Tabs()
		{
			var tabs = new List<KeyValuePair<DockHostController, Rectangle>>();
			int at = 2;
			foreach (var host in Hosts.Where(h => h.Visible))
			{
				int length = TextRenderer.MeasureText(host.Label, Font).Width + 12;
				tabs.Add(new KeyValuePair<DockHostController, Rectangle>(host, Vertical ? new Rectangle(1, at, Thickness - 2, length) : new Rectangle(at, 1, length, Thickness - 2)));
				at += length + 2;
			}
			return tabs;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, FormatFlags = Vertical ? StringFormatFlags.DirectionVertical : 0 })
			using (var brush = new SolidBrush(ForeColor))
			{
				foreach (var tab in Tabs())
				{
					e.Graphics.FillRectangle(SystemBrushes.ControlLight, tab.Value);
					e.Graphics.DrawRectangle(SystemPens.ControlDark, tab.Value);
					e.Graphics.DrawString(tab.Key.Label, Font, brush, tab.Value, format);
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			var host = Tabs().Where(t => t.Value.Contains(e.Location)).Select(t => t.Key).FirstOrDefault();
			if (host != null)
			{
				_manager.TogglePopup(host);
			}
		}
	}
}
