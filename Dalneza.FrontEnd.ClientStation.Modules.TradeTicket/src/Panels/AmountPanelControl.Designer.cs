namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    partial class AmountPanelControl
    {
        private System.ComponentModel.IContainer components;
        private Dalneza.FrontEnd.ClientStation.Controls.AmountFormatSelector amountFormatSelector;
        private System.Windows.Forms.Label labelValidationPlaceholder;
        private Dalneza.FrontEnd.ClientStation.Controls.AmountSelector amountSelector;
        private Dalneza.FrontEnd.ClientStation.Controls.AmountSelectorSummary amountSummary;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AmountPanelControl));
            this.labelValidationPlaceholder = new System.Windows.Forms.Label();
            this.amountSummary = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelectorSummary();
            this.amountFormatSelector = new Dalneza.FrontEnd.ClientStation.Controls.AmountFormatSelector();
            this.amountSelector = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
            this.SuspendLayout();
            // 
            // labelValidationPlaceholder
            // 
            resources.ApplyResources(this.labelValidationPlaceholder, "labelValidationPlaceholder");
            this.labelValidationPlaceholder.Name = "labelValidationPlaceholder";
            // 
            // amountSummary
            // 
            resources.ApplyResources(this.amountSummary, "amountSummary");
            this.amountSummary.Name = "amountSummary";
            // 
            // amountFormatSelector
            // 
            this.amountFormatSelector.AmountValueFormat = default(Dalneza.Mits2.Communication.Clients.AmountInputFormat);
            resources.ApplyResources(this.amountFormatSelector, "amountFormatSelector");
            this.amountFormatSelector.Name = "amountFormatSelector";
            this.amountFormatSelector.AmountValueFormatChanged += new System.EventHandler(this.amountFormatSelector_AmountValueFormatChanged);
            this.amountFormatSelector.ModeChanged += new System.EventHandler(this.amountFormatSelector_ModeChanged);
            // 
            // amountSelector
            // 
            this.amountSelector.Increment = 1D;
            resources.ApplyResources(this.amountSelector, "amountSelector");
            this.amountSelector.Name = "amountSelector";
            this.amountSelector.AmountSelected += new System.EventHandler(this.amountSelector_AmountSelected);
            // 
            // AmountPanelControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.amountSummary);
            this.Controls.Add(this.amountFormatSelector);
            this.Controls.Add(this.amountSelector);
            this.Controls.Add(this.labelValidationPlaceholder);
            this.MinimumSize = new System.Drawing.Size(268, 28);
            this.Name = "AmountPanelControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
