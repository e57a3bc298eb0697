namespace Dalneza.FrontEnd.ClientStation.Controls
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using Dalneza.Mits2.Communication;
	using Dalneza.Mits2.Communication.Clients;

	/// <summary>Control to enable price selection.</summary>
	public class PriceUpDown : WpfChildUserControl
	{
		/// <summary>
		/// In read-only mode a flat text box replaces the up/down editor; both are docked to fill,
		/// and only one is visible at a time.
		/// </summary>
		private bool _readOnly = false;
		private IContainer components;
		private PriceUpDownInternal priceUpDownInternal;
		private TextBox textBoxPrice;

		/// <summary>Creates a new instance of the PriceUpDown class.</summary>
		public PriceUpDown()
		{
			this.InitializeComponent();

			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.DoubleBuffered = true;

			// The inner editor's events are forwarded, so callers only subscribe to this control.
			this.priceUpDownInternal.PriceChanged += this.priceUpDown_PriceChanged;
			this.priceUpDownInternal.PriceSelected += this.priceUpDown_PriceSelected;
		}

		/// <summary>Raised when the price is changed.</summary>
		[Category("Behavior")]
		public event EventHandler PriceChanged;

		/// <summary>Raised when the user selects a price in the control.</summary>
		[Category("Behavior")]
		public event EventHandler PriceSelected;

		/// <summary>Gets or sets the mode this price up/down should operate in.</summary>
		[Category("Behavior")]
		[DefaultValue(typeof(PriceUpDownMode), "Normal")]
		public PriceUpDownMode Mode
		{
			get { return this.priceUpDownInternal.Mode; }
			set { this.priceUpDownInternal.Mode = value; }
		}

		/// <summary>Gets or sets the base price.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double BasePrice
		{
			get { return this.priceUpDownInternal.BasePrice; }
			set { this.priceUpDownInternal.BasePrice = value; }
		}

		/// <summary>Sets or gets the distance direction of this price up/down.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PriceDirection DistancePriceDirection
		{
			get { return this.priceUpDownInternal.DistancePriceDirection; }
			set { this.priceUpDownInternal.DistancePriceDirection = value; }
		}

		/// <summary>Sets or gets the text as string.</summary>
		/// <returns>Returns the current value as string.</returns>
		[Bindable(false)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string Text
		{
			get
			{
				return this.priceUpDownInternal.Text;
			}
			set
			{
				this.priceUpDownInternal.Text = value;
				// The read-only text box is mirrored from the inner editor's formatted text, not
				// from value, so both show the same rounding.
				this.textBoxPrice.Text = this.priceUpDownInternal.Text;
			}
		}

		/// <summary>Sets or gets numeric representation of the current value.</summary>
		/// <returns>Returns the current value as numeric as the Price to be used.</returns>
		[Category("Data")]
		[DefaultValue(0.0)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double Price
		{
			get { return this.priceUpDownInternal.Price; }
			set
			{
				this.priceUpDownInternal.Price = value;
				// Reading the text back after setting Price keeps the read-only display in step
				// with the formatted price.
				this.textBoxPrice.Text = this.priceUpDownInternal.Text;
			}
		}

		/// <summary>Gets or sets a value indicating which rounding mode should be used.</summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[Category("Formatting")]
		public bool UseRounding
		{
			get { return this.priceUpDownInternal.UseRounding; }
			set { this.priceUpDownInternal.UseRounding = value; }
		}

		/// <summary>Specifies whether change of the increment shall force price update.</summary>
		[Browsable(false)]
		[DefaultValue(false)]
		[Category("Formatting")]
		public bool ForceUpdateOnIncrementChange
		{
			get { return this.priceUpDownInternal.ForceUpdateOnIncrementChange; }
			set { this.priceUpDownInternal.ForceUpdateOnIncrementChange = value; }
		}

		/// <summary>Gets or sets the numeric representation of the current tick.</summary>
		/// <returns>Returns the current tick as numeric.</returns>
		[Browsable(false)]
		[Category("Data")]
		[DefaultValue(1.0)]
		public double Increment
		{
			get { return this.priceUpDownInternal.Increment; }
			set { this.priceUpDownInternal.Increment = value; }
		}

		/// <summary>Gets or sets the tick size scheme to be used to determine when a tick occurs.</summary>
		[Browsable(false)]
		[Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ITickSizeScheme TickSizeScheme
		{
			get { return this.priceUpDownInternal.TickSizeScheme; }
			set { this.priceUpDownInternal.TickSizeScheme = value; }
		}

		/// <summary>Gets or sets the minimum price to be used.</summary>
		[Browsable(false)]
		[Category("Data")]
		[DefaultValue(0.0)]
		public double Minimum
		{
			get { return this.priceUpDownInternal.Minimum; }
			set { this.priceUpDownInternal.Minimum = value; }
		}

		/// <summary>Gets or sets the maximum price to be used.</summary>
		[Browsable(false)]
		[Category("Data")]
		[DefaultValue(10000000.0)]
		public double Maximum
		{
			get { return this.priceUpDownInternal.Maximum; }
			set { this.priceUpDownInternal.Maximum = value; }
		}

		/// <summary>Specifies whether the deci pips are allowed on this PriceUpDown or not.</summary>
		[Browsable(false)]
		[Category("Formatting")]
		[DefaultValue(false)]
		public bool AllowDeciPips
		{
			get { return this.priceUpDownInternal.AllowDeciPips; }
			set { this.priceUpDownInternal.AllowDeciPips = value; }
		}

		/// <summary>Gets or sets a value indicating whether the control is in read-only mode.</summary>
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool ReadOnly
		{
			get { return this._readOnly; }
			set
			{
				if (this._readOnly != value)
				{
					this._readOnly = value;

					// Focus is captured before hiding the editor. Hiding a focused control would
					// otherwise drop focus out of this control.
					bool focus = _readOnly && !this.DesignMode && priceUpDownInternal.ContainsFocus;
					this.priceUpDownInternal.Visible = !_readOnly;
					this.textBoxPrice.Visible = this._readOnly;

					if (focus)
					{
						// Moves focus to the read-only box so the keyboard stays inside this
						// control.
						this.textBoxPrice.Focus();
					}
				}
			}
		}

		/// <summary>Gets or sets the format flags for the presentation of the price in fractional notation.</summary>
		[Browsable(false)]
		[Category("Formatting")]
		[DefaultValue(typeof(PriceFormatFlags), "None")]
		public PriceFormatFlags FormatFlags
		{
			get { return this.priceUpDownInternal.FormatFlags; }
			set { this.priceUpDownInternal.FormatFlags = value; }
		}

		/// <summary>Gets or sets the precision of the price denominator in fractional notation.</summary>
		[Browsable(false)]
		[Category("Formatting")]
		[DefaultValue(2)]
		public int Decimals
		{
			get
			{
				return this.priceUpDownInternal.Decimals;
			}
			set
			{
				this.priceUpDownInternal.Decimals = value;
				// Changing the number of decimals reformats the text, so the display copy is
				// refreshed.
				this.textBoxPrice.Text = this.priceUpDownInternal.Text;
			}
		}

		/// <summary>Gets or sets the precision of the price denominator in fractional notation.</summary>
		[DefaultValue(2)]
		[Browsable(false)]
		[Category("Formatting")]
		[Description("Controls the denominator for fractional notation")]
		public int DisplayDecimals
		{
			get
			{
				// The getter returns Decimals while the setter writes DisplayDecimals, so reading
				// back may not return the value set.
				return this.priceUpDownInternal.Decimals;
			}
			set
			{
				this.priceUpDownInternal.DisplayDecimals = value;
				this.textBoxPrice.Text = this.priceUpDownInternal.Text;
			}
		}

		/// <summary>Gets or sets a value indicating how to select the textbox content.</summary>
		[Category("Behavior")]
		[DefaultValue(typeof(UpDownSelectionMode), "FocusAndShortcutKeys")]
		public UpDownSelectionMode SelectionMode
		{
			get { return this.priceUpDownInternal.SelectionMode; }
			set { this.priceUpDownInternal.SelectionMode = value; }
		}

		#region ===== NOT USED =====

		/// <summary>Gets or sets a value indicating whether scrolling is enabled.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool AutoScroll
		{
			get { return base.AutoScroll; }
			set { base.AutoScroll = value; }
		}

		/// <summary>Gets or sets the minimum size of the auto-scroll area.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Size AutoScrollMinSize
		{
			get { return base.AutoScrollMinSize; }
			set { base.AutoScrollMinSize = value; }
		}

		/// <summary>Gets or sets the size of the auto-scroll margin.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Size AutoScrollMargin
		{
			get { return base.AutoScrollMargin; }
			set { base.AutoScrollMargin = value; }
		}

		/// <summary>Gets or sets the background image of the control.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Image BackgroundImage
		{
			get { return base.BackgroundImage; }
			set { base.BackgroundImage = value; }
		}

		#endregion

		/// <summary>Forces a size calculation of the control.</summary>
		public void ForceDisplayRefresh()
		{
			this.priceUpDownInternal.ForceDisplayRefresh();
			// After the inner refresh, the read-only text is recopied so both views match.
			this.textBoxPrice.Text = this.priceUpDownInternal.Text;
		}

		/// <summary>Raises the price selected event.</summary>
		private void OnPriceSelected()
		{
			this.PriceSelected.SafeInvoke(this, EventArgs.Empty);
		}

		/// <summary>Raises the price changed event.</summary>
		private void OnPriceChanged()
		{
			this.PriceChanged.SafeInvoke(this, EventArgs.Empty);
		}

		private void priceUpDown_PriceSelected(object sender, EventArgs e)
		{
			this.OnPriceSelected();
		}

		private void priceUpDown_PriceChanged(object sender, EventArgs e)
		{
			this.textBoxPrice.Text = this.priceUpDownInternal.Text;
			this.OnPriceChanged();
		}

		/// <summary>Disposes the resources of this instance.</summary>
		/// <param name="disposing">True if both managed and unmanaged resources should be disposed or unmanaged only.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				// Handlers are cleared so this disposed control keeps no subscriber alive.
				this.PriceChanged = null;
				this.PriceSelected = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>Creates the controls of this instance.</summary>
		private void InitializeComponent()
		{
			this.textBoxPrice = new TextBox();
			this.priceUpDownInternal = new PriceUpDownInternal();

			this.SuspendLayout();

			this.textBoxPrice.BackColor = Color.WhiteSmoke;
			this.textBoxPrice.BorderStyle = BorderStyle.FixedSingle;
			this.textBoxPrice.Dock = DockStyle.Fill;
			this.textBoxPrice.Location = new Point(0, 0);
			this.textBoxPrice.Margin = new Padding(0);
			this.textBoxPrice.Name = "textBoxPrice";
			this.textBoxPrice.ReadOnly = true;
			this.textBoxPrice.Size = new Size(106, 20);
			this.textBoxPrice.TabIndex = 22;
			this.textBoxPrice.TabStop = false;
			this.textBoxPrice.TextAlign = HorizontalAlignment.Right;
			this.textBoxPrice.Visible = false;

			this.priceUpDownInternal.Dock = DockStyle.Fill;
			this.priceUpDownInternal.ImeMode = ImeMode.Disable;
			this.priceUpDownInternal.Increment = 1;
			this.priceUpDownInternal.Location = new Point(0, 0);
			this.priceUpDownInternal.Margin = new Padding(0);
			this.priceUpDownInternal.Name = "priceUpDownInternal";
			this.priceUpDownInternal.Size = new Size(106, 20);
			this.priceUpDownInternal.TabIndex = 0;
			this.priceUpDownInternal.TextAlign = HorizontalAlignment.Right;

			this.Controls.Add(this.textBoxPrice);
			this.Controls.Add(this.priceUpDownInternal);
			this.Margin = new Padding(0);
			this.Name = "PriceUpDown";
			this.Size = new Size(106, 20);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
