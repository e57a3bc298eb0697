namespace Dalneza.FrontEnd.ClientStation.Modules.ContractOptions.OptionsChain
{
    partial class OptionChainHeading
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionChainHeading));
            this._callsLabel = new System.Windows.Forms.Label();
            this._putsLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _callsLabel
            // 
            this._callsLabel.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this._callsLabel, "_callsLabel");
            this._callsLabel.Name = "_callsLabel";
            // 
            // _putsLabel
            // 
            resources.ApplyResources(this._putsLabel, "_putsLabel");
            this._putsLabel.Name = "_putsLabel";
            // 
            // OptionChainHeading
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._putsLabel);
            this.Controls.Add(this._callsLabel);
            this.Name = "OptionChainHeading";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label _callsLabel;
        private System.Windows.Forms.Label _putsLabel;
    }
}
