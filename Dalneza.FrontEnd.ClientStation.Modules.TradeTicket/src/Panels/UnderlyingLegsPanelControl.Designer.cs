using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
	partial class UnderlyingLegsPanelControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_viewModel != null)
				{
					_viewModel.Dispose();
					_viewModel = null;
				}
				underlyingLegsGridView.SizeChanged -= PanelSizeChanged;
				panelUnderlyingLegs.Dispose();
				if(components != null)
				{
					components.Dispose();
				}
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UnderlyingLegsPanelControl));
            this.panelUnderlyingLegs = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            this.underlyingLegsGridView = new Dalneza.FrontEnd.ClientStation.Modules.Panels.UnderlyingLegsGridView();
            this.panelUnderlyingLegs.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelUnderlyingLegs
            // 
            this.panelUnderlyingLegs.Controls.Add(this.underlyingLegsGridView);
            resources.ApplyResources(this.panelUnderlyingLegs, "panelUnderlyingLegs");
            this.panelUnderlyingLegs.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.Normal;
            this.panelUnderlyingLegs.Interactive = false;
            this.panelUnderlyingLegs.Name = "panelUnderlyingLegs";
            // 
            // underlyingLegsGridView
            // 
            this.underlyingLegsGridView.AllowDrop = true;
            resources.ApplyResources(this.underlyingLegsGridView, "underlyingLegsGridView");
            this.underlyingLegsGridView.CurrentFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.underlyingLegsGridView.Name = "underlyingLegsGridView";
            // 
            // UnderlyingLegsPanelControl
            // 
            this.Controls.Add(this.panelUnderlyingLegs);
            resources.ApplyResources(this, "$this");
            this.Name = "UnderlyingLegsPanelControl";
            this.panelUnderlyingLegs.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion

        private Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel panelUnderlyingLegs;
        private UnderlyingLegsGridView underlyingLegsGridView;

        public System.Windows.Forms.ToolTip ToolTipProvider { get; set; }
    }
}
