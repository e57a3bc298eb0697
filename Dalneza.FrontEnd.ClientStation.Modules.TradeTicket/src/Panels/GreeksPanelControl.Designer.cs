namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    partial class GreeksPanelControl
    {
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GreeksPanelControl));
            this.panelInformation = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            this.instrumentInformation = new global::Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl();
            this.panelInformation.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelInformation
            //    
            this.panelInformation.Controls.Add(this.instrumentInformation);
            resources.ApplyResources(this.panelInformation, "panelInformation");
            this.panelInformation.HeaderStyle = global::Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.Bold;
            this.panelInformation.Name = "panelInformation";
            this.panelInformation.TabStop = true;
            // 
            // instrumentInformation
            // 
            resources.ApplyResources(this.instrumentInformation, "instrumentInformation");
            this.instrumentInformation.BackColor = System.Drawing.SystemColors.Window;
            this.instrumentInformation.Name = "instrumentInformation";
            // 
            // GreeksPanelControl
            // 
            this.Controls.Add(this.panelInformation);
            resources.ApplyResources(this, "$this");
            this.Name = "GreeksPanelControl";
            this.panelInformation.ResumeLayout(false);
            this.panelInformation.PerformLayout();
            this.ResumeLayout(false);
        }

        private Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel panelInformation;
        private global::Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl instrumentInformation;
    }
}
