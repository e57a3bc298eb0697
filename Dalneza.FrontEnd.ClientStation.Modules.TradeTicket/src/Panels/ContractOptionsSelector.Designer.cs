namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    partial class ContractOptionsSelector
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContractOptionsSelector));
			this.callPutCombo = new System.Windows.Forms.ComboBox();
			this.specificOptionLabel = new System.Windows.Forms.Label();
			this.strikeLabel = new System.Windows.Forms.Label();
			this.strikeCombo = new System.Windows.Forms.ComboBox();
			this.callPutLabel = new System.Windows.Forms.Label();
			this.expiryLabel = new System.Windows.Forms.Label();
			this.specificTextBox = new System.Windows.Forms.TextBox();
			this.expiryCombo = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// callPutCombo
			// 
			this.callPutCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.callPutCombo.FormattingEnabled = true;
			resources.ApplyResources(this.callPutCombo, "callPutCombo");
			this.callPutCombo.Name = "callPutCombo";
			// 
			// specificOptionLabel
			// 
			resources.ApplyResources(this.specificOptionLabel, "specificOptionLabel");
			this.specificOptionLabel.Name = "specificOptionLabel";
			// 
			// strikeLabel
			// 
			resources.ApplyResources(this.strikeLabel, "strikeLabel");
			this.strikeLabel.Name = "strikeLabel";
			// 
			// strikeCombo
			// 
			this.strikeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.strikeCombo.FormattingEnabled = true;
			resources.ApplyResources(this.strikeCombo, "strikeCombo");
			this.strikeCombo.Name = "strikeCombo";
			// 
			// callPutLabel
			// 
			resources.ApplyResources(this.callPutLabel, "callPutLabel");
			this.callPutLabel.Name = "callPutLabel";
			// 
			// expiryLabel
			// 
			resources.ApplyResources(this.expiryLabel, "expiryLabel");
			this.expiryLabel.Name = "expiryLabel";
			// 
			// specificTextBox
			// 
			this.specificTextBox.BackColor = System.Drawing.Color.WhiteSmoke;
			this.specificTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.specificTextBox, "specificTextBox");
			this.specificTextBox.Name = "specificTextBox";
			this.specificTextBox.ReadOnly = true;
			this.specificTextBox.TabStop = false;
			// 
			// expiryCombo
			// 
			this.expiryCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.expiryCombo.FormattingEnabled = true;
			resources.ApplyResources(this.expiryCombo, "expiryCombo");
			this.expiryCombo.Name = "expiryCombo";
			// 
			// ContractOptionsSelector
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.expiryCombo);
			this.Controls.Add(this.specificTextBox);
			this.Controls.Add(this.expiryLabel);
			this.Controls.Add(this.callPutLabel);
			this.Controls.Add(this.strikeCombo);
			this.Controls.Add(this.strikeLabel);
			this.Controls.Add(this.specificOptionLabel);
			this.Controls.Add(this.callPutCombo);
			this.Name = "ContractOptionsSelector";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
			this.PerformLayout();

        }

		#endregion

		private System.Windows.Forms.ComboBox callPutCombo;
		private System.Windows.Forms.Label specificOptionLabel;
		private System.Windows.Forms.Label strikeLabel;
		private System.Windows.Forms.ComboBox strikeCombo;
		private System.Windows.Forms.Label callPutLabel;
		private System.Windows.Forms.Label expiryLabel;

		private System.Windows.Forms.TextBox specificTextBox;
		private System.Windows.Forms.ComboBox expiryCombo;
	}
}
