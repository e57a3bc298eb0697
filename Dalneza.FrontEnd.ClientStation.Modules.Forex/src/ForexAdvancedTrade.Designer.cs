namespace Dalneza.FrontEnd.ClientStation.Modules
{
    partial class ForexAdvancedTrade
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ForexAdvancedTrade));
            this.panelAccountInstrument = new Dalneza.FrontEnd.ClientStation.Controls.SummaryPanel();
            this.clientAccountSelector = new Dalneza.FrontEnd.ClientStation.Controls.ClientAccountSelector();
            this.valueDateSelectorSimple = new Dalneza.FrontEnd.ClientStation.Controls.ValueDateSelectorSimple();
            this.labelInstrument = new System.Windows.Forms.Label();
            this.labelValueDate = new System.Windows.Forms.Label();
            this.instrumentSelector = new Dalneza.FrontEnd.ClientStation.Controls.ForexCrossSelector();
            this.panelTrading = new Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel();
            this.panelTradeSummary = new Dalneza.FrontEnd.ClientStation.Controls.SummaryPanel();
            this.textBoxNetPosition = new System.Windows.Forms.TextBox();
            this.labelSpotCost = new System.Windows.Forms.LinkLabel();
            this.textBoxSpotCost = new System.Windows.Forms.TextBox();
            this.labelNetPosition = new System.Windows.Forms.Label();
            this.labelSpotValueDate = new System.Windows.Forms.Label();
            this.textBoxValueDate = new System.Windows.Forms.TextBox();
            this.panelAddRelatedOrders = new Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel();
            this.checkBoxAddRelatedOrders = new System.Windows.Forms.CheckBox();
            this.panelForwardInfo = new Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel();
            this.labelSwapPrice = new System.Windows.Forms.Label();
            this.textBoxSwapAsk = new System.Windows.Forms.TextBox();
            this.textBoxSpotBid = new System.Windows.Forms.TextBox();
            this.labelSpotPrice = new System.Windows.Forms.Label();
            this.textBoxSwapBid = new System.Windows.Forms.TextBox();
            this.textBoxSpotAsk = new System.Windows.Forms.TextBox();
            this.panelAdvTradeControls = new System.Windows.Forms.Panel();
            this.panelPriceAndButtonsOuter = new System.Windows.Forms.Panel();
            this.panelPriceAndButtons = new System.Windows.Forms.Panel();
            this.panelTradeButtons = new System.Windows.Forms.Panel();
            this.buttonBuyOffer = new System.Windows.Forms.Button();
            this.buttonSellBid = new System.Windows.Forms.Button();
            this.panelMaxSlippage = new System.Windows.Forms.Panel();
            this.maxSlippage = new Dalneza.FrontEnd.ClientStation.Controls.MaxSlippageSelector();
            this.panelMaxSlippageBackground = new System.Windows.Forms.Panel();
            this.panelPriceButtons = new System.Windows.Forms.Panel();
            this.spreadLabel1 = new Dalneza.FrontEnd.ClientStation.Controls.SpreadLabel();
            this.priceBid = new Dalneza.FrontEnd.ClientStation.Controls.PriceControl();
            this.priceAsk = new Dalneza.FrontEnd.ClientStation.Controls.PriceControl();
            this.panelPriceButtonsBackground = new System.Windows.Forms.Panel();
            this.panelJoinButtons = new System.Windows.Forms.Panel();
            this.buttonJoinOffer = new System.Windows.Forms.Button();
            this.buttonJoinBid = new System.Windows.Forms.Button();
            this.panelAllocationKey = new Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel();
            this.allocationKeySelector = new Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelector();
            this.labelAllocation = new System.Windows.Forms.Label();
            this.panelValueDate = new System.Windows.Forms.Panel();
            this.amountSpot = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
            this.labelSpotAmount = new System.Windows.Forms.Label();
            this.labelPlaceholder = new System.Windows.Forms.Label();
            this.panelOrders = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            this.panelOrderControls = new System.Windows.Forms.Panel();
            this.buttonEnable = new System.Windows.Forms.Button();
            this.priceUpDownOrderPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.priceUpDownOrderPriceDistance = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.priceUpDownStopLimit = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.amountOrder = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
            this.labelStopLimit = new System.Windows.Forms.Label();
            this.labelBuySell = new System.Windows.Forms.Label();
            this.linkIndicatorOrderPrices = new Dalneza.FrontEnd.ClientStation.Controls.LinkIndicator();
            this.textBoxOrderPriceDistance = new System.Windows.Forms.TextBox();
            this.labelTrailingStep = new System.Windows.Forms.Label();
            this.textBoxOrderPrice = new System.Windows.Forms.TextBox();
            this.priceUpDownTrailingStep = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.labelOrderPrice = new System.Windows.Forms.Label();
            this.buySellSelector = new Dalneza.FrontEnd.ClientStation.Controls.BuySellSelector();
            this.labelOrderPriceDistance = new System.Windows.Forms.Label();
            this.orderTypeSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderTypeSelector();
            this.labelOrderType = new System.Windows.Forms.Label();
            this.orderDurationSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector();
            this.labelOrderAmount = new System.Windows.Forms.Label();
            this.labelOrderCost = new System.Windows.Forms.LinkLabel();
            this.buttonPlaceOrder = new System.Windows.Forms.Button();
            this.labelOrderDuration = new System.Windows.Forms.Label();
            this.textBoxOrderCost = new System.Windows.Forms.TextBox();
            this.textBoxStopLimit = new System.Windows.Forms.TextBox();
            this.panelOrderAllocationKey = new Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel();
            this.allocationKeySelectorOrders = new Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelector();
            this.labelAllocationKeyOrders = new System.Windows.Forms.Label();
            this.colorProvider = new Dalneza.FrontEnd.ClientStation.Controls.ColorProvider(this.components);
            this.textBoxDayHighBid = new System.Windows.Forms.TextBox();
            this.textBoxDayLowAsk = new System.Windows.Forms.TextBox();
            this.textBoxPercentChange = new System.Windows.Forms.TextBox();
            this.panelInformation = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            this.labelDayHighBid = new System.Windows.Forms.Label();
            this.labelDayLowAsk = new System.Windows.Forms.Label();
            this.labelPercentChange = new System.Windows.Forms.Label();
            this.validationProvider = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
            this.validationProviderOrders = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
            this.panelMarketDepth = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            this.marketDepth = new Dalneza.FrontEnd.ClientStation.Controls.MarketDepth();
            this.panelAccountInstrument.SuspendLayout();
            this.panelTrading.SuspendLayout();
            this.panelTradeSummary.SuspendLayout();
            this.panelAddRelatedOrders.SuspendLayout();
            this.panelForwardInfo.SuspendLayout();
            this.panelAdvTradeControls.SuspendLayout();
            this.panelPriceAndButtonsOuter.SuspendLayout();
            this.panelPriceAndButtons.SuspendLayout();
            this.panelTradeButtons.SuspendLayout();
            this.panelMaxSlippage.SuspendLayout();
            this.panelPriceButtons.SuspendLayout();
            this.panelJoinButtons.SuspendLayout();
            this.panelAllocationKey.SuspendLayout();
            this.panelValueDate.SuspendLayout();
            this.panelOrders.SuspendLayout();
            this.panelOrderControls.SuspendLayout();
            this.panelOrderAllocationKey.SuspendLayout();
            this.panelInformation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderOrders)).BeginInit();
            this.panelMarketDepth.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelAccountInstrument
            // 
            this.panelAccountInstrument.Controls.Add(this.clientAccountSelector);
            this.panelAccountInstrument.Controls.Add(this.valueDateSelectorSimple);
            this.panelAccountInstrument.Controls.Add(this.labelInstrument);
            this.panelAccountInstrument.Controls.Add(this.labelValueDate);
            this.panelAccountInstrument.Controls.Add(this.instrumentSelector);
            resources.ApplyResources(this.panelAccountInstrument, "panelAccountInstrument");
            this.panelAccountInstrument.MinimumWidth = 292;
            this.panelAccountInstrument.Name = "panelAccountInstrument";
            this.panelAccountInstrument.ToolTipProvider = this.ModuleToolTip;
            this.panelAccountInstrument.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);
            this.panelAccountInstrument.DoubleClick += new System.EventHandler(this.panelAccountInstrument_DoubleClick);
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
            // valueDateSelectorSimple
            // 
            this.valueDateSelectorSimple.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.valueDateSelectorSimple, "valueDateSelectorSimple");
            this.valueDateSelectorSimple.Name = "valueDateSelectorSimple";
            this.valueDateSelectorSimple.ToolTipProvider = this.ModuleToolTip;
            this.valueDateSelectorSimple.ValueDateChanged += new System.EventHandler(this.ValueDate_SelectedDateChanged);
            // 
            // labelInstrument
            // 
            resources.ApplyResources(this.labelInstrument, "labelInstrument");
            this.labelInstrument.Name = "labelInstrument";
            // 
            // labelValueDate
            // 
            resources.ApplyResources(this.labelValueDate, "labelValueDate");
            this.labelValueDate.Name = "labelValueDate";
            // 
            // instrumentSelector
            // 
            this.instrumentSelector.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.instrumentSelector, "instrumentSelector");
            this.instrumentSelector.InstrumentTypes = Dalneza.Mits2.Communication.InstrumentTypes.Synthetic | Dalneza.Mits2.Communication.InstrumentTypes.Cross;
            this.instrumentSelector.Name = "instrumentSelector";
            this.instrumentSelector.ToolTipProvider = this.ModuleToolTip;
            this.instrumentSelector.InstrumentSelected += new System.ComponentModel.CancelEventHandler(this.instrumentSelector_InstrumentSelected);
            this.instrumentSelector.BeforeDragAndDrop += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.BeforeDragAndDropEventArgs>(this.instrumentSelector_BeforeDragAndDrop);
            // 
            // panelTrading
            // 
            this.panelTrading.Controls.Add(this.panelTradeSummary);
            this.panelTrading.Controls.Add(this.panelAddRelatedOrders);
            this.panelTrading.Controls.Add(this.panelForwardInfo);
            this.panelTrading.Controls.Add(this.panelAdvTradeControls);
            resources.ApplyResources(this.panelTrading, "panelTrading");
            this.panelTrading.MinimumWidth = 232;
            this.panelTrading.Name = "panelTrading";
            // 
            // panelTradeSummary
            // 
            this.panelTradeSummary.Controls.Add(this.textBoxNetPosition);
            this.panelTradeSummary.Controls.Add(this.labelSpotCost);
            this.panelTradeSummary.Controls.Add(this.textBoxSpotCost);
            this.panelTradeSummary.Controls.Add(this.labelNetPosition);
            this.panelTradeSummary.Controls.Add(this.labelSpotValueDate);
            this.panelTradeSummary.Controls.Add(this.textBoxValueDate);
            resources.ApplyResources(this.panelTradeSummary, "panelTradeSummary");
            this.panelTradeSummary.MinimumWidth = 400;
            this.panelTradeSummary.Name = "panelTradeSummary";
            this.panelTradeSummary.ToolTipProvider = this.ModuleToolTip;
            this.panelTradeSummary.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);
            // 
            // textBoxNetPosition
            // 
            this.textBoxNetPosition.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxNetPosition, Dalneza.FrontEnd.ClientStation.ColorType.Status_NotUpdated_Background);
            this.textBoxNetPosition.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxNetPosition, "textBoxNetPosition");
            this.textBoxNetPosition.Name = "textBoxNetPosition";
            this.textBoxNetPosition.ReadOnly = true;
            this.textBoxNetPosition.TabStop = false;
            this.textBoxNetPosition.DoubleClick += new System.EventHandler(this.textBoxNetPosition_DoubleClick);
            // 
            // labelSpotCost
            // 
            resources.ApplyResources(this.labelSpotCost, "labelSpotCost");
            this.labelSpotCost.Name = "labelSpotCost";
            this.labelSpotCost.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Cost_LinkClicked);
            // 
            // textBoxSpotCost
            // 
            this.textBoxSpotCost.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxSpotCost, Dalneza.FrontEnd.ClientStation.ColorType.Status_NotUpdated_Background);
            this.textBoxSpotCost.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxSpotCost, "textBoxSpotCost");
            this.textBoxSpotCost.Name = "textBoxSpotCost";
            this.textBoxSpotCost.ReadOnly = true;
            this.textBoxSpotCost.TabStop = false;
            // 
            // labelNetPosition
            // 
            resources.ApplyResources(this.labelNetPosition, "labelNetPosition");
            this.labelNetPosition.Name = "labelNetPosition";
            // 
            // labelSpotValueDate
            // 
            resources.ApplyResources(this.labelSpotValueDate, "labelSpotValueDate");
            this.labelSpotValueDate.Name = "labelSpotValueDate";
            // 
            // textBoxValueDate
            // 
            this.textBoxValueDate.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxValueDate, Dalneza.FrontEnd.ClientStation.ColorType.Status_NotUpdated_Background);
            this.textBoxValueDate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxValueDate, "textBoxValueDate");
            this.textBoxValueDate.Name = "textBoxValueDate";
            this.textBoxValueDate.ReadOnly = true;
            this.textBoxValueDate.TabStop = false;
            // 
            // panelAddRelatedOrders
            // 
            this.panelAddRelatedOrders.Controls.Add(this.checkBoxAddRelatedOrders);
            resources.ApplyResources(this.panelAddRelatedOrders, "panelAddRelatedOrders");
            this.panelAddRelatedOrders.Name = "panelAddRelatedOrders";
            // 
            // checkBoxAddRelatedOrders
            // 
            resources.ApplyResources(this.checkBoxAddRelatedOrders, "checkBoxAddRelatedOrders");
            this.checkBoxAddRelatedOrders.Name = "checkBoxAddRelatedOrders";
            this.checkBoxAddRelatedOrders.UseVisualStyleBackColor = true;
            this.checkBoxAddRelatedOrders.CheckedChanged += new System.EventHandler(this.checkBoxAddRelatedOrders_CheckedChanged);
            // 
            // panelForwardInfo
            // 
            this.panelForwardInfo.Controls.Add(this.labelSwapPrice);
            this.panelForwardInfo.Controls.Add(this.textBoxSwapAsk);
            this.panelForwardInfo.Controls.Add(this.textBoxSpotBid);
            this.panelForwardInfo.Controls.Add(this.labelSpotPrice);
            this.panelForwardInfo.Controls.Add(this.textBoxSwapBid);
            this.panelForwardInfo.Controls.Add(this.textBoxSpotAsk);
            resources.ApplyResources(this.panelForwardInfo, "panelForwardInfo");
            this.panelForwardInfo.MinimumWidth = 400;
            this.panelForwardInfo.Name = "panelForwardInfo";
            // 
            // labelSwapPrice
            // 
            resources.ApplyResources(this.labelSwapPrice, "labelSwapPrice");
            this.labelSwapPrice.Name = "labelSwapPrice";
            // 
            // textBoxSwapAsk
            // 
            this.textBoxSwapAsk.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxSwapAsk, Dalneza.FrontEnd.ClientStation.ColorType.Status_NotUpdated_Background);
            this.textBoxSwapAsk.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxSwapAsk, "textBoxSwapAsk");
            this.textBoxSwapAsk.Name = "textBoxSwapAsk";
            this.textBoxSwapAsk.ReadOnly = true;
            this.textBoxSwapAsk.TabStop = false;
            // 
            // textBoxSpotBid
            // 
            this.textBoxSpotBid.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxSpotBid, Dalneza.FrontEnd.ClientStation.ColorType.Status_NotUpdated_Background);
            this.textBoxSpotBid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxSpotBid, "textBoxSpotBid");
            this.textBoxSpotBid.Name = "textBoxSpotBid";
            this.textBoxSpotBid.ReadOnly = true;
            this.textBoxSpotBid.TabStop = false;
            // 
            // labelSpotPrice
            // 
            resources.ApplyResources(this.labelSpotPrice, "labelSpotPrice");
            this.labelSpotPrice.Name = "labelSpotPrice";
            // 
            // textBoxSwapBid
            // 
            this.textBoxSwapBid.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxSwapBid, Dalneza.FrontEnd.ClientStation.ColorType.Status_NotUpdated_Background);
            this.textBoxSwapBid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxSwapBid, "textBoxSwapBid");
            this.textBoxSwapBid.Name = "textBoxSwapBid";
            this.textBoxSwapBid.ReadOnly = true;
            this.textBoxSwapBid.TabStop = false;
            // 
            // textBoxSpotAsk
            // 
            this.textBoxSpotAsk.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxSpotAsk, Dalneza.FrontEnd.ClientStation.ColorType.Status_NotUpdated_Background);
            this.textBoxSpotAsk.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxSpotAsk, "textBoxSpotAsk");
            this.textBoxSpotAsk.Name = "textBoxSpotAsk";
            this.textBoxSpotAsk.ReadOnly = true;
            this.textBoxSpotAsk.TabStop = false;
            // 
            // panelAdvTradeControls
            // 
            this.panelAdvTradeControls.Controls.Add(this.panelPriceAndButtonsOuter);
            this.panelAdvTradeControls.Controls.Add(this.panelAllocationKey);
            this.panelAdvTradeControls.Controls.Add(this.panelValueDate);
            resources.ApplyResources(this.panelAdvTradeControls, "panelAdvTradeControls");
            this.panelAdvTradeControls.Name = "panelAdvTradeControls";
            // 
            // panelPriceAndButtonsOuter
            // 
            this.panelPriceAndButtonsOuter.Controls.Add(this.panelPriceAndButtons);
            resources.ApplyResources(this.panelPriceAndButtonsOuter, "panelPriceAndButtonsOuter");
            this.panelPriceAndButtonsOuter.Name = "panelPriceAndButtonsOuter";
            // 
            // panelPriceAndButtons
            // 
            this.panelPriceAndButtons.Controls.Add(this.panelTradeButtons);
            this.panelPriceAndButtons.Controls.Add(this.panelMaxSlippage);
            this.panelPriceAndButtons.Controls.Add(this.panelPriceButtons);
            this.panelPriceAndButtons.Controls.Add(this.panelJoinButtons);
            resources.ApplyResources(this.panelPriceAndButtons, "panelPriceAndButtons");
            this.panelPriceAndButtons.Name = "panelPriceAndButtons";
            // 
            // panelTradeButtons
            // 
            this.panelTradeButtons.Controls.Add(this.buttonBuyOffer);
            this.panelTradeButtons.Controls.Add(this.buttonSellBid);
            resources.ApplyResources(this.panelTradeButtons, "panelTradeButtons");
            this.panelTradeButtons.Name = "panelTradeButtons";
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
            // panelMaxSlippage
            // 
            this.panelMaxSlippage.BackColor = System.Drawing.Color.Transparent;
            this.panelMaxSlippage.Controls.Add(this.maxSlippage);
            this.panelMaxSlippage.Controls.Add(this.panelMaxSlippageBackground);
            resources.ApplyResources(this.panelMaxSlippage, "panelMaxSlippage");
            this.panelMaxSlippage.Name = "panelMaxSlippage";
            // 
            // maxSlippage
            // 
            this.maxSlippage.BackColor = System.Drawing.Color.WhiteSmoke;
            resources.ApplyResources(this.maxSlippage, "maxSlippage");
            this.maxSlippage.Name = "maxSlippage";
            this.maxSlippage.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.maxSlippage_PropertyChanged);
            this.maxSlippage.MaxSlippageFormatWidth = 56;
            // 
            // panelMaxSlippageBackground
            // 
            resources.ApplyResources(this.panelMaxSlippageBackground, "panelMaxSlippageBackground");
            this.panelMaxSlippageBackground.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panelMaxSlippageBackground.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelMaxSlippageBackground.Name = "panelMaxSlippageBackground";
            // 
            // panelPriceButtons
            // 
            this.panelPriceButtons.Controls.Add(this.spreadLabel1);
            this.panelPriceButtons.Controls.Add(this.priceBid);
            this.panelPriceButtons.Controls.Add(this.priceAsk);
            this.panelPriceButtons.Controls.Add(this.panelPriceButtonsBackground);
            resources.ApplyResources(this.panelPriceButtons, "panelPriceButtons");
            this.panelPriceButtons.Name = "panelPriceButtons";
            // 
            // spreadLabel1
            // 
            resources.ApplyResources(this.spreadLabel1, "spreadLabel1");
            this.spreadLabel1.BackColor = System.Drawing.Color.PaleGreen;
            this.spreadLabel1.BorderColor = System.Drawing.Color.Empty;
            this.spreadLabel1.Name = "spreadLabel1";
            this.spreadLabel1.TabStop = false;
            // 
            // priceBid
            // 
            this.priceBid.AlignPriceToButtonBounds = true;
            resources.ApplyResources(this.priceBid, "priceBid");
            this.priceBid.BackColor = System.Drawing.Color.Transparent;
            this.priceBid.DisplayDecimals = 5;
            this.priceBid.DisplayMode = Dalneza.FrontEnd.ClientStation.Controls.PriceDisplayMode.UncommonPrice;
            this.priceBid.ImageIndexDown = 0;
            this.priceBid.ImageIndexUp = 0;
            this.priceBid.Name = "priceBid";
            this.priceBid.PipsFont = new System.Drawing.Font("Tahoma", 20.25F);
            this.priceBid.PriceAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.priceBid.PriceButtonPriceAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.priceBid.PriceButtonTextAlignment = System.Drawing.ContentAlignment.BottomLeft;
            this.priceBid.PriceFont = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.priceBid.ReserveLinkLabelSpace = false;
            this.priceBid.ShowPriceMovementInButton = true;
            this.priceBid.ToolTipProvider = this.ModuleToolTip;
            this.priceBid.LinkLabelClicked += new System.EventHandler(this.Price_LinkLabelClicked);
            this.priceBid.PriceButtonClicked += new System.EventHandler(this.priceBid_PriceButtonClicked);
            this.priceBid.CancelButtonClicked += new System.EventHandler(this.Price_CancelButtonClicked);
            this.priceBid.PriceControlClicked += new System.EventHandler(this.Price_PriceControlClicked);
            // 
            // priceAsk
            // 
            this.priceAsk.AlignPriceToButtonBounds = true;
            resources.ApplyResources(this.priceAsk, "priceAsk");
            this.priceAsk.BackColor = System.Drawing.Color.Transparent;
            this.priceAsk.DisplayDecimals = 5;
            this.priceAsk.DisplayMode = Dalneza.FrontEnd.ClientStation.Controls.PriceDisplayMode.UncommonPrice;
            this.priceAsk.ImageIndexDown = 0;
            this.priceAsk.ImageIndexUp = 0;
            this.priceAsk.Name = "priceAsk";
            this.priceAsk.PipsFont = new System.Drawing.Font("Tahoma", 20.25F);
            this.priceAsk.PriceAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.priceAsk.PriceButtonPriceAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.priceAsk.PriceButtonTextAlignment = System.Drawing.ContentAlignment.BottomLeft;
            this.priceAsk.PriceFont = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.priceAsk.ReserveLinkLabelSpace = false;
            this.priceAsk.ShowPriceMovementInButton = true;
            this.priceAsk.ToolTipProvider = this.ModuleToolTip;
            this.priceAsk.LinkLabelClicked += new System.EventHandler(this.Price_LinkLabelClicked);
            this.priceAsk.PriceButtonClicked += new System.EventHandler(this.priceAsk_PriceButtonClicked);
            this.priceAsk.CancelButtonClicked += new System.EventHandler(this.Price_CancelButtonClicked);
            this.priceAsk.PriceControlClicked += new System.EventHandler(this.Price_PriceControlClicked);
            // 
            // panelPriceButtonsBackground
            // 
            this.panelPriceButtonsBackground.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panelPriceButtonsBackground.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.panelPriceButtonsBackground, "panelPriceButtonsBackground");
            this.panelPriceButtonsBackground.Name = "panelPriceButtonsBackground";
            // 
            // panelJoinButtons
            // 
            this.panelJoinButtons.Controls.Add(this.buttonJoinOffer);
            this.panelJoinButtons.Controls.Add(this.buttonJoinBid);
            resources.ApplyResources(this.panelJoinButtons, "panelJoinButtons");
            this.panelJoinButtons.Name = "panelJoinButtons";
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
            // panelAllocationKey
            // 
            this.panelAllocationKey.Controls.Add(this.allocationKeySelector);
            this.panelAllocationKey.Controls.Add(this.labelAllocation);
            resources.ApplyResources(this.panelAllocationKey, "panelAllocationKey");
            this.panelAllocationKey.Name = "panelAllocationKey";
            // 
            // allocationKeySelector
            // 
            resources.ApplyResources(this.allocationKeySelector, "allocationKeySelector");
            this.allocationKeySelector.CheckBoxAutoAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.allocationKeySelector.CheckboxAutoLocation = new System.Drawing.Point(212, -1);
            this.allocationKeySelector.CheckboxAutoWithd = 105;
            this.allocationKeySelector.CheckBoxPositionBuildUpAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.allocationKeySelector.CheckboxPositionBuildupLocation = new System.Drawing.Point(212, -1);
            this.allocationKeySelector.CheckboxPositionBuildupTooltip = "";
            this.allocationKeySelector.CheckboxPositionBuildupVisible = false;
            this.allocationKeySelector.CheckboxPositionBuildupWidth = 178;
            this.allocationKeySelector.ComboBoxAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.allocationKeySelector.ComboBoxWidth = 170;
            this.allocationKeySelector.Name = "allocationKeySelector";
            this.allocationKeySelector.PreviewButtonLocation = new System.Drawing.Point(172, -1);
            this.allocationKeySelector.ToolTipProvider = this.ModuleToolTip;
            this.allocationKeySelector.ViewMode = Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelectorViewMode.Compact;
            this.allocationKeySelector.AutoCheckChanged += new System.EventHandler(this.allocationKeySelector_AutoCheckChanged);
            this.allocationKeySelector.AllocationKeySelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.AllocationKeyChangedEventArgs>(this.allocationKeySelector_AllocationKeySelectionChanged);
            this.allocationKeySelector.PreviewItemClicked += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.PreviewItemClieckedEventArgs>(this.allocationKeySelector_PreviewItemClicked);
            // 
            // labelAllocation
            // 
            resources.ApplyResources(this.labelAllocation, "labelAllocation");
            this.labelAllocation.Name = "labelAllocation";
            // 
            // panelValueDate
            // 
            this.panelValueDate.Controls.Add(this.amountSpot);
            this.panelValueDate.Controls.Add(this.labelSpotAmount);
            this.panelValueDate.Controls.Add(this.labelPlaceholder);
            resources.ApplyResources(this.panelValueDate, "panelValueDate");
            this.panelValueDate.Name = "panelValueDate";
            // 
            // amountSpot
            // 
            resources.ApplyResources(this.amountSpot, "amountSpot");
            this.amountSpot.Increment = 1D;
            this.amountSpot.Name = "amountSpot";
            this.amountSpot.AmountSelected += new System.EventHandler(this.amountSpot_AmountSelected);
            // 
            // labelSpotAmount
            // 
            resources.ApplyResources(this.labelSpotAmount, "labelSpotAmount");
            this.labelSpotAmount.Name = "labelSpotAmount";
            // 
            // labelPlaceholder
            // 
            this.labelPlaceholder.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.labelPlaceholder, "labelPlaceholder");
            this.labelPlaceholder.Name = "labelPlaceholder";
            // 
            // panelOrders
            // 
            this.panelOrders.Controls.Add(this.panelOrderControls);
            this.panelOrders.Controls.Add(this.panelOrderAllocationKey);
            resources.ApplyResources(this.panelOrders, "panelOrders");
            this.panelOrders.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.Text;
            this.panelOrders.MinimumWidth = 400;
            this.panelOrders.Name = "panelOrders";
            this.panelOrders.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);
            // 
            // panelOrderControls
            // 
            this.panelOrderControls.Controls.Add(this.buttonEnable);
            this.panelOrderControls.Controls.Add(this.priceUpDownOrderPrice);
            this.panelOrderControls.Controls.Add(this.priceUpDownOrderPriceDistance);
            this.panelOrderControls.Controls.Add(this.priceUpDownStopLimit);
            this.panelOrderControls.Controls.Add(this.amountOrder);
            this.panelOrderControls.Controls.Add(this.labelStopLimit);
            this.panelOrderControls.Controls.Add(this.labelBuySell);
            this.panelOrderControls.Controls.Add(this.linkIndicatorOrderPrices);
            this.panelOrderControls.Controls.Add(this.textBoxOrderPriceDistance);
            this.panelOrderControls.Controls.Add(this.labelTrailingStep);
            this.panelOrderControls.Controls.Add(this.textBoxOrderPrice);
            this.panelOrderControls.Controls.Add(this.priceUpDownTrailingStep);
            this.panelOrderControls.Controls.Add(this.labelOrderPrice);
            this.panelOrderControls.Controls.Add(this.buySellSelector);
            this.panelOrderControls.Controls.Add(this.labelOrderPriceDistance);
            this.panelOrderControls.Controls.Add(this.orderTypeSelector);
            this.panelOrderControls.Controls.Add(this.labelOrderType);
            this.panelOrderControls.Controls.Add(this.orderDurationSelector);
            this.panelOrderControls.Controls.Add(this.labelOrderAmount);
            this.panelOrderControls.Controls.Add(this.labelOrderCost);
            this.panelOrderControls.Controls.Add(this.buttonPlaceOrder);
            this.panelOrderControls.Controls.Add(this.labelOrderDuration);
            this.panelOrderControls.Controls.Add(this.textBoxOrderCost);
            this.panelOrderControls.Controls.Add(this.textBoxStopLimit);
            resources.ApplyResources(this.panelOrderControls, "panelOrderControls");
            this.panelOrderControls.Name = "panelOrderControls";
            // 
            // buttonEnable
            // 
            resources.ApplyResources(this.buttonEnable, "buttonEnable");
            this.buttonEnable.Name = "buttonEnable";
            this.buttonEnable.Click += new System.EventHandler(this.buttonEnable_Click);
            // 
            // priceUpDownOrderPrice
            // 
            resources.ApplyResources(this.priceUpDownOrderPrice, "priceUpDownOrderPrice");
            this.priceUpDownOrderPrice.Name = "priceUpDownOrderPrice";
            this.priceUpDownOrderPrice.UseRounding = false;
            this.priceUpDownOrderPrice.PriceSelected += new System.EventHandler(this.priceUpDownOrderPrice_PriceSelected);
            // 
            // priceUpDownOrderPriceDistance
            // 
            resources.ApplyResources(this.priceUpDownOrderPriceDistance, "priceUpDownOrderPriceDistance");
            this.priceUpDownOrderPriceDistance.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Pips;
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
            this.textBoxStopLimit.BackColor = System.Drawing.Color.WhiteSmoke;
            this.colorProvider.SetBackColorType(this.textBoxStopLimit, Dalneza.FrontEnd.ClientStation.ColorType.Status_NotUpdated_Background);
            this.textBoxStopLimit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxStopLimit, "textBoxStopLimit");
            this.textBoxStopLimit.Name = "textBoxStopLimit";
            this.textBoxStopLimit.ReadOnly = true;
            this.textBoxStopLimit.TabStop = false;
            // 
            // amountOrder
            // 
            resources.ApplyResources(this.amountOrder, "amountOrder");
            this.amountOrder.Increment = 1D;
            this.amountOrder.Name = "amountOrder";
            this.amountOrder.AmountSelected += new System.EventHandler(this.amountOrder_AmountSelected);
            // 
            // labelStopLimit
            // 
            resources.ApplyResources(this.labelStopLimit, "labelStopLimit");
            this.labelStopLimit.Name = "labelStopLimit";
            // 
            // labelBuySell
            // 
            resources.ApplyResources(this.labelBuySell, "labelBuySell");
            this.labelBuySell.Name = "labelBuySell";
            // 
            // linkIndicatorOrderPrices
            // 
            resources.ApplyResources(this.linkIndicatorOrderPrices, "linkIndicatorOrderPrices");
            this.linkIndicatorOrderPrices.Name = "linkIndicatorOrderPrices";
            this.linkIndicatorOrderPrices.Click += new System.EventHandler(this.linkIndicatorOrderPrices_Click);
            // 
            // textBoxOrderPriceDistance
            // 
            this.textBoxOrderPriceDistance.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxOrderPriceDistance, Dalneza.FrontEnd.ClientStation.ColorType.Status_NotUpdated_Background);
            this.textBoxOrderPriceDistance.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxOrderPriceDistance, "textBoxOrderPriceDistance");
            this.textBoxOrderPriceDistance.Name = "textBoxOrderPriceDistance";
            this.textBoxOrderPriceDistance.ReadOnly = true;
            this.textBoxOrderPriceDistance.TabStop = false;
            // 
            // labelTrailingStep
            // 
            resources.ApplyResources(this.labelTrailingStep, "labelTrailingStep");
            this.labelTrailingStep.Name = "labelTrailingStep";
            // 
            // textBoxOrderPrice
            // 
            this.textBoxOrderPrice.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxOrderPrice, Dalneza.FrontEnd.ClientStation.ColorType.Status_NotUpdated_Background);
            this.textBoxOrderPrice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxOrderPrice, "textBoxOrderPrice");
            this.textBoxOrderPrice.Name = "textBoxOrderPrice";
            this.textBoxOrderPrice.ReadOnly = true;
            this.textBoxOrderPrice.TabStop = false;
            // 
            // priceUpDownTrailingStep
            // 
            resources.ApplyResources(this.priceUpDownTrailingStep, "priceUpDownTrailingStep");
            this.priceUpDownTrailingStep.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Pips;
            this.priceUpDownTrailingStep.Name = "priceUpDownTrailingStep";
            this.priceUpDownTrailingStep.UseRounding = false;
            this.priceUpDownTrailingStep.PriceSelected += new System.EventHandler(this.priceUpDownTrailingStep_PriceSelected);
            // 
            // labelOrderPrice
            // 
            resources.ApplyResources(this.labelOrderPrice, "labelOrderPrice");
            this.labelOrderPrice.Name = "labelOrderPrice";
            // 
            // buySellSelector
            // 
            resources.ApplyResources(this.buySellSelector, "buySellSelector");
            this.buySellSelector.Name = "buySellSelector";
            this.buySellSelector.ToolTipProvider = this.ModuleToolTip;
            this.buySellSelector.SelectionChanged += new System.EventHandler(this.buySellSelector_SelectionChanged);
            // 
            // labelOrderPriceDistance
            // 
            resources.ApplyResources(this.labelOrderPriceDistance, "labelOrderPriceDistance");
            this.labelOrderPriceDistance.Name = "labelOrderPriceDistance";
            // 
            // orderTypeSelector
            // 
            this.orderTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.orderTypeSelector.InstrumentType = Dalneza.Mits2.Communication.InstrumentTypes.LT;
            resources.ApplyResources(this.orderTypeSelector, "orderTypeSelector");
            this.orderTypeSelector.Name = "orderTypeSelector";
            this.orderTypeSelector.ToolTipProvider = this.ModuleToolTip;
            this.orderTypeSelector.SelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.SelectorEventArgs>(this.orderTypeSelector_SelectionChanged);
            // 
            // labelOrderType
            // 
            resources.ApplyResources(this.labelOrderType, "labelOrderType");
            this.labelOrderType.Name = "labelOrderType";
            // 
            // orderDurationSelector
            // 
            this.orderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.orderDurationSelector, "orderDurationSelector");
            this.orderDurationSelector.Name = "orderDurationSelector";
            this.orderDurationSelector.ToolTipProvider = this.ModuleToolTip;
            this.orderDurationSelector.SelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.SelectorEventArgs>(this.orderDurationSelector_SelectionChanged);
            // 
            // labelOrderAmount
            // 
            resources.ApplyResources(this.labelOrderAmount, "labelOrderAmount");
            this.labelOrderAmount.Name = "labelOrderAmount";
            // 
            // labelOrderCost
            // 
            resources.ApplyResources(this.labelOrderCost, "labelOrderCost");
            this.labelOrderCost.Name = "labelOrderCost";
            this.labelOrderCost.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Cost_LinkClicked);
            // 
            // buttonPlaceOrder
            // 
            resources.ApplyResources(this.buttonPlaceOrder, "buttonPlaceOrder");
            this.buttonPlaceOrder.Name = "buttonPlaceOrder";
            this.buttonPlaceOrder.Click += new System.EventHandler(this.buttonPlaceOrder_Click);
            // 
            // labelOrderDuration
            // 
            resources.ApplyResources(this.labelOrderDuration, "labelOrderDuration");
            this.labelOrderDuration.Name = "labelOrderDuration";
            // 
            // textBoxOrderCost
            // 
            this.textBoxOrderCost.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxOrderCost, Dalneza.FrontEnd.ClientStation.ColorType.Status_NotUpdated_Background);
            this.textBoxOrderCost.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxOrderCost, "textBoxOrderCost");
            this.textBoxOrderCost.Name = "textBoxOrderCost";
            this.textBoxOrderCost.ReadOnly = true;
            this.textBoxOrderCost.TabStop = false;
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
            this.allocationKeySelectorOrders.CheckboxAutoLocation = new System.Drawing.Point(209, -1);
            this.allocationKeySelectorOrders.CheckboxAutoWithd = 105;
            this.allocationKeySelectorOrders.CheckBoxPositionBuildUpAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.allocationKeySelectorOrders.CheckboxPositionBuildupLocation = new System.Drawing.Point(311, -1);
            this.allocationKeySelectorOrders.CheckboxPositionBuildupTooltip = "";
            this.allocationKeySelectorOrders.CheckboxPositionBuildupVisible = false;
            this.allocationKeySelectorOrders.CheckboxPositionBuildupWidth = 194;
            this.allocationKeySelectorOrders.ComboBoxAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.allocationKeySelectorOrders.ComboBoxWidth = 167;
            this.allocationKeySelectorOrders.Name = "allocationKeySelectorOrders";
            this.allocationKeySelectorOrders.PreviewButtonLocation = new System.Drawing.Point(169, -1);
            this.allocationKeySelectorOrders.PreviewButtonShowArrow = false;
            this.allocationKeySelectorOrders.ToolTipProvider = this.ModuleToolTip;
            this.allocationKeySelectorOrders.ViewMode = Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelectorViewMode.Compact;
            this.allocationKeySelectorOrders.AutoCheckChanged += new System.EventHandler(this.allocationKeySelectorOrders_AutoCheckChanged);
            this.allocationKeySelectorOrders.AllocationKeySelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.AllocationKeyChangedEventArgs>(this.allocationKeySelectorOrders_AllocationKeySelectionChanged);
            this.allocationKeySelectorOrders.PreviewItemClicked += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.PreviewItemClieckedEventArgs>(this.allocationKeySelectorOrders_PreviewItemClicked);
            // 
            // labelAllocationKeyOrders
            // 
            resources.ApplyResources(this.labelAllocationKeyOrders, "labelAllocationKeyOrders");
            this.labelAllocationKeyOrders.Name = "labelAllocationKeyOrders";
            // 
            // textBoxDayHighBid
            // 
            this.textBoxDayHighBid.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxDayHighBid, Dalneza.FrontEnd.ClientStation.ColorType.Status_NotUpdated_Background);
            this.textBoxDayHighBid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxDayHighBid, "textBoxDayHighBid");
            this.textBoxDayHighBid.Name = "textBoxDayHighBid";
            this.textBoxDayHighBid.ReadOnly = true;
            this.textBoxDayHighBid.TabStop = false;
            // 
            // textBoxDayLowAsk
            // 
            this.textBoxDayLowAsk.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxDayLowAsk, Dalneza.FrontEnd.ClientStation.ColorType.Status_NotUpdated_Background);
            this.textBoxDayLowAsk.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxDayLowAsk, "textBoxDayLowAsk");
            this.textBoxDayLowAsk.Name = "textBoxDayLowAsk";
            this.textBoxDayLowAsk.ReadOnly = true;
            this.textBoxDayLowAsk.TabStop = false;
            // 
            // textBoxPercentChange
            // 
            this.textBoxPercentChange.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxPercentChange, Dalneza.FrontEnd.ClientStation.ColorType.Status_NotUpdated_Background);
            this.textBoxPercentChange.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxPercentChange, "textBoxPercentChange");
            this.textBoxPercentChange.Name = "textBoxPercentChange";
            this.textBoxPercentChange.ReadOnly = true;
            this.textBoxPercentChange.TabStop = false;
            // 
            // panelInformation
            // 
            this.panelInformation.Controls.Add(this.textBoxPercentChange);
            this.panelInformation.Controls.Add(this.textBoxDayLowAsk);
            this.panelInformation.Controls.Add(this.textBoxDayHighBid);
            this.panelInformation.Controls.Add(this.labelDayHighBid);
            this.panelInformation.Controls.Add(this.labelDayLowAsk);
            this.panelInformation.Controls.Add(this.labelPercentChange);
            resources.ApplyResources(this.panelInformation, "panelInformation");
            this.panelInformation.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.Text;
            this.panelInformation.MinimumWidth = 400;
            this.panelInformation.Name = "panelInformation";
            this.panelInformation.CollapsedChanged += new System.EventHandler(this.panel_CollapsedChanged);
            // 
            // labelDayHighBid
            // 
            resources.ApplyResources(this.labelDayHighBid, "labelDayHighBid");
            this.labelDayHighBid.Name = "labelDayHighBid";
            // 
            // labelDayLowAsk
            // 
            resources.ApplyResources(this.labelDayLowAsk, "labelDayLowAsk");
            this.labelDayLowAsk.Name = "labelDayLowAsk";
            // 
            // labelPercentChange
            // 
            resources.ApplyResources(this.labelPercentChange, "labelPercentChange");
            this.labelPercentChange.Name = "labelPercentChange";
            // 
            // panelMarketDepth
            // 
            this.panelMarketDepth.Controls.Add(this.marketDepth);
            resources.ApplyResources(this.panelMarketDepth, "panelMarketDepth");
            this.panelMarketDepth.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.Text;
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
            this.marketDepth.Columns = Dalneza.FrontEnd.ClientStation.Controls.MarketDepth.OrderColumns.Size;
            resources.ApplyResources(this.marketDepth, "marketDepth");
            this.marketDepth.Name = "marketDepth";
            this.marketDepth.RowHighlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(201)))), ((int)(((byte)(228)))), ((int)(((byte)(255)))));
            // 
            // ForexAdvancedTrade
            // 
            this.AllowDrop = true;
            this.colorProvider.SetBackColorType(this, Dalneza.FrontEnd.ClientStation.ColorType.Background);
            this.Controls.Add(this.panelInformation);
            this.Controls.Add(this.panelOrders);
            this.Controls.Add(this.panelMarketDepth);
            this.Controls.Add(this.panelTrading);
            this.Controls.Add(this.panelAccountInstrument);
            resources.ApplyResources(this, "$this");
            this.MinimumSize = new System.Drawing.Size(232, 45);
            this.Name = "ForexAdvancedTrade";
            this.ModuleResizable = false;
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ForexAdvancedTrade_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ForexAdvancedTrade_DragEnter);
            this.panelAccountInstrument.ResumeLayout(false);
            this.panelAccountInstrument.PerformLayout();
            this.panelTrading.ResumeLayout(false);
            this.panelTradeSummary.ResumeLayout(false);
            this.panelTradeSummary.PerformLayout();
            this.panelAddRelatedOrders.ResumeLayout(false);
            this.panelForwardInfo.ResumeLayout(false);
            this.panelForwardInfo.PerformLayout();
            this.panelAdvTradeControls.ResumeLayout(false);
            this.panelPriceAndButtonsOuter.ResumeLayout(false);
            this.panelPriceAndButtons.ResumeLayout(false);
            this.panelTradeButtons.ResumeLayout(false);
            this.panelMaxSlippage.ResumeLayout(false);
            this.panelPriceButtons.ResumeLayout(false);
            this.panelJoinButtons.ResumeLayout(false);
            this.panelAllocationKey.ResumeLayout(false);
            this.panelValueDate.ResumeLayout(false);
            this.panelOrders.ResumeLayout(false);
            this.panelOrderControls.ResumeLayout(false);
            this.panelOrderControls.PerformLayout();
            this.panelOrderAllocationKey.ResumeLayout(false);
            this.panelInformation.ResumeLayout(false);
            this.panelInformation.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderOrders)).EndInit();
            this.panelMarketDepth.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

    }
}
