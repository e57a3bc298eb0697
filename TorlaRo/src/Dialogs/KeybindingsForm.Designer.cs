namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
	partial class KeybindingsForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private Dalneza.FrontEnd.ClientStation.Keybindings.KeybindingConfigurator keybindingConfigurator;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.Panel panelButtons;

		/// <summary>
		/// Windows Form Designer generated code.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KeybindingsForm));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.keybindingConfigurator = new Dalneza.FrontEnd.ClientStation.Keybindings.KeybindingConfigurator();
            this.btnApply = new System.Windows.Forms.Button();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // keybindingConfigurator
            // 
            resources.ApplyResources(this.keybindingConfigurator, "keybindingConfigurator");
            this.keybindingConfigurator.MinimumSize = new System.Drawing.Size(521, 285);
            this.keybindingConfigurator.Name = "keybindingConfigurator";
            this.keybindingConfigurator.SelectedAction = null;
            this.keybindingConfigurator.SizeChanged += new System.EventHandler(this.keybindingConfigurator_SizeChanged);
            // 
            // btnApply
            // 
            resources.ApplyResources(this.btnApply, "btnApply");
            this.btnApply.Name = "btnApply";
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.btnApply);
            this.panelButtons.Controls.Add(this.btnOK);
            this.panelButtons.Controls.Add(this.btnHelp);
            this.panelButtons.Controls.Add(this.btnCancel);
            resources.ApplyResources(this.panelButtons, "panelButtons");
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Controls.SetChildIndex(this.btnCancel, 0);
            this.panelButtons.Controls.SetChildIndex(this.btnHelp, 0);
            this.panelButtons.Controls.SetChildIndex(this.btnOK, 0);
            this.panelButtons.Controls.SetChildIndex(this.btnApply, 0);
            // 
            // KeybindingsForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.panelButtons);
            this.Controls.Add(this.keybindingConfigurator);
            this.Name = "KeybindingsForm";
            this.Load += new System.EventHandler(this.Options_Load);
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
	}
}
