using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    partial class OptionOrdersArea
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (OptionOrdersArea));
            this.panelOrders = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            this.panelOrderButton = new System.Windows.Forms.Panel();
            this.buttonPlaceOrder = new System.Windows.Forms.Button();
            this.marginPanel = new Dalneza.FrontEnd.ClientStation.Controls.MarginPanel();
            this.orderSummary = new Dalneza.FrontEnd.ClientStation.Modules.OrderSummary();
            this.panelOrderControls = new System.Windows.Forms.Panel();
            this.labelPriceDistance = new System.Windows.Forms.Label();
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
            this.priceUpDownPriceDistance = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.priceUpDownStopLimit = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.textBoxStopLimit = new System.Windows.Forms.TextBox();
            this.priceUpDownOrderPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.textBoxPrice = new System.Windows.Forms.TextBox();
            this.textBoxPriceDistance = new System.Windows.Forms.TextBox();
            this.panelOrderAllocationKey = new Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel();
            this.allocationKeySelectorOrders = new Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelector();
            this.labelAllocationKeyOrders = new System.Windows.Forms.Label();
            this.colorProvider = new Dalneza.FrontEnd.ClientStation.Controls.ColorProvider(this.components);
            this.buttonEnable = new System.Windows.Forms.Button();
            this.panelOrders.SuspendLayout();
            this.panelOrderButton.SuspendLayout();
            this.panelOrderControls.SuspendLayout();
            this.panelOrderAllocationKey.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelOrders
            // 
            this.panelOrders.Controls.Add(this.panelOrderButton);
            this.panelOrders.Controls.Add(this.marginPanel);
            this.panelOrders.Controls.Add(this.orderSummary);
            this.panelOrders.Controls.Add(this.panelOrderControls);
            this.panelOrders.Controls.Add(this.panelOrderAllocationKey);
            resources.ApplyResources(this.panelOrders, "panelOrders");
            this.panelOrders.MinimumWidth = 400;
            this.panelOrders.Name = "panelOrders";
            this.panelOrders.CollapsedChanged += new System.EventHandler(this.PanelOrdersCollapsedChanged);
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
            this.buttonPlaceOrder.Click += new System.EventHandler(this.ButtonPlaceOrderClick);
            // 
            // marginPanel
            // 
            resources.ApplyResources(this.marginPanel, "marginPanel");
            this.marginPanel.Name = "marginPanel";
            this.marginPanel.SizeChanged += new System.EventHandler(this.MarginPanelSizeChanged);
            // 
            // orderSummary
            // 
            resources.ApplyResources(this.orderSummary, "orderSummary");
            this.orderSummary.Name = "orderSummary";
            this.orderSummary.SummaryBackColor = Dalneza.FrontEnd.ClientStation.ClientStation.Resources.GetColor(Dalneza.FrontEnd.ClientStation.ColorType.BackgroundPanel);
            this.orderSummary.CollapsedChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.CollapsedEventArgs>(this.PanelOrderSummaryCollapsedChanged);
            this.orderSummary.SizeChanged += new System.EventHandler(this.OrderSummarySizeChanged);
            // 
            // panelOrderControls
            // 
            this.panelOrderControls.Controls.Add(this.labelPriceDistance);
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
            this.panelOrderControls.Controls.Add(this.priceUpDownPriceDistance);
            this.panelOrderControls.Controls.Add(this.priceUpDownStopLimit);
            this.panelOrderControls.Controls.Add(this.textBoxStopLimit);
            this.panelOrderControls.Controls.Add(this.priceUpDownOrderPrice);
            this.panelOrderControls.Controls.Add(this.textBoxPrice);
            this.panelOrderControls.Controls.Add(this.textBoxPriceDistance);
            resources.ApplyResources(this.panelOrderControls, "panelOrderControls");
            this.panelOrderControls.Name = "panelOrderControls";
            // 
            // labelPriceDistance
            // 
            resources.ApplyResources(this.labelPriceDistance, "labelPriceDistance");
            this.labelPriceDistance.Name = "labelPriceDistance";
            // 
            // linkIndicatorOrderPrices
            // 
            resources.ApplyResources(this.linkIndicatorOrderPrices, "linkIndicatorOrderPrices");
            this.linkIndicatorOrderPrices.Name = "linkIndicatorOrderPrices";
            this.linkIndicatorOrderPrices.Click += new System.EventHandler(this.LinkIndicatorOrderPricesClick);
            // 
            // labelTrailingStep
            // 
            resources.ApplyResources(this.labelTrailingStep, "labelTrailingStep");
            this.labelTrailingStep.Name = "labelTrailingStep";
            // 
            // priceUpDownTrailingStep
            // 
            resources.ApplyResources(this.priceUpDownTrailingStep, "priceUpDownTrailingStep");
            this.priceUpDownTrailingStep.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Distance;
            this.priceUpDownTrailingStep.Name = "priceUpDownTrailingStep";
            this.priceUpDownTrailingStep.UseRounding = false;
            this.priceUpDownTrailingStep.PriceSelected += new System.EventHandler(this.PriceUpDownTrailingStepPriceSelected);
            // 
            // orderTypeSelector
            // 
            this.orderTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.orderTypeSelector.InstrumentType = Dalneza.Mits2.Communication.InstrumentTypes.EquityOption;
            resources.ApplyResources(this.orderTypeSelector, "orderTypeSelector");
            this.orderTypeSelector.Name = "orderTypeSelector";
            this.orderTypeSelector.SelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.SelectorEventArgs>(this.OrderTypeSelectorSelectionChanged);
            // 
            // buySellSelector
            // 
            resources.ApplyResources(this.buySellSelector, "buySellSelector");
            this.buySellSelector.Name = "buySellSelector";
            this.buySellSelector.SelectionChanged += new System.EventHandler(this.BuySellSelectorSelectionChanged);
            // 
            // orderDurationSelector
            // 
            this.orderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.orderDurationSelector.DurationSetByUser = false;
            resources.ApplyResources(this.orderDurationSelector, "orderDurationSelector");
            this.orderDurationSelector.Name = "orderDurationSelector";
            this.orderDurationSelector.SelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.SelectorEventArgs>(this.OrderDurationSelectorSelectionChanged);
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
            this.amountOrder.Increment = 1D;
            this.amountOrder.Name = "amountOrder";
            this.amountOrder.AmountSelected += new System.EventHandler(this.AmountOrderAmountSelected);
            // 
            // labelStopLimit
            // 
            resources.ApplyResources(this.labelStopLimit, "labelStopLimit");
            this.labelStopLimit.Name = "labelStopLimit";
            // 
            // priceUpDownPriceDistance
            // 
            resources.ApplyResources(this.priceUpDownPriceDistance, "priceUpDownPriceDistance");
            this.priceUpDownPriceDistance.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Distance;
            this.priceUpDownPriceDistance.Name = "priceUpDownPriceDistance";
            this.priceUpDownPriceDistance.UseRounding = false;
            this.priceUpDownPriceDistance.PriceSelected += new System.EventHandler(this.PriceUpDownPriceDistancePriceSelected);
            // 
            // priceUpDownStopLimit
            // 
            resources.ApplyResources(this.priceUpDownStopLimit, "priceUpDownStopLimit");
            this.priceUpDownStopLimit.Name = "priceUpDownStopLimit";
            this.priceUpDownStopLimit.UseRounding = false;
            this.priceUpDownStopLimit.PriceSelected += new System.EventHandler(this.PriceUpDownStopLimitPriceSelected);
            // 
            // textBoxStopLimit
            // 
            this.textBoxStopLimit.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxStopLimit, Dalneza.FrontEnd.ClientStation.ColorType.TextBoxBackgroundReadOnly);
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
            this.priceUpDownOrderPrice.PriceSelected += new System.EventHandler(this.PriceUpDownOrderPricePriceSelected);
            // 
            // textBoxPrice
            // 
            this.textBoxPrice.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxPrice, Dalneza.FrontEnd.ClientStation.ColorType.TextBoxBackgroundReadOnly);
            this.textBoxPrice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxPrice, "textBoxPrice");
            this.textBoxPrice.Name = "textBoxPrice";
            this.textBoxPrice.ReadOnly = true;
            this.textBoxPrice.TabStop = false;
            // 
            // textBoxPriceDistance
            // 
            this.textBoxPriceDistance.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxPriceDistance, Dalneza.FrontEnd.ClientStation.ColorType.TextBoxBackgroundReadOnly);
            this.textBoxPriceDistance.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxPriceDistance, "textBoxPriceDistance");
            this.textBoxPriceDistance.Name = "textBoxPriceDistance";
            this.textBoxPriceDistance.ReadOnly = true;
            this.textBoxPriceDistance.TabStop = false;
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
            this.allocationKeySelectorOrders.MinimumSize = new System.Drawing.Size(173, 0);
            this.allocationKeySelectorOrders.CheckBoxAutoAnchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.allocationKeySelectorOrders.CheckboxAutoLocation = new System.Drawing.Point(212, -1);
            this.allocationKeySelectorOrders.CheckboxAutoWithd = 105;
            this.allocationKeySelectorOrders.CheckBoxPositionBuildUpAnchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.allocationKeySelectorOrders.CheckboxPositionBuildupLocation = new System.Drawing.Point(0, 20);
            this.allocationKeySelectorOrders.CheckboxPositionBuildupTooltip = "";
            this.allocationKeySelectorOrders.CheckboxPositionBuildupVisible = false;
            this.allocationKeySelectorOrders.CheckboxPositionBuildupWidth = 146;
            this.allocationKeySelectorOrders.ComboBoxAnchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this.allocationKeySelectorOrders.ComboBoxWidth = 170;
            this.allocationKeySelectorOrders.Name = "allocationKeySelectorOrders";
            this.allocationKeySelectorOrders.PreviewButtonLocation = new System.Drawing.Point(172, -1);
            this.allocationKeySelectorOrders.PreviewButtonShowArrow = false;
            this.allocationKeySelectorOrders.ViewMode = Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelectorViewMode.Full;
            this.allocationKeySelectorOrders.PositionBuildUpCheckChanged += new System.EventHandler(this.AllocationKeySelectorPositionBuildUpCheckChanged);
            this.allocationKeySelectorOrders.AutoCheckChanged += new System.EventHandler(this.AllocationKeySelectorAutoCheckChanged);
            this.allocationKeySelectorOrders.AllocationKeySelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.AllocationKeyChangedEventArgs>(this.AllocationKeySelectorOrdersAllocationKeySelectionChanged);
            this.allocationKeySelectorOrders.PreviewItemClicked += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.PreviewItemClieckedEventArgs>(this.AllocationKeySelectorPreviewItemClicked);
            // 
            // labelAllocationKeyOrders
            // 
            resources.ApplyResources(this.labelAllocationKeyOrders, "labelAllocationKeyOrders");
            this.labelAllocationKeyOrders.Name = "labelAllocationKeyOrders";
            // 
            // buttonEnable
            // 
            resources.ApplyResources(this.buttonEnable, "buttonEnable");
            this.buttonEnable.Name = "buttonEnable";
            this.buttonEnable.Click += new System.EventHandler(this.buttonEnable_Click);
            // 
            // OptionOrdersArea
            // 
            this.Controls.Add(this.panelOrders);
            this.MinimumSize = new System.Drawing.Size(400, 0);
            this.Name = "OptionOrdersArea";
            resources.ApplyResources(this, "$this");
            this.panelOrders.ResumeLayout(false);
            this.panelOrders.PerformLayout();
            this.panelOrderButton.ResumeLayout(false);
            this.panelOrderControls.ResumeLayout(false);
            this.panelOrderControls.PerformLayout();
            this.panelOrderAllocationKey.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        public int MinimumWidth
        {
            get { return panelOrders.MinimumWidth; }
        }

        private bool IsAllocationVisible 
        {
            get 
            { 
                return _viewModel.IsAllocationVisible; 
            }
        }

        private bool IsTradeLogicPropertyChangeAllowed
        {
            get { return _viewModel.IsTradeLogicPropertyChangeAllowed; }
        }

        public System.Drawing.Color SummaryBackColor
        {
            get { return orderSummary.SummaryBackColor; }
            set { orderSummary.SummaryBackColor = value; }
        }

        public System.Windows.Forms.ToolTip ToolTipProvider
        {
            get { return _moduleToolTip; }
            set
            {
                _moduleToolTip = value;
                SetControlToolTipProviders(_moduleToolTip);
            }
        }

        private void SetControlToolTipProviders(System.Windows.Forms.ToolTip tooltip)
        {
            buySellSelector.ToolTipProvider = tooltip;
            orderTypeSelector.ToolTipProvider = tooltip;
            orderDurationSelector.ToolTipProvider = tooltip;
            marginPanel.ToolTipProvider = tooltip;
        }

        private void UpdateOrderTypeSelector()
        {
            orderTypeSelector.BeginUpdate();
            orderTypeSelector.SupportedOrderTypes = _viewModel.SupportedOrderTypes;
            orderTypeSelector.OrderType = _viewModel.OrderType;
            orderTypeSelector.EndUpdate();
        }

        private void UpdateDurationTypeSelector()
        {
            _viewModel.InitializeDurationSelector(orderDurationSelector);
        }

        private void UpdateOrderPriceControls()
        {
            bool isTrailingStopOrder = TradeHelper.IsTrailingStopOrder(_viewModel.OrderType);
            priceUpDownPriceDistance.Enabled = isTrailingStopOrder;
            priceUpDownTrailingStep.Enabled = isTrailingStopOrder;

            priceUpDownOrderPrice.Enabled = _viewModel.OrderType != OrderType.Market && !_waitingForData;

            bool isTextMode = isTrailingStopOrder && _viewModel.TrailingStopMode == TrailingStopMode.OrderPrice;
            bool stopLimitOrder = _viewModel.OrderType == OrderType.StopLimit;
            bool isStopLimitSupported = _viewModel.IsSupportedOrderType(OrderType.StopLimit); 
            textBoxPrice.Visible = isTextMode;
            priceUpDownOrderPrice.Visible = !isTextMode;
            isTextMode = isTrailingStopOrder && _viewModel.TrailingStopMode == TrailingStopMode.PriceDistance;
            textBoxStopLimit.Visible = false;
            textBoxPriceDistance.Visible = isTextMode;
            priceUpDownPriceDistance.Visible = !isTextMode;

            labelPriceDistance.Visible = true;

            if (isStopLimitSupported && stopLimitOrder)
            {
                priceUpDownStopLimit.Visible = true;
                labelStopLimit.Visible = true;
                textBoxPriceDistance.Visible = false;
                priceUpDownPriceDistance.Visible = false;
                labelPriceDistance.Visible = false;
            }
            else
            {
                priceUpDownStopLimit.Visible = false;
                labelStopLimit.Visible = false;
            }

            linkIndicatorOrderPrices.State = _viewModel.TrailingStopMode != TrailingStopMode.None ? LinkIndicatorState.Connect : LinkIndicatorState.Disconnect;
            linkIndicatorOrderPrices.Enabled = isTrailingStopOrder;
        }

        public void EnableControls(bool enable)
        {
            _waitingForData = !enable;

            buttonPlaceOrder.Enabled = enable;

            linkIndicatorOrderPrices.Enabled = enable;
            priceUpDownOrderPrice.Enabled = enable;
            priceUpDownPriceDistance.Enabled = enable;
            priceUpDownStopLimit.Enabled = enable;
            priceUpDownTrailingStep.Enabled = enable;

            orderTypeSelector.Enabled = enable;
            buySellSelector.Enabled = enable;
            orderDurationSelector.Enabled = enable;
            amountOrder.Enabled = enable;

            allocationKeySelectorOrders.Enabled = enable;
            orderSummary.Enabled = enable;

            if (enable)
            {
                UpdateOrderPriceControls();
                buttonPlaceOrder.Enabled = _viewModel.CanPlaceOrder;
                priceUpDownStopLimit.Enabled = _viewModel.OrderType == OrderType.StopLimit || _viewModel.OrderType == OrderType.FastMarketStopLimit;
            }
        }

        public void UpdateAllocationPreviewMenu()
        {
            if (_viewModel != null)
            {
                bool canPreviewBuy = _viewModel.CanDirectTrade(BuySellType.Buy) || _viewModel.CanAdvancedOrderTrade(AdvancedTradeType.PTBuy) || _viewModel.CanAdvancedOrderTrade(AdvancedTradeType.OTLBuy);
                bool canPreviewSell = _viewModel.CanDirectTrade(BuySellType.Sell) || _viewModel.CanAdvancedOrderTrade(AdvancedTradeType.PTSell) || _viewModel.CanAdvancedOrderTrade(AdvancedTradeType.OTLSell);

                var flagsBuy = canPreviewBuy ? (byte)1 : (byte)0;
                var flagsSell = canPreviewSell ? (byte)2 : (byte)0;

                if (_allocationPreviewFlags != (flagsBuy | flagsSell))
                {
                    allocationKeySelectorOrders.SetPreviewButtonEnableState(canPreviewBuy || canPreviewSell);
                    allocationKeySelectorOrders.ClearPreviewItems();

                    _allocationPreviewFlags = (byte)(flagsBuy | flagsSell);

                    if (canPreviewBuy)
                        allocationKeySelectorOrders.AddPreviewItem(
                            1, ClientStation.Strings.AllocationKeySelectorPreviewItemBuy);
                    if (canPreviewSell)
                        allocationKeySelectorOrders.AddPreviewItem(
                            2, ClientStation.Strings.AllocationKeySelectorPreviewItemSell);
                }
                allocationKeySelectorOrders.SetPreviewButtonEnableState(_viewModel.CanPlaceOrder);
            }
        }

        public void ShowPanel(bool visible)
        {
            _viewModel.PanelOrdersVisible = visible;
        }

        public void RefreshData()
        {
            _orderSummaryViewModel.UpdateSummaries();
        }

        #region Clean up

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (_marginPanelViewModel != null)
                {
                    _marginPanelViewModel.Dispose();
                    _marginPanelViewModel = null;
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region UI Members

        private System.ComponentModel.IContainer components = null;
        private Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel panelOrders;
        private System.Windows.Forms.Button buttonPlaceOrder;
        private Dalneza.FrontEnd.ClientStation.Controls.OrderTypeSelector orderTypeSelector;
        private Dalneza.FrontEnd.ClientStation.Controls.BuySellSelector buySellSelector;
        private Dalneza.FrontEnd.ClientStation.Controls.AmountSelector amountOrder;
        private Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown priceUpDownOrderPrice;
        private Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector orderDurationSelector;
        private System.Windows.Forms.Label labelOrderType;
        private System.Windows.Forms.Label labelBuySell;
        private System.Windows.Forms.Label labelOrderDuration;
        private System.Windows.Forms.Label labelOrderPrice;
        private System.Windows.Forms.Label labelOrderAmount;
        private Dalneza.FrontEnd.ClientStation.Modules.OrderSummary orderSummary; 
        private Dalneza.FrontEnd.ClientStation.Controls.ColorProvider colorProvider;
        private System.Windows.Forms.TextBox textBoxPrice;
        private Dalneza.FrontEnd.ClientStation.Controls.LinkIndicator linkIndicatorOrderPrices;
        private System.Windows.Forms.Label labelTrailingStep;
        private Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown priceUpDownTrailingStep;
        private System.Windows.Forms.Label labelPriceDistance;
        private System.Windows.Forms.TextBox textBoxPriceDistance;
        private Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown priceUpDownPriceDistance;
        private Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown priceUpDownStopLimit;
        private System.Windows.Forms.TextBox textBoxStopLimit;
        private System.Windows.Forms.Label labelStopLimit;

        private Dalneza.FrontEnd.ClientStation.Controls.MarginPanel marginPanel;
        private Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel panelOrderAllocationKey;
        private Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelector allocationKeySelectorOrders;
        private System.Windows.Forms.Label labelAllocationKeyOrders;

        private System.Windows.Forms.Panel panelOrderControls;
        private System.Windows.Forms.ToolTip _moduleToolTip;
        private System.Windows.Forms.Panel panelOrderButton;
        private System.Windows.Forms.Button buttonEnable;

        #endregion

        private ContractOptionsTradeLogic _tradeLogic;
        private byte _allocationPreviewFlags = 0;
        private bool _waitingForData;
        private OptionOrdersAreaViewModel _viewModel;
        private OrderSummaryViewModel _orderSummaryViewModel;
        private MarginPanelModel _marginPanelModel;
        private Dalneza.FrontEnd.ClientStation.Controls.MarginPanelViewModel _marginPanelViewModel;
    }
}
