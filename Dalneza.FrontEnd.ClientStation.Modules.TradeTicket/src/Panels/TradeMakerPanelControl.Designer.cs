namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
	partial class TradeMakerPanelControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TradeMakerPanelControl));
			this.linkLabelTradeMaker = new System.Windows.Forms.LinkLabel();
			this.panelTradeMaker = new System.Windows.Forms.Panel();
			this.pictureBoxTradeMaker = new System.Windows.Forms.PictureBox();
			this.panelTradeMaker.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTradeMaker)).BeginInit();
			this.SuspendLayout();
			// 
			// linkLabelTradeMaker
			// 
			resources.ApplyResources(this.linkLabelTradeMaker, "linkLabelTradeMaker");
			this.linkLabelTradeMaker.Name = "linkLabelTradeMaker";
			this.linkLabelTradeMaker.TabStop = true;
			this.linkLabelTradeMaker.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabelTradeMaker_LinkClicked);
			// 
			// panelTradeMaker
			// 
			this.panelTradeMaker.Controls.Add(this.pictureBoxTradeMaker);
			this.panelTradeMaker.Controls.Add(this.linkLabelTradeMaker);
			resources.ApplyResources(this.panelTradeMaker, "panelTradeMaker");
			this.panelTradeMaker.Name = "panelTradeMaker";
			// 
			// pictureBoxTradeMaker
			// 
			resources.ApplyResources(this.pictureBoxTradeMaker, "pictureBoxTradeMaker");
			this.pictureBoxTradeMaker.Name = "pictureBoxTradeMaker";
			this.pictureBoxTradeMaker.TabStop = false;
			this.pictureBoxTradeMaker.Click += new System.EventHandler(this.PictureBoxTradeMaker_Click);
			// 
			// TradeMakerPanelControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelTradeMaker);
			this.Name = "TradeMakerPanelControl";
			this.panelTradeMaker.ResumeLayout(false);
			this.panelTradeMaker.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTradeMaker)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
		private System.Windows.Forms.LinkLabel linkLabelTradeMaker;
		private System.Windows.Forms.Panel panelTradeMaker;
		private System.Windows.Forms.PictureBox pictureBoxTradeMaker;
	}
}
