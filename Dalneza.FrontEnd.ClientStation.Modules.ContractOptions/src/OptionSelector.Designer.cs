namespace Dalneza.FrontEnd.ClientStation.Modules
{
    internal partial class OptionSelector
    {
        private System.ComponentModel.IContainer components;
        private Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel minSizePanel;
        private Dalneza.FrontEnd.ClientStation.Controls.SummaryPanel summaryPanel;
        private Dalneza.FrontEnd.ClientStation.Controls.ClientAccountSelector clientAccountSelector;
        private Dalneza.FrontEnd.ClientStation.Controls.ColorProvider colorProvider;
        private System.Windows.Forms.Label contractLabel;
        private Dalneza.FrontEnd.ClientStation.Controls.InstrumentSelectorSingle instrumentSelector;
        private System.Windows.Forms.TextBox specificTextBox;
        private System.Windows.Forms.Label expiryLabel;
        private System.Windows.Forms.ComboBox expiryCombo;
        private System.Windows.Forms.Label strikeLabel;
        private System.Windows.Forms.ComboBox strikeCombo;
        private System.Windows.Forms.Label callPutLabel;
        private System.Windows.Forms.ComboBox callPutCombo;
        private System.Windows.Forms.Label specificOptionLabel;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionSelector));
            this.minSizePanel = new Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel();
            this.summaryPanel = new Dalneza.FrontEnd.ClientStation.Controls.SummaryPanel();
            this.specificTextBox = new System.Windows.Forms.TextBox();
            this.expiryCombo = new System.Windows.Forms.ComboBox();
            this.expiryLabel = new System.Windows.Forms.Label();
            this.strikeCombo = new System.Windows.Forms.ComboBox();
            this.strikeLabel = new System.Windows.Forms.Label();
            this.specificOptionLabel = new System.Windows.Forms.Label();
            this.callPutCombo = new System.Windows.Forms.ComboBox();
            this.callPutLabel = new System.Windows.Forms.Label();
            this.clientAccountSelector = new Dalneza.FrontEnd.ClientStation.Controls.ClientAccountSelector();
            this.contractLabel = new System.Windows.Forms.Label();
            this.instrumentSelector = new Dalneza.FrontEnd.ClientStation.Controls.InstrumentSelectorSingle();
            this.colorProvider = new Dalneza.FrontEnd.ClientStation.Controls.ColorProvider(this.components);
            this.minSizePanel.SuspendLayout();
            this.summaryPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // minSizePanel
            // 
            this.minSizePanel.Controls.Add(this.summaryPanel);
            resources.ApplyResources(this.minSizePanel, "minSizePanel");
            this.minSizePanel.MinimumWidth = 400;
            this.minSizePanel.Name = "minSizePanel";
            // 
            // summaryPanel
            // 
            this.summaryPanel.Controls.Add(this.specificTextBox);
            this.summaryPanel.Controls.Add(this.expiryCombo);
            this.summaryPanel.Controls.Add(this.expiryLabel);
            this.summaryPanel.Controls.Add(this.strikeCombo);
            this.summaryPanel.Controls.Add(this.strikeLabel);
            this.summaryPanel.Controls.Add(this.specificOptionLabel);
            this.summaryPanel.Controls.Add(this.callPutCombo);
            this.summaryPanel.Controls.Add(this.callPutLabel);
            this.summaryPanel.Controls.Add(this.clientAccountSelector);
            this.summaryPanel.Controls.Add(this.contractLabel);
            this.summaryPanel.Controls.Add(this.instrumentSelector);
            resources.ApplyResources(this.summaryPanel, "summaryPanel");
            this.summaryPanel.MinimumWidth = 400;
            this.summaryPanel.Name = "summaryPanel";
            this.summaryPanel.CollapsedChanged += new System.EventHandler(this.PanelAccountInstrumentCollapsedChanged);
            // 
            // specificTextBox
            // 
            resources.ApplyResources(this.specificTextBox, "specificTextBox");
            this.specificTextBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.colorProvider.SetBackColorType(this.specificTextBox, ColorType.ReadOnly);
            this.specificTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.specificTextBox.Name = "specificTextBox";
            this.specificTextBox.ReadOnly = true;
            this.specificTextBox.TabStop = false;
            // 
            // expiryCombo
            // 
            resources.ApplyResources(this.expiryCombo, "expiryCombo");
            this.expiryCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.expiryCombo.FormattingEnabled = true;
            this.expiryCombo.Name = "expiryCombo";
            // 
            // expiryLabel
            // 
            resources.ApplyResources(this.expiryLabel, "expiryLabel");
            this.expiryLabel.Name = "expiryLabel";
            // 
            // strikeCombo
            // 
            resources.ApplyResources(this.strikeCombo, "strikeCombo");
            this.strikeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.strikeCombo.FormattingEnabled = true;
            this.strikeCombo.Name = "strikeCombo";
            // 
            // strikeLabel
            // 
            resources.ApplyResources(this.strikeLabel, "strikeLabel");
            this.strikeLabel.Name = "strikeLabel";
            // 
            // specificOptionLabel
            // 
            resources.ApplyResources(this.specificOptionLabel, "specificOptionLabel");
            this.specificOptionLabel.Name = "specificOptionLabel";
            // 
            // callPutCombo
            // 
            resources.ApplyResources(this.callPutCombo, "callPutCombo");
            this.callPutCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.callPutCombo.FormattingEnabled = true;
            this.callPutCombo.Name = "callPutCombo";
            // 
            // callPutLabel
            // 
            resources.ApplyResources(this.callPutLabel, "callPutLabel");
            this.callPutLabel.Name = "callPutLabel";
            // 
            // clientAccountSelector
            // 
            resources.ApplyResources(this.clientAccountSelector, "clientAccountSelector");
            this.clientAccountSelector.BackColor = System.Drawing.Color.Transparent;
            this.clientAccountSelector.Name = "clientAccountSelector";
            this.clientAccountSelector.EnableAllClientsSelection = true;
            // 
            // contractLabel
            // 
            resources.ApplyResources(this.contractLabel, "contractLabel");
            this.contractLabel.Name = "contractLabel";
            // 
            // instrumentSelector
            // 
            resources.ApplyResources(this.instrumentSelector, "instrumentSelector");
            this.instrumentSelector.BackColor = System.Drawing.Color.Transparent;
            this.instrumentSelector.ShowItemDescription = true;
            this.instrumentSelector.Name = "instrumentSelector";
            this.instrumentSelector.SelectorFont = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.instrumentSelector.InstrumentSelected += new System.ComponentModel.CancelEventHandler(this.InstrumentSelectorInstrumentSelected);
            this.instrumentSelector.BeforeDragAndDrop += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.BeforeDragAndDropEventArgs>(this.InstrumentSelectorBeforeDragAndDrop);
            // 
            // OptionSelector
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.minSizePanel);
            this.Name = "OptionSelector";
            resources.ApplyResources(this, "$this");
            this.minSizePanel.ResumeLayout(false);
            this.summaryPanel.ResumeLayout(false);
            this.summaryPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
