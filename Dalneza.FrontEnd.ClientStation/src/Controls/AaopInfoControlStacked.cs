/*
 * Rearranges the inherited AaopInfoControl so the disclaimer panel sits below the info panel,
 * changing only sizes and positions of the base controls.
 */
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Variant of AaopInfoControl where its internal layout is vertical (i.e. panelDisclaimer is under the panelInfo)
    /// </summary>
    public class AaopInfoControlStacked : AaopInfoControl
    {
        private IContainer components;

        public AaopInfoControlStacked() : base()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs after the base constructor, so these values replace the base layout; the disclaimer
        /// starts at y=83, the info panel's height.
        /// </summary>
        protected void InitializeComponent()
        {
            this.panelInfo.SuspendLayout();
            this.panelDisclaimer.SuspendLayout();
            this.SuspendLayout();
            // panelInfo
            this.panelInfo.Size = new System.Drawing.Size(278, 83);
            // txtTrailingCommission
            this.txtTrailingCommission.Location = new System.Drawing.Point(76, 59);
            this.txtTrailingCommission.Size = new System.Drawing.Size(104, 20);
            // txtYearlyExpensePercent
            this.txtYearlyExpensePercent.Location = new System.Drawing.Point(76, 27);
            this.txtYearlyExpensePercent.Size = new System.Drawing.Size(104, 20);
            // lblAaopTrailingCommission
            this.lblAaopTrailingCommission.Location = new System.Drawing.Point(8, 53);
            this.lblAaopTrailingCommission.Size = new System.Drawing.Size(64, 30);
            // panelDisclaimer
            this.panelDisclaimer.Location = new System.Drawing.Point(0, 83);
            this.panelDisclaimer.Size = new System.Drawing.Size(278, 34);
            // lblAaopDisclaimer
            this.lblAaopDisclaimer.Size = new System.Drawing.Size(267, 33);
            // AaopInfoControlStacked
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "AaopInfoControlStacked";
            this.Size = new System.Drawing.Size(278, 122);
            this.panelInfo.ResumeLayout(false);
            this.panelInfo.PerformLayout();
            this.panelDisclaimer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
