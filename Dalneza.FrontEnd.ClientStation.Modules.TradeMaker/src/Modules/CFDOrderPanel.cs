/*
 * Shows an order panel for FX CFD, index CFD and commodity CFD instruments, built on the bid/ask
 * panel. It adds read-only boxes for nominal value, standard margin, interest per day, estimated
 * CFD price and borrowing cost. CreateOrderTradeLogic builds a CfdOrderTradeLogic from the panel's
 * service provider and its positions-and-orders cache. PopulateInfoFields first decides which
 * optional boxes are visible, then fills the boxes through the primary open-order adapter.
 */
using System;
using System.Windows.Forms;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Controls;

using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Order panel for FX CFD, index CFD and commodity CFD instruments, with extra read-only info
    /// fields below the bid and ask.
    /// </summary>
    public class CFDOrderPanel : OrderPanelWithBidAsk
	{
		#region Designer

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblNominalValue;
		private System.Windows.Forms.TextBox txtNominalValue;
		private System.Windows.Forms.TextBox txtStandardMargin;
		private System.Windows.Forms.Label lblStandardMargin;
		private System.Windows.Forms.TextBox txtInterestPerDay;
		private System.Windows.Forms.Label lblInterestPerDay;
		private System.Windows.Forms.Panel panelEstCFDPrices;
		private System.Windows.Forms.Label lblEstCFDPrice;
		private System.Windows.Forms.TextBox txtEstCFDPrice;
		private System.Windows.Forms.TextBox txtBoxBorrowingCost;
		private System.Windows.Forms.Label lblBorrowingCost;
		private ColorProvider colorProvider;

		#endregion

		#region Constructor / Destructos

        public CFDOrderPanel()
		{
			InitializeComponent();
		}

		#endregion

		#region Overridden Methods

        protected override InstrumentTypes GetAcceptableInstrumentTypes()
		{
			// The three instrument flags are combined with bitwise OR into a single mask.
			return (InstrumentTypes.FxCFD | InstrumentTypes.FxCfdIndex | InstrumentTypes.CfdOnCommodityCfd);
		}

		protected override OrderTradeLogic CreateOrderTradeLogic()
		{
			IServiceProviderExt provider = GetServiceProvider();
			IPositionsAndOrdersCache positionsCache = provider.GetService<IPositionsAndOrdersCache>();
			// The panel passes itself as the last argument, so the trade logic keeps a reference
			// back to this panel.
			return new CfdOrderTradeLogic(provider, positionsCache, this);
		}

		/// <summary>
		/// how to display estimated total for CFD orders:
		/// &lt;amount> &lt;currency> = &lt;amount in lots> &lt;lot symbol> @ 100 &lt;currency>
		/// </summary>
		protected override void PopulateInfoFields()
		{
            InstrumentData facade = OrderTradeLogic.Instrument;

            // Commodity CFDs hide interest per day. With no instrument the type checks are false,
            // so interest stays visible and borrowing cost is hidden.
            bool isCommodityCFD = facade != null ? ((Instrument)facade).Type == InstrumentTypes.CfdOnCommodityCfd : false;
            this.txtInterestPerDay.Visible = !isCommodityCFD;
            this.lblInterestPerDay.Visible = !isCommodityCFD;

			// Borrowing cost appears only for FxCfdIndex sell orders, on accounts with borrowing
			// cost enabled, when short trading is not disabled.
			bool isCFD = facade != null ? ((Instrument)facade).Type == InstrumentTypes.FxCfdIndex : false;
            bool isTradeShortDisabled = facade != null ? facade.IsShortTradeDisabled : false;
			// SelectedTradeIdea and SelectedAccount must be set whenever this runs, because they
			// are read without a null check.
			this.txtBoxBorrowingCost.Visible = isCFD && SelectedTradeIdea.BuySell == BuySellType.Sell && SelectedAccount.IsBorrowingCostEnabled && !isTradeShortDisabled;
			// This uses the same condition as the box above, so the label and the box are always
			// shown or hidden together. For example, a Sell on an FxCfdIndex instrument, on an
			// account with borrowing cost enabled and short trading allowed, shows both; the same
			// order as a Buy hides both.
			this.lblBorrowingCost.Visible = isCFD && SelectedTradeIdea.BuySell == BuySellType.Sell && SelectedAccount.IsBorrowingCostEnabled && !isTradeShortDisabled;
			
			OpenOrderItemUIAdapter ooaPrimary = OoaPrimary;
			if (ooaPrimary != null)
			{
				// Visibility is decided above first, because interest and borrowing cost are
				// filled only when their boxes are visible.
				ooaPrimary.PopulateEstimatedTotal(this.txtNominalValue, this.lblNominalValue);
				// In WinForms, Visible reads false while any parent control is hidden, so these
				// boxes stay unfilled until the panel is actually displayed.
				if (this.txtInterestPerDay.Visible)
					ooaPrimary.PopulateEstimatedInterest(this.txtInterestPerDay, this.lblInterestPerDay);
				ooaPrimary.PopulateEstimatedCFDPrice(this.txtEstCFDPrice, this.lblEstCFDPrice);
				// The label argument is null, so only the margin text box is filled;
				// lblStandardMargin keeps the text it got from resources.
				ooaPrimary.PopulateMargin(null, this.txtStandardMargin);
				if (this.txtBoxBorrowingCost.Visible)
				{
					ooaPrimary.PopulateBorrowingCost(this.txtBoxBorrowingCost, this.lblBorrowingCost);
				}
			}
		}

		protected override void SetUpAmountLabel(Label label)
		{
			// The label's current text is passed back in as the base text for the amount label.
			UIHelper.SetAmountLabel(label, OrderTradeLogic.Instrument, label.Text, false);
		}
		
		#endregion

		#region Private Methods

		protected override void Dispose(bool disposing)
		{
			// The components container owns colorProvider, so disposing it releases the provider
			// before the base panel is disposed.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The base constructor has already run by now, so the bid/ask panel already exists when
		/// these controls are added. Each SetChildIndex(..., 0) call moves a control to the front,
		/// so txtBoxBorrowingCost, set last, ends at the top of the z-order.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CFDOrderPanel));
            this.lblNominalValue = new System.Windows.Forms.Label();
            this.txtNominalValue = new System.Windows.Forms.TextBox();
            this.txtStandardMargin = new System.Windows.Forms.TextBox();
            this.lblStandardMargin = new System.Windows.Forms.Label();
            this.txtInterestPerDay = new System.Windows.Forms.TextBox();
            this.lblInterestPerDay = new System.Windows.Forms.Label();
            this.panelEstCFDPrices = new System.Windows.Forms.Panel();
            this.lblEstCFDPrice = new System.Windows.Forms.Label();
            this.txtEstCFDPrice = new System.Windows.Forms.TextBox();
            this.txtBoxBorrowingCost = new System.Windows.Forms.TextBox();
            this.lblBorrowingCost = new System.Windows.Forms.Label();
            this.colorProvider = new ColorProvider(this.components);
            this.panelEstCFDPrices.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblNominalValue
            // 
            resources.ApplyResources(this.lblNominalValue, "lblNominalValue");
            this.lblNominalValue.Name = "lblNominalValue";
            // 
            // txtNominalValue
            // 
            this.txtNominalValue.BackColor = System.Drawing.Color.WhiteSmoke;
            this.colorProvider.SetBackColorType(this.txtNominalValue, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBG);
            this.txtNominalValue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtNominalValue, "txtNominalValue");
            this.txtNominalValue.Name = "txtNominalValue";
            this.txtNominalValue.ReadOnly = true;
            // 
            // txtStandardMargin
            // 
            this.txtStandardMargin.BackColor = System.Drawing.Color.WhiteSmoke;
            this.colorProvider.SetBackColorType(this.txtStandardMargin, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBG);
            this.txtStandardMargin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtStandardMargin, "txtStandardMargin");
            this.txtStandardMargin.Name = "txtStandardMargin";
            this.txtStandardMargin.ReadOnly = true;
            // 
            // lblStandardMargin
            // 
            resources.ApplyResources(this.lblStandardMargin, "lblStandardMargin");
            this.lblStandardMargin.Name = "lblStandardMargin";
            // 
            // txtInterestPerDay
            // 
            this.txtInterestPerDay.BackColor = System.Drawing.Color.WhiteSmoke;
            this.colorProvider.SetBackColorType(this.txtInterestPerDay, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBG);
            this.txtInterestPerDay.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtInterestPerDay, "txtInterestPerDay");
            this.txtInterestPerDay.Name = "txtInterestPerDay";
            this.txtInterestPerDay.ReadOnly = true;
            this.txtInterestPerDay.Tag = "";
            // 
            // lblInterestPerDay
            // 
            resources.ApplyResources(this.lblInterestPerDay, "lblInterestPerDay");
            this.lblInterestPerDay.Name = "lblInterestPerDay";
            // 
            // panelEstCFDPrices
            // 
            this.panelEstCFDPrices.Controls.Add(this.lblEstCFDPrice);
            this.panelEstCFDPrices.Controls.Add(this.txtEstCFDPrice);
            resources.ApplyResources(this.panelEstCFDPrices, "panelEstCFDPrices");
            this.panelEstCFDPrices.Name = "panelEstCFDPrices";
            // 
            // lblEstCFDPrice
            // 
            resources.ApplyResources(this.lblEstCFDPrice, "lblEstCFDPrice");
            this.lblEstCFDPrice.Name = "lblEstCFDPrice";
            // 
            // txtEstCFDPrice
            // 
            this.txtEstCFDPrice.BackColor = System.Drawing.Color.WhiteSmoke;
            this.colorProvider.SetBackColorType(this.txtEstCFDPrice, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBG);
            this.txtEstCFDPrice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtEstCFDPrice, "txtEstCFDPrice");
            this.txtEstCFDPrice.Name = "txtEstCFDPrice";
            this.txtEstCFDPrice.ReadOnly = true;
            // 
            // txtBoxBorrowingCost
            // 
            this.txtBoxBorrowingCost.BackColor = System.Drawing.Color.WhiteSmoke;
            this.colorProvider.SetBackColorType(this.txtBoxBorrowingCost, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBG);
            this.txtBoxBorrowingCost.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtBoxBorrowingCost, "txtBoxBorrowingCost");
            this.txtBoxBorrowingCost.Name = "txtBoxBorrowingCost";
            this.txtBoxBorrowingCost.ReadOnly = true;
            this.txtBoxBorrowingCost.Tag = "";
            // 
            // lblBorrowingCost
            // 
            resources.ApplyResources(this.lblBorrowingCost, "lblBorrowingCost");
            this.lblBorrowingCost.Name = "lblBorrowingCost";
            // 
            // CFDOrderPanel
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.txtBoxBorrowingCost);
            this.Controls.Add(this.lblBorrowingCost);
            this.Controls.Add(this.panelEstCFDPrices);
            this.Controls.Add(this.txtInterestPerDay);
            this.Controls.Add(this.lblInterestPerDay);
            this.Controls.Add(this.txtNominalValue);
            this.Controls.Add(this.txtStandardMargin);
            this.Controls.Add(this.lblNominalValue);
            this.Controls.Add(this.lblStandardMargin);
            this.MinimumSize = new System.Drawing.Size(0, 247);
            this.Name = "CFDOrderPanel";
            this.Controls.SetChildIndex(this.lblStandardMargin, 0);
            this.Controls.SetChildIndex(this.lblNominalValue, 0);
            this.Controls.SetChildIndex(this.txtStandardMargin, 0);
            this.Controls.SetChildIndex(this.txtNominalValue, 0);
            this.Controls.SetChildIndex(this.lblInterestPerDay, 0);
            this.Controls.SetChildIndex(this.txtInterestPerDay, 0);
            this.Controls.SetChildIndex(this.panelEstCFDPrices, 0);
            this.Controls.SetChildIndex(this.lblBorrowingCost, 0);
            this.Controls.SetChildIndex(this.txtBoxBorrowingCost, 0);
            this.panelEstCFDPrices.ResumeLayout(false);
            this.panelEstCFDPrices.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion
	}
}
