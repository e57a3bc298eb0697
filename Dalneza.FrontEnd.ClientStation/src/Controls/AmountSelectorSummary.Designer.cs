namespace Dalneza.FrontEnd.ClientStation.Controls
{
	partial class AmountSelectorSummary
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
			this.labelNominalValue = new System.Windows.Forms.Label();
			this.labelSummary = new BoldPrefixLabel();
			this.SuspendLayout();
			// 
			// labelNominalValue
			// 
			this.labelNominalValue.AutoSize = true;
			this.labelNominalValue.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelNominalValue.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelNominalValue.Location = new System.Drawing.Point(0, 15);
			this.labelNominalValue.Margin = new System.Windows.Forms.Padding(3, 3, 16, 3);
			this.labelNominalValue.MinimumSize = new System.Drawing.Size(253, 0);
			this.labelNominalValue.Name = "labelNominalValue";
			this.labelNominalValue.Size = new System.Drawing.Size(253, 13);
			this.labelNominalValue.TabIndex = 1;
			this.labelNominalValue.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.labelNominalValue.Visible = false;
			// 
			// labelSummary
			// 
			this.labelSummary.AutoSize = true;
			this.labelSummary.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.labelSummary.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelSummary.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelSummary.Location = new System.Drawing.Point(0, 0);
			this.labelSummary.Margin = new System.Windows.Forms.Padding(3, 3, 13, 3);
			this.labelSummary.MinimumSize = new System.Drawing.Size(268, 15);
			this.labelSummary.Name = "labelSummary";
			this.labelSummary.Padding = new System.Windows.Forms.Padding(3, 3, 19, 0);
			this.labelSummary.Prefix = "";
			this.labelSummary.Size = new System.Drawing.Size(268, 15);
			this.labelSummary.Suffix = "";
			this.labelSummary.TabIndex = 0;
			this.labelSummary.TabStop = false;
			// 
			// AmountSelectorSummary
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.labelNominalValue);
			this.Controls.Add(this.labelSummary);
			this.MinimumSize = new System.Drawing.Size(268, 15);
			this.Name = "AmountSelectorSummary";
			this.Size = new System.Drawing.Size(268, 28);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label labelNominalValue;
		private BoldPrefixLabel labelSummary;
	}
}
