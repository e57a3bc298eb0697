namespace Dalneza.FrontEnd.ClientStation.Modules
{
    partial class ContractOptionsAdvancedTrade
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContractOptionsAdvancedTrade));
            this.validationProvider = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
            this.validationProviderOrders = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
            this.btnCancel = new System.Windows.Forms.Button();
            this.cancelButtonPanel = new System.Windows.Forms.Panel();
            this.colorProvider = new Dalneza.FrontEnd.ClientStation.Controls.ColorProvider(this.components);
            this.optionInformationArea = new OptionInformationArea();
            this.optionOrdersArea = new OptionOrdersArea();
            this.optionTradeArea = new OptionTradeArea();
            this.optionSelector = new OptionSelector();
            this.optionGreeksArea = new OptionGreeksArea();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderOrders)).BeginInit();
            this.cancelButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.CancelButtonClick);
            // 
            // cancelButtonPanel
            // 
            this.cancelButtonPanel.Controls.Add(this.btnCancel);
            resources.ApplyResources(this.cancelButtonPanel, "cancelButtonPanel");
            this.cancelButtonPanel.Name = "cancelButtonPanel";
            // 
            // optionInformationArea
            // 
            resources.ApplyResources(this.optionInformationArea, "optionInformationArea");
            this.optionInformationArea.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.Collapsible;
            this.optionInformationArea.Name = "optionInformationArea";
            this.optionInformationArea.ToolTipProvider = this.ModuleToolTip;
            // 
            // optionOrdersArea
            // 
            resources.ApplyResources(this.optionOrdersArea, "optionOrdersArea");
            this.optionOrdersArea.Name = "optionOrdersArea";
            this.optionOrdersArea.SummaryBackColor = System.Drawing.SystemColors.Window;
            this.optionOrdersArea.ToolTipProvider = this.ModuleToolTip;
            this.optionOrdersArea.SizeChanged += new System.EventHandler(this.OptionOrdersAreaSizeChanged);
            // 
            // optionTradeArea
            // 
            resources.ApplyResources(this.optionTradeArea, "optionTradeArea");
            this.optionTradeArea.Name = "optionTradeArea";
            this.optionTradeArea.SummaryBackColor = System.Drawing.SystemColors.Window;
            this.optionTradeArea.ToolTipProvider = this.ModuleToolTip;
            this.optionTradeArea.SizeChanged += new System.EventHandler(this.OptionTradeAreaSizeChanged);
            // 
            // optionSelector
            // 
            resources.ApplyResources(this.optionSelector, "optionSelector");
            this.optionSelector.Name = "optionSelector";
            this.optionSelector.SummaryBackColor = System.Drawing.Color.White;
            this.optionSelector.ToolTipProvider = this.ModuleToolTip;
            // 
            // optionGreeksArea
            // 
            resources.ApplyResources(this.optionGreeksArea, "optionGreeksArea");
            this.optionGreeksArea.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.Collapsible;
            this.optionGreeksArea.Name = "optionGreeksArea";
            // 
            // ContractOptionsAdvancedTrade
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.colorProvider.SetBackColorType(this, ColorType.Background);
            this.Controls.Add(this.cancelButtonPanel);
            this.Controls.Add(this.optionGreeksArea);
            this.Controls.Add(this.optionInformationArea);
            this.Controls.Add(this.optionOrdersArea);
            this.Controls.Add(this.optionTradeArea);
            this.Controls.Add(this.optionSelector);
            resources.ApplyResources(this, "$this");
            this.ModuleResizable = false;
            this.Name = "ContractOptionsAdvancedTrade";
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ContractOptionsAdvancedTradeDragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ContractOptionsAdvancedTradeDragEnter);
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderOrders)).EndInit();
            this.cancelButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
