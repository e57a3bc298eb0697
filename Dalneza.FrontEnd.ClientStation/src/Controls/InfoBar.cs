using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	/// <summary>
	/// An info bar similar to the one in MS Outlook.
	/// </summary>
	[DefaultEvent("MessageConfirmed")]
	public class InfoBar : UserControl
	{
		#region constants

		/// <summary>
		/// Inset of the focus rectangle from the left, top and bottom edges. It is also the extra
		/// height added on each side when the message is taller than the default height.
		/// </summary>
		private const int FocusMargin = 2;

		/// <summary>
		/// Gap before the text. It is also subtracted from the text width and from the focus
		/// rectangle width.
		/// </summary>
		private const int TextMargin = 2;

		/// <summary>
		/// The icon is drawn this far from the top-left corner, and the text starts this far past
		/// the icon's right edge.
		/// </summary>
		private const int ImageMargin = 4;

		/// <summary>
		/// Each timer tick toggles the colours, and the tick that reaches this count stops the
		/// timer. Ticks 1 to 9 alternate highlight and normal, so 10 ticks at 500 ms give five
		/// highlight phases in about 5 seconds.
		/// </summary>
		private const int TimesToFlash = 10;

		private const int FlashInterval = 500;

		#endregion
		#region fields

		/// <summary>
		/// -1 means no icon. Any index outside the image list is treated the same way when
		/// painting.
		/// </summary>
		private int _imageIndex = -1;
		/// <summary>
		/// Color.Empty suppresses the border entirely.
		/// </summary>
		private System.Drawing.Color _borderColor = SystemColors.ControlDark;

		/// <summary>
		/// Counts ticks since the last Flash call, which resets it to zero.
		/// </summary>
		private int _flashCount;

		private ImageList _imageList;
		/// <summary>
		/// The painted text: the first line of Text, with an ellipsis when there is more, and empty
		/// when Text is null. The full text goes only to the tooltip.
		/// </summary>
		private string _message;
		private string _text = string.Empty; // Mono cannot create a window whose text is null.
		/// <summary>
		/// Colours restored after hover and flashing. Only the BackColor and ForeColor setters
		/// change them; hover and flash write the base properties directly so these stay intact.
		/// </summary>
		private Color _normalBackColor;
		private Color _normalForeColor;

		#endregion

		#region ctor/dtor

		/// <summary>
		/// Initializes a new instance of the <see cref="InfoBar"/> class.
		/// </summary>
		public InfoBar()
		{
			components = null;
			InitializeComponent();

			// Force double buffering since the label control on top is
			// partially transparent and thus causes flicker.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
				ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer, true);

			// Initialize normal colors
			_normalBackColor = BackColor;
			_normalForeColor = ForeColor;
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
		/// Gets or sets the text associated with this control.
		/// </summary>
		/// <value></value>
		/// <returns>The text associated with this control.</returns>
		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always), Category("Appearance"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		override public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				// Skipping unchanged values avoids re-measuring the height and repainting.
				if (_text != value)
				{
					_text = value;
					UIHelper.SetToolTip(toolTip, this, _text);

					// Set message property
					if (_text == null)
						_message = "";
					else
					{
						// Whenever FirstLine yields something other than the whole text, a space
						// and an ellipsis mark that the rest is only in the tooltip.
						_message = _text.FirstLine();
						if (_message != _text)
							_message += " " + '\u2026';
					}
					// A long first line can wrap, so the height is recomputed for every new
					// message.
					AdjustControlHeight();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets the image list from which to draw the icon.
		/// </summary>
		/// <value>The image list.</value>
		[Browsable(true), Category("Appearance"), DefaultValue(null)]
		public ImageList ImageList
		{
			get
			{
				return _imageList;
			}
			set
			{
				_imageList = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the icon's image index.
		/// </summary>
		/// <value>The image index.</value>
		[Browsable(true), Category("Appearance"), DefaultValue(-1),
		TypeConverter(typeof(ImageIndexConverter)),
		Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
		public int ImageIndex
		{
			get
			{
				return _imageIndex;
			}
			set
			{
				_imageIndex = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the color used to draw a border around the control.
		/// </summary>
		/// <value>The color of the border.</value>
		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always),
		DefaultValue(typeof(Color), "ControlDark"), Category("Appearance")]
		public Color BorderColor
		{
			get
			{
				return _borderColor;
			}
			set
			{
				_borderColor = value;
				Invalidate();
			}
		}


		/// <summary>
		/// Gets or sets the background color for the control.
		/// </summary>
		/// <value></value>
		/// <returns>The background color of the control.</returns>
		/// <exception cref="T:System.ArgumentException">The value of the <see cref="P:System.Windows.Forms.Control.BackColor"/> property is <see cref="F:System.Drawing.Color.Transparent"/>, which is not a valid value.</exception>
		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always),
		DefaultValue(typeof(Color), "Info")]
		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				// Both are written so the colour restored after hover or flashing follows the
				// designer or caller value.
				base.BackColor = _normalBackColor = value;
			}
		}

		/// <summary>
		/// Gets or sets the foreground color of the control.
		/// </summary>
		/// <value></value>
		/// <returns>The foreground <see cref="T:System.Drawing.Color"/> of the control.</returns>
		/// <exception cref="T:System.ArgumentException">The value of the <see cref="P:System.Windows.Forms.Control.ForeColor"/> property is <see cref="F:System.Drawing.Color.Transparent"/>, which is not a valid value.</exception>
		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always),
		DefaultValue(typeof(Color), "InfoText")]
		public override Color ForeColor
		{
			get
			{
				return base.ForeColor;
			}
			set
			{
				base.ForeColor = _normalForeColor = value;
			}
		}

		/// <summary>
		/// Gets the default size of the control.
		/// </summary>
		/// <value>The default size.</value>
		protected override Size DefaultSize
		{
			get
			{
				// GetTextRectangle uses this height (24) as the minimum text height, so the bar
				// never gets shorter than 24 pixels.
				return new Size(240, 24);
			}
		}
    
		/// <summary>
		/// This property is not relevant for this class.
		/// </summary>
		/// <value></value>
		/// <returns>true if the container should handle the scrolling of its child controls; otherwise, false. The default is true.</returns>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		override public bool AutoScroll
		{
			get
			{
				return base.AutoScroll;
			}
			set
			{
				base.AutoScroll = value;
			}
		}

		/// <summary>
		/// This property is not relevant for this class.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// The minimum size of the auto-scroll window in pixels.
		/// </returns>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Size AutoScrollMinSize
		{
			get
			{
				return base.AutoScrollMinSize;
			}
			set
			{
				base.AutoScrollMinSize = value;
			}
		}

		/// <summary>
		/// Gets or sets the margin around an auto-scrolled control.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// A <see cref="T:System.Drawing.Size"/> that represents the height and width of the margin, in pixels.
		/// </returns>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Size AutoScrollMargin
		{
			get
			{
				return base.AutoScrollMargin;
			}
			set
			{
				base.AutoScrollMargin = value;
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

		#endregion

		/// <summary>
		/// Makes the info bar flash.
		/// </summary>
		public void Flash()
		{
			// We always want to flash regardlessly how often this
			// method is being called. For this purpose we reset the timer:
			_flashCount = 0;
			// Without a timer, Flash does nothing.
			if (flashTimer != null)
			{
				// Stopping before re-enabling restarts the interval, so a repeated call starts a
				// full new cycle instead of continuing the old one.
				flashTimer.Stop();
				flashTimer.Interval = FlashInterval;
				flashTimer.Enabled = true;
			}
		}

		#region events

		/// <summary>
		/// Fired when the user clicks on the cross, presses the ESC button or double-clicks the bar.
		/// </summary>
		[Description("Fired when the user clicks on the cross, presses the ESC button or double-clicks the bar.")]
		public event EventHandler MessageConfirmed = delegate { };

		/// <summary>
		/// Invokes the virtual method <see cref="OnMessageConfirmed"/>.
		/// </summary>
		protected void DoMessageConfirmed()
		{
			OnMessageConfirmed(EventArgs.Empty);
		}

		/// <summary>
		/// Fires the <see cref="MessageConfirmed"/> event.
		/// </summary>
		/// <param name="e">The event arguments.</param>
		protected virtual void OnMessageConfirmed(EventArgs e)
		{
			// The field starts with an empty delegate, so it is never null here.
			MessageConfirmed(this, e);
		}

		#endregion
		#region overrides

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.MouseEnter"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnMouseEnter(EventArgs e)
		{
			// Hilite the control
			base.BackColor = SystemColors.Highlight;
			// The base properties are written so the normal colours kept for restoring are not
			// overwritten.
			base.ForeColor = SystemColors.HighlightText;

			base.OnMouseEnter(e);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.MouseLeave"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnMouseLeave(EventArgs e)
		{
			// Back to normal colors
			base.BackColor = _normalBackColor;
			base.ForeColor = _normalForeColor;

			base.OnMouseLeave(e);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.Paint"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs"/> that contains the event data.</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// Draw background
			using (Brush back = new SolidBrush(BackColor))
				e.Graphics.FillRectangle(back, ClientRectangle);

			// Draw image
			int marginx = 0;
			// Same icon test as GetTextRectangle; both must agree or the text overlaps the icon.
			if (_imageList != null && _imageIndex >= 0 && _imageIndex < _imageList.Images.Count)
			{
				marginx = _imageList.ImageSize.Width+ImageMargin;
				_imageList.Draw(e.Graphics, ImageMargin, ImageMargin, _imageIndex);
			}

			// Draw text
			using (SolidBrush fore = new SolidBrush(ForeColor))
			using (StringFormat format = (StringFormat)StringFormat.GenericDefault.Clone())
			{
				format.FormatFlags = StringFormatFlags.FitBlackBox;
				if (RightToLeft == RightToLeft.Yes)
					format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
				format.LineAlignment = StringAlignment.Center;
				// Text wider than the text rectangle is cut with an ellipsis instead of spilling
				// under the close label.
				format.Trimming = StringTrimming.EllipsisCharacter;
				e.Graphics.DrawString(_message, Font, fore, GetTextRectangle(e.Graphics), format);
			}

			// Draw border
			if (_borderColor != Color.Empty)
			{
				using (Pen borderPen = new Pen(_borderColor))
				{
					Rectangle rect = ClientRectangle;
					// DrawRectangle includes the far edge pixel, so shrinking by one keeps the
					// right and bottom lines inside the client area.
					rect.Width -= 1;
					rect.Height -= 1;
					e.Graphics.DrawRectangle(borderPen, rect);
				}
			}

			// Draw focus rectangle
			if (Focused && ShowFocusCues)
			{
				// Stops before the close label and the space to its right. With a width of 240 and
				// the label at x 222, width 12 (right edge 234), the width is 240 - (2 + 2 + 12 +
				// 6) = 218 and the height is 24 - 4 = 20.
				Rectangle r = new Rectangle(FocusMargin, ClientRectangle.Y + FocusMargin,
					ClientRectangle.Width - (FocusMargin + TextMargin + labelClose.Width +
					(ClientRectangle.Width - labelClose.Right)), ClientRectangle.Height - FocusMargin * 2);
				// Passing the current colours keeps the focus cue visible while the bar is
				// highlighted.
				ControlPaint.DrawFocusRectangle(e.Graphics, r, ForeColor, BackColor);
			}
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.GotFocus"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);

			// We need to repaint
			Invalidate();
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.LostFocus"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);

			// We need to repaint
			Invalidate();
		}

		/// <summary>
		/// Processes a dialog key.
		/// </summary>
		/// <param name="keyData">One of the <see cref="T:System.Windows.Forms.Keys"/> values that represents the key to process.</param>
		/// <returns>
		/// true if the key was processed by the control; otherwise, false.
		/// </returns>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Returning true keeps Escape from reaching the parent form, which would otherwise
			// process it as a dialog key.
			if (keyData == Keys.Escape)
			{
				// Don't let pass ESC inside the control
				DoMessageConfirmed();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.KeyUp"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.KeyEventArgs"/> that contains the event data.</param>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			// Space and Return act as a click, not as confirmation; only Escape, double-click and
			// the close label confirm.
			if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Return)
			{
				e.Handled = true;
				OnClick(EventArgs.Empty);
			}
			base.OnKeyUp(e);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.DoubleClick"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);

			// Let double click confirm the message
			DoMessageConfirmed();
		}

		/// <summary>
		/// Sets the control to the specified visible state.
		/// </summary>
		/// <param name="value">true to make the control visible; otherwise, false.</param>
		protected override void SetVisibleCore(bool value)
		{
			// Every change to visible restarts flashing, but not in the designer.
			base.SetVisibleCore(value);

			// Make the bar flash as soon as it becomes visible
			if (value && !DesignMode)
				Flash();
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.Resize"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// A narrower width can wrap the message onto more lines. The second Resize raised by
			// the new Height computes the same height, so this settles.
			AdjustControlHeight();
			Invalidate();
		}

		#endregion
		#region II

		/// <summary>
		/// Gets the rectangle to be used when drawing the text.
		/// </summary>
		/// <param name="g">The graphics.</param>
		/// <returns>The text rectangle.</returns>
		protected Rectangle GetTextRectangle(Graphics g)
		{
			// Surface rectangle
			int marginx = 0;
			// The text starts past the icon only when OnPaint will actually draw one.
			if (_imageList != null && _imageIndex >= 0 && _imageIndex < _imageList.Images.Count)
			{
				marginx = _imageList.ImageSize.Width+ImageMargin;
			}
			// With width 240, no icon and a 12 px close label, this gives x = 2 and width = 240 -
			// (12 + 2 + 0 + 12) = 214. A 16 px icon moves x to 22 and narrows the width to 194.
			Rectangle rect = new Rectangle(TextMargin + marginx, 0,
				ClientRectangle.Width - (labelClose.Width + TextMargin + marginx + labelClose.Width),
				DefaultSize.Height);

			// Font size
			Size size = g.MeasureString(_message, Font, rect.Width).ToSize();
			// Only the height follows the measurement; the width stays fixed.
			size.Width = rect.Width;
			// A message that fits keeps 24 pixels. A taller one gets its measured height plus 2 ×
			// 2, for example 30 becomes 34.
			if (size.Height < DefaultSize.Height)
				size.Height = DefaultSize.Height;
			else
				size.Height += FocusMargin*2;
			return new Rectangle(rect.Location, size);
		}

		private void AdjustControlHeight()
		{
			// Called outside painting (Text setter, resize), so a Graphics is created for
			// measuring and disposed right away.
			using (Graphics g = this.CreateGraphics())
			{
				Height = GetTextRectangle(g).Height;
			}
		}

		private void labelClose_Click(object sender, EventArgs e)
		{
			DoMessageConfirmed();
		}

		/// <summary>
		/// Ends after TimesToFlash ticks, or early once hidden, and always leaves the normal
		/// colours behind.
		/// </summary>
		private void flashTimer_TimerElapsed(object sender, EventArgs e)
		{
			_flashCount++;

			// The control might be hidden already
			if (!Visible || _flashCount >= TimesToFlash)
			{
				// Ready
				flashTimer.Stop();

				// Set normal state
				base.BackColor = _normalBackColor;
				base.ForeColor = _normalForeColor;
			}
			else
			{
				// Compares against the normal colour, so a bar that is already highlighted (for
				// example by hover) toggles back to normal first.
				if (BackColor != _normalBackColor)
				{
					// Back to normal state
					base.BackColor = _normalBackColor;
					base.ForeColor = _normalForeColor;
				}

				else
				{
					// Inverse
					base.BackColor = SystemColors.Highlight;
					base.ForeColor = SystemColors.HighlightText;
				}
			}
		}

		#endregion
		#region auto generated code

		private System.Windows.Forms.Label labelClose;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Timer flashTimer;
		private System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.labelClose = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.flashTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// labelClose
			// 
			this.labelClose.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.labelClose.Font = new System.Drawing.Font("Marlett", 8.25F, System.Drawing.FontStyle.Regular,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(2)));
			this.labelClose.Location = new System.Drawing.Point(222, 6);
			this.labelClose.Name = "labelClose";
			this.labelClose.Size = new System.Drawing.Size(12, 12);
			this.labelClose.TabIndex = 0;
			this.labelClose.Text = "r";
			this.labelClose.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelClose.Click += new System.EventHandler(this.labelClose_Click);
			// 
			// flashTimer
			// 
			this.flashTimer.Interval = FlashInterval;
			this.flashTimer.Tick += new System.EventHandler(this.flashTimer_TimerElapsed);
			// 
			// BackColor
			// 
			this.BackColor = System.Drawing.SystemColors.Info;
			// 
			// InfoBar
			// 
			this.Controls.Add(this.labelClose);
			this.ForeColor = System.Drawing.SystemColors.InfoText;
			this.MinimumSize = new System.Drawing.Size(0, 24);
			this.Name = "InfoBar";
			this.Size = new System.Drawing.Size(240, 24);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
