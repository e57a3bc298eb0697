namespace Dalneza.FrontEnd.ClientStation.Modules {
    partial class CfdAdvancedTrade {
        
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CfdAdvancedTrade));
            this.panelAccountInstrument = new Dalneza.FrontEnd.ClientStation.Controls.SummaryPanel();
            this.clientAccountSelector = new Dalneza.FrontEnd.ClientStation.Controls.ClientAccountSelector();
            this.instrumentSelector = new Dalneza.FrontEnd.ClientStation.Controls.InstrumentSelectorSingle();
            this.labelInstrument = new System.Windows.Forms.Label();
            this.panelTrading = new Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel();
            this.panelTradeSummary = new Dalneza.FrontEnd.ClientStation.Controls.SummaryPanel();
            this.labelBorrowingCostTrade = new System.Windows.Forms.Label();
            this.textBoxBorrowingSell = new System.Windows.Forms.TextBox();
            this.textBoxNetPosition = new System.Windows.Forms.TextBox();
            this.labelMargin = new System.Windows.Forms.Label();
            this.labelNetPosition = new System.Windows.Forms.Label();
            this.textBoxMargin = new System.Windows.Forms.TextBox();
            this.labelValueDate = new System.Windows.Forms.Label();
            this.textBoxValueDate = new System.Windows.Forms.TextBox();
            this.textBoxNominalValueBuy = new System.Windows.Forms.TextBox();
            this.textBoxNominalValueSell = new System.Windows.Forms.TextBox();
            this.labelAdvNominalValue = new System.Windows.Forms.Label();
            this.textBoxCostOffer = new System.Windows.Forms.TextBox();
            this.textBoxInterestRecieved = new System.Windows.Forms.TextBox();
            this.textBoxPaidPerDay = new System.Windows.Forms.TextBox();
            this.textBoxCostBid = new System.Windows.Forms.TextBox();
            this.labelSpotCost = new System.Windows.Forms.LinkLabel();
            this.labelInterestRecieved = new System.Windows.Forms.Label();
            this.panelAddRelatedOrders = new Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel();
            this.checkBoxAddRelatedOrders = new System.Windows.Forms.CheckBox();
            this.panelAdvTradeControls = new System.Windows.Forms.Panel();
            this.panelPriceAndButtonsOuter = new System.Windows.Forms.Panel();
            this.panelPriceAndButtons = new System.Windows.Forms.Panel();
            this.panelMaxSlippage = new System.Windows.Forms.Panel();
            this.maxSlippage = new Dalneza.FrontEnd.ClientStation.Controls.MaxSlippageSelector();
            this.panelMaxSlippageBackground = new System.Windows.Forms.Panel();
            this.panelPriceButtons = new System.Windows.Forms.Panel();
            this.priceBid = new Dalneza.FrontEnd.ClientStation.Controls.PriceControl();
            this.priceAsk = new Dalneza.FrontEnd.ClientStation.Controls.PriceControl();
            this.panelPriceButtonsBackground = new System.Windows.Forms.Panel();
            this.panelJoinButtons = new System.Windows.Forms.Panel();
            this.buttonJoinOffer = new System.Windows.Forms.Button();
            this.buttonJoinBid = new System.Windows.Forms.Button();
            this.panelAllocationKey = new Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel();
            this.allocationKeySelector = new Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelector();
            this.labelAllocationKey = new System.Windows.Forms.Label();
            this.panelAmount = new System.Windows.Forms.Panel();
            this.amountAdv = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
            this.labelSpotAmount = new System.Windows.Forms.Label();
            this.labelPlaceholder = new System.Windows.Forms.Label();
            this.textBoxExpirydate = new System.Windows.Forms.TextBox();
            this.labelExpirydate = new System.Windows.Forms.Label();
            this.panelOrders = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            this.panelOrderButton = new System.Windows.Forms.Panel();
            this.buttonEnable = new System.Windows.Forms.Button();
            this.buttonPlaceOrder = new System.Windows.Forms.Button();
            this.panelOrderSummary = new Dalneza.FrontEnd.ClientStation.Controls.SummaryPanel();
            this.textBoxBorrowingCost = new System.Windows.Forms.TextBox();
            this.labelBorrowingCost = new System.Windows.Forms.Label();
            this.labelMarginOrder = new System.Windows.Forms.Label();
            this.textBoxMarginOrder = new System.Windows.Forms.TextBox();
            this.textBoxOrderNominalValue = new System.Windows.Forms.TextBox();
            this.labelOrderNominalValue = new System.Windows.Forms.Label();
            this.textBoxInterestOrder = new System.Windows.Forms.TextBox();
            this.textBoxCostOrder = new System.Windows.Forms.TextBox();
            this.labelCostOrder = new System.Windows.Forms.LinkLabel();
            this.labelInterestRecievedOrder = new System.Windows.Forms.Label();
            this.panelOrderControls = new System.Windows.Forms.Panel();
            this.textBoxStopLimit = new System.Windows.Forms.TextBox();
            this.priceUpDownStopLimit = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.labelStopLimit = new System.Windows.Forms.Label();
            this.linkIndicatorOrderPrices = new Dalneza.FrontEnd.ClientStation.Controls.LinkIndicator();
            this.labelTrailingStep = new System.Windows.Forms.Label();
            this.priceUpDownTrailingStep = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.textBoxOrderPriceDistance = new System.Windows.Forms.TextBox();
            this.labelOrderPriceDistance = new System.Windows.Forms.Label();
            this.priceUpDownOrderPriceDistance = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.textBoxOrderPrice = new System.Windows.Forms.TextBox();
            this.buySellSelector = new Dalneza.FrontEnd.ClientStation.Controls.BuySellSelector();
            this.orderTypeSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderTypeSelector();
            this.orderDurationSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector();
            this.textBoxCfdPrice = new System.Windows.Forms.TextBox();
            this.labelCfdOrderPrice = new System.Windows.Forms.Label();
            this.labelBuySell = new System.Windows.Forms.Label();
            this.priceUpDownOrderPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.amountOrder = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
            this.labelOrderDuration = new System.Windows.Forms.Label();
            this.labelOrderPrice = new System.Windows.Forms.Label();
            this.labelOrderAmount = new System.Windows.Forms.Label();
            this.labelOrderType = new System.Windows.Forms.Label();
            this.panelOrderAllocationKey = new Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel();
            this.allocationKeySelectorOrders = new Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelector();
            this.labelAllocationKeyOrders = new System.Windows.Forms.Label();
            this.panelMarketDepth = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            this.marketDepth = new Dalneza.FrontEnd.ClientStation.Controls.MarketDepth();
            this.panelInformation = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            this.panelCfdCommodity = new System.Windows.Forms.Panel();
            this.textBoxPercentChange2 = new System.Windows.Forms.TextBox();
            this.labelPercentChange2 = new System.Windows.Forms.Label();
            this.textBoxDayHighBid2 = new System.Windows.Forms.TextBox();
            this.labelDayHighBid2 = new System.Windows.Forms.Label();
            this.textBoxDayLowAsk2 = new System.Windows.Forms.TextBox();
            this.labelDayLowAsk2 = new System.Windows.Forms.Label();
            this.textBoxDayLowAsk = new System.Windows.Forms.TextBox();
            this.labelDayLowAsk = new System.Windows.Forms.Label();
            this.textBoxLastTraded = new System.Windows.Forms.TextBox();
            this.labelLastTraded = new System.Windows.Forms.Label();
            this.textBoxDayHighBid = new System.Windows.Forms.TextBox();
            this.labelDayHighBid = new System.Windows.Forms.Label();
            this.textBoxPercentChange = new System.Windows.Forms.TextBox();
            this.labelPercentChange = new System.Windows.Forms.Label();
            this.colorProvider = new Dalneza.FrontEnd.ClientStation.Controls.ColorProvider(this.components);
            this.validationProvider = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
            this.validationProviderOrders = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);

            this.panelAccountInstrument.SuspendLayout();
            this.panelTrading.SuspendLayout();
            this.panelTradeSummary.SuspendLayout();
            this.panelAddRelatedOrders.SuspendLayout();
            this.panelAdvTradeControls.SuspendLayout();
            this.panelPriceAndButtonsOuter.SuspendLayout();
            this.panelPriceAndButtons.SuspendLayout();
            this.panelMaxSlippage.SuspendLayout();
            this.panelPriceButtons.SuspendLayout();
            this.panelJoinButtons.SuspendLayout();
            this.panelAllocationKey.SuspendLayout();
            this.panelAmount.SuspendLayout();
            this.panelOrders.SuspendLayout();
            this.panelOrderButton.SuspendLayout();
            this.panelOrderSummary.SuspendLayout();
            this.panelOrderControls.SuspendLayout();
            this.panelOrderAllocationKey.SuspendLayout();
            this.panelMarketDepth.SuspendLayout();
            this.panelInformation.SuspendLayout();
            this.panelCfdCommodity.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderOrders)).BeginInit();

            this.SuspendLayout();

            this.panelAccountInstrument.Controls.Add(this.clientAccountSelector);
            this.panelAccountInstrument.Controls.Add(this.instrumentSelector);
            this.panelAccountInstrument.Controls.Add(this.labelInstrument);
            resources.ApplyResources(this.panelAccountInstrument, "panelAccountInstrument");
            this.panelAccountInstrument.MinimumWidth = 400;
            this.panelAccountInstrument.Name = "panelAccountInstrument";
            this.panelAccountInstrument.ToolTipProvider = this.ModuleToolTip;
            this.panelAccountInstrument.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);

            resources.ApplyResources(this.clientAccountSelector, "clientAccountSelector");
            this.clientAccountSelector.BackColor = System.Drawing.Color.Transparent;
            this.clientAccountSelector.EnableAllClientsSelection = true;
            this.clientAccountSelector.Name = "clientAccountSelector";
            this.clientAccountSelector.AccountSelectorToolTipProvider = this.ModuleToolTip;
            this.clientAccountSelector.ClientSelectorToolTipProvider = this.ModuleToolTip;
            this.clientAccountSelector.AccountSelected += new System.EventHandler(this.accountSelector_AccountSelected);

            resources.ApplyResources(this.instrumentSelector, "instrumentSelector");
            this.instrumentSelector.BackColor = System.Drawing.Color.Transparent;
            this.instrumentSelector.Name = "instrumentSelector";
            this.instrumentSelector.SelectorFont = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.instrumentSelector.ShowItemDescription = true;
            this.instrumentSelector.ToolTipProvider = this.ModuleToolTip;
            this.instrumentSelector.InstrumentSelected += new System.ComponentModel.CancelEventHandler(this.instrumentSelector_InstrumentSelected);

            resources.ApplyResources(this.labelInstrument, "labelInstrument");
            this.labelInstrument.Name = "labelInstrument";

            this.panelTrading.Controls.Add(this.panelTradeSummary);
            this.panelTrading.Controls.Add(this.panelAddRelatedOrders);
            this.panelTrading.Controls.Add(this.panelAdvTradeControls);
            resources.ApplyResources(this.panelTrading, "panelTrading");
            this.panelTrading.MinimumWidth = 232;
            this.panelTrading.Name = "panelTrading";

            this.panelTradeSummary.Controls.Add(this.labelBorrowingCostTrade);
            this.panelTradeSummary.Controls.Add(this.textBoxBorrowingSell);
            this.panelTradeSummary.Controls.Add(this.textBoxNetPosition);
            this.panelTradeSummary.Controls.Add(this.labelMargin);
            this.panelTradeSummary.Controls.Add(this.labelNetPosition);
            this.panelTradeSummary.Controls.Add(this.textBoxMargin);
            this.panelTradeSummary.Controls.Add(this.labelValueDate);
            this.panelTradeSummary.Controls.Add(this.textBoxValueDate);
            this.panelTradeSummary.Controls.Add(this.textBoxNominalValueBuy);
            this.panelTradeSummary.Controls.Add(this.textBoxNominalValueSell);
            this.panelTradeSummary.Controls.Add(this.labelAdvNominalValue);
            this.panelTradeSummary.Controls.Add(this.textBoxCostOffer);
            this.panelTradeSummary.Controls.Add(this.textBoxInterestRecieved);
            this.panelTradeSummary.Controls.Add(this.textBoxPaidPerDay);
            this.panelTradeSummary.Controls.Add(this.textBoxCostBid);
            this.panelTradeSummary.Controls.Add(this.labelSpotCost);
            this.panelTradeSummary.Controls.Add(this.labelInterestRecieved);
            resources.ApplyResources(this.panelTradeSummary, "panelTradeSummary");
            this.panelTradeSummary.MinimumWidth = 400;
            this.panelTradeSummary.Name = "panelTradeSummary";
            this.panelTradeSummary.ToolTipProvider = this.ModuleToolTip;
            this.panelTradeSummary.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);

            resources.ApplyResources(this.labelBorrowingCostTrade, "labelBorrowingCostTrade");
            this.labelBorrowingCostTrade.Name = "labelBorrowingCostTrade";

            this.textBoxBorrowingSell.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxBorrowingSell, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxBorrowingSell.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxBorrowingSell, "textBoxBorrowingSell");
            this.textBoxBorrowingSell.Name = "textBoxBorrowingSell";
            this.textBoxBorrowingSell.ReadOnly = true;
            this.textBoxBorrowingSell.TabStop = false;

            this.textBoxNetPosition.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxNetPosition, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxNetPosition.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxNetPosition, "textBoxNetPosition");
            this.textBoxNetPosition.Name = "textBoxNetPosition";
            this.textBoxNetPosition.ReadOnly = true;
            this.textBoxNetPosition.TabStop = false;
            this.textBoxNetPosition.DoubleClick += new System.EventHandler(this.textBoxNetPosition_DoubleClick);

            resources.ApplyResources(this.labelMargin, "labelMargin");
            this.labelMargin.Name = "labelMargin";

            resources.ApplyResources(this.labelNetPosition, "labelNetPosition");
            this.labelNetPosition.Name = "labelNetPosition";

            this.textBoxMargin.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxMargin, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxMargin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxMargin, "textBoxMargin");
            this.textBoxMargin.Name = "textBoxMargin";
            this.textBoxMargin.ReadOnly = true;
            this.textBoxMargin.TabStop = false;

            resources.ApplyResources(this.labelValueDate, "labelValueDate");
            this.labelValueDate.Name = "labelValueDate";

            this.textBoxValueDate.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxValueDate, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxValueDate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxValueDate, "textBoxValueDate");
            this.textBoxValueDate.Name = "textBoxValueDate";
            this.textBoxValueDate.ReadOnly = true;
            this.textBoxValueDate.TabStop = false;

            this.textBoxNominalValueBuy.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxNominalValueBuy, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxNominalValueBuy.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxNominalValueBuy, "textBoxNominalValueBuy");
            this.textBoxNominalValueBuy.Name = "textBoxNominalValueBuy";
            this.textBoxNominalValueBuy.ReadOnly = true;
            this.textBoxNominalValueBuy.TabStop = false;

            this.textBoxNominalValueSell.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxNominalValueSell, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxNominalValueSell.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxNominalValueSell, "textBoxNominalValueSell");
            this.textBoxNominalValueSell.Name = "textBoxNominalValueSell";
            this.textBoxNominalValueSell.ReadOnly = true;
            this.textBoxNominalValueSell.TabStop = false;

            resources.ApplyResources(this.labelAdvNominalValue, "labelAdvNominalValue");
            this.labelAdvNominalValue.Name = "labelAdvNominalValue";

            this.textBoxCostOffer.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxCostOffer, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxCostOffer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxCostOffer, "textBoxCostOffer");
            this.textBoxCostOffer.Name = "textBoxCostOffer";
            this.textBoxCostOffer.ReadOnly = true;
            this.textBoxCostOffer.TabStop = false;

            this.textBoxInterestRecieved.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxInterestRecieved, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxInterestRecieved.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxInterestRecieved, "textBoxInterestRecieved");
            this.textBoxInterestRecieved.Name = "textBoxInterestRecieved";
            this.textBoxInterestRecieved.ReadOnly = true;
            this.textBoxInterestRecieved.TabStop = false;

            this.textBoxPaidPerDay.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxPaidPerDay, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxPaidPerDay.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxPaidPerDay, "textBoxPaidPerDay");
            this.textBoxPaidPerDay.Name = "textBoxPaidPerDay";
            this.textBoxPaidPerDay.ReadOnly = true;
            this.textBoxPaidPerDay.TabStop = false;

            this.textBoxCostBid.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxCostBid, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxCostBid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxCostBid, "textBoxCostBid");
            this.textBoxCostBid.Name = "textBoxCostBid";
            this.textBoxCostBid.ReadOnly = true;
            this.textBoxCostBid.TabStop = false;

            resources.ApplyResources(this.labelSpotCost, "labelSpotCost");
            this.labelSpotCost.Name = "labelSpotCost";
            this.labelSpotCost.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Cost_LinkClicked);

            resources.ApplyResources(this.labelInterestRecieved, "labelInterestRecieved");
            this.labelInterestRecieved.Name = "labelInterestRecieved";

            this.panelAddRelatedOrders.Controls.Add(this.checkBoxAddRelatedOrders);
            resources.ApplyResources(this.panelAddRelatedOrders, "panelAddRelatedOrders");
            this.panelAddRelatedOrders.Name = "panelAddRelatedOrders";

            resources.ApplyResources(this.checkBoxAddRelatedOrders, "checkBoxAddRelatedOrders");
            this.checkBoxAddRelatedOrders.Name = "checkBoxAddRelatedOrders";
            this.checkBoxAddRelatedOrders.UseVisualStyleBackColor = true;
            this.checkBoxAddRelatedOrders.CheckedChanged += new System.EventHandler(this.checkBoxAddRelatedOrders_CheckedChanged);

            this.panelAdvTradeControls.Controls.Add(this.panelPriceAndButtonsOuter);
            this.panelAdvTradeControls.Controls.Add(this.panelAllocationKey);
            this.panelAdvTradeControls.Controls.Add(this.panelAmount);
            resources.ApplyResources(this.panelAdvTradeControls, "panelAdvTradeControls");
            this.panelAdvTradeControls.Name = "panelAdvTradeControls";

            this.panelPriceAndButtonsOuter.Controls.Add(this.panelPriceAndButtons);
            resources.ApplyResources(this.panelPriceAndButtonsOuter, "panelPriceAndButtonsOuter");
            this.panelPriceAndButtonsOuter.Name = "panelPriceAndButtonsOuter";

            this.panelPriceAndButtons.Controls.Add(this.panelMaxSlippage);
            this.panelPriceAndButtons.Controls.Add(this.panelPriceButtons);
            this.panelPriceAndButtons.Controls.Add(this.panelJoinButtons);
            resources.ApplyResources(this.panelPriceAndButtons, "panelPriceAndButtons");
            this.panelPriceAndButtons.Name = "panelPriceAndButtons";

            this.panelMaxSlippage.BackColor = System.Drawing.Color.Transparent;
            this.panelMaxSlippage.Controls.Add(this.maxSlippage);
            this.panelMaxSlippage.Controls.Add(this.panelMaxSlippageBackground);
            resources.ApplyResources(this.panelMaxSlippage, "panelMaxSlippage");
            this.panelMaxSlippage.Name = "panelMaxSlippage";

            this.maxSlippage.BackColor = System.Drawing.Color.WhiteSmoke;
            resources.ApplyResources(this.maxSlippage, "maxSlippage");
            this.maxSlippage.MaxSlippageFormatWidth = 56;
            this.maxSlippage.Name = "maxSlippage";

            this.maxSlippage.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.maxSlippage_PropertyChanged);

            resources.ApplyResources(this.panelMaxSlippageBackground, "panelMaxSlippageBackground");
            this.panelMaxSlippageBackground.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panelMaxSlippageBackground.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelMaxSlippageBackground.Name = "panelMaxSlippageBackground";

            this.panelPriceButtons.Controls.Add(this.priceBid);
            this.panelPriceButtons.Controls.Add(this.priceAsk);
            this.panelPriceButtons.Controls.Add(this.panelPriceButtonsBackground);
            resources.ApplyResources(this.panelPriceButtons, "panelPriceButtons");
            this.panelPriceButtons.Name = "panelPriceButtons";

            this.priceBid.AlignPriceToButtonBounds = true;
            this.priceBid.BackColor = System.Drawing.SystemColors.Window;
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

            this.priceAsk.AlignPriceToButtonBounds = true;
            this.priceAsk.BackColor = System.Drawing.SystemColors.Window;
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
            this.priceAsk.ToolTipProvider = this.ModuleToolTip;
            this.priceAsk.LinkLabelClicked += new System.EventHandler(this.Price_LinkLabelClicked);
            this.priceAsk.PriceButtonClicked += new System.EventHandler(this.priceAsk_PriceButtonClicked);
            this.priceAsk.CancelButtonClicked += new System.EventHandler(this.Price_CancelButtonClicked);
            this.priceAsk.PriceControlClicked += new System.EventHandler(this.Price_PriceControlClicked);

            this.panelPriceButtonsBackground.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panelPriceButtonsBackground.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.panelPriceButtonsBackground, "panelPriceButtonsBackground");
            this.panelPriceButtonsBackground.Name = "panelPriceButtonsBackground";

            this.panelJoinButtons.Controls.Add(this.buttonJoinOffer);
            this.panelJoinButtons.Controls.Add(this.buttonJoinBid);
            resources.ApplyResources(this.panelJoinButtons, "panelJoinButtons");
            this.panelJoinButtons.Name = "panelJoinButtons";

            resources.ApplyResources(this.buttonJoinOffer, "buttonJoinOffer");
            this.buttonJoinOffer.Name = "buttonJoinOffer";
            this.buttonJoinOffer.Click += new System.EventHandler(this.buttonJoinOffer_Click);

            resources.ApplyResources(this.buttonJoinBid, "buttonJoinBid");
            this.buttonJoinBid.Name = "buttonJoinBid";
            this.buttonJoinBid.Click += new System.EventHandler(this.buttonJoinBid_Click);

            this.panelAllocationKey.Controls.Add(this.allocationKeySelector);
            this.panelAllocationKey.Controls.Add(this.labelAllocationKey);
            resources.ApplyResources(this.panelAllocationKey, "panelAllocationKey");
            this.panelAllocationKey.Name = "panelAllocationKey";

            resources.ApplyResources(this.allocationKeySelector, "allocationKeySelector");
            this.allocationKeySelector.CheckBoxAutoAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.allocationKeySelector.CheckboxAutoLocation = new System.Drawing.Point(147, 20);
            this.allocationKeySelector.CheckboxAutoWithd = 105;
            this.allocationKeySelector.CheckBoxPositionBuildUpAnchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.allocationKeySelector.CheckboxPositionBuildupLocation = new System.Drawing.Point(0, 20);
            this.allocationKeySelector.CheckboxPositionBuildupTooltip = "";
            this.allocationKeySelector.CheckboxPositionBuildupWidth = 146;
            this.allocationKeySelector.ComboBoxAnchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.allocationKeySelector.ComboBoxWidth = 222;
            this.allocationKeySelector.MinimumSize = new System.Drawing.Size(173, 0);
            this.allocationKeySelector.Name = "allocationKeySelector";
            this.allocationKeySelector.PreviewButtonLocation = new System.Drawing.Point(223, -1);
            this.allocationKeySelector.ToolTipProvider = this.ModuleToolTip;
            this.allocationKeySelector.PositionBuildUpCheckChanged += new System.EventHandler(this.allocationKeySelector_PositionBuildUpCheckChanged);
            this.allocationKeySelector.AutoCheckChanged += new System.EventHandler(this.allocationKeySelector_AutoCheckChanged);
            this.allocationKeySelector.AllocationKeySelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.AllocationKeyChangedEventArgs>(this.allocationKeySelector_AllocationKeySelectionChanged);
            this.allocationKeySelector.PreviewItemClicked += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.PreviewItemClieckedEventArgs>(this.allocationKeySelector_PreviewItemClicked);

            resources.ApplyResources(this.labelAllocationKey, "labelAllocationKey");
            this.labelAllocationKey.Name = "labelAllocationKey";

            this.panelAmount.Controls.Add(this.amountAdv);
            this.panelAmount.Controls.Add(this.labelSpotAmount);
            this.panelAmount.Controls.Add(this.labelPlaceholder);
            resources.ApplyResources(this.panelAmount, "panelAmount");
            this.panelAmount.Name = "panelAmount";

            resources.ApplyResources(this.amountAdv, "amountAdv");
            this.amountAdv.Increment = 1D;
            this.amountAdv.Name = "amountAdv";
            this.amountAdv.AmountSelected += new System.EventHandler(this.amountAdv_AmountSelected);

            resources.ApplyResources(this.labelSpotAmount, "labelSpotAmount");
            this.labelSpotAmount.Name = "labelSpotAmount";

            this.labelPlaceholder.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.labelPlaceholder, "labelPlaceholder");
            this.labelPlaceholder.Name = "labelPlaceholder";
            this.textBoxExpirydate.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxExpirydate, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxExpirydate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxExpirydate, "textBoxExpirydate");
            this.textBoxExpirydate.Name = "textBoxExpirydate";
            this.textBoxExpirydate.ReadOnly = true;
            this.textBoxExpirydate.TabStop = false;
            resources.ApplyResources(this.labelExpirydate, "labelExpirydate");
            this.labelExpirydate.Name = "labelExpirydate";
            
            this.panelOrders.Controls.Add(this.panelOrderButton);
            this.panelOrders.Controls.Add(this.panelOrderSummary);
            this.panelOrders.Controls.Add(this.panelOrderControls);
            this.panelOrders.Controls.Add(this.panelOrderAllocationKey);
            resources.ApplyResources(this.panelOrders, "panelOrders");
            this.panelOrders.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.NoLines;
            this.panelOrders.MinimumWidth = 400;
            this.panelOrders.Name = "panelOrders";
            this.panelOrders.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);

            this.panelOrderButton.Controls.Add(this.buttonEnable);
            this.panelOrderButton.Controls.Add(this.buttonPlaceOrder);
            resources.ApplyResources(this.panelOrderButton, "panelOrderButton");
            this.panelOrderButton.Name = "panelOrderButton";

            resources.ApplyResources(this.buttonEnable, "buttonEnable");
            this.buttonEnable.Name = "buttonEnable";
            this.buttonEnable.Click += new System.EventHandler(this.buttonEnable_Click);

            resources.ApplyResources(this.buttonPlaceOrder, "buttonPlaceOrder");
            this.buttonPlaceOrder.Name = "buttonPlaceOrder";
            this.buttonPlaceOrder.Click += new System.EventHandler(this.buttonPlaceOrder_Click);

            this.panelOrderSummary.Controls.Add(this.textBoxBorrowingCost);
            this.panelOrderSummary.Controls.Add(this.labelBorrowingCost);
            this.panelOrderSummary.Controls.Add(this.labelMarginOrder);
            this.panelOrderSummary.Controls.Add(this.textBoxMarginOrder);
            this.panelOrderSummary.Controls.Add(this.textBoxOrderNominalValue);
            this.panelOrderSummary.Controls.Add(this.labelOrderNominalValue);
            this.panelOrderSummary.Controls.Add(this.textBoxInterestOrder);
            this.panelOrderSummary.Controls.Add(this.textBoxCostOrder);
            this.panelOrderSummary.Controls.Add(this.labelCostOrder);
            this.panelOrderSummary.Controls.Add(this.labelInterestRecievedOrder);
            resources.ApplyResources(this.panelOrderSummary, "panelOrderSummary");
            this.panelOrderSummary.Name = "panelOrderSummary";
            this.panelOrderSummary.ToolTipProvider = this.ModuleToolTip;
            this.panelOrderSummary.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);

            this.textBoxBorrowingCost.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxBorrowingCost, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxBorrowingCost.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxBorrowingCost, "textBoxBorrowingCost");
            this.textBoxBorrowingCost.Name = "textBoxBorrowingCost";
            this.textBoxBorrowingCost.ReadOnly = true;
            this.textBoxBorrowingCost.TabStop = false;

            resources.ApplyResources(this.labelBorrowingCost, "labelBorrowingCost");
            this.labelBorrowingCost.Name = "labelBorrowingCost";

            resources.ApplyResources(this.labelMarginOrder, "labelMarginOrder");
            this.labelMarginOrder.Name = "labelMarginOrder";

            this.textBoxMarginOrder.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxMarginOrder, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxMarginOrder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxMarginOrder, "textBoxMarginOrder");
            this.textBoxMarginOrder.Name = "textBoxMarginOrder";
            this.textBoxMarginOrder.ReadOnly = true;
            this.textBoxMarginOrder.TabStop = false;

            this.textBoxOrderNominalValue.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxOrderNominalValue, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxOrderNominalValue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxOrderNominalValue, "textBoxOrderNominalValue");
            this.textBoxOrderNominalValue.Name = "textBoxOrderNominalValue";
            this.textBoxOrderNominalValue.ReadOnly = true;
            this.textBoxOrderNominalValue.TabStop = false;

            resources.ApplyResources(this.labelOrderNominalValue, "labelOrderNominalValue");
            this.labelOrderNominalValue.Name = "labelOrderNominalValue";

            this.textBoxInterestOrder.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxInterestOrder, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxInterestOrder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxInterestOrder, "textBoxInterestOrder");
            this.textBoxInterestOrder.Name = "textBoxInterestOrder";
            this.textBoxInterestOrder.ReadOnly = true;
            this.textBoxInterestOrder.TabStop = false;

            this.textBoxCostOrder.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxCostOrder, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxCostOrder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxCostOrder, "textBoxCostOrder");
            this.textBoxCostOrder.Name = "textBoxCostOrder";
            this.textBoxCostOrder.ReadOnly = true;
            this.textBoxCostOrder.TabStop = false;

            resources.ApplyResources(this.labelCostOrder, "labelCostOrder");
            this.labelCostOrder.Name = "labelCostOrder";
            this.labelCostOrder.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Cost_LinkClicked);

            resources.ApplyResources(this.labelInterestRecievedOrder, "labelInterestRecievedOrder");
            this.labelInterestRecievedOrder.Name = "labelInterestRecievedOrder";

            this.panelOrderControls.Controls.Add(this.textBoxStopLimit);
            this.panelOrderControls.Controls.Add(this.priceUpDownStopLimit);
            this.panelOrderControls.Controls.Add(this.labelStopLimit);
            this.panelOrderControls.Controls.Add(this.linkIndicatorOrderPrices);
            this.panelOrderControls.Controls.Add(this.labelTrailingStep);
            this.panelOrderControls.Controls.Add(this.priceUpDownTrailingStep);
            this.panelOrderControls.Controls.Add(this.textBoxOrderPriceDistance);
            this.panelOrderControls.Controls.Add(this.labelOrderPriceDistance);
            this.panelOrderControls.Controls.Add(this.priceUpDownOrderPriceDistance);
            this.panelOrderControls.Controls.Add(this.textBoxOrderPrice);
            this.panelOrderControls.Controls.Add(this.buySellSelector);
            this.panelOrderControls.Controls.Add(this.orderTypeSelector);
            this.panelOrderControls.Controls.Add(this.orderDurationSelector);
            this.panelOrderControls.Controls.Add(this.textBoxCfdPrice);
            this.panelOrderControls.Controls.Add(this.labelCfdOrderPrice);
            this.panelOrderControls.Controls.Add(this.labelBuySell);
            this.panelOrderControls.Controls.Add(this.priceUpDownOrderPrice);
            this.panelOrderControls.Controls.Add(this.amountOrder);
            this.panelOrderControls.Controls.Add(this.labelOrderDuration);
            this.panelOrderControls.Controls.Add(this.labelOrderPrice);
            this.panelOrderControls.Controls.Add(this.labelOrderAmount);
            this.panelOrderControls.Controls.Add(this.labelOrderType);
            resources.ApplyResources(this.panelOrderControls, "panelOrderControls");
            this.panelOrderControls.Name = "panelOrderControls";

            this.textBoxStopLimit.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxStopLimit, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxStopLimit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxStopLimit, "textBoxStopLimit");
            this.textBoxStopLimit.Name = "textBoxStopLimit";
            this.textBoxStopLimit.ReadOnly = true;
            this.textBoxStopLimit.TabStop = false;

            resources.ApplyResources(this.priceUpDownStopLimit, "priceUpDownStopLimit");
            this.priceUpDownStopLimit.Name = "priceUpDownStopLimit";
            this.priceUpDownStopLimit.UseRounding = false;
            this.priceUpDownStopLimit.PriceSelected += new System.EventHandler(this.priceUpDownStopLimit_PriceSelected);

            resources.ApplyResources(this.labelStopLimit, "labelStopLimit");
            this.labelStopLimit.Name = "labelStopLimit";

            resources.ApplyResources(this.linkIndicatorOrderPrices, "linkIndicatorOrderPrices");
            this.linkIndicatorOrderPrices.Name = "linkIndicatorOrderPrices";
            this.linkIndicatorOrderPrices.Click += new System.EventHandler(this.linkIndicatorOrderPrices_Click);

            resources.ApplyResources(this.labelTrailingStep, "labelTrailingStep");
            this.labelTrailingStep.Name = "labelTrailingStep";

            resources.ApplyResources(this.priceUpDownTrailingStep, "priceUpDownTrailingStep");
            this.priceUpDownTrailingStep.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.InAbsoluteValue;
            this.priceUpDownTrailingStep.Name = "priceUpDownTrailingStep";
            this.priceUpDownTrailingStep.UseRounding = false;
            this.priceUpDownTrailingStep.PriceSelected += new System.EventHandler(this.priceUpDownTrailingStep_PriceSelected);

            this.textBoxOrderPriceDistance.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxOrderPriceDistance, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxOrderPriceDistance.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxOrderPriceDistance, "textBoxOrderPriceDistance");
            this.textBoxOrderPriceDistance.Name = "textBoxOrderPriceDistance";
            this.textBoxOrderPriceDistance.ReadOnly = true;
            this.textBoxOrderPriceDistance.TabStop = false;

            resources.ApplyResources(this.labelOrderPriceDistance, "labelOrderPriceDistance");
            this.labelOrderPriceDistance.Name = "labelOrderPriceDistance";

            resources.ApplyResources(this.priceUpDownOrderPriceDistance, "priceUpDownOrderPriceDistance");
            this.priceUpDownOrderPriceDistance.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.InAbsoluteValue;
            this.priceUpDownOrderPriceDistance.Name = "priceUpDownOrderPriceDistance";
            this.priceUpDownOrderPriceDistance.UseRounding = false;
            this.priceUpDownOrderPriceDistance.PriceSelected += new System.EventHandler(this.priceUpDownOrderPriceDistance_PriceSelected);

            this.textBoxOrderPrice.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxOrderPrice, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxOrderPrice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxOrderPrice, "textBoxOrderPrice");
            this.textBoxOrderPrice.Name = "textBoxOrderPrice";
            this.textBoxOrderPrice.ReadOnly = true;
            this.textBoxOrderPrice.TabStop = false;

            resources.ApplyResources(this.buySellSelector, "buySellSelector");
            this.buySellSelector.Name = "buySellSelector";
            this.buySellSelector.ToolTipProvider = this.ModuleToolTip;
            this.buySellSelector.SelectionChanged += new System.EventHandler(this.buySellSelector_SelectionChanged);

            this.orderTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.orderTypeSelector, "orderTypeSelector");
            this.orderTypeSelector.Name = "orderTypeSelector";
            this.orderTypeSelector.ToolTipProvider = this.ModuleToolTip;
            this.orderTypeSelector.SelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.SelectorEventArgs>(this.orderTypeSelector_SelectionChanged);

            this.orderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.orderDurationSelector, "orderDurationSelector");
            this.orderDurationSelector.Name = "orderDurationSelector";
            this.orderDurationSelector.ToolTipProvider = this.ModuleToolTip;
            this.orderDurationSelector.SelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.SelectorEventArgs>(this.orderDurationSelector_SelectionChanged);

            this.textBoxCfdPrice.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxCfdPrice, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxCfdPrice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxCfdPrice, "textBoxCfdPrice");
            this.textBoxCfdPrice.Name = "textBoxCfdPrice";
            this.textBoxCfdPrice.ReadOnly = true;
            this.textBoxCfdPrice.TabStop = false;

            resources.ApplyResources(this.labelCfdOrderPrice, "labelCfdOrderPrice");
            this.labelCfdOrderPrice.Name = "labelCfdOrderPrice";

            resources.ApplyResources(this.labelBuySell, "labelBuySell");
            this.labelBuySell.Name = "labelBuySell";

            resources.ApplyResources(this.priceUpDownOrderPrice, "priceUpDownOrderPrice");
            this.priceUpDownOrderPrice.Name = "priceUpDownOrderPrice";
            this.priceUpDownOrderPrice.UseRounding = false;
            this.priceUpDownOrderPrice.PriceSelected += new System.EventHandler(this.priceUpDownOrderPrice_PriceSelected);

            resources.ApplyResources(this.amountOrder, "amountOrder");
            this.amountOrder.Increment = 1D;
            this.amountOrder.Name = "amountOrder";
            this.amountOrder.AmountSelected += new System.EventHandler(this.amountOrder_AmountSelected);

            resources.ApplyResources(this.labelOrderDuration, "labelOrderDuration");
            this.labelOrderDuration.Name = "labelOrderDuration";

            resources.ApplyResources(this.labelOrderPrice, "labelOrderPrice");
            this.labelOrderPrice.Name = "labelOrderPrice";

            resources.ApplyResources(this.labelOrderAmount, "labelOrderAmount");
            this.labelOrderAmount.Name = "labelOrderAmount";

            resources.ApplyResources(this.labelOrderType, "labelOrderType");
            this.labelOrderType.Name = "labelOrderType";

            this.panelOrderAllocationKey.Controls.Add(this.allocationKeySelectorOrders);
            this.panelOrderAllocationKey.Controls.Add(this.labelAllocationKeyOrders);
            resources.ApplyResources(this.panelOrderAllocationKey, "panelOrderAllocationKey");
            this.panelOrderAllocationKey.Name = "panelOrderAllocationKey";

            resources.ApplyResources(this.allocationKeySelectorOrders, "allocationKeySelectorOrders");
            this.allocationKeySelectorOrders.CheckBoxAutoAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.allocationKeySelectorOrders.CheckboxAutoLocation = new System.Drawing.Point(196, 20);
            this.allocationKeySelectorOrders.CheckboxAutoWithd = 105;
            this.allocationKeySelectorOrders.CheckBoxPositionBuildUpAnchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.allocationKeySelectorOrders.CheckboxPositionBuildupLocation = new System.Drawing.Point(0, 20);
            this.allocationKeySelectorOrders.CheckboxPositionBuildupTooltip = "";
            this.allocationKeySelectorOrders.CheckboxPositionBuildupWidth = 195;
            this.allocationKeySelectorOrders.ComboBoxAnchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.allocationKeySelectorOrders.ComboBoxWidth = 271;
            this.allocationKeySelectorOrders.MinimumSize = new System.Drawing.Size(173, 0);
            this.allocationKeySelectorOrders.Name = "allocationKeySelectorOrders";
            this.allocationKeySelectorOrders.PreviewButtonLocation = new System.Drawing.Point(272, -1);
            this.allocationKeySelectorOrders.PreviewButtonShowArrow = false;
            this.allocationKeySelectorOrders.ToolTipProvider = this.ModuleToolTip;
            this.allocationKeySelectorOrders.PositionBuildUpCheckChanged += new System.EventHandler(this.allocationKeySelectorOrders_PositionBuildUpCheckChanged);
            this.allocationKeySelectorOrders.AutoCheckChanged += new System.EventHandler(this.allocationKeySelectorOrders_AutoCheckChanged);
            this.allocationKeySelectorOrders.AllocationKeySelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.AllocationKeyChangedEventArgs>(this.allocationKeySelectorOrders_AllocationKeySelectionChanged);
            this.allocationKeySelectorOrders.PreviewItemClicked += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.PreviewItemClieckedEventArgs>(this.allocationKeySelectorOrders_PreviewItemClicked);

            resources.ApplyResources(this.labelAllocationKeyOrders, "labelAllocationKeyOrders");
            this.labelAllocationKeyOrders.Name = "labelAllocationKeyOrders";

            this.panelMarketDepth.Controls.Add(this.marketDepth);
            resources.ApplyResources(this.panelMarketDepth, "panelMarketDepth");
            this.panelMarketDepth.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.NoLines;
            this.panelMarketDepth.MinimumPanelHeight = 50;
            this.panelMarketDepth.MinimumWidth = 400;
            this.panelMarketDepth.Name = "panelMarketDepth";
            this.panelMarketDepth.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);

            this.marketDepth.AskSideBarColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.marketDepth.AskSideRectangleColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(196)))), ((int)(((byte)(255)))));
            this.marketDepth.BidSideBarColor = System.Drawing.Color.FromArgb(((int)(((byte)(23)))), ((int)(((byte)(99)))), ((int)(((byte)(154)))));
            this.marketDepth.BidSideRectangleColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(196)))), ((int)(((byte)(255)))));
            this.marketDepth.Columns = Dalneza.FrontEnd.ClientStation.Controls.MarketDepth.OrderColumns.PriceColumn | Dalneza.FrontEnd.ClientStation.Controls.MarketDepth.OrderColumns.TraderColumn | Dalneza.FrontEnd.ClientStation.Controls.MarketDepth.OrderColumns.AccountColumn;
            resources.ApplyResources(this.marketDepth, "marketDepth");
            this.marketDepth.Name = "marketDepth";
            this.marketDepth.RowHighlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(201)))), ((int)(((byte)(228)))), ((int)(((byte)(255)))));

            this.panelInformation.Controls.Add(this.panelCfdCommodity);
            this.panelInformation.Controls.Add(this.textBoxDayLowAsk);
            this.panelInformation.Controls.Add(this.labelDayLowAsk);
            this.panelInformation.Controls.Add(this.textBoxLastTraded);
            this.panelInformation.Controls.Add(this.labelLastTraded);
            this.panelInformation.Controls.Add(this.textBoxDayHighBid);
            this.panelInformation.Controls.Add(this.labelDayHighBid);
            this.panelInformation.Controls.Add(this.textBoxPercentChange);
            this.panelInformation.Controls.Add(this.labelPercentChange);
            resources.ApplyResources(this.panelInformation, "panelInformation");
            this.panelInformation.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.NoLines;
            this.panelInformation.MinimumWidth = 400;
            this.panelInformation.Name = "panelInformation";
            this.panelInformation.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);

            this.panelCfdCommodity.Controls.Add(this.textBoxPercentChange2);
            this.panelCfdCommodity.Controls.Add(this.labelPercentChange2);
            this.panelCfdCommodity.Controls.Add(this.textBoxDayHighBid2);
            this.panelCfdCommodity.Controls.Add(this.labelDayHighBid2);
            this.panelCfdCommodity.Controls.Add(this.textBoxDayLowAsk2);
            this.panelCfdCommodity.Controls.Add(this.labelDayLowAsk2);
            this.panelCfdCommodity.Controls.Add(this.textBoxExpirydate);
            this.panelCfdCommodity.Controls.Add(this.labelExpirydate);
            resources.ApplyResources(this.panelCfdCommodity, "panelCfdCommodity");
            this.panelCfdCommodity.Name = "panelCfdCommodity";

            this.textBoxPercentChange2.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxPercentChange2, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxPercentChange2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxPercentChange2, "textBoxPercentChange2");
            this.textBoxPercentChange2.Name = "textBoxPercentChange2";
            this.textBoxPercentChange2.ReadOnly = true;
            this.textBoxPercentChange2.TabStop = false;

            resources.ApplyResources(this.labelPercentChange2, "labelPercentChange2");
            this.labelPercentChange2.Name = "labelPercentChange2";

            this.textBoxDayHighBid2.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxDayHighBid2, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxDayHighBid2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxDayHighBid2, "textBoxDayHighBid2");
            this.textBoxDayHighBid2.Name = "textBoxDayHighBid2";
            this.textBoxDayHighBid2.ReadOnly = true;
            this.textBoxDayHighBid2.TabStop = false;

            resources.ApplyResources(this.labelDayHighBid2, "labelDayHighBid2");
            this.labelDayHighBid2.Name = "labelDayHighBid2";

            this.textBoxDayLowAsk2.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxDayLowAsk2, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxDayLowAsk2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxDayLowAsk2, "textBoxDayLowAsk2");
            this.textBoxDayLowAsk2.Name = "textBoxDayLowAsk2";
            this.textBoxDayLowAsk2.ReadOnly = true;
            this.textBoxDayLowAsk2.TabStop = false;

            resources.ApplyResources(this.labelDayLowAsk2, "labelDayLowAsk2");
            this.labelDayLowAsk2.Name = "labelDayLowAsk2";

            this.textBoxDayLowAsk.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxDayLowAsk, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxDayLowAsk.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxDayLowAsk, "textBoxDayLowAsk");
            this.textBoxDayLowAsk.Name = "textBoxDayLowAsk";
            this.textBoxDayLowAsk.ReadOnly = true;
            this.textBoxDayLowAsk.TabStop = false;

            resources.ApplyResources(this.labelDayLowAsk, "labelDayLowAsk");
            this.labelDayLowAsk.Name = "labelDayLowAsk";

            this.textBoxLastTraded.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxLastTraded, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxLastTraded.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxLastTraded, "textBoxLastTraded");
            this.textBoxLastTraded.Name = "textBoxLastTraded";
            this.textBoxLastTraded.ReadOnly = true;
            this.textBoxLastTraded.TabStop = false;

            resources.ApplyResources(this.labelLastTraded, "labelLastTraded");
            this.labelLastTraded.Name = "labelLastTraded";

            this.textBoxDayHighBid.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxDayHighBid, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxDayHighBid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxDayHighBid, "textBoxDayHighBid");
            this.textBoxDayHighBid.Name = "textBoxDayHighBid";
            this.textBoxDayHighBid.ReadOnly = true;
            this.textBoxDayHighBid.TabStop = false;

            resources.ApplyResources(this.labelDayHighBid, "labelDayHighBid");
            this.labelDayHighBid.Name = "labelDayHighBid";

            this.textBoxPercentChange.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxPercentChange, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
            this.textBoxPercentChange.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxPercentChange, "textBoxPercentChange");
            this.textBoxPercentChange.Name = "textBoxPercentChange";
            this.textBoxPercentChange.ReadOnly = true;
            this.textBoxPercentChange.TabStop = false;

            resources.ApplyResources(this.labelPercentChange, "labelPercentChange");
            this.labelPercentChange.Name = "labelPercentChange";

            this.AllowDrop = true;
            this.colorProvider.SetBackColorType(this, Dalneza.FrontEnd.ClientStation.ColorType.Background);
            this.Controls.Add(this.panelInformation);
            this.Controls.Add(this.panelOrders);
            this.Controls.Add(this.panelMarketDepth);
            this.Controls.Add(this.panelTrading);
            this.Controls.Add(this.panelAccountInstrument);
            resources.ApplyResources(this, "$this");
            this.MinimumSize = new System.Drawing.Size(232, 45);
            this.ModuleResizable = false;
            this.Name = "CfdAdvancedTrade";
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.CfdAdvancedTrade_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.CfdAdvancedTrade_DragEnter);
            this.panelAccountInstrument.ResumeLayout(false);
            this.panelAccountInstrument.PerformLayout();
            this.panelTrading.ResumeLayout(false);
            this.panelTradeSummary.ResumeLayout(false);
            this.panelTradeSummary.PerformLayout();
            this.panelAddRelatedOrders.ResumeLayout(false);
            this.panelAdvTradeControls.ResumeLayout(false);
            this.panelPriceAndButtonsOuter.ResumeLayout(false);
            this.panelPriceAndButtons.ResumeLayout(false);
            this.panelMaxSlippage.ResumeLayout(false);
            this.panelPriceButtons.ResumeLayout(false);
            this.panelJoinButtons.ResumeLayout(false);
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
            this.panelInformation.ResumeLayout(false);
            this.panelInformation.PerformLayout();
            this.panelCfdCommodity.ResumeLayout(false);
            this.panelCfdCommodity.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderOrders)).EndInit();

            this.ResumeLayout(false);
        }

    }
}
