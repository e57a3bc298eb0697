/*
 * Adds a panel of two read-only bid and ask boxes to an order panel and keeps them in step with
 * price updates. ProcessBidAskChange receives a bid and ask Price pair and asks the trade logic,
 * separately for each side, whether that side can be shown. A displayable side is formatted
 * right-aligned, with a one-line source-attribution tooltip. Any other side shows a centred
 * invalid-price string.
 */
using System;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary>
	/// Base for order panels that show live bid and ask prices in read-only boxes above the derived
	/// panel's own fields.
	/// </summary>
	public class OrderPanelWithBidAsk : OrderPanelBase
	{
		#region Designer

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel pnlBidAsk;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtAsk;
		private System.Windows.Forms.TextBox txtBid;
		private ColorProvider colorProvider;

		#endregion

		#region Constructor / Destructor

		/// <summary>
		/// The constructor is protected, so only derived panels create this control. Their own
		/// InitializeComponent runs after this one and adds their fields alongside pnlBidAsk.
		/// </summary>
		protected OrderPanelWithBidAsk()
		{
			InitializeComponent();
		}
		#endregion

		#region Overridden methods

		protected override void ProcessBidAskChange(Price bid, Price ask)
		{
			// Price changes may arrive before InitializeComponent has created the boxes, because
			// the base constructor runs first.
			if (txtBid != null && txtAsk != null)
			{
				if (OrderTradeLogic.TradeLogic.Instrument != null)
				{
					// The bid box is driven by MarketSide.Buy and the ask box by MarketSide.Sell.
					// An undisplayable side shows a centred invalid-price string with no tooltip.
					if (!OrderTradeLogic.TradeLogic.HasDisplayablePrice(MarketSide.Buy))
					{
						txtBid.TextAlign = HorizontalAlignment.Center;
						// In this branch the text depends only on bid.Type; bid.Value is not used.
						txtBid.Text = Formatting.GetInvalidPriceString(bid.Type);
						ToolTipProvider.SetToolTip(txtBid, string.Empty);
					}
					else
					{
						txtBid.TextAlign = HorizontalAlignment.Right;
		                // The value is formatted using the instrument, the DMA flag, and a
		                // validity derived from the price type.
		                txtBid.Text = Formatting.FormatMarketPrice(bid.Value, OrderTradeLogic.Instrument,
                                                                   OrderTradeLogic.TradeLogic.IsDmaPrice,
                                                                   PriceAid.PriceTypeToPriceValidity(bid.Type));
						// Newlines are stripped so the source attribution tooltip stays on one
						// line.
						ToolTipProvider.SetToolTip(txtBid, UIHelper.GetSourceAttributionDescriptionTooltip(bid.DisplayExchangeId,true).Replace(Environment.NewLine, string.Empty));
					}

					if (!OrderTradeLogic.TradeLogic.HasDisplayablePrice(MarketSide.Sell))
					{
						txtAsk.TextAlign = HorizontalAlignment.Center;
						// The ask side mirrors the bid side, but its displayability is checked
						// independently, so one box can show a price while the other shows the
						// invalid string.
						txtAsk.Text = Formatting.GetInvalidPriceString(ask.Type); 
						ToolTipProvider.SetToolTip(txtAsk, string.Empty);
					}
					else
					{
						txtAsk.TextAlign = HorizontalAlignment.Right;
		                txtAsk.Text = Formatting.FormatMarketPrice(ask.Value, OrderTradeLogic.Instrument,
                                                                   OrderTradeLogic.TradeLogic.IsDmaPrice,
                                                                   PriceAid.PriceTypeToPriceValidity(ask.Type));
						ToolTipProvider.SetToolTip(txtAsk, UIHelper.GetSourceAttributionDescriptionTooltip(ask.DisplayExchangeId,true).Replace(Environment.NewLine, string.Empty));
					}
				}
				else
				{
					// With no instrument, both prices and both tooltips are cleared.
					txtBid.Text = txtAsk.Text = string.Empty;
	                // TextAlign is not reset here, so each box keeps whatever alignment its last
	                // price update gave it.
	                ToolTipProvider.SetToolTip(txtBid, string.Empty);
	                ToolTipProvider.SetToolTip(txtAsk, string.Empty);
				}
			}
		}
		#endregion

		#region Privare methods

		protected override void Dispose(bool disposing)
		{
			// Each panel level has its own private components field, so each Dispose override
			// releases only its own container and then calls the base.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The bid and ask boxes get TabStop false, so keyboard tabbing skips them; the minimum
		/// height of 247 matches the one set by CFDOrderPanel.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OrderPanelWithBidAsk));
            this.pnlBidAsk = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtAsk = new System.Windows.Forms.TextBox();
            this.txtBid = new System.Windows.Forms.TextBox();
            this.colorProvider = new ColorProvider(this.components);
            this.pnlBidAsk.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBidAsk
            // 
            this.pnlBidAsk.Controls.Add(this.label1);
            this.pnlBidAsk.Controls.Add(this.label2);
            this.pnlBidAsk.Controls.Add(this.txtAsk);
            this.pnlBidAsk.Controls.Add(this.txtBid);
            resources.ApplyResources(this.pnlBidAsk, "pnlBidAsk");
            this.pnlBidAsk.Name = "pnlBidAsk";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // txtAsk
            // 
            this.txtAsk.BackColor = System.Drawing.Color.WhiteSmoke;
            this.colorProvider.SetBackColorType(this.txtAsk, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBG);
            this.txtAsk.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtAsk, "txtAsk");
            this.txtAsk.Name = "txtAsk";
            this.txtAsk.ReadOnly = true;
            this.txtAsk.TabStop = false;
            // 
            // txtBid
            // 
            this.txtBid.BackColor = System.Drawing.Color.WhiteSmoke;
            this.colorProvider.SetBackColorType(this.txtBid, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBG);
            this.txtBid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtBid, "txtBid");
            this.txtBid.Name = "txtBid";
            this.txtBid.ReadOnly = true;
            this.txtBid.TabStop = false;
            // 
            // OrderPanelWithBidAsk
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.pnlBidAsk);
            this.MinimumSize = new System.Drawing.Size(0, 247);
            this.Name = "OrderPanelWithBidAsk";
            this.Controls.SetChildIndex(this.pnlBidAsk, 0);
            this.pnlBidAsk.ResumeLayout(false);
            this.pnlBidAsk.PerformLayout();
            this.ResumeLayout(false);

		}

		#endregion
	}
}
