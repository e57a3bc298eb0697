using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	/// <summary>
	/// Represents the state of a <see cref="LinkIndicator"/>.
	/// </summary>
	public enum LinkIndicatorState
	{
		/// <summary>
		/// The link is fully operational
		/// </summary>
		Linked,

		/// <summary>
		/// The link is broken.
		/// </summary>
		LinkBroken,

		// Names the order forms use.
		Normal = Linked, Connect = Linked, LinkEstablished = Linked,
		UnLinked = LinkBroken, Disconnect = LinkBroken, NoLink = LinkBroken, Locked = LinkBroken, Pressed = LinkBroken
	}

	/// <summary>
	/// Displays a link indicator that resembles a chain link (either unbroken or broken).
	/// </summary>
	[DefaultEvent("Click")]
	public class LinkIndicator : System.Windows.Forms.Control
	{
		#region constants

		/// <summary>
		/// Margin around the link shape.
		/// </summary>
		private const int FocusMargin = 0;

		#endregion
		#region fields

		/// <summary>
		/// True while the mouse is over the control. The link is then drawn in the HotTrack colour,
		/// even when broken.
		/// </summary>
		private bool _hotTrack;
		private LinkIndicatorState _state;
		/// <summary>
		/// Applies only to the broken state and only when not hot-tracked.
		/// </summary>
		private Color _brokenLinkColor;
		/// <summary>
		/// False: the vertical stroke is near the right edge and the shape opens to the left. True:
		/// the stroke is near the left edge and the shape opens to the right.
		/// </summary>
		private bool _mirrored;

		#endregion

		#region ctor/dtor

		/// <summary>
		/// Initializes a new instance of the <see cref="LinkIndicator"/> class.
		/// </summary>
		public LinkIndicator()
		{
			InitializeComponent();

			// ResizeRedraw is needed because every point is computed from the current size.
			SetStyle(ControlStyles.ContainerControl | ControlStyles.UserPaint |
				ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
			// Turned off so a quick second click is not treated as a DoubleClick; the control is
			// used through Click.
			SetStyle(ControlStyles.StandardDoubleClick, false);
			_brokenLinkColor = SystemColors.ControlDarkDark;
			_state = LinkIndicatorState.Linked;
			// Matches the DefaultValue given on the Cursor property.
			Cursor = Cursors.Hand;
			_mirrored = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region properties

		/// <summary>
		/// Gets or sets a value indicating whether the link is broken or normal.
		/// </summary>
		/// <value>The state.</value>
		[Browsable(true), Category("Appearance"), DefaultValue(LinkIndicatorState.Linked)]
		public LinkIndicatorState State
		{
			get
			{
				return _state;
			}
			set
			{
				if (_state != value)
				{
					_state = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets the color that is used to display the broken link.
		/// </summary>
		/// <value>The color of the broken link.</value>
		[Browsable(true), Category("Appearance"),
		DefaultValue(typeof(Color), "ControlDarkDark")]
		public Color BrokenLinkColor
		{
			get
			{
				return _brokenLinkColor;
			}
			set
			{
				if (_brokenLinkColor != value)
				{
					_brokenLinkColor = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to draw the link mirrored -
		/// - that is switch it horizontally.
		/// </summary>
		/// <value><c>true</c> if mirrored; otherwise, <c>false</c>.</value>
		[Browsable(true), Category("Appearance"), DefaultValue(false)]
		public bool Mirrored
		{
			get
			{
				return _mirrored;
			}
			set
			{
				if (_mirrored != value)
				{
					_mirrored = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets the value to represent the cursor.
		/// </summary>
		/// <value></value>
		[DefaultValue(typeof(Cursor), "Hand")]
		public override Cursor Cursor
		{
			get
			{
				return base.Cursor;
			}
			set
			{
				base.Cursor = value;
			}
		}

		/// <summary>
		/// Gets or sets the background image displayed in the control.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// An <see cref="T:System.Drawing.Image"/> that represents the image to display in the background of the control.
		/// </returns>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Image BackgroundImage
		{
			get
			{
				return base.BackgroundImage;
			}
			set
			{
				base.BackgroundImage = value;
			}
		}

		/// <summary>
		/// Gets or sets the text associated with this control.
		/// </summary>
		/// <value></value>
		/// <returns>The text associated with this control.</returns>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
			}
		}

		#endregion
		#region IIs

		/// <summary>
		/// Gets the linked link shape.
		/// </summary>
		/// <returns>Link shape.</returns>
		private Point[] GetLinked()
		{
			Point[] points = new Point[4];
			// Distance of the vertical stroke from the edge, capped at half the width. Width 4
			// gives b = 2; width 20 gives b = 3, with the stroke at x = 17.
			int b = 3;
			// Keeps the horizontal strokes 1 pixel inside the top and bottom so the 2 px pen is
			// not clipped.
			int padding = FocusMargin + 1;
			if (Width < 2 * 3)
			{
				b = Width / 2;
			}
			if (Mirrored)
			{
				points[0] = new Point(ClientRectangle.Right, ClientRectangle.Top + padding);
				points[1] = new Point(b, ClientRectangle.Top + padding);
				points[2] = new Point(b, ClientRectangle.Bottom - padding);
				points[3] = new Point(ClientRectangle.Right, ClientRectangle.Bottom - padding);
			}
			else
			{
				points[0] = new Point(ClientRectangle.Left, ClientRectangle.Top + padding);
				points[1] = new Point(Width - b, ClientRectangle.Top + padding);
				points[2] = new Point(Width - b, ClientRectangle.Bottom - padding);
				points[3] = new Point(ClientRectangle.Left, ClientRectangle.Bottom - padding);
			}
			return points;
		}

		/// <summary>
		/// Gets the broken link shape.
		/// </summary>
		/// <param name="part">The part.</param>
		/// <returns>Link shape.</returns>
		private Point[] GetBroken(BrokenPart part)
		{
			Point[] linkPointsFirstPart = new Point[4];
			Point[] linkPointsLastPart = new Point[4];
			int b = 3;
			int padding = FocusMargin + 1;
			if (Width < 2 * 3)
			{
				b = Width / 2;
			}
			if (Mirrored)
			{
				linkPointsFirstPart[0] = new Point(ClientRectangle.Right, ClientRectangle.Top + padding);
				linkPointsFirstPart[1] = new Point(b, ClientRectangle.Top + padding);
				// The first part ends in a short diagonal just above the middle; the second part
				// starts just below it, leaving the gap that shows the break.
				linkPointsFirstPart[2] = new Point(b, ClientRectangle.Height / 2 - b - padding);
				linkPointsFirstPart[3] = new Point(0, ClientRectangle.Height / 2 - padding);

				linkPointsLastPart[0] = new Point(2 * b, ClientRectangle.Height / 2 + padding);
				linkPointsLastPart[1] = new Point(b, ClientRectangle.Height / 2 + b + padding);
				linkPointsLastPart[2] = new Point(b, ClientRectangle.Bottom - padding);
				linkPointsLastPart[3] = new Point(ClientRectangle.Right, ClientRectangle.Bottom - padding);
			}
			else
			{
				// For width 20 and height 20 (b = 3, padding 1), the first part runs (0,1) →
				// (17,1) → (17,6) → (20,9). The last part runs (14,11) → (17,14) → (17,19) →
				// (0,19).
				linkPointsFirstPart[0] = new Point(ClientRectangle.Left, ClientRectangle.Top + padding);
				linkPointsFirstPart[1] = new Point(Width - b, ClientRectangle.Top + padding);
				linkPointsFirstPart[2] = new Point(Width - b, ClientRectangle.Height / 2 - b - padding);
				linkPointsFirstPart[3] = new Point(Width, ClientRectangle.Height / 2 - padding);

				linkPointsLastPart[0] = new Point(Width - 2 * b, ClientRectangle.Height / 2 + padding);
				linkPointsLastPart[1] = new Point(Width - b, ClientRectangle.Height / 2 + b + padding);
				linkPointsLastPart[2] = new Point(Width - b, ClientRectangle.Bottom - padding);
				linkPointsLastPart[3] = new Point(ClientRectangle.Left, ClientRectangle.Bottom - padding);
			}

			// Both parts are computed on every call; only the requested one is returned.
			if (part == BrokenPart.First)
				return linkPointsFirstPart;
			return linkPointsLastPart;
		}

		#endregion

		#region draw methods

		private void DrawLinkLinked(Graphics gr, Color color, Point[] points)
		{
			// The same points are passed twice, but with broken false only the first array is
			// drawn.
			DrawLinkLinkedOrBroken(gr, color, points, points, false);
		}

		private void DrawLinkBroken(Graphics gr, Color color, Point[] firstPoints, Point[] lastPoints)
		{
			DrawLinkLinkedOrBroken(gr, color, firstPoints, lastPoints, true);
		}

		private void DrawLinkLinkedOrBroken(Graphics gr, Color color, Point[] firstPoints, Point[] lastPoints, bool broken)
		{
			// Pen width in pixels; the 1 pixel padding in the shape methods allows for it.
			float height = 2.0f;
			// Draw the link shape
			using (Pen pen = new Pen(color, height))
			{
				// Draw the broken link shape
				if (broken && !_hotTrack)
				{
					pen.Color = _brokenLinkColor;
				}
				gr.DrawLines(pen, firstPoints);
				if (broken)
				{
					gr.DrawLines(pen, lastPoints);
				}
			}

			// Draw focus rectangle
			if (Focused && ShowFocusCues)
			{
				// FocusMargin is 0, so the focus cue covers the whole client area.
				Rectangle r = new Rectangle(ClientRectangle.X, ClientRectangle.Y,
					ClientRectangle.Width, ClientRectangle.Height);
				ControlPaint.DrawFocusRectangle(gr, r);
			}
		}

		#endregion
		#region overrides

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.Paint"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs"/> that contains the event data.</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			// When disabled, only the base painting happens and no link is drawn.
			base.OnPaint(e);
			// Draw only when enabled
			if (Enabled)
			{
				// Define the link color
				Graphics g = e.Graphics;
				Color linkColor = ForeColor;
				// Check the hottrack flag
				if (_hotTrack)
				{
					linkColor = SystemColors.HotTrack;
				}
				// Draw the link
				switch (_state)
				{
					case LinkIndicatorState.Linked:
						DrawLinkLinked(g, linkColor, GetLinked());
						break;
					case LinkIndicatorState.LinkBroken:
						DrawLinkBroken(g, linkColor, GetBroken(BrokenPart.First), GetBroken(BrokenPart.Last));
						break;
				}
			}
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.MouseDown"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Focus
			if (!Focused)
				Focus();
			// Focus is taken before the base call, so MouseDown handlers already see the control
			// focused.
			base.OnMouseDown(e);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.MouseEnter"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			_hotTrack = true;
			// Repaint so the HotTrack colour appears at once.
			Invalidate();
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.MouseLeave"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			_hotTrack = false;
			Invalidate();
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.GotFocus"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.LostFocus"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.KeyDown"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.KeyEventArgs"/> that contains the event data.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			// Space and Return raise Click on key-down here, while InfoBar reacts on key-up.
			if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Return)
			{
				e.Handled = true;
				OnClick(EventArgs.Empty);
			}
		}

		#endregion
		#region auto-generated code

		private enum BrokenPart
		{
			First,
			Last
		}

		private System.ComponentModel.Container components;

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
