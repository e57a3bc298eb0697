using System;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	public partial class FuturesAdvancedTrade : ModulePlugIn
	{
		#region WinFormsDesigner


		private System.Windows.Forms.Panel panelInstrument;
		private System.Windows.Forms.Panel panelClient;
		private System.Windows.Forms.Panel panelInformationContents;
		private System.Windows.Forms.Panel panelInstrumentContents;

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FuturesAdvancedTrade));
			this.panelAccountInstrument = new Controls.SummaryPanel();
			this.instrumentSelector = new Controls.InstrumentSelectorSingle();
			this.labelInstrument = new System.Windows.Forms.Label();
			this.clientAccountSelector = new Controls.ClientAccountSelector();
			this.panelTrading = new Controls.MinSizePanel();
			this.panelTradeSummary = new Controls.SummaryPanel();
			this.textBoxAdvNominalValue = new System.Windows.Forms.TextBox();
			this.labelAdvTotal = new System.Windows.Forms.Label();
			this.labelMaintenanceMargin = new System.Windows.Forms.Label();
			this.labelNetPosition = new System.Windows.Forms.Label();
			this.labelInitialMargin = new System.Windows.Forms.Label();
			this.textBoxAdvMaintenanceMargin = new System.Windows.Forms.TextBox();
			this.textBoxAdvInitialMargin = new System.Windows.Forms.TextBox();
			this.textBoxAdvCost = new System.Windows.Forms.TextBox();
			this.labelAdvCost = new System.Windows.Forms.LinkLabel();
			this.textBoxNetPosition = new System.Windows.Forms.TextBox();
			this.panelAdvTradeControls = new System.Windows.Forms.Panel();
			this.panelPriceAndButtonsOuter = new System.Windows.Forms.Panel();
			this.labelPlaceholder = new System.Windows.Forms.Label();
			this.panelPriceAndButtons = new System.Windows.Forms.Panel();
			this.buttonJoinOffer = new System.Windows.Forms.Button();
			this.priceBid = new Dalneza.FrontEnd.ClientStation.Controls.PriceControl();
			this.buttonJoinBid = new System.Windows.Forms.Button();
			this.buttonBuyOffer = new System.Windows.Forms.Button();
			this.priceAsk = new Dalneza.FrontEnd.ClientStation.Controls.PriceControl();
			this.buttonSellBid = new System.Windows.Forms.Button();
			this.panelAllocationKey = new Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel();
			this.allocationKeySelector = new Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelector();
			this.labelAllocationKey = new System.Windows.Forms.Label();
			this.panelAmount = new System.Windows.Forms.Panel();
			this.amountAdv = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
			this.labelSpotAmount = new System.Windows.Forms.Label();
			this.panelOrders = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
			this.panelOrderButton = new System.Windows.Forms.Panel();
			this.buttonPlaceOrder = new System.Windows.Forms.Button();
			this.panelOrderSummary = new Dalneza.FrontEnd.ClientStation.Controls.SummaryPanel();
			this.labelOrderTotal = new System.Windows.Forms.Label();
			this.textBoxOrderNominalValue = new System.Windows.Forms.TextBox();
			this.labelOrderMaintenanceMargin = new System.Windows.Forms.Label();
			this.labelOrderInitialMargin = new System.Windows.Forms.Label();
			this.textBoxOrderMaintenanceMargin = new System.Windows.Forms.TextBox();
			this.textBoxOrderInitialMargin = new System.Windows.Forms.TextBox();
			this.labelOrderCost = new System.Windows.Forms.LinkLabel();
			this.textBoxOrderCost = new System.Windows.Forms.TextBox();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.panelOrderControls = new System.Windows.Forms.Panel();
			this.labelOrderPriceDistance = new System.Windows.Forms.Label();
			this.linkIndicatorOrderPrices = new Dalneza.FrontEnd.ClientStation.Controls.LinkIndicator();
			this.labelTrailingStep = new System.Windows.Forms.Label();
			this.priceUpDownTrailingStep = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
			this.orderTypeSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderTypeSelector();
			this.buySellSelector = new Dalneza.FrontEnd.ClientStation.Controls.BuySellSelector();
			this.orderDurationSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector();
			this.labelOrderType = new System.Windows.Forms.Label();
			this.labelBuySell = new System.Windows.Forms.Label();
			this.labelOrderDuration = new System.Windows.Forms.Label();
			this.labelOrderPrice = new System.Windows.Forms.Label();
			this.labelOrderAmount = new System.Windows.Forms.Label();
			this.amountOrder = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
			this.labelStopLimit = new System.Windows.Forms.Label();
			this.priceUpDownOrderPriceDistance = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
			this.priceUpDownStopLimit = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
			this.textBoxStopLimit = new System.Windows.Forms.TextBox();
			this.priceUpDownOrderPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
			this.textBoxOrderPrice = new System.Windows.Forms.TextBox();
			this.textBoxOrderPriceDistance = new System.Windows.Forms.TextBox();
			this.panelOrderAllocationKey = new Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel();
			this.allocationKeySelectorOrders = new Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelector();
			this.labelAllocationKeyOrders = new System.Windows.Forms.Label();
			this.panelMarketDepth = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
			this.marketDepth = new Dalneza.FrontEnd.ClientStation.Controls.MarketDepth();
			this.panelInformation = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
			this.textBoxNoticeDate = new System.Windows.Forms.TextBox();
			this.textBoxLotSize = new System.Windows.Forms.TextBox();
			this.textBoxLastTraded = new System.Windows.Forms.TextBox();
			this.textBoxExpiryDate = new System.Windows.Forms.TextBox();
			this.labelLastTraded = new System.Windows.Forms.Label();
			this.labelLotSize = new System.Windows.Forms.Label();
			this.labelExpiryDate = new System.Windows.Forms.Label();
			this.labelNoticeDate = new System.Windows.Forms.Label();
			this.colorProvider = new Dalneza.FrontEnd.ClientStation.Controls.ColorProvider(this.components);
			this.validationProvider = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
			this.validationProviderOrders = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
			this.buttonEnable = new System.Windows.Forms.Button();
			this.panelPriceButtonsBackground = new System.Windows.Forms.Panel();
			this.maxSlippage = new Dalneza.FrontEnd.ClientStation.Controls.MaxSlippageSelector();
			this.panelAccountInstrument.SuspendLayout();
			this.panelTrading.SuspendLayout();
			this.panelTradeSummary.SuspendLayout();
			this.panelAdvTradeControls.SuspendLayout();
			this.panelPriceAndButtonsOuter.SuspendLayout();
			this.panelPriceAndButtons.SuspendLayout();
			this.panelAllocationKey.SuspendLayout();
			this.panelAmount.SuspendLayout();
			this.panelOrders.SuspendLayout();
			this.panelOrderButton.SuspendLayout();
			this.panelOrderSummary.SuspendLayout();
			this.panelOrderControls.SuspendLayout();
			this.panelOrderAllocationKey.SuspendLayout();
			this.panelMarketDepth.SuspendLayout();
			this.panelInformation.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.validationProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.validationProviderOrders)).BeginInit();
			this.SuspendLayout();
			// 
			// panelAccountInstrument
			// 
			this.panelAccountInstrument.Controls.Add(this.instrumentSelector); 
			this.panelAccountInstrument.Controls.Add(this.labelInstrument); 
			this.panelAccountInstrument.Controls.Add(this.clientAccountSelector); 
			resources.ApplyResources(this.panelAccountInstrument, "panelAccountInstrument");
			this.panelAccountInstrument.MinimumWidth = 400;
			this.panelAccountInstrument.Name = "panelAccountInstrument";
			this.panelAccountInstrument.ToolTipProvider = base.ModuleToolTip;
			this.panelAccountInstrument.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);
			// 
			// instrumentSelector
			// 
			resources.ApplyResources(this.instrumentSelector, "instrumentSelector");
			this.instrumentSelector.BackColor = System.Drawing.Color.Transparent;
			this.instrumentSelector.Name = "instrumentSelector";
			this.instrumentSelector.SelectorFont = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.instrumentSelector.ShowItemDescription = true;
			this.instrumentSelector.ToolTipProvider = base.ModuleToolTip;
			this.instrumentSelector.InstrumentSelected += new System.ComponentModel.CancelEventHandler(this.instrumentSelector_InstrumentSelected);
			// 
			// labelInstrument
			// 
			resources.ApplyResources(this.labelInstrument, "labelInstrument");
			this.labelInstrument.Name = "labelInstrument"; 
			// 
			// clientAccountSelector
			// 
			resources.ApplyResources(this.clientAccountSelector, "clientAccountSelector");
			this.clientAccountSelector.AccountSelectorToolTipProvider = base.ModuleToolTip;
			this.clientAccountSelector.BackColor = System.Drawing.Color.Transparent;
			this.clientAccountSelector.ClientSelectorToolTipProvider = base.ModuleToolTip;
			this.clientAccountSelector.EnableAllClientsSelection = true;
			this.clientAccountSelector.Name = "clientAccountSelector";
			this.clientAccountSelector.AccountSelected += new System.EventHandler (this.accountSelector_AccountSelected);
			// 
			// panelTrading
			// 
			this.panelTrading.Controls.Add(this.panelTradeSummary); 
			this.panelTrading.Controls.Add(this.panelAdvTradeControls);
			resources.ApplyResources(this.panelTrading, "panelTrading");
			this.panelTrading.MinimumWidth = 232;
			this.panelTrading.Name = "panelTrading";
			// 
			// panelTradeSummary
			// 
			this.panelTradeSummary.Controls.Add(this.textBoxAdvNominalValue); 
			this.panelTradeSummary.Controls.Add(this.labelAdvTotal); 
			this.panelTradeSummary.Controls.Add(this.labelMaintenanceMargin); 
			this.panelTradeSummary.Controls.Add(this.labelNetPosition); 
			this.panelTradeSummary.Controls.Add(this.labelInitialMargin); 
			this.panelTradeSummary.Controls.Add(this.textBoxAdvMaintenanceMargin); 
			this.panelTradeSummary.Controls.Add(this.textBoxAdvInitialMargin); 
			this.panelTradeSummary.Controls.Add(this.textBoxAdvCost); 
			this.panelTradeSummary.Controls.Add(this.labelAdvCost); 
			this.panelTradeSummary.Controls.Add(this.textBoxNetPosition); 
			resources.ApplyResources(this.panelTradeSummary, "panelTradeSummary");
			this.panelTradeSummary.MinimumWidth = 400;
			this.panelTradeSummary.Name = "panelTradeSummary";
			this.panelTradeSummary.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);
			// 
			// textBoxAdvNominalValue
			// 
			this.textBoxAdvNominalValue.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxAdvNominalValue, Dalneza.FrontEnd.ClientStation.ColorType.ReadonlyText);
			this.textBoxAdvNominalValue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxAdvNominalValue, "textBoxAdvNominalValue");
			this.textBoxAdvNominalValue.Name = "textBoxAdvNominalValue";
			this.textBoxAdvNominalValue.ReadOnly = true;
			this.textBoxAdvNominalValue.TabStop = false;
			// 
			// labelAdvTotal
			// 
			resources.ApplyResources(this.labelAdvTotal, "labelAdvTotal");
			this.labelAdvTotal.Name = "labelAdvTotal";
			// 
			// labelMaintenanceMargin
			// 
			resources.ApplyResources(this.labelMaintenanceMargin, "labelMaintenanceMargin");
			this.labelMaintenanceMargin.Name = "labelMaintenanceMargin";
			// 
			// labelNetPosition
			// 
			resources.ApplyResources(this.labelNetPosition, "labelNetPosition");
			this.labelNetPosition.Name = "labelNetPosition";
			// 
			// labelInitialMargin
			// 
			resources.ApplyResources(this.labelInitialMargin, "labelInitialMargin");
			this.labelInitialMargin.Name = "labelInitialMargin";
			// 
			// textBoxAdvMaintenanceMargin
			// 
			this.textBoxAdvMaintenanceMargin.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxAdvMaintenanceMargin, Dalneza.FrontEnd.ClientStation.ColorType.ReadonlyText);
			this.textBoxAdvMaintenanceMargin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxAdvMaintenanceMargin, "textBoxAdvMaintenanceMargin");
			this.textBoxAdvMaintenanceMargin.Name = "textBoxAdvMaintenanceMargin";
			this.textBoxAdvMaintenanceMargin.ReadOnly = true;
			this.textBoxAdvMaintenanceMargin.TabStop = false;
			// 
			// textBoxAdvInitialMargin
			// 
			this.textBoxAdvInitialMargin.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxAdvInitialMargin, Dalneza.FrontEnd.ClientStation.ColorType.ReadonlyText);
			this.textBoxAdvInitialMargin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxAdvInitialMargin, "textBoxAdvInitialMargin");
			this.textBoxAdvInitialMargin.Name = "textBoxAdvInitialMargin";
			this.textBoxAdvInitialMargin.ReadOnly = true;
			this.textBoxAdvInitialMargin.TabStop = false;
			// 
			// textBoxAdvCost
			// 
			this.textBoxAdvCost.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxAdvCost, Dalneza.FrontEnd.ClientStation.ColorType.ReadonlyText);
			this.textBoxAdvCost.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxAdvCost, "textBoxAdvCost");
			this.textBoxAdvCost.Name = "textBoxAdvCost";
			this.textBoxAdvCost.ReadOnly = true;
			this.textBoxAdvCost.TabStop = false;
			// 
			// labelAdvCost
			// 
			resources.ApplyResources(this.labelAdvCost, "labelAdvCost");
			this.labelAdvCost.Name = "labelAdvCost";
			this.labelAdvCost.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Cost_LinkClicked);
			// 
			// textBoxNetPosition
			//
			this.textBoxNetPosition.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxNetPosition, Dalneza.FrontEnd.ClientStation.ColorType.ReadonlyText);
			this.textBoxNetPosition.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxNetPosition, "textBoxNetPosition");
			this.textBoxNetPosition.Name = "textBoxNetPosition";
			this.textBoxNetPosition.ReadOnly = true;
			this.textBoxNetPosition.TabStop = false;
			this.textBoxNetPosition.DoubleClick += new System.EventHandler(this.textBoxNetPosition_DoubleClick);
			// 
			// panelAdvTradeControls
			//
			this.panelAdvTradeControls.Controls.Add(this.panelPriceAndButtonsOuter); 
			this.panelAdvTradeControls.Controls.Add(this.panelAllocationKey); 
			this.panelAdvTradeControls.Controls.Add(this.panelAmount); 
			resources.ApplyResources(this.panelAdvTradeControls, "panelAdvTradeControls");
			this.panelAdvTradeControls.Name = "panelAdvTradeControls";
			// 
			// panelPriceAndButtonsOuter
			// 
			this.panelPriceAndButtonsOuter.Controls.Add(this.labelPlaceholder); 
			this.panelPriceAndButtonsOuter.Controls.Add(this.panelPriceAndButtons); 
			resources.ApplyResources(this.panelPriceAndButtonsOuter, "panelPriceAndButtonsOuter");
			this.panelPriceAndButtonsOuter.Name = "panelPriceAndButtonsOuter";
			// 
			// labelPlaceholder
			// 
			this.labelPlaceholder.BackColor = System.Drawing.SystemColors.ControlDark;
			resources.ApplyResources(this.labelPlaceholder, "labelPlaceholder");
			this.labelPlaceholder.Name = "labelPlaceholder";
			// 
			// panelPriceAndButtons
			//
			this.panelPriceAndButtons.Controls.Add(this.buttonBuyOffer); 
			this.panelPriceAndButtons.Controls.Add(this.buttonSellBid); 
			this.panelPriceAndButtons.Controls.Add(this.maxSlippage); 
			this.panelPriceAndButtons.Controls.Add(this.priceAsk); 
			this.panelPriceAndButtons.Controls.Add(this.priceBid); 
			this.panelPriceAndButtons.Controls.Add(this.buttonJoinOffer); 
			this.panelPriceAndButtons.Controls.Add(this.buttonJoinBid); 
			this.panelPriceAndButtons.Controls.Add(this.panelPriceButtonsBackground); 
			resources.ApplyResources(this.panelPriceAndButtons, "panelPriceAndButtons");
			this.panelPriceAndButtons.Name = "panelPriceAndButtons";
			// 
			// buttonJoinOffer
			// 
			resources.ApplyResources(this.buttonJoinOffer, "buttonJoinOffer");
			this.buttonJoinOffer.Name = "buttonJoinOffer";
			this.buttonJoinOffer.Click += new System.EventHandler(this.buttonJoinOffer_Click);
			// 
			// priceBid
			// 
			this.priceBid.AlignPriceToButtonBounds = true;
			this.priceBid.BackColor = System.Drawing.Color.Transparent;
			this.priceBid.DisplayDecimals = 5;
			resources.ApplyResources(this.priceBid, "priceBid");
			this.priceBid.ImageIndexDown = 0;
			this.priceBid.ImageIndexUp = 0;
			this.priceBid.InfoTextAlignment = System.Drawing.ContentAlignment.TopRight;
			this.priceBid.Name = "priceBid";
			this.priceBid.PriceAlignment = System.Drawing.ContentAlignment.MiddleCenter;
			this.priceBid.PriceButtonTextAlignment = System.Drawing.ContentAlignment.BottomLeft;
			this.priceBid.PriceFont = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.priceBid.ReserveLinkLabelSpace = false;
			this.priceBid.ShowPriceMovementInButton = true;
			this.priceBid.ToolTipProvider = base.ModuleToolTip;
			this.priceBid.LinkLabelClicked += new System.EventHandler(this.Price_LinkLabelClicked);
			this.priceBid.PriceButtonClicked += new System.EventHandler(this.priceBid_PriceButtonClicked);
			this.priceBid.CancelButtonClicked += new System.EventHandler(this.Price_CancelButtonClicked);
			this.priceBid.PriceControlClicked += new System.EventHandler(this.Price_PriceControlClicked);
			// 
			// buttonJoinBid
			// 
			resources.ApplyResources(this.buttonJoinBid, "buttonJoinBid");
			this.buttonJoinBid.Name = "buttonJoinBid";
			this.buttonJoinBid.Click += new System.EventHandler(this.buttonJoinBid_Click);
			// 
			// buttonBuyOffer
			// 
			resources.ApplyResources(this.buttonBuyOffer, "buttonBuyOffer");
			this.buttonBuyOffer.Name = "buttonBuyOffer";
			this.buttonBuyOffer.Click += new System.EventHandler(this.buttonBuyOffer_Click);
			// 
			// priceAsk
			// 
			this.priceAsk.AlignPriceToButtonBounds = true;
			this.priceAsk.BackColor = System.Drawing.Color.Transparent;
			this.priceAsk.DisplayDecimals = 5;
			resources.ApplyResources(this.priceAsk, "priceAsk");
			this.priceAsk.ImageIndexDown = 0;
			this.priceAsk.ImageIndexUp = 0;
			this.priceAsk.InfoTextAlignment = System.Drawing.ContentAlignment.TopRight;
			this.priceAsk.Name = "priceAsk";
			this.priceAsk.PriceAlignment = System.Drawing.ContentAlignment.MiddleCenter;
			this.priceAsk.PriceButtonTextAlignment = System.Drawing.ContentAlignment.BottomLeft;
			this.priceAsk.PriceFont = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.priceAsk.ReserveLinkLabelSpace = false;
			this.priceAsk.ShowPriceMovementInButton = true;
			this.priceAsk.ToolTipProvider = base.ModuleToolTip;
			this.priceAsk.LinkLabelClicked += new System.EventHandler(this.Price_LinkLabelClicked);
			this.priceAsk.PriceButtonClicked += new System.EventHandler(this.priceAsk_PriceButtonClicked);
			this.priceAsk.CancelButtonClicked += new System.EventHandler(this.Price_CancelButtonClicked);
			this.priceAsk.PriceControlClicked += new System.EventHandler(this.Price_PriceControlClicked);
			// 
			// buttonSellBid
			// 
			resources.ApplyResources(this.buttonSellBid, "buttonSellBid");
			this.buttonSellBid.Name = "buttonSellBid";
			this.buttonSellBid.Click += new System.EventHandler(this.buttonSellBid_Click);
			// 
			// panelAllocationKey
			// 
			this.panelAllocationKey.Controls.Add(this.allocationKeySelector); 
			this.panelAllocationKey.Controls.Add(this.labelAllocationKey); 
			resources.ApplyResources(this.panelAllocationKey, "panelAllocationKey");
			this.panelAllocationKey.Name = "panelAllocationKey";
			// 
			// allocationKeySelector
			// 
			resources.ApplyResources(this.allocationKeySelector, "allocationKeySelector");
			this.allocationKeySelector.CheckBoxAutoAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.allocationKeySelector.CheckboxAutoLocation = new System.Drawing.Point(212, -1);
			this.allocationKeySelector.CheckboxAutoWithd = ((int)(105));
			this.allocationKeySelector.CheckBoxPositionBuildUpAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.allocationKeySelector.CheckboxPositionBuildupLocation = new System.Drawing.Point(0, 20);
			this.allocationKeySelector.CheckboxPositionBuildupTooltip = "";
			this.allocationKeySelector.CheckboxPositionBuildupVisible = false;
			this.allocationKeySelector.CheckboxPositionBuildupWidth = 146;
			this.allocationKeySelector.ComboBoxAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.allocationKeySelector.ComboBoxWidth = 170;
			this.allocationKeySelector.Name = "allocationKeySelector";
			this.allocationKeySelector.PreviewButtonLocation = new System.Drawing.Point(172, -1);
			this.allocationKeySelector.ToolTipProvider = base.ModuleToolTip;
			this.allocationKeySelector.ViewMode = Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelectorViewMode.PreviewsOnRight;
			this.allocationKeySelector.AutoCheckChanged += new System.EventHandler(this.allocationKeySelector_AutoCheckChanged);
			this.allocationKeySelector.AllocationKeySelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.AllocationKeyChangedEventArgs>(this.allocationKeySelector_AllocationKeySelectionChanged);
			this.allocationKeySelector.PreviewItemClicked += new EventHandler<PreviewItemClieckedEventArgs>(this.allocationKeySelector_PreviewItemClicked);
			// 
			// labelAllocationKey
			// 
			resources.ApplyResources(this.labelAllocationKey, "labelAllocationKey");
			this.labelAllocationKey.Name = "labelAllocationKey";
			// 
			// panelAmount
			// 
			this.panelAmount.Controls.Add(this.amountAdv); 
			this.panelAmount.Controls.Add(this.labelSpotAmount); 
			resources.ApplyResources(this.panelAmount, "panelAmount");
			this.panelAmount.Name = "panelAmount";
			// 
			// amountAdv
			// 
			resources.ApplyResources(this.amountAdv, "amountAdv");
			this.amountAdv.Increment = 1;
			this.amountAdv.Name = "amountAdv";
			this.amountAdv.AmountSelected += new System.EventHandler (this.amountAdv_AmountSelected);
			// 
			// labelSpotAmount
			// 
			resources.ApplyResources(this.labelSpotAmount, "labelSpotAmount");
			this.labelSpotAmount.Name = "labelSpotAmount";
			// 
			// panelOrders
			// 
			this.panelOrders.Controls.Add(this.panelOrderButton); 
			this.panelOrders.Controls.Add(this.panelOrderSummary); 
			this.panelOrders.Controls.Add(this.panelOrderControls); 
			this.panelOrders.Controls.Add(this.panelOrderAllocationKey); 
			resources.ApplyResources(this.panelOrders, "panelOrders");
			this.panelOrders.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.Flat;
			this.panelOrders.MinimumWidth = 400;
			this.panelOrders.Name = "panelOrders";
			this.panelOrders.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);
			// 
			// panelOrderButton
			//
			this.panelOrderButton.Controls.Add(this.buttonEnable); 
			this.panelOrderButton.Controls.Add(this.buttonPlaceOrder); 
			resources.ApplyResources(this.panelOrderButton, "panelOrderButton");
			this.panelOrderButton.Name = "panelOrderButton";
			// 
			// buttonPlaceOrder
			// 
			resources.ApplyResources(this.buttonPlaceOrder, "buttonPlaceOrder");
			this.buttonPlaceOrder.Name = "buttonPlaceOrder";
			this.buttonPlaceOrder.Click += new System.EventHandler(this.buttonPlaceOrder_Click);
			// 
			// panelOrderSummary
			// 
			this.panelOrderSummary.Controls.Add(this.labelOrderTotal); 
			this.panelOrderSummary.Controls.Add(this.textBoxOrderNominalValue); 
			this.panelOrderSummary.Controls.Add(this.labelOrderMaintenanceMargin); 
			this.panelOrderSummary.Controls.Add(this.labelOrderInitialMargin); 
			this.panelOrderSummary.Controls.Add(this.textBoxOrderMaintenanceMargin); 
			this.panelOrderSummary.Controls.Add(this.textBoxOrderInitialMargin); 
			this.panelOrderSummary.Controls.Add(this.labelOrderCost); 
			this.panelOrderSummary.Controls.Add(this.textBoxOrderCost); 
			this.panelOrderSummary.Controls.Add(this.textBox2); 
			resources.ApplyResources(this.panelOrderSummary, "panelOrderSummary");
			this.panelOrderSummary.MinimumWidth = 384;
			this.panelOrderSummary.Name = "panelOrderSummary";
			this.panelOrderSummary.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);
			// 
			// labelOrderTotal
			// 
			resources.ApplyResources(this.labelOrderTotal, "labelOrderTotal");
			this.labelOrderTotal.Name = "labelOrderTotal";
			// 
			// textBoxOrderNominalValue
			// 
			this.textBoxOrderNominalValue.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxOrderNominalValue, Dalneza.FrontEnd.ClientStation.ColorType.ReadonlyText);
			this.textBoxOrderNominalValue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxOrderNominalValue, "textBoxOrderNominalValue");
			this.textBoxOrderNominalValue.Name = "textBoxOrderNominalValue";
			this.textBoxOrderNominalValue.ReadOnly = true;
			this.textBoxOrderNominalValue.TabStop = false;
			// 
			// labelOrderMaintenanceMargin
			// 
			resources.ApplyResources(this.labelOrderMaintenanceMargin, "labelOrderMaintenanceMargin");
			this.labelOrderMaintenanceMargin.Name = "labelOrderMaintenanceMargin";
			// 
			// labelOrderInitialMargin
			// 
			resources.ApplyResources(this.labelOrderInitialMargin, "labelOrderInitialMargin");
			this.labelOrderInitialMargin.Name = "labelOrderInitialMargin";
			// 
			// textBoxOrderMaintenanceMargin
			// 
			this.textBoxOrderMaintenanceMargin.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxOrderMaintenanceMargin, Dalneza.FrontEnd.ClientStation.ColorType.ReadonlyText);
			this.textBoxOrderMaintenanceMargin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxOrderMaintenanceMargin, "textBoxOrderMaintenanceMargin");
			this.textBoxOrderMaintenanceMargin.Name = "textBoxOrderMaintenanceMargin";
			this.textBoxOrderMaintenanceMargin.ReadOnly = true;
			this.textBoxOrderMaintenanceMargin.TabStop = false;
			// 
			// textBoxOrderInitialMargin
			// 
			this.textBoxOrderInitialMargin.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxOrderInitialMargin, Dalneza.FrontEnd.ClientStation.ColorType.ReadonlyText);
			this.textBoxOrderInitialMargin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxOrderInitialMargin, "textBoxOrderInitialMargin");
			this.textBoxOrderInitialMargin.Name = "textBoxOrderInitialMargin";
			this.textBoxOrderInitialMargin.ReadOnly = true;
			this.textBoxOrderInitialMargin.TabStop = false;
			// 
			// labelOrderCost
			// 
			resources.ApplyResources(this.labelOrderCost, "labelOrderCost");
			this.labelOrderCost.Name = "labelOrderCost";
			this.labelOrderCost.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Cost_LinkClicked);
			// 
			// textBoxOrderCost
			// 
			this.textBoxOrderCost.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxOrderCost, Dalneza.FrontEnd.ClientStation.ColorType.ReadonlyText);
			this.textBoxOrderCost.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxOrderCost, "textBoxOrderCost");
			this.textBoxOrderCost.Name = "textBoxOrderCost";
			this.textBoxOrderCost.ReadOnly = true;
			this.textBoxOrderCost.TabStop = false;
			// 
			// textBox2
			//
			this.textBox2.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBox2, Dalneza.FrontEnd.ClientStation.ColorType.ReadonlyText);
			this.textBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBox2, "textBox2");
			this.textBox2.Name = "textBox2";
			this.textBox2.ReadOnly = true;
			this.textBox2.TabStop = false;
			// 
			// panelOrderControls
			// 
			this.panelOrderControls.Controls.Add(this.labelOrderPriceDistance); 
			this.panelOrderControls.Controls.Add(this.linkIndicatorOrderPrices); 
			this.panelOrderControls.Controls.Add(this.labelTrailingStep); 
			this.panelOrderControls.Controls.Add(this.priceUpDownTrailingStep); 
			this.panelOrderControls.Controls.Add(this.orderTypeSelector); 
			this.panelOrderControls.Controls.Add(this.buySellSelector); 
			this.panelOrderControls.Controls.Add(this.orderDurationSelector); 
			this.panelOrderControls.Controls.Add(this.labelOrderType); 
			this.panelOrderControls.Controls.Add(this.labelBuySell); 
			this.panelOrderControls.Controls.Add(this.labelOrderDuration); 
			this.panelOrderControls.Controls.Add(this.labelOrderPrice); 
			this.panelOrderControls.Controls.Add(this.labelOrderAmount); 
			this.panelOrderControls.Controls.Add(this.amountOrder); 
			this.panelOrderControls.Controls.Add(this.labelStopLimit); 
			this.panelOrderControls.Controls.Add(this.priceUpDownOrderPriceDistance); 
			this.panelOrderControls.Controls.Add(this.priceUpDownStopLimit); 
			this.panelOrderControls.Controls.Add(this.textBoxStopLimit); 
			this.panelOrderControls.Controls.Add(this.priceUpDownOrderPrice); 
			this.panelOrderControls.Controls.Add(this.textBoxOrderPrice); 
			this.panelOrderControls.Controls.Add(this.textBoxOrderPriceDistance); 
			resources.ApplyResources(this.panelOrderControls, "panelOrderControls");
			this.panelOrderControls.Name = "panelOrderControls";
			// 
			// labelOrderPriceDistance
			// 
			resources.ApplyResources(this.labelOrderPriceDistance, "labelOrderPriceDistance");
			this.labelOrderPriceDistance.Name = "labelOrderPriceDistance";
			// 
			// linkIndicatorOrderPrices
			// 
			resources.ApplyResources(this.linkIndicatorOrderPrices, "linkIndicatorOrderPrices");
			this.linkIndicatorOrderPrices.Name = "linkIndicatorOrderPrices";
			this.linkIndicatorOrderPrices.Click += new System.EventHandler(this.linkIndicatorOrderPrices_Click);
			// 
			// labelTrailingStep
			// 
			resources.ApplyResources(this.labelTrailingStep, "labelTrailingStep");
			this.labelTrailingStep.Name = "labelTrailingStep";
			// 
			// priceUpDownTrailingStep
			// 
			resources.ApplyResources(this.priceUpDownTrailingStep, "priceUpDownTrailingStep");
			this.priceUpDownTrailingStep.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.FreeStepping;
			this.priceUpDownTrailingStep.Name = "priceUpDownTrailingStep";
			this.priceUpDownTrailingStep.UseRounding = false;
			this.priceUpDownTrailingStep.PriceSelected += new System.EventHandler(this.priceUpDownTrailingStep_PriceSelected);
			// 
			// orderTypeSelector
			// 
			this.orderTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.orderTypeSelector.InstrumentType = Dalneza.Mits2.Communication.InstrumentTypes.Futures;
			resources.ApplyResources(this.orderTypeSelector, "orderTypeSelector");
			this.orderTypeSelector.Name = "orderTypeSelector";
			this.orderTypeSelector.ToolTipProvider = base.ModuleToolTip;
			this.orderTypeSelector.SelectionChanged += new EventHandler<Dalneza.FrontEnd.ClientStation.Controls.SelectorEventArgs>(this.orderTypeSelector_SelectionChanged);
			// 
			// buySellSelector
			// 
			resources.ApplyResources(this.buySellSelector, "buySellSelector");
			this.buySellSelector.Name = "buySellSelector";
			this.buySellSelector.ToolTipProvider = base.ModuleToolTip;
			this.buySellSelector.SelectionChanged += new System.EventHandler (this.buySellSelector_SelectionChanged);
			// 
			// orderDurationSelector
			// 
			this.orderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.orderDurationSelector, "orderDurationSelector");
			this.orderDurationSelector.Name = "orderDurationSelector";
			this.orderDurationSelector.ToolTipProvider = base.ModuleToolTip;
			this.orderDurationSelector.SelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.SelectorEventArgs>(this.orderDurationSelector_SelectionChanged);
			// 
			// labelOrderType
			// 
			resources.ApplyResources(this.labelOrderType, "labelOrderType");
			this.labelOrderType.Name = "labelOrderType";
			// 
			// labelBuySell
			// 
			resources.ApplyResources(this.labelBuySell, "labelBuySell");
			this.labelBuySell.Name = "labelBuySell";
			// 
			// labelOrderDuration
			// 
			resources.ApplyResources(this.labelOrderDuration, "labelOrderDuration");
			this.labelOrderDuration.Name = "labelOrderDuration";
			// 
			// labelOrderPrice
			// 
			resources.ApplyResources(this.labelOrderPrice, "labelOrderPrice");
			this.labelOrderPrice.Name = "labelOrderPrice";
			// 
			// labelOrderAmount
			// 
			resources.ApplyResources(this.labelOrderAmount, "labelOrderAmount");
			this.labelOrderAmount.Name = "labelOrderAmount";
			// 
			// amountOrder
			// 
			resources.ApplyResources(this.amountOrder, "amountOrder");
			this.amountOrder.Increment = 1;
			this.amountOrder.Name = "amountOrder";
			this.amountOrder.AmountSelected += new System.EventHandler (this.amountOrder_AmountSelected);
			// 
			// labelStopLimit
			// 
			resources.ApplyResources(this.labelStopLimit, "labelStopLimit");
			this.labelStopLimit.Name = "labelStopLimit";
			// 
			// priceUpDownOrderPriceDistance
			// 
			resources.ApplyResources(this.priceUpDownOrderPriceDistance, "priceUpDownOrderPriceDistance");
			this.priceUpDownOrderPriceDistance.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.FreeStepping;
			this.priceUpDownOrderPriceDistance.Name = "priceUpDownOrderPriceDistance";
			this.priceUpDownOrderPriceDistance.UseRounding = false;
			this.priceUpDownOrderPriceDistance.PriceSelected += new System.EventHandler(this.priceUpDownOrderPriceDistance_PriceSelected);
			// 
			// priceUpDownStopLimit
			// 
			resources.ApplyResources(this.priceUpDownStopLimit, "priceUpDownStopLimit");
			this.priceUpDownStopLimit.Name = "priceUpDownStopLimit";
			this.priceUpDownStopLimit.UseRounding = false;
			this.priceUpDownStopLimit.PriceSelected += new System.EventHandler(this.priceUpDownStopLimit_PriceSelected);
			// 
			// textBoxStopLimit
			// 
			this.textBoxStopLimit.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxStopLimit, Dalneza.FrontEnd.ClientStation.ColorType.ReadonlyText);
			this.textBoxStopLimit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxStopLimit, "textBoxStopLimit");
			this.textBoxStopLimit.Name = "textBoxStopLimit";
			this.textBoxStopLimit.ReadOnly = true;
			this.textBoxStopLimit.TabStop = false;
			// 
			// priceUpDownOrderPrice
			// 
			resources.ApplyResources(this.priceUpDownOrderPrice, "priceUpDownOrderPrice");
			this.priceUpDownOrderPrice.Name = "priceUpDownOrderPrice";
			this.priceUpDownOrderPrice.UseRounding = false;
			this.priceUpDownOrderPrice.PriceSelected += new System.EventHandler(this.priceUpDownOrderPrice_PriceSelected);
			// 
			// textBoxOrderPrice
			// 
			this.textBoxOrderPrice.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxOrderPrice, Dalneza.FrontEnd.ClientStation.ColorType.ReadonlyText);
			this.textBoxOrderPrice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxOrderPrice, "textBoxOrderPrice");
			this.textBoxOrderPrice.Name = "textBoxOrderPrice";
			this.textBoxOrderPrice.ReadOnly = true;
			this.textBoxOrderPrice.TabStop = false;
			// 
			// textBoxOrderPriceDistance
			// 
			this.textBoxOrderPriceDistance.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxOrderPriceDistance, Dalneza.FrontEnd.ClientStation.ColorType.ReadonlyText);
			this.textBoxOrderPriceDistance.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxOrderPriceDistance, "textBoxOrderPriceDistance");
			this.textBoxOrderPriceDistance.Name = "textBoxOrderPriceDistance";
			this.textBoxOrderPriceDistance.ReadOnly = true;
			this.textBoxOrderPriceDistance.TabStop = false;
			// 
			// panelOrderAllocationKey
			// 
			this.panelOrderAllocationKey.Controls.Add(this.allocationKeySelectorOrders); 
			this.panelOrderAllocationKey.Controls.Add(this.labelAllocationKeyOrders); 
			resources.ApplyResources(this.panelOrderAllocationKey, "panelOrderAllocationKey");
			this.panelOrderAllocationKey.Name = "panelOrderAllocationKey";
			// 
			// allocationKeySelectorOrders
			// 
			resources.ApplyResources(this.allocationKeySelectorOrders, "allocationKeySelectorOrders");
			this.allocationKeySelectorOrders.CheckBoxAutoAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.allocationKeySelectorOrders.CheckboxAutoLocation = new System.Drawing.Point(237, -1);
			this.allocationKeySelectorOrders.CheckboxAutoWithd = ((int)(105));
			this.allocationKeySelectorOrders.CheckBoxPositionBuildUpAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.allocationKeySelectorOrders.CheckboxPositionBuildupLocation = new System.Drawing.Point(262, -1);
			this.allocationKeySelectorOrders.CheckboxPositionBuildupTooltip = "";
			this.allocationKeySelectorOrders.CheckboxPositionBuildupVisible = false;
			this.allocationKeySelectorOrders.CheckboxPositionBuildupWidth = 195;
			this.allocationKeySelectorOrders.ComboBoxAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.allocationKeySelectorOrders.ComboBoxWidth = 195;
			this.allocationKeySelectorOrders.Name = "allocationKeySelectorOrders";
			this.allocationKeySelectorOrders.PreviewButtonLocation = new System.Drawing.Point(197, -1);
			this.allocationKeySelectorOrders.PreviewButtonShowArrow = false;
			this.allocationKeySelectorOrders.ToolTipProvider = base.ModuleToolTip;
			this.allocationKeySelectorOrders.ViewMode = Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelectorViewMode.PreviewsOnRight;
			this.allocationKeySelectorOrders.AutoCheckChanged += new System.EventHandler(this.allocationKeySelectorOrders_AutoCheckChanged);
			this.allocationKeySelectorOrders.AllocationKeySelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.AllocationKeyChangedEventArgs>(this.allocationKeySelectorOrders_AllocationKeySelectionChanged);
			this.allocationKeySelectorOrders.PreviewItemClicked += new EventHandler<PreviewItemClieckedEventArgs>(this.allocationKeySelectorOrders_PreviewItemClicked);
			// 
			// labelAllocationKeyOrders
			// 
			resources.ApplyResources(this.labelAllocationKeyOrders, "labelAllocationKeyOrders");
			this.labelAllocationKeyOrders.Name = "labelAllocationKeyOrders";
			// 
			// panelMarketDepth
			// 
			this.panelMarketDepth.Controls.Add(this.marketDepth); 
			resources.ApplyResources(this.panelMarketDepth, "panelMarketDepth");
			this.panelMarketDepth.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.Flat;
			this.panelMarketDepth.MinimumPanelHeight = 50;
			this.panelMarketDepth.MinimumWidth = 400;
			this.panelMarketDepth.Name = "panelMarketDepth";
			this.panelMarketDepth.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);
			// 
			// marketDepth
			// 
			this.marketDepth.AskSideBarColor = System.Drawing.Color.FromArgb(192, 0, 0);
			this.marketDepth.AskSideRectangleColor = System.Drawing.Color.FromArgb(136, 196, 255);
			resources.ApplyResources(this.marketDepth, "marketDepth");
			this.marketDepth.BidSideBarColor = System.Drawing.Color.FromArgb(23, 99, 154);
			this.marketDepth.BidSideRectangleColor = System.Drawing.Color.FromArgb(136, 196, 255);
			this.marketDepth.Columns = Dalneza.FrontEnd.ClientStation.Controls.MarketDepth.OrderColumns.Default;
			this.marketDepth.Name = "marketDepth";
			this.marketDepth.RowHighlightColor = System.Drawing.Color.FromArgb(201, 228, 255);
			// 
			// panelInformation
			// 
			this.panelInformation.Controls.Add(this.textBoxNoticeDate); 
			this.panelInformation.Controls.Add(this.textBoxLotSize); 
			this.panelInformation.Controls.Add(this.textBoxLastTraded); 
			this.panelInformation.Controls.Add(this.textBoxExpiryDate); 
			this.panelInformation.Controls.Add(this.labelLastTraded); 
			this.panelInformation.Controls.Add(this.labelLotSize); 
			this.panelInformation.Controls.Add(this.labelExpiryDate); 
			this.panelInformation.Controls.Add(this.labelNoticeDate); 
			resources.ApplyResources(this.panelInformation, "panelInformation");
			this.panelInformation.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.Flat;
			this.panelInformation.MinimumWidth = 400;
			this.panelInformation.Name = "panelInformation";
			this.panelInformation.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);
			// 
			// textBoxNoticeDate
			// 
			this.textBoxNoticeDate.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxNoticeDate, Dalneza.FrontEnd.ClientStation.ColorType.ReadonlyText);
			this.textBoxNoticeDate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxNoticeDate, "textBoxNoticeDate");
			this.textBoxNoticeDate.Name = "textBoxNoticeDate";
			this.textBoxNoticeDate.ReadOnly = true;
			this.textBoxNoticeDate.TabStop = false;
			// 
			// textBoxLotSize
			// 
			this.textBoxLotSize.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxLotSize, Dalneza.FrontEnd.ClientStation.ColorType.ReadonlyText);
			this.textBoxLotSize.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxLotSize, "textBoxLotSize");
			this.textBoxLotSize.Name = "textBoxLotSize";
			this.textBoxLotSize.ReadOnly = true;
			this.textBoxLotSize.TabStop = false;
			// 
			// textBoxLastTraded
			// 
			this.textBoxLastTraded.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxLastTraded, Dalneza.FrontEnd.ClientStation.ColorType.ReadonlyText);
			this.textBoxLastTraded.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxLastTraded, "textBoxLastTraded");
			this.textBoxLastTraded.Name = "textBoxLastTraded";
			this.textBoxLastTraded.ReadOnly = true;
			this.textBoxLastTraded.TabStop = false;
			// 
			// textBoxExpiryDate
			//
			this.textBoxExpiryDate.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxExpiryDate, Dalneza.FrontEnd.ClientStation.ColorType.ReadonlyText);
			this.textBoxExpiryDate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxExpiryDate, "textBoxExpiryDate");
			this.textBoxExpiryDate.Name = "textBoxExpiryDate";
			this.textBoxExpiryDate.ReadOnly = true;
			this.textBoxExpiryDate.TabStop = false;
			// 
			// labelLastTraded
			// 
			resources.ApplyResources(this.labelLastTraded, "labelLastTraded");
			this.labelLastTraded.Name = "labelLastTraded";
			// 
			// labelLotSize
			// 
			resources.ApplyResources(this.labelLotSize, "labelLotSize");
			this.labelLotSize.Name = "labelLotSize";
			// 
			// labelExpiryDate
			// 
			resources.ApplyResources(this.labelExpiryDate, "labelExpiryDate");
			this.labelExpiryDate.Name = "labelExpiryDate";
			// 
			// labelNoticeDate
			// 
			resources.ApplyResources(this.labelNoticeDate, "labelNoticeDate");
			this.labelNoticeDate.Name = "labelNoticeDate";
			// 
			// buttonEnable
			//
			resources.ApplyResources(this.buttonEnable, "buttonEnable");
			this.buttonEnable.Name = "buttonEnable";
			this.buttonEnable.Click += new System.EventHandler(this.buttonEnable_Click);
			// 
			// panelPriceButtonsBackground
			// 
			this.panelPriceButtonsBackground.BackColor = System.Drawing.Color.WhiteSmoke;
			this.panelPriceButtonsBackground.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.panelPriceButtonsBackground, "panelPriceButtonsBackground");
			this.panelPriceButtonsBackground.Name = "panelPriceButtonsBackground";
			// 
			// maxSlippage
			// 
			this.maxSlippage.BackColor = System.Drawing.Color.WhiteSmoke;
			resources.ApplyResources(this.maxSlippage, "maxSlippage");
			this.maxSlippage.MaxSlippageFormatWidth = 56;
			this.maxSlippage.Name = "maxSlippage";
			this.maxSlippage.PropertyChanged += maxSlippage_PropertyChanged;
			// 
			// FuturesAdvancedTrade
			// 
			this.AllowDrop = true;
			colorProvider.SetBackColorType(this, Dalneza.FrontEnd.ClientStation.ColorType.ControlPanel);
			this.Controls.Add(this.panelInformation);
			this.Controls.Add(this.panelOrders);
			this.Controls.Add(this.panelMarketDepth);
			this.Controls.Add(this.panelTrading);
			this.Controls.Add(this.panelAccountInstrument);
			resources.ApplyResources(this, "$this");
			this.MinimumSize = new System.Drawing.Size(232, 45);
			this.ModuleResizable = false;
			this.Name = "FuturesAdvancedTrade";
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.FuturesAdvancedTrade_DragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.FuturesAdvancedTrade_DragEnter);
			this.panelAccountInstrument.ResumeLayout(false);
			this.panelAccountInstrument.PerformLayout();
			this.panelTrading.ResumeLayout(false);
			this.panelTradeSummary.ResumeLayout(false);
			this.panelTradeSummary.PerformLayout();
			this.panelAdvTradeControls.ResumeLayout(false);
			this.panelPriceAndButtonsOuter.ResumeLayout(false);
			this.panelPriceAndButtons.ResumeLayout(false);
			this.panelAllocationKey.ResumeLayout(false);
			this.panelAmount.ResumeLayout(false);
			this.panelOrders.ResumeLayout(false);
			this.panelOrderButton.ResumeLayout(false);
			this.panelOrderSummary.ResumeLayout(false);
			this.panelOrderSummary.PerformLayout();
			this.panelOrderControls.ResumeLayout(false);
			this.panelOrderControls.PerformLayout();
			this.panelOrderAllocationKey.ResumeLayout(false);
			this.panelMarketDepth.ResumeLayout(false);
			this.panelMarketDepth.PerformLayout();
			this.panelInformation.ResumeLayout(false);
			this.panelInformation.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.validationProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.validationProviderOrders)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion WinFormsDesigner
	}
}
