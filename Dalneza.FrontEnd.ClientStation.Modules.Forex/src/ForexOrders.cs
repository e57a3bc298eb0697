/*
 * Hosts the Forex order-entry form, where a primary order can be given linked take-profit and
 * stop-loss orders or a one-cancels-other order. The form builds its controls and registers them
 * with the base class. Each order leg's controls are handed to its own UI adapter, and a
 * controller created by CreateController drives the order state. Event handlers pass user choices
 * into Controller.Items, which holds the order state. When the trade logic raises DmaChanged, or
 * an instrument is selected, the form refreshes its own fields. A one-time sizing handler moves
 * every panel up or down, depending on how many clients and accounts ClientInformation holds.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using System.ComponentModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.Utils;
using Dalneza.FrontEnd.ClientStation.UI;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.InformationDetails;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Properties;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public class ForexOrders : OrdersFormBase, IOrderFormView
    {
        /// <summary>
        /// Fallback instrument symbol, looked up by InitializeNewOrders when the module has no
        /// usable instrument.
        /// </summary>
        private const string DefaultCross = "EURUSD";
        /// <summary>
        /// Compared by equality in IsSupportedInstrumentType, so a flag value that combines Forex
        /// with any other type is not accepted.
        /// </summary>
        private const InstrumentTypes CodeCompatibleInstrumentTypes = InstrumentTypes.Forex;

        /// <summary>
        /// Set only by InitializeNewOrders when the default cross replaces a missing or invalid
        /// instrument. GetControlToFocusOnCreation then puts focus on the instrument selector, so
        /// the user is led to choose a pair rather than trade the fallback.
        /// </summary>
        private bool _usingDefaultInstrument;

        /// <summary>
        /// Container that owns colorProvider; it is disposed in Dispose together with the
        /// components it holds.
        /// </summary>
        private IContainer components;
        private Panel panelAccountInstrument;
        private Label labelInstrument;
        private Panel panelOrder;
        private Label labelOrderType;
        private Label labelDuration;
        private Panel panelButtons;
        private Button buttonOK;
        private Button buttonCancel;
        private Label labelPrice;
        private Label labelAmount;
        private Label labelBuySell;
        private Panel panelRelatedOrdersSelection;
        private Panel panelRelatedRadio;
        private RadioButton radioButtonRelatedOrderNone;
        private RadioButton radioButtonRelatedOrdersIfDone;
        private RadioButton radioButtonRelatedOrdersOco;
        private Panel panelIfDoneOrders;
        private Panel panelOcoOrder;
        private CheckBox checkBoxTakeProfit;
        private CheckBox checkBoxStopLoss;
        private Label labelTakeProfit;
        private Label labelStopLoss;
        private ColorProvider colorProvider;
        private Label labelProfitOrderPrice;
        private Label labelProfitOrderAmount;
        private Label labelProfitOrderDuration;
        private Label labelProfitOrderType;
        private Label labelProfitOrderBuySell;
        private NumericUpDown numericUpDownProfitOrderExpProfit;
        private Label labelProfitOrderExpProfit;
        private Label labelStopLossOrderExpLoss;
        private NumericUpDown numericUpDownStopLossOrderExpLoss;
        private Label labelStopLossOrderPrice;
        private Label labelStopLossOrderAmount;
        private Label labelStopLossOrderDuration;
        private Label labelStopLossOrderType;
        private Label labelStopLossOrderBuySell;
        private Panel panelSummary;
        private TextBox textBoxOrderPositionSummary;
        private Label labelOco;
        private Label labelOcoOrderDuration;
        private Label labelOcoOrderType;
        private Label labelRelatedOrderSelection;
        private Label labelOcoOrderPrice;
        private Label labelOcoOrderAmount;
        private Label labelOcoOrderBuySell;
        private Panel panelNoTakeProfit;
        private Label labelNoTakeProfit;
        private Panel panelNoStopLoss;
        private Label labelNoStopLoss;
        private CollapsiblePanel panelInfo;
        private InformationDetailsControl infoDetails;
        private PriceUpDown priceUpDownOrderPrice;
        private PriceUpDown priceUpDownStopLossOrderPrice;
        private PriceUpDown priceUpDownProfitOrderPrice;
        private PriceUpDown priceUpDownOcoOrderPrice;
        private OrderDurationSelector ocoOrderDurationSelector;
        private OrderDurationSelector stopLossOrderDurationSelector;
        private OrderDurationSelector profitOrderDurationSelector;
        private OrderDurationSelector orderDurationSelector;
        private BuySellSelector buySellSelector;
        private BuySellSelector ocoOrderBuySellSelector;
        private BuySellSelector profitOrderBuySellSelector;
        private BuySellSelector stopLossOrderBuySellSelector;
        private OrderTypeSelector orderTypeSelector;
        private OrderTypeSelector profitOrderTypeSelector;
        private OrderTypeSelector stopLossOrderTypeSelector;
        private OrderTypeSelector ocoOrderTypeSelector;
        private PriceUpDown priceUpDownTrailingStopDiff;
        private Label labelTrailingStopDiff;
        private Label labelTralingStopStep;
        private PriceUpDown priceUpDownTrailingStopStep;
        private Label labelStopLossTrailingStep;
        private PriceUpDown priceUpDownStopLossTrailingStep;
        private Label labelStopLossTrailingDiff;
        private PriceUpDown priceUpDownStopLossTrailingDiff;
        private Label labelOcoTrailingStep;
        private PriceUpDown priceUpDownOcoTrailingStep;
        private Label labelOcoTrailingDiff;
        private PriceUpDown priceUpDownOcoTrailingDiff;
        private TextBox textBoxOrderPrice;
        private TextBox textBoxTrailingStopDiff;
        private LinkIndicator linkIndicatorOrderPrices;
        private LinkIndicator linkIndicatorStopLossOrderPrices;
        private TextBox textBoxStopLossTrailingDiff;
        private TextBox textBoxStopLossOrderPrice;
        private LinkIndicator linkIndicatorOcoOrderPrices;
        private TextBox textBoxOcoTrailingDiff;
        private TextBox textBoxOcoOrderPrice;
        private AmountSelector speedAmountOrder;
        private AmountSelector speedAmountOco;
        private AmountSelector speedAmountStopLoss;
        private AmountSelector speedAmountProfit;
        private Label labelStopLossOrderLimitPrice;
        private PriceUpDown priceUpDownStopLossStopLimitPrice;
        private Label labelOcoStopLimitPrice;
        private PriceUpDown priceUpDownOcoStopLimitPrice;
        private Label labelStopLimit;
        private PriceUpDown priceUpDownOrderLimitPrice;
        private ForexCrossSelector instrumentSelector;
        private ClientAccountSelector clientAccountSelector;
        private MinSizePanel panelAllocationKey;
        private AllocationKeySelector allocationKeySelector;
        private Label labelAllocationKey;
        private CheckBox checkBoxOco;
        private Panel panelNoOco;
        private Label labelNoOco;
        private Button buttonEnable;

        /// <summary>
        /// Production constructor that builds the default collaborators from
        /// ClientStation.Services. The positions-and-orders cache is fetched from the same service
        /// both for the trade logic and for the base class. The trade logic gets a null
        /// ISynchronizeInvoke.
        /// </summary>
        public ForexOrders()
            : this(new ForexOrderTradeLogic(ClientStation.Services, ClientStation.Services.GetService<IPositionsAndOrdersCache>(), (ISynchronizeInvoke)null),
                   new PositionCacheHelper(),
                   ClientStation.Log,
                   new NetOrdersAlerter(ClientStation.Services, true),
                   ClientStation.Services.GetService<IPositionsAndOrdersCache>(),
                   ClientStation.Services.GetService<IClientInformation>())
        {
        }

        /// <summary>
        /// For unit tests
        /// </summary>
        /// <param name="orderTradeLogic"></param>
        /// <param name="positionCacheHelper"></param>
        /// <param name="log"></param>
        /// <param name="netOrdersAlerter"></param>
        /// <param name="positionsAndOrderCache"></param>
        /// <param name="clientInformation"></param>
        public ForexOrders(IOrderTradeLogic orderTradeLogic,
                           IPositionCacheHelper positionCacheHelper,
                           ILog log,
                           INetOrdersAlerter netOrdersAlerter,
                           IPositionsAndOrdersCache positionsAndOrderCache,
                           IClientInformation clientInformation)
            : base(InstrumentTypes.Forex, orderTradeLogic, positionCacheHelper, log, netOrdersAlerter, positionsAndOrderCache, clientInformation, new UIHelperNonStaticWrapper(), 
                  new TradeSummaryBuilder(positionCacheHelper, orderTradeLogic), new OrdersFormBaseUIAdapters(orderTradeLogic))
        {
            // Makes this form the view that the adapters call back into. This happens before the
            // controls exist, so no Setup*UIControls registration takes place yet.
            OrdersFormBaseUIAdapters.SetUIDelegation(this);

            InitializeComponent();
            // DmaChanged is only hooked when the trade logic is the concrete Forex type, so other
            // IOrderTradeLogic implementations skip it. Dispose checks the same type before it
            // unhooks.
            if (OrderTradeLogic is ForexOrderTradeLogic)
            {
                ((ForexOrderTradeLogic)OrderTradeLogic).DmaChanged += items_DmaChanged;
            }

            // Applied after InitializeComponent, so the designer's layout values are scaled
            // against a 6x13 font base.
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

            // Hands the shared controls to the base class; two of the slots get null because this
            // form has no control for them.
            RegisterGeneralControls(clientAccountSelector, allocationKeySelector, instrumentSelector,
                                    buttonOK, buttonEnable, buttonCancel, panelInfo, infoDetails, null, null, labelAmount);
            // The order of these arguments must match the base method's parameters: check boxes,
            // then radio buttons, the title labels, the "no order" labels, and the amount labels.
            RegisterRelatedOrderControls(checkBoxStopLoss, checkBoxTakeProfit, checkBoxOco,
                                         radioButtonRelatedOrderNone, radioButtonRelatedOrdersIfDone,
                                         radioButtonRelatedOrdersOco,
                                         labelTakeProfit, labelStopLoss, labelOco,
                                         labelNoTakeProfit, labelNoStopLoss, labelNoOco,
                                         labelProfitOrderAmount, labelStopLossOrderAmount, labelOcoOrderAmount);
            // These seven panels are also the first seven entries that SetPanelVisibilities hands
            // to UpdatePanelUIState.
            RegisterPanelControls(panelSummary, panelAccountInstrument, panelAllocationKey, panelOrder,
                                  panelRelatedOrdersSelection, panelIfDoneOrders, panelOcoOrder);

            ModuleSetToolTip(linkIndicatorOrderPrices, ClientStation.Strings.ToolTipTrailingStopLinkIndicator);
            ModuleSetToolTip(linkIndicatorStopLossOrderPrices, ClientStation.Strings.ToolTipTrailingStopLinkIndicator);
            ModuleSetToolTip(linkIndicatorOcoOrderPrices, ClientStation.Strings.ToolTipTrailingStopLinkIndicator);
        }


        protected internal bool SenseOpenOrderPrimaryPopulateAll { get; set; }
        protected internal bool SenseStopLossAccessToAmount { get; set; }
        protected internal bool SenseOpenOrderOcoPopulateAll { get; set; }


        /// <summary>
        /// Unhooking DmaChanged removes the trade logic's reference to this form, so a trade logic
        /// that outlives the form no longer calls UpdateUI on a disposed control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (OrderTradeLogic is ForexOrderTradeLogic)
                {
                    ((ForexOrderTradeLogic)OrderTradeLogic).DmaChanged -= items_DmaChanged;
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }



        /// <summary>
        /// The controller gets this form twice, as its first and its sixth argument, together with
        /// the same adapters object that the constructor delegated to this form.
        /// </summary>
        protected override IOrdersFormBaseController CreateController()
        {
            ForexOrdersController ctrl = new ForexOrdersController(this, NetOrdersAlerter, OrderTradeLogic,
                Shell, Host, this, OrdersFormBaseUIAdapters);
            return ctrl;
        }

        /// <summary>
        /// All four amount selectors get the new instrument, but only the primary one keeps its
        /// enabled state. The take-profit, stop-loss and OCO amounts are disabled until something
        /// else turns them back on. The info fields are then rebuilt for the new instrument.
        /// </summary>
        protected override void OrdersControllerInstrumentSelected(object sender, EventArgs<InstrumentData> e)
        {
            speedAmountOrder.Instrument = e.Value;
            speedAmountOco.Instrument = e.Value;
            speedAmountProfit.Instrument = e.Value;
            speedAmountStopLoss.Instrument = e.Value;

            speedAmountProfit.Enabled = false;
            speedAmountStopLoss.Enabled = false;
            speedAmountOco.Enabled = false;

            InitializeInfoFields();
        }

        #region ModuleHost

        protected override void ModuleInitialize()
        {
            // CancelButton is only set when the module is hosted in a form, so Escape on the host
            // form activates buttonCancel.
            if (ParentForm != null)
            {
                ParentForm.CancelButton = buttonCancel;
            }

            // The controller is created before the selectors are initialized, so the handlers they
            // raise find Controller in place.
            InitializeControler();

            // Attach to clientAccountSelector
            clientAccountSelector.ManualSizingRequired += clientAccountSelector_ManualSizingRequired;
            // ManualSizingRequired is hooked before Initialize runs, so a sizing request raised by
            // it reaches the handler.
            clientAccountSelector.Initialize(ClientInformation,
                                             SupportedInstrumentTypes,
                                             ModuleProperties.AccountId, -1, -3);
            allocationKeySelector.ClientInformation = ClientInformation;
            instrumentSelector.Initialize(Shell,
                                          null,
                                          Shell.Instruments,
                                          ForexOptionStrategyTypes.None,
                                          Shell.EditMode);
            // BeginInitialization runs after the account and instrument selectors are ready. The
            // four buy/sell label and selector pairs are set up last.
            BeginInitialization();
            UIHelper.SetupBuySell(labelBuySell, buySellSelector);
            UIHelper.SetupBuySell(labelOcoOrderBuySell, ocoOrderBuySellSelector);
            UIHelper.SetupBuySell(labelProfitOrderBuySell, profitOrderBuySellSelector);
            UIHelper.SetupBuySell(labelStopLossOrderBuySell, stopLossOrderBuySellSelector);
        }

        /// <summary>
        /// Resizes the header once. With several clients it adds a row for the client selector;
        /// with one client and at most one unshared account it removes the account row. Example: a
        /// selector 24 high on a form 400 high gives a preferred height of 424 in client mode, or
        /// 376 in standalone mode.
        /// </summary>
        private void clientAccountSelector_ManualSizingRequired(object sender, EventArgs e)
        {
            // This should only happen once.
            clientAccountSelector.ManualSizingRequired -= clientAccountSelector_ManualSizingRequired;

            var clientInformation = ClientInformation;

            if (clientInformation == null)
            {
                // With no client information the handler still stays detached, so the layout keeps
                // its designer sizes for the life of the form.
                return;
            }

            // The account label is matched to the instrument label plus 2 pixels, and the selector
            // fills the rest of the row. Example: a label 60 wide whose right edge is at 63,
            // inside a maximum width of 300, gives 62 and 237.
            clientAccountSelector.SetLabelWidth(labelInstrument.Width + 2);
            clientAccountSelector.SetSelectorWidth(clientAccountSelector.MaximumSize.Width - labelInstrument.Bounds.Right);

            // More than one client: the selector doubles its own height, and every panel below it
            // moves down by the old height.
            if (clientInformation.Clients != null && clientInformation.Clients.Count > 1)
            {
                // client account mode
                int shiftVerticalSize = clientAccountSelector.Height;

                panelAccountInstrument.Height += shiftVerticalSize;
                clientAccountSelector.Height += shiftVerticalSize;

                labelInstrument.Top += shiftVerticalSize;
                instrumentSelector.Top += shiftVerticalSize;

                panelAllocationKey.Top += shiftVerticalSize;
                panelOrder.Top += shiftVerticalSize;

                panelRelatedOrdersSelection.Top += shiftVerticalSize;
                panelIfDoneOrders.Top += shiftVerticalSize;
                panelOcoOrder.Top += shiftVerticalSize;

                panelButtons.Top += shiftVerticalSize;
                panelInfo.Top += shiftVerticalSize;

                ModulePreferredSize = new ModuleSize(Width, Height + shiftVerticalSize);
            }
            else if (clientInformation.Accounts != null && clientInformation.Clients != null
                     && clientInformation.Accounts.Count <= 1 && clientInformation.Clients.Count <= 1
                     && !clientInformation.Accounts.Any(account => account.IsSharedAccount))
            {
                // standalone mode                       
                int shiftVerticalSize = clientAccountSelector.Height;

                panelAccountInstrument.Height -= shiftVerticalSize;

                labelInstrument.Top -= shiftVerticalSize;
                instrumentSelector.Top -= shiftVerticalSize;

                // The instrument row moves up into the space of the account selector, which is put
                // behind it instead of being hidden.
                clientAccountSelector.SendToBack();

                panelAllocationKey.Top -= shiftVerticalSize;
                panelOrder.Top -= shiftVerticalSize;

                panelRelatedOrdersSelection.Top -= shiftVerticalSize;
                panelIfDoneOrders.Top -= shiftVerticalSize;
                panelOcoOrder.Top -= shiftVerticalSize;

                panelButtons.Top -= shiftVerticalSize;
                panelInfo.Top -= shiftVerticalSize;

                ModulePreferredSize = new ModuleSize(Width, Height - shiftVerticalSize);
            }
        }

        /// <summary>
        /// Repairs the instrument only when no ErrorMessage parameter was passed. A null or invalid
        /// instrument becomes the default cross. An instrument that cannot be traded, or whose type
        /// is not supported, is looked up again by symbol as a tradable Forex base instrument. The
        /// base class then builds the orders from the result.
        /// </summary>
        protected override void InitializeNewOrders()
        {
            if (string.IsNullOrEmpty(Parameters["ErrorMessage"]))
            {
                if (ModuleProperties.Instrument == null || !ModuleProperties.Instrument.IsValid)
                {
                    ModuleProperties.Instrument = Shell.Instruments.GetInstrument(DefaultCross,
                                                                                  InstrumentTypes.Forex,
                                                                                  (InstrumentOptions.ExchangeTradable |
                                                                                   InstrumentOptions.IsBase));
                    _usingDefaultInstrument = true;
                }
                else if (!ModuleProperties.Instrument.IsTradable || ((ModuleProperties.Instrument.Type & SupportedInstrumentTypes) == 0))
                {
                    ModuleProperties.Instrument = Shell.Instruments.GetInstrument(ModuleProperties.Instrument.Symbol,
                                                                                  InstrumentTypes.Forex,
                                                                                  (InstrumentOptions.ExchangeTradable |
                                                                                   InstrumentOptions.IsBase));
                }
            }
            base.InitializeNewOrders();
        }

        protected override void DoSelectAllocationKey(AllocationKeyInfo allocationKeyInfo)
        {
            allocationKeySelector.SelectedAllocationKey = allocationKeyInfo;
        }

        /// <summary>
        /// The two arrays are matched by index, so a panel added to one needs a flag at the same
        /// position in the other. The button and info panels are always given true.
        /// </summary>
        protected override void SetPanelVisibilities(bool showSummary, bool showAccountInstrument, bool showAllocationKey, bool showOrder,
                                                     bool showRelatedOrdersSelection, bool showIfDoneOrders, bool showOcoOrder)
        {
            var panels = new Panel[] {panelSummary, panelAccountInstrument, panelAllocationKey, panelOrder,
                                panelRelatedOrdersSelection, panelIfDoneOrders, panelOcoOrder, panelButtons, panelInfo};
            var result = new[] { showSummary, showAccountInstrument, showAllocationKey, showOrder,
                                 showRelatedOrdersSelection, showIfDoneOrders, showOcoOrder, true, true };

            UpdatePanelUIState(panels, result);
        }

        protected override bool IsSupportedInstrumentType(InstrumentTypes instrumentType)
        {
            return (instrumentType == CodeCompatibleInstrumentTypes);
        }

        /// <summary>
        /// The base setup runs first, and then the last-traded and cost rows are hidden. SetBidAsk
        /// may show the cost row again later.
        /// </summary>
        protected override void DoSetupInfoFields()
        {
            base.DoSetupInfoFields();

            infoDetails.SetVisibility("LastTraded", false);
            infoDetails.SetVisibility("CostIfFilled", false);
        }

        /// <summary>
        /// After each base bid/ask update, the cost row is shown only while a primary adapter
        /// exists and its order cost is above zero. Zero or a negative cost keeps it hidden.
        /// </summary>
        protected override void SetBidAsk()
        {
            base.SetBidAsk();

            IOpenOrderItemUIAdapter primaryUIAdapter = OrdersFormBaseUIAdapters.OrderPrimaryUIAdapter;
            infoDetails.SetVisibility("CostIfFilled", (primaryUIAdapter != null && primaryUIAdapter.OpenOrderItem.Cost > 0));
        }

        /// <summary>
        /// The read-only summary box is refilled with the text of the base builder each time the
        /// trade summary changes.
        /// </summary>
        protected override void UpdateTradeSummary()
        {
            textBoxOrderPositionSummary.Text = BuildTradeSummary();
        }

        /// <summary>
        /// Picks the first field the user should fill. The instrument comes first when it is
        /// missing, invalid or the fallback. The price comes next when a valid amount above zero
        /// was passed in. Otherwise the amount gets focus.
        /// </summary>
        protected override Control GetControlToFocusOnCreation()
        {
            if (instrumentSelector.SelectedInstrumentData == null || !instrumentSelector.SelectedInstrumentData.IsValid || _usingDefaultInstrument)
            {
                return instrumentSelector;
            }
            if (Parameters.IsAmountValid && Parameters.Amount > 0)
            {
                return priceUpDownOrderPrice;
            }
            return speedAmountOrder;

        }

        #endregion ModuleHost

        #region Event Handlers

        /// <summary>
        /// The selected instrument goes to the base class as it stands, with no check for Forex
        /// here.
        /// </summary>
        protected internal void InstrumentSelectorInstrumentSelected(object sender, EventArgs e)
        {
            SelectInstrument(instrumentSelector.SelectedInstrumentData);
        }

        /// <summary>
        /// Unknown selections leave the price field as it was. Market orders disable the price, and
        /// every other type enables it.
        /// </summary>
        private void OrderTypeSelectorSelectionChanged(object sender, SelectorEventArgs e)
        {
            if (orderTypeSelector.OrderType != OrderType.Unknown)
            {
                var orderType = orderTypeSelector.OrderType;
                priceUpDownOrderPrice.Enabled = orderType != OrderType.Market;
            }
        }

        /// <summary>
        /// Ignored until the controller has items. The trade logic's allocated accounts are
        /// replaced by every non-group account the selector offers.
        /// </summary>
        private void AccountSelectorAccountSelected(object sender, EventArgs e)
        {
            if (Controller.Items != null)
            {
                SetAccount(clientAccountSelector.SelectedAccountId);

                if (Controller.Items.TradeLogic != null)
                {
                    Controller.Items.TradeLogic.AllocatedAccounts = clientAccountSelector.Accounts
                                                                    .Where(acc => !acc.IsGroup)
                                                                    .ToList();
                }
            }
        }

        /// <summary>
        /// Choosing the "create" entry opens the allocation-key editor, but the current key is
        /// still written to the items below.
        /// </summary>
        private void AllocationKeySelectorAllocationKeySelectionChanged(object sender, AllocationKeyChangedEventArgs e)
        {
            ShellHideMessage(false);
            if (e.IsCreateItemSelected)
            {
                Shell.LaunchModule("TradeAllocation.AllocationKeyEditor.Display",
                                   null,
                                   LaunchState.ForceFocus,
                                   ModuleStatistics);
            }
            if (Controller.Items != null && Controller.Items.TradeLogic != null)
            {
                var aIp = allocationKeySelector.SelectedAllocationKey;
                // For an existing order that already has a positive allocation key id, the stored
                // key replaces the selector's choice.
                if ((Parameters.IsOrderIdValid && (Controller.Items.AllocationKeyId > 0)))
                {
                    aIp = GetAllocationKey(Controller.Items.AllocationKeyId, true);
                }
                Controller.Items.AllocationKey = aIp;
            }

        }

        private void AllocationKeySelectorAutoCheckChanged(object sender, EventArgs e)
        {
            if (Controller.Items != null)
            {
                Controller.Items.AutoAllocationKeySelectionEnabled = allocationKeySelector.AutoChecked;
            }

        }

        /// <summary>
        /// Opens the allocation preview for the current primary order; it does nothing until the
        /// items and the primary order exist.
        /// </summary>
        protected internal void AllocationKeySelectorPreviewItemClicked(object sender, PreviewItemClieckedEventArgs e)
        {
            if (Controller.Items == null || Controller.Items.OrderPrimary == null)
            {
                return;
            }

            // A null account becomes an empty string. The price is the dealer ask when the trade
            // logic's side is Buy and the dealer bid otherwise, while BuySell itself is copied
            // from the primary order.
            ModuleParameters parameters = new ModuleParameters
            {
                Account = Controller.Items.Account ?? String.Empty,
                Amount = Controller.Items.OrderPrimary.Amount,
                BuySell = Controller.Items.OrderPrimary.BuySell,
                OrderPrice = Controller.Items.TradeLogic.BuySell == BuySellType.Buy
                            ? Controller.Items.TradeLogic.DealerAskPrice : Controller.Items.TradeLogic.DealerBidPrice,
                Cost = Controller.Items.OrderPrimary.Cost
            };
            parameters.AllocationParameters.AllocationKeyId = Controller.Items.AllocationKeyId;
            parameters.AllocationParameters.PositionBuildUp = Controller.Items.PositionBuildUp;
            parameters.Instruments.Add(Controller.Items.Instrument);

            Shell.LaunchModule("TradeAllocation.Preview.Display", parameters, LaunchState.ForceFocus, ModuleStatistics);
        }

        #endregion Event Handlers

        #region IOrderFormView

        /// <summary>
        /// The primary leg is the only one that registers the instrument and account selectors. It
        /// also takes the trailing-stop, link-indicator and stop-limit controls. The base
        /// registration runs first.
        /// </summary>
        public override void SetupPrimaryUIControls(IOpenOrderItemUIAdapter adapter)
        {
            base.SetupPrimaryUIControls(adapter);
            adapter.RegisterInstrumentSelectorControl(instrumentSelector);
            adapter.RegisterAccountSelectorControl(clientAccountSelector.AccountSelector);
            adapter.RegisterSpeedAmountControl(speedAmountOrder);
            adapter.RegisterPriceControl(priceUpDownOrderPrice, textBoxOrderPrice);
            adapter.RegisterBuySellSelector(buySellSelector);
            adapter.RegisterOrderTypeSelector(orderTypeSelector);
            adapter.RegisterDurationControl(orderDurationSelector);
            adapter.RegisterTrailingStopDiffControl(priceUpDownTrailingStopDiff, textBoxTrailingStopDiff);
            adapter.RegisterTrailingStopStepControl(priceUpDownTrailingStopStep);
            adapter.RegisterOrderPriceLinkIndicator(linkIndicatorOrderPrices);
            adapter.RegisterLimitPriceControl(priceUpDownOrderLimitPrice, null, labelStopLimit);
        }

        /// <summary>
        /// The take-profit leg registers no trailing-stop, link-indicator, stop-limit or read-only
        /// price box. It does register an expected-profit spinner, which the primary leg lacks.
        /// </summary>
        public override void SetupProfitUIControls(IOpenOrderItemUIAdapter adapter)
        {
            base.SetupProfitUIControls(adapter);
            adapter.RegisterSpeedAmountControl(speedAmountProfit);
            adapter.RegisterPriceControl(priceUpDownProfitOrderPrice);
            adapter.RegisterBuySellSelector(profitOrderBuySellSelector);
            adapter.RegisterOrderTypeSelector(profitOrderTypeSelector);
            adapter.RegisterDurationControl(profitOrderDurationSelector);
            adapter.RegisterProfitLossControl(numericUpDownProfitOrderExpProfit);
        }

        /// <summary>
        /// The stop-loss leg registers the full trailing-stop and stop-limit set plus its
        /// expected-loss spinner.
        /// </summary>
        public override void SetupLossUIControls(IOpenOrderItemUIAdapter adapter)
        {
            base.SetupLossUIControls(adapter);
            adapter.RegisterSpeedAmountControl(speedAmountStopLoss);
            adapter.RegisterPriceControl(priceUpDownStopLossOrderPrice, textBoxStopLossOrderPrice);
            adapter.RegisterBuySellSelector(stopLossOrderBuySellSelector);
            adapter.RegisterOrderTypeSelector(stopLossOrderTypeSelector);
            adapter.RegisterDurationControl(stopLossOrderDurationSelector);
            adapter.RegisterProfitLossControl(numericUpDownStopLossOrderExpLoss);
            adapter.RegisterTrailingStopDiffControl(priceUpDownStopLossTrailingDiff, textBoxStopLossTrailingDiff);
            adapter.RegisterTrailingStopStepControl(priceUpDownStopLossTrailingStep);
            adapter.RegisterOrderPriceLinkIndicator(linkIndicatorStopLossOrderPrices);
            adapter.RegisterLimitPriceControl(priceUpDownStopLossStopLimitPrice, null, labelStopLossOrderLimitPrice);
        }

        /// <summary>
        /// The OCO leg mirrors the primary leg's trailing-stop and stop-limit set, but has no
        /// instrument, account or expected-result control.
        /// </summary>
        public override void SetupOcoUIControls(IOpenOrderItemUIAdapter adapter)
        {
            base.SetupOcoUIControls(adapter);
            adapter.RegisterSpeedAmountControl(speedAmountOco);
            adapter.RegisterPriceControl(priceUpDownOcoOrderPrice, textBoxOcoOrderPrice);
            adapter.RegisterBuySellSelector(ocoOrderBuySellSelector);
            adapter.RegisterOrderTypeSelector(ocoOrderTypeSelector);
            adapter.RegisterDurationControl(ocoOrderDurationSelector);
            adapter.RegisterTrailingStopDiffControl(priceUpDownOcoTrailingDiff, textBoxOcoTrailingDiff);
            adapter.RegisterTrailingStopStepControl(priceUpDownOcoTrailingStep);
            adapter.RegisterOrderPriceLinkIndicator(linkIndicatorOcoOrderPrices);
            adapter.RegisterLimitPriceControl(priceUpDownOcoStopLimitPrice, null, labelOcoStopLimitPrice);
        }


        /// <summary>
        /// Passes the instrument straight to the selector; any InstrumentSelected handling then
        /// depends on what the selector raises.
        /// </summary>
        public void SetSelectedInstrumentData(InstrumentData instrumentData)
        {
            instrumentSelector.SetSelectedInstrumentData(instrumentData);
        }

        public IAmountSelector AmountOrder
        {
            get { return speedAmountOrder; }
        }

        public IAmountSelector AmountOco
        {
            get { return speedAmountOco; }
        }

        public IAmountSelector AmountStopLoss
        {
            get { return speedAmountStopLoss; }
        }

        public IAmountSelector AmountProfit
        {
            get { return speedAmountProfit; }
        }

        /// <summary>
        /// Account currently chosen in the embedded account selector.
        /// </summary>
        public Account Account
        {
            get { return clientAccountSelector.SelectedAccount; }
        }

        public bool IsCheckBoxTakeProfitChecked()
        {
            return checkBoxTakeProfit.Checked;
        }

        public bool IsCheckBoxStopLossChecked()
        {
            return checkBoxStopLoss.Checked;
        }

        public bool IsCheckBoxOcoChecked()
        {
            return checkBoxOco.Checked;
        }

        /// <summary>
        /// The "no take profit", "no stop loss" and "no OCO" panels sit inside the related-order
        /// panels, and these setters switch them on and off.
        /// </summary>
        public void SetPanelNoTakeProfitVisible(bool visible)
        {
            panelNoTakeProfit.Visible = visible;
        }

        public void SetPanelNoStopLossVisible(bool visible)
        {
            panelNoStopLoss.Visible = visible;
        }

        public void SetPanelNoOcoVisible(bool visible)
        {
            panelNoOco.Visible = visible;
        }
        #endregion IOrderFormView

        /// <summary>
        /// Each DmaChanged notification from the Forex trade logic triggers a full UpdateUI on the
        /// thread that raised it.
        /// </summary>
        private void items_DmaChanged(object sender, EventArgs args)
        {
            UpdateUI();
        }

        #region Component Designer generated code

        /// <summary>
        /// Builds the controls and their event wiring: instrument selection, order-type changes,
        /// account selection and the three allocation-key events. The expected-profit and
        /// expected-loss spinners step by 1000 up to 10,000,000. The trailing diff and step fields
        /// work in pips. The base class's validation providers are wrapped in BeginInit/EndInit,
        /// and the form is fixed in size with a minimum of 400 by 200.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ForexOrders));
            panelAccountInstrument = new Panel();
            clientAccountSelector = new ClientAccountSelector();
            labelInstrument = new Label();
            instrumentSelector = new ForexCrossSelector();
            panelOrder = new Panel();
            labelStopLimit = new Label();
            speedAmountOrder = new AmountSelector();
            labelTralingStopStep = new Label();
            priceUpDownTrailingStopStep = new PriceUpDown();
            labelTrailingStopDiff = new Label();
            priceUpDownTrailingStopDiff = new PriceUpDown();
            orderTypeSelector = new OrderTypeSelector();
            buySellSelector = new BuySellSelector();
            priceUpDownOrderPrice = new PriceUpDown();
            labelPrice = new Label();
            labelAmount = new Label();
            labelDuration = new Label();
            labelOrderType = new Label();
            labelBuySell = new Label();
            orderDurationSelector = new OrderDurationSelector();
            linkIndicatorOrderPrices = new LinkIndicator();
            textBoxTrailingStopDiff = new TextBox();
            textBoxOrderPrice = new TextBox();
            priceUpDownOrderLimitPrice = new PriceUpDown();
            panelButtons = new Panel();
            buttonCancel = new Button();
            buttonOK = new Button();
            panelRelatedOrdersSelection = new Panel();
            panelRelatedRadio = new Panel();
            radioButtonRelatedOrdersOco = new RadioButton();
            radioButtonRelatedOrdersIfDone = new RadioButton();
            radioButtonRelatedOrderNone = new RadioButton();
            labelRelatedOrderSelection = new Label();
            panelIfDoneOrders = new Panel();
            panelNoStopLoss = new Panel();
            labelNoStopLoss = new Label();
            panelNoTakeProfit = new Panel();
            labelNoTakeProfit = new Label();
            labelStopLossOrderPrice = new Label();
            labelStopLossTrailingDiff = new Label();
            labelProfitOrderExpProfit = new Label();
            labelStopLossTrailingStep = new Label();
            priceUpDownStopLossTrailingStep = new PriceUpDown();
            priceUpDownStopLossTrailingDiff = new PriceUpDown();
            stopLossOrderTypeSelector = new OrderTypeSelector();
            stopLossOrderBuySellSelector = new BuySellSelector();
            profitOrderBuySellSelector = new BuySellSelector();
            profitOrderDurationSelector = new OrderDurationSelector();
            stopLossOrderDurationSelector = new OrderDurationSelector();
            checkBoxTakeProfit = new CheckBox();
            labelTakeProfit = new Label();
            checkBoxStopLoss = new CheckBox();
            labelStopLossOrderExpLoss = new Label();
            numericUpDownStopLossOrderExpLoss = new NumericUpDown();
            labelStopLossOrderAmount = new Label();
            labelStopLossOrderDuration = new Label();
            labelStopLossOrderType = new Label();
            labelStopLossOrderBuySell = new Label();
            numericUpDownProfitOrderExpProfit = new NumericUpDown();
            labelProfitOrderPrice = new Label();
            labelProfitOrderAmount = new Label();
            labelProfitOrderDuration = new Label();
            labelProfitOrderType = new Label();
            labelProfitOrderBuySell = new Label();
            labelStopLoss = new Label();
            speedAmountStopLoss = new AmountSelector();
            priceUpDownStopLossOrderPrice = new PriceUpDown();
            speedAmountProfit = new AmountSelector();
            priceUpDownProfitOrderPrice = new PriceUpDown();
            profitOrderTypeSelector = new OrderTypeSelector();
            linkIndicatorStopLossOrderPrices = new LinkIndicator();
            labelStopLossOrderLimitPrice = new Label();
            priceUpDownStopLossStopLimitPrice = new PriceUpDown();
            textBoxStopLossTrailingDiff = new TextBox();
            textBoxStopLossOrderPrice = new TextBox();
            panelOcoOrder = new Panel();
            panelNoOco = new Panel();
            labelNoOco = new Label();
            checkBoxOco = new CheckBox();
            labelOcoStopLimitPrice = new Label();
            speedAmountOco = new AmountSelector();
            labelOcoTrailingStep = new Label();
            priceUpDownOcoTrailingStep = new PriceUpDown();
            labelOcoTrailingDiff = new Label();
            priceUpDownOcoTrailingDiff = new PriceUpDown();
            ocoOrderBuySellSelector = new BuySellSelector();
            ocoOrderDurationSelector = new OrderDurationSelector();
            priceUpDownOcoOrderPrice = new PriceUpDown();
            labelOco = new Label();
            labelOcoOrderPrice = new Label();
            labelOcoOrderAmount = new Label();
            labelOcoOrderDuration = new Label();
            labelOcoOrderType = new Label();
            labelOcoOrderBuySell = new Label();
            ocoOrderTypeSelector = new OrderTypeSelector();
            priceUpDownOcoStopLimitPrice = new PriceUpDown();
            linkIndicatorOcoOrderPrices = new LinkIndicator();
            textBoxOcoTrailingDiff = new TextBox();
            textBoxOcoOrderPrice = new TextBox();
            panelSummary = new Panel();
            textBoxOrderPositionSummary = new TextBox();
            panelInfo = new CollapsiblePanel();
            infoDetails = new InformationDetailsControl();
            colorProvider = new ColorProvider(components);
            panelAllocationKey = new MinSizePanel();
            allocationKeySelector = new AllocationKeySelector();
            labelAllocationKey = new Label();
            buttonEnable = new Button();
            ((ISupportInitialize)validationProvider).BeginInit();
            ((ISupportInitialize)validationProviderPrimary).BeginInit();
            ((ISupportInitialize)validationProviderSecondaryLimitOrder).BeginInit();
            ((ISupportInitialize)validationProviderSecondaryStopOrder).BeginInit();
            ((ISupportInitialize)validationProviderOco).BeginInit();
            panelAccountInstrument.SuspendLayout();
            panelOrder.SuspendLayout();
            panelButtons.SuspendLayout();
            panelRelatedOrdersSelection.SuspendLayout();
            panelRelatedRadio.SuspendLayout();
            panelIfDoneOrders.SuspendLayout();
            panelNoStopLoss.SuspendLayout();
            panelNoTakeProfit.SuspendLayout();
            ((ISupportInitialize)numericUpDownStopLossOrderExpLoss).BeginInit();
            ((ISupportInitialize)numericUpDownProfitOrderExpProfit).BeginInit();
            panelOcoOrder.SuspendLayout();
            panelNoOco.SuspendLayout();
            panelSummary.SuspendLayout();
            panelInfo.SuspendLayout();
            panelAllocationKey.SuspendLayout();
            SuspendLayout();
            // 
            // panelAccountInstrument
            // 
            panelAccountInstrument.Controls.Add(clientAccountSelector);
            panelAccountInstrument.Controls.Add(labelInstrument);
            panelAccountInstrument.Controls.Add(instrumentSelector);
            resources.ApplyResources(panelAccountInstrument, "panelAccountInstrument");
            panelAccountInstrument.Name = "panelAccountInstrument";
            // 
            // clientAccountSelector
            // 
            resources.ApplyResources(clientAccountSelector, "clientAccountSelector");
            clientAccountSelector.BackColor = System.Drawing.Color.Transparent;
            clientAccountSelector.EnableAllClientsSelection = true;
            clientAccountSelector.Name = "clientAccountSelector";
            clientAccountSelector.AccountSelectorToolTipProvider = ModuleToolTip;
            clientAccountSelector.ClientSelectorToolTipProvider = ModuleToolTip;
            clientAccountSelector.AccountSelected += AccountSelectorAccountSelected;
            // 
            // labelInstrument
            // 
            resources.ApplyResources(labelInstrument, "labelInstrument");
            labelInstrument.Name = "labelInstrument";
            // 
            // instrumentSelector
            // 
            instrumentSelector.BackColor = System.Drawing.Color.Transparent;
            instrumentSelector.InstrumentTypes = InstrumentTypes.Forex;
            resources.ApplyResources(instrumentSelector, "instrumentSelector");
            instrumentSelector.Name = "instrumentSelector";
            instrumentSelector.ToolTipProvider = ModuleToolTip;
            instrumentSelector.InstrumentSelected += new CancelEventHandler(InstrumentSelectorInstrumentSelected);
            // 
            // panelOrder
            // 
            panelOrder.Controls.Add(labelStopLimit);
            panelOrder.Controls.Add(speedAmountOrder);
            panelOrder.Controls.Add(labelTralingStopStep);
            panelOrder.Controls.Add(priceUpDownTrailingStopStep);
            panelOrder.Controls.Add(labelTrailingStopDiff);
            panelOrder.Controls.Add(priceUpDownTrailingStopDiff);
            panelOrder.Controls.Add(orderTypeSelector);
            panelOrder.Controls.Add(buySellSelector);
            panelOrder.Controls.Add(priceUpDownOrderPrice);
            panelOrder.Controls.Add(labelPrice);
            panelOrder.Controls.Add(labelAmount);
            panelOrder.Controls.Add(labelDuration);
            panelOrder.Controls.Add(labelOrderType);
            panelOrder.Controls.Add(labelBuySell);
            panelOrder.Controls.Add(orderDurationSelector);
            panelOrder.Controls.Add(linkIndicatorOrderPrices);
            panelOrder.Controls.Add(textBoxTrailingStopDiff);
            panelOrder.Controls.Add(priceUpDownOrderLimitPrice);
            panelOrder.Controls.Add(textBoxOrderPrice);
            resources.ApplyResources(panelOrder, "panelOrder");
            panelOrder.Name = "panelOrder";
            // 
            // labelStopLimit
            // 
            resources.ApplyResources(labelStopLimit, "labelStopLimit");
            labelStopLimit.Name = "labelStopLimit";
            // 
            // speedAmountOrder
            // 
            resources.ApplyResources(speedAmountOrder, "speedAmountOrder");
            speedAmountOrder.Increment = 1D;
            speedAmountOrder.Name = "speedAmountOrder";
            // 
            // labelTralingStopStep
            // 
            resources.ApplyResources(labelTralingStopStep, "labelTralingStopStep");
            labelTralingStopStep.Name = "labelTralingStopStep";
            // 
            // priceUpDownTrailingStopStep
            // 
            resources.ApplyResources(priceUpDownTrailingStopStep, "priceUpDownTrailingStopStep");
            priceUpDownTrailingStopStep.Mode = PriceUpDownMode.Pips;
            priceUpDownTrailingStopStep.Name = "priceUpDownTrailingStopStep";
            priceUpDownTrailingStopStep.UseRounding = false;
            // 
            // labelTrailingStopDiff
            // 
            resources.ApplyResources(labelTrailingStopDiff, "labelTrailingStopDiff");
            labelTrailingStopDiff.Name = "labelTrailingStopDiff";
            // 
            // priceUpDownTrailingStopDiff
            // 
            resources.ApplyResources(priceUpDownTrailingStopDiff, "priceUpDownTrailingStopDiff");
            priceUpDownTrailingStopDiff.Mode = PriceUpDownMode.Pips;
            priceUpDownTrailingStopDiff.Name = "priceUpDownTrailingStopDiff";
            priceUpDownTrailingStopDiff.UseRounding = false;
            // 
            // orderTypeSelector
            // 
            resources.ApplyResources(orderTypeSelector, "orderTypeSelector");
            orderTypeSelector.InstrumentType = InstrumentTypes.Forex;
            orderTypeSelector.Name = "orderTypeSelector";
            orderTypeSelector.ToolTipProvider = ModuleToolTip;
            orderTypeSelector.SelectionChanged += OrderTypeSelectorSelectionChanged;
            // 
            // buySellSelector
            // 
            resources.ApplyResources(buySellSelector, "buySellSelector");
            buySellSelector.Name = "buySellSelector";
            buySellSelector.ToolTipProvider = ModuleToolTip;
            // 
            // priceUpDownOrderPrice
            // 
            resources.ApplyResources(priceUpDownOrderPrice, "priceUpDownOrderPrice");
            priceUpDownOrderPrice.Name = "priceUpDownOrderPrice";
            priceUpDownOrderPrice.UseRounding = false;
            // 
            // labelPrice
            // 
            resources.ApplyResources(labelPrice, "labelPrice");
            labelPrice.Name = "labelPrice";
            // 
            // labelAmount
            // 
            resources.ApplyResources(labelAmount, "labelAmount");
            labelAmount.Name = "labelAmount";
            // 
            // labelDuration
            // 
            resources.ApplyResources(labelDuration, "labelDuration");
            labelDuration.Name = "labelDuration";
            // 
            // labelOrderType
            // 
            resources.ApplyResources(labelOrderType, "labelOrderType");
            labelOrderType.Name = "labelOrderType";
            // 
            // labelBuySell
            // 
            resources.ApplyResources(labelBuySell, "labelBuySell");
            labelBuySell.Name = "labelBuySell";
            // 
            // orderDurationSelector
            // 
            resources.ApplyResources(orderDurationSelector, "orderDurationSelector");
            orderDurationSelector.Name = "orderDurationSelector";
            orderDurationSelector.ToolTipProvider = ModuleToolTip;
            // 
            // linkIndicatorOrderPrices
            // 
            resources.ApplyResources(linkIndicatorOrderPrices, "linkIndicatorOrderPrices");
            linkIndicatorOrderPrices.Name = "linkIndicatorOrderPrices";
            // 
            // textBoxTrailingStopDiff
            // 
            textBoxTrailingStopDiff.BackColor = System.Drawing.Color.White;
            colorProvider.SetBackColorType(textBoxTrailingStopDiff, ColorType.ReadOnlyBackground);
            textBoxTrailingStopDiff.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(textBoxTrailingStopDiff, "textBoxTrailingStopDiff");
            textBoxTrailingStopDiff.Name = "textBoxTrailingStopDiff";
            textBoxTrailingStopDiff.ReadOnly = true;
            textBoxTrailingStopDiff.TabStop = false;
            // 
            // priceUpDownOrderLimitPrice
            // 
            resources.ApplyResources(priceUpDownOrderLimitPrice, "priceUpDownOrderLimitPrice");
            priceUpDownOrderLimitPrice.Name = "priceUpDownOrderLimitPrice";
            priceUpDownOrderLimitPrice.UseRounding = false;
            // 
            // textBoxOrderPrice
            // 
            textBoxOrderPrice.BackColor = System.Drawing.Color.White;
            colorProvider.SetBackColorType(textBoxOrderPrice, ColorType.ReadOnlyBackground);
            textBoxOrderPrice.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(textBoxOrderPrice, "textBoxOrderPrice");
            textBoxOrderPrice.Name = "textBoxOrderPrice";
            textBoxOrderPrice.ReadOnly = true;
            textBoxOrderPrice.TabStop = false;
            // 
            // panelButtons
            // 
            panelButtons.Controls.Add(buttonEnable);
            panelButtons.Controls.Add(buttonCancel);
            panelButtons.Controls.Add(buttonOK);
            resources.ApplyResources(panelButtons, "panelButtons");
            panelButtons.Name = "panelButtons";
            // 
            // buttonCancel
            // 
            buttonCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Name = "buttonCancel";
            // 
            // buttonOK
            // 
            buttonOK.DialogResult = DialogResult.OK;
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.Name = "buttonOK";
            // 
            // panelRelatedOrdersSelection
            // 
            panelRelatedOrdersSelection.Controls.Add(panelRelatedRadio);
            panelRelatedOrdersSelection.Controls.Add(labelRelatedOrderSelection);
            resources.ApplyResources(panelRelatedOrdersSelection, "panelRelatedOrdersSelection");
            panelRelatedOrdersSelection.Name = "panelRelatedOrdersSelection";
            // 
            // panelRelatedRadio
            // 
            panelRelatedRadio.Controls.Add(radioButtonRelatedOrdersOco);
            panelRelatedRadio.Controls.Add(radioButtonRelatedOrdersIfDone);
            panelRelatedRadio.Controls.Add(radioButtonRelatedOrderNone);
            resources.ApplyResources(panelRelatedRadio, "panelRelatedRadio");
            panelRelatedRadio.Name = "panelRelatedRadio";
            // 
            // radioButtonRelatedOrdersOco
            // 
            resources.ApplyResources(radioButtonRelatedOrdersOco, "radioButtonRelatedOrdersOco");
            radioButtonRelatedOrdersOco.Name = "radioButtonRelatedOrdersOco";
            // 
            // radioButtonRelatedOrdersIfDone
            // 
            resources.ApplyResources(radioButtonRelatedOrdersIfDone, "radioButtonRelatedOrdersIfDone");
            radioButtonRelatedOrdersIfDone.Name = "radioButtonRelatedOrdersIfDone";
            // 
            // radioButtonRelatedOrderNone
            // 
            resources.ApplyResources(radioButtonRelatedOrderNone, "radioButtonRelatedOrderNone");
            radioButtonRelatedOrderNone.Name = "radioButtonRelatedOrderNone";
            // 
            // labelRelatedOrderSelection
            // 
            resources.ApplyResources(labelRelatedOrderSelection, "labelRelatedOrderSelection");
            labelRelatedOrderSelection.Name = "labelRelatedOrderSelection";
            // 
            // panelIfDoneOrders
            // 
            panelIfDoneOrders.Controls.Add(panelNoStopLoss);
            panelIfDoneOrders.Controls.Add(panelNoTakeProfit);
            panelIfDoneOrders.Controls.Add(labelStopLossOrderLimitPrice);
            panelIfDoneOrders.Controls.Add(labelStopLossOrderPrice);
            panelIfDoneOrders.Controls.Add(labelStopLossTrailingDiff);
            panelIfDoneOrders.Controls.Add(labelProfitOrderExpProfit);
            panelIfDoneOrders.Controls.Add(labelStopLossTrailingStep);
            panelIfDoneOrders.Controls.Add(priceUpDownStopLossTrailingStep);
            panelIfDoneOrders.Controls.Add(priceUpDownStopLossTrailingDiff);
            panelIfDoneOrders.Controls.Add(stopLossOrderTypeSelector);
            panelIfDoneOrders.Controls.Add(stopLossOrderBuySellSelector);
            panelIfDoneOrders.Controls.Add(profitOrderBuySellSelector);
            panelIfDoneOrders.Controls.Add(profitOrderDurationSelector);
            panelIfDoneOrders.Controls.Add(stopLossOrderDurationSelector);
            panelIfDoneOrders.Controls.Add(checkBoxTakeProfit);
            panelIfDoneOrders.Controls.Add(labelTakeProfit);
            panelIfDoneOrders.Controls.Add(checkBoxStopLoss);
            panelIfDoneOrders.Controls.Add(labelStopLossOrderExpLoss);
            panelIfDoneOrders.Controls.Add(numericUpDownStopLossOrderExpLoss);
            panelIfDoneOrders.Controls.Add(labelStopLossOrderAmount);
            panelIfDoneOrders.Controls.Add(labelStopLossOrderDuration);
            panelIfDoneOrders.Controls.Add(labelStopLossOrderType);
            panelIfDoneOrders.Controls.Add(labelStopLossOrderBuySell);
            panelIfDoneOrders.Controls.Add(numericUpDownProfitOrderExpProfit);
            panelIfDoneOrders.Controls.Add(labelProfitOrderPrice);
            panelIfDoneOrders.Controls.Add(labelProfitOrderAmount);
            panelIfDoneOrders.Controls.Add(labelProfitOrderDuration);
            panelIfDoneOrders.Controls.Add(labelProfitOrderType);
            panelIfDoneOrders.Controls.Add(labelProfitOrderBuySell);
            panelIfDoneOrders.Controls.Add(labelStopLoss);
            panelIfDoneOrders.Controls.Add(speedAmountStopLoss);
            panelIfDoneOrders.Controls.Add(priceUpDownStopLossOrderPrice);
            panelIfDoneOrders.Controls.Add(speedAmountProfit);
            panelIfDoneOrders.Controls.Add(priceUpDownProfitOrderPrice);
            panelIfDoneOrders.Controls.Add(profitOrderTypeSelector);
            panelIfDoneOrders.Controls.Add(linkIndicatorStopLossOrderPrices);
            panelIfDoneOrders.Controls.Add(priceUpDownStopLossStopLimitPrice);
            panelIfDoneOrders.Controls.Add(textBoxStopLossTrailingDiff);
            panelIfDoneOrders.Controls.Add(textBoxStopLossOrderPrice);
            resources.ApplyResources(panelIfDoneOrders, "panelIfDoneOrders");
            panelIfDoneOrders.Name = "panelIfDoneOrders";
            // 
            // labelStopLossOrderLimitPrice
            // 
            resources.ApplyResources(labelStopLossOrderLimitPrice, "labelStopLossOrderLimitPrice");
            labelStopLossOrderLimitPrice.Name = "labelStopLossOrderLimitPrice";
            // 
            // panelNoStopLoss
            // 
            resources.ApplyResources(panelNoStopLoss, "panelNoStopLoss");
            panelNoStopLoss.Controls.Add(labelNoStopLoss);
            panelNoStopLoss.Name = "panelNoStopLoss";
            // 
            // labelNoStopLoss
            // 
            resources.ApplyResources(labelNoStopLoss, "labelNoStopLoss");
            labelNoStopLoss.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            labelNoStopLoss.Name = "labelNoStopLoss";
            // 
            // panelNoTakeProfit
            // 
            resources.ApplyResources(panelNoTakeProfit, "panelNoTakeProfit");
            panelNoTakeProfit.Controls.Add(labelNoTakeProfit);
            panelNoTakeProfit.Name = "panelNoTakeProfit";
            // 
            // labelNoTakeProfit
            // 
            resources.ApplyResources(labelNoTakeProfit, "labelNoTakeProfit");
            labelNoTakeProfit.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            labelNoTakeProfit.Name = "labelNoTakeProfit";
            // 
            // labelStopLossOrderPrice
            // 
            resources.ApplyResources(labelStopLossOrderPrice, "labelStopLossOrderPrice");
            labelStopLossOrderPrice.Name = "labelStopLossOrderPrice";
            // 
            // labelStopLossTrailingDiff
            // 
            resources.ApplyResources(labelStopLossTrailingDiff, "labelStopLossTrailingDiff");
            labelStopLossTrailingDiff.Name = "labelStopLossTrailingDiff";
            // 
            // labelProfitOrderExpProfit
            // 
            resources.ApplyResources(labelProfitOrderExpProfit, "labelProfitOrderExpProfit");
            labelProfitOrderExpProfit.Name = "labelProfitOrderExpProfit";
            // 
            // labelStopLossTrailingStep
            // 
            resources.ApplyResources(labelStopLossTrailingStep, "labelStopLossTrailingStep");
            labelStopLossTrailingStep.Name = "labelStopLossTrailingStep";
            // 
            // priceUpDownStopLossTrailingStep
            // 
            resources.ApplyResources(priceUpDownStopLossTrailingStep, "priceUpDownStopLossTrailingStep");
            priceUpDownStopLossTrailingStep.Mode = PriceUpDownMode.Pips;
            priceUpDownStopLossTrailingStep.Name = "priceUpDownStopLossTrailingStep";
            priceUpDownStopLossTrailingStep.UseRounding = false;
            // 
            // priceUpDownStopLossTrailingDiff
            // 
            resources.ApplyResources(priceUpDownStopLossTrailingDiff, "priceUpDownStopLossTrailingDiff");
            priceUpDownStopLossTrailingDiff.Mode = PriceUpDownMode.Pips;
            priceUpDownStopLossTrailingDiff.Name = "priceUpDownStopLossTrailingDiff";
            priceUpDownStopLossTrailingDiff.UseRounding = false;
            // 
            // stopLossOrderTypeSelector
            // 
            resources.ApplyResources(stopLossOrderTypeSelector, "stopLossOrderTypeSelector");
            stopLossOrderTypeSelector.InstrumentType = InstrumentTypes.Forex;
            stopLossOrderTypeSelector.Name = "stopLossOrderTypeSelector";
            stopLossOrderTypeSelector.ToolTipProvider = ModuleToolTip;
            // 
            // stopLossOrderBuySellSelector
            // 
            resources.ApplyResources(stopLossOrderBuySellSelector, "stopLossOrderBuySellSelector");
            stopLossOrderBuySellSelector.Name = "stopLossOrderBuySellSelector";
            stopLossOrderBuySellSelector.ToolTipProvider = ModuleToolTip;
            // 
            // profitOrderBuySellSelector
            // 
            resources.ApplyResources(profitOrderBuySellSelector, "profitOrderBuySellSelector");
            profitOrderBuySellSelector.Name = "profitOrderBuySellSelector";
            profitOrderBuySellSelector.ToolTipProvider = ModuleToolTip;
            // 
            // profitOrderDurationSelector
            // 
            resources.ApplyResources(profitOrderDurationSelector, "profitOrderDurationSelector");
            profitOrderDurationSelector.Name = "profitOrderDurationSelector";
            profitOrderDurationSelector.ToolTipProvider = ModuleToolTip;
            // 
            // stopLossOrderDurationSelector
            // 
            resources.ApplyResources(stopLossOrderDurationSelector, "stopLossOrderDurationSelector");
            stopLossOrderDurationSelector.Name = "stopLossOrderDurationSelector";
            stopLossOrderDurationSelector.ToolTipProvider = ModuleToolTip;
            // 
            // checkBoxTakeProfit
            // 
            resources.ApplyResources(checkBoxTakeProfit, "checkBoxTakeProfit");
            checkBoxTakeProfit.Name = "checkBoxTakeProfit";
            // 
            // labelTakeProfit
            // 
            resources.ApplyResources(labelTakeProfit, "labelTakeProfit");
            labelTakeProfit.Name = "labelTakeProfit";
            // 
            // checkBoxStopLoss
            // 
            resources.ApplyResources(checkBoxStopLoss, "checkBoxStopLoss");
            checkBoxStopLoss.Name = "checkBoxStopLoss";
            // 
            // labelStopLossOrderExpLoss
            // 
            resources.ApplyResources(labelStopLossOrderExpLoss, "labelStopLossOrderExpLoss");
            labelStopLossOrderExpLoss.Name = "labelStopLossOrderExpLoss";
            // 
            // numericUpDownStopLossOrderExpLoss
            // 
            numericUpDownStopLossOrderExpLoss.Increment = new decimal(new int[] { 1000, 0, 0, 0 });
            resources.ApplyResources(numericUpDownStopLossOrderExpLoss, "numericUpDownStopLossOrderExpLoss");
            numericUpDownStopLossOrderExpLoss.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            numericUpDownStopLossOrderExpLoss.Name = "numericUpDownStopLossOrderExpLoss";
            // 
            // labelStopLossOrderAmount
            // 
            resources.ApplyResources(labelStopLossOrderAmount, "labelStopLossOrderAmount");
            labelStopLossOrderAmount.Name = "labelStopLossOrderAmount";
            // 
            // labelStopLossOrderDuration
            // 
            resources.ApplyResources(labelStopLossOrderDuration, "labelStopLossOrderDuration");
            labelStopLossOrderDuration.Name = "labelStopLossOrderDuration";
            // 
            // labelStopLossOrderType
            // 
            resources.ApplyResources(labelStopLossOrderType, "labelStopLossOrderType");
            labelStopLossOrderType.Name = "labelStopLossOrderType";
            // 
            // labelStopLossOrderBuySell
            // 
            resources.ApplyResources(labelStopLossOrderBuySell, "labelStopLossOrderBuySell");
            labelStopLossOrderBuySell.Name = "labelStopLossOrderBuySell";
            // 
            // numericUpDownProfitOrderExpProfit
            // 
            numericUpDownProfitOrderExpProfit.Increment = new decimal(new int[] { 1000, 0, 0, 0 });
            resources.ApplyResources(numericUpDownProfitOrderExpProfit, "numericUpDownProfitOrderExpProfit");
            numericUpDownProfitOrderExpProfit.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            numericUpDownProfitOrderExpProfit.Name = "numericUpDownProfitOrderExpProfit";
            // 
            // labelProfitOrderPrice
            // 
            resources.ApplyResources(labelProfitOrderPrice, "labelProfitOrderPrice");
            labelProfitOrderPrice.Name = "labelProfitOrderPrice";
            // 
            // labelProfitOrderAmount
            // 
            resources.ApplyResources(labelProfitOrderAmount, "labelProfitOrderAmount");
            labelProfitOrderAmount.Name = "labelProfitOrderAmount";
            // 
            // labelProfitOrderDuration
            // 
            resources.ApplyResources(labelProfitOrderDuration, "labelProfitOrderDuration");
            labelProfitOrderDuration.Name = "labelProfitOrderDuration";
            // 
            // labelProfitOrderType
            // 
            resources.ApplyResources(labelProfitOrderType, "labelProfitOrderType");
            labelProfitOrderType.Name = "labelProfitOrderType";
            // 
            // labelProfitOrderBuySell
            // 
            resources.ApplyResources(labelProfitOrderBuySell, "labelProfitOrderBuySell");
            labelProfitOrderBuySell.Name = "labelProfitOrderBuySell";
            // 
            // labelStopLoss
            // 
            resources.ApplyResources(labelStopLoss, "labelStopLoss");
            labelStopLoss.Name = "labelStopLoss";
            // 
            // speedAmountStopLoss
            // 
            resources.ApplyResources(speedAmountStopLoss, "speedAmountStopLoss");
            speedAmountStopLoss.Increment = 1D;
            speedAmountStopLoss.Name = "speedAmountStopLoss";
            // 
            // priceUpDownStopLossOrderPrice
            // 
            resources.ApplyResources(priceUpDownStopLossOrderPrice, "priceUpDownStopLossOrderPrice");
            priceUpDownStopLossOrderPrice.Name = "priceUpDownStopLossOrderPrice";
            priceUpDownStopLossOrderPrice.UseRounding = false;
            // 
            // speedAmountProfit
            // 
            resources.ApplyResources(speedAmountProfit, "speedAmountProfit");
            speedAmountProfit.Name = "speedAmountProfit";
            // 
            // priceUpDownProfitOrderPrice
            // 
            resources.ApplyResources(priceUpDownProfitOrderPrice, "priceUpDownProfitOrderPrice");
            priceUpDownProfitOrderPrice.Name = "priceUpDownProfitOrderPrice";
            priceUpDownProfitOrderPrice.UseRounding = false;
            // 
            // profitOrderTypeSelector
            // 
            resources.ApplyResources(profitOrderTypeSelector, "profitOrderTypeSelector");
            profitOrderTypeSelector.InstrumentType = InstrumentTypes.Forex;
            profitOrderTypeSelector.Name = "profitOrderTypeSelector";
            profitOrderTypeSelector.ToolTipProvider = ModuleToolTip;
            // 
            // linkIndicatorStopLossOrderPrices
            // 
            resources.ApplyResources(linkIndicatorStopLossOrderPrices, "linkIndicatorStopLossOrderPrices");
            linkIndicatorStopLossOrderPrices.Name = "linkIndicatorStopLossOrderPrices";
            // 
            // priceUpDownStopLossStopLimitPrice
            // 
            resources.ApplyResources(priceUpDownStopLossStopLimitPrice, "priceUpDownStopLossStopLimitPrice");
            priceUpDownStopLossStopLimitPrice.Name = "priceUpDownStopLossStopLimitPrice";
            priceUpDownStopLossStopLimitPrice.UseRounding = false;
            // 
            // textBoxStopLossTrailingDiff
            // 
            textBoxStopLossTrailingDiff.BackColor = System.Drawing.Color.White;
            colorProvider.SetBackColorType(textBoxStopLossTrailingDiff, ColorType.ReadOnlyBackground);
            textBoxStopLossTrailingDiff.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(textBoxStopLossTrailingDiff, "textBoxStopLossTrailingDiff");
            textBoxStopLossTrailingDiff.Name = "textBoxStopLossTrailingDiff";
            textBoxStopLossTrailingDiff.ReadOnly = true;
            textBoxStopLossTrailingDiff.TabStop = false;
            // 
            // textBoxStopLossOrderPrice
            // 
            textBoxStopLossOrderPrice.BackColor = System.Drawing.Color.White;
            colorProvider.SetBackColorType(textBoxStopLossOrderPrice, ColorType.ReadOnlyBackground);
            textBoxStopLossOrderPrice.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(textBoxStopLossOrderPrice, "textBoxStopLossOrderPrice");
            textBoxStopLossOrderPrice.Name = "textBoxStopLossOrderPrice";
            textBoxStopLossOrderPrice.ReadOnly = true;
            textBoxStopLossOrderPrice.TabStop = false;
            // 
            // panelOcoOrder
            // 
            panelOcoOrder.Controls.Add(panelNoOco);
            panelOcoOrder.Controls.Add(checkBoxOco);
            panelOcoOrder.Controls.Add(labelOcoStopLimitPrice);
            panelOcoOrder.Controls.Add(speedAmountOco);
            panelOcoOrder.Controls.Add(labelOcoTrailingStep);
            panelOcoOrder.Controls.Add(priceUpDownOcoTrailingStep);
            panelOcoOrder.Controls.Add(labelOcoTrailingDiff);
            panelOcoOrder.Controls.Add(priceUpDownOcoTrailingDiff);
            panelOcoOrder.Controls.Add(ocoOrderBuySellSelector);
            panelOcoOrder.Controls.Add(ocoOrderDurationSelector);
            panelOcoOrder.Controls.Add(priceUpDownOcoOrderPrice);
            panelOcoOrder.Controls.Add(labelOco);
            panelOcoOrder.Controls.Add(labelOcoOrderPrice);
            panelOcoOrder.Controls.Add(labelOcoOrderAmount);
            panelOcoOrder.Controls.Add(labelOcoOrderDuration);
            panelOcoOrder.Controls.Add(labelOcoOrderType);
            panelOcoOrder.Controls.Add(labelOcoOrderBuySell);
            panelOcoOrder.Controls.Add(ocoOrderTypeSelector);
            panelOcoOrder.Controls.Add(linkIndicatorOcoOrderPrices);
            panelOcoOrder.Controls.Add(priceUpDownOcoStopLimitPrice);
            panelOcoOrder.Controls.Add(textBoxOcoTrailingDiff);
            panelOcoOrder.Controls.Add(textBoxOcoOrderPrice);
            resources.ApplyResources(panelOcoOrder, "panelOcoOrder");
            panelOcoOrder.Name = "panelOcoOrder";
            // 
            // panelNoOco
            // 
            resources.ApplyResources(panelNoOco, "panelNoOco");
            panelNoOco.Controls.Add(labelNoOco);
            panelNoOco.Name = "panelNoOco";
            // 
            // labelNoOco
            // 
            labelNoOco.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(labelNoOco, "labelNoOco");
            labelNoOco.Name = "labelNoOco";
            // 
            // checkBoxOco
            // 
            resources.ApplyResources(checkBoxOco, "checkBoxOco");
            checkBoxOco.Name = "checkBoxOco";
            // 
            // labelOcoStopLimitPrice
            // 
            resources.ApplyResources(labelOcoStopLimitPrice, "labelOcoStopLimitPrice");
            labelOcoStopLimitPrice.Name = "labelOcoStopLimitPrice";
            // 
            // speedAmountOco
            // 
            resources.ApplyResources(speedAmountOco, "speedAmountOco");
            speedAmountOco.Increment = 1D;
            speedAmountOco.Name = "speedAmountOco";
            // 
            // labelOcoTrailingStep
            // 
            resources.ApplyResources(labelOcoTrailingStep, "labelOcoTrailingStep");
            labelOcoTrailingStep.Name = "labelOcoTrailingStep";
            // 
            // priceUpDownOcoTrailingStep
            // 
            resources.ApplyResources(priceUpDownOcoTrailingStep, "priceUpDownOcoTrailingStep");
            priceUpDownOcoTrailingStep.Mode = PriceUpDownMode.Pips;
            priceUpDownOcoTrailingStep.Name = "priceUpDownOcoTrailingStep";
            priceUpDownOcoTrailingStep.UseRounding = false;
            // 
            // labelOcoTrailingDiff
            // 
            resources.ApplyResources(labelOcoTrailingDiff, "labelOcoTrailingDiff");
            labelOcoTrailingDiff.Name = "labelOcoTrailingDiff";
            // 
            // priceUpDownOcoTrailingDiff
            // 
            resources.ApplyResources(priceUpDownOcoTrailingDiff, "priceUpDownOcoTrailingDiff");
            priceUpDownOcoTrailingDiff.Mode = PriceUpDownMode.Pips;
            priceUpDownOcoTrailingDiff.Name = "priceUpDownOcoTrailingDiff";
            priceUpDownOcoTrailingDiff.UseRounding = false;
            // 
            // ocoOrderBuySellSelector
            // 
            resources.ApplyResources(ocoOrderBuySellSelector, "ocoOrderBuySellSelector");
            ocoOrderBuySellSelector.Name = "ocoOrderBuySellSelector";
            ocoOrderBuySellSelector.ToolTipProvider = ModuleToolTip;
            // 
            // ocoOrderDurationSelector
            // 
            resources.ApplyResources(ocoOrderDurationSelector, "ocoOrderDurationSelector");
            ocoOrderDurationSelector.Name = "ocoOrderDurationSelector";
            ocoOrderDurationSelector.ToolTipProvider = ModuleToolTip;
            // 
            // priceUpDownOcoOrderPrice
            // 
            resources.ApplyResources(priceUpDownOcoOrderPrice, "priceUpDownOcoOrderPrice");
            priceUpDownOcoOrderPrice.Name = "priceUpDownOcoOrderPrice";
            priceUpDownOcoOrderPrice.UseRounding = false;
            // 
            // labelOco
            // 
            resources.ApplyResources(labelOco, "labelOco");
            labelOco.Name = "labelOco";
            // 
            // labelOcoOrderPrice
            // 
            resources.ApplyResources(labelOcoOrderPrice, "labelOcoOrderPrice");
            labelOcoOrderPrice.Name = "labelOcoOrderPrice";
            // 
            // labelOcoOrderAmount
            // 
            resources.ApplyResources(labelOcoOrderAmount, "labelOcoOrderAmount");
            labelOcoOrderAmount.Name = "labelOcoOrderAmount";
            // 
            // labelOcoOrderDuration
            // 
            resources.ApplyResources(labelOcoOrderDuration, "labelOcoOrderDuration");
            labelOcoOrderDuration.Name = "labelOcoOrderDuration";
            // 
            // labelOcoOrderType
            // 
            resources.ApplyResources(labelOcoOrderType, "labelOcoOrderType");
            labelOcoOrderType.Name = "labelOcoOrderType";
            // 
            // labelOcoOrderBuySell
            // 
            resources.ApplyResources(labelOcoOrderBuySell, "labelOcoOrderBuySell");
            labelOcoOrderBuySell.Name = "labelOcoOrderBuySell";
            // 
            // ocoOrderTypeSelector
            // 
            resources.ApplyResources(ocoOrderTypeSelector, "ocoOrderTypeSelector");
            ocoOrderTypeSelector.InstrumentType = InstrumentTypes.Forex;
            ocoOrderTypeSelector.Name = "ocoOrderTypeSelector";
            ocoOrderTypeSelector.ToolTipProvider = ModuleToolTip;
            // 
            // priceUpDownOcoStopLimitPrice
            // 
            resources.ApplyResources(priceUpDownOcoStopLimitPrice, "priceUpDownOcoStopLimitPrice");
            priceUpDownOcoStopLimitPrice.Name = "priceUpDownOcoStopLimitPrice";
            // 
            // linkIndicatorOcoOrderPrices
            // 
            resources.ApplyResources(linkIndicatorOcoOrderPrices, "linkIndicatorOcoOrderPrices");
            linkIndicatorOcoOrderPrices.Name = "linkIndicatorOcoOrderPrices";
            // 
            // textBoxOcoTrailingDiff
            // 
            textBoxOcoTrailingDiff.BackColor = System.Drawing.Color.White;
            colorProvider.SetBackColorType(textBoxOcoTrailingDiff, ColorType.ReadOnlyBackground);
            textBoxOcoTrailingDiff.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(textBoxOcoTrailingDiff, "textBoxOcoTrailingDiff");
            textBoxOcoTrailingDiff.Name = "textBoxOcoTrailingDiff";
            textBoxOcoTrailingDiff.ReadOnly = true;
            textBoxOcoTrailingDiff.TabStop = false;
            // 
            // textBoxOcoOrderPrice
            // 
            textBoxOcoOrderPrice.BackColor = System.Drawing.Color.White;
            colorProvider.SetBackColorType(textBoxOcoOrderPrice, ColorType.ReadOnlyBackground);
            textBoxOcoOrderPrice.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(textBoxOcoOrderPrice, "textBoxOcoOrderPrice");
            textBoxOcoOrderPrice.Name = "textBoxOcoOrderPrice";
            textBoxOcoOrderPrice.ReadOnly = true;
            textBoxOcoOrderPrice.TabStop = false;
            // 
            // panelSummary
            // 
            panelSummary.Controls.Add(textBoxOrderPositionSummary);
            resources.ApplyResources(panelSummary, "panelSummary");
            panelSummary.Name = "panelSummary";
            // 
            // textBoxOrderPositionSummary
            // 
            resources.ApplyResources(textBoxOrderPositionSummary, "textBoxOrderPositionSummary");
            textBoxOrderPositionSummary.BackColor = System.Drawing.Color.White;
            colorProvider.SetBackColorType(textBoxOrderPositionSummary, ColorType.ReadOnlyBackground);
            textBoxOrderPositionSummary.BorderStyle = BorderStyle.FixedSingle;
            textBoxOrderPositionSummary.Name = "textBoxOrderPositionSummary";
            textBoxOrderPositionSummary.ReadOnly = true;
            textBoxOrderPositionSummary.TabStop = false;
            // 
            // panelInfo
            // 
            panelInfo.Controls.Add(infoDetails);
            resources.ApplyResources(panelInfo, "panelInfo");
            panelInfo.HeaderStyle = PanelHeaderStyle.Small;
            panelInfo.Name = "panelInfo";
            // 
            // infoDetails
            // 
            resources.ApplyResources(infoDetails, "infoDetails");
            infoDetails.BackColor = System.Drawing.Color.White;
            colorProvider.SetBackColorType(infoDetails, ColorType.ReadOnlyBackground);
            infoDetails.Name = "infoDetails";
            // 
            // panelAllocationKey
            // 
            panelAllocationKey.Controls.Add(allocationKeySelector);
            panelAllocationKey.Controls.Add(labelAllocationKey);
            resources.ApplyResources(panelAllocationKey, "panelAllocationKey");
            panelAllocationKey.Name = "panelAllocationKey";
            // 
            // allocationKeySelector
            // 
            resources.ApplyResources(allocationKeySelector, "allocationKeySelector");
            allocationKeySelector.CheckBoxAutoAnchor = AnchorStyles.Top | AnchorStyles.Right;
            allocationKeySelector.CheckboxAutoLocation = new System.Drawing.Point(207, -1);
            allocationKeySelector.CheckboxAutoWithd = 105;
            allocationKeySelector.CheckBoxPositionBuildUpAnchor = AnchorStyles.Top | AnchorStyles.Right;
            allocationKeySelector.CheckboxPositionBuildupLocation = new System.Drawing.Point(308, -1);
            allocationKeySelector.CheckboxPositionBuildupTooltip = "";
            allocationKeySelector.CheckboxPositionBuildupVisible = false;
            allocationKeySelector.CheckboxPositionBuildupWidth = 190;
            allocationKeySelector.ComboBoxAnchor = AnchorStyles.Top | AnchorStyles.Left;
            allocationKeySelector.ComboBoxWidth = 165;
            allocationKeySelector.MinimumSize = new System.Drawing.Size(173, 0);
            allocationKeySelector.Name = "allocationKeySelector";
            allocationKeySelector.PreviewButtonLocation = new System.Drawing.Point(167, -1);
            allocationKeySelector.PreviewButtonShowArrow = false;
            allocationKeySelector.ToolTipProvider = ModuleToolTip;
            allocationKeySelector.ViewMode = AllocationKeySelectorViewMode.Compact;
            allocationKeySelector.AutoCheckChanged += AllocationKeySelectorAutoCheckChanged;
            allocationKeySelector.AllocationKeySelectionChanged += AllocationKeySelectorAllocationKeySelectionChanged;
            allocationKeySelector.PreviewItemClicked += AllocationKeySelectorPreviewItemClicked;
            // 
            // labelAllocationKey
            // 
            resources.ApplyResources(labelAllocationKey, "labelAllocationKey");
            labelAllocationKey.Name = "labelAllocationKey";
            // 
            // buttonEnable
            // 
            resources.ApplyResources(buttonEnable, "buttonEnable");
            buttonEnable.Name = "buttonEnable";
            // 
            // ForexOrders
            // 
            AllowDrop = true;
            colorProvider.SetBackColorType(this, ColorType.FormBackground);
            Controls.Add(panelInfo);
            Controls.Add(panelButtons);
            Controls.Add(panelOcoOrder);
            Controls.Add(panelIfDoneOrders);
            Controls.Add(panelRelatedOrdersSelection);
            Controls.Add(panelOrder);
            Controls.Add(panelAllocationKey);
            Controls.Add(panelAccountInstrument);
            Controls.Add(panelSummary);
            resources.ApplyResources(this, "$this");
            MinimumSize = new System.Drawing.Size(400, 200);
            Name = "ForexOrders";
            ModuleResizable = false;
            ((ISupportInitialize)validationProvider).EndInit();
            ((ISupportInitialize)validationProviderPrimary).EndInit();
            ((ISupportInitialize)validationProviderSecondaryLimitOrder).EndInit();
            ((ISupportInitialize)validationProviderSecondaryStopOrder).EndInit();
            ((ISupportInitialize)validationProviderOco).EndInit();
            panelAccountInstrument.ResumeLayout(false);
            panelOrder.ResumeLayout(false);
            panelOrder.PerformLayout();
            panelButtons.ResumeLayout(false);
            panelRelatedOrdersSelection.ResumeLayout(false);
            panelRelatedRadio.ResumeLayout(false);
            panelIfDoneOrders.ResumeLayout(false);
            panelIfDoneOrders.PerformLayout();
            panelNoStopLoss.ResumeLayout(false);
            panelNoTakeProfit.ResumeLayout(false);
            ((ISupportInitialize)numericUpDownStopLossOrderExpLoss).EndInit();
            ((ISupportInitialize)numericUpDownProfitOrderExpProfit).EndInit();
            panelOcoOrder.ResumeLayout(false);
            panelOcoOrder.PerformLayout();
            panelNoOco.ResumeLayout(false);
            panelSummary.ResumeLayout(false);
            panelSummary.PerformLayout();
            panelInfo.ResumeLayout(false);
            panelInfo.PerformLayout();
            panelAllocationKey.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
