// Stand-in for the Syncfusion library, written from the Shell's (TorlaRo) calls: the frame around a
// docked control, with its caption bar and caption buttons.

using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
	/// <summary>Drag-docking data of a host. The stand-in has no drag docking (a caption double click floats or docks), so it only keeps the value.</summary>
	public class DragDockInfo
	{
		public int nPriority = 1;
	}

	/// <summary>Holds one docked control below its caption bar.</summary>
	public class DockHost : Panel
	{
		private readonly DockHostController _controller;
		private bool _hideCaption;

		internal readonly DockCaption Caption;

		internal DockHost(DockHostController controller)
		{
			_controller = controller;
			DragDockInfo = new DragDockInfo();
			Padding = new Padding(1);
			Caption = new DockCaption(controller);
			var control = controller.Control;
			control.Dock = DockStyle.Fill;
			Controls.Add(control);
			Controls.Add(Caption);
			control.Visible = true;
			Enter += (s, e) => controller.Manager.SetActive(controller.Control);
			Leave += (s, e) => controller.Manager.HidePopup(controller);
		}

		public DockStateControllerBase InternalController
		{
			get { return _controller; }
		}

		public DragDockInfo DragDockInfo { get; private set; }

		internal bool HideCaption
		{
			get { return _hideCaption; }
			set { _hideCaption = value; Caption.Visible = !value; }
		}

		public DockHostController GetController()
		{
			return _controller;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			using (var pen = new Pen(_controller.Manager.BorderColor))
			{
				e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
			}
		}
	}

	/// <summary>
	/// Caption bar: icon, label and buttons. A click activates the control, a right click or the menu
	/// button raises DockContextMenu, a double click floats or docks it.
	/// </summary>
	internal class DockCaption : Control
	{
		private readonly DockHostController _controller;
		private readonly ToolTip _toolTip = new ToolTip();
		private CaptionButton _pressed;
		private CaptionButton _hovered;

		internal DockCaption(DockHostController controller)
		{
			_controller = controller;
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			Dock = DockStyle.Top;
			Height = System.Math.Max(18, Manager.ActiveCaptionFont.Height + 6);
		}

		private DockingManager Manager
		{
			get { return _controller.Manager; }
		}

		// The buttons shown, right to left: close, pin, menu, then the control's own ones.
		private List<KeyValuePair<CaptionButton, Rectangle>> Buttons()
		{
			var shown = new List<CaptionButton>();
			foreach (var button in Manager.CaptionButtons)
			{
				if ((button.Type == CaptionButtonType.Close && _controller.CloseButtonVisible)
					|| (button.Type == CaptionButtonType.Pin && _controller.AutoHideButtonVisible && !_controller.Floating)
					|| button.Type == CaptionButtonType.Menu)
				{
					shown.Add(button);
				}
			}
			shown.AddRange(_controller.CustomButtons);
			int size = Height - 4;
			return shown.Select((b, i) => new KeyValuePair<CaptionButton, Rectangle>(b, new Rectangle(Width - (i + 1) * (size + 1) - 1, 2, size, size))).ToList();
		}

		private CaptionButton ButtonAt(Point point)
		{
			return Buttons().Where(b => b.Value.Contains(point)).Select(b => b.Key).FirstOrDefault();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			var g = e.Graphics;
			bool active = Manager.ActiveControl == _controller.Control;
			g.FillRectangle(active ? SystemBrushes.ActiveCaption : SystemBrushes.InactiveCaption, ClientRectangle);
			var textColor = active ? SystemColors.ActiveCaptionText : SystemColors.InactiveCaptionText;
			int x = 3;
			var images = Manager.ImageList;
			if (images != null && _controller.IconIndex >= 0 && _controller.IconIndex < images.Images.Count)
			{
				int size = Height - 4;
				g.DrawImage(images.Images[_controller.IconIndex], x, 2, size, size);
				x += size + 3;
			}
			var buttons = Buttons();
			int right = buttons.Count > 0 ? buttons.Last().Value.Left : Width;
			TextRenderer.DrawText(g, _controller.Label, active ? Manager.ActiveCaptionFont : Manager.InActiveCaptionFont, new Rectangle(x, 0, right - x, Height), textColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
			using (var pen = new Pen(textColor))
			{
				foreach (var button in buttons)
				{
					DrawButton(g, pen, button.Key, button.Value);
				}
			}
		}

		private void DrawButton(Graphics g, Pen pen, CaptionButton button, Rectangle r)
		{
			var c = new Point(r.Left + r.Width / 2, r.Top + r.Height / 2);
			switch (button.Type)
			{
				case CaptionButtonType.Close:
					g.DrawLine(pen, c.X - 4, c.Y - 4, c.X + 4, c.Y + 4);
					g.DrawLine(pen, c.X - 4, c.Y + 4, c.X + 4, c.Y - 4);
					break;
				case CaptionButtonType.Pin:
					if (_controller.AutoHide)
					{
						g.DrawRectangle(pen, c.X - 1, c.Y - 3, 5, 6);
						g.DrawLine(pen, c.X - 5, c.Y, c.X - 1, c.Y);
					}
					else
					{
						g.DrawRectangle(pen, c.X - 3, c.Y - 5, 6, 5);
						g.DrawLine(pen, c.X, c.Y, c.X, c.Y + 5);
					}
					break;
				case CaptionButtonType.Menu:
					g.FillPolygon(pen.Brush, new[] { new Point(c.X - 4, c.Y - 2), new Point(c.X + 4, c.Y - 2), new Point(c.X, c.Y + 3) });
					break;
				default:
					var images = Manager.ImageList;
					if (images != null && button.ImageIndex >= 0 && button.ImageIndex < images.Images.Count)
					{
						using (var image = new Bitmap(images.Images[button.ImageIndex]))
						{
							if (button.TransparentImageColor.A != 0)
							{
								image.MakeTransparent(button.TransparentImageColor);
							}
							g.DrawImage(image, r);
						}
					}
					break;
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Manager.ActivateControl(_controller.Control);
			_pressed = e.Button == MouseButtons.Left ? ButtonAt(e.Location) : null;
			if (e.Button == MouseButtons.Right)
			{
				Manager.ShowContextMenu(_controller);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			var button = _pressed;
			_pressed = null;
			if (button != null && button == ButtonAt(e.Location))
			{
				Manager.PressCaptionButton(_controller, button);
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			if (e.Button == MouseButtons.Left && ButtonAt(e.Location) == null)
			{
				Manager.ToggleFloating(_controller);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			var button = ButtonAt(e.Location);
			if (button != _hovered)
			{
				_hovered = button;
				_toolTip.SetToolTip(this, button != null ? button.ToolTip : null);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_toolTip.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
