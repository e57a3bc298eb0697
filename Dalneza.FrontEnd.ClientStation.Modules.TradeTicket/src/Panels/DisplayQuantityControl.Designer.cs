namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
	partial class DisplayQuantityControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.RadioButton radioButtonShares;
		private Dalneza.FrontEnd.ClientStation.Controls.AmountSelector amountSelectorShares;
		private System.Windows.Forms.Panel panelShares;
		private System.Windows.Forms.Panel panelDepth;
		private Dalneza.FrontEnd.ClientStation.Controls.NumericSpinControl numericUpDownDepth;
		private System.Windows.Forms.RadioButton radioButtonAverageDepth;
		private Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel panelContent;
		private System.Windows.Forms.Panel panelEnableFields;
		private System.Windows.Forms.CheckBox checkBoxEnableFields;
		private System.Windows.Forms.Label labelShares;
		private System.Windows.Forms.Label labelAverageDepth;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DisplayQuantityControl));
			this.radioButtonShares = new System.Windows.Forms.RadioButton();
			this.amountSelectorShares = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
			this.panelShares = new System.Windows.Forms.Panel();
			this.panelDepth = new System.Windows.Forms.Panel();
			this.numericUpDownDepth = new Dalneza.FrontEnd.ClientStation.Controls.NumericSpinControl();
			this.radioButtonAverageDepth = new System.Windows.Forms.RadioButton();
			this.panelContent = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
			this.panelEnableFields = new System.Windows.Forms.Panel();
			this.checkBoxEnableFields = new System.Windows.Forms.CheckBox();
			this.labelShares = new System.Windows.Forms.Label();
			this.labelAverageDepth = new System.Windows.Forms.Label();
			this.panelShares.SuspendLayout();
			this.panelDepth.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDepth)).BeginInit();
			this.panelContent.SuspendLayout();
			this.panelEnableFields.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelShares
			// 
			resources.ApplyResources(this.panelShares, "panelShares");
			this.panelShares.Controls.Add(this.amountSelectorShares);
			this.panelShares.Controls.Add(this.labelShares);
			this.panelShares.Controls.Add(this.radioButtonShares);
			this.panelShares.Name = "panelShares";
			// 
			// radioButtonShares
			// 
			resources.ApplyResources(this.radioButtonShares, "radioButtonShares");
			this.radioButtonShares.Name = "radioButtonShares";
			this.radioButtonShares.UseVisualStyleBackColor = true;
			// 
			// amountSelectorShares
			// 
			resources.ApplyResources(this.amountSelectorShares, "amountSelectorShares");
			this.amountSelectorShares.Increment = 1D;
			this.amountSelectorShares.Name = "amountSelectorShares";
			// 
			// panelDepth
			// 
			this.panelDepth.Controls.Add(this.labelAverageDepth);
			this.panelDepth.Controls.Add(this.numericUpDownDepth);
			this.panelDepth.Controls.Add(this.radioButtonAverageDepth);
			resources.ApplyResources(this.panelDepth, "panelDepth");
			this.panelDepth.Name = "panelDepth";
			// 
			// numericUpDownDepth
			// 
			this.numericUpDownDepth.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
			resources.ApplyResources(this.numericUpDownDepth, "numericUpDownDepth");
			this.numericUpDownDepth.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.numericUpDownDepth.Name = "numericUpDownDepth";
			// 
			// radioButtonAverageDepth
			// 
			this.radioButtonAverageDepth.Checked = true;
			resources.ApplyResources(this.radioButtonAverageDepth, "radioButtonAverageDepth");
			this.radioButtonAverageDepth.Name = "radioButtonAverageDepth";
			this.radioButtonAverageDepth.TabStop = true;
			this.radioButtonAverageDepth.UseVisualStyleBackColor = true;
			// 
			// panelContent
			// 
			resources.ApplyResources(this.panelContent, "panelContent");
			this.panelContent.Controls.Add(this.panelDepth);
			this.panelContent.Controls.Add(this.panelShares);
			this.panelContent.Controls.Add(this.panelEnableFields);
			this.panelContent.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.Collapsible;
			this.panelContent.Name = "panelContent";
			this.panelContent.TabStop = true;
			// 
			// panelEnableFields
			// 
			this.panelEnableFields.Controls.Add(this.checkBoxEnableFields);
			resources.ApplyResources(this.panelEnableFields, "panelEnableFields");
			this.panelEnableFields.Name = "panelEnableFields";
			// 
			// checkBoxEnableFields
			// 
			resources.ApplyResources(this.checkBoxEnableFields, "checkBoxEnableFields");
			this.checkBoxEnableFields.Name = "checkBoxEnableFields";
			this.checkBoxEnableFields.UseVisualStyleBackColor = true;
			// 
			// labelShares
			// 
			resources.ApplyResources(this.labelShares, "labelShares");
			this.labelShares.Name = "labelShares";
			// 
			// labelAverageDepth
			// 
			resources.ApplyResources(this.labelAverageDepth, "labelAverageDepth");
			this.labelAverageDepth.Name = "labelAverageDepth";
			// 
			// DisplayQuantityControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.panelContent);
			this.Name = "DisplayQuantityControl";
			this.panelShares.ResumeLayout(false);
			this.panelDepth.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDepth)).EndInit();
			this.panelContent.ResumeLayout(false);
			this.panelEnableFields.ResumeLayout(false);
			this.panelEnableFields.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
