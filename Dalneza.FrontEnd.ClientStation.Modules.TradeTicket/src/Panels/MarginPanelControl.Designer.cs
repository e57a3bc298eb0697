#nullable disable
namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    partial class MarginPanelControl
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarginPanelControl));
            this.toolTipMain = new System.Windows.Forms.ToolTip(this.components);
            this.btnRefresh = new System.Windows.Forms.Button();
            this.panelContent = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            this.marginInformation = new Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl();
            this.lblCurrentMarketPrice = new System.Windows.Forms.Label();
            this.pnlMarketPriceDisclaimer = new System.Windows.Forms.Panel();
            this.panelRefresh = new System.Windows.Forms.Panel();
            this.chName = new System.Windows.Forms.ColumnHeader();
            this.chValue = new System.Windows.Forms.ColumnHeader();
            this.panelContent.SuspendLayout();
            this.panelRefresh.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnRefresh
            // 
            this.btnRefresh.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.btnRefresh, "btnRefresh");
            this.btnRefresh.Name = "btnRefresh";
            this.toolTipMain.SetToolTip(this.btnRefresh, resources.GetString("btnRefresh.ToolTip"));
            this.btnRefresh.UseVisualStyleBackColor = false;
            // 
            // panelContent
            // 
            this.panelContent.Controls.Add(this.marginInformation);
            this.panelContent.Controls.Add(this.lblCurrentMarketPrice);
            this.panelContent.Controls.Add(this.pnlMarketPriceDisclaimer);
            this.panelContent.Controls.Add(this.panelRefresh);
            resources.ApplyResources(this.panelContent, "panelContent");
            this.panelContent.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.Link;
            this.panelContent.Name = "panelContent";
            this.panelContent.TabStop = true;
            // 
            // marginInformation
            // 
            resources.ApplyResources(this.marginInformation, "marginInformation");
            this.marginInformation.BackColor = System.Drawing.SystemColors.Window;
            this.marginInformation.Name = "marginInformation";
            // 
            // lblCurrentMarketPrice
            // 
            resources.ApplyResources(this.lblCurrentMarketPrice, "lblCurrentMarketPrice");
            this.lblCurrentMarketPrice.Name = "lblCurrentMarketPrice";
            // 
            // pnlMarketPriceDisclaimer
            // 
            resources.ApplyResources(this.pnlMarketPriceDisclaimer, "pnlMarketPriceDisclaimer");
            this.pnlMarketPriceDisclaimer.Name = "pnlMarketPriceDisclaimer";
            // 
            // panelRefresh
            // 
            this.panelRefresh.Controls.Add(this.btnRefresh);
            resources.ApplyResources(this.panelRefresh, "panelRefresh");
            this.panelRefresh.Name = "panelRefresh";
            // 
            // chName
            // 
            resources.ApplyResources(this.chName, "chName");
            // 
            // chValue
            // 
            resources.ApplyResources(this.chValue, "chValue");
            // 
            // MarginPanelControl
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panelContent);
            this.Name = "MarginPanelControl";
            this.Load += new System.EventHandler(this.MarginPanelControlLoad);
            this.panelContent.ResumeLayout(false);
            this.panelContent.PerformLayout();
            this.panelRefresh.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel panelContent;
        private System.Windows.Forms.Button btnRefresh;
        private Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl marginInformation;
        private System.Windows.Forms.ColumnHeader chName;
        private System.Windows.Forms.ColumnHeader chValue;
        private System.Windows.Forms.Panel panelRefresh;
        private System.Windows.Forms.ToolTip toolTipMain;
        private System.Windows.Forms.Panel pnlMarketPriceDisclaimer;
        private System.Windows.Forms.Label lblCurrentMarketPrice;
    }
}
