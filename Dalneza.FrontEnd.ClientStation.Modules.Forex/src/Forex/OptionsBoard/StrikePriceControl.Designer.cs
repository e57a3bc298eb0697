using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
	public class StrikePriceControl : UserControl
	{
		private IContainer components = null;
		private Label _strikePriceLabel;
		private int _decimals = 4;

		public int Decimals
		{
			set 
			{
				if (value != _decimals)
				{
					_decimals = value;
					UpdatePrice();
				}
			}
			get
			{
				return _decimals;
			}
		}

		private double _strikePrice;
		public double StrikePrice
		{
			set 
			{
				_strikePrice = value;
				UpdatePrice();
			}
			get
			{
				return _strikePrice;
			}
		}

		public Color FaceColor
		{
			set { _strikePriceLabel.BackColor = value; }
			get { return _strikePriceLabel.BackColor; }
		}

		public StrikePriceControl()
		{
			InitializeComponent();
			new UI.FontModifier(this, System.Drawing.FontStyle.Bold);
		}

		private void UpdatePrice()
		{
			_strikePriceLabel.Text = Formatting.FormatPrice(_strikePrice, _decimals);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._strikePriceLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// _strikePriceLabel
			// 
			this._strikePriceLabel.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
			| AnchorStyles.Left)
			| AnchorStyles.Right)));
			this._strikePriceLabel.BackColor = System.Drawing.Color.White;
			this._strikePriceLabel.Location = new System.Drawing.Point(0, 1);
			this._strikePriceLabel.Name = "_strikePriceLabel";
			this._strikePriceLabel.Size = new System.Drawing.Size(153, 55);
			this._strikePriceLabel.TabIndex = 0;
			this._strikePriceLabel.Text = "label1";
			this._strikePriceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// StrikePriceControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Silver;
			this.Controls.Add(this._strikePriceLabel);
			this.Name = "StrikePriceControl";
			this.Size = new System.Drawing.Size(153, 57);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
