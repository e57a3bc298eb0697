namespace Dalneza.FrontEnd.ClientStation.Modules
{
    using System.Windows.Forms;

    partial class ContractOptionsExercisePosition
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Dalneza.FrontEnd.ClientStation.Controls.ColorProvider colorProvider;
        private Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider validationProvider;
        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.Label labelCost;
        private System.Windows.Forms.TextBox textBoxPositionSummary;
        private System.Windows.Forms.TextBox textBoxCost;
        private System.Windows.Forms.TextBox textBoxEstProfitLoss;
        private System.Windows.Forms.TextBox textBoxExpiryDate;
        private System.Windows.Forms.Label labelEstProfit;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelAmount;
        private System.Windows.Forms.Panel panelOrderInput;
        private Dalneza.FrontEnd.ClientStation.Controls.AmountUpDown amountUpDown;
        private TextBox textBoxLastTradingDate;
        private Label labelExpiryDate;
        private Label labelLastTradingDate;

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContractOptionsExercisePosition));
            this.colorProvider = new Dalneza.FrontEnd.ClientStation.Controls.ColorProvider(this.components);
            this.textBoxPositionSummary = new System.Windows.Forms.TextBox();
            this.textBoxCost = new System.Windows.Forms.TextBox();
            this.textBoxEstProfitLoss = new System.Windows.Forms.TextBox();
            this.textBoxExpiryDate = new System.Windows.Forms.TextBox();
            this.panelTop = new System.Windows.Forms.Panel();
            this.labelExpiryDate = new System.Windows.Forms.Label();
            this.labelCost = new System.Windows.Forms.Label();
            this.labelEstProfit = new System.Windows.Forms.Label();
            this.panelMain = new System.Windows.Forms.Panel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelAmount = new System.Windows.Forms.Label();
            this.panelOrderInput = new System.Windows.Forms.Panel();
            this.amountUpDown = new Dalneza.FrontEnd.ClientStation.Controls.AmountUpDown();
            this.validationProvider = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
            this.textBoxLastTradingDate = new System.Windows.Forms.TextBox();
            this.labelLastTradingDate = new System.Windows.Forms.Label();
            this.panelTop.SuspendLayout();
            this.panelMain.SuspendLayout();
            this.panelOrderInput.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // textBoxPositionSummary
            // 
            resources.ApplyResources(this.textBoxPositionSummary, "textBoxPositionSummary");
            this.textBoxPositionSummary.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxPositionSummary, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyField);
            this.textBoxPositionSummary.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxPositionSummary.Name = "textBoxPositionSummary";
            this.textBoxPositionSummary.ReadOnly = true;
            this.textBoxPositionSummary.TabStop = false;
            // 
            // textBoxCost
            // 
            this.textBoxCost.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxCost, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyField);
            this.textBoxCost.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxCost, "textBoxCost");
            this.textBoxCost.Name = "textBoxCost";
            this.textBoxCost.ReadOnly = true;
            this.textBoxCost.TabStop = false;
            // 
            // textBoxEstProfitLoss
            // 
            this.textBoxEstProfitLoss.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxEstProfitLoss, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyField);
            this.textBoxEstProfitLoss.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxEstProfitLoss, "textBoxEstProfitLoss");
            this.textBoxEstProfitLoss.Name = "textBoxEstProfitLoss";
            this.textBoxEstProfitLoss.ReadOnly = true;
            this.textBoxEstProfitLoss.TabStop = false;
            // 
            // textBoxExpiryDate
            // 
            this.textBoxExpiryDate.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxExpiryDate, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyField);
            this.textBoxExpiryDate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxExpiryDate, "textBoxExpiryDate");
            this.textBoxExpiryDate.Name = "textBoxExpiryDate";
            this.textBoxExpiryDate.ReadOnly = true;
            this.textBoxExpiryDate.TabStop = false;
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.textBoxLastTradingDate);
            this.panelTop.Controls.Add(this.labelLastTradingDate);
            this.panelTop.Controls.Add(this.textBoxExpiryDate);
            this.panelTop.Controls.Add(this.labelExpiryDate);
            this.panelTop.Controls.Add(this.labelCost);
            this.panelTop.Controls.Add(this.textBoxPositionSummary);
            this.panelTop.Controls.Add(this.textBoxCost);
            this.panelTop.Controls.Add(this.textBoxEstProfitLoss);
            this.panelTop.Controls.Add(this.labelEstProfit);
            resources.ApplyResources(this.panelTop, "panelTop");
            this.panelTop.Name = "panelTop";
            // 
            // labelExpiryDate
            // 
            resources.ApplyResources(this.labelExpiryDate, "labelExpiryDate");
            this.labelExpiryDate.Name = "labelExpiryDate";
            // 
            // labelCost
            // 
            resources.ApplyResources(this.labelCost, "labelCost");
            this.labelCost.Name = "labelCost";
            // 
            // labelEstProfit
            // 
            resources.ApplyResources(this.labelEstProfit, "labelEstProfit");
            this.labelEstProfit.Name = "labelEstProfit";
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.buttonOK);
            this.panelMain.Controls.Add(this.buttonCancel);
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Name = "panelMain";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.ButtonOkClick);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.ButtonCancelClick);
            // 
            // labelAmount
            // 
            resources.ApplyResources(this.labelAmount, "labelAmount");
            this.labelAmount.Name = "labelAmount";
            // 
            // panelOrderInput
            // 
            this.panelOrderInput.Controls.Add(this.amountUpDown);
            this.panelOrderInput.Controls.Add(this.labelAmount);
            resources.ApplyResources(this.panelOrderInput, "panelOrderInput");
            this.panelOrderInput.Name = "panelOrderInput";
            // 
            // amountUpDown
            // 
            this.amountUpDown.AmountText = "";
            resources.ApplyResources(this.amountUpDown, "amountUpDown");
            this.amountUpDown.Name = "amountUpDown";
            this.amountUpDown.AmountSelected += new System.EventHandler(this.AmountUpDownAmountSelected);
            // 
            // textBoxLastTradingDate
            // 
            this.textBoxLastTradingDate.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxLastTradingDate, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyField);
            this.textBoxLastTradingDate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxLastTradingDate, "textBoxLastTradingDate");
            this.textBoxLastTradingDate.Name = "textBoxLastTradingDate";
            this.textBoxLastTradingDate.ReadOnly = true;
            this.textBoxLastTradingDate.TabStop = false;
            // 
            // labelLastTradingDate
            // 
            resources.ApplyResources(this.labelLastTradingDate, "labelLastTradingDate");
            this.labelLastTradingDate.Name = "labelLastTradingDate";
            // 
            // ContractOptionsExercisePosition
            // 
            this.colorProvider.SetBackColorType(this, Dalneza.FrontEnd.ClientStation.ColorType.MainWindow);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.panelOrderInput);
            this.Controls.Add(this.panelTop);
            resources.ApplyResources(this, "$this");
            this.ModuleResizable = false;
            this.Name = "ContractOptionsExercisePosition";
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.panelMain.ResumeLayout(false);
            this.panelOrderInput.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion Windows Form Designer generated code
    }
}
