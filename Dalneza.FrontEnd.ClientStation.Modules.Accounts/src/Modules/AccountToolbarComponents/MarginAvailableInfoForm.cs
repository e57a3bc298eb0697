/*
 * Shows a breakdown of an account's margin figures as a stack of caption/value rows, filled from
 * the inherited Balance. InitializeComponent builds and places the rows once.
 * UpdateMarginAvailableInfo then rewrites their text, color and visibility on load and on each
 * OnBalanceChanged call. There are two sets of margin rows. Initial-plus-maintenance rows show
 * when InitialMarginAvailable is a number, and a single maintenance set shows when it is NaN.
 * Intraday discount rows are hidden when the discount is effectively zero.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents
{
    /// <summary>
    /// The class hierarchy supplies Balance, PanelMain and the OnBalanceChanged hook that this form
    /// overrides.
    /// </summary>
    public class MarginAvailableInfoForm : InfoFormBase
    {
        #region Private fields

        /// <summary>
        /// InitializeComponent never assigns this container, so Dispose's null check skips it.
        /// </summary>
        private IContainer components = null;
        private CaptionValuePanel cvsAccountValue;
        private CaptionValuePanel cvsOtherCollateral;
        private CaptionValuePanel cvsNotAvailableAsMargin;
        /// <summary>
        /// The three Initial rows and the three Maintenance rows belong to the two-tier mode. The
        /// three rows without a prefix belong to the single mode. No row from one group is visible
        /// at the same time as a row from the other.
        /// </summary>
        private CaptionValuePanel cvsInitialUsedForMargin;
        private CaptionValuePanel cvsInitialIntradayMarginDiscount;
        private CaptionValuePanel cvsInitialMarginAvailable;
        private CaptionValuePanel cvsMaintenanceUsedForMargin;
        private CaptionValuePanel cvsMaintenanceIntradayMarginDiscount;
        private CaptionValuePanel cvsMaintenanceMarginAvailable;
        private CaptionValuePanel cvsUsedForMargin;
        private CaptionValuePanel cvsIntradayMarginDiscount;
        private CaptionValuePanel cvsMarginAvailable;
        private CaptionValuePanel cvsVariationMargin;
        private CaptionValuePanel cvsVariationThreshold;
        private CaptionValuePanel cvsNetExposure;
        private CaptionValuePanel cvsExposureCoverage;
        private TableLayoutPanel tblLayout;

        #endregion // Private fields

        #region Constructor

        public MarginAvailableInfoForm()
        {
            // This must run first, because the bold fonts below are derived from the fonts it
            // applies to the rows.
            this.InitializeComponent();

            // Make some fonts bold manually as change in Font attribute on PanelNumberValue does not reflect onto these components
            this.cvsInitialMarginAvailable.Font = new Font(this.cvsInitialMarginAvailable.Font, FontStyle.Bold);
            this.cvsMaintenanceMarginAvailable.Font = new Font(this.cvsMaintenanceMarginAvailable.Font, FontStyle.Bold);
            this.cvsMarginAvailable.Font = new Font(this.cvsMarginAvailable.Font, FontStyle.Bold);
        }

        #endregion // Constructor

        #region Protected externally called methods

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Filling after base.OnLoad shows values on first display without waiting for a
            // balance change.
            this.UpdateMarginAvailableInfo();
        }

        protected override void OnBalanceChanged()
        {
            this.UpdateMarginAvailableInfo();
        }

        #endregion // Protected externally called methods

        #region Private methods

        /// <summary>
        /// Writes every row from Balance in a fixed order. The mode flag decides which margin group
        /// is visible. Each row's color comes from GetValueColor applied to a single raw figure.
        /// </summary>
        private void UpdateMarginAvailableInfo()
        {
            if (this.Balance != null)
            {
                this.cvsAccountValue.Value = AccountToolbarUtil.FormatCurrency(this.Balance.AccountValue, true);
                this.cvsAccountValue.ValueForeColor = AccountToolbarUtil.GetValueColor(this.Balance.AccountValue);

                this.cvsOtherCollateral.Value = AccountToolbarUtil.FormatCurrency(this.Balance.OtherCollateral, true);
                this.cvsOtherCollateral.ValueForeColor = AccountToolbarUtil.GetValueColor(this.Balance.OtherCollateral);

                this.cvsNotAvailableAsMargin.Value = AccountToolbarUtil.FormatCurrency(this.Balance.MaintenanceCollateralDeduction, true);
                this.cvsNotAvailableAsMargin.ValueForeColor = AccountToolbarUtil.GetValueColor(this.Balance.MaintenanceCollateralDeduction);

                // NaN selects single mode. For example, NaN gives false, so the UsedForMargin,
                // IntradayMarginDiscount and MarginAvailable rows show the maintenance figures. A
                // value such as 2500.0 gives true and shows the six initial and maintenance rows
                // instead.
                var isInitialMode = !double.IsNaN(this.Balance.InitialMarginAvailable);

                this.cvsInitialUsedForMargin.Visible = isInitialMode;
                // The text shows the requirement net of the intraday discount, but the color
                // follows the gross requirement. For example, a requirement of 1000 with a
                // discount of 200 shows 800, colored from 1000.
                this.cvsInitialUsedForMargin.Value = AccountToolbarUtil.FormatCurrency(this.Balance.InitialMarginRequired - this.Balance.InitialIntradayMarginDiscount, true);
                this.cvsInitialUsedForMargin.ValueForeColor = AccountToolbarUtil.GetValueColor(this.Balance.InitialMarginRequired);

                // The discount is compared with zero using AlmostEqual2 with argument 10. A match
                // hides the row in either mode; otherwise the row follows the mode flag.
                if (MathHelper.AlmostEqual2(this.Balance.InitialIntradayMarginDiscount, 0.0, 10))
                {
                    this.cvsInitialIntradayMarginDiscount.Visible = false;
                }
                else
                {
                    this.cvsInitialIntradayMarginDiscount.Visible = isInitialMode;
                    this.cvsInitialIntradayMarginDiscount.Value = AccountToolbarUtil.FormatCurrency(this.Balance.InitialIntradayMarginDiscount, true);
                    this.cvsInitialIntradayMarginDiscount.ValueForeColor = AccountToolbarUtil.GetValueColor(this.Balance.InitialIntradayMarginDiscount);
                }

                this.cvsInitialMarginAvailable.Visible = isInitialMode;
                this.cvsInitialMarginAvailable.Value = AccountToolbarUtil.FormatCurrency(this.Balance.InitialMarginAvailable, true);
                this.cvsInitialMarginAvailable.ValueForeColor = AccountToolbarUtil.GetValueColor(this.Balance.InitialMarginAvailable);

                this.cvsMaintenanceUsedForMargin.Visible = isInitialMode;
                // This follows the same net-of-discount pattern as the initial row, using the
                // maintenance requirement and discount.
                this.cvsMaintenanceUsedForMargin.Value = AccountToolbarUtil.FormatCurrency(this.Balance.MaintenanceMarginRequired - this.Balance.MaintenanceIntradayMarginDiscount, true);
                this.cvsMaintenanceUsedForMargin.ValueForeColor = AccountToolbarUtil.GetValueColor(this.Balance.MaintenanceMarginRequired);

                if (MathHelper.AlmostEqual2(this.Balance.MaintenanceIntradayMarginDiscount, 0.0, 10))
                {
                    this.cvsMaintenanceIntradayMarginDiscount.Visible = false;
                }
                else
                {
                    this.cvsMaintenanceIntradayMarginDiscount.Visible = isInitialMode;
                    this.cvsMaintenanceIntradayMarginDiscount.Value = AccountToolbarUtil.FormatCurrency(this.Balance.MaintenanceIntradayMarginDiscount, true);
                    this.cvsMaintenanceIntradayMarginDiscount.ValueForeColor = AccountToolbarUtil.GetValueColor(this.Balance.MaintenanceIntradayMarginDiscount);
                }

                this.cvsMaintenanceMarginAvailable.Visible = isInitialMode;
                this.cvsMaintenanceMarginAvailable.Value = AccountToolbarUtil.FormatCurrency(this.Balance.MaintenanceMarginAvailable, true);
                this.cvsMaintenanceMarginAvailable.ValueForeColor = AccountToolbarUtil.GetValueColor(this.Balance.MaintenanceMarginAvailable);

                // This repeats the maintenance calculation of the row above. The two rows never
                // show together because their Visible flags are opposites.
                this.cvsUsedForMargin.Visible = !isInitialMode;
                this.cvsUsedForMargin.Value = AccountToolbarUtil.FormatCurrency(this.Balance.MaintenanceMarginRequired - this.Balance.MaintenanceIntradayMarginDiscount, true);
                this.cvsUsedForMargin.ValueForeColor = AccountToolbarUtil.GetValueColor(this.Balance.MaintenanceMarginRequired);

                // In single mode, a zero discount also swaps the caption, so the row reads as a
                // plain requirement. A non-zero discount restores the standard caption and shows
                // the discount row beneath it.
                if (MathHelper.AlmostEqual2(this.Balance.MaintenanceIntradayMarginDiscount, 0.0, 10))
                {
                    this.cvsUsedForMargin.Caption = Strings.MarginAvailableInforFormMarginRequiredNoDiscount;
                    this.cvsIntradayMarginDiscount.Visible = false;
                }
                else
                {
                    this.cvsUsedForMargin.Caption = Strings.MarginAvailableInforFormStandardMarginRequired;
                    this.cvsIntradayMarginDiscount.Visible = !isInitialMode;
                    this.cvsIntradayMarginDiscount.Value = AccountToolbarUtil.FormatCurrency(this.Balance.MaintenanceIntradayMarginDiscount, true);
                    this.cvsIntradayMarginDiscount.ValueForeColor = AccountToolbarUtil.GetValueColor(this.Balance.MaintenanceIntradayMarginDiscount);
                }

                this.cvsMarginAvailable.Visible = !isInitialMode;
                this.cvsMarginAvailable.Value = AccountToolbarUtil.FormatCurrency(this.Balance.MaintenanceMarginAvailable, true);
                this.cvsMarginAvailable.ValueForeColor = AccountToolbarUtil.GetValueColor(this.Balance.MaintenanceMarginAvailable);

                // The variation rows follow their own NaN checks, independent of the mode. Their
                // text is still formatted while hidden.
                this.cvsVariationMargin.Visible = !double.IsNaN(this.Balance.VariationMargin);
                this.cvsVariationMargin.Value = AccountToolbarUtil.FormatCurrency(this.Balance.VariationMargin, true);
                this.cvsVariationMargin.ValueForeColor = AccountToolbarUtil.GetValueColor(this.Balance.VariationMargin);

                this.cvsVariationThreshold.Visible = !double.IsNaN(this.Balance.VariationThreshold);
                this.cvsVariationThreshold.Value = AccountToolbarUtil.FormatCurrency(this.Balance.VariationThreshold, true);
                this.cvsVariationThreshold.ValueForeColor = AccountToolbarUtil.GetValueColor(this.Balance.VariationThreshold);

                this.cvsNetExposure.Value = AccountToolbarUtil.FormatCurrency(this.Balance.NetExposure, true);
                this.cvsNetExposure.ValueForeColor = AccountToolbarUtil.GetValueColor(this.Balance.NetExposure);

                // contrary to all the other percentages on the balance such as DiscountRate and LtvThreshold, MaintenanceExposureCoverage 
                // is provided in percentage format (e.g. 100% would be 100) while the formatter expects it to be in ratio format (e.g. 100% = 1)
                this.cvsExposureCoverage.Value = Formatting.FormatPercent(this.Balance.MaintenanceExposureCoverage / 100, 1, true);
                // The color is taken from the unscaled figure: a coverage of 150 reaches
                // FormatPercent as 1.5, while GetValueColor still receives 150.
                this.cvsExposureCoverage.ValueForeColor = AccountToolbarUtil.GetValueColor(this.Balance.MaintenanceExposureCoverage);
            }
            else
            {
                // Only the Value text is cleared. Visibility, colors and captions keep whatever
                // the last balance set.
                this.cvsAccountValue.Value = "";
                this.cvsOtherCollateral.Value = "";
                this.cvsNotAvailableAsMargin.Value = "";
                this.cvsInitialUsedForMargin.Value = "";
                this.cvsInitialIntradayMarginDiscount.Value = "";
                this.cvsInitialMarginAvailable.Value = "";
                this.cvsMaintenanceUsedForMargin.Value = "";
                this.cvsMaintenanceIntradayMarginDiscount.Value = "";
                this.cvsMaintenanceMarginAvailable.Value = "";
                this.cvsUsedForMargin.Value = "";
                this.cvsIntradayMarginDiscount.Value = "";
                this.cvsMarginAvailable.Value = "";
                this.cvsNetExposure.Value = "";
                this.cvsExposureCoverage.Value = "";
            }
        }

        #endregion // Private methods

        #region Component Designer generated code

        /// <summary>
        /// The designer container is disposed only on explicit disposal; the base then releases the
        /// form and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the rows and applies their layout and text from the form's resources. It adds
        /// them to a one-column table in display order, from account value at index 0 to exposure
        /// coverage at index 15.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(MarginAvailableInfoForm));
            this.cvsAccountValue = new Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents.CaptionValuePanel();
            this.cvsOtherCollateral = new Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents.CaptionValuePanel();
            this.cvsNotAvailableAsMargin = new Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents.CaptionValuePanel();
            this.cvsUsedForMargin = new Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents.CaptionValuePanel();
            this.cvsMarginAvailable = new Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents.CaptionValuePanel();
            this.cvsVariationThreshold = new Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents.CaptionValuePanel();
            this.cvsVariationMargin = new Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents.CaptionValuePanel();
            this.cvsNetExposure = new Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents.CaptionValuePanel();
            this.cvsExposureCoverage = new Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents.CaptionValuePanel();
            this.tblLayout = new System.Windows.Forms.TableLayoutPanel();
            this.cvsInitialUsedForMargin = new Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents.CaptionValuePanel();
            this.cvsInitialIntradayMarginDiscount = new Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents.CaptionValuePanel();
            this.cvsInitialMarginAvailable = new Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents.CaptionValuePanel();
            this.cvsMaintenanceUsedForMargin = new Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents.CaptionValuePanel();
            this.cvsMaintenanceIntradayMarginDiscount = new Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents.CaptionValuePanel();
            this.cvsMaintenanceMarginAvailable = new Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents.CaptionValuePanel();
            this.cvsIntradayMarginDiscount = new Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents.CaptionValuePanel();
            this.PanelMain.SuspendLayout();
            this.tblLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.tblLayout);
            resources.ApplyResources(this.PanelMain, "PanelMain");
            // 
            // cvsAccountValue
            // 
            resources.ApplyResources(this.cvsAccountValue, "cvsAccountValue");
            this.cvsAccountValue.BackColor = System.Drawing.Color.Transparent;
            this.cvsAccountValue.Name = "cvsAccountValue";
            // 
            // cvsOtherCollateral
            // 
            resources.ApplyResources(this.cvsOtherCollateral, "cvsOtherCollateral");
            this.cvsOtherCollateral.BackColor = System.Drawing.Color.Transparent;
            this.cvsOtherCollateral.Name = "cvsOtherCollateral";
            // 
            // cvsNotAvailableAsMargin
            // 
            resources.ApplyResources(this.cvsNotAvailableAsMargin, "cvsNotAvailableAsMargin");
            this.cvsNotAvailableAsMargin.BackColor = System.Drawing.Color.Transparent;
            this.cvsNotAvailableAsMargin.Name = "cvsNotAvailableAsMargin";
            // 
            // cvsUsedForMargin
            // 
            resources.ApplyResources(this.cvsUsedForMargin, "cvsUsedForMargin");
            this.cvsUsedForMargin.BackColor = System.Drawing.Color.Transparent;
            this.cvsUsedForMargin.Name = "cvsUsedForMargin";
            // 
            // cvsMarginAvailable
            // 
            resources.ApplyResources(this.cvsMarginAvailable, "cvsMarginAvailable");
            this.cvsMarginAvailable.BackColor = System.Drawing.Color.Transparent;
            this.cvsMarginAvailable.Name = "cvsMarginAvailable";
            // 
            // cvsVariationThreshold
            // 
            resources.ApplyResources(this.cvsVariationThreshold, "cvsVariationThreshold");
            this.cvsVariationThreshold.BackColor = System.Drawing.Color.Transparent;
            this.cvsVariationThreshold.Name = "cvsVariationThreshold";
            // 
            // cvsVariationMargin
            // 
            resources.ApplyResources(this.cvsVariationMargin, "cvsVariationMargin");
            this.cvsVariationMargin.BackColor = System.Drawing.Color.Transparent;
            this.cvsVariationMargin.Name = "cvsVariationMargin";
            // 
            // cvsNetExposure
            // 
            resources.ApplyResources(this.cvsNetExposure, "cvsNetExposure");
            this.cvsNetExposure.BackColor = System.Drawing.Color.Transparent;
            this.cvsNetExposure.Name = "cvsNetExposure";
            // 
            // cvsExposureCoverage
            // 
            resources.ApplyResources(this.cvsExposureCoverage, "cvsExposureCoverage");
            this.cvsExposureCoverage.BackColor = System.Drawing.Color.Transparent;
            this.cvsExposureCoverage.Name = "cvsExposureCoverage";
            // 
            // tblLayout
            // 
            resources.ApplyResources(this.tblLayout, "tblLayout");
            this.tblLayout.Controls.Add(this.cvsAccountValue, 0, 0);
            this.tblLayout.Controls.Add(this.cvsOtherCollateral, 0, 1);
            this.tblLayout.Controls.Add(this.cvsNotAvailableAsMargin, 0, 2);
            this.tblLayout.Controls.Add(this.cvsInitialUsedForMargin, 0, 3);
            this.tblLayout.Controls.Add(this.cvsInitialIntradayMarginDiscount, 0, 4);
            this.tblLayout.Controls.Add(this.cvsInitialMarginAvailable, 0, 5);
            this.tblLayout.Controls.Add(this.cvsMaintenanceUsedForMargin, 0, 6);
            this.tblLayout.Controls.Add(this.cvsMaintenanceIntradayMarginDiscount, 0, 7);
            this.tblLayout.Controls.Add(this.cvsMaintenanceMarginAvailable, 0, 8);
            this.tblLayout.Controls.Add(this.cvsUsedForMargin, 0, 9);
            this.tblLayout.Controls.Add(this.cvsIntradayMarginDiscount, 0, 10);
            this.tblLayout.Controls.Add(this.cvsMarginAvailable, 0, 11);
            this.tblLayout.Controls.Add(this.cvsVariationMargin, 0, 12);
            this.tblLayout.Controls.Add(this.cvsVariationThreshold, 0, 13);
            this.tblLayout.Controls.Add(this.cvsNetExposure, 0, 14);
            this.tblLayout.Controls.Add(this.cvsExposureCoverage, 0, 15);
            this.tblLayout.Name = "tblLayout";
            // 
            // cvsInitialUsedForMargin
            // 
            resources.ApplyResources(this.cvsInitialUsedForMargin, "cvsInitialUsedForMargin");
            this.cvsInitialUsedForMargin.BackColor = System.Drawing.Color.Transparent;
            this.cvsInitialUsedForMargin.Name = "cvsInitialUsedForMargin";
            // 
            // cvsInitialIntradayMarginDiscount
            // 
            resources.ApplyResources(this.cvsInitialIntradayMarginDiscount, "cvsInitialIntradayMarginDiscount");
            this.cvsInitialIntradayMarginDiscount.BackColor = System.Drawing.Color.Transparent;
            this.cvsInitialIntradayMarginDiscount.Name = "cvsInitialIntradayMarginDiscount";
            // 
            // cvsInitialMarginAvailable
            // 
            resources.ApplyResources(this.cvsInitialMarginAvailable, "cvsInitialMarginAvailable");
            this.cvsInitialMarginAvailable.BackColor = System.Drawing.Color.Transparent;
            this.cvsInitialMarginAvailable.Name = "cvsInitialMarginAvailable";
            // 
            // cvsMaintenanceUsedForMargin
            // 
            resources.ApplyResources(this.cvsMaintenanceUsedForMargin, "cvsMaintenanceUsedForMargin");
            this.cvsMaintenanceUsedForMargin.BackColor = System.Drawing.Color.Transparent;
            this.cvsMaintenanceUsedForMargin.Name = "cvsMaintenanceUsedForMargin";
            // 
            // cvsMaintenanceIntradayMarginDiscount
            // 
            resources.ApplyResources(this.cvsMaintenanceIntradayMarginDiscount, "cvsMaintenanceIntradayMarginDiscount");
            this.cvsMaintenanceIntradayMarginDiscount.BackColor = System.Drawing.Color.Transparent;
            this.cvsMaintenanceIntradayMarginDiscount.Name = "cvsMaintenanceIntradayMarginDiscount";
            // 
            // cvsMaintenanceMarginAvailable
            // 
            resources.ApplyResources(this.cvsMaintenanceMarginAvailable, "cvsMaintenanceMarginAvailable");
            this.cvsMaintenanceMarginAvailable.BackColor = System.Drawing.Color.Transparent;
            this.cvsMaintenanceMarginAvailable.Name = "cvsMaintenanceMarginAvailable";
            // 
            // cvsIntradayMarginDiscount
            // 
            resources.ApplyResources(this.cvsIntradayMarginDiscount, "cvsIntradayMarginDiscount");
            this.cvsIntradayMarginDiscount.BackColor = System.Drawing.Color.Transparent;
            this.cvsIntradayMarginDiscount.Name = "cvsIntradayMarginDiscount";
            // 
            // MarginAvailableInfoForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "MarginAvailableInfoForm";
            this.PanelMain.ResumeLayout(false);
            this.PanelMain.PerformLayout();
            this.tblLayout.ResumeLayout(false);
            this.tblLayout.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion // Component Designer generated code
    }
}
