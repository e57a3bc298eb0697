namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
    partial class ParametersControl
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
            if (disposing && (components != null))
            {
                components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParametersControl));
            this.accountSelector = new Dalneza.FrontEnd.ClientStation.Controls.AccountSelector();
            this.amountSelector = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
            this.instrumentSelector = new Dalneza.FrontEnd.ClientStation.Controls.InstrumentSelectorSingle();
            this.orderTypeSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderTypeSelector();
            this.orderDurationSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector();
            this.cbAccount = new System.Windows.Forms.CheckBox();
            this.cbInstrument = new System.Windows.Forms.CheckBox();
            this.cbAmount = new System.Windows.Forms.CheckBox();
            this.cbOrderType = new System.Windows.Forms.CheckBox();
            this.cbOrderDuration = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // accountSelector
            // 
            this.accountSelector.AllowDrop = true;
            resources.ApplyResources(this.accountSelector, "accountSelector");
            this.accountSelector.BackColor = System.Drawing.SystemColors.Window;
            this.accountSelector.Name = "accountSelector";
            // 
            // amountSelector
            // 
            resources.ApplyResources(this.amountSelector, "amountSelector");
            this.amountSelector.Increment = 1D;
            this.amountSelector.Name = "amountSelector";
            // 
            // instrumentSelector
            // 
            resources.ApplyResources(this.instrumentSelector, "instrumentSelector");
            this.instrumentSelector.Name = "instrumentSelector";
            this.instrumentSelector.SelectorFont = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // 
            // orderTypeSelector
            // 
            resources.ApplyResources(this.orderTypeSelector, "orderTypeSelector");
            this.orderTypeSelector.Name = "orderTypeSelector";
            // 
            // orderDurationSelector
            // 
            resources.ApplyResources(this.orderDurationSelector, "orderDurationSelector");
            this.orderDurationSelector.Name = "orderDurationSelector";
            // 
            // cbAccount
            // 
            resources.ApplyResources(this.cbAccount, "cbAccount");
            this.cbAccount.Name = "cbAccount";
            this.cbAccount.UseVisualStyleBackColor = true;
            // 
            // cbInstrument
            // 
            resources.ApplyResources(this.cbInstrument, "cbInstrument");
            this.cbInstrument.Name = "cbInstrument";
            this.cbInstrument.UseVisualStyleBackColor = true;
            // 
            // cbAmount
            // 
            resources.ApplyResources(this.cbAmount, "cbAmount");
            this.cbAmount.Name = "cbAmount";
            this.cbAmount.UseVisualStyleBackColor = true;
            // 
            // cbOrderType
            // 
            resources.ApplyResources(this.cbOrderType, "cbOrderType");
            this.cbOrderType.Name = "cbOrderType";
            this.cbOrderType.UseVisualStyleBackColor = true;
            // 
            // cbOrderDuration
            // 
            resources.ApplyResources(this.cbOrderDuration, "cbOrderDuration");
            this.cbOrderDuration.Name = "cbOrderDuration";
            this.cbOrderDuration.UseVisualStyleBackColor = true;
            // 
            // ParametersControl
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.cbOrderDuration);
            this.Controls.Add(this.cbOrderType);
            this.Controls.Add(this.cbAmount);
            this.Controls.Add(this.cbInstrument);
            this.Controls.Add(this.cbAccount);
            this.Controls.Add(this.orderDurationSelector);
            this.Controls.Add(this.orderTypeSelector);
            this.Controls.Add(this.instrumentSelector);
            this.Controls.Add(this.amountSelector);
            this.Controls.Add(this.accountSelector);
            this.Name = "ParametersControl";
            this.ResumeLayout(false);

        }

        #endregion

        private Controls.AccountSelector accountSelector;
        private Controls.AmountSelector amountSelector;
        private Controls.InstrumentSelectorSingle instrumentSelector;
        private Controls.OrderTypeSelector orderTypeSelector;
        private Controls.OrderDurationSelector orderDurationSelector;
        private System.Windows.Forms.CheckBox cbAccount;
        private System.Windows.Forms.CheckBox cbInstrument;
        private System.Windows.Forms.CheckBox cbAmount;
        private System.Windows.Forms.CheckBox cbOrderType;
        private System.Windows.Forms.CheckBox cbOrderDuration;
    }
}
