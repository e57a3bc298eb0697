/*
 * Shows two read-only percentage figures, a yearly expense percent and a trailing commission,
 * above an optional disclaimer label, and resizes itself when the disclaimer is shown or hidden.
 * Callers either load a whole AaopInfo record with SetAaopInfo or clear everything with
 * ResetAaopInfo. Both go through the public properties, which hand off to private setters that
 * store the value and reformat the matching text box. The tooltip on the expense label is only
 * applied once a ToolTip provider has been assigned.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Windows.Forms;
using Dalneza.Mits2.Communication;
using System.Drawing;

using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// The designer-created panels, labels and text boxes are protected fields, so derived controls
    /// can reach them directly.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Legacy use if this class prohibits the protected fields to be private")]
    public class AaopInfoControl : UserControl
    {
        private double _yearlyExpensePercent;
        private double _trailingCommission;
        /// <summary>
        /// Starts false, so the constructor's request to show the disclaimer counts as a real
        /// change and runs the height calculation.
        /// </summary>
        private bool _aaopDisclaimerVisible;
        private ToolTip _tooltip;

        private System.ComponentModel.IContainer components;
        protected Panel panelInfo;
        protected TextBox txtTrailingCommission;
        protected TextBox txtYearlyExpensePercent;
        protected Label lblAaopTrailingCommission;
        protected Label lblAaopYearlyExpensePercent;
        protected Label lblAaopTitle;
        protected Panel panelDisclaimer;
        protected Label lblAaopDisclaimer;
        private ColorProvider colorProvider;

        public ToolTip ToolTipProvider
        {
            get { return _tooltip; }
            set
            {
                // Assigning a provider applies the tooltip at once; before that, UpdateTooltips
                // does nothing.
                _tooltip = value;
                this.UpdateTooltips();
            }
        }

        public double YearlyExpensePercent
        {
            get { return _yearlyExpensePercent; }
            set { this.SetYearlyExpensePercent(value); }
        }

        public double TrailingCommission
        {
            get { return _trailingCommission; }
            set { this.SetTrailingCommission(value); }
        }

        public string AaopDisclaimer
        {
            get { return this.lblAaopDisclaimer.Text; }
            set
            {
                this.lblAaopDisclaimer.Text = value;
            }
        }

        public bool AaopDisclaimerVisible
        {
            get { return _aaopDisclaimerVisible; }
            set { this.SetAaopDisclaimerVisible(value); }
        }

        public AaopInfoControl()
        {
            this.InitializeComponent();

            // Zero values are pushed through the setters so the text boxes show a formatted zero
            // instead of staying blank.
            this.SetYearlyExpensePercent(0);
            this.SetTrailingCommission(0);
            this.SetAaopDisclaimerVisible(true);

            // Usually a no-op here, because no tooltip provider can have been assigned yet during
            // construction.
            this.UpdateTooltips();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void SetYearlyExpensePercent(double value)
        {
            this._yearlyExpensePercent = value;

            // Only an exact zero takes the overload with the extra 0 argument; any other value,
            // however small, takes the shorter overload.
            this.txtYearlyExpensePercent.Text = (value == 0) ? Formatting.FormatPercent(this._yearlyExpensePercent, 0, true) :
                                                               Formatting.FormatPercent(this._yearlyExpensePercent, true);
        }

        private void SetTrailingCommission(double value)
        {
            this._trailingCommission = value;

            this.txtTrailingCommission.Text = (value == 0) ? Formatting.FormatPercent(this._trailingCommission, 0, true) :
                                                             Formatting.FormatPercent(this._trailingCommission, true);
        }

        private void SetAaopDisclaimerVisible(bool value)
        {
            // Height is recalculated only when visibility actually flips, so repeated calls with
            // the same value leave the size alone.
            if (this._aaopDisclaimerVisible != value)
            {
                this.lblAaopDisclaimer.Visible = this._aaopDisclaimerVisible = value;

                if (this._aaopDisclaimerVisible)
                {
                    // Example: with the label at Top 40 and Height 30, showing it sets Height to
                    // 72, two pixels below the label; hiding it sets Height to 39, which cuts the
                    // control off just above the label.
                    this.Height = this.lblAaopDisclaimer.Top + this.lblAaopDisclaimer.Height + 2;
                }
                else
                {
                    this.Height = this.lblAaopDisclaimer.Top - 1;
                }
            }
        }

        private void UpdateTooltips()
        {
            if (this.ToolTipProvider != null)
            {
                UIHelper.SetToolTip(this.ToolTipProvider, this.lblAaopYearlyExpensePercent,
                                    ClientStation.Strings.AaopInfoControlTooltip);
            }
        }

        public void SetAaopInfo(AaopInfo info)
        {
            this.YearlyExpensePercent = info.YearlyExpensePercent;
            this.TrailingCommission = info.TrailingCommission;
            // The disclaimer text comes from the resource table, not from info, and its visibility
            // then follows whether that string is empty.
            this.AaopDisclaimer = ClientStation.Resources.GetString("Aaop_Disclaimer");
            this.AaopDisclaimerVisible = !String.IsNullOrEmpty(this.AaopDisclaimer);
        }

        /// <summary>
        /// Clears both figures to a formatted zero, empties the disclaimer and hides it, which also
        /// shrinks the control.
        /// </summary>
        public void ResetAaopInfo()
        {
            this.YearlyExpensePercent = 0;
            this.TrailingCommission = 0;
            this.AaopDisclaimer = String.Empty;
            this.AaopDisclaimerVisible = false;
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AaopInfoControl));
            this.panelInfo = new Panel();
            this.txtTrailingCommission = new TextBox();
            this.txtYearlyExpensePercent = new TextBox();
            this.lblAaopTrailingCommission = new Label();
            this.lblAaopYearlyExpensePercent = new Label();
            this.lblAaopTitle = new Label();
            this.panelDisclaimer = new Panel();
            this.lblAaopDisclaimer = new Label();
            this.colorProvider = new ColorProvider(this.components);
            this.panelInfo.SuspendLayout();
            this.panelDisclaimer.SuspendLayout();
            this.SuspendLayout();
            //
            // panelInfo
            //
            resources.ApplyResources(this.panelInfo, "panelInfo");
            this.panelInfo.Controls.Add(this.txtTrailingCommission);
            this.panelInfo.Controls.Add(this.txtYearlyExpensePercent);
            this.panelInfo.Controls.Add(this.lblAaopTrailingCommission);
            this.panelInfo.Controls.Add(this.lblAaopYearlyExpensePercent);
            this.panelInfo.Controls.Add(this.lblAaopTitle);
            this.panelInfo.Name = "panelInfo";
            //
            // txtTrailingCommission
            //
            this.txtTrailingCommission.BackColor = Color.WhiteSmoke;
            this.colorProvider.SetBackColorType(this.txtTrailingCommission, ColorType.Informational);
            this.txtTrailingCommission.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtTrailingCommission, "txtTrailingCommission");
            this.txtTrailingCommission.Name = "txtTrailingCommission";
            this.txtTrailingCommission.ReadOnly = true;
            this.txtTrailingCommission.TabStop = false;
            //
            // txtYearlyExpensePercent
            //
            this.txtYearlyExpensePercent.BackColor = Color.WhiteSmoke;
            this.colorProvider.SetBackColorType(this.txtYearlyExpensePercent, ColorType.Informational);
            this.txtYearlyExpensePercent.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtYearlyExpensePercent, "txtYearlyExpensePercent");
            this.txtYearlyExpensePercent.Name = "txtYearlyExpensePercent";
            this.txtYearlyExpensePercent.ReadOnly = true;
            this.txtYearlyExpensePercent.TabStop = false;
            //
            // lblAaopTrailingCommission
            //
            resources.ApplyResources(this.lblAaopTrailingCommission, "lblAaopTrailingCommission");
            this.lblAaopTrailingCommission.Name = "lblAaopTrailingCommission";
            //
            // lblAaopYearlyExpensePercent
            //
            resources.ApplyResources(this.lblAaopYearlyExpensePercent, "lblAaopYearlyExpensePercent");
            this.lblAaopYearlyExpensePercent.Name = "lblAaopYearlyExpensePercent";
            //
            // lblAaopTitle
            //
            resources.ApplyResources(this.lblAaopTitle, "lblAaopTitle");
            this.lblAaopTitle.Name = "lblAaopTitle";
            //
            // panelDisclaimer
            //
            resources.ApplyResources(this.panelDisclaimer, "panelDisclaimer");
            this.panelDisclaimer.Controls.Add(this.lblAaopDisclaimer);
            this.panelDisclaimer.Name = "panelDisclaimer";
            //
            // lblAaopDisclaimer
            //
            resources.ApplyResources(this.lblAaopDisclaimer, "lblAaopDisclaimer");
            this.lblAaopDisclaimer.Name = "lblAaopDisclaimer";
            //
            // AaopInfoControl
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(this.panelDisclaimer);
            this.Controls.Add(this.panelInfo);
            this.Name = "AaopInfoControl";
            this.panelInfo.ResumeLayout(false);
            this.panelInfo.PerformLayout();
            this.panelDisclaimer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
