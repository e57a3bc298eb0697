namespace Dalneza.FrontEnd.ClientStation.Modules
{
	partial class StockAdvancedTrade
	{
		#region Designer

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StockAdvancedTrade));
            this.panelAccountInstrument = new Dalneza.FrontEnd.ClientStation.Controls.SummaryPanel();
            this.instrumentSelector = new Dalneza.FrontEnd.ClientStation.Controls.InstrumentSelectorSingle();
            this.clientAccountSelector = new Dalneza.FrontEnd.ClientStation.Controls.ClientAccountSelector();
            this.labelInstrument = new System.Windows.Forms.Label();
            this.panelTrading = new Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel();
            this.panelTradeSummary = new Dalneza.FrontEnd.ClientStation.Controls.SummaryPanel();
            this.textBoxNetPosition = new System.Windows.Forms.TextBox();
            this.labelNetPosition = new System.Windows.Forms.Label();
            this.textBoxAdvTotalAsk = new System.Windows.Forms.TextBox();
            this.textBoxAdvCostAsk = new System.Windows.Forms.TextBox();
            this.textBoxAdvTotalBid = new System.Windows.Forms.TextBox();
            this.labelAdvTotal = new System.Windows.Forms.Label();
            this.labelAdvCost = new System.Windows.Forms.LinkLabel();
            this.textBoxAdvCostBid = new System.Windows.Forms.TextBox();
            this.panelAdvTradeControls = new System.Windows.Forms.Panel();
            this.panelPriceAndButtonsOuter = new System.Windows.Forms.Panel();
            this.labelPlaceholder = new System.Windows.Forms.Label();
            this.panelPriceAndButtons = new System.Windows.Forms.Panel();
            this.buttonBuyOffer = new System.Windows.Forms.Button();
            this.buttonSellBid = new System.Windows.Forms.Button();
            this.maxSlippage = new Dalneza.FrontEnd.ClientStation.Controls.MaxSlippageSelector();
            this.priceAsk = new Dalneza.FrontEnd.ClientStation.Controls.PriceControl();
            this.priceBid = new Dalneza.FrontEnd.ClientStation.Controls.PriceControl();
            this.buttonJoinOffer = new System.Windows.Forms.Button();
            this.buttonJoinBid = new System.Windows.Forms.Button();
            this.panelPriceButtonsBackground = new System.Windows.Forms.Panel();
            this.panelAllocationKey = new Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel();
            this.allocationKeySelector = new Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelector();
            this.labelAllocationKey = new System.Windows.Forms.Label();
            this.panelAmount = new System.Windows.Forms.Panel();
            this.amountAdv = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
            this.labelSpotAmount = new System.Windows.Forms.Label();
            this.panelMarketDepth = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            this.marketDepth = new Dalneza.FrontEnd.ClientStation.Controls.MarketDepth();
            this.panelOrders = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            this.panelOrderButton = new System.Windows.Forms.Panel();
            this.buttonPlaceOrder = new System.Windows.Forms.Button();
            this.panelOrderSummary = new Dalneza.FrontEnd.ClientStation.Controls.SummaryPanel();
            this.textBoxOrderTotal = new System.Windows.Forms.TextBox();
            this.labelOrderTotal = new System.Windows.Forms.Label();
            this.labelOrderCost = new System.Windows.Forms.LinkLabel();
            this.textBoxOrderCost = new System.Windows.Forms.TextBox();
            this.panelOrderControls = new System.Windows.Forms.Panel();
            this.textBoxStopLimit = new System.Windows.Forms.TextBox();
            this.priceUpDownStopLimit = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.labelStopLimit = new System.Windows.Forms.Label();
            this.priceUpDownTrailingStep = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.labelTrailingStep = new System.Windows.Forms.Label();
            this.linkIndicatorOrderPrices = new Dalneza.FrontEnd.ClientStation.Controls.LinkIndicator();
            this.priceUpDownOrderPriceDistance = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.textBoxOrderPrice = new System.Windows.Forms.TextBox();
            this.textBoxOrderPriceDistance = new System.Windows.Forms.TextBox();
            this.labelOrderPriceDistance = new System.Windows.Forms.Label();
            this.orderTypeSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderTypeSelector();
            this.buySellSelector = new Dalneza.FrontEnd.ClientStation.Controls.BuySellSelector();
            this.orderDurationSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector();
            this.labelOrderType = new System.Windows.Forms.Label();
            this.labelBuySell = new System.Windows.Forms.Label();
            this.labelOrderDuration = new System.Windows.Forms.Label();
            this.priceUpDownOrderPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.labelOrderPrice = new System.Windows.Forms.Label();
            this.labelOrderAmount = new System.Windows.Forms.Label();
            this.amountOrder = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
            this.panelOrderAllocationKey = new Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel();
            this.labelAllocationKeyOrders = new System.Windows.Forms.Label();
            this.allocationKeySelectorOrders = new Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelector();
            this.panelInformation = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            this.textBoxPercentChange = new System.Windows.Forms.TextBox();
            this.labelPercentChange = new System.Windows.Forms.Label();
            this.textBoxDayLowAsk = new System.Windows.Forms.TextBox();
            this.labelLDayLowAsk = new System.Windows.Forms.Label();
            this.textBoxLastTraded = new System.Windows.Forms.TextBox();
            this.labelLastTraded = new System.Windows.Forms.Label();
            this.textBoxDayHighBid = new System.Windows.Forms.TextBox();
            this.labelDayHighBid = new System.Windows.Forms.Label();
            this.colorProvider = new Dalneza.FrontEnd.ClientStation.Controls.ColorProvider(this.components);
            this.validationProvider = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
            this.validationProviderOrders = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
            this.panelAaopInfo = new System.Windows.Forms.Panel();
            this.aaopInfoControl = new Dalneza.FrontEnd.ClientStation.Controls.AaopInfoControl();
            this.buttonEnable = new System.Windows.Forms.Button();
            this.panelAccountInstrument.SuspendLayout();
            this.panelTrading.SuspendLayout();
            this.panelTradeSummary.SuspendLayout();
            this.panelAdvTradeControls.SuspendLayout();
            this.panelPriceAndButtonsOuter.SuspendLayout();
            this.panelPriceAndButtons.SuspendLayout();
            this.panelAllocationKey.SuspendLayout();
            this.panelAmount.SuspendLayout();
            this.panelMarketDepth.SuspendLayout();
            this.panelOrders.SuspendLayout();
            this.panelOrderButton.SuspendLayout();
            this.panelOrderSummary.SuspendLayout();
            this.panelOrderControls.SuspendLayout();
            this.panelOrderAllocationKey.SuspendLayout();
            this.panelInformation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderOrders)).BeginInit();
            this.panelAaopInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelAccountInstrument
            // 
            this.panelAccountInstrument.Controls.Add(this.instrumentSelector);
            this.panelAccountInstrument.Controls.Add(this.clientAccountSelector);
            this.panelAccountInstrument.Controls.Add(this.labelInstrument);
            resources.ApplyResources(this.panelAccountInstrument, "panelAccountInstrument");
            this.panelAccountInstrument.MinimumWidth = 400;
            this.panelAccountInstrument.Name = "panelAccountInstrument";
            this.panelAccountInstrument.ToolTipProvider = this.ModuleToolTip;
            this.panelAccountInstrument.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);
            // 
            // instrumentSelector
            // 
            resources.ApplyResources(this.instrumentSelector, "instrumentSelector");
            this.instrumentSelector.BackColor = System.Drawing.Color.Transparent;
            this.instrumentSelector.Name = "instrumentSelector";
            this.instrumentSelector.SelectorFont = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.instrumentSelector.ShowItemDescription = true;
            this.instrumentSelector.ToolTipProvider = this.ModuleToolTip;
            this.instrumentSelector.InstrumentSelected += new System.ComponentModel.CancelEventHandler(this.instrumentSelector_InstrumentSelected);
            // 
            // clientAccountSelector
            // 
            resources.ApplyResources(this.clientAccountSelector, "clientAccountSelector");
            this.clientAccountSelector.AccountSelectorToolTipProvider = this.ModuleToolTip;
            this.clientAccountSelector.BackColor = System.Drawing.Color.Transparent;
            this.clientAccountSelector.ClientSelectorToolTipProvider = this.ModuleToolTip;
            this.clientAccountSelector.EnableAllClientsSelection = true;
            this.clientAccountSelector.Name = "clientAccountSelector";
            this.clientAccountSelector.AccountSelected += new System.EventHandler(this.accountSelector_AccountSelected);
            // 
            // labelInstrument
            // 
            resources.ApplyResources(this.labelInstrument, "labelInstrument");
            this.labelInstrument.Name = "labelInstrument";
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
            this.panelTradeSummary.Controls.Add(this.textBoxNetPosition);
            this.panelTradeSummary.Controls.Add(this.labelNetPosition);
            this.panelTradeSummary.Controls.Add(this.textBoxAdvTotalAsk);
            this.panelTradeSummary.Controls.Add(this.textBoxAdvCostAsk);
            this.panelTradeSummary.Controls.Add(this.textBoxAdvTotalBid);
            this.panelTradeSummary.Controls.Add(this.labelAdvTotal);
            this.panelTradeSummary.Controls.Add(this.labelAdvCost);
            this.panelTradeSummary.Controls.Add(this.textBoxAdvCostBid);
            resources.ApplyResources(this.panelTradeSummary, "panelTradeSummary");
            this.panelTradeSummary.MinimumWidth = 400;
            this.panelTradeSummary.Name = "panelTradeSummary";
            this.panelTradeSummary.ToolTipProvider = this.ModuleToolTip;
            this.panelTradeSummary.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);
            // 
            // textBoxNetPosition
            // 
            this.textBoxNetPosition.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxNetPosition, Dalneza.FrontEnd.ClientStation.ColorType.Default);
            this.textBoxNetPosition.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxNetPosition, "textBoxNetPosition");
            this.textBoxNetPosition.Name = "textBoxNetPosition";
            this.textBoxNetPosition.ReadOnly = true;
            this.textBoxNetPosition.TabStop = false;
            this.textBoxNetPosition.DoubleClick += new System.EventHandler(this.textBoxNetPosition_DoubleClick);
            // 
            // labelNetPosition
            // 
            resources.ApplyResources(this.labelNetPosition, "labelNetPosition");
            this.labelNetPosition.Name = "labelNetPosition";
            // 
            // textBoxAdvTotalAsk
            // 
            this.textBoxAdvTotalAsk.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxAdvTotalAsk, Dalneza.FrontEnd.ClientStation.ColorType.Default);
            this.textBoxAdvTotalAsk.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxAdvTotalAsk, "textBoxAdvTotalAsk");
            this.textBoxAdvTotalAsk.Name = "textBoxAdvTotalAsk";
            this.textBoxAdvTotalAsk.ReadOnly = true;
            this.textBoxAdvTotalAsk.TabStop = false;
            // 
            // textBoxAdvCostAsk
            // 
            this.textBoxAdvCostAsk.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxAdvCostAsk, Dalneza.FrontEnd.ClientStation.ColorType.Default);
            this.textBoxAdvCostAsk.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxAdvCostAsk, "textBoxAdvCostAsk");
            this.textBoxAdvCostAsk.Name = "textBoxAdvCostAsk";
            this.textBoxAdvCostAsk.ReadOnly = true;
            this.textBoxAdvCostAsk.TabStop = false;
            // 
            // textBoxAdvTotalBid
            // 
            this.textBoxAdvTotalBid.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxAdvTotalBid, Dalneza.FrontEnd.ClientStation.ColorType.Default);
            this.textBoxAdvTotalBid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxAdvTotalBid, "textBoxAdvTotalBid");
            this.textBoxAdvTotalBid.Name = "textBoxAdvTotalBid";
            this.textBoxAdvTotalBid.ReadOnly = true;
            this.textBoxAdvTotalBid.TabStop = false;
            // 
            // labelAdvTotal
            // 
            resources.ApplyResources(this.labelAdvTotal, "labelAdvTotal");
            this.labelAdvTotal.Name = "labelAdvTotal";
            // 
            // labelAdvCost
            // 
            resources.ApplyResources(this.labelAdvCost, "labelAdvCost");
            this.labelAdvCost.Name = "labelAdvCost";
            this.labelAdvCost.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Cost_LinkClicked);
            // 
            // textBoxAdvCostBid
            // 
            this.textBoxAdvCostBid.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxAdvCostBid, Dalneza.FrontEnd.ClientStation.ColorType.Default);
            this.textBoxAdvCostBid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxAdvCostBid, "textBoxAdvCostBid");
            this.textBoxAdvCostBid.Name = "textBoxAdvCostBid";
            this.textBoxAdvCostBid.ReadOnly = true;
            this.textBoxAdvCostBid.TabStop = false;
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
            // buttonBuyOffer
            // 
            resources.ApplyResources(this.buttonBuyOffer, "buttonBuyOffer");
            this.buttonBuyOffer.Name = "buttonBuyOffer";
            this.buttonBuyOffer.Click += new System.EventHandler(this.buttonBuyOffer_Click);
            // 
            // buttonSellBid
            // 
            resources.ApplyResources(this.buttonSellBid, "buttonSellBid");
            this.buttonSellBid.Name = "buttonSellBid";
            this.buttonSellBid.Click += new System.EventHandler(this.buttonSellBid_Click);
            // 
            // maxSlippage
            // 
            this.maxSlippage.BackColor = System.Drawing.Color.WhiteSmoke;
            resources.ApplyResources(this.maxSlippage, "maxSlippage");
            this.maxSlippage.MaxSlippageFormatWidth = 56;
            this.maxSlippage.Name = "maxSlippage";
            this.maxSlippage.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.maxSlippage_PropertyChanged);
            // 
            // priceAsk
            // 
            this.priceAsk.AlignPriceToButtonBounds = true;
            resources.ApplyResources(this.priceAsk, "priceAsk");
            this.priceAsk.BackColor = System.Drawing.Color.Transparent;
            this.priceAsk.DisplayDecimals = 5;
            this.priceAsk.ImageIndexDown = 0;
            this.priceAsk.ImageIndexUp = 0;
            this.priceAsk.InfoTextAlignment = System.Drawing.ContentAlignment.TopRight;
            this.priceAsk.Name = "priceAsk";
            this.priceAsk.PriceAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.priceAsk.PriceButtonTextAlignment = System.Drawing.ContentAlignment.BottomLeft;
            this.priceAsk.PriceFont = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.priceAsk.ReserveLinkLabelSpace = false;
            this.priceAsk.ShowPriceMovementInButton = true;
            this.priceAsk.ToolTipProvider = this.ModuleToolTip;
            this.priceAsk.LinkLabelClicked += new System.EventHandler(this.Price_LinkLabelClicked);
            this.priceAsk.PriceButtonClicked += new System.EventHandler(this.priceAsk_PriceButtonClicked);
            this.priceAsk.CancelButtonClicked += new System.EventHandler(this.Price_CancelButtonClicked);
            this.priceAsk.PriceControlClicked += new System.EventHandler(this.Price_PriceControlClicked);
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
            this.priceBid.ToolTipProvider = this.ModuleToolTip;
            this.priceBid.LinkLabelClicked += new System.EventHandler(this.Price_LinkLabelClicked);
            this.priceBid.PriceButtonClicked += new System.EventHandler(this.priceBid_PriceButtonClicked);
            this.priceBid.CancelButtonClicked += new System.EventHandler(this.Price_CancelButtonClicked);
            this.priceBid.PriceControlClicked += new System.EventHandler(this.Price_PriceControlClicked);
            // 
            // buttonJoinOffer
            // 
            resources.ApplyResources(this.buttonJoinOffer, "buttonJoinOffer");
            this.buttonJoinOffer.Name = "buttonJoinOffer";
            this.buttonJoinOffer.Click += new System.EventHandler(this.buttonJoinOffer_Click);
            // 
            // buttonJoinBid
            // 
            resources.ApplyResources(this.buttonJoinBid, "buttonJoinBid");
            this.buttonJoinBid.Name = "buttonJoinBid";
            this.buttonJoinBid.Click += new System.EventHandler(this.buttonJoinBid_Click);
            // 
            // panelPriceButtonsBackground
            // 
            this.panelPriceButtonsBackground.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panelPriceButtonsBackground.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.panelPriceButtonsBackground, "panelPriceButtonsBackground");
            this.panelPriceButtonsBackground.Name = "panelPriceButtonsBackground";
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
            this.allocationKeySelector.CheckboxAutoWithd = 105;
            this.allocationKeySelector.CheckBoxPositionBuildUpAnchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.allocationKeySelector.CheckboxPositionBuildupLocation = new System.Drawing.Point(0, 20);
            this.allocationKeySelector.CheckboxPositionBuildupTooltip = "";
            this.allocationKeySelector.CheckboxPositionBuildupVisible = false;
            this.allocationKeySelector.CheckboxPositionBuildupWidth = 146;
            this.allocationKeySelector.ComboBoxAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.allocationKeySelector.ComboBoxWidth = 170;
            this.allocationKeySelector.Name = "allocationKeySelector";
            this.allocationKeySelector.PreviewButtonLocation = new System.Drawing.Point(172, -1);
            this.allocationKeySelector.ViewMode = Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelectorViewMode.WithPreviousLabel;
            this.allocationKeySelector.AutoCheckChanged += new System.EventHandler(this.allocationKeySelector_AutoCheckChanged);
            this.allocationKeySelector.AllocationKeySelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.AllocationKeyChangedEventArgs>(this.allocationKeySelector_AllocationKeySelectionChanged);
            this.allocationKeySelector.PreviewItemClicked += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.PreviewItemClieckedEventArgs>(this.allocationKeySelector_PreviewItemClicked);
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
            this.amountAdv.Increment = 1D;
            this.amountAdv.Name = "amountAdv";
            this.amountAdv.AmountSelected += new System.EventHandler(this.amountAdv_AmountSelected);
            // 
            // labelSpotAmount
            // 
            resources.ApplyResources(this.labelSpotAmount, "labelSpotAmount");
            this.labelSpotAmount.Name = "labelSpotAmount";
            // 
            // panelMarketDepth
            // 
            this.panelMarketDepth.Controls.Add(this.marketDepth);
            resources.ApplyResources(this.panelMarketDepth, "panelMarketDepth");
            this.panelMarketDepth.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.LabelAndArrow;
            this.panelMarketDepth.MinimumPanelHeight = 50;
            this.panelMarketDepth.MinimumWidth = 400;
            this.panelMarketDepth.Name = "panelMarketDepth";
            this.panelMarketDepth.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);
            // 
            // marketDepth
            // 
            this.marketDepth.AskSideBarColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.marketDepth.AskSideRectangleColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(196)))), ((int)(((byte)(255)))));
            this.marketDepth.BidSideBarColor = System.Drawing.Color.FromArgb(((int)(((byte)(23)))), ((int)(((byte)(99)))), ((int)(((byte)(154)))));
            this.marketDepth.BidSideRectangleColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(196)))), ((int)(((byte)(255)))));
            this.marketDepth.Columns = Dalneza.FrontEnd.ClientStation.Controls.MarketDepth.OrderColumns.Traders;
            resources.ApplyResources(this.marketDepth, "marketDepth");
            this.marketDepth.Name = "marketDepth";
            this.marketDepth.RowHighlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(201)))), ((int)(((byte)(228)))), ((int)(((byte)(255)))));
            // 
            // panelOrders
            // 
            this.panelOrders.Controls.Add(this.panelOrderButton);
            this.panelOrders.Controls.Add(this.panelOrderSummary);
            this.panelOrders.Controls.Add(this.panelOrderControls);
            this.panelOrders.Controls.Add(this.panelOrderAllocationKey);
            resources.ApplyResources(this.panelOrders, "panelOrders");
            this.panelOrders.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.LabelAndArrow;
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
            this.panelOrderSummary.Controls.Add(this.textBoxOrderTotal);
            this.panelOrderSummary.Controls.Add(this.labelOrderTotal);
            this.panelOrderSummary.Controls.Add(this.labelOrderCost);
            this.panelOrderSummary.Controls.Add(this.textBoxOrderCost);
            resources.ApplyResources(this.panelOrderSummary, "panelOrderSummary");
            this.panelOrderSummary.MinimumWidth = 400;
            this.panelOrderSummary.Name = "panelOrderSummary";
            this.panelOrderSummary.ToolTipProvider = this.ModuleToolTip;
            this.panelOrderSummary.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);
            // 
            // textBoxOrderTotal
            // 
            this.textBoxOrderTotal.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxOrderTotal, Dalneza.FrontEnd.ClientStation.ColorType.Default);
            this.textBoxOrderTotal.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxOrderTotal, "textBoxOrderTotal");
            this.textBoxOrderTotal.Name = "textBoxOrderTotal";
            this.textBoxOrderTotal.ReadOnly = true;
            this.textBoxOrderTotal.TabStop = false;
            // 
            // labelOrderTotal
            // 
            resources.ApplyResources(this.labelOrderTotal, "labelOrderTotal");
            this.labelOrderTotal.Name = "labelOrderTotal";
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
            this.colorProvider.SetBackColorType(this.textBoxOrderCost, Dalneza.FrontEnd.ClientStation.ColorType.Default);
            this.textBoxOrderCost.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxOrderCost, "textBoxOrderCost");
            this.textBoxOrderCost.Name = "textBoxOrderCost";
            this.textBoxOrderCost.ReadOnly = true;
            this.textBoxOrderCost.TabStop = false;
            // 
            // panelOrderControls
            // 
            this.panelOrderControls.Controls.Add(this.textBoxStopLimit);
            this.panelOrderControls.Controls.Add(this.priceUpDownStopLimit);
            this.panelOrderControls.Controls.Add(this.labelStopLimit);
            this.panelOrderControls.Controls.Add(this.priceUpDownTrailingStep);
            this.panelOrderControls.Controls.Add(this.labelTrailingStep);
            this.panelOrderControls.Controls.Add(this.linkIndicatorOrderPrices);
            this.panelOrderControls.Controls.Add(this.priceUpDownOrderPriceDistance);
            this.panelOrderControls.Controls.Add(this.textBoxOrderPrice);
            this.panelOrderControls.Controls.Add(this.textBoxOrderPriceDistance);
            this.panelOrderControls.Controls.Add(this.labelOrderPriceDistance);
            this.panelOrderControls.Controls.Add(this.orderTypeSelector);
            this.panelOrderControls.Controls.Add(this.buySellSelector);
            this.panelOrderControls.Controls.Add(this.orderDurationSelector);
            this.panelOrderControls.Controls.Add(this.labelOrderType);
            this.panelOrderControls.Controls.Add(this.labelBuySell);
            this.panelOrderControls.Controls.Add(this.labelOrderDuration);
            this.panelOrderControls.Controls.Add(this.priceUpDownOrderPrice);
            this.panelOrderControls.Controls.Add(this.labelOrderPrice);
            this.panelOrderControls.Controls.Add(this.labelOrderAmount);
            this.panelOrderControls.Controls.Add(this.amountOrder);
            resources.ApplyResources(this.panelOrderControls, "panelOrderControls");
            this.panelOrderControls.Name = "panelOrderControls";
            // 
            // textBoxStopLimit
            // 
            this.textBoxStopLimit.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxStopLimit, Dalneza.FrontEnd.ClientStation.ColorType.Default);
            this.textBoxStopLimit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxStopLimit, "textBoxStopLimit");
            this.textBoxStopLimit.Name = "textBoxStopLimit";
            this.textBoxStopLimit.ReadOnly = true;
            this.textBoxStopLimit.TabStop = false;
            // 
            // priceUpDownStopLimit
            // 
            resources.ApplyResources(this.priceUpDownStopLimit, "priceUpDownStopLimit");
            this.priceUpDownStopLimit.Name = "priceUpDownStopLimit";
            this.priceUpDownStopLimit.UseRounding = false;
            this.priceUpDownStopLimit.PriceSelected += new System.EventHandler(this.priceUpDownStopLimit_PriceSelected);
            // 
            // labelStopLimit
            // 
            resources.ApplyResources(this.labelStopLimit, "labelStopLimit");
            this.labelStopLimit.Name = "labelStopLimit";
            // 
            // priceUpDownTrailingStep
            // 
            resources.ApplyResources(this.priceUpDownTrailingStep, "priceUpDownTrailingStep");
            this.priceUpDownTrailingStep.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.UnsignedSeparateButtons;
            this.priceUpDownTrailingStep.Name = "priceUpDownTrailingStep";
            this.priceUpDownTrailingStep.UseRounding = false;
            this.priceUpDownTrailingStep.PriceSelected += new System.EventHandler(this.priceUpDownTrailingStep_PriceSelected);
            // 
            // labelTrailingStep
            // 
            resources.ApplyResources(this.labelTrailingStep, "labelTrailingStep");
            this.labelTrailingStep.Name = "labelTrailingStep";
            // 
            // linkIndicatorOrderPrices
            // 
            resources.ApplyResources(this.linkIndicatorOrderPrices, "linkIndicatorOrderPrices");
            this.linkIndicatorOrderPrices.Name = "linkIndicatorOrderPrices";
            this.linkIndicatorOrderPrices.Click += new System.EventHandler(this.linkIndicatorOrderPrices_Click);
            // 
            // priceUpDownOrderPriceDistance
            // 
            resources.ApplyResources(this.priceUpDownOrderPriceDistance, "priceUpDownOrderPriceDistance");
            this.priceUpDownOrderPriceDistance.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.UnsignedSeparateButtons;
            this.priceUpDownOrderPriceDistance.Name = "priceUpDownOrderPriceDistance";
            this.priceUpDownOrderPriceDistance.UseRounding = false;
            this.priceUpDownOrderPriceDistance.PriceSelected += new System.EventHandler(this.priceUpDownOrderPriceDistance_PriceSelected);
            // 
            // textBoxOrderPrice
            // 
            this.textBoxOrderPrice.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxOrderPrice, Dalneza.FrontEnd.ClientStation.ColorType.Default);
            this.textBoxOrderPrice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxOrderPrice, "textBoxOrderPrice");
            this.textBoxOrderPrice.Name = "textBoxOrderPrice";
            this.textBoxOrderPrice.ReadOnly = true;
            this.textBoxOrderPrice.TabStop = false;
            // 
            // textBoxOrderPriceDistance
            // 
            this.textBoxOrderPriceDistance.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxOrderPriceDistance, Dalneza.FrontEnd.ClientStation.ColorType.Default);
            this.textBoxOrderPriceDistance.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxOrderPriceDistance, "textBoxOrderPriceDistance");
            this.textBoxOrderPriceDistance.Name = "textBoxOrderPriceDistance";
            this.textBoxOrderPriceDistance.ReadOnly = true;
            this.textBoxOrderPriceDistance.TabStop = false;
            // 
            // labelOrderPriceDistance
            // 
            resources.ApplyResources(this.labelOrderPriceDistance, "labelOrderPriceDistance");
            this.labelOrderPriceDistance.Name = "labelOrderPriceDistance";
            // 
            // orderTypeSelector
            // 
            this.orderTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.orderTypeSelector.InstrumentType = Dalneza.Mits2.Communication.InstrumentTypes.Stock;
            resources.ApplyResources(this.orderTypeSelector, "orderTypeSelector");
            this.orderTypeSelector.Name = "orderTypeSelector";
            this.orderTypeSelector.ToolTipProvider = this.ModuleToolTip;
            this.orderTypeSelector.SelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.SelectorEventArgs>(this.orderTypeSelector_SelectionChanged);
            // 
            // buySellSelector
            // 
            resources.ApplyResources(this.buySellSelector, "buySellSelector");
            this.buySellSelector.Name = "buySellSelector";
            this.buySellSelector.ToolTipProvider = this.ModuleToolTip;
            this.buySellSelector.SelectionChanged += new System.EventHandler(this.buySellSelector_SelectionChanged);
            // 
            // orderDurationSelector
            // 
            this.orderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.orderDurationSelector, "orderDurationSelector");
            this.orderDurationSelector.Name = "orderDurationSelector";
            this.orderDurationSelector.ToolTipProvider = this.ModuleToolTip;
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
            // priceUpDownOrderPrice
            // 
            resources.ApplyResources(this.priceUpDownOrderPrice, "priceUpDownOrderPrice");
            this.priceUpDownOrderPrice.Name = "priceUpDownOrderPrice";
            this.priceUpDownOrderPrice.UseRounding = false;
            this.priceUpDownOrderPrice.PriceSelected += new System.EventHandler(this.priceUpDownOrderPrice_PriceSelected);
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
            this.amountOrder.Increment = 1D;
            this.amountOrder.Name = "amountOrder";
            this.amountOrder.AmountSelected += new System.EventHandler(this.amountOrder_AmountSelected);
            // 
            // panelOrderAllocationKey
            // 
            this.panelOrderAllocationKey.Controls.Add(this.labelAllocationKeyOrders);
            this.panelOrderAllocationKey.Controls.Add(this.allocationKeySelectorOrders);
            resources.ApplyResources(this.panelOrderAllocationKey, "panelOrderAllocationKey");
            this.panelOrderAllocationKey.Name = "panelOrderAllocationKey";
            // 
            // labelAllocationKeyOrders
            // 
            resources.ApplyResources(this.labelAllocationKeyOrders, "labelAllocationKeyOrders");
            this.labelAllocationKeyOrders.Name = "labelAllocationKeyOrders";
            // 
            // allocationKeySelectorOrders
            // 
            resources.ApplyResources(this.allocationKeySelectorOrders, "allocationKeySelectorOrders");
            this.allocationKeySelectorOrders.CheckBoxAutoAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.allocationKeySelectorOrders.CheckboxAutoLocation = new System.Drawing.Point(207, -1);
            this.allocationKeySelectorOrders.CheckboxAutoWithd = 105;
            this.allocationKeySelectorOrders.CheckBoxPositionBuildUpAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.allocationKeySelectorOrders.CheckboxPositionBuildupLocation = new System.Drawing.Point(312, -1);
            this.allocationKeySelectorOrders.CheckboxPositionBuildupTooltip = "";
            this.allocationKeySelectorOrders.CheckboxPositionBuildupVisible = false;
            this.allocationKeySelectorOrders.CheckboxPositionBuildupWidth = 194;
            this.allocationKeySelectorOrders.ComboBoxAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.allocationKeySelectorOrders.ComboBoxWidth = 165;
            this.allocationKeySelectorOrders.Name = "allocationKeySelectorOrders";
            this.allocationKeySelectorOrders.PreviewButtonLocation = new System.Drawing.Point(167, -1);
            this.allocationKeySelectorOrders.PreviewButtonShowArrow = false;
            this.allocationKeySelectorOrders.ToolTipProvider = this.ModuleToolTip;
            this.allocationKeySelectorOrders.ViewMode = Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelectorViewMode.WithPreviousLabel;
            this.allocationKeySelectorOrders.AutoCheckChanged += new System.EventHandler(this.allocationKeySelectorOrders_AutoCheckChanged);
            this.allocationKeySelectorOrders.AllocationKeySelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.AllocationKeyChangedEventArgs>(this.allocationKeySelectorOrders_AllocationKeySelectionChanged);
            this.allocationKeySelectorOrders.PreviewItemClicked += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.PreviewItemClieckedEventArgs>(this.allocationKeySelectorOrders_PreviewItemClicked);
            // 
            // panelInformation
            // 
            this.panelInformation.Controls.Add(this.textBoxPercentChange);
            this.panelInformation.Controls.Add(this.labelPercentChange);
            this.panelInformation.Controls.Add(this.textBoxDayLowAsk);
            this.panelInformation.Controls.Add(this.labelLDayLowAsk);
            this.panelInformation.Controls.Add(this.textBoxLastTraded);
            this.panelInformation.Controls.Add(this.labelLastTraded);
            this.panelInformation.Controls.Add(this.textBoxDayHighBid);
            this.panelInformation.Controls.Add(this.labelDayHighBid);
            resources.ApplyResources(this.panelInformation, "panelInformation");
            this.panelInformation.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.LabelAndArrow;
            this.panelInformation.MinimumWidth = 400;
            this.panelInformation.Name = "panelInformation";
            this.panelInformation.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);
            // 
            // textBoxPercentChange
            // 
            this.textBoxPercentChange.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxPercentChange, Dalneza.FrontEnd.ClientStation.ColorType.Default);
            this.textBoxPercentChange.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxPercentChange, "textBoxPercentChange");
            this.textBoxPercentChange.Name = "textBoxPercentChange";
            this.textBoxPercentChange.ReadOnly = true;
            this.textBoxPercentChange.TabStop = false;
            // 
            // labelPercentChange
            // 
            resources.ApplyResources(this.labelPercentChange, "labelPercentChange");
            this.labelPercentChange.Name = "labelPercentChange";
            // 
            // textBoxDayLowAsk
            // 
            this.textBoxDayLowAsk.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxDayLowAsk, Dalneza.FrontEnd.ClientStation.ColorType.Default);
            this.textBoxDayLowAsk.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxDayLowAsk, "textBoxDayLowAsk");
            this.textBoxDayLowAsk.Name = "textBoxDayLowAsk";
            this.textBoxDayLowAsk.ReadOnly = true;
            this.textBoxDayLowAsk.TabStop = false;
            // 
            // labelLDayLowAsk
            // 
            resources.ApplyResources(this.labelLDayLowAsk, "labelLDayLowAsk");
            this.labelLDayLowAsk.Name = "labelLDayLowAsk";
            // 
            // textBoxLastTraded
            // 
            this.textBoxLastTraded.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxLastTraded, Dalneza.FrontEnd.ClientStation.ColorType.Default);
            this.textBoxLastTraded.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxLastTraded, "textBoxLastTraded");
            this.textBoxLastTraded.Name = "textBoxLastTraded";
            this.textBoxLastTraded.ReadOnly = true;
            this.textBoxLastTraded.TabStop = false;
            // 
            // labelLastTraded
            // 
            resources.ApplyResources(this.labelLastTraded, "labelLastTraded");
            this.labelLastTraded.Name = "labelLastTraded";
            // 
            // textBoxDayHighBid
            // 
            this.textBoxDayHighBid.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxDayHighBid, Dalneza.FrontEnd.ClientStation.ColorType.Default);
            this.textBoxDayHighBid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxDayHighBid, "textBoxDayHighBid");
            this.textBoxDayHighBid.Name = "textBoxDayHighBid";
            this.textBoxDayHighBid.ReadOnly = true;
            this.textBoxDayHighBid.TabStop = false;
            // 
            // labelDayHighBid
            // 
            resources.ApplyResources(this.labelDayHighBid, "labelDayHighBid");
            this.labelDayHighBid.Name = "labelDayHighBid";
            // 
            // panelAaopInfo
            // 
            resources.ApplyResources(this.panelAaopInfo, "panelAaopInfo");
            this.panelAaopInfo.Controls.Add(this.aaopInfoControl);
            this.panelAaopInfo.Name = "panelAaopInfo";
            // 
            // aaopInfoControl
            // 
            this.aaopInfoControl.AaopDisclaimer = "<...>";
            this.aaopInfoControl.AaopDisclaimerVisible = true;
            resources.ApplyResources(this.aaopInfoControl, "aaopInfoControl");
            this.aaopInfoControl.Name = "aaopInfoControl";
            this.aaopInfoControl.ToolTipProvider = this.ModuleToolTip;
            this.aaopInfoControl.TrailingCommission = 0D;
            this.aaopInfoControl.YearlyExpensePercent = 0D;
            // 
            // buttonEnable
            // 
            resources.ApplyResources(this.buttonEnable, "buttonEnable");
            this.buttonEnable.Name = "buttonEnable";
            this.buttonEnable.Click += new System.EventHandler(this.buttonEnable_Click);
            // 
            // StockAdvancedTrade
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.colorProvider.SetBackColorType(this, Dalneza.FrontEnd.ClientStation.ColorType.Window);
            this.Controls.Add(this.panelAaopInfo);
            this.Controls.Add(this.panelInformation);
            this.Controls.Add(this.panelOrders);
            this.Controls.Add(this.panelMarketDepth);
            this.Controls.Add(this.panelTrading);
            this.Controls.Add(this.panelAccountInstrument);
            this.MinimumSize = new System.Drawing.Size(232, 46);
            this.ModuleResizable = false;
            this.Name = "StockAdvancedTrade";
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.StockAdvancedTrade_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.StockAdvancedTrade_DragEnter);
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
            this.panelMarketDepth.ResumeLayout(false);
            this.panelOrders.ResumeLayout(false);
            this.panelOrderButton.ResumeLayout(false);
            this.panelOrderSummary.ResumeLayout(false);
            this.panelOrderSummary.PerformLayout();
            this.panelOrderControls.ResumeLayout(false);
            this.panelOrderControls.PerformLayout();
            this.panelOrderAllocationKey.ResumeLayout(false);
            this.panelInformation.ResumeLayout(false);
            this.panelInformation.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderOrders)).EndInit();
            this.panelAaopInfo.ResumeLayout(false);
            this.panelAaopInfo.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
		}
		#endregion
	}
}
