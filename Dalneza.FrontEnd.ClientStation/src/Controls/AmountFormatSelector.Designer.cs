namespace Dalneza.FrontEnd.ClientStation.Controls
{
	partial class AmountFormatSelector
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.unitsSelector = new System.Windows.Forms.ComboBox();
			this.amountLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// unitsSelector
			// 
			this.unitsSelector.DisplayMember = "DisplayString";
			this.unitsSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.unitsSelector.FormattingEnabled = true;
			this.unitsSelector.Location = new System.Drawing.Point(0, 5);
			this.unitsSelector.Name = "unitsSelector";
			this.unitsSelector.Size = new System.Drawing.Size(118, 21);
			this.unitsSelector.TabIndex = 2;
			this.unitsSelector.ValueMember = "AmountValueFormat";
			this.unitsSelector.Visible = false;
			this.unitsSelector.SelectedIndexChanged += new System.EventHandler(this.unitsSelector_SelectedIndexChanged);
			// 
			// amountLabel
			// 
			this.amountLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.amountLabel.Location = new System.Drawing.Point(0, 0);
			this.amountLabel.Name = "amountLabel";
			this.amountLabel.Size = new System.Drawing.Size(71, 28);
			this.amountLabel.TabIndex = 3;
			this.amountLabel.Text = "&Quantity";
			this.amountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// AmountFormatSelector
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.amountLabel);
			this.Controls.Add(this.unitsSelector);
			this.Name = "AmountFormatSelector";
			this.Size = new System.Drawing.Size(121, 29);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.ComboBox unitsSelector;
		private System.Windows.Forms.Label amountLabel;
	}
}
