namespace Dalneza.FrontEnd.ClientStation.Controls
{
    partial class EditAmountsForm
    {
        private System.ComponentModel.Container components;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditAmountsForm));
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnReset = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.panelDefaultFormat = new System.Windows.Forms.Panel();
            this.comboBoxDefaultFormat = new System.Windows.Forms.ComboBox();
            this.labelDefaultFormat = new System.Windows.Forms.Label();
            this.pnlGroupBoxes = new System.Windows.Forms.Panel();
            this.tclAmounts = new System.Windows.Forms.TabControl();
            this.tapBaseUnits = new System.Windows.Forms.TabPage();
            this.cacBaseUnits = new Controls.Amount.CustomAmountsControl();
            this.tapCurrencyPerTick = new System.Windows.Forms.TabPage();
            this.cacCurrencyPerTick = new Controls.Amount.CustomAmountsControl();
            this.tapNominalValue = new System.Windows.Forms.TabPage();
            this.cacNominalValue = new Controls.Amount.CustomAmountsControl();
            this.tapOrders = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.orderDistances = new OrderDistancesControl();
            this.pnlButtons.SuspendLayout();
            this.panelDefaultFormat.SuspendLayout();
            this.pnlGroupBoxes.SuspendLayout();
            this.tclAmounts.SuspendLayout();
            this.tapBaseUnits.SuspendLayout();
            this.tapCurrencyPerTick.SuspendLayout();
            this.tapNominalValue.SuspendLayout();
            this.tapOrders.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnReset);
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnOk);
            resources.ApplyResources(this.pnlButtons, "pnlButtons");
            this.pnlButtons.Name = "pnlButtons";
            // 
            // btnReset
            // 
            resources.ApplyResources(this.btnReset, "btnReset");
            this.btnReset.Name = "btnReset";
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Name = "btnOk";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // panelDefaultFormat
            // 
            this.panelDefaultFormat.Controls.Add(this.comboBoxDefaultFormat);
            this.panelDefaultFormat.Controls.Add(this.labelDefaultFormat);
            resources.ApplyResources(this.panelDefaultFormat, "panelDefaultFormat");
            this.panelDefaultFormat.Name = "panelDefaultFormat";
            // 
            // comboBoxDefaultFormat
            // 
            this.comboBoxDefaultFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDefaultFormat.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxDefaultFormat, "comboBoxDefaultFormat");
            this.comboBoxDefaultFormat.Name = "comboBoxDefaultFormat";
            // 
            // labelDefaultFormat
            // 
            resources.ApplyResources(this.labelDefaultFormat, "labelDefaultFormat");
            this.labelDefaultFormat.Name = "labelDefaultFormat";
            // 
            // pnlGroupBoxes
            // 
            this.pnlGroupBoxes.Controls.Add(this.tclAmounts);
            resources.ApplyResources(this.pnlGroupBoxes, "pnlGroupBoxes");
            this.pnlGroupBoxes.Name = "pnlGroupBoxes";
            // 
            // tclAmounts
            // 
            this.tclAmounts.Controls.Add(this.tapBaseUnits);
            this.tclAmounts.Controls.Add(this.tapCurrencyPerTick);
            this.tclAmounts.Controls.Add(this.tapNominalValue);
            this.tclAmounts.Controls.Add(this.tapOrders);
            resources.ApplyResources(this.tclAmounts, "tclAmounts");
            this.tclAmounts.Name = "tclAmounts";
            this.tclAmounts.SelectedIndex = 0;
            // 
            // tapBaseUnits
            // 
            this.tapBaseUnits.Controls.Add(this.cacBaseUnits);
            resources.ApplyResources(this.tapBaseUnits, "tapBaseUnits");
            this.tapBaseUnits.Name = "tapBaseUnits";
            this.tapBaseUnits.UseVisualStyleBackColor = true;
            // 
            // cacBaseUnits
            // 
            resources.ApplyResources(this.cacBaseUnits, "cacBaseUnits");
            this.cacBaseUnits.Name = "cacBaseUnits";
            // 
            // tapCurrencyPerTick
            // 
            this.tapCurrencyPerTick.Controls.Add(this.cacCurrencyPerTick);
            resources.ApplyResources(this.tapCurrencyPerTick, "tapCurrencyPerTick");
            this.tapCurrencyPerTick.Name = "tapCurrencyPerTick";
            this.tapCurrencyPerTick.UseVisualStyleBackColor = true;
            // 
            // cacCurrencyPerTick
            // 
            resources.ApplyResources(this.cacCurrencyPerTick, "cacCurrencyPerTick");
            this.cacCurrencyPerTick.Name = "cacCurrencyPerTick";
            // 
            // tapNominalValue
            // 
            this.tapNominalValue.Controls.Add(this.cacNominalValue);
            resources.ApplyResources(this.tapNominalValue, "tapNominalValue");
            this.tapNominalValue.Name = "tapNominalValue";
            this.tapNominalValue.UseVisualStyleBackColor = true;
            // 
            // cacNominalValue
            // 
            resources.ApplyResources(this.cacNominalValue, "cacNominalValue");
            this.cacNominalValue.Name = "cacNominalValue";
            // 
            // tapOrders
            // 
            this.tapOrders.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.tapOrders, "tapOrders");
            this.tapOrders.Name = "tapOrders";
            this.tapOrders.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.orderDistances);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // orderDistances
            // 
            resources.ApplyResources(this.orderDistances, "orderDistances");
            this.orderDistances.Name = "orderDistances";
            // 
            // EditAmountsForm
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.pnlGroupBoxes);
            this.Controls.Add(this.panelDefaultFormat);
            this.Controls.Add(this.pnlButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditAmountsForm";
            this.ShowInTaskbar = false;
            this.pnlButtons.ResumeLayout(false);
            this.panelDefaultFormat.ResumeLayout(false);
            this.pnlGroupBoxes.ResumeLayout(false);
            this.tclAmounts.ResumeLayout(false);
            this.tapBaseUnits.ResumeLayout(false);
            this.tapCurrencyPerTick.ResumeLayout(false);
            this.tapNominalValue.ResumeLayout(false);
            this.tapOrders.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.Button btnReset;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Panel panelDefaultFormat;
        private System.Windows.Forms.ComboBox comboBoxDefaultFormat;
        private System.Windows.Forms.Label labelDefaultFormat;
        private System.Windows.Forms.Panel pnlGroupBoxes;
        private System.Windows.Forms.TabControl tclAmounts;
        private System.Windows.Forms.TabPage tapBaseUnits;
        private Controls.Amount.CustomAmountsControl cacBaseUnits;
        private System.Windows.Forms.TabPage tapCurrencyPerTick;
        private Controls.Amount.CustomAmountsControl cacCurrencyPerTick;
        private System.Windows.Forms.TabPage tapNominalValue;
        private Controls.Amount.CustomAmountsControl cacNominalValue;
        private System.Windows.Forms.TabPage tapOrders;
        private System.Windows.Forms.GroupBox groupBox1;
        private OrderDistancesControl orderDistances;
    }
}
