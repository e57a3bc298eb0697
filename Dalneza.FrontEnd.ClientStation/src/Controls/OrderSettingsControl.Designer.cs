namespace Dalneza.FrontEnd.ClientStation.Controls
{
    partial class OrderSettingsControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OrderSettingsControl));
			this.buttonReset = new System.Windows.Forms.Button();
            this.labelReset = new System.Windows.Forms.Label();
            this.orderDistances = new Dalneza.FrontEnd.ClientStation.Controls.OrderDistancesControl();
            this.checkBoxPrefillRelatedOrdersForOrders = new System.Windows.Forms.CheckBox();
            this.checkBoxPrefillRelatedOrdersForTrades = new System.Windows.Forms.CheckBox();
            this._typeComboBoxInstrumentsType = new Dalneza.FrontEnd.ClientStation.Controls.InstrumentTypeComboBox();
            this.lblMainHeader = new Dalneza.FrontEnd.ClientStation.Controls.HeaderLabel();
            this.lblEntryOrdersHeader = new Dalneza.FrontEnd.ClientStation.Controls.HeaderLabel();
            this.lblRelatedOrdersHeader = new Dalneza.FrontEnd.ClientStation.Controls.HeaderLabel();
            this.SuspendLayout();
            // 
            // buttonReset
            // 
            resources.ApplyResources(this.buttonReset, "buttonReset");
            this.buttonReset.Name = "buttonReset";
            // 
            // labelReset
            // 
            resources.ApplyResources(this.labelReset, "labelReset");
            this.labelReset.Name = "labelReset";
            // 
            // orderDistances
            // 
            resources.ApplyResources(this.orderDistances, "orderDistances");
            this.orderDistances.Name = "orderDistances";
            // 
            // checkBoxPrefillRelatedOrdersForOrders
            // 
            resources.ApplyResources(this.checkBoxPrefillRelatedOrdersForOrders, "checkBoxPrefillRelatedOrdersForOrders");
            this.checkBoxPrefillRelatedOrdersForOrders.Name = "checkBoxPrefillRelatedOrdersForOrders";
            this.checkBoxPrefillRelatedOrdersForOrders.UseVisualStyleBackColor = true;
            this.checkBoxPrefillRelatedOrdersForOrders.CheckedChanged += new System.EventHandler(this.CheckBoxPrefillRelatedOrdersForOrders_CheckedChanged);
            // 
            // checkBoxPrefillRelatedOrdersForTrades
            // 
            resources.ApplyResources(this.checkBoxPrefillRelatedOrdersForTrades, "checkBoxPrefillRelatedOrdersForTrades");
            this.checkBoxPrefillRelatedOrdersForTrades.Name = "checkBoxPrefillRelatedOrdersForTrades";
            this.checkBoxPrefillRelatedOrdersForTrades.UseVisualStyleBackColor = true;
            this.checkBoxPrefillRelatedOrdersForTrades.CheckedChanged += new System.EventHandler(this.CheckBoxPrefillRelatedOrdersForTrades_CheckedChanged);
            // 
            // _typeComboBoxInstrumentsType
            // 
            this._typeComboBoxInstrumentsType.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this._typeComboBoxInstrumentsType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this._typeComboBoxInstrumentsType, "_typeComboBoxInstrumentsType");
            this._typeComboBoxInstrumentsType.FormattingEnabled = true;
            this._typeComboBoxInstrumentsType.Name = "_typeComboBoxInstrumentsType";
            // 
            // lblMainHeader
            // 
            resources.ApplyResources(this.lblMainHeader, "lblMainHeader");
            this.lblMainHeader.LineColor = System.Drawing.SystemColors.Control;
            this.lblMainHeader.Name = "lblMainHeader";
            this.lblMainHeader.TabStop = false;
            // 
            // lblEntryOrdersHeader
            // 
            resources.ApplyResources(this.lblEntryOrdersHeader, "lblEntryOrdersHeader");
            this.lblEntryOrdersHeader.LineColor = System.Drawing.SystemColors.Control;
            this.lblEntryOrdersHeader.Name = "lblEntryOrdersHeader";
            this.lblEntryOrdersHeader.TabStop = false;
            // 
            // lblRelatedOrdersHeader
            // 
            resources.ApplyResources(this.lblRelatedOrdersHeader, "lblRelatedOrdersHeader");
            this.lblRelatedOrdersHeader.LineColor = System.Drawing.SystemColors.Control;
            this.lblRelatedOrdersHeader.Name = "lblRelatedOrdersHeader";
            this.lblRelatedOrdersHeader.TabStop = false;
            // 
            // OrderSettingsControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.checkBoxPrefillRelatedOrdersForTrades);
            this.Controls.Add(this.checkBoxPrefillRelatedOrdersForOrders);
            this.Controls.Add(this.buttonReset);
            this.Controls.Add(this._typeComboBoxInstrumentsType);
            this.Controls.Add(this.lblMainHeader);
            this.Controls.Add(this.orderDistances);
            this.Controls.Add(this.lblEntryOrdersHeader);
            this.Controls.Add(this.labelReset);
            this.Controls.Add(this.lblRelatedOrdersHeader);
            this.Name = "OrderSettingsControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private InstrumentTypeComboBox _typeComboBoxInstrumentsType;
        private System.Windows.Forms.Button buttonReset;
        private HeaderLabel lblMainHeader;
        private System.Windows.Forms.Label labelReset;
        private OrderDistancesControl orderDistances;
        private HeaderLabel lblEntryOrdersHeader;
        private HeaderLabel lblRelatedOrdersHeader;
        private System.Windows.Forms.CheckBox checkBoxPrefillRelatedOrdersForOrders;
        private System.Windows.Forms.CheckBox checkBoxPrefillRelatedOrdersForTrades;
    }
}
