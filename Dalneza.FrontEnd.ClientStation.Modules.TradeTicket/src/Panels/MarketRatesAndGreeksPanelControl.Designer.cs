#nullable disable
namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    partial class MarketRatesAndGreeksPanelControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarketRatesAndGreeksPanelControl));
            this.optionPanelMarketRates = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            this.greeksInformation = new Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl();
            this.optionPanelMarketRates.SuspendLayout();
            this.SuspendLayout();
            // 
            // optionPanelMarketRates
            // 
            this.optionPanelMarketRates.Controls.Add(this.greeksInformation);
            resources.ApplyResources(this.optionPanelMarketRates, "optionPanelMarketRates");
            this.optionPanelMarketRates.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.Link;
            this.optionPanelMarketRates.Name = "optionPanelMarketRates";
            this.optionPanelMarketRates.TabStop = true;
            // 
            // greeksInformation
            // 
            resources.ApplyResources(this.greeksInformation, "greeksInformation");
            this.greeksInformation.Name = "greeksInformation";
            // 
            // MarketRatesAndGreeksPanelControl
            // 
            this.Controls.Add(this.optionPanelMarketRates);
            this.Name = "MarketRatesAndGreeksPanelControl";
            resources.ApplyResources(this, "$this");
            this.optionPanelMarketRates.ResumeLayout(false);
            this.optionPanelMarketRates.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        private Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl greeksInformation;
        private Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel optionPanelMarketRates;
    }
}
