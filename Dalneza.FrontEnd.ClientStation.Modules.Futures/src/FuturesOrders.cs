/*
 * Builds the futures order entry form on top of OrdersFormBase. The constructors hand a trade
 * logic, cache helpers, a net-orders alerter and UI adapters to the base, and the form registers
 * its controls with those adapters for each order: primary, take profit, stop loss and OCO.
 * ModuleInitialize sets up the controller first, then the selectors, then calls
 * BeginInitialization. Controller events come back through overrides that refresh amounts, info
 * fields and the summary. Selector events push account and allocation-key choices into
 * Controller.Items. A one-time sizing handler shifts the panel stack when there are several
 * clients, or a single client with one private account.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.UI;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.Utils;
using Dalneza.FrontEnd.ClientStation.Controls.InformationDetails;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Futures order entry form. It builds the controller, lays out the account area for the client
    /// setup, and registers each order's controls with its UI adapter.
    /// </summary>
    public class FuturesOrders : OrdersFormBase, IOrderFormView
    {
        /// <summary>
        /// This form handles futures only. The constant feeds the type check, the instrument
        /// selector and every order type selector.
        /// </summary>
        private const InstrumentTypes CodeCompatibleInstrumentTypes = InstrumentTypes.Futures;

        /// <summary>
        /// Keys under which the two margin items are added, cleared, filled and shown in
        /// infoDetails. Every one of those calls must use the same key for the item to be found.
        /// </summary>
        private const string InformationItemInitialMargin = "InitialMargin";
        private const string InformationItemMaintenanceMargin = "MaintenanceMargin";

        #region Visual controls
        /// <summary>
        /// Holds designer components such as colorProvider. It is created in InitializeComponent
        /// and disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Top-level panels of the vertical layout. RegisterPanelControls and SetPanelVisibilities
        /// list them, and the client sizing handler moves their Top values.
        /// </summary>
        private System.Windows.Forms.Panel panelSummary;
        private System.Windows.Forms.Panel panelAccountInstrument;
        private System.Windows.Forms.Label labelInstrument;
        private System.Windows.Forms.Panel panelOrder;
        private Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown priceUpDownOrderPrice;
        private System.Windows.Forms.Label labelBuySell;
        private System.Windows.Forms.Label labelOrderDuration;
        private System.Windows.Forms.Label labelOrderPrice;
        private System.Windows.Forms.Label labelOrderAmount;
        private System.Windows.Forms.Label labelOrderType;
        private System.Windows.Forms.Panel panelButtons;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel panelInfo;
        private Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl infoDetails;
        private Dalneza.FrontEnd.ClientStation.Controls.ColorProvider colorProvider;
        private Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector orderDurationSelector;
        private Dalneza.FrontEnd.ClientStation.Controls.BuySellSelector buySellSelector;
        private OrderTypeSelector orderTypeSelector;
        private Dalneza.FrontEnd.ClientStation.Controls.LinkIndicator linkIndicatorOrderPrices;
        private System.Windows.Forms.Label labelTralingStopStep;
        private Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown priceUpDownTrailingStopStep;
        private System.Windows.Forms.Label labelTrailingStopDiff;
        private Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown priceUpDownTrailingStopDiff;
        private System.Windows.Forms.TextBox textBoxTrailingStopDiff;
        private System.Windows.Forms.TextBox textBoxOrderPrice;
        private System.Windows.Forms.Panel panelOcoOrder;
        private Dalneza.FrontEnd.ClientStation.Controls.LinkIndicator linkIndicatorOcoOrderPrices;
        private System.Windows.Forms.Label labelOcoTrailingStep;
        private Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown priceUpDownOcoTrailingStep;
        private System.Windows.Forms.Label labelOcoTrailingDiff;
        private Dalneza.FrontEnd.ClientStation.Controls.BuySellSelector ocoOrderBuySellSelector;
        private Dalneza.FrontEnd.ClientStation.Controls.OrderTypeSelector ocoOrderTypeSelector;
        private Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector ocoOrderDurationSelector;
        private System.Windows.Forms.Label labelOco;
        private System.Windows.Forms.Label labelOcoOrderPrice;
        private System.Windows.Forms.Label labelOcoOrderAmount;
        private System.Windows.Forms.Label labelOcoOrderDuration;
        private System.Windows.Forms.Label labelOcoOrderType;
        private System.Windows.Forms.Label labelOcoOrderBuySell;
        private Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown priceUpDownOcoOrderPrice;
        private System.Windows.Forms.TextBox textBoxOcoOrderPrice;
        private Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown priceUpDownOcoTrailingDiff;
        private System.Windows.Forms.TextBox textBoxOcoTrailingDiff;
        private System.Windows.Forms.Panel panelIfDoneOrders;
        private System.Windows.Forms.Panel panelNoStopLoss;
        private System.Windows.Forms.Label labelNoStopLoss;
        private Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown priceUpDownStopLossTrailingDiff;
        private System.Windows.Forms.Label labelStopLossTrailingDiff;
        private System.Windows.Forms.Label labelStopLossTrailingStep;
        private System.Windows.Forms.Panel panelNoTakeProfit;
        private System.Windows.Forms.Label labelNoTakeProfit;
        private BuySellSelector stopLossOrderBuySellSelector;
        private BuySellSelector profitOrderBuySellSelector;
        private OrderTypeSelector profitOrderTypeSelector;
        private OrderTypeSelector stopLossOrderTypeSelector;
        private OrderDurationSelector stopLossOrderDurationSelector;
        private PriceUpDown priceUpDownStopLossOrderPrice;
        private PriceUpDown priceUpDownProfitOrderPrice;
        private System.Windows.Forms.Label labelStopLossOrderPrice;
        private System.Windows.Forms.Label labelStopLossOrderAmount;
        private System.Windows.Forms.Label labelStopLossOrderDuration;
        private System.Windows.Forms.Label labelStopLossOrderType;
        private System.Windows.Forms.Label labelStopLossOrderBuySell;
        private System.Windows.Forms.Label labelProfitOrderPrice;
        private System.Windows.Forms.Label labelProfitOrderAmount;
        private System.Windows.Forms.Label labelProfitOrderDuration;
        private System.Windows.Forms.Label labelProfitOrderType;
        private System.Windows.Forms.Label labelProfitOrderBuySell;
        private System.Windows.Forms.CheckBox checkBoxTakeProfit;
        private System.Windows.Forms.CheckBox checkBoxStopLoss;
        private Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector profitOrderDurationSelector;
        private Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown priceUpDownStopLossTrailingStep;
        private System.Windows.Forms.TextBox textBoxStopLossTrailingDiff;
        private System.Windows.Forms.TextBox textBoxStopLossOrderPrice;
        private Dalneza.FrontEnd.ClientStation.Controls.LinkIndicator linkIndicatorStopLossOrderPrices;
        private System.Windows.Forms.Label labelProfitOrderExpProfit;
        private System.Windows.Forms.NumericUpDown numericUpDownProfitOrderExpProfit;
        private System.Windows.Forms.Label labelStopLoss;
        private System.Windows.Forms.Label labelTakeProfit;
        private System.Windows.Forms.NumericUpDown numericUpDownStopLossOrderExpLoss;
        private System.Windows.Forms.Label labelStopLossOrderExpLoss;
        private System.Windows.Forms.Panel panelRelatedOrdersSelection;
        private System.Windows.Forms.Panel panelRelatedRadio;
        private System.Windows.Forms.RadioButton radioButtonRelatedOrdersOco;
        private System.Windows.Forms.RadioButton radioButtonRelatedOrdersIfDone;
        private System.Windows.Forms.RadioButton radioButtonRelatedOrderNone;
        private System.Windows.Forms.Label labelRelatedOrderSelection;
        private System.Windows.Forms.TextBox textBoxOrderPositionSummary;
        /// <summary>
        /// One amount selector per order: primary, OCO, take profit and stop loss. Each takes the
        /// selected instrument when the instrument changes, and each is exposed as an
        /// IAmountSelector property further down.
        /// </summary>
        private Controls.AmountSelector speedAmountOrder;
        private Controls.AmountSelector speedAmountOco;
        private Controls.AmountSelector speedAmountProfit;
        private Controls.AmountSelector speedAmountStopLoss;
        private Dalneza.FrontEnd.ClientStation.Controls.InstrumentSelectorSingle instrumentSelector;

        private Label labelStopLimit;
        private PriceUpDown priceUpDownOrderLimitPrice;
        private PriceUpDown priceUpDownStopLossStopLimitPrice;
        private Label labelStopLossOrderLimitPrice;
        private PriceUpDown priceUpDownOcoStopLimitPrice;
        private Label labelOcoStopLimitPrice;
        /// <summary>
        /// A wrapper around an inner account selector. The wrapper raises AccountSelected and
        /// supplies SelectedAccount, while the inner AccountSelector is what the primary adapter
        /// registers.
        /// </summary>
        private Dalneza.FrontEnd.ClientStation.Controls.ClientAccountSelector clientAccountSelector;
        private Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelector allocationKeySelector;
        private Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel panelAllocationKey;
        private System.Windows.Forms.Label labelAllocationKey;
        private System.Windows.Forms.CheckBox checkBoxOco;
        private System.Windows.Forms.Panel panelNoOco;
        private System.Windows.Forms.Label labelNoOco;
        /// <summary>
        /// Laid out in panelButtons next to OK and Cancel, and passed to RegisterGeneralControls
        /// with them.
        /// </summary>
        private Button buttonEnable; 
        #endregion

        #region Methods

        #region Construction

        /// <summary>
        /// The parameterless constructor used by the designer and shell pulls its services from
        /// ClientStation.Services. The positions and orders cache is looked up once for the trade
        /// logic and once for the base class.
        /// </summary>
        public FuturesOrders()
            : this(new FuturesOrderTradeLogic(ClientStation.Services, ClientStation.Services.GetService<IPositionsAndOrdersCache>(), (ISynchronizeInvoke)null), new PositionCacheHelper(), ClientStation.Log,
                   new NetOrdersAlerter(ClientStation.Services, true), ClientStation.Services.GetService<IPositionsAndOrdersCache>(), ClientStation.Services.GetService<IClientInformation>())
        {
        }

        /// <summary>
        /// The summary builder and the UI adapters share the same trade logic as the base class.
        /// </summary>
        public FuturesOrders(IOrderTradeLogic orderTradeLogic, IPositionCacheHelper positionCacheHelper, ILog log, INetOrdersAlerter netOrdersAlerter, IPositionsAndOrdersCache positionsAndOrderCache, IClientInformation clientInformation)
            : base(CodeCompatibleInstrumentTypes, orderTradeLogic, positionCacheHelper, log, netOrdersAlerter, positionsAndOrderCache, clientInformation, new UIHelperNonStaticWrapper(), new TradeSummaryBuilder(positionCacheHelper, orderTradeLogic), new OrdersFormBaseUIAdapters(orderTradeLogic))
        {
            // The controls must exist before the UI adapters are pointed at this view and before
            // they are registered below.
            InitializeComponent();
            // This view is handed to the adapters here, after its controls exist and before any
            // registration below.
            OrdersFormBaseUIAdapters.SetUIDelegation(this);

            // Font-based scaling is set after the designer code so it applies to the finished
            // layout.
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;

            //register controls to enable/disable
            RegisterGeneralControls(clientAccountSelector, allocationKeySelector, instrumentSelector, buttonOK, buttonEnable, buttonCancel, panelInfo, infoDetails, null, null, labelOrderAmount);
            // The related-order checkboxes, radios and labels are registered together so the base
            // class can enable or disable them as one group.
            RegisterRelatedOrderControls(checkBoxStopLoss, checkBoxTakeProfit, checkBoxOco,
                                         radioButtonRelatedOrderNone, radioButtonRelatedOrdersIfDone, radioButtonRelatedOrdersOco,
                                         labelTakeProfit, labelStopLoss, labelOco,
                                         labelNoTakeProfit, labelNoStopLoss, labelNoOco,
                                         labelProfitOrderAmount, labelStopLossOrderAmount, labelOcoOrderAmount);
            // The panel order here matches the order SetPanelVisibilities passes its flags.
            RegisterPanelControls(panelSummary, panelAccountInstrument, panelAllocationKey, panelOrder, panelRelatedOrdersSelection, panelIfDoneOrders, panelOcoOrder);
            // The three linked-price indicators (primary, stop loss and OCO) share one tooltip
            // text.
            ModuleSetToolTip(linkIndicatorOrderPrices, ClientStation.Strings.ToolTipTrailingStopLinkIndicator);
            ModuleSetToolTip(linkIndicatorStopLossOrderPrices, ClientStation.Strings.ToolTipTrailingStopLinkIndicator);
            ModuleSetToolTip(linkIndicatorOcoOrderPrices, ClientStation.Strings.ToolTipTrailingStopLinkIndicator);
        }

        protected override void Dispose(bool disposing)
        {
            // The component container is present only after InitializeComponent has run.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The base Dispose runs on every call, after the container when there is one.
            base.Dispose(disposing);
        }

        #region Initialization
        /// <summary>
        /// Runs when the module is initialized. The account selector is given the module's stored
        /// AccountId, and BeginInitialization is reached only after every selector has been set up.
        /// </summary>
        protected override void ModuleInitialize()
        {
            if (ParentForm != null)
            {
                // Escape closes the hosting form through the cancel button, when a form hosts the
                // module.
                ParentForm.CancelButton = buttonCancel;
            }
            // The controller must exist before the selectors below start raising events that read
            // Controller.Items.
            InitializeControler();

            // This is subscribed before Initialize, which may raise the sizing request.
            clientAccountSelector.ManualSizingRequired += clientAccountSelector_ManualSizingRequired;
            // Along with the client information, the selector gets the supported instrument types
            // and the account id stored in the module properties.
            clientAccountSelector.Initialize(ClientInformation, SupportedInstrumentTypes, ModuleProperties.AccountId);
            // The allocation key selector only receives the client information here. Its change,
            // auto-check and preview events were wired in InitializeComponent.
            allocationKeySelector.ClientInformation = ClientInformation;

            // The instrument selector is limited to futures and shows instruments by code.
            instrumentSelector.Initialize(Shell, null, Shell.Instruments, CodeCompatibleInstrumentTypes, ForexOptionStrategyTypes.None, InstrumentDisplayMode.Code);
            // The current-item icon comes from a chain of lookups: the instrument type maps to a
            // category, the category to an icon id, and the id to an image index in the shared
            // resources.
            instrumentSelector.SetCurrentItemImageIndex(ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentData.GetInstrumentCategory(CodeCompatibleInstrumentTypes))));

            // The buy/sell setup follows BeginInitialization.
            BeginInitialization();

            UIHelper.SetupBuySell(labelBuySell, buySellSelector);
            UIHelper.SetupBuySell(labelOcoOrderBuySell, ocoOrderBuySellSelector);
            UIHelper.SetupBuySell(labelProfitOrderBuySell, profitOrderBuySellSelector);
            UIHelper.SetupBuySell(labelStopLossOrderBuySell, stopLossOrderBuySellSelector);
        }

        private void clientAccountSelector_ManualSizingRequired(object sender, System.EventArgs e)
        {
            // Unsubscribe first so the layout shift below runs only once per instance. A second
            // run would move every panel by another selector height.
            clientAccountSelector.ManualSizingRequired -= clientAccountSelector_ManualSizingRequired;

            // ClientInformation is read once into a local, so both branches below test the same
            // object.
            var clientInformation = ClientInformation;
            // Without client information the layout keeps its designer positions.
            if (clientInformation == null)
                return;

            // The account label lines up with the instrument label's width plus a 3 px gap. The
            // selector then takes the rest of its maximum width to the right of that label.
            clientAccountSelector.SetLabelWidth(labelInstrument.Width + 3);
            // Example: with a maximum width of 400 and an instrument label whose right edge is at
            // 90, the selector width becomes 310.
            clientAccountSelector.SetSelectorWidth(clientAccountSelector.MaximumSize.Width - labelInstrument.Bounds.Right);

            //if multiple clients found - show client selector
            if (clientInformation.Clients != null && clientInformation.Clients.Count > 1)
            {
                // Multiple clients: the client selector is shown above the account selector, so
                // the selector grows by its own height. Every control below it moves down by the
                // same amount, for example a 21 px selector becoming 42 px and each panel's Top
                // rising by 21.
                int shift = clientAccountSelector.Height;
                // The account panel and the selector itself grow taller. The instrument row and
                // every panel below only move down.
                panelAccountInstrument.Height += shift;
                clientAccountSelector.Height += shift;
                labelInstrument.Top += shift;
                instrumentSelector.Top += shift;
                panelAllocationKey.Top += shift;
                panelOrder.Top += shift;
                panelRelatedOrdersSelection.Top += shift;
                panelIfDoneOrders.Top += shift;
                panelOcoOrder.Top += shift;
                panelButtons.Top += shift;
                panelInfo.Top += shift;
                // The module's preferred size must grow by the same shift, or the moved bottom
                // panels fall outside the visible area.
                ModulePreferredSize = new ModuleSize(Width, Height + shift);
                // Returning here means the single-client branch below is never evaluated after the
                // multi-client shift.
                return;
            }

            //single account, single client
            if (clientInformation.Accounts != null && clientInformation.Clients != null && (clientInformation.Accounts.Count <= 1 && clientInformation.Clients.Count <= 1))
            {
                //hide account selector and adjust size of the module - only for the individual client accounts
                if (!clientInformation.Accounts.Any(account => account.IsSharedAccount))
                {
                    // Each control below the selector moves up by the selector height, and the
                    // module shrinks by the same amount. This mirrors the shift in the
                    // multi-client branch.
                    int shift = clientAccountSelector.Height;
                    // Reached only with at most one client and one account, none of them shared.
                    // When a shared account is present, nothing moves. Unlike the multi-client
                    // branch, the selector's own height is left unchanged here.
                    panelAccountInstrument.Height -= shift;
                    labelInstrument.Top -= shift;
                    instrumentSelector.Top -= shift;

                    // The selector is not hidden; it is sent behind the instrument row, which now
                    // overlaps its former area.
                    clientAccountSelector.SendToBack();

                    panelAllocationKey.Top -= shift;
                    panelOrder.Top -= shift;
                    panelRelatedOrdersSelection.Top -= shift;
                    panelIfDoneOrders.Top -= shift;
                    panelOcoOrder.Top -= shift;
                    panelButtons.Top -= shift;
                    panelInfo.Top -= shift;
                    // Example: a 500 px high module with a 21 px selector asks for 479 px.
                    ModulePreferredSize = new ModuleSize(Width, Height - shift);
                }
            }
        }

        /// <summary>
        /// Decides where keyboard focus lands when the module is created.
        /// </summary>
        protected override Control GetControlToFocusOnCreation()
        {
            if ((instrumentSelector.SelectedInstrumentData != null) && instrumentSelector.SelectedInstrumentData.IsValid)
            {
                // Focus goes to the price when an instrument and a positive, valid amount were
                // passed in. If the amount is missing or not positive, focus goes to the amount.
                // If there is no valid instrument, focus goes to the instrument selector.
                if (Parameters.IsAmountValid && (Parameters.Amount > 0))
                    return priceUpDownOrderPrice;
                else
                    return speedAmountOrder;
            }
            return instrumentSelector;
        }

        protected override void InitializeControler()
        {
            // The base setup runs first, so Controller.Items is read only after it.
            base.InitializeControler();
            // Data changes are followed only when trade logic exists. Without it, the UI is not
            // refreshed from the controller.
            if (Controller.Items != null)
            {
                if (Controller.Items.TradeLogic != null)
                {
                    // This DataChanged subscription is made only while both Items and its
                    // TradeLogic exist.
                    Controller.Items.DataChanged += items_DataChanged;
                }
            }
        }

        protected override IOrdersFormBaseController CreateController()
        {
            // The controller receives this form at two parameter positions, together with the
            // alerter, the trade logic, the shell, the host and the same UI adapters the
            // constructor pointed at this view.
            return new FuturesOrdersController(this, NetOrdersAlerter, OrderTradeLogic, Shell, Host, this, OrdersFormBaseUIAdapters);
        }

        protected override void OrdersControllerInstrumentSelected(object sender, EventArgs<InstrumentData> e)
        {
            // All four amount selectors take the new instrument, including the three that are
            // disabled just below.
            speedAmountOrder.Instrument = e.Value;
            speedAmountOco.Instrument = e.Value;
            speedAmountProfit.Instrument = e.Value;
            speedAmountStopLoss.Instrument = e.Value;

            // After an instrument change the linked-order amount selectors start disabled. They
            // take the new instrument so their amounts match its units.
            speedAmountProfit.Enabled = false;
            speedAmountStopLoss.Enabled = false;
            speedAmountOco.Enabled = false;
            // The info fields are refreshed because they depend on the selected instrument.
            InitializeInfoFields(); //instrument selection changed
        }

        protected override void DoSelectAllocationKey(AllocationKeyInfo allocationKeyInfo)
        {
            // Only the selector is changed here; whatever its change handler does follows from
            // that.
            allocationKeySelector.SelectedAllocationKey = allocationKeyInfo;
        }

        protected override void SetPanelVisibilities(bool showSummary, bool showAccountInstrument, bool showAllocationKey, bool showOrder, bool showRelatedOrdersSelection, bool showIfDoneOrders, bool showOcoOrder)
        {
            // This array and the flag array below are matched by index, so both must keep the same
            // order and length. The buttons and info panels are always shown.
            Control[] p = new Control[] { panelSummary, panelAccountInstrument, panelAllocationKey, panelOrder, panelRelatedOrdersSelection, panelIfDoneOrders, panelOcoOrder, panelButtons, panelInfo };
            // Example: showSummary false and showOcoOrder true hide panelSummary and show
            // panelOcoOrder, while the two trailing true entries keep panelButtons and panelInfo
            // visible.
            bool[] gp = new bool[] { showSummary, showAccountInstrument, showAllocationKey, showOrder, showRelatedOrdersSelection, showIfDoneOrders, showOcoOrder, true, true };
            UpdatePanelUIState(p, gp);
        }

        /// <summary>
        /// Implements <see cref="OrdersFormBase.IsSupportedInstrumentType"/>
        /// </summary>
        protected override bool IsSupportedInstrumentType(InstrumentTypes instrumentType)
        {
            // Only the futures type is accepted, as an exact match.
            return instrumentType == CodeCompatibleInstrumentTypes;
        }

        protected override void DoSetupInfoFields()
        {
            base.DoSetupInfoFields();

            // The estimated total is shown when there is no controller yet, or when the primary
            // order is active.
            infoDetails.SetVisibility("EstimatedTotal",
                                      Controller.Items == null || (Controller.Items.OrderPrimary != null && Controller.Items.OrderPrimary.Active));

            // The margin items are added hidden; DoPopulateInfoFields shows them once a primary
            // order exists.
            InstrumentData instrument = Controller.Items != null ? Controller.Items.TradeLogic.Instrument : null;
            // When no controller exists the instrument is null, and the margin items are still
            // added.
            infoDetails.AddItem(InformationItemInitialMargin, Strings.InformationItemInitialMargin1, instrument, false, false);
            infoDetails.SetVisibility(InformationItemInitialMargin, false);
            infoDetails.AddItem(InformationItemMaintenanceMargin, Strings.InformationItemMaintenanceMargin1, instrument, false, false);
            infoDetails.SetVisibility(InformationItemMaintenanceMargin, false);
        }

        protected override void DoClearInfoFields()
        {
            base.DoClearInfoFields();

            // The base class does not clear the estimated total, so it is cleared here.
            infoDetails.ClearItem("EstimatedTotal");
            // The margin items are cleared together with the estimated total, so margins from an
            // earlier order are not left showing.
            infoDetails.ClearItem(InformationItemInitialMargin);
            infoDetails.ClearItem(InformationItemMaintenanceMargin);
        }

        protected override void DoPopulateInfoFields()
        {
            base.DoPopulateInfoFields();

            // The margins of the primary order are shown once it exists.
            var primaryItem = Controller.Items != null ? Controller.Items.Get(OrderItemType.Primary) as FuturesOpenOrderItem : null;
            // The as cast yields null when the primary item is not a futures order item. That
            // hides the margins the same way a missing primary order does.
            if (primaryItem != null)
            {
                infoDetails.SetCurrency(InformationItemInitialMargin, primaryItem.InitialMargin);
                infoDetails.SetCurrency(InformationItemMaintenanceMargin, primaryItem.MaintenanceMargin);
            }
            // Visibility is set outside the if, so the margins hide again once the primary item is
            // gone. Their last values are not cleared here.
            infoDetails.SetVisibility(InformationItemInitialMargin, primaryItem != null);
            infoDetails.SetVisibility(InformationItemMaintenanceMargin, primaryItem != null);
        }
        #endregion

        #region UI threads methods

        protected override void UpdateTradeSummary()
        {
            //order summary
            textBoxOrderPositionSummary.Text = BuildTradeSummary();
        }
        #endregion
        #endregion

        #region Methods to after change of data

        #region Changed of data - important to  selections
        /// <summary>
        /// Subscribed in InitializeControler, and only when trade logic exists.
        /// </summary>
        private void items_DataChanged(object sender, System.EventArgs e)
        {
            // Any controller data change redraws the whole form.
            UpdateUI(); //important if something changed in controller
        }
        #endregion
        #endregion

        #region Methods
        //Account selected form list 
        private void accountSelector_AccountSelected(object sender, System.EventArgs e)
        {
            if (Controller.Items != null)
            {
                // The account is applied before the allocated accounts, and only when a controller
                // exists.
                SetAccount(clientAccountSelector.SelectedAccountId);

                // Group entries are dropped, so AllocatedAccounts holds only plain accounts. For
                // example, Accounts [G (group), A, B] gives [A, B].
                if (Controller.Items.TradeLogic != null)
                    Controller.Items.TradeLogic.AllocatedAccounts = clientAccountSelector.Accounts.Where(acc => !acc.IsGroup).ToList();


            }
        }

        private void allocationKeySelector_AllocationKeySelectionChanged(object sender, AllocationKeyChangedEventArgs e)
        {
            // Any pending shell message is hidden when the allocation key changes.
            ShellHideMessage(false);
            if (e.IsCreateItemSelected)
            {
                // Choosing the create entry opens the key editor. The rest of the handler still
                // runs with whatever key the selector now holds.
                Shell.LaunchModule("TradeAllocation.AllocationKeyEditor.Display", null, LaunchState.Normal, ModuleStatistics);
            }

            // The key is applied only when both the controller items and their trade logic exist.
            if (Controller.Items != null && Controller.Items.TradeLogic != null)
            {
                AllocationKeyInfo allocationKeyInfo = allocationKeySelector.SelectedAllocationKey;
                // When an existing order is edited and already has an allocation key, that stored
                // key replaces the one the selector reports.
                if (Parameters.IsOrderIdValid && Controller.Items.AllocationKeyId > 0) //update allocation
                {
                    // An AllocationKeyId of zero or less counts as no stored key, so in that case
                    // the selector's choice is kept.
                    allocationKeyInfo = GetAllocationKey(Controller.Items.AllocationKeyId, true);
                }

                // This may set a null key when the selector has none.
                Controller.Items.AllocationKey = allocationKeyInfo;
            }
        }

        private void allocationKeySelector_AutoCheckChanged(object sender, System.EventArgs e)
        {
            // Copies the auto-selection check state into the controller. Before a controller
            // exists, the change is ignored.
            if (Controller.Items != null)
                Controller.Items.AutoAllocationKeySelectionEnabled = allocationKeySelector.AutoChecked;
        }

        private void allocationKeySelector_PreviewItemClicked(object sender, PreviewItemClieckedEventArgs e)
        {
            // The preview needs an instrument. Without one the click does nothing.
            if (Controller.Items == null || Controller.Items.TradeLogic == null || Controller.Items.TradeLogic.Instrument == null)
                return;

            // OrderPrice is the dealer ask for a buy and the dealer bid for a sell. Account falls
            // back to an empty string when none is set.
            var targetParameters = new ModuleParameters {
                        Account = Controller.Items.TradeLogic.Account ?? string.Empty,
                        Amount = Controller.Items.TradeLogic.Amount,
                        BuySell = Controller.Items.TradeLogic.BuySell,
                        OrderPrice = Controller.Items.TradeLogic.BuySell == BuySellType.Buy ? Controller.Items.TradeLogic.DealerAskPrice : Controller.Items.TradeLogic.DealerBidPrice,
                        Cost = Controller.Items.OrderPrimary.Cost
                    };
            // The allocation settings and instrument are copied onto the parameters after
            // construction, because AllocationParameters and Instruments are reached through the
            // created object.
            targetParameters.AllocationParameters.AllocationKeyId = Controller.Items.AllocationKeyId;
            targetParameters.AllocationParameters.PositionBuildUp = Controller.Items.PositionBuildUp;
            targetParameters.Instruments.Add(Controller.Items.TradeLogic.Instrument);
            // The launch passes this module's statistics, as the key-editor launch above does.
            Shell.LaunchModule("TradeAllocation.Preview.Display", targetParameters, LaunchState.Normal, ModuleStatistics);
        }

        #region Changed of data - important to refresh field sometime the controls heave the same type (and there is not enough different between them - there is need of filter action)
        private void instrumentSelector_InstrumentSelected(object sender, CancelEventArgs e)
        {
            // The CancelEventArgs is not read, so this handler never cancels the selection.
            SelectInstrument(instrumentSelector.SelectedInstrumentData);
        }
        #endregion

        #endregion

        #endregion

        #region Implementation new interfaces

        /// <summary>
        /// Registers the primary order's controls with its adapter, after the base registrations.
        /// Each price control pairs an editable up-down with a read-only text box where one exists.
        /// </summary>
        public override void SetupPrimaryUIControls(IOpenOrderItemUIAdapter adapter)
        {
            base.SetupPrimaryUIControls(adapter);

            adapter.RegisterInstrumentSelectorControl(instrumentSelector);
            // The inner account selector is registered, not the client-account wrapper.
            adapter.RegisterAccountSelectorControl(clientAccountSelector.AccountSelector);
            adapter.RegisterSpeedAmountControl(speedAmountOrder);
            adapter.RegisterBuySellSelector(buySellSelector);
            adapter.RegisterOrderTypeSelector(orderTypeSelector);
            adapter.RegisterDurationControl(orderDurationSelector);
            adapter.RegisterPriceControl(priceUpDownOrderPrice, textBoxOrderPrice);
            // The primary limit price has no read-only text box, so null is passed. The same
            // applies to the linked orders.
            adapter.RegisterLimitPriceControl(priceUpDownOrderLimitPrice, null, labelStopLimit);
            // Both trailing up-downs were set to pips mode without rounding in
            // InitializeComponent. Only the trailing diff has a read-only text box.
            adapter.RegisterTrailingStopDiffControl(priceUpDownTrailingStopDiff, textBoxTrailingStopDiff);
            adapter.RegisterTrailingStopStepControl(priceUpDownTrailingStopStep);
            adapter.RegisterOrderPriceLinkIndicator(linkIndicatorOrderPrices);

        }

        public override void SetupProfitUIControls(IOpenOrderItemUIAdapter adapter)
        {
            base.SetupProfitUIControls(adapter);

            adapter.RegisterSpeedAmountControl(speedAmountProfit);
            // The take-profit price has no read-only text box. It has no trailing or limit
            // controls either.
            adapter.RegisterPriceControl(priceUpDownProfitOrderPrice, null);
            adapter.RegisterBuySellSelector(profitOrderBuySellSelector);
            adapter.RegisterOrderTypeSelector(profitOrderTypeSelector);
            adapter.RegisterDurationControl(profitOrderDurationSelector);
            // The take-profit and stop-loss orders also take an expected profit or loss amount.
            // The primary and one-cancels-other orders do not.
            adapter.RegisterProfitLossControl(numericUpDownProfitOrderExpProfit);
        }

        /// <summary>
        /// The stop-loss order is the only linked order that has both an expected-loss box and
        /// trailing and stop-limit controls.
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
        /// Apart from the instrument and account selectors, the OCO order registers the same kinds
        /// of controls as the primary order.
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
        #endregion

        #region Implementation interface FuturesOrderForm

        /// <summary>
        /// Implements <see cref="IOrderFormView.SetSelectedInstrumentData"/>
        /// </summary>
        public void SetSelectedInstrumentData(InstrumentData instrumentData)
        {
            // Sets the instrument shown by the selector from outside the form, through the view
            // interface.
            instrumentSelector.SetSelectedInstrumentData(instrumentData);
        }

        /// <summary>
        /// Exposes the primary amount selector as an IAmountSelector, so callers do not need the
        /// concrete control. The three properties below do the same for the OCO, stop-loss and
        /// take-profit selectors.
        /// </summary>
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

        public Account Account
        {
            // Returns the account chosen in the client-account wrapper, not the inner selector
            // that the adapter registers.
            get { return clientAccountSelector.SelectedAccount; }
        }

        public bool IsCheckBoxTakeProfitChecked()
        {
            // This and the two queries below report the current check state of the take-profit,
            // stop-loss and OCO boxes.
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
        /// Each no-order panel is the first child added to its parent panel, so it is topmost there
        /// and covers any order controls it overlaps. These setters only toggle that cover.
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

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Designer-built layout. It creates every control, applies sizes and texts from the
        /// resources, limits the four order type selectors to futures, and gives the price and
        /// trailing text boxes a read-only background and no tab stop. It also wires the account,
        /// instrument and allocation key events. The expected profit and loss boxes step by 1000 up
        /// to 10,000,000. The validation providers wrapped in BeginInit and EndInit are inherited.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FuturesOrders));
            panelSummary = new System.Windows.Forms.Panel();
            textBoxOrderPositionSummary = new System.Windows.Forms.TextBox();
            panelAccountInstrument = new System.Windows.Forms.Panel();
            clientAccountSelector = new Dalneza.FrontEnd.ClientStation.Controls.ClientAccountSelector();
            instrumentSelector = new Dalneza.FrontEnd.ClientStation.Controls.InstrumentSelectorSingle();
            labelInstrument = new System.Windows.Forms.Label();
            panelOrder = new System.Windows.Forms.Panel();
            priceUpDownOrderLimitPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            labelStopLimit = new System.Windows.Forms.Label();
            priceUpDownTrailingStopDiff = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            linkIndicatorOrderPrices = new Dalneza.FrontEnd.ClientStation.Controls.LinkIndicator();
            labelTralingStopStep = new System.Windows.Forms.Label();
            priceUpDownTrailingStopStep = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            labelTrailingStopDiff = new System.Windows.Forms.Label();
            textBoxTrailingStopDiff = new System.Windows.Forms.TextBox();
            orderTypeSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderTypeSelector();
            buySellSelector = new Dalneza.FrontEnd.ClientStation.Controls.BuySellSelector();
            orderDurationSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector();
            priceUpDownOrderPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            speedAmountOrder = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
            labelBuySell = new System.Windows.Forms.Label();
            labelOrderDuration = new System.Windows.Forms.Label();
            labelOrderPrice = new System.Windows.Forms.Label();
            labelOrderAmount = new System.Windows.Forms.Label();
            labelOrderType = new System.Windows.Forms.Label();
            textBoxOrderPrice = new System.Windows.Forms.TextBox();
            panelButtons = new System.Windows.Forms.Panel();
            buttonCancel = new System.Windows.Forms.Button();
            buttonOK = new System.Windows.Forms.Button();
            panelInfo = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            infoDetails = new Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl();
            colorProvider = new Dalneza.FrontEnd.ClientStation.Controls.ColorProvider(components);
            textBoxOcoOrderPrice = new System.Windows.Forms.TextBox();
            textBoxOcoTrailingDiff = new System.Windows.Forms.TextBox();
            textBoxStopLossTrailingDiff = new System.Windows.Forms.TextBox();
            textBoxStopLossOrderPrice = new System.Windows.Forms.TextBox();
            panelOcoOrder = new System.Windows.Forms.Panel();
            panelNoOco = new System.Windows.Forms.Panel();
            labelNoOco = new System.Windows.Forms.Label();
            checkBoxOco = new System.Windows.Forms.CheckBox();
            labelOcoStopLimitPrice = new System.Windows.Forms.Label();
            priceUpDownOcoStopLimitPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            linkIndicatorOcoOrderPrices = new Dalneza.FrontEnd.ClientStation.Controls.LinkIndicator();
            labelOcoTrailingStep = new System.Windows.Forms.Label();
            priceUpDownOcoTrailingStep = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            labelOcoTrailingDiff = new System.Windows.Forms.Label();
            ocoOrderBuySellSelector = new Dalneza.FrontEnd.ClientStation.Controls.BuySellSelector();
            ocoOrderTypeSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderTypeSelector();
            ocoOrderDurationSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector();
            speedAmountOco = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
            labelOco = new System.Windows.Forms.Label();
            labelOcoOrderPrice = new System.Windows.Forms.Label();
            labelOcoOrderAmount = new System.Windows.Forms.Label();
            labelOcoOrderDuration = new System.Windows.Forms.Label();
            labelOcoOrderType = new System.Windows.Forms.Label();
            labelOcoOrderBuySell = new System.Windows.Forms.Label();
            priceUpDownOcoOrderPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            priceUpDownOcoTrailingDiff = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            panelIfDoneOrders = new System.Windows.Forms.Panel();
            panelNoStopLoss = new System.Windows.Forms.Panel();
            labelNoStopLoss = new System.Windows.Forms.Label();
            panelNoTakeProfit = new System.Windows.Forms.Panel();
            labelNoTakeProfit = new System.Windows.Forms.Label();
            labelStopLossTrailingStep = new System.Windows.Forms.Label();
            stopLossOrderBuySellSelector = new Dalneza.FrontEnd.ClientStation.Controls.BuySellSelector();
            profitOrderBuySellSelector = new Dalneza.FrontEnd.ClientStation.Controls.BuySellSelector();
            profitOrderTypeSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderTypeSelector();
            stopLossOrderTypeSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderTypeSelector();
            stopLossOrderDurationSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector();
            priceUpDownStopLossOrderPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            speedAmountStopLoss = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
            priceUpDownProfitOrderPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            speedAmountProfit = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
            labelStopLossOrderPrice = new System.Windows.Forms.Label();
            labelStopLossOrderAmount = new System.Windows.Forms.Label();
            labelStopLossOrderDuration = new System.Windows.Forms.Label();
            labelStopLossOrderType = new System.Windows.Forms.Label();
            labelStopLossOrderBuySell = new System.Windows.Forms.Label();
            labelProfitOrderPrice = new System.Windows.Forms.Label();
            labelProfitOrderAmount = new System.Windows.Forms.Label();
            labelProfitOrderDuration = new System.Windows.Forms.Label();
            labelProfitOrderType = new System.Windows.Forms.Label();
            labelProfitOrderBuySell = new System.Windows.Forms.Label();
            checkBoxTakeProfit = new System.Windows.Forms.CheckBox();
            checkBoxStopLoss = new System.Windows.Forms.CheckBox();
            profitOrderDurationSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector();
            priceUpDownStopLossTrailingStep = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            linkIndicatorStopLossOrderPrices = new Dalneza.FrontEnd.ClientStation.Controls.LinkIndicator();
            labelProfitOrderExpProfit = new System.Windows.Forms.Label();
            numericUpDownProfitOrderExpProfit = new System.Windows.Forms.NumericUpDown();
            labelStopLoss = new System.Windows.Forms.Label();
            labelTakeProfit = new System.Windows.Forms.Label();
            labelStopLossOrderLimitPrice = new System.Windows.Forms.Label();
            labelStopLossTrailingDiff = new System.Windows.Forms.Label();
            numericUpDownStopLossOrderExpLoss = new System.Windows.Forms.NumericUpDown();
            labelStopLossOrderExpLoss = new System.Windows.Forms.Label();
            priceUpDownStopLossStopLimitPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            priceUpDownStopLossTrailingDiff = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            panelRelatedOrdersSelection = new System.Windows.Forms.Panel();
            panelRelatedRadio = new System.Windows.Forms.Panel();
            radioButtonRelatedOrdersOco = new System.Windows.Forms.RadioButton();
            radioButtonRelatedOrdersIfDone = new System.Windows.Forms.RadioButton();
            radioButtonRelatedOrderNone = new System.Windows.Forms.RadioButton();
            labelRelatedOrderSelection = new System.Windows.Forms.Label();
            panelAllocationKey = new Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel();
            labelAllocationKey = new System.Windows.Forms.Label();
            allocationKeySelector = new Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelector();
            buttonEnable = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(validationProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(validationProviderPrimary)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(validationProviderSecondaryLimitOrder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(validationProviderSecondaryStopOrder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(validationProviderOco)).BeginInit();
            panelSummary.SuspendLayout();
            panelAccountInstrument.SuspendLayout();
            panelOrder.SuspendLayout();
            panelButtons.SuspendLayout();
            panelInfo.SuspendLayout();
            panelOcoOrder.SuspendLayout();
            panelNoOco.SuspendLayout();
            panelIfDoneOrders.SuspendLayout();
            panelNoStopLoss.SuspendLayout();
            panelNoTakeProfit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(numericUpDownProfitOrderExpProfit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(numericUpDownStopLossOrderExpLoss)).BeginInit();
            panelRelatedOrdersSelection.SuspendLayout();
            panelRelatedRadio.SuspendLayout();
            panelAllocationKey.SuspendLayout();
            SuspendLayout();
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
            textBoxOrderPositionSummary.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            textBoxOrderPositionSummary.Name = "textBoxOrderPositionSummary";
            textBoxOrderPositionSummary.ReadOnly = true;
            textBoxOrderPositionSummary.TabStop = false;
            // 
            // panelAccountInstrument
            // 
            panelAccountInstrument.Controls.Add(clientAccountSelector);
            panelAccountInstrument.Controls.Add(instrumentSelector);
            panelAccountInstrument.Controls.Add(labelInstrument);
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
            clientAccountSelector.AccountSelected += new System.EventHandler(accountSelector_AccountSelected);
            // 
            // instrumentSelector
            // 
            resources.ApplyResources(instrumentSelector, "instrumentSelector");
            instrumentSelector.BackColor = System.Drawing.Color.Transparent;
            instrumentSelector.Name = "instrumentSelector";
            instrumentSelector.SelectorFont = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            instrumentSelector.ShowItemDescription = true;
            instrumentSelector.ToolTipProvider = ModuleToolTip;
            instrumentSelector.InstrumentSelected += new System.ComponentModel.CancelEventHandler(instrumentSelector_InstrumentSelected);
            // 
            // labelInstrument
            // 
            resources.ApplyResources(labelInstrument, "labelInstrument");
            labelInstrument.Name = "labelInstrument";
            // 
            // panelOrder
            // 
            panelOrder.Controls.Add(priceUpDownOrderLimitPrice);
            panelOrder.Controls.Add(labelStopLimit);
            panelOrder.Controls.Add(priceUpDownTrailingStopDiff);
            panelOrder.Controls.Add(linkIndicatorOrderPrices);
            panelOrder.Controls.Add(labelTralingStopStep);
            panelOrder.Controls.Add(priceUpDownTrailingStopStep);
            panelOrder.Controls.Add(labelTrailingStopDiff);
            panelOrder.Controls.Add(textBoxTrailingStopDiff);
            panelOrder.Controls.Add(orderTypeSelector);
            panelOrder.Controls.Add(buySellSelector);
            panelOrder.Controls.Add(orderDurationSelector);
            panelOrder.Controls.Add(priceUpDownOrderPrice);
            panelOrder.Controls.Add(speedAmountOrder);
            panelOrder.Controls.Add(labelBuySell);
            panelOrder.Controls.Add(labelOrderDuration);
            panelOrder.Controls.Add(labelOrderPrice);
            panelOrder.Controls.Add(labelOrderAmount);
            panelOrder.Controls.Add(labelOrderType);
            panelOrder.Controls.Add(textBoxOrderPrice);
            resources.ApplyResources(panelOrder, "panelOrder");
            panelOrder.Name = "panelOrder";
            // 
            // priceUpDownOrderLimitPrice
            // 
            resources.ApplyResources(priceUpDownOrderLimitPrice, "priceUpDownOrderLimitPrice");
            priceUpDownOrderLimitPrice.Name = "priceUpDownOrderLimitPrice";
            priceUpDownOrderLimitPrice.UseRounding = false;
            // 
            // labelStopLimit
            // 
            resources.ApplyResources(labelStopLimit, "labelStopLimit");
            labelStopLimit.Name = "labelStopLimit";
            // 
            // priceUpDownTrailingStopDiff
            // 
            resources.ApplyResources(priceUpDownTrailingStopDiff, "priceUpDownTrailingStopDiff");
            priceUpDownTrailingStopDiff.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Pips;
            priceUpDownTrailingStopDiff.Name = "priceUpDownTrailingStopDiff";
            priceUpDownTrailingStopDiff.UseRounding = false;
            // 
            // linkIndicatorOrderPrices
            // 
            resources.ApplyResources(linkIndicatorOrderPrices, "linkIndicatorOrderPrices");
            linkIndicatorOrderPrices.Name = "linkIndicatorOrderPrices";
            // 
            // labelTralingStopStep
            // 
            resources.ApplyResources(labelTralingStopStep, "labelTralingStopStep");
            labelTralingStopStep.Name = "labelTralingStopStep";
            // 
            // priceUpDownTrailingStopStep
            // 
            resources.ApplyResources(priceUpDownTrailingStopStep, "priceUpDownTrailingStopStep");
            priceUpDownTrailingStopStep.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Pips;
            priceUpDownTrailingStopStep.Name = "priceUpDownTrailingStopStep";
            priceUpDownTrailingStopStep.UseRounding = false;
            // 
            // labelTrailingStopDiff
            // 
            resources.ApplyResources(labelTrailingStopDiff, "labelTrailingStopDiff");
            labelTrailingStopDiff.Name = "labelTrailingStopDiff";
            // 
            // textBoxTrailingStopDiff
            // 
            textBoxTrailingStopDiff.BackColor = System.Drawing.Color.White;
            colorProvider.SetBackColorType(textBoxTrailingStopDiff, ColorType.ReadOnlyBackground);
            textBoxTrailingStopDiff.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(textBoxTrailingStopDiff, "textBoxTrailingStopDiff");
            textBoxTrailingStopDiff.Name = "textBoxTrailingStopDiff";
            textBoxTrailingStopDiff.ReadOnly = true;
            textBoxTrailingStopDiff.TabStop = false;
            // 
            // orderTypeSelector
            // 
            orderTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(orderTypeSelector, "orderTypeSelector");
            orderTypeSelector.InstrumentType = CodeCompatibleInstrumentTypes;
            orderTypeSelector.Name = "orderTypeSelector";
            orderTypeSelector.ToolTipProvider = ModuleToolTip;
            // 
            // buySellSelector
            // 
            resources.ApplyResources(buySellSelector, "buySellSelector");
            buySellSelector.Name = "buySellSelector";
            buySellSelector.ToolTipProvider = ModuleToolTip;
            // 
            // orderDurationSelector
            // 
            orderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(orderDurationSelector, "orderDurationSelector");
            orderDurationSelector.Name = "orderDurationSelector";
            orderDurationSelector.ToolTipProvider = ModuleToolTip;
            // 
            // priceUpDownOrderPrice
            // 
            resources.ApplyResources(priceUpDownOrderPrice, "priceUpDownOrderPrice");
            priceUpDownOrderPrice.Name = "priceUpDownOrderPrice";
            priceUpDownOrderPrice.UseRounding = false;
            // 
            // speedAmountOrder
            // 
            resources.ApplyResources(speedAmountOrder, "speedAmountOrder");
            speedAmountOrder.Increment = 1D;
            speedAmountOrder.Name = "speedAmountOrder";
            // 
            // labelBuySell
            // 
            resources.ApplyResources(labelBuySell, "labelBuySell");
            labelBuySell.Name = "labelBuySell";
            // 
            // labelOrderDuration
            // 
            resources.ApplyResources(labelOrderDuration, "labelOrderDuration");
            labelOrderDuration.Name = "labelOrderDuration";
            // 
            // labelOrderPrice
            // 
            resources.ApplyResources(labelOrderPrice, "labelOrderPrice");
            labelOrderPrice.Name = "labelOrderPrice";
            // 
            // labelOrderAmount
            // 
            resources.ApplyResources(labelOrderAmount, "labelOrderAmount");
            labelOrderAmount.Name = "labelOrderAmount";
            // 
            // labelOrderType
            // 
            resources.ApplyResources(labelOrderType, "labelOrderType");
            labelOrderType.Name = "labelOrderType";
            // 
            // textBoxOrderPrice
            // 
            textBoxOrderPrice.BackColor = System.Drawing.Color.White;
            colorProvider.SetBackColorType(textBoxOrderPrice, ColorType.ReadOnlyBackground);
            textBoxOrderPrice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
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
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Name = "buttonCancel";
            // 
            // buttonOK
            // 
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.Name = "buttonOK";
            // 
            // panelInfo
            // 
            panelInfo.Controls.Add(infoDetails);
            resources.ApplyResources(panelInfo, "panelInfo");
            panelInfo.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.Light;
            panelInfo.Name = "panelInfo";
            // 
            // infoDetails
            // 
            resources.ApplyResources(infoDetails, "infoDetails");
            infoDetails.BackColor = System.Drawing.SystemColors.Window;
            infoDetails.Name = "infoDetails";
            // 
            // textBoxOcoOrderPrice
            // 
            textBoxOcoOrderPrice.BackColor = System.Drawing.Color.White;
            colorProvider.SetBackColorType(textBoxOcoOrderPrice, ColorType.ReadOnlyBackground);
            textBoxOcoOrderPrice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(textBoxOcoOrderPrice, "textBoxOcoOrderPrice");
            textBoxOcoOrderPrice.Name = "textBoxOcoOrderPrice";
            textBoxOcoOrderPrice.ReadOnly = true;
            textBoxOcoOrderPrice.TabStop = false;
            // 
            // textBoxOcoTrailingDiff
            // 
            textBoxOcoTrailingDiff.BackColor = System.Drawing.Color.White;
            colorProvider.SetBackColorType(textBoxOcoTrailingDiff, ColorType.ReadOnlyBackground);
            textBoxOcoTrailingDiff.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(textBoxOcoTrailingDiff, "textBoxOcoTrailingDiff");
            textBoxOcoTrailingDiff.Name = "textBoxOcoTrailingDiff";
            textBoxOcoTrailingDiff.ReadOnly = true;
            textBoxOcoTrailingDiff.TabStop = false;
            // 
            // textBoxStopLossTrailingDiff
            // 
            textBoxStopLossTrailingDiff.BackColor = System.Drawing.Color.White;
            colorProvider.SetBackColorType(textBoxStopLossTrailingDiff, ColorType.ReadOnlyBackground);
            textBoxStopLossTrailingDiff.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(textBoxStopLossTrailingDiff, "textBoxStopLossTrailingDiff");
            textBoxStopLossTrailingDiff.Name = "textBoxStopLossTrailingDiff";
            textBoxStopLossTrailingDiff.ReadOnly = true;
            textBoxStopLossTrailingDiff.TabStop = false;
            // 
            // textBoxStopLossOrderPrice
            // 
            textBoxStopLossOrderPrice.BackColor = System.Drawing.Color.White;
            colorProvider.SetBackColorType(textBoxStopLossOrderPrice, ColorType.ReadOnlyBackground);
            textBoxStopLossOrderPrice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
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
            panelOcoOrder.Controls.Add(priceUpDownOcoStopLimitPrice);
            panelOcoOrder.Controls.Add(linkIndicatorOcoOrderPrices);
            panelOcoOrder.Controls.Add(labelOcoTrailingStep);
            panelOcoOrder.Controls.Add(priceUpDownOcoTrailingStep);
            panelOcoOrder.Controls.Add(labelOcoTrailingDiff);
            panelOcoOrder.Controls.Add(ocoOrderBuySellSelector);
            panelOcoOrder.Controls.Add(ocoOrderTypeSelector);
            panelOcoOrder.Controls.Add(ocoOrderDurationSelector);
            panelOcoOrder.Controls.Add(speedAmountOco);
            panelOcoOrder.Controls.Add(labelOco);
            panelOcoOrder.Controls.Add(labelOcoOrderPrice);
            panelOcoOrder.Controls.Add(labelOcoOrderAmount);
            panelOcoOrder.Controls.Add(labelOcoOrderDuration);
            panelOcoOrder.Controls.Add(labelOcoOrderType);
            panelOcoOrder.Controls.Add(labelOcoOrderBuySell);
            panelOcoOrder.Controls.Add(priceUpDownOcoOrderPrice);
            panelOcoOrder.Controls.Add(textBoxOcoOrderPrice);
            panelOcoOrder.Controls.Add(priceUpDownOcoTrailingDiff);
            panelOcoOrder.Controls.Add(textBoxOcoTrailingDiff);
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
            // labelOcoTrailingStep
            // 
            resources.ApplyResources(labelOcoTrailingStep, "labelOcoTrailingStep");
            labelOcoTrailingStep.Name = "labelOcoTrailingStep";
            // 
            // priceUpDownOcoTrailingStep
            // 
            resources.ApplyResources(priceUpDownOcoTrailingStep, "priceUpDownOcoTrailingStep");
            priceUpDownOcoTrailingStep.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Pips;
            priceUpDownOcoTrailingStep.Name = "priceUpDownOcoTrailingStep";
            priceUpDownOcoTrailingStep.UseRounding = false;
            // 
            // labelOcoTrailingDiff
            // 
            resources.ApplyResources(labelOcoTrailingDiff, "labelOcoTrailingDiff");
            labelOcoTrailingDiff.Name = "labelOcoTrailingDiff";
            // 
            // ocoOrderBuySellSelector
            // 
            resources.ApplyResources(ocoOrderBuySellSelector, "ocoOrderBuySellSelector");
            ocoOrderBuySellSelector.Name = "ocoOrderBuySellSelector";
            ocoOrderBuySellSelector.ToolTipProvider = ModuleToolTip;
            // 
            // ocoOrderTypeSelector
            // 
            ocoOrderTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(ocoOrderTypeSelector, "ocoOrderTypeSelector");
            ocoOrderTypeSelector.InstrumentType = CodeCompatibleInstrumentTypes;
            ocoOrderTypeSelector.Name = "ocoOrderTypeSelector";
            ocoOrderTypeSelector.ToolTipProvider = ModuleToolTip;
            // 
            // ocoOrderDurationSelector
            // 
            ocoOrderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(ocoOrderDurationSelector, "ocoOrderDurationSelector");
            ocoOrderDurationSelector.Name = "ocoOrderDurationSelector";
            ocoOrderDurationSelector.ToolTipProvider = ModuleToolTip;
            // 
            // speedAmountOco
            // 
            resources.ApplyResources(speedAmountOco, "speedAmountOco");
            speedAmountOco.Increment = 1D;
            speedAmountOco.Name = "speedAmountOco";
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
            // priceUpDownOcoOrderPrice
            // 
            resources.ApplyResources(priceUpDownOcoOrderPrice, "priceUpDownOcoOrderPrice");
            priceUpDownOcoOrderPrice.Name = "priceUpDownOcoOrderPrice";
            priceUpDownOcoOrderPrice.UseRounding = false;
            // 
            // priceUpDownOcoTrailingDiff
            // 
            resources.ApplyResources(priceUpDownOcoTrailingDiff, "priceUpDownOcoTrailingDiff");
            priceUpDownOcoTrailingDiff.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Pips;
            priceUpDownOcoTrailingDiff.Name = "priceUpDownOcoTrailingDiff";
            priceUpDownOcoTrailingDiff.UseRounding = false;
            // 
            // panelIfDoneOrders
            // 
            panelIfDoneOrders.Controls.Add(panelNoStopLoss);
            panelIfDoneOrders.Controls.Add(panelNoTakeProfit);
            panelIfDoneOrders.Controls.Add(labelStopLossTrailingStep);
            panelIfDoneOrders.Controls.Add(stopLossOrderBuySellSelector);
            panelIfDoneOrders.Controls.Add(profitOrderBuySellSelector);
            panelIfDoneOrders.Controls.Add(profitOrderTypeSelector);
            panelIfDoneOrders.Controls.Add(stopLossOrderTypeSelector);
            panelIfDoneOrders.Controls.Add(stopLossOrderDurationSelector);
            panelIfDoneOrders.Controls.Add(priceUpDownStopLossOrderPrice);
            panelIfDoneOrders.Controls.Add(speedAmountStopLoss);
            panelIfDoneOrders.Controls.Add(priceUpDownProfitOrderPrice);
            panelIfDoneOrders.Controls.Add(speedAmountProfit);
            panelIfDoneOrders.Controls.Add(labelStopLossOrderPrice);
            panelIfDoneOrders.Controls.Add(labelStopLossOrderAmount);
            panelIfDoneOrders.Controls.Add(labelStopLossOrderDuration);
            panelIfDoneOrders.Controls.Add(labelStopLossOrderType);
            panelIfDoneOrders.Controls.Add(labelStopLossOrderBuySell);
            panelIfDoneOrders.Controls.Add(labelProfitOrderPrice);
            panelIfDoneOrders.Controls.Add(labelProfitOrderAmount);
            panelIfDoneOrders.Controls.Add(labelProfitOrderDuration);
            panelIfDoneOrders.Controls.Add(labelProfitOrderType);
            panelIfDoneOrders.Controls.Add(labelProfitOrderBuySell);
            panelIfDoneOrders.Controls.Add(checkBoxTakeProfit);
            panelIfDoneOrders.Controls.Add(checkBoxStopLoss);
            panelIfDoneOrders.Controls.Add(profitOrderDurationSelector);
            panelIfDoneOrders.Controls.Add(priceUpDownStopLossTrailingStep);
            panelIfDoneOrders.Controls.Add(textBoxStopLossOrderPrice);
            panelIfDoneOrders.Controls.Add(linkIndicatorStopLossOrderPrices);
            panelIfDoneOrders.Controls.Add(labelProfitOrderExpProfit);
            panelIfDoneOrders.Controls.Add(numericUpDownProfitOrderExpProfit);
            panelIfDoneOrders.Controls.Add(labelStopLoss);
            panelIfDoneOrders.Controls.Add(labelTakeProfit);
            panelIfDoneOrders.Controls.Add(labelStopLossOrderLimitPrice);
            panelIfDoneOrders.Controls.Add(labelStopLossTrailingDiff);
            panelIfDoneOrders.Controls.Add(numericUpDownStopLossOrderExpLoss);
            panelIfDoneOrders.Controls.Add(labelStopLossOrderExpLoss);
            panelIfDoneOrders.Controls.Add(priceUpDownStopLossStopLimitPrice);
            panelIfDoneOrders.Controls.Add(priceUpDownStopLossTrailingDiff);
            panelIfDoneOrders.Controls.Add(textBoxStopLossTrailingDiff);
            resources.ApplyResources(panelIfDoneOrders, "panelIfDoneOrders");
            panelIfDoneOrders.Name = "panelIfDoneOrders";
            // 
            // panelNoStopLoss
            // 
            resources.ApplyResources(panelNoStopLoss, "panelNoStopLoss");
            panelNoStopLoss.Controls.Add(labelNoStopLoss);
            panelNoStopLoss.Name = "panelNoStopLoss";
            // 
            // labelNoStopLoss
            // 
            labelNoStopLoss.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(labelNoStopLoss, "labelNoStopLoss");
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
            labelNoTakeProfit.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(labelNoTakeProfit, "labelNoTakeProfit");
            labelNoTakeProfit.Name = "labelNoTakeProfit";
            // 
            // labelStopLossTrailingStep
            // 
            resources.ApplyResources(labelStopLossTrailingStep, "labelStopLossTrailingStep");
            labelStopLossTrailingStep.Name = "labelStopLossTrailingStep";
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
            // profitOrderTypeSelector
            // 
            profitOrderTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(profitOrderTypeSelector, "profitOrderTypeSelector");
            profitOrderTypeSelector.InstrumentType = CodeCompatibleInstrumentTypes;
            profitOrderTypeSelector.Name = "profitOrderTypeSelector";
            profitOrderTypeSelector.ToolTipProvider = ModuleToolTip;
            // 
            // stopLossOrderTypeSelector
            // 
            stopLossOrderTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(stopLossOrderTypeSelector, "stopLossOrderTypeSelector");
            stopLossOrderTypeSelector.InstrumentType = CodeCompatibleInstrumentTypes;
            stopLossOrderTypeSelector.Name = "stopLossOrderTypeSelector";
            stopLossOrderTypeSelector.ToolTipProvider = ModuleToolTip;
            // 
            // stopLossOrderDurationSelector
            // 
            stopLossOrderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(stopLossOrderDurationSelector, "stopLossOrderDurationSelector");
            stopLossOrderDurationSelector.Name = "stopLossOrderDurationSelector";
            stopLossOrderDurationSelector.ToolTipProvider = ModuleToolTip;
            // 
            // priceUpDownStopLossOrderPrice
            // 
            resources.ApplyResources(priceUpDownStopLossOrderPrice, "priceUpDownStopLossOrderPrice");
            priceUpDownStopLossOrderPrice.Name = "priceUpDownStopLossOrderPrice";
            priceUpDownStopLossOrderPrice.UseRounding = false;
            // 
            // speedAmountStopLoss
            // 
            resources.ApplyResources(speedAmountStopLoss, "speedAmountStopLoss");
            speedAmountStopLoss.Increment = 1D;
            speedAmountStopLoss.Name = "speedAmountStopLoss";
            // 
            // priceUpDownProfitOrderPrice
            // 
            resources.ApplyResources(priceUpDownProfitOrderPrice, "priceUpDownProfitOrderPrice");
            priceUpDownProfitOrderPrice.Name = "priceUpDownProfitOrderPrice";
            priceUpDownProfitOrderPrice.UseRounding = false;
            // 
            // speedAmountProfit
            // 
            resources.ApplyResources(speedAmountProfit, "speedAmountProfit");
            speedAmountProfit.Increment = 1D;
            speedAmountProfit.Name = "speedAmountProfit";
            // 
            // labelStopLossOrderPrice
            // 
            resources.ApplyResources(labelStopLossOrderPrice, "labelStopLossOrderPrice");
            labelStopLossOrderPrice.Name = "labelStopLossOrderPrice";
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
            // checkBoxTakeProfit
            // 
            resources.ApplyResources(checkBoxTakeProfit, "checkBoxTakeProfit");
            checkBoxTakeProfit.Name = "checkBoxTakeProfit";
            // 
            // checkBoxStopLoss
            // 
            resources.ApplyResources(checkBoxStopLoss, "checkBoxStopLoss");
            checkBoxStopLoss.Name = "checkBoxStopLoss";
            // 
            // profitOrderDurationSelector
            // 
            profitOrderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(profitOrderDurationSelector, "profitOrderDurationSelector");
            profitOrderDurationSelector.Name = "profitOrderDurationSelector";
            profitOrderDurationSelector.ToolTipProvider = ModuleToolTip;
            // 
            // priceUpDownStopLossTrailingStep
            // 
            resources.ApplyResources(priceUpDownStopLossTrailingStep, "priceUpDownStopLossTrailingStep");
            priceUpDownStopLossTrailingStep.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Pips;
            priceUpDownStopLossTrailingStep.Name = "priceUpDownStopLossTrailingStep";
            priceUpDownStopLossTrailingStep.UseRounding = false;
            // 
            // linkIndicatorStopLossOrderPrices
            // 
            resources.ApplyResources(linkIndicatorStopLossOrderPrices, "linkIndicatorStopLossOrderPrices");
            linkIndicatorStopLossOrderPrices.Name = "linkIndicatorStopLossOrderPrices";
            // 
            // labelProfitOrderExpProfit
            // 
            resources.ApplyResources(labelProfitOrderExpProfit, "labelProfitOrderExpProfit");
            labelProfitOrderExpProfit.Name = "labelProfitOrderExpProfit";
            // 
            // numericUpDownProfitOrderExpProfit
            // 
            numericUpDownProfitOrderExpProfit.Increment = new decimal(new int[] { 1000, 0, 0, 0 });
            resources.ApplyResources(numericUpDownProfitOrderExpProfit, "numericUpDownProfitOrderExpProfit");
            numericUpDownProfitOrderExpProfit.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            numericUpDownProfitOrderExpProfit.Name = "numericUpDownProfitOrderExpProfit";
            // 
            // labelStopLoss
            // 
            resources.ApplyResources(labelStopLoss, "labelStopLoss");
            labelStopLoss.Name = "labelStopLoss";
            // 
            // labelTakeProfit
            // 
            resources.ApplyResources(labelTakeProfit, "labelTakeProfit");
            labelTakeProfit.Name = "labelTakeProfit";
            // 
            // labelStopLossOrderLimitPrice
            // 
            resources.ApplyResources(labelStopLossOrderLimitPrice, "labelStopLossOrderLimitPrice");
            labelStopLossOrderLimitPrice.Name = "labelStopLossOrderLimitPrice";
            // 
            // labelStopLossTrailingDiff
            // 
            resources.ApplyResources(labelStopLossTrailingDiff, "labelStopLossTrailingDiff");
            labelStopLossTrailingDiff.Name = "labelStopLossTrailingDiff";
            // 
            // numericUpDownStopLossOrderExpLoss
            // 
            numericUpDownStopLossOrderExpLoss.Increment = new decimal(new int[] { 1000, 0, 0, 0 });
            resources.ApplyResources(numericUpDownStopLossOrderExpLoss, "numericUpDownStopLossOrderExpLoss");
            numericUpDownStopLossOrderExpLoss.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            numericUpDownStopLossOrderExpLoss.Name = "numericUpDownStopLossOrderExpLoss";
            // 
            // labelStopLossOrderExpLoss
            // 
            resources.ApplyResources(labelStopLossOrderExpLoss, "labelStopLossOrderExpLoss");
            labelStopLossOrderExpLoss.Name = "labelStopLossOrderExpLoss";
            // 
            // priceUpDownStopLossStopLimitPrice
            // 
            resources.ApplyResources(priceUpDownStopLossStopLimitPrice, "priceUpDownStopLossStopLimitPrice");
            priceUpDownStopLossStopLimitPrice.Name = "priceUpDownStopLossStopLimitPrice";
            priceUpDownStopLossStopLimitPrice.UseRounding = false;
            // 
            // priceUpDownStopLossTrailingDiff
            // 
            resources.ApplyResources(priceUpDownStopLossTrailingDiff, "priceUpDownStopLossTrailingDiff");
            priceUpDownStopLossTrailingDiff.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Pips;
            priceUpDownStopLossTrailingDiff.Name = "priceUpDownStopLossTrailingDiff";
            priceUpDownStopLossTrailingDiff.UseRounding = false;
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
            // panelAllocationKey
            // 
            panelAllocationKey.Controls.Add(labelAllocationKey);
            panelAllocationKey.Controls.Add(allocationKeySelector);
            resources.ApplyResources(panelAllocationKey, "panelAllocationKey");
            panelAllocationKey.Name = "panelAllocationKey";
            // 
            // labelAllocationKey
            // 
            resources.ApplyResources(labelAllocationKey, "labelAllocationKey");
            labelAllocationKey.Name = "labelAllocationKey";
            // 
            // allocationKeySelector
            // 
            resources.ApplyResources(allocationKeySelector, "allocationKeySelector");
            allocationKeySelector.CheckBoxAutoAnchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            allocationKeySelector.CheckboxAutoLocation = new System.Drawing.Point(207, -1);
            allocationKeySelector.CheckboxAutoWithd = 105;
            allocationKeySelector.CheckBoxPositionBuildUpAnchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            allocationKeySelector.CheckboxPositionBuildupLocation = new System.Drawing.Point(308, -1);
            allocationKeySelector.CheckboxPositionBuildupTooltip = "";
            allocationKeySelector.CheckboxPositionBuildupVisible = false;
            allocationKeySelector.CheckboxPositionBuildupWidth = 190;
            allocationKeySelector.ComboBoxAnchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            allocationKeySelector.ComboBoxWidth = 165;
            allocationKeySelector.Name = "allocationKeySelector";
            allocationKeySelector.PreviewButtonLocation = new System.Drawing.Point(167, -1);
            allocationKeySelector.PreviewButtonShowArrow = false;
            allocationKeySelector.ToolTipProvider = ModuleToolTip;
            allocationKeySelector.ViewMode = Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelectorViewMode.Compact;
            allocationKeySelector.AutoCheckChanged += new System.EventHandler(allocationKeySelector_AutoCheckChanged);
            allocationKeySelector.AllocationKeySelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.AllocationKeyChangedEventArgs>(allocationKeySelector_AllocationKeySelectionChanged);
            allocationKeySelector.PreviewItemClicked += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.PreviewItemClieckedEventArgs>(allocationKeySelector_PreviewItemClicked);
            // 
            // buttonEnable
            // 
            resources.ApplyResources(buttonEnable, "buttonEnable");
            buttonEnable.Name = "buttonEnable";
            // 
            // FuturesOrders
            // 
            AllowDrop = true;
            colorProvider.SetBackColorType(this, ColorType.ModuleBackground);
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
            Name = "FuturesOrders";
            ModuleResizable = false;
            ((System.ComponentModel.ISupportInitialize)(validationProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(validationProviderPrimary)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(validationProviderSecondaryLimitOrder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(validationProviderSecondaryStopOrder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(validationProviderOco)).EndInit();
            panelSummary.ResumeLayout(false);
            panelSummary.PerformLayout();
            panelAccountInstrument.ResumeLayout(false);
            panelAccountInstrument.PerformLayout();
            panelOrder.ResumeLayout(false);
            panelOrder.PerformLayout();
            panelButtons.ResumeLayout(false);
            panelInfo.ResumeLayout(false);
            panelInfo.PerformLayout();
            panelOcoOrder.ResumeLayout(false);
            panelOcoOrder.PerformLayout();
            panelNoOco.ResumeLayout(false);
            panelIfDoneOrders.ResumeLayout(false);
            panelIfDoneOrders.PerformLayout();
            panelNoStopLoss.ResumeLayout(false);
            panelNoTakeProfit.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(numericUpDownProfitOrderExpProfit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(numericUpDownStopLossOrderExpLoss)).EndInit();
            panelRelatedOrdersSelection.ResumeLayout(false);
            panelRelatedRadio.ResumeLayout(false);
            panelAllocationKey.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
