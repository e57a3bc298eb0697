using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.InformationDetails;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	internal partial class StockClosePosition
	{
		private System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StockClosePosition));
			panelTop = new System.Windows.Forms.Panel();
			textBoxPositionSummary = new System.Windows.Forms.TextBox();
			panelOrderInput = new System.Windows.Forms.Panel();
			orderDurationSelector = new OrderDurationSelector();
			labelOrderDuration = new System.Windows.Forms.Label();
			priceUpDownOrderPrice = new PriceUpDown();
			labelOrderPrice = new System.Windows.Forms.Label();
			orderTypeSelector = new OrderTypeSelector();
			labelOrderType = new System.Windows.Forms.Label();
			panelMain = new System.Windows.Forms.Panel();
			priceBidAsk = new PriceControl();
			buttonOK = new System.Windows.Forms.Button();
			buttonCancel = new System.Windows.Forms.Button();
			colorProvider = new ColorProvider(components);
			textBoxEstProfitLoss = new System.Windows.Forms.TextBox();
			tabControlTradeType = new System.Windows.Forms.TabControl();
			tabPageTrade = new System.Windows.Forms.TabPage();
			panelInfo = new CollapsiblePanel();
			infoDetails = new InformationDetailsControl();
			panelButtons = new System.Windows.Forms.Panel();
			panelCancelOrders = new System.Windows.Forms.Panel();
			checkCancelOrdersAfterTrade = new System.Windows.Forms.CheckBox();
			panelMaxSlippage = new System.Windows.Forms.Panel();
			maxSlippage = new MaxSlippageSelector();
			panelAmount = new System.Windows.Forms.Panel();
			amountSelector = new AmountSelector();
			labelAmount = new System.Windows.Forms.Label();
			panelProfitLoss = new System.Windows.Forms.Panel();
			labelEstProfit = new System.Windows.Forms.Label();
			panelCost = new System.Windows.Forms.Panel();
			textBoxCost = new System.Windows.Forms.TextBox();
			labelCost = new System.Windows.Forms.LinkLabel();
			tabPageOrder = new System.Windows.Forms.TabPage();
			panelInfoOrder = new CollapsiblePanel();
			infoDetailsOrder = new InformationDetailsControl();
			panelButtonsOrder = new System.Windows.Forms.Panel();
			buttonCancelOrder = new System.Windows.Forms.Button();
			buttonOKOrder = new System.Windows.Forms.Button();
			panelCancelOrdersOrder = new System.Windows.Forms.Panel();
			checkCancelOrdersAfterTradeOrder = new System.Windows.Forms.CheckBox();
			panelMainOrder = new System.Windows.Forms.Panel();
			priceBidAskOrder = new PriceControl();
			panelAmountOrder = new System.Windows.Forms.Panel();
			amountSelectorOrder = new AmountSelector();
			labelAmountOrder = new System.Windows.Forms.Label();
			panelProfitLossOrder = new System.Windows.Forms.Panel();
			textBoxEstProfitLossOrder = new System.Windows.Forms.TextBox();
			labelEstProfitOrder = new System.Windows.Forms.Label();
			panelCostOrder = new System.Windows.Forms.Panel();
			labelCostOrder = new System.Windows.Forms.LinkLabel();
			textBoxCostOrder = new System.Windows.Forms.TextBox();
			validationProvider = new ValidationProvider(components);
			panelAaopInfo = new System.Windows.Forms.Panel();
			aaopInfoControl = new AaopInfoControlStacked();
			panelTop.SuspendLayout();
			panelOrderInput.SuspendLayout();
			panelMain.SuspendLayout();
			tabControlTradeType.SuspendLayout();
			tabPageTrade.SuspendLayout();
			panelInfo.SuspendLayout();
			panelButtons.SuspendLayout();
			panelCancelOrders.SuspendLayout();
			panelMaxSlippage.SuspendLayout();
			panelAmount.SuspendLayout();
			panelProfitLoss.SuspendLayout();
			panelCost.SuspendLayout();
			tabPageOrder.SuspendLayout();
			panelInfoOrder.SuspendLayout();
			panelButtonsOrder.SuspendLayout();
			panelCancelOrdersOrder.SuspendLayout();
			panelMainOrder.SuspendLayout();
			panelAmountOrder.SuspendLayout();
			panelProfitLossOrder.SuspendLayout();
			panelCostOrder.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)validationProvider).BeginInit();
			panelAaopInfo.SuspendLayout();
			SuspendLayout();

			panelTop.Controls.Add(textBoxPositionSummary);
			resources.ApplyResources(panelTop, "panelTop");
			panelTop.Name = "panelTop";

			resources.ApplyResources(textBoxPositionSummary, "textBoxPositionSummary");
			textBoxPositionSummary.BackColor = System.Drawing.Color.White;
			colorProvider.SetBackColorType(textBoxPositionSummary, ColorType.ReadOnlyBackground);
			textBoxPositionSummary.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			textBoxPositionSummary.Name = "textBoxPositionSummary";
			textBoxPositionSummary.ReadOnly = true;
			textBoxPositionSummary.TabStop = false;

			resources.ApplyResources(panelOrderInput, "panelOrderInput");
			panelOrderInput.Controls.Add(orderDurationSelector);
			panelOrderInput.Controls.Add(labelOrderDuration);
			panelOrderInput.Controls.Add(priceUpDownOrderPrice);
			panelOrderInput.Controls.Add(labelOrderPrice);
			panelOrderInput.Controls.Add(orderTypeSelector);
			panelOrderInput.Controls.Add(labelOrderType);
			panelOrderInput.Name = "panelOrderInput";

			orderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(orderDurationSelector, "orderDurationSelector");
			orderDurationSelector.Name = "orderDurationSelector";
			orderDurationSelector.ToolTipProvider = ModuleToolTip;
			orderDurationSelector.SelectionChanged += orderDurationSelector_SelectionChanged;

			resources.ApplyResources(labelOrderDuration, "labelOrderDuration");
			labelOrderDuration.Name = "labelOrderDuration";

			resources.ApplyResources(priceUpDownOrderPrice, "priceUpDownOrderPrice");
			priceUpDownOrderPrice.Name = "priceUpDownOrderPrice";
			priceUpDownOrderPrice.PriceSelected += priceUpDownOrderPrice_PriceSelected;

			resources.ApplyResources(labelOrderPrice, "labelOrderPrice");
			labelOrderPrice.Name = "labelOrderPrice";

			resources.ApplyResources(orderTypeSelector, "orderTypeSelector");
			orderTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			orderTypeSelector.InstrumentType = InstrumentTypes.Stock;
			orderTypeSelector.Name = "orderTypeSelector";
			orderTypeSelector.ToolTipProvider = ModuleToolTip;
			orderTypeSelector.SelectionChanged += orderTypeSelector_SelectionChanged;

			resources.ApplyResources(labelOrderType, "labelOrderType");
			labelOrderType.Name = "labelOrderType";

			panelMain.Controls.Add(priceBidAsk);
			resources.ApplyResources(panelMain, "panelMain");
			panelMain.Name = "panelMain";

			priceBidAsk.AlignPriceToButtonBounds = true;
			priceBidAsk.BackColor = System.Drawing.SystemColors.Window;
			priceBidAsk.DisplayDecimals = 5;
			resources.ApplyResources(priceBidAsk, "priceBidAsk");
			priceBidAsk.ImageIndexDown = 0;
			priceBidAsk.ImageIndexUp = 0;
			priceBidAsk.InfoTextAlignment = System.Drawing.ContentAlignment.TopRight;
			priceBidAsk.Name = "priceBidAsk";
			priceBidAsk.PriceAlignment = System.Drawing.ContentAlignment.MiddleCenter;
			priceBidAsk.PriceButtonTextAlignment = System.Drawing.ContentAlignment.BottomLeft;
			priceBidAsk.PriceFont = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			priceBidAsk.ReserveLinkLabelSpace = false;
			priceBidAsk.ShowPriceMovementInButton = true;
			priceBidAsk.ToolTipProvider = ModuleToolTip;
			priceBidAsk.LinkLabelClicked += priceBidAsk_LinkLabelClicked;
			priceBidAsk.CancelButtonClicked += priceBidAsk_CancelButtonClicked;
			priceBidAsk.PriceControlClicked += Price_PriceControlClicked;

			resources.ApplyResources(buttonOK, "buttonOK");
			buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			buttonOK.Name = "buttonOK";
			buttonOK.Click += buttonOK_Click;

			resources.ApplyResources(buttonCancel, "buttonCancel");
			buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Click += buttonCancel_Click;

			textBoxEstProfitLoss.BackColor = System.Drawing.Color.White;
			colorProvider.SetBackColorType(textBoxEstProfitLoss, ColorType.ReadOnlyBackground);
			textBoxEstProfitLoss.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(textBoxEstProfitLoss, "textBoxEstProfitLoss");
			textBoxEstProfitLoss.Name = "textBoxEstProfitLoss";
			textBoxEstProfitLoss.ReadOnly = true;
			textBoxEstProfitLoss.TabStop = false;

			colorProvider.SetBackColorType(tabControlTradeType, ColorType.Background);
			tabControlTradeType.Controls.Add(tabPageTrade);
			tabControlTradeType.Controls.Add(tabPageOrder);
			resources.ApplyResources(tabControlTradeType, "tabControlTradeType");
			tabControlTradeType.Name = "tabControlTradeType";
			tabControlTradeType.SelectedIndex = 0;
			tabControlTradeType.SelectedIndexChanged += tabControlTradeType_SelectedIndexChanged;

			tabPageTrade.BackColor = System.Drawing.SystemColors.Window;
			tabPageTrade.Controls.Add(panelInfo);
			tabPageTrade.Controls.Add(panelButtons);
			tabPageTrade.Controls.Add(panelCancelOrders);
			tabPageTrade.Controls.Add(panelMaxSlippage);
			tabPageTrade.Controls.Add(panelMain);
			tabPageTrade.Controls.Add(panelAmount);
			tabPageTrade.Controls.Add(panelProfitLoss);
			tabPageTrade.Controls.Add(panelCost);
			resources.ApplyResources(tabPageTrade, "tabPageTrade");
			tabPageTrade.Name = "tabPageTrade";

			panelInfo.Controls.Add(infoDetails);
			resources.ApplyResources(panelInfo, "panelInfo");
			panelInfo.HeaderStyle = PanelHeaderStyle.Flat;
			panelInfo.Name = "panelInfo";
			panelInfo.TabStop = true;
			panelInfo.CollapsedChanged += panelInfo_CollapsedChanged;

			resources.ApplyResources(infoDetails, "infoDetails");
			infoDetails.BackColor = System.Drawing.SystemColors.Window;
			infoDetails.Name = "infoDetails";
			infoDetails.SizeChanged += infoDetails_SizeChanged;

			panelButtons.Controls.Add(buttonCancel);
			panelButtons.Controls.Add(buttonOK);
			resources.ApplyResources(panelButtons, "panelButtons");
			panelButtons.Name = "panelButtons";

			panelCancelOrders.Controls.Add(checkCancelOrdersAfterTrade);
			resources.ApplyResources(panelCancelOrders, "panelCancelOrders");
			panelCancelOrders.Name = "panelCancelOrders";

			resources.ApplyResources(checkCancelOrdersAfterTrade, "checkCancelOrdersAfterTrade");
			checkCancelOrdersAfterTrade.Name = "checkCancelOrdersAfterTrade";
			checkCancelOrdersAfterTrade.UseVisualStyleBackColor = true;
			checkCancelOrdersAfterTrade.Click += checkCancelOrdersAfterTrade_Click;

			panelMaxSlippage.Controls.Add(maxSlippage);
			resources.ApplyResources(panelMaxSlippage, "panelMaxSlippage");
			panelMaxSlippage.Name = "panelMaxSlippage";

			resources.ApplyResources(maxSlippage, "maxSlippage");
			maxSlippage.BackColor = System.Drawing.Color.Transparent;
			maxSlippage.MaxSlippageFormatWidth = 58;
			maxSlippage.Name = "maxSlippage";
			maxSlippage.PropertyChanged += maxSlippage_PropertyChanged;

			panelAmount.Controls.Add(amountSelector);
			panelAmount.Controls.Add(labelAmount);
			resources.ApplyResources(panelAmount, "panelAmount");
			panelAmount.Name = "panelAmount";

			resources.ApplyResources(amountSelector, "amountSelector");
			amountSelector.Increment = 1D;
			amountSelector.Name = "amountSelector";
			amountSelector.AmountSelected += amountSelector_AmountSelected;

			resources.ApplyResources(labelAmount, "labelAmount");
			labelAmount.Name = "labelAmount";

			panelProfitLoss.Controls.Add(textBoxEstProfitLoss);
			panelProfitLoss.Controls.Add(labelEstProfit);
			resources.ApplyResources(panelProfitLoss, "panelProfitLoss");
			panelProfitLoss.Name = "panelProfitLoss";

			resources.ApplyResources(labelEstProfit, "labelEstProfit");
			labelEstProfit.Name = "labelEstProfit";

			panelCost.Controls.Add(textBoxCost);
			panelCost.Controls.Add(labelCost);
			resources.ApplyResources(panelCost, "panelCost");
			panelCost.Name = "panelCost";

			textBoxCost.BackColor = System.Drawing.Color.White;
			colorProvider.SetBackColorType(textBoxCost, ColorType.ReadOnlyBackground);
			textBoxCost.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(textBoxCost, "textBoxCost");
			textBoxCost.Name = "textBoxCost";
			textBoxCost.ReadOnly = true;
			textBoxCost.TabStop = false;

			resources.ApplyResources(labelCost, "labelCost");
			labelCost.Name = "labelCost";
			labelCost.LinkClicked += Cost_LinkClicked;

			tabPageOrder.BackColor = System.Drawing.SystemColors.Window;
			tabPageOrder.Controls.Add(panelInfoOrder);
			tabPageOrder.Controls.Add(panelButtonsOrder);
			tabPageOrder.Controls.Add(panelCancelOrdersOrder);
			tabPageOrder.Controls.Add(panelMainOrder);
			tabPageOrder.Controls.Add(panelOrderInput);
			tabPageOrder.Controls.Add(panelAmountOrder);
			tabPageOrder.Controls.Add(panelProfitLossOrder);
			tabPageOrder.Controls.Add(panelCostOrder);
			resources.ApplyResources(tabPageOrder, "tabPageOrder");
			tabPageOrder.Name = "tabPageOrder";

			panelInfoOrder.Controls.Add(infoDetailsOrder);
			resources.ApplyResources(panelInfoOrder, "panelInfoOrder");
			panelInfoOrder.HeaderStyle = PanelHeaderStyle.Flat;
			panelInfoOrder.Name = "panelInfoOrder";
			panelInfoOrder.TabStop = true;
			panelInfoOrder.CollapsedChanged += panelInfoOrder_CollapsedChanged;

			resources.ApplyResources(infoDetailsOrder, "infoDetailsOrder");
			infoDetailsOrder.BackColor = System.Drawing.SystemColors.Window;
			infoDetailsOrder.Name = "infoDetailsOrder";
			infoDetailsOrder.SizeChanged += infoDetailsOrder_SizeChanged;

			panelButtonsOrder.Controls.Add(buttonCancelOrder);
			panelButtonsOrder.Controls.Add(buttonOKOrder);
			resources.ApplyResources(panelButtonsOrder, "panelButtonsOrder");
			panelButtonsOrder.Name = "panelButtonsOrder";

			resources.ApplyResources(buttonCancelOrder, "buttonCancelOrder");
			buttonCancelOrder.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			buttonCancelOrder.Name = "buttonCancelOrder";
			buttonCancelOrder.Click += buttonCancel_Click;

			resources.ApplyResources(buttonOKOrder, "buttonOKOrder");
			buttonOKOrder.DialogResult = System.Windows.Forms.DialogResult.OK;
			buttonOKOrder.Name = "buttonOKOrder";
			buttonOKOrder.Click += buttonOKOrder_Click;

			panelCancelOrdersOrder.Controls.Add(checkCancelOrdersAfterTradeOrder);
			resources.ApplyResources(panelCancelOrdersOrder, "panelCancelOrdersOrder");
			panelCancelOrdersOrder.Name = "panelCancelOrdersOrder";

			resources.ApplyResources(checkCancelOrdersAfterTradeOrder, "checkCancelOrdersAfterTradeOrder");
			checkCancelOrdersAfterTradeOrder.Name = "checkCancelOrdersAfterTradeOrder";
			checkCancelOrdersAfterTradeOrder.UseVisualStyleBackColor = true;
			checkCancelOrdersAfterTradeOrder.Click += checkCancelOrdersAfterTradeOrder_Click;

			panelMainOrder.Controls.Add(priceBidAskOrder);
			resources.ApplyResources(panelMainOrder, "panelMainOrder");
			panelMainOrder.Name = "panelMainOrder";

			priceBidAskOrder.AlignPriceToButtonBounds = true;
			priceBidAskOrder.BackColor = System.Drawing.SystemColors.Window;
			priceBidAskOrder.DisplayDecimals = 5;
			resources.ApplyResources(priceBidAskOrder, "priceBidAskOrder");
			priceBidAskOrder.ImageIndexDown = 0;
			priceBidAskOrder.ImageIndexUp = 0;
			priceBidAskOrder.InfoTextAlignment = System.Drawing.ContentAlignment.TopRight;
			priceBidAskOrder.Name = "priceBidAskOrder";
			priceBidAskOrder.PriceAlignment = System.Drawing.ContentAlignment.MiddleCenter;
			priceBidAskOrder.PriceButtonTextAlignment = System.Drawing.ContentAlignment.BottomLeft;
			priceBidAskOrder.PriceFont = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			priceBidAskOrder.ReserveLinkLabelSpace = false;
			priceBidAskOrder.ShowPriceMovementInButton = true;
			priceBidAskOrder.ToolTipProvider = ModuleToolTip;
			priceBidAskOrder.LinkLabelClicked += priceBidAskOrder_LinkLabelClicked;
			priceBidAskOrder.CancelButtonClicked += priceBidAskOrder_CancelButtonClicked;
			priceBidAskOrder.PriceControlClicked += Price_PriceControlClicked;

			panelAmountOrder.Controls.Add(amountSelectorOrder);
			panelAmountOrder.Controls.Add(labelAmountOrder);
			resources.ApplyResources(panelAmountOrder, "panelAmountOrder");
			panelAmountOrder.Name = "panelAmountOrder";

			resources.ApplyResources(amountSelectorOrder, "amountSelectorOrder");
			amountSelectorOrder.Increment = 1D;
			amountSelectorOrder.Name = "amountSelectorOrder";
			amountSelectorOrder.AmountSelected += amountSelectorOrder_AmountSelected;

			resources.ApplyResources(labelAmountOrder, "labelAmountOrder");
			labelAmountOrder.Name = "labelAmountOrder";

			panelProfitLossOrder.Controls.Add(textBoxEstProfitLossOrder);
			panelProfitLossOrder.Controls.Add(labelEstProfitOrder);
			resources.ApplyResources(panelProfitLossOrder, "panelProfitLossOrder");
			panelProfitLossOrder.Name = "panelProfitLossOrder";

			textBoxEstProfitLossOrder.BackColor = System.Drawing.Color.White;
			colorProvider.SetBackColorType(textBoxEstProfitLossOrder, ColorType.ReadOnlyBackground);
			textBoxEstProfitLossOrder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(textBoxEstProfitLossOrder, "textBoxEstProfitLossOrder");
			textBoxEstProfitLossOrder.Name = "textBoxEstProfitLossOrder";
			textBoxEstProfitLossOrder.ReadOnly = true;
			textBoxEstProfitLossOrder.TabStop = false;

			resources.ApplyResources(labelEstProfitOrder, "labelEstProfitOrder");
			labelEstProfitOrder.Name = "labelEstProfitOrder";

			panelCostOrder.Controls.Add(textBoxCostOrder);
			panelCostOrder.Controls.Add(labelCostOrder);
			resources.ApplyResources(panelCostOrder, "panelCostOrder");
			panelCostOrder.Name = "panelCostOrder";

			resources.ApplyResources(labelCostOrder, "labelCostOrder");
			labelCostOrder.Name = "labelCostOrder";
			labelCostOrder.LinkClicked += Cost_LinkClicked;

			textBoxCostOrder.BackColor = System.Drawing.Color.White;
			colorProvider.SetBackColorType(textBoxCostOrder, ColorType.ReadOnlyBackground);
			textBoxCostOrder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(textBoxCostOrder, "textBoxCostOrder");
			textBoxCostOrder.Name = "textBoxCostOrder";
			textBoxCostOrder.ReadOnly = true;
			textBoxCostOrder.TabStop = false;

			resources.ApplyResources(panelAaopInfo, "panelAaopInfo");
			panelAaopInfo.Controls.Add(aaopInfoControl);
			panelAaopInfo.Name = "panelAaopInfo";

			aaopInfoControl.AaopDisclaimer = "<...>";
			aaopInfoControl.AaopDisclaimerVisible = true;
			resources.ApplyResources(aaopInfoControl, "aaopInfoControl");
			aaopInfoControl.Name = "aaopInfoControl";
			aaopInfoControl.ToolTipProvider = ModuleToolTip;
			aaopInfoControl.TrailingCommission = 0D;
			aaopInfoControl.YearlyExpensePercent = 0D;

			BackColor = System.Drawing.SystemColors.Control;
			Controls.Add(panelAaopInfo);
			Controls.Add(tabControlTradeType);
			Controls.Add(panelTop);
			resources.ApplyResources(this, "$this");
			ModuleResizable = false;
			Name = "StockClosePosition";
			panelTop.ResumeLayout(false);
			panelTop.PerformLayout();
			panelOrderInput.ResumeLayout(false);
			panelMain.ResumeLayout(false);
			tabControlTradeType.ResumeLayout(false);
			tabPageTrade.ResumeLayout(false);
			panelInfo.ResumeLayout(false);
			panelInfo.PerformLayout();
			panelButtons.ResumeLayout(false);
			panelCancelOrders.ResumeLayout(false);
			panelMaxSlippage.ResumeLayout(false);
			panelAmount.ResumeLayout(false);
			panelProfitLoss.ResumeLayout(false);
			panelProfitLoss.PerformLayout();
			panelCost.ResumeLayout(false);
			panelCost.PerformLayout();
			tabPageOrder.ResumeLayout(false);
			tabPageOrder.PerformLayout();
			panelInfoOrder.ResumeLayout(false);
			panelInfoOrder.PerformLayout();
			panelButtonsOrder.ResumeLayout(false);
			panelCancelOrdersOrder.ResumeLayout(false);
			panelMainOrder.ResumeLayout(false);
			panelAmountOrder.ResumeLayout(false);
			panelProfitLossOrder.ResumeLayout(false);
			panelProfitLossOrder.PerformLayout();
			panelCostOrder.ResumeLayout(false);
			panelCostOrder.PerformLayout();
			((System.ComponentModel.ISupportInitialize)validationProvider).EndInit();
			panelAaopInfo.ResumeLayout(false);
			panelAaopInfo.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.TextBox textBoxPositionSummary;
		private System.Windows.Forms.Panel panelOrderInput;
		private System.Windows.Forms.Label labelOrderPrice;
		private System.Windows.Forms.Label labelOrderType;
		private System.Windows.Forms.Label labelOrderDuration;
		private PriceUpDown priceUpDownOrderPrice;
		private System.Windows.Forms.Panel panelMain;
		private PriceControl priceBidAsk;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private ColorProvider colorProvider;
		private OrderDurationSelector orderDurationSelector;
		private OrderTypeSelector orderTypeSelector;
		private ValidationProvider validationProvider;
		private System.Windows.Forms.Panel panelAaopInfo;
		private AaopInfoControlStacked aaopInfoControl;
		private System.Windows.Forms.Panel panelProfitLoss;
		private System.Windows.Forms.TextBox textBoxEstProfitLoss;
		private System.Windows.Forms.Label labelEstProfit;
		private CollapsiblePanel panelInfo;
		private InformationDetailsControl infoDetails;
		private System.Windows.Forms.Panel panelAmount;
		private System.Windows.Forms.Label labelAmount;
		private AmountSelector amountSelector;
		private System.Windows.Forms.Panel panelCancelOrders;
		private System.Windows.Forms.CheckBox checkCancelOrdersAfterTrade;
		private System.Windows.Forms.TabControl tabControlTradeType;
		private System.Windows.Forms.TabPage tabPageTrade;
		private System.Windows.Forms.TabPage tabPageOrder;
		private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.Panel panelMaxSlippage;
		private MaxSlippageSelector maxSlippage;
		private System.Windows.Forms.Panel panelCost;
		private System.Windows.Forms.LinkLabel labelCost;
		private System.Windows.Forms.TextBox textBoxCost;
		private CollapsiblePanel panelInfoOrder;
		private InformationDetailsControl infoDetailsOrder;
		private System.Windows.Forms.Panel panelButtonsOrder;
		private System.Windows.Forms.Button buttonOKOrder;
		private System.Windows.Forms.Button buttonCancelOrder;
		private System.Windows.Forms.Panel panelMainOrder;
		private PriceControl priceBidAskOrder;
		private System.Windows.Forms.Panel panelCostOrder;
		private System.Windows.Forms.LinkLabel labelCostOrder;
		private System.Windows.Forms.TextBox textBoxCostOrder;
		private System.Windows.Forms.Panel panelAmountOrder;
		private System.Windows.Forms.Label labelAmountOrder;
		private AmountSelector amountSelectorOrder;
		private System.Windows.Forms.Panel panelProfitLossOrder;
		private System.Windows.Forms.TextBox textBoxEstProfitLossOrder;
		private System.Windows.Forms.Label labelEstProfitOrder;
		private System.Windows.Forms.Panel panelCancelOrdersOrder;
		private System.Windows.Forms.CheckBox checkCancelOrdersAfterTradeOrder;
	}
}
