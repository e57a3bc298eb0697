using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	/// <summary>
	/// Special kind of status label for the Client Station
	/// </summary>
	public class ClientStationToolStripStatusLabel : ToolStripStatusLabel
	{
		private bool _isClientStationGradientLabel;

		/// <summary>
		/// Constructor
		/// </summary>
		public ClientStationToolStripStatusLabel()
		{
			InitializeComponent();
		}

		#region Public Properties

		/// <summary>
		/// Signals that the control should draw with a special gradient
		/// </summary>
		[Category("ClientStation")]
		[Browsable(true)]
		[EditorBrowsable]
		[Description("Signals that the control must draw in the special ClientStation way.")]
		[DefaultValue(false)]
		public bool IsClientStationGradientLabel
		{
			get
			{
				return _isClientStationGradientLabel;
			}
			set
			{
				if (_isClientStationGradientLabel != value)
				{
					_isClientStationGradientLabel = value;
					Invalidate();
				}
			}
		}

		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			var text = Text;
			var graphics = e.Graphics;
			var displayRectangle = ContentRectangle;

			// paint the background
			if (_isClientStationGradientLabel)
			{
				// create brush
				using (var brush = new LinearGradientBrush(displayRectangle, Color.Transparent, Color.FromArgb(224, BackColor), LinearGradientMode.Vertical))
				{
					// paint bevel
					graphics.FillRectangle(brush, displayRectangle);
				}
			}
			// measure text
			var textSize = TextRenderer.MeasureText(text, Font);

			// setup flags
			var flags = TextFormatFlags.SingleLine | TextFormatFlags.PreserveGraphicsClipping;
			switch (TextAlign)
			{
				case ContentAlignment.BottomCenter:
					flags |= TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
					break;
				case ContentAlignment.BottomLeft:
					flags |= TextFormatFlags.Bottom;
					break;
				case ContentAlignment.BottomRight:
					flags |= TextFormatFlags.Bottom | TextFormatFlags.Right;
					break;
				case ContentAlignment.MiddleCenter:
					flags |= TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
					break;
				case ContentAlignment.MiddleLeft:
					flags |= TextFormatFlags.VerticalCenter;
					break;
				case ContentAlignment.MiddleRight:
					flags |= TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
					break;
				case ContentAlignment.TopCenter:
					flags |= TextFormatFlags.HorizontalCenter;
					break;
				case ContentAlignment.TopLeft:
					flags |= TextFormatFlags.Default;
					break;
				case ContentAlignment.TopRight:
					flags |= TextFormatFlags.Right;
					break;
			}

			// In gradient mode TextAlign is ignored; the text is centred vertically and centred
			// horizontally only while it fits, so text that is too wide stays left-aligned.
			if (_isClientStationGradientLabel)
			{
				flags = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping;
				flags |= (textSize.Width >= displayRectangle.Width) ? 0 : TextFormatFlags.HorizontalCenter;
			}

			// draw text
			TextRenderer.DrawText(graphics, text, Font, displayRectangle, ForeColor, flags);

			// The base painting runs only when there is no text, so it never draws text over what
			// was drawn above.
			if (string.IsNullOrEmpty(text))
			{
				base.OnPaint(e);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
