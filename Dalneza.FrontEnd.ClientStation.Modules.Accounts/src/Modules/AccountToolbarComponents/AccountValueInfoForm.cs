/*
 * Popup form that fills a row of caption/value panels from the Balance inherited from
 * InfoFormBase. It refreshes once on load and again each time the base Balance setter reports a
 * change through OnBalanceChanged. Each amount is formatted with decimals forced and colored by
 * its sign. The option row and the margin profit/loss rows show or hide depending on the balance.
 * With no Balance, only the value texts are cleared.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents
{
    /// <summary>
    /// Popup that shows computed Account Value components.
    /// </summary>
    public class AccountValueInfoForm : InfoFormBase
    {
        private IContainer components;
        private CaptionValuePanel cvpCostsToClose;
        private CaptionValuePanel cvpUnrealizedProfitLoss;
        private CaptionValuePanel cvpNonMarginPositions;
        private CaptionValuePanel cvpOptionPositions;
        private CaptionValuePanel cvpCashBalance;
        private CaptionValuePanel cvpAccountValue;
        private CaptionValuePanel cvpTransactionsNotBooked;
        private CaptionValuePanel cvpCashAvailable;
        private CaptionValuePanel cvpUnrealizedProfitLossOpen;
        private CaptionValuePanel cvpUnrealizedProfitLossClosed;
        private CaptionValuePanel cvpUnrealizedPositionsValue;
        private TableLayoutPanel tblLayout;

        public AccountValueInfoForm()
        {
            InitializeComponent();
            // These run after InitializeComponent because the panels are only created there. Each
            // new Font is derived from an existing font with the bold style applied.
            cvpCashAvailable.Font = new Font(cvpCashAvailable.Font, FontStyle.Bold);
            cvpUnrealizedPositionsValue.Font = new Font(cvpUnrealizedPositionsValue.Font, FontStyle.Bold);
            cvpAccountValue.Font = new Font(cvpUnrealizedPositionsValue.Font, FontStyle.Bold);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Filling the values after base loading makes the first display current even when
            // Balance was assigned before the form loaded. The setter only notifies on a change,
            // so there may be no later event.
            UpdateValueInfo();
        }

        /// <summary>
        /// Called by the InfoFormBase Balance setter only when a different value is assigned,
        /// including a switch to null.
        /// </summary>
        protected override void OnBalanceChanged()
        {
            UpdateValueInfo();
        }

        private void UpdateValueInfo()
        {
            if(Balance != null)
            {
                // Passing true forces decimals, so the one-billion cutoff in AccountToolbarUtil
                // never applies on this form.
                cvpCashBalance.Value = AccountToolbarUtil.FormatCurrency(Balance.CashBalance, true);
                cvpCashBalance.ValueForeColor = AccountToolbarUtil.GetValueColor(Balance.CashBalance);

                cvpTransactionsNotBooked.Value = AccountToolbarUtil.FormatCurrency(Balance.TransactionsNotBooked, true);
                cvpTransactionsNotBooked.ValueForeColor = AccountToolbarUtil.GetValueColor(Balance.TransactionsNotBooked);

                cvpCashAvailable.Value = AccountToolbarUtil.FormatCurrency(Balance.CashAvailable, true);
                cvpCashAvailable.ValueForeColor = AccountToolbarUtil.GetValueColor(Balance.CashAvailable);

                cvpNonMarginPositions.Value = AccountToolbarUtil.FormatCurrency(Balance.NonMarginPositions, true);
                cvpNonMarginPositions.ValueForeColor = AccountToolbarUtil.GetValueColor(Balance.NonMarginPositions);

                cvpOptionPositions.Value = AccountToolbarUtil.FormatCurrency(Balance.MarketValueOptionPositions, true);
                cvpOptionPositions.ValueForeColor = AccountToolbarUtil.GetValueColor(Balance.MarketValueOptionPositions);
                // The value is formatted before the visibility check, but the row is hidden when
                // the amount is NaN or exactly zero. For example, 12.5 is shown, while 0.0 and NaN
                // are hidden.
                cvpOptionPositions.Visible = !double.IsNaN(Balance.MarketValueOptionPositions) && Balance.MarketValueOptionPositions != 0;

                cvpUnrealizedProfitLoss.Value = AccountToolbarUtil.FormatCurrency(Balance.UnrealizedMarginProfitLoss, true);
                cvpUnrealizedProfitLoss.ValueForeColor = AccountToolbarUtil.GetValueColor(Balance.UnrealizedMarginProfitLoss);
                // The margin profit/loss total is shown only for balances that allow margin
                // trading.
                cvpUnrealizedProfitLoss.Visible = Balance.MarginTradingAllowed;

                cvpUnrealizedProfitLossOpen.Value = AccountToolbarUtil.FormatCurrency(Balance.UnrealizedMarginProfitLossOpen, true);
                cvpUnrealizedProfitLossOpen.ValueForeColor = AccountToolbarUtil.GetValueColor(Balance.UnrealizedMarginProfitLossOpen);
                // The open and closed split also requires netting mode. Because && short-circuits,
                // Balance.Client is read only when margin trading is allowed.
                cvpUnrealizedProfitLossOpen.Visible = Balance.MarginTradingAllowed && Balance.Client.NettingMode == Mits2.Communication.PositionNettingMode.Netting;

                cvpUnrealizedProfitLossClosed.Value = AccountToolbarUtil.FormatCurrency(Balance.UnrealizedMarginProfitLossClosed, true);
                cvpUnrealizedProfitLossClosed.ValueForeColor = AccountToolbarUtil.GetValueColor(Balance.UnrealizedMarginProfitLossClosed);
                cvpUnrealizedProfitLossClosed.Visible = Balance.MarginTradingAllowed && Balance.Client.NettingMode == Mits2.Communication.PositionNettingMode.Netting;

                cvpCostsToClose.Value = AccountToolbarUtil.FormatCurrency(Balance.CostToClosePositions, true);
                cvpCostsToClose.ValueForeColor = AccountToolbarUtil.GetValueColor(Balance.CostToClosePositions);

                cvpUnrealizedPositionsValue.Value = AccountToolbarUtil.FormatCurrency(Balance.UnrealizedPositionsValue, true);
                cvpUnrealizedPositionsValue.ValueForeColor = AccountToolbarUtil.GetValueColor(Balance.UnrealizedPositionsValue);

                cvpAccountValue.Value = AccountToolbarUtil.FormatCurrency(Balance.AccountValue, true);
                cvpAccountValue.ValueForeColor = AccountToolbarUtil.GetValueColor(Balance.AccountValue);
            }
            else
            {
                // Only the texts are emptied. Visibility and value colors keep whatever the last
                // non-null balance set.
                cvpCashBalance.Value = "";
                cvpTransactionsNotBooked.Value = "";
                cvpCashAvailable.Value = "";
                cvpNonMarginPositions.Value = "";
                cvpOptionPositions.Value = "";
                cvpUnrealizedProfitLoss.Value = "";
                cvpUnrealizedProfitLossOpen.Value = "";
                cvpUnrealizedProfitLossClosed.Value = "";
                cvpCostsToClose.Value = "";
                cvpUnrealizedPositionsValue.Value = "";
                cvpAccountValue.Value = "";
            }
        }

        /// <summary>
        /// Releases the designer component container, if one exists, before the base form disposes
        /// its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the panels with layout suspended and applies sizes and captions from the form's
        /// resources. The panels go into the table at columns 0 to 10 of row 0, through the
        /// (control, column, row) overload of Controls.Add. The finished table is placed into
        /// PanelMain from the base class.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AccountValueInfoForm));
            cvpCashBalance = new CaptionValuePanel();
            cvpNonMarginPositions = new CaptionValuePanel();
            cvpOptionPositions = new CaptionValuePanel();
            cvpUnrealizedProfitLoss = new CaptionValuePanel();
            cvpCostsToClose = new CaptionValuePanel();
            cvpTransactionsNotBooked = new CaptionValuePanel();
            cvpAccountValue = new CaptionValuePanel();
            cvpCashAvailable = new CaptionValuePanel();
            cvpUnrealizedProfitLossOpen = new CaptionValuePanel();
            cvpUnrealizedProfitLossClosed = new CaptionValuePanel();
            cvpUnrealizedPositionsValue = new CaptionValuePanel();
            tblLayout = new TableLayoutPanel();
            PanelMain.SuspendLayout();
            tblLayout.SuspendLayout();
            SuspendLayout();

            PanelMain.Controls.Add(tblLayout);
            resources.ApplyResources(PanelMain, "PanelMain");

            resources.ApplyResources(cvpCashBalance, "cvpCashBalance");
            cvpCashBalance.BackColor = Color.Transparent;
            cvpCashBalance.Name = "cvpCashBalance";

            resources.ApplyResources(cvpNonMarginPositions, "cvpNonMarginPositions");
            cvpNonMarginPositions.BackColor = Color.Transparent;
            cvpNonMarginPositions.Name = "cvpNonMarginPositions";

            resources.ApplyResources(cvpOptionPositions, "cvpOptionPositions");
            cvpOptionPositions.BackColor = Color.Transparent;
            cvpOptionPositions.Name = "cvpOptionPositions";

            resources.ApplyResources(cvpUnrealizedProfitLoss, "cvpUnrealizedProfitLoss");
            cvpUnrealizedProfitLoss.BackColor = Color.Transparent;
            cvpUnrealizedProfitLoss.Name = "cvpUnrealizedProfitLoss";

            resources.ApplyResources(cvpCostsToClose, "cvpCostsToClose");
            cvpCostsToClose.BackColor = Color.Transparent;
            cvpCostsToClose.Name = "cvpCostsToClose";

            resources.ApplyResources(cvpTransactionsNotBooked, "cvpTransactionsNotBooked");
            cvpTransactionsNotBooked.BackColor = Color.Transparent;
            cvpTransactionsNotBooked.Name = "cvpTransactionsNotBooked";

            resources.ApplyResources(cvpAccountValue, "cvpAccountValue");
            cvpAccountValue.BackColor = Color.Transparent;
            cvpAccountValue.Name = "cvpAccountValue";

            resources.ApplyResources(cvpCashAvailable, "cvpCashAvailable");
            cvpCashAvailable.BackColor = Color.Transparent;
            cvpCashAvailable.Name = "cvpCashAvailable";

            resources.ApplyResources(cvpUnrealizedProfitLossOpen, "cvpUnrealizedProfitLossOpen");
            cvpUnrealizedProfitLossOpen.BackColor = Color.Transparent;
            cvpUnrealizedProfitLossOpen.Name = "cvpUnrealizedProfitLossOpen";

            resources.ApplyResources(cvpUnrealizedProfitLossClosed, "cvpUnrealizedProfitLossClosed");
            cvpUnrealizedProfitLossClosed.BackColor = Color.Transparent;
            cvpUnrealizedProfitLossClosed.Name = "cvpUnrealizedProfitLossClosed";

            resources.ApplyResources(cvpUnrealizedPositionsValue, "cvpUnrealizedPositionsValue");
            cvpUnrealizedPositionsValue.BackColor = Color.Transparent;
            cvpUnrealizedPositionsValue.Name = "cvpUnrealizedPositionsValue";

            resources.ApplyResources(tblLayout, "tblLayout");
            tblLayout.Controls.Add(cvpCashBalance, 0, 0);
            tblLayout.Controls.Add(cvpTransactionsNotBooked, 1, 0);
            tblLayout.Controls.Add(cvpCashAvailable, 2, 0);
            tblLayout.Controls.Add(cvpNonMarginPositions, 3, 0);
            tblLayout.Controls.Add(cvpOptionPositions, 4, 0);
            tblLayout.Controls.Add(cvpUnrealizedProfitLoss, 5, 0);
            tblLayout.Controls.Add(cvpUnrealizedProfitLossOpen, 6, 0);
            tblLayout.Controls.Add(cvpUnrealizedProfitLossClosed, 7, 0);
            tblLayout.Controls.Add(cvpCostsToClose, 8, 0);
            tblLayout.Controls.Add(cvpUnrealizedPositionsValue, 9, 0);
            tblLayout.Controls.Add(cvpAccountValue, 10, 0);
            tblLayout.Name = "tblLayout";

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Name = "AccountValueInfoForm";
            PanelMain.ResumeLayout(false);
            PanelMain.PerformLayout();
            tblLayout.ResumeLayout(false);
            tblLayout.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
