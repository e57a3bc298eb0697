/*
 * Order-entry form for instruments of type CFD, SFD and MFD. It lays out panels for account and
 * instrument, allocation key, the primary order, if-done take-profit and stop-loss orders, an OCO
 * order, buttons and an info grid. Order logic lives in the base class, the controller made by
 * CreateController and the UI adapters, which get their controls from the Setup*UIControls
 * overrides. Changes in Controller.Items come back through items_DataChanged and items_DmaChanged,
 * which refresh the caption, price labels and UI. The info grid is filled by the Do*InfoFields
 * overrides. The constructor must run InitializeComponent before it registers controls, and
 * ModuleInitialize builds the controller before it initializes the selectors.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.InformationDetails;
using Dalneza.FrontEnd.ClientStation.Controls.InformationDetails;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.FrontEnd.ClientStation.UI;
using Dalneza.FrontEnd.ClientStation.UI;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using DateTime=System.DateTime;
using static Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary>
	/// Through IOrderFormView the controller can read check box states, the amount selectors and
	/// the selected account, and can show or hide the "no take profit", "no stop loss" and "no OCO"
	/// placeholder panels without reaching the controls directly.
	/// </summary>
	public class CfdOrders : OrdersFormBase, IOrderFormView
	{
		#region Constants
		/// <summary>
		/// Keys of the extra info-grid items. DoSetupInfoFields adds them, DoPopulateInfoFields
		/// sets and shows them, and DoClearInfoFields clears them. The same string must be used in
		/// all three places, or an item is never found.
		/// </summary>
		const string InformationItemMargin = "Margin";
		const string InformationItemEstimatedInterest = "EstimatedInterest";
		const string InformationItemEstimatedBorrowingCost = "EstimatedBorrowingCost";
		#endregion Constants

		/// <summary>
		/// Bitwise union of the three instrument types; the constructor passes the same union to
		/// the base as the supported types.
		/// </summary>
		private const InstrumentTypes CodeCompatibleInstrumentTypes = InstrumentTypes.CFD | InstrumentTypes.SFD | InstrumentTypes.MFD;

		#region Panel Controls

		/// <summary>
		/// Owns the ColorProvider created in InitializeComponent; Dispose releases it when the form
		/// is disposed.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Panel panelSummary;
		private System.Windows.Forms.TextBox textBoxOrderPositionSummary;

		private System.Windows.Forms.Panel panelAccountInstrument;
		private System.Windows.Forms.Label labelInstrument;

		private System.Windows.Forms.Panel panelOrder;

		private System.Windows.Forms.Panel panelRelatedOrdersSelection;
		private System.Windows.Forms.Panel panelRelatedRadio;
		private System.Windows.Forms.RadioButton radioButtonRelatedOrdersOco;
		private System.Windows.Forms.RadioButton radioButtonRelatedOrdersIfDone;
		private System.Windows.Forms.RadioButton radioButtonRelatedOrderNone;
		private System.Windows.Forms.Label labelRelatedOrderSelection;

		private System.Windows.Forms.Panel panelIfDoneOrders;

		private System.Windows.Forms.Label labelStopLossOrderExpLoss;
		private System.Windows.Forms.NumericUpDown numericUpDownStopLossOrderExpLoss;

		private System.Windows.Forms.Label labelStopLossOrderPrice;
		private System.Windows.Forms.Label labelStopLossOrderAmount;
		private System.Windows.Forms.Label labelStopLossOrderDuration;
		private System.Windows.Forms.Label labelStopLossOrderType;
		private System.Windows.Forms.Label labelStopLossOrderBuySell;

		private System.Windows.Forms.Label labelProfitOrderExpProfit;
		private System.Windows.Forms.NumericUpDown numericUpDownProfitOrderExpProfit;

		private System.Windows.Forms.Label labelProfitOrderPrice;
		private System.Windows.Forms.Label labelProfitOrderAmount;
		private System.Windows.Forms.Label labelProfitOrderDuration;
		private System.Windows.Forms.Label labelProfitOrderType;
		private System.Windows.Forms.Label labelProfitOrderBuySell;
		private System.Windows.Forms.CheckBox checkBoxTakeProfit;
		private System.Windows.Forms.CheckBox checkBoxStopLoss;
		private System.Windows.Forms.Label labelStopLoss;
		private System.Windows.Forms.Label labelTakeProfit;

		private System.Windows.Forms.Label labelPrice;
		private System.Windows.Forms.Label labelAmount;
		private System.Windows.Forms.Label labelDuration;
		private System.Windows.Forms.Label labelOrderType;
		private System.Windows.Forms.Label labelBuySell;

		private System.Windows.Forms.Panel panelOcoOrder;
		private System.Windows.Forms.Label labelOco;

		private System.Windows.Forms.Label labelOcoOrderPrice;
		private System.Windows.Forms.Label labelOcoOrderAmount;
		private System.Windows.Forms.Label labelOcoOrderDuration;
		private System.Windows.Forms.Label labelOcoOrderType;
		private System.Windows.Forms.Label labelOcoOrderBuySell;

		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Panel panelButtons;
		private Panel panelNoTakeProfit;
		private Label labelNoTakeProfit;
		private Panel panelNoStopLoss;
		private Label labelNoStopLoss;
		/// <summary>
		/// Collapsible panel that holds infoDetails, the grid of margin, interest, borrowing cost,
		/// expiry date and price items.
		/// </summary>
		private CollapsiblePanel panelInfo;
		private Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl infoDetails;
		/// <summary>
		/// Read-only estimated CFD price. It is visible only while the trade logic reports a dirty
		/// price and no position id is given. The primary adapter fills it in DoPopulateInfoFields.
		/// </summary>
		private TextBox textBoxEstCFDPrice;
		private Label labelEstCFDPrice;

		#region Controls
		private PriceUpDown priceUpDownOrderPrice;
		private PriceUpDown priceUpDownStopLossOrderPrice;
		private PriceUpDown priceUpDownProfitOrderPrice;
		private PriceUpDown priceUpDownOcoOrderPrice;
		private ColorProvider colorProvider;
		private OrderDurationSelector ocoOrderDurationSelector;
		private OrderDurationSelector stopLossOrderDurationSelector;
		private OrderDurationSelector profitOrderDurationSelector;
		private OrderDurationSelector orderDurationSelector;
		private OrderTypeSelector orderTypeSelector;
		private OrderTypeSelector stopLossOrderTypeSelector;
		private OrderTypeSelector profitOrderTypeSelector;
		private OrderTypeSelector ocoOrderTypeSelector;
		private BuySellSelector buySellSelector;
		private BuySellSelector profitOrderBuySellSelector;
		private BuySellSelector stopLossOrderBuySellSelector;
		private BuySellSelector ocoOrderBuySellSelector;
		private Label labelTrailingStopDiff;
		private PriceUpDown priceUpDownTrailingStopDiff;
		private TextBox textBoxTrailingStopDiff;
		private Label labelTralingStopStep;
		private PriceUpDown priceUpDownTrailingStopStep;


		/// <summary>
		/// Registered with the primary adapter and given the trailing-stop tooltip in the
		/// constructor; the stop-loss and OCO link indicators are handled the same way.
		/// </summary>
		private LinkIndicator linkIndicatorOrderPrices;
		#endregion Controls

		#region Trailing Stop Controls
		/// <summary>
		/// Read-only twin of a PriceUpDown. Each of these text boxes is registered together with
		/// its up-down in a single RegisterPriceControl or RegisterTrailingStopDiffControl call.
		/// </summary>
		private TextBox textBoxOrderPrice;
		private Label labelOcoTrailingStep;
		private PriceUpDown priceUpDownOcoTrailingStep;
		private Label labelOcoTrailingDiff;
		private PriceUpDown priceUpDownOcoTrailingDiff;
		private TextBox textBoxOcoTrailingDiff;
		private TextBox textBoxOcoOrderPrice;
		private PriceUpDown priceUpDownStopLossTrailingStep;
		private Label labelStopLossTrailingStep;
		private Label labelStopLossTrailingDiff;
		private PriceUpDown priceUpDownStopLossTrailingDiff;
		private TextBox textBoxStopLossTrailingDiff;
		private TextBox textBoxStopLossOrderPrice;
		private LinkIndicator linkIndicatorOcoOrderPrices;
		private LinkIndicator linkIndicatorStopLossOrderPrices;
		#endregion Trailing Stop Controls

		/// <summary>
		/// Each of the four amount selectors receives the instrument on every instrument selection.
		/// The profit, stop-loss and OCO selectors are then disabled until their check boxes enable
		/// them.
		/// </summary>
		private AmountSelector speedAmountOrder;
		private AmountSelector speedAmountProfit;
		private AmountSelector speedAmountOco;
		private AmountSelector speedAmountStopLoss;
		private Label labelStopLossOrderLimitPrice;
		private PriceUpDown priceUpDownStopLossStopLimitPrice;
		private Label labelOcoStopLimitPrice;
		private PriceUpDown priceUpDownOcoStopLimitPrice;
		private Label labelStopLimit;
		private PriceUpDown priceUpDownOrderLimitPrice;
		private InstrumentSelectorSingle instrumentSelector;
		private ClientAccountSelector clientAccountSelector;
		private MinSizePanel panelAllocationKey;
		private AllocationKeySelector allocationKeySelector;
		private Label labelAllocationKey;

		private Panel panelNoOco;
		private Label labelNoOco;
		private CheckBox checkBoxOco;
		private Button buttonEnable;
		#endregion Panel Controls

		#region constructor

		/// <summary>
		/// Parameterless entry point. It builds a CfdOrderTradeLogic from the global services with
		/// a null ISynchronizeInvoke, then chains on to supply the remaining collaborators.
		/// </summary>
		public CfdOrders()
		: this(new CfdOrderTradeLogic(ClientStation.Services, ClientStation.Services.GetService<IPositionsAndOrdersCache>(), (ISynchronizeInvoke)null))
		{
		}

		/// <summary>
		/// Fills in the default position cache helper, log, alerter, cache and client information
		/// from ClientStation services.
		/// </summary>
		private CfdOrders(IOrderTradeLogic orderTradeLogic)
		: this(orderTradeLogic, new PositionCacheHelper(), ClientStation.Log, new NetOrdersAlerter(ClientStation.Services, true), ClientStation.Services.GetService<IPositionsAndOrdersCache>(), ClientStation.Services.GetService<IClientInformation>())
		{
		}

		/// <summary>
		/// The same orderTradeLogic instance goes to the base, to the TradeSummaryBuilder and to
		/// OrdersFormBaseUIAdapters, so the form, the summary and the adapters all work on one
		/// trade logic.
		/// </summary>
		protected CfdOrders(IOrderTradeLogic orderTradeLogic, IPositionCacheHelper positionCacheHelper, ILog log, INetOrdersAlerter netOrdersAlerter, 
			IPositionsAndOrdersCache positionsAndOrdersCache, IClientInformation clientInformation)
			: base(InstrumentTypes.CFD | InstrumentTypes.SFD | InstrumentTypes.MFD, orderTradeLogic, positionCacheHelper, log, netOrdersAlerter, positionsAndOrdersCache, clientInformation, 
			    new UIHelperNonStaticWrapper(), new TradeSummaryBuilder(new PositionCacheHelper(), orderTradeLogic), new OrdersFormBaseUIAdapters(orderTradeLogic))
		{
			// Must come first: every later call in this constructor reads control fields that only
			// exist after this call; otherwise nulls would be registered.
			InitializeComponent();

			// Hands this form to the adapter set built in the base call; the Setup*UIControls
			// overrides below are what supply each adapter with its controls.
			OrdersFormBaseUIAdapters.SetUIDelegation(this);

			// Only a CfdOrderTradeLogic raises DmaChanged, so with any other IOrderTradeLogic
			// there is no DMA subscription and items_DmaChanged never runs.
			var logic = orderTradeLogic as CfdOrderTradeLogic;
			if (logic != null)
			{
				logic.DmaChanged += items_DmaChanged;
			}

			// Font-based autoscaling against a 6x13 base is set after the controls exist, so that
			// it applies to the finished layout.
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			// The two null arguments leave those slots of the general registration empty.
			RegisterGeneralControls(clientAccountSelector, allocationKeySelector, instrumentSelector, buttonOK, buttonEnable, buttonCancel, panelInfo, infoDetails, null, null, labelAmount);

			RegisterRelatedOrderControls(checkBoxStopLoss, checkBoxTakeProfit, checkBoxOco, radioButtonRelatedOrderNone, radioButtonRelatedOrdersIfDone, radioButtonRelatedOrdersOco, labelTakeProfit, labelStopLoss, labelOco, labelNoTakeProfit, labelNoStopLoss, labelNoOco, labelProfitOrderAmount, labelStopLossOrderAmount, labelOcoOrderAmount);

			RegisterPanelControls(panelSummary, panelAccountInstrument, panelAllocationKey, panelOrder, panelRelatedOrdersSelection, panelIfDoneOrders, panelOcoOrder);

			// All three link indicators get the same trailing-stop tooltip text.
			ModuleSetToolTip(linkIndicatorOrderPrices, ClientStation.Strings.ToolTipTrailingStopLinkIndicator);
			ModuleSetToolTip(linkIndicatorStopLossOrderPrices, ClientStation.Strings.ToolTipTrailingStopLinkIndicator);
			ModuleSetToolTip(linkIndicatorOcoOrderPrices, ClientStation.Strings.ToolTipTrailingStopLinkIndicator);
		}

		#endregion constructor

		/// <summary>
		/// Disposes the component container (and so the ColorProvider) only on an explicit dispose,
		/// then lets the base dispose the controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		/// <summary>
		/// Runs once the module is hosted: it builds the controller, initializes the account and
		/// instrument selectors and the buy/sell labels, and starts the base initialization.
		/// </summary>
		protected override void ModuleInitialize()
		{
			// Set this form's CancelButton property to cancel button. This way ESC key behaves as if cancel
			// button was clicked, but this is not done for OK button as Enter key behaves differently depending
			// on what is the active control. If active control is multiline text box, Enter doesn't trigger the
			// default button behaviour. Note that IButtonControl is used, which Button class implements.
			if (ParentForm != null)
			{
				ParentForm.CancelButton = buttonCancel;
			}
			// Creates the controller and subscribes to its data changes before any selector is
			// initialized; the selector handlers still check Controller.Items for null.
			InitializeControler();

			// Subscribed before Initialize so a sizing request raised during initialization is
			// handled; the handler detaches itself on first use, so the layout shift happens at
			// most once.
			clientAccountSelector.ManualSizingRequired += clientAccountSelector_ManualSizingRequired;

			// ModuleProperties.AccountId preselects the account; the selector is limited to the
			// supported instrument types.
			clientAccountSelector.Initialize(ClientInformation, SupportedInstrumentTypes, ModuleProperties.AccountId, -1, -3);

			allocationKeySelector.ClientInformation = this.ClientInformation;

			instrumentSelector.Initialize(Shell, null, Shell.Instruments, SupportedInstrumentTypes, ForexOptionStrategyTypes.None, InstrumentDisplayMode.All);
			// The icon shown for the current item is the category icon derived from the combined
			// supported types.
			instrumentSelector.SetCurrentItemImageIndex(ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentData.GetInstrumentCategory(SupportedInstrumentTypes))));

			BeginInitialization();

			UIHelper.SetupBuySell(labelBuySell, buySellSelector);
			UIHelper.SetupBuySell(labelOcoOrderBuySell, ocoOrderBuySellSelector);
			UIHelper.SetupBuySell(labelProfitOrderBuySell, profitOrderBuySellSelector);
			UIHelper.SetupBuySell(labelStopLossOrderBuySell, stopLossOrderBuySellSelector);
		}

		/// <summary>
		/// Chooses the first focused control. With no valid instrument it focuses the instrument
		/// selector. Otherwise it focuses the price when the passed amount is valid and positive,
		/// and the amount selector when it is not; for example, amount 0 focuses speedAmountOrder.
		/// </summary>
		protected override Control GetControlToFocusOnCreation()
		{
			if (instrumentSelector.SelectedInstrumentData == null || !instrumentSelector.SelectedInstrumentData.IsValid)
				return instrumentSelector;

			return Parameters.IsAmountValid && Parameters.Amount > 0 ? priceUpDownOrderPrice : speedAmountOrder;
		}

		/// <summary>
		/// The DataChanged handler is attached only if the controller already has Items here; when
		/// Items is null at this point, items_DataChanged never runs for this controller.
		/// </summary>
		protected override void InitializeControler()
		{
			base.InitializeControler();
			if (Controller.Items != null)
			{
				Controller.Items.DataChanged += items_DataChanged;
			}
		}

		/// <summary>
		/// Returns false when selection is disabled or the instrument is null. It returns true if
		/// the instrument is tradable as CFD, SFD or MFD, which is a wider test than its own Type.
		/// </summary>
		protected override bool CanSelectInstrument(InstrumentData instrument)
		{
			if (!CanSelectInstruments)
				return false;
			if (instrument == null)
				return false;

			if (instrument.IsTradableAs(InstrumentTypes.CFD))
				return true;

			if (instrument.IsTradableAs(InstrumentTypes.SFD))
				return true;

			if (instrument.IsTradableAs(InstrumentTypes.MFD))
				return true;
			return false;
		}

		#region overrides

		/// <summary>
		/// The form is passed twice, filling two separate constructor roles of the controller,
		/// together with the shared adapters and trade logic.
		/// </summary>
		protected override IOrdersFormBaseController CreateController()
		{
			return new CfdOrdersController(this, NetOrdersAlerter, OrderTradeLogic, Shell, Host, this, OrdersFormBaseUIAdapters);
		}

		// Consigning all required controls' properties to the controller in one step
		protected override void OrdersControllerInstrumentSelected(object sender, EventArgs<InstrumentData> e)
		{
			speedAmountOrder.Instrument = e.Value;
			speedAmountOco.Instrument = e.Value;
			speedAmountProfit.Instrument = e.Value;
			speedAmountStopLoss.Instrument = e.Value;

			// disable profit and loss speed amounts, as they are subsequently enabled by watching Enabled state of checkboxes
			speedAmountProfit.Enabled = false;
			speedAmountStopLoss.Enabled = false;
			speedAmountOco.Enabled = false;

			// The order-type choices of all four selectors follow the instrument type.
			orderTypeSelector.InstrumentType = e.Value.Type;
			profitOrderTypeSelector.InstrumentType = e.Value.Type;
			stopLossOrderTypeSelector.InstrumentType = e.Value.Type;
			ocoOrderTypeSelector.InstrumentType = e.Value.Type;

			// enable radio buttons
			radioButtonRelatedOrderNone.Enabled = true;
			radioButtonRelatedOrdersIfDone.Enabled = true;
			radioButtonRelatedOrdersOco.Enabled = true;
			// Runs last, so the info grid is rebuilt after all controls reflect the new
			// instrument.
			InitializeInfoFields();
		}


		/// <summary>
		/// The position build-up check box is enabled only when an actual key is selected; a null
		/// key disables it.
		/// </summary>
		protected override void DoSelectAllocationKey(AllocationKeyInfo allocationKeyInfo)
		{
			allocationKeySelector.SelectedAllocationKey = allocationKeyInfo;
			allocationKeySelector.CheckboxPositionBuildupEnabled = allocationKeyInfo != null;
		}

		/// <summary>
		/// The two arrays are parallel and must keep the same order and length. panelButtons and
		/// panelInfo are always shown, whatever the flags say.
		/// </summary>
		protected override void SetPanelVisibilities(bool showSummary, bool showAccountInstrument, bool showAllocationKey, bool showOrder, bool showRelatedOrdersSelection, bool showIfDoneOrders, bool showOcoOrder)
		{
			Panel[] panelControls = new Panel[] { panelSummary, panelAccountInstrument, panelAllocationKey, panelOrder, panelRelatedOrdersSelection, panelIfDoneOrders, panelOcoOrder, panelButtons, panelInfo };
			bool[] panelvisibility = new bool[] { showSummary, showAccountInstrument, showAllocationKey, showOrder, showRelatedOrdersSelection, showIfDoneOrders, showOcoOrder, true, true };

			UpdatePanelUIState(panelControls, panelvisibility);
		}

		/// <summary>
		/// Exact equality, not a flag test: CFD, SFD or MFD alone return true, while a combined
		/// value such as CFD|SFD returns false.
		/// </summary>
		protected override bool IsSupportedInstrumentType(InstrumentTypes instrumentType)
		{
			switch (instrumentType)
			{
				case InstrumentTypes.CFD:
				case InstrumentTypes.SFD:
					return true;
				default:
					return instrumentType == InstrumentTypes.MFD;
			}
		}

		/// <summary>
		/// Adds the CFD-specific items hidden; DoPopulateInfoFields shows them once values exist.
		/// The estimated nominal value is shown when there are no Items yet or the primary order is
		/// active.
		/// </summary>
		protected override void DoSetupInfoFields()
		{
			base.DoSetupInfoFields();
			InstrumentData instrument = Controller.Items != null
			                            	? Controller.Items.TradeLogic.Instrument
			                            	: null;

			infoDetails.SetVisibility(InformationItemEstimatedNominalValue,
			                          Controller.Items == null || Controller.Items.OrderPrimary != null && Controller.Items.OrderPrimary.Active);

			infoDetails.AddItem(InformationItemMargin, Strings.InformationItemMargin1, instrument, false, false);
			infoDetails.SetVisibility(InformationItemMargin, false);

			infoDetails.AddItem(InformationItemEstimatedInterest, Strings.InformationItemEstimatedInterest1, instrument, false, false);
			infoDetails.SetVisibility(InformationItemEstimatedInterest, false);

			infoDetails.AddItem(InformationItemEstimatedBorrowingCost, Strings.InformationItemEstimatedBorrowingCost, instrument, false, false);
			infoDetails.SetVisibility(InformationItemEstimatedBorrowingCost, false);

			infoDetails.AddItem(InformationItemExpiryDate, ClientStation.Strings.InformationItemExpiryDate, false);
			infoDetails.SetVisibility(InformationItemExpiryDate, false);
		}

		/// <summary>
		/// Last-traded price is shown only for plain CFD instruments, not for SFD or MFD.
		/// </summary>
		protected override void DoSetupPriceInfoFields()
		{
			base.DoSetupPriceInfoFields();
			infoDetails.SetVisibility(InformationItemLastTraded,
			                          Controller.Items != null && Controller.Items.TradeLogic.Instrument != null &&
			                          Controller.Items.TradeLogic.Instrument.Type == InstrumentTypes.CFD);
		}

		/// <summary>
		/// Clears the values of the extra items after the base clears its own; the items themselves
		/// stay in the grid.
		/// </summary>
		protected override void DoClearInfoFields()
		{
			base.DoClearInfoFields();
			infoDetails.ClearItem(InformationItemMargin);
			infoDetails.ClearItem(InformationItemEstimatedInterest);
			infoDetails.ClearItem(InformationItemEstimatedBorrowingCost);
			infoDetails.ClearItem(InformationItemExpiryDate);
		}

		/// <summary>
		/// Fills the info grid after the base. Margin is shown whenever a primary item exists.
		/// Interest is hidden for MFD. Borrowing cost needs a CFD sell on an account with borrowing
		/// cost enabled and short trading allowed. Expiry date is shown only for MFD.
		/// </summary>
		protected override void DoPopulateInfoFields()
		{
			base.DoPopulateInfoFields();

			var adapter = OrdersFormBaseUIAdapters.OrderPrimaryUIAdapter;
			// The primary adapter may be absent, in which case the estimated CFD price is left
			// untouched.
			adapter?.PopulateEstimatedCFDPrice(textBoxEstCFDPrice, labelEstCFDPrice);

			InstrumentData instrument = Controller.Items != null ? Controller.Items.TradeLogic.Instrument : null;

			bool isInstrumentCC = instrument != null && instrument.Type == InstrumentTypes.MFD;

			// Direct cast, so the primary item, when present, must be a CfdOpenOrderItem.
			CfdOpenOrderItem primaryItem = Controller.Items != null ? (CfdOpenOrderItem) Controller.Items.Get(OrderItemType.Primary) : null;
			if (primaryItem != null)
			{
				infoDetails.SetCurrency(InformationItemMargin, primaryItem.Margin);
				infoDetails.SetVisibility(InformationItemMargin, true);

				SetEstimatedInterest(InformationItemEstimatedInterest, primaryItem.Interest, primaryItem.PriceValidity);
				infoDetails.SetVisibility(InformationItemEstimatedInterest, !isInstrumentCC);

				SetBorrowingCost(InformationItemEstimatedBorrowingCost, primaryItem.BorrowingCost, primaryItem.PriceValidity, primaryItem.BuySell);
				bool borrowingCostInfoVisible = instrument != null
				                                && instrument.Type == InstrumentTypes.CFD
				                                && buySellSelector.BuySell == BuySellType.Sell
				                                && clientAccountSelector.SelectedAccount.IsBorrowingCostEnabled
				                                && !instrument.IsShortTradeDisabled;
				infoDetails.SetVisibility(InformationItemEstimatedBorrowingCost, borrowingCostInfoVisible);
			}

			// DateTime.MinValue stands in when there is no instrument; the item is hidden in that
			// case because isInstrumentCC is false.
			infoDetails.SetUtcDateTimeTextAndTooltip(InformationItemExpiryDate, instrument != null ? instrument.ExpiryDate : DateTime.MinValue, DateTimeFormatType.DateOnly);
			infoDetails.SetVisibility(InformationItemExpiryDate, isInstrumentCC);
		}

		/// <summary>
		/// Writes formatted interest to the info item, or an empty string when there is no valid
		/// price. It uses 2 decimals when the absolute value is at least 0.01 and 3 otherwise:
		/// -0.02 shows 2 decimals and 0.004 shows 3.
		/// </summary>
		private void SetEstimatedInterest(string key, double interest, PriceValidity validity)
		{
			string text;
			if (validity != PriceValidity.NoValidPrice)
			{
				int decimals = Math.Abs(interest) >= 0.01d ? 2 : 3;
				Types.HorizontalAlignment ha;
				text = Formatting.FormatInterestCurrency(interest, null, decimals, null, validity, out ha);
			}
			else
				text = string.Empty;
			infoDetails.SetValue(key, text);
		}

		/// <summary>
		/// Text is produced only for a valid price on a sell item; a buy item or NoValidPrice
		/// yields an empty string. Visibility is decided separately from the buy/sell selector in
		/// DoPopulateInfoFields.
		/// </summary>
		private void SetBorrowingCost(string key, double borrowingCost, PriceValidity validity, BuySellType buySell)
		{
			string text;

			if (validity != PriceValidity.NoValidPrice
			    && buySell == BuySellType.Sell)
			{
				Types.HorizontalAlignment ha;
				text = Formatting.FormatBorrowingCostCurrency(borrowingCost, null, validity, out ha);
			}
			else
				text = string.Empty;
			infoDetails.SetValue(key, text);
		}

		/// <summary>
		/// Rebuilds the read-only summary text box from the base summary builder on each call.
		/// </summary>
		protected override void UpdateTradeSummary()
		{
			textBoxOrderPositionSummary.Text = BuildTradeSummary();
		}
		#endregion overrides

		#region events handling
		/// <summary>
		/// Reacts to every trade-data change. It appends the DMA mode text to the caption when
		/// either the price or the account is DMA, refreshes the UI only when the trade data is
		/// valid, and switches the price labels between share-price and CFD-price wording on every
		/// change.
		/// </summary>
		private void items_DataChanged(object sender, EventArgs e)
		{
			string dmaText = Controller.Items.TradeLogic.IsDmaPrice | clientAccountSelector.SelectedAccount.IsDmaAccount
			                 	? " " + ClientStation.Strings.DirectMarketAccessMode
			                 	: string.Empty;
			ShellSetCaption(ModuleItem.DisplayName + dmaText);
			if (Controller.Items.TradeLogic.IsTradeDataValid)
			{
				UpdateUI();
			}

			CfdOpenOrderItem primaryCfd = Controller.Items.Get(OrderItemType.Primary) as CfdOpenOrderItem;
			// Goes through CfdItems to reach the underlying CfdTradeLogic, whose dirty-price flag
			// chooses the label set.
			if ((((OrderTradeLogic) CfdItems).TradeLogic as CfdTradeLogic).IsDirtyPrice)
			{
				labelEstCFDPrice.Visible = !Parameters.IsPositionIdValid;
				textBoxEstCFDPrice.Visible = !Parameters.IsPositionIdValid;
				labelPrice.Text = Strings.SharePriceWShortCut + ":";
				labelProfitOrderPrice.Text = Strings.SharePrice + ":";
				labelStopLossOrderPrice.Text = Strings.SharePrice + ":";
				labelOcoOrderPrice.Text = Strings.SharePrice + ":";
			}
			else
			{
				labelEstCFDPrice.Visible = false;
				textBoxEstCFDPrice.Visible = false;
				labelPrice.Text = Strings.CFDPriceWShortCut + ":";
				labelProfitOrderPrice.Text = Strings.CFDPrice + ":";
				labelStopLossOrderPrice.Text = Strings.CFDPrice + ":";
				labelOcoOrderPrice.Text = Strings.CFDPrice + ":";
			}
		}

		/// <summary>
		/// Forwards the selector's choice to the base selection logic.
		/// </summary>
		private void instrumentSelector_InstrumentSelected(object sender, CancelEventArgs e)
		{
			SelectInstrument(instrumentSelector.SelectedInstrumentData);
		}

		/// <summary>
		/// Does nothing until the controller has Items. Group entries are filtered out, so only
		/// real accounts become the allocated accounts, as a new list on each selection.
		/// </summary>
		private void accountSelector_AccountSelected(object sender, EventArgs e)
		{
			if (Controller.Items != null)
			{
				SetAccount(clientAccountSelector.SelectedAccountId);
				if (Controller.Items.TradeLogic != null)
				{
					Controller.Items.TradeLogic.AllocatedAccounts = clientAccountSelector.Accounts.Where(acc => !acc.IsGroup).ToList();
				}
			}
		}

		/// <summary>
		/// Always hides the current shell message. Choosing the create entry opens the allocation
		/// key editor in a new module without returning early, so the key assignment below still
		/// runs.
		/// </summary>
		private void allocationKeySelector_AllocationKeySelectionChanged(object sender, AllocationKeyChangedEventArgs e)
		{
			ShellHideMessage(false);
			if (e.IsCreateItemSelected)
				Shell.LaunchModule("TradeAllocation.AllocationKeyEditor.Display", null, LaunchState.ForceNew, ModuleStatistics);

			if (Controller.Items != null && Controller.Items.TradeLogic != null)
			{
				var allocKey = allocationKeySelector.SelectedAllocationKey;
				if (Parameters.IsOrderIdValid && Controller.Items.AllocationKeyId > 0)
				{
					// AllocationKeySelector.SelectedAllocationKey may return null id if it was not created from pool, e.g. it will return null in case of SmartPool selection.
					// (assigned in the PopulateAllocationKeySelector() method)
					// This might be a problem for us here because we need that allocation key to set the TradeLogic, and if it's not set, the TradeLogic(NetPosition) ends up with 0
					// allocation key ID, which will be sent to the server, and this might lead the order to be discarded by the NetProcessor. And even in that case the GUI did not
					// reflect the appropriate allocation key. 
					allocKey = GetAllocationKey(Controller.Items.AllocationKeyId, true);
				}
				// For an existing order with a stored key id above 0, the key set here is the one
				// reloaded by id, not the selector's.
				Controller.Items.AllocationKey = allocKey;
			}
		}

		/// <summary>
		/// Mirrors the selector's auto check box into Controller.Items; ignored while there are no
		/// Items.
		/// </summary>
		private void allocationKeySelector_AutoCheckChanged(object sender, EventArgs e)
		{
			if (Controller.Items != null)
			{
				Controller.Items.AutoAllocationKeySelectionEnabled = allocationKeySelector.AutoChecked;
			}
		}

		/// <summary>
		/// Mirrors the position build-up check box into Controller.Items, with the same guard.
		/// </summary>
		private void allocationKeySelector_PositionBuildUpCheckChanged(object sender, EventArgs e)
		{
			if (Controller.Items != null)
			{
				Controller.Items.PositionBuildUp = allocationKeySelector.PositionBuildUpChecked;
			}
		}

		/// <summary>
		/// Opens the allocation preview for the current order. It does nothing without trade logic
		/// or an instrument. The price is the dealer ask for a buy and the dealer bid for a sell
		/// (ask 101.2, bid 101.0, buy gives 101.2). A null account becomes an empty string.
		/// OrderPrimary must exist, because its Cost is read.
		/// </summary>
		private void allocationKeySelector_PreviewItemClicked(object sender, PreviewItemClieckedEventArgs e)
		{
			if (Controller.Items == null || Controller.Items.TradeLogic == null || Controller.Items.TradeLogic.Instrument == null)
				return;

			var moduleParameters = new ModuleParameters
			                       	{
			                       		Account = Controller.Items.TradeLogic.Account ?? string.Empty,
			                       		Amount = Controller.Items.TradeLogic.Amount,
			                       		BuySell = Controller.Items.TradeLogic.BuySell,
			                       		OrderPrice = Controller.Items.TradeLogic.BuySell == BuySellType.Buy
			                       		             	? Controller.Items.TradeLogic.DealerAskPrice
			                       		             	: Controller.Items.TradeLogic.DealerBidPrice,
			                       		Cost = Controller.Items.OrderPrimary.Cost
			                       	};
			moduleParameters.AllocationParameters.AllocationKeyId = Controller.Items.AllocationKeyId;
			moduleParameters.AllocationParameters.PositionBuildUp = Controller.Items.PositionBuildUp;
			moduleParameters.Instruments.Add(Controller.Items.TradeLogic.Instrument);

			Shell.LaunchModule("TradeAllocation.Preview.Display", moduleParameters, LaunchState.ForceNew, ModuleStatistics);
		}
		#endregion

		/// <summary>
		/// Null whenever the controller's Items is not a CfdOrderTradeLogic.
		/// </summary>
		private CfdOrderTradeLogic CfdItems { get { return Controller.Items as CfdOrderTradeLogic; } }

		/// <summary>
		/// Unlike items_DataChanged, this refreshes the UI without checking whether the trade data
		/// is valid.
		/// </summary>
		private void items_DmaChanged(object sender, System.EventArgs args)
		{
			UpdateUI();
		}

		#region ManualClientAccountSelectorSize

		/// <summary>
		/// Adjusts the layout once, when the selector asks for manual sizing. It detaches itself
		/// first, so it runs only once even if it returns early. The label is aligned with
		/// labelInstrument plus 3 pixels, and the selector takes the width left of its maximum.
		/// </summary>
		private void clientAccountSelector_ManualSizingRequired(object sender, System.EventArgs e)
		{
			clientAccountSelector.ManualSizingRequired -= clientAccountSelector_ManualSizingRequired;

			IClientInformation clientInformation = this.ClientInformation;
			if (clientInformation == null)
				return;

			clientAccountSelector.SetLabelWidth(labelInstrument.Width + 3);
			clientAccountSelector.SetSelectorWidth(clientAccountSelector.MaximumSize.Width - labelInstrument.Bounds.Right);


			// With more than one client, the selector grows by its own height (24 becomes 48), and
			// every panel below, plus the preferred module size, moves down by that amount.
			if ((clientInformation.Clients != null) && (clientInformation.Clients.Count > 1))
			{
				//EnableAllClientsSelection

				int selectorHeightDif = clientAccountSelector.Height;

				panelAccountInstrument.Height += selectorHeightDif;
				clientAccountSelector.Height += selectorHeightDif;

				labelInstrument.Top += selectorHeightDif;
				instrumentSelector.Top += selectorHeightDif;
				panelAllocationKey.Top += selectorHeightDif;

				panelOrder.Top += selectorHeightDif;
				panelRelatedOrdersSelection.Top += selectorHeightDif;
				panelIfDoneOrders.Top += selectorHeightDif;
				panelOcoOrder.Top += selectorHeightDif;
				panelButtons.Top += selectorHeightDif;
				panelInfo.Top += selectorHeightDif;

				this.ModulePreferredSize = new ModuleSize(this.Width, this.Height + selectorHeightDif);

			}
			else if ((clientInformation.Accounts != null) && (clientInformation.Clients != null) && (clientInformation.Accounts.Count <= 1) && (clientInformation.Clients.Count <= 1))
			{
				//!EnableAllClientsSelection

				if (!clientInformation.Accounts.Any(account => account.IsSharedAccount))
				{
					int selectorHeightDif = clientAccountSelector.Height;

					panelAccountInstrument.Height -= selectorHeightDif;
					labelInstrument.Top -= selectorHeightDif;

					instrumentSelector.Top -= selectorHeightDif;

					clientAccountSelector.SendToBack();
					panelAllocationKey.Top -= selectorHeightDif;

					panelOrder.Top -= selectorHeightDif;
					panelRelatedOrdersSelection.Top -= selectorHeightDif;
					panelIfDoneOrders.Top -= selectorHeightDif;
					panelOcoOrder.Top -= selectorHeightDif;
					panelButtons.Top -= selectorHeightDif;
					panelInfo.Top -= selectorHeightDif;
					this.ModulePreferredSize = new ModuleSize(this.Width, this.Height - selectorHeightDif);
				}
			}
		}


		#endregion ManualClientAccountSelectorSize

		#region provide UI elements to adapter
		/// <summary>
		/// Base registration runs first. The account selector's inner AccountSelector is registered
		/// rather than the composite control, and the limit price has no read-only twin, only its
		/// label.
		/// </summary>
		public override void SetupPrimaryUIControls(IOpenOrderItemUIAdapter adapter)
		{
			base.SetupPrimaryUIControls(adapter);

			adapter.RegisterInstrumentSelectorControl(this.instrumentSelector);
			adapter.RegisterAccountSelectorControl(this.clientAccountSelector.AccountSelector);
			adapter.RegisterSpeedAmountControl(this.speedAmountOrder);
			adapter.RegisterPriceControl(this.priceUpDownOrderPrice, this.textBoxOrderPrice);
			adapter.RegisterBuySellSelector(this.buySellSelector);
			adapter.RegisterOrderTypeSelector(this.orderTypeSelector);
			adapter.RegisterDurationControl(this.orderDurationSelector);
			adapter.RegisterTrailingStopDiffControl(this.priceUpDownTrailingStopDiff, this.textBoxTrailingStopDiff);
			adapter.RegisterTrailingStopStepControl(this.priceUpDownTrailingStopStep);
			adapter.RegisterOrderPriceLinkIndicator(this.linkIndicatorOrderPrices);

			adapter.RegisterLimitPriceControl(this.priceUpDownOrderLimitPrice, null, this.labelStopLimit);
		}

		/// <summary>
		/// The take-profit leg registers no read-only price text box, trailing-stop controls or
		/// link indicator, unlike the stop-loss and OCO legs.
		/// </summary>
		public override void SetupProfitUIControls(IOpenOrderItemUIAdapter adapter)
		{
			base.SetupProfitUIControls(adapter);
			adapter.RegisterSpeedAmountControl(this.speedAmountProfit);
			adapter.RegisterPriceControl(this.priceUpDownProfitOrderPrice);
			adapter.RegisterBuySellSelector(this.profitOrderBuySellSelector);
			adapter.RegisterOrderTypeSelector(this.profitOrderTypeSelector);
			adapter.RegisterDurationControl(this.profitOrderDurationSelector);
			adapter.RegisterProfitLossControl(this.numericUpDownProfitOrderExpProfit);
		}

		/// <summary>
		/// Stop-loss leg: price with read-only twin, expected loss, trailing-stop difference and
		/// step, link indicator and stop-limit price.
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
		/// OCO leg: the same controls as the stop-loss leg except that no expected profit or loss
		/// control is registered.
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
		#endregion provide UI elements to adapter

		#region IOrderFormView
		/// <summary>
		/// Lets the controller set the instrument in the selector directly.
		/// </summary>
		public void SetSelectedInstrumentData(InstrumentData instrumentData)
		{
			instrumentSelector.SetSelectedInstrumentData(instrumentData);
		}

		/// <summary>
		/// Return the same amount selectors that the adapters registered, so the view and the
		/// adapters act on the same controls.
		/// </summary>
		public IAmountSelector AmountOrder { get { return speedAmountOrder; } }
		public IAmountSelector AmountOco { get { return speedAmountOco; } }
		public IAmountSelector AmountStopLoss { get { return speedAmountStopLoss; } }
		public IAmountSelector AmountProfit { get { return speedAmountProfit; } }


		public Account Account
		{
			get { return clientAccountSelector.SelectedAccount; }
		}

		/// <summary>
		/// Report the live check box states of the optional take-profit, stop-loss and OCO legs.
		/// </summary>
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
		/// Toggle the greyed placeholder panels that cover a leg while it is not in use.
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


		#region Designer Code
		/// <summary>
		/// Builds the control tree from this form's localized resources and attaches the selector
		/// event handlers defined above. Both expected profit and loss boxes step by 1000 up to
		/// 10,000,000. Layout stays suspended until every child is added and then resumes.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CfdOrders));
			this.panelSummary = new System.Windows.Forms.Panel();
			this.textBoxOrderPositionSummary = new System.Windows.Forms.TextBox();
			this.panelAccountInstrument = new System.Windows.Forms.Panel();
			this.clientAccountSelector = new Dalneza.FrontEnd.ClientStation.Controls.ClientAccountSelector();
			this.instrumentSelector = new Dalneza.FrontEnd.ClientStation.Controls.InstrumentSelectorSingle();
			this.labelInstrument = new System.Windows.Forms.Label();
			this.panelOrder = new System.Windows.Forms.Panel();
			this.labelStopLimit = new System.Windows.Forms.Label();
			this.linkIndicatorOrderPrices = new Dalneza.FrontEnd.ClientStation.Controls.LinkIndicator();
			this.labelTralingStopStep = new System.Windows.Forms.Label();
			this.priceUpDownTrailingStopStep = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
			this.labelTrailingStopDiff = new System.Windows.Forms.Label();
			this.buySellSelector = new Dalneza.FrontEnd.ClientStation.Controls.BuySellSelector();
			this.orderTypeSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderTypeSelector();
			this.orderDurationSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector();
			this.speedAmountOrder = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
			this.labelPrice = new System.Windows.Forms.Label();
			this.labelAmount = new System.Windows.Forms.Label();
			this.labelDuration = new System.Windows.Forms.Label();
			this.labelOrderType = new System.Windows.Forms.Label();
			this.labelBuySell = new System.Windows.Forms.Label();
			this.labelEstCFDPrice = new System.Windows.Forms.Label();
			this.textBoxEstCFDPrice = new System.Windows.Forms.TextBox();
			this.priceUpDownOrderPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
			this.textBoxOrderPrice = new System.Windows.Forms.TextBox();
			this.textBoxTrailingStopDiff = new System.Windows.Forms.TextBox();
			this.priceUpDownOrderLimitPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
			this.priceUpDownTrailingStopDiff = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
			this.panelRelatedOrdersSelection = new System.Windows.Forms.Panel();
			this.panelRelatedRadio = new System.Windows.Forms.Panel();
			this.radioButtonRelatedOrdersOco = new System.Windows.Forms.RadioButton();
			this.radioButtonRelatedOrdersIfDone = new System.Windows.Forms.RadioButton();
			this.radioButtonRelatedOrderNone = new System.Windows.Forms.RadioButton();
			this.labelRelatedOrderSelection = new System.Windows.Forms.Label();
			this.panelIfDoneOrders = new System.Windows.Forms.Panel();
			this.panelNoStopLoss = new System.Windows.Forms.Panel();
			this.labelNoStopLoss = new System.Windows.Forms.Label();
			this.panelNoTakeProfit = new System.Windows.Forms.Panel();
			this.labelNoTakeProfit = new System.Windows.Forms.Label();
			this.labelStopLossTrailingStep = new System.Windows.Forms.Label();
			this.stopLossOrderBuySellSelector = new Dalneza.FrontEnd.ClientStation.Controls.BuySellSelector();
			this.profitOrderBuySellSelector = new Dalneza.FrontEnd.ClientStation.Controls.BuySellSelector();
			this.profitOrderTypeSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderTypeSelector();
			this.stopLossOrderTypeSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderTypeSelector();
			this.stopLossOrderDurationSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector();
			this.priceUpDownStopLossOrderPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
			this.speedAmountStopLoss = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
			this.priceUpDownProfitOrderPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
			this.speedAmountProfit = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
			this.labelStopLossOrderPrice = new System.Windows.Forms.Label();
			this.labelStopLossOrderAmount = new System.Windows.Forms.Label();
			this.labelStopLossOrderDuration = new System.Windows.Forms.Label();
			this.labelStopLossOrderType = new System.Windows.Forms.Label();
			this.labelStopLossOrderBuySell = new System.Windows.Forms.Label();
			this.labelProfitOrderExpProfit = new System.Windows.Forms.Label();
			this.numericUpDownProfitOrderExpProfit = new System.Windows.Forms.NumericUpDown();
			this.labelProfitOrderPrice = new System.Windows.Forms.Label();
			this.labelProfitOrderAmount = new System.Windows.Forms.Label();
			this.labelProfitOrderDuration = new System.Windows.Forms.Label();
			this.labelProfitOrderType = new System.Windows.Forms.Label();
			this.labelProfitOrderBuySell = new System.Windows.Forms.Label();
			this.checkBoxTakeProfit = new System.Windows.Forms.CheckBox();
			this.checkBoxStopLoss = new System.Windows.Forms.CheckBox();
			this.labelStopLoss = new System.Windows.Forms.Label();
			this.labelTakeProfit = new System.Windows.Forms.Label();
			this.profitOrderDurationSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector();
			this.numericUpDownStopLossOrderExpLoss = new System.Windows.Forms.NumericUpDown();
			this.labelStopLossOrderExpLoss = new System.Windows.Forms.Label();
			this.textBoxStopLossOrderPrice = new System.Windows.Forms.TextBox();
			this.linkIndicatorStopLossOrderPrices = new Dalneza.FrontEnd.ClientStation.Controls.LinkIndicator();
			this.priceUpDownStopLossTrailingDiff = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
			this.labelStopLossOrderLimitPrice = new System.Windows.Forms.Label();
			this.labelStopLossTrailingDiff = new System.Windows.Forms.Label();
			this.priceUpDownStopLossStopLimitPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
			this.priceUpDownStopLossTrailingStep = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
			this.textBoxStopLossTrailingDiff = new System.Windows.Forms.TextBox();
			this.panelOcoOrder = new System.Windows.Forms.Panel();
			this.panelNoOco = new System.Windows.Forms.Panel();
			this.labelNoOco = new System.Windows.Forms.Label();
			this.checkBoxOco = new System.Windows.Forms.CheckBox();
			this.labelOcoStopLimitPrice = new System.Windows.Forms.Label();
			this.linkIndicatorOcoOrderPrices = new Dalneza.FrontEnd.ClientStation.Controls.LinkIndicator();
			this.labelOcoTrailingStep = new System.Windows.Forms.Label();
			this.priceUpDownOcoTrailingStep = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
			this.labelOcoTrailingDiff = new System.Windows.Forms.Label();
			this.ocoOrderBuySellSelector = new Dalneza.FrontEnd.ClientStation.Controls.BuySellSelector();
			this.ocoOrderTypeSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderTypeSelector();
			this.ocoOrderDurationSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector();
			this.speedAmountOco = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
			this.labelOco = new System.Windows.Forms.Label();
			this.labelOcoOrderPrice = new System.Windows.Forms.Label();
			this.labelOcoOrderAmount = new System.Windows.Forms.Label();
			this.labelOcoOrderDuration = new System.Windows.Forms.Label();
			this.labelOcoOrderType = new System.Windows.Forms.Label();
			this.labelOcoOrderBuySell = new System.Windows.Forms.Label();
			this.priceUpDownOcoOrderPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
			this.textBoxOcoOrderPrice = new System.Windows.Forms.TextBox();
			this.priceUpDownOcoStopLimitPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
			this.textBoxOcoTrailingDiff = new System.Windows.Forms.TextBox();
			this.priceUpDownOcoTrailingDiff = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.panelButtons = new System.Windows.Forms.Panel();
			this.buttonEnable = new System.Windows.Forms.Button();
			this.panelInfo = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
			this.infoDetails = new Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl();
			this.colorProvider = new Dalneza.FrontEnd.ClientStation.Controls.ColorProvider(this.components);
			this.panelAllocationKey = new Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel();
			this.allocationKeySelector = new Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelector();
			this.labelAllocationKey = new System.Windows.Forms.Label();
			this.panelSummary.SuspendLayout();
			this.panelAccountInstrument.SuspendLayout();
			this.panelOrder.SuspendLayout();
			this.panelRelatedOrdersSelection.SuspendLayout();
			this.panelRelatedRadio.SuspendLayout();
			this.panelIfDoneOrders.SuspendLayout();
			this.panelNoStopLoss.SuspendLayout();
			this.panelNoTakeProfit.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownProfitOrderExpProfit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownStopLossOrderExpLoss)).BeginInit();
			this.panelOcoOrder.SuspendLayout();
			this.panelNoOco.SuspendLayout();
			this.panelButtons.SuspendLayout();
            this.panelInfo.SuspendLayout();
			this.panelAllocationKey.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelSummary
			// 
			this.panelSummary.Controls.Add(this.textBoxOrderPositionSummary);
			resources.ApplyResources(this.panelSummary, "panelSummary");
			this.panelSummary.Name = "panelSummary";
			// 
			// textBoxOrderPositionSummary
			// 
			resources.ApplyResources(this.textBoxOrderPositionSummary, "textBoxOrderPositionSummary");
			this.textBoxOrderPositionSummary.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxOrderPositionSummary, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
			this.textBoxOrderPositionSummary.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxOrderPositionSummary.Name = "textBoxOrderPositionSummary";
			this.textBoxOrderPositionSummary.ReadOnly = true;
			this.textBoxOrderPositionSummary.TabStop = false;
			// 
			// panelAccountInstrument
			// 
            this.panelAccountInstrument.Controls.Add(this.clientAccountSelector);
			this.panelAccountInstrument.Controls.Add(this.instrumentSelector);
			this.panelAccountInstrument.Controls.Add(this.labelInstrument);
			resources.ApplyResources(this.panelAccountInstrument, "panelAccountInstrument");
			this.panelAccountInstrument.Name = "panelAccountInstrument";
			// 
			// clientAccountSelector
			// 
			resources.ApplyResources(this.clientAccountSelector, "clientAccountSelector");
			this.clientAccountSelector.EnableAllClientsSelection = true;
			this.clientAccountSelector.BackColor = System.Drawing.Color.Transparent;
			this.clientAccountSelector.Name = "clientAccountSelector";
			this.clientAccountSelector.AccountSelected += new System.EventHandler(this.accountSelector_AccountSelected);
			// 
			// instrumentSelector
			// 
			this.instrumentSelector.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.instrumentSelector, "instrumentSelector");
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
			// panelOrder
			// 
			this.panelOrder.Controls.Add(this.labelStopLimit);
			this.panelOrder.Controls.Add(this.linkIndicatorOrderPrices);
			this.panelOrder.Controls.Add(this.labelTralingStopStep);
			this.panelOrder.Controls.Add(this.priceUpDownTrailingStopStep);
			this.panelOrder.Controls.Add(this.labelTrailingStopDiff);
			this.panelOrder.Controls.Add(this.buySellSelector);
			this.panelOrder.Controls.Add(this.orderTypeSelector);
			this.panelOrder.Controls.Add(this.orderDurationSelector);
			this.panelOrder.Controls.Add(this.speedAmountOrder);
			this.panelOrder.Controls.Add(this.labelPrice);
			this.panelOrder.Controls.Add(this.labelAmount);
			this.panelOrder.Controls.Add(this.labelDuration);
			this.panelOrder.Controls.Add(this.labelOrderType);
			this.panelOrder.Controls.Add(this.labelBuySell);
			this.panelOrder.Controls.Add(this.labelEstCFDPrice);
			this.panelOrder.Controls.Add(this.textBoxEstCFDPrice);
			this.panelOrder.Controls.Add(this.priceUpDownOrderPrice);
			this.panelOrder.Controls.Add(this.textBoxOrderPrice);
			this.panelOrder.Controls.Add(this.textBoxTrailingStopDiff);
			this.panelOrder.Controls.Add(this.priceUpDownOrderLimitPrice);
			this.panelOrder.Controls.Add(this.priceUpDownTrailingStopDiff);
			resources.ApplyResources(this.panelOrder, "panelOrder");
			this.panelOrder.Name = "panelOrder";
			// 
			// labelStopLimit
			// 
			resources.ApplyResources(this.labelStopLimit, "labelStopLimit");
			this.labelStopLimit.Name = "labelStopLimit";
			// 
			// linkIndicatorOrderPrices
			// 
			resources.ApplyResources(this.linkIndicatorOrderPrices, "linkIndicatorOrderPrices");
			this.linkIndicatorOrderPrices.Name = "linkIndicatorOrderPrices";
			// 
			// labelTralingStopStep
			// 
			resources.ApplyResources(this.labelTralingStopStep, "labelTralingStopStep");
			this.labelTralingStopStep.Name = "labelTralingStopStep";
			// 
			// priceUpDownTrailingStopStep
			// 
			resources.ApplyResources(this.priceUpDownTrailingStopStep, "priceUpDownTrailingStopStep");
			this.priceUpDownTrailingStopStep.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Regular;
			this.priceUpDownTrailingStopStep.Name = "priceUpDownTrailingStopStep";
			this.priceUpDownTrailingStopStep.UseRounding = false;
			// 
			// labelTrailingStopDiff
			// 
			resources.ApplyResources(this.labelTrailingStopDiff, "labelTrailingStopDiff");
			this.labelTrailingStopDiff.Name = "labelTrailingStopDiff";
			// 
			// buySellSelector
			// 
			resources.ApplyResources(this.buySellSelector, "buySellSelector");
			this.buySellSelector.Name = "buySellSelector";
			this.buySellSelector.ToolTipProvider = base.ModuleToolTip;
			// 
			// orderTypeSelector
			// 
			this.orderTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.orderTypeSelector, "orderTypeSelector");
			this.orderTypeSelector.Name = "orderTypeSelector";
			this.orderTypeSelector.ToolTipProvider = base.ModuleToolTip;
			// 
			// orderDurationSelector
			// 
			this.orderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.orderDurationSelector, "orderDurationSelector");
			this.orderDurationSelector.Name = "orderDurationSelector";
			this.orderDurationSelector.ToolTipProvider = base.ModuleToolTip;
			// 
			// speedAmountOrder
			// 
			resources.ApplyResources(this.speedAmountOrder, "speedAmountOrder");
			this.speedAmountOrder.Increment = 1;
			this.speedAmountOrder.Name = "speedAmountOrder";
			// 
			// labelPrice
			// 
			resources.ApplyResources(this.labelPrice, "labelPrice");
			this.labelPrice.Name = "labelPrice";
			// 
			// labelAmount
			// 
			resources.ApplyResources(this.labelAmount, "labelAmount");
			this.labelAmount.Name = "labelAmount";
			// 
			// labelDuration
			// 
			resources.ApplyResources(this.labelDuration, "labelDuration");
			this.labelDuration.Name = "labelDuration";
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
			// labelEstCFDPrice
			// 
			resources.ApplyResources(this.labelEstCFDPrice, "labelEstCFDPrice");
			this.labelEstCFDPrice.Name = "labelEstCFDPrice";
			// 
			// textBoxEstCFDPrice
			// 
			this.textBoxEstCFDPrice.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxEstCFDPrice, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
			this.textBoxEstCFDPrice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxEstCFDPrice, "textBoxEstCFDPrice");
			this.textBoxEstCFDPrice.Name = "textBoxEstCFDPrice";
			this.textBoxEstCFDPrice.ReadOnly = true;
			this.textBoxEstCFDPrice.TabStop = false;
			// 
			// priceUpDownOrderPrice
			// 
			resources.ApplyResources(this.priceUpDownOrderPrice, "priceUpDownOrderPrice");
			this.priceUpDownOrderPrice.Name = "priceUpDownOrderPrice";
			this.priceUpDownOrderPrice.UseRounding = false;
			// 
			// textBoxOrderPrice
			// 
			this.textBoxOrderPrice.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxOrderPrice, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
			this.textBoxOrderPrice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxOrderPrice, "textBoxOrderPrice");
			this.textBoxOrderPrice.Name = "textBoxOrderPrice";
			this.textBoxOrderPrice.ReadOnly = true;
			this.textBoxOrderPrice.TabStop = false;
			// 
			// textBoxTrailingStopDiff
			// 
			this.textBoxTrailingStopDiff.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxTrailingStopDiff, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
			this.textBoxTrailingStopDiff.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxTrailingStopDiff, "textBoxTrailingStopDiff");
			this.textBoxTrailingStopDiff.Name = "textBoxTrailingStopDiff";
			this.textBoxTrailingStopDiff.ReadOnly = true;
			this.textBoxTrailingStopDiff.TabStop = false;
			// 
			// priceUpDownOrderLimitPrice
			// 
			resources.ApplyResources(this.priceUpDownOrderLimitPrice, "priceUpDownOrderLimitPrice");
			this.priceUpDownOrderLimitPrice.Name = "priceUpDownOrderLimitPrice";
			this.priceUpDownOrderLimitPrice.UseRounding = false;
			// 
			// priceUpDownTrailingStopDiff
			// 
			resources.ApplyResources(this.priceUpDownTrailingStopDiff, "priceUpDownTrailingStopDiff");
			this.priceUpDownTrailingStopDiff.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Regular;
			this.priceUpDownTrailingStopDiff.Name = "priceUpDownTrailingStopDiff";
			this.priceUpDownTrailingStopDiff.UseRounding = false;
			// 
			// panelRelatedOrdersSelection
			// 
			this.panelRelatedOrdersSelection.Controls.Add(this.panelRelatedRadio);
			this.panelRelatedOrdersSelection.Controls.Add(this.labelRelatedOrderSelection);
			resources.ApplyResources(this.panelRelatedOrdersSelection, "panelRelatedOrdersSelection");
			this.panelRelatedOrdersSelection.Name = "panelRelatedOrdersSelection";
			// 
			// panelRelatedRadio
			// 
			this.panelRelatedRadio.Controls.Add(this.radioButtonRelatedOrdersOco);
			this.panelRelatedRadio.Controls.Add(this.radioButtonRelatedOrdersIfDone);
			this.panelRelatedRadio.Controls.Add(this.radioButtonRelatedOrderNone);
			resources.ApplyResources(this.panelRelatedRadio, "panelRelatedRadio");
			this.panelRelatedRadio.Name = "panelRelatedRadio";
			// 
			// radioButtonRelatedOrdersOco
			// 
			resources.ApplyResources(this.radioButtonRelatedOrdersOco, "radioButtonRelatedOrdersOco");
			this.radioButtonRelatedOrdersOco.Name = "radioButtonRelatedOrdersOco";
			// 
			// radioButtonRelatedOrdersIfDone
			// 
			resources.ApplyResources(this.radioButtonRelatedOrdersIfDone, "radioButtonRelatedOrdersIfDone");
			this.radioButtonRelatedOrdersIfDone.Name = "radioButtonRelatedOrdersIfDone";
			// 
			// radioButtonRelatedOrderNone
			// 
			resources.ApplyResources(this.radioButtonRelatedOrderNone, "radioButtonRelatedOrderNone");
			this.radioButtonRelatedOrderNone.Name = "radioButtonRelatedOrderNone";
			// 
			// labelRelatedOrderSelection
			// 
			resources.ApplyResources(this.labelRelatedOrderSelection, "labelRelatedOrderSelection");
			this.labelRelatedOrderSelection.Name = "labelRelatedOrderSelection";
			// 
			// panelIfDoneOrders
			// 
			this.panelIfDoneOrders.Controls.Add(this.panelNoStopLoss);
			this.panelIfDoneOrders.Controls.Add(this.panelNoTakeProfit);
			this.panelIfDoneOrders.Controls.Add(this.labelStopLossTrailingStep);
			this.panelIfDoneOrders.Controls.Add(this.stopLossOrderBuySellSelector);
			this.panelIfDoneOrders.Controls.Add(this.profitOrderBuySellSelector);
			this.panelIfDoneOrders.Controls.Add(this.profitOrderTypeSelector);
			this.panelIfDoneOrders.Controls.Add(this.stopLossOrderTypeSelector);
			this.panelIfDoneOrders.Controls.Add(this.stopLossOrderDurationSelector);
			this.panelIfDoneOrders.Controls.Add(this.priceUpDownStopLossOrderPrice);
			this.panelIfDoneOrders.Controls.Add(this.speedAmountStopLoss);
			this.panelIfDoneOrders.Controls.Add(this.priceUpDownProfitOrderPrice);
			this.panelIfDoneOrders.Controls.Add(this.speedAmountProfit);
			this.panelIfDoneOrders.Controls.Add(this.labelStopLossOrderPrice);
			this.panelIfDoneOrders.Controls.Add(this.labelStopLossOrderAmount);
			this.panelIfDoneOrders.Controls.Add(this.labelStopLossOrderDuration);
			this.panelIfDoneOrders.Controls.Add(this.labelStopLossOrderType);
			this.panelIfDoneOrders.Controls.Add(this.labelStopLossOrderBuySell);
			this.panelIfDoneOrders.Controls.Add(this.labelProfitOrderExpProfit);
			this.panelIfDoneOrders.Controls.Add(this.numericUpDownProfitOrderExpProfit);
			this.panelIfDoneOrders.Controls.Add(this.labelProfitOrderPrice);
			this.panelIfDoneOrders.Controls.Add(this.labelProfitOrderAmount);
			this.panelIfDoneOrders.Controls.Add(this.labelProfitOrderDuration);
			this.panelIfDoneOrders.Controls.Add(this.labelProfitOrderType);
			this.panelIfDoneOrders.Controls.Add(this.labelProfitOrderBuySell);
			this.panelIfDoneOrders.Controls.Add(this.checkBoxTakeProfit);
			this.panelIfDoneOrders.Controls.Add(this.checkBoxStopLoss);
			this.panelIfDoneOrders.Controls.Add(this.labelStopLoss);
			this.panelIfDoneOrders.Controls.Add(this.labelTakeProfit);
			this.panelIfDoneOrders.Controls.Add(this.profitOrderDurationSelector);
			this.panelIfDoneOrders.Controls.Add(this.numericUpDownStopLossOrderExpLoss);
			this.panelIfDoneOrders.Controls.Add(this.labelStopLossOrderExpLoss);
			this.panelIfDoneOrders.Controls.Add(this.textBoxStopLossOrderPrice);
			this.panelIfDoneOrders.Controls.Add(this.linkIndicatorStopLossOrderPrices);
			this.panelIfDoneOrders.Controls.Add(this.priceUpDownStopLossTrailingDiff);
			this.panelIfDoneOrders.Controls.Add(this.labelStopLossOrderLimitPrice);
			this.panelIfDoneOrders.Controls.Add(this.labelStopLossTrailingDiff);
			this.panelIfDoneOrders.Controls.Add(this.priceUpDownStopLossStopLimitPrice);
			this.panelIfDoneOrders.Controls.Add(this.priceUpDownStopLossTrailingStep);
			this.panelIfDoneOrders.Controls.Add(this.textBoxStopLossTrailingDiff);
			resources.ApplyResources(this.panelIfDoneOrders, "panelIfDoneOrders");
			this.panelIfDoneOrders.Name = "panelIfDoneOrders";
			// 
			// panelNoStopLoss
			// 
			resources.ApplyResources(this.panelNoStopLoss, "panelNoStopLoss");
			this.panelNoStopLoss.Controls.Add(this.labelNoStopLoss);
			this.panelNoStopLoss.Name = "panelNoStopLoss";
			// 
			// labelNoStopLoss
			// 
			this.labelNoStopLoss.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			resources.ApplyResources(this.labelNoStopLoss, "labelNoStopLoss");
			this.labelNoStopLoss.Name = "labelNoStopLoss";
			// 
			// panelNoTakeProfit
			// 
			resources.ApplyResources(this.panelNoTakeProfit, "panelNoTakeProfit");
			this.panelNoTakeProfit.Controls.Add(this.labelNoTakeProfit);
			this.panelNoTakeProfit.Name = "panelNoTakeProfit";
			// 
			// labelNoTakeProfit
			// 
			this.labelNoTakeProfit.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			resources.ApplyResources(this.labelNoTakeProfit, "labelNoTakeProfit");
			this.labelNoTakeProfit.Name = "labelNoTakeProfit";
			// 
			// labelStopLossTrailingStep
			// 
			resources.ApplyResources(this.labelStopLossTrailingStep, "labelStopLossTrailingStep");
			this.labelStopLossTrailingStep.Name = "labelStopLossTrailingStep";
			// 
			// stopLossOrderBuySellSelector
			// 
			resources.ApplyResources(this.stopLossOrderBuySellSelector, "stopLossOrderBuySellSelector");
			this.stopLossOrderBuySellSelector.Name = "stopLossOrderBuySellSelector";
			this.stopLossOrderBuySellSelector.ToolTipProvider = base.ModuleToolTip;
			// 
			// profitOrderBuySellSelector
			// 
			resources.ApplyResources(this.profitOrderBuySellSelector, "profitOrderBuySellSelector");
			this.profitOrderBuySellSelector.Name = "profitOrderBuySellSelector";
			this.profitOrderBuySellSelector.ToolTipProvider = base.ModuleToolTip;
			// 
			// profitOrderTypeSelector
			// 
			this.profitOrderTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.profitOrderTypeSelector, "profitOrderTypeSelector");
			this.profitOrderTypeSelector.Name = "profitOrderTypeSelector";
			this.profitOrderTypeSelector.ToolTipProvider = base.ModuleToolTip;
			// 
			// stopLossOrderTypeSelector
			// 
			this.stopLossOrderTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.stopLossOrderTypeSelector, "stopLossOrderTypeSelector");
			this.stopLossOrderTypeSelector.Name = "stopLossOrderTypeSelector";
			this.stopLossOrderTypeSelector.ToolTipProvider = base.ModuleToolTip;
			// 
			// stopLossOrderDurationSelector
			// 
			this.stopLossOrderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.stopLossOrderDurationSelector, "stopLossOrderDurationSelector");
			this.stopLossOrderDurationSelector.Name = "stopLossOrderDurationSelector";
			this.stopLossOrderDurationSelector.ToolTipProvider = base.ModuleToolTip;
			// 
			// priceUpDownStopLossOrderPrice
			// 
			resources.ApplyResources(this.priceUpDownStopLossOrderPrice, "priceUpDownStopLossOrderPrice");
			this.priceUpDownStopLossOrderPrice.Name = "priceUpDownStopLossOrderPrice";
			this.priceUpDownStopLossOrderPrice.UseRounding = false;
			// 
			// speedAmountStopLoss
			// 
			resources.ApplyResources(this.speedAmountStopLoss, "speedAmountStopLoss");
			this.speedAmountStopLoss.Increment = 1;
			this.speedAmountStopLoss.Name = "speedAmountStopLoss";
			// 
			// priceUpDownProfitOrderPrice
			// 
			resources.ApplyResources(this.priceUpDownProfitOrderPrice, "priceUpDownProfitOrderPrice");
			this.priceUpDownProfitOrderPrice.Name = "priceUpDownProfitOrderPrice";
			this.priceUpDownProfitOrderPrice.UseRounding = false;
			// 
			// speedAmountProfit
			// 
			resources.ApplyResources(this.speedAmountProfit, "speedAmountProfit");
			this.speedAmountProfit.Increment = 1;
			this.speedAmountProfit.Name = "speedAmountProfit";
			// 
			// labelStopLossOrderPrice
			// 
			resources.ApplyResources(this.labelStopLossOrderPrice, "labelStopLossOrderPrice");
			this.labelStopLossOrderPrice.Name = "labelStopLossOrderPrice";
			// 
			// labelStopLossOrderAmount
			// 
			resources.ApplyResources(this.labelStopLossOrderAmount, "labelStopLossOrderAmount");
			this.labelStopLossOrderAmount.Name = "labelStopLossOrderAmount";
			// 
			// labelStopLossOrderDuration
			// 
			resources.ApplyResources(this.labelStopLossOrderDuration, "labelStopLossOrderDuration");
			this.labelStopLossOrderDuration.Name = "labelStopLossOrderDuration";
			// 
			// labelStopLossOrderType
			// 
			resources.ApplyResources(this.labelStopLossOrderType, "labelStopLossOrderType");
			this.labelStopLossOrderType.Name = "labelStopLossOrderType";
			// 
			// labelStopLossOrderBuySell
			// 
			resources.ApplyResources(this.labelStopLossOrderBuySell, "labelStopLossOrderBuySell");
			this.labelStopLossOrderBuySell.Name = "labelStopLossOrderBuySell";
			// 
			// labelProfitOrderExpProfit
			// 
			resources.ApplyResources(this.labelProfitOrderExpProfit, "labelProfitOrderExpProfit");
			this.labelProfitOrderExpProfit.Name = "labelProfitOrderExpProfit";
			// 
			// numericUpDownProfitOrderExpProfit
			// 
			this.numericUpDownProfitOrderExpProfit.Increment = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			resources.ApplyResources(this.numericUpDownProfitOrderExpProfit, "numericUpDownProfitOrderExpProfit");
			this.numericUpDownProfitOrderExpProfit.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
			this.numericUpDownProfitOrderExpProfit.Name = "numericUpDownProfitOrderExpProfit";
			// 
			// labelProfitOrderPrice
			// 
			resources.ApplyResources(this.labelProfitOrderPrice, "labelProfitOrderPrice");
			this.labelProfitOrderPrice.Name = "labelProfitOrderPrice";
			// 
			// labelProfitOrderAmount
			// 
			resources.ApplyResources(this.labelProfitOrderAmount, "labelProfitOrderAmount");
			this.labelProfitOrderAmount.Name = "labelProfitOrderAmount";
			// 
			// labelProfitOrderDuration
			// 
			resources.ApplyResources(this.labelProfitOrderDuration, "labelProfitOrderDuration");
			this.labelProfitOrderDuration.Name = "labelProfitOrderDuration";
			// 
			// labelProfitOrderType
			// 
			resources.ApplyResources(this.labelProfitOrderType, "labelProfitOrderType");
			this.labelProfitOrderType.Name = "labelProfitOrderType";
			// 
			// labelProfitOrderBuySell
			// 
			resources.ApplyResources(this.labelProfitOrderBuySell, "labelProfitOrderBuySell");
			this.labelProfitOrderBuySell.Name = "labelProfitOrderBuySell";
			// 
			// checkBoxTakeProfit
			// 
			resources.ApplyResources(this.checkBoxTakeProfit, "checkBoxTakeProfit");
			this.checkBoxTakeProfit.Name = "checkBoxTakeProfit";
			// 
			// checkBoxStopLoss
			// 
			resources.ApplyResources(this.checkBoxStopLoss, "checkBoxStopLoss");
			this.checkBoxStopLoss.Name = "checkBoxStopLoss";
			// 
			// labelStopLoss
			// 
			resources.ApplyResources(this.labelStopLoss, "labelStopLoss");
			this.labelStopLoss.Name = "labelStopLoss";
			// 
			// labelTakeProfit
			// 
			resources.ApplyResources(this.labelTakeProfit, "labelTakeProfit");
			this.labelTakeProfit.Name = "labelTakeProfit";
			// 
			// profitOrderDurationSelector
			// 
			this.profitOrderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.profitOrderDurationSelector, "profitOrderDurationSelector");
			this.profitOrderDurationSelector.Name = "profitOrderDurationSelector";
			this.profitOrderDurationSelector.ToolTipProvider = base.ModuleToolTip;
			// 
			// numericUpDownStopLossOrderExpLoss
			// 
			this.numericUpDownStopLossOrderExpLoss.Increment = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			resources.ApplyResources(this.numericUpDownStopLossOrderExpLoss, "numericUpDownStopLossOrderExpLoss");
			this.numericUpDownStopLossOrderExpLoss.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
			this.numericUpDownStopLossOrderExpLoss.Name = "numericUpDownStopLossOrderExpLoss";
			// 
			// labelStopLossOrderExpLoss
			// 
			resources.ApplyResources(this.labelStopLossOrderExpLoss, "labelStopLossOrderExpLoss");
			this.labelStopLossOrderExpLoss.Name = "labelStopLossOrderExpLoss";
			// 
			// textBoxStopLossOrderPrice
			// 
			this.textBoxStopLossOrderPrice.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxStopLossOrderPrice, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
			this.textBoxStopLossOrderPrice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxStopLossOrderPrice, "textBoxStopLossOrderPrice");
			this.textBoxStopLossOrderPrice.Name = "textBoxStopLossOrderPrice";
			this.textBoxStopLossOrderPrice.ReadOnly = true;
			this.textBoxStopLossOrderPrice.TabStop = false;
			// 
			// linkIndicatorStopLossOrderPrices
			// 
			resources.ApplyResources(this.linkIndicatorStopLossOrderPrices, "linkIndicatorStopLossOrderPrices");
			this.linkIndicatorStopLossOrderPrices.Name = "linkIndicatorStopLossOrderPrices";
			// 
			// priceUpDownStopLossTrailingDiff
			// 
			resources.ApplyResources(this.priceUpDownStopLossTrailingDiff, "priceUpDownStopLossTrailingDiff");
			this.priceUpDownStopLossTrailingDiff.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Regular;
			this.priceUpDownStopLossTrailingDiff.Name = "priceUpDownStopLossTrailingDiff";
			this.priceUpDownStopLossTrailingDiff.UseRounding = false;
			// 
			// labelStopLossOrderLimitPrice
			// 
			resources.ApplyResources(this.labelStopLossOrderLimitPrice, "labelStopLossOrderLimitPrice");
			this.labelStopLossOrderLimitPrice.Name = "labelStopLossOrderLimitPrice";
			// 
			// labelStopLossTrailingDiff
			// 
			resources.ApplyResources(this.labelStopLossTrailingDiff, "labelStopLossTrailingDiff");
			this.labelStopLossTrailingDiff.Name = "labelStopLossTrailingDiff";
			// 
			// priceUpDownStopLossStopLimitPrice
			// 
			resources.ApplyResources(this.priceUpDownStopLossStopLimitPrice, "priceUpDownStopLossStopLimitPrice");
			this.priceUpDownStopLossStopLimitPrice.Name = "priceUpDownStopLossStopLimitPrice";
			this.priceUpDownStopLossStopLimitPrice.UseRounding = false;
			// 
			// priceUpDownStopLossTrailingStep
			// 
			resources.ApplyResources(this.priceUpDownStopLossTrailingStep, "priceUpDownStopLossTrailingStep");
			this.priceUpDownStopLossTrailingStep.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Regular;
			this.priceUpDownStopLossTrailingStep.Name = "priceUpDownStopLossTrailingStep";
			this.priceUpDownStopLossTrailingStep.UseRounding = false;
			// 
			// textBoxStopLossTrailingDiff
			// 
			this.textBoxStopLossTrailingDiff.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxStopLossTrailingDiff, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
			this.textBoxStopLossTrailingDiff.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxStopLossTrailingDiff, "textBoxStopLossTrailingDiff");
			this.textBoxStopLossTrailingDiff.Name = "textBoxStopLossTrailingDiff";
			this.textBoxStopLossTrailingDiff.ReadOnly = true;
			this.textBoxStopLossTrailingDiff.TabStop = false;
			// 
			// panelOcoOrder
			// 
			this.panelOcoOrder.Controls.Add(this.panelNoOco);
			this.panelOcoOrder.Controls.Add(this.checkBoxOco);
			this.panelOcoOrder.Controls.Add(this.labelOcoStopLimitPrice);
			this.panelOcoOrder.Controls.Add(this.linkIndicatorOcoOrderPrices);
			this.panelOcoOrder.Controls.Add(this.labelOcoTrailingStep);
			this.panelOcoOrder.Controls.Add(this.priceUpDownOcoTrailingStep);
			this.panelOcoOrder.Controls.Add(this.labelOcoTrailingDiff);
			this.panelOcoOrder.Controls.Add(this.ocoOrderBuySellSelector);
			this.panelOcoOrder.Controls.Add(this.ocoOrderTypeSelector);
			this.panelOcoOrder.Controls.Add(this.ocoOrderDurationSelector);
			this.panelOcoOrder.Controls.Add(this.speedAmountOco);
			this.panelOcoOrder.Controls.Add(this.labelOco);
			this.panelOcoOrder.Controls.Add(this.labelOcoOrderPrice);
			this.panelOcoOrder.Controls.Add(this.labelOcoOrderAmount);
			this.panelOcoOrder.Controls.Add(this.labelOcoOrderDuration);
			this.panelOcoOrder.Controls.Add(this.labelOcoOrderType);
			this.panelOcoOrder.Controls.Add(this.labelOcoOrderBuySell);
			this.panelOcoOrder.Controls.Add(this.priceUpDownOcoOrderPrice);
			this.panelOcoOrder.Controls.Add(this.textBoxOcoOrderPrice);
			this.panelOcoOrder.Controls.Add(this.priceUpDownOcoStopLimitPrice);
			this.panelOcoOrder.Controls.Add(this.textBoxOcoTrailingDiff);
			this.panelOcoOrder.Controls.Add(this.priceUpDownOcoTrailingDiff);
			resources.ApplyResources(this.panelOcoOrder, "panelOcoOrder");
			this.panelOcoOrder.Name = "panelOcoOrder";
			// 
			// panelNoOco
			// 
			resources.ApplyResources(this.panelNoOco, "panelNoOco");
			this.panelNoOco.Controls.Add(this.labelNoOco);
			this.panelNoOco.Name = "panelNoOco";
			// 
			// labelNoOco
			// 
			this.labelNoOco.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			resources.ApplyResources(this.labelNoOco, "labelNoOco");
			this.labelNoOco.Name = "labelNoOco";
			// 
			// checkBoxOco
			// 
			resources.ApplyResources(this.checkBoxOco, "checkBoxOco");
			this.checkBoxOco.Name = "checkBoxOco";
			// 
			// labelOcoStopLimitPrice
			// 
			resources.ApplyResources(this.labelOcoStopLimitPrice, "labelOcoStopLimitPrice");
			this.labelOcoStopLimitPrice.Name = "labelOcoStopLimitPrice";
			// 
			// linkIndicatorOcoOrderPrices
			// 
			resources.ApplyResources(this.linkIndicatorOcoOrderPrices, "linkIndicatorOcoOrderPrices");
			this.linkIndicatorOcoOrderPrices.Name = "linkIndicatorOcoOrderPrices";
			// 
			// labelOcoTrailingStep
			// 
			resources.ApplyResources(this.labelOcoTrailingStep, "labelOcoTrailingStep");
			this.labelOcoTrailingStep.Name = "labelOcoTrailingStep";
			// 
			// priceUpDownOcoTrailingStep
			// 
			resources.ApplyResources(this.priceUpDownOcoTrailingStep, "priceUpDownOcoTrailingStep");
			this.priceUpDownOcoTrailingStep.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Regular;
			this.priceUpDownOcoTrailingStep.Name = "priceUpDownOcoTrailingStep";
			this.priceUpDownOcoTrailingStep.UseRounding = false;
			// 
			// labelOcoTrailingDiff
			// 
			resources.ApplyResources(this.labelOcoTrailingDiff, "labelOcoTrailingDiff");
			this.labelOcoTrailingDiff.Name = "labelOcoTrailingDiff";
			// 
			// ocoOrderBuySellSelector
			// 
			resources.ApplyResources(this.ocoOrderBuySellSelector, "ocoOrderBuySellSelector");
			this.ocoOrderBuySellSelector.Name = "ocoOrderBuySellSelector";
			this.ocoOrderBuySellSelector.ToolTipProvider = base.ModuleToolTip;
			// 
			// ocoOrderTypeSelector
			// 
			this.ocoOrderTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.ocoOrderTypeSelector, "ocoOrderTypeSelector");
			this.ocoOrderTypeSelector.Name = "ocoOrderTypeSelector";
			this.ocoOrderTypeSelector.ToolTipProvider = base.ModuleToolTip;
			// 
			// ocoOrderDurationSelector
			// 
			this.ocoOrderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.ocoOrderDurationSelector, "ocoOrderDurationSelector");
			this.ocoOrderDurationSelector.Name = "ocoOrderDurationSelector";
			this.ocoOrderDurationSelector.ToolTipProvider = base.ModuleToolTip;
			// 
			// speedAmountOco
			// 
			resources.ApplyResources(this.speedAmountOco, "speedAmountOco");
			this.speedAmountOco.Increment = 1;
			this.speedAmountOco.Name = "speedAmountOco";
			// 
			// labelOco
			// 
			resources.ApplyResources(this.labelOco, "labelOco");
			this.labelOco.Name = "labelOco";
			// 
			// labelOcoOrderPrice
			// 
			resources.ApplyResources(this.labelOcoOrderPrice, "labelOcoOrderPrice");
			this.labelOcoOrderPrice.Name = "labelOcoOrderPrice";
			// 
			// labelOcoOrderAmount
			// 
			resources.ApplyResources(this.labelOcoOrderAmount, "labelOcoOrderAmount");
			this.labelOcoOrderAmount.Name = "labelOcoOrderAmount";
			// 
			// labelOcoOrderDuration
			// 
			resources.ApplyResources(this.labelOcoOrderDuration, "labelOcoOrderDuration");
			this.labelOcoOrderDuration.Name = "labelOcoOrderDuration";
			// 
			// labelOcoOrderType
			// 
			resources.ApplyResources(this.labelOcoOrderType, "labelOcoOrderType");
			this.labelOcoOrderType.Name = "labelOcoOrderType";
			// 
			// labelOcoOrderBuySell
			// 
			resources.ApplyResources(this.labelOcoOrderBuySell, "labelOcoOrderBuySell");
			this.labelOcoOrderBuySell.Name = "labelOcoOrderBuySell";
			// 
			// priceUpDownOcoOrderPrice
			// 
			resources.ApplyResources(this.priceUpDownOcoOrderPrice, "priceUpDownOcoOrderPrice");
			this.priceUpDownOcoOrderPrice.Name = "priceUpDownOcoOrderPrice";
			this.priceUpDownOcoOrderPrice.UseRounding = false;
			// 
			// textBoxOcoOrderPrice
			// 
			this.textBoxOcoOrderPrice.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxOcoOrderPrice, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
			this.textBoxOcoOrderPrice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxOcoOrderPrice, "textBoxOcoOrderPrice");
			this.textBoxOcoOrderPrice.Name = "textBoxOcoOrderPrice";
			this.textBoxOcoOrderPrice.ReadOnly = true;
			this.textBoxOcoOrderPrice.TabStop = false;
			// 
			// priceUpDownOcoStopLimitPrice
			// 
			resources.ApplyResources(this.priceUpDownOcoStopLimitPrice, "priceUpDownOcoStopLimitPrice");
			this.priceUpDownOcoStopLimitPrice.Name = "priceUpDownOcoStopLimitPrice";
			// 
			// textBoxOcoTrailingDiff
			// 
			this.textBoxOcoTrailingDiff.BackColor = System.Drawing.Color.White;
			this.colorProvider.SetBackColorType(this.textBoxOcoTrailingDiff, Dalneza.FrontEnd.ClientStation.ColorType.ReadOnlyTextBoxBack);
			this.textBoxOcoTrailingDiff.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxOcoTrailingDiff, "textBoxOcoTrailingDiff");
			this.textBoxOcoTrailingDiff.Name = "textBoxOcoTrailingDiff";
			this.textBoxOcoTrailingDiff.ReadOnly = true;
			this.textBoxOcoTrailingDiff.TabStop = false;
			// 
			// priceUpDownOcoTrailingDiff
			// 
			resources.ApplyResources(this.priceUpDownOcoTrailingDiff, "priceUpDownOcoTrailingDiff");
			this.priceUpDownOcoTrailingDiff.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Regular;
			this.priceUpDownOcoTrailingDiff.Name = "priceUpDownOcoTrailingDiff";
			this.priceUpDownOcoTrailingDiff.UseRounding = false;
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			// 
			// panelButtons
			// 
			this.panelButtons.Controls.Add(this.buttonEnable);
			this.panelButtons.Controls.Add(this.buttonCancel);
			this.panelButtons.Controls.Add(this.buttonOK);
			resources.ApplyResources(this.panelButtons, "panelButtons");
			this.panelButtons.Name = "panelButtons";
			// 
			// buttonEnable
			// 
			resources.ApplyResources(this.buttonEnable, "buttonEnable");
			this.buttonEnable.Name = "buttonEnable";
			// 
			// panelInfo
			// 
			this.panelInfo.Controls.Add(this.infoDetails);
			resources.ApplyResources(this.panelInfo, "panelInfo");
			this.panelInfo.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.Popup;
			this.panelInfo.Name = "panelInfo";
			// 
			// infoDetails
			// 
			resources.ApplyResources(this.infoDetails, "infoDetails");
			this.infoDetails.BackColor = System.Drawing.SystemColors.Window;
			this.infoDetails.Name = "infoDetails";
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
			this.allocationKeySelector.CheckBoxAutoAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.allocationKeySelector.CheckboxAutoLocation = new System.Drawing.Point(143, 20);
			this.allocationKeySelector.CheckboxAutoWithd = 105;
			this.allocationKeySelector.CheckBoxPositionBuildUpAnchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.allocationKeySelector.CheckboxPositionBuildupLocation = new System.Drawing.Point(0, 20);
			this.allocationKeySelector.CheckboxPositionBuildupTooltip = "";
			this.allocationKeySelector.CheckboxPositionBuildupWidth = 142;
			this.allocationKeySelector.ComboBoxAnchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.allocationKeySelector.ComboBoxWidth = 218;
			resources.ApplyResources(this.allocationKeySelector, "allocationKeySelector");
			this.allocationKeySelector.Name = "allocationKeySelector";
			this.allocationKeySelector.PreviewButtonLocation = new System.Drawing.Point(219, -1);
			this.allocationKeySelector.PreviewButtonShowArrow = false;
			this.allocationKeySelector.ToolTipProvider = base.ModuleToolTip;
			this.allocationKeySelector.PositionBuildUpCheckChanged += new System.EventHandler(this.allocationKeySelector_PositionBuildUpCheckChanged);
			this.allocationKeySelector.AutoCheckChanged += new System.EventHandler(this.allocationKeySelector_AutoCheckChanged);
			this.allocationKeySelector.AllocationKeySelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.AllocationKeyChangedEventArgs>(this.allocationKeySelector_AllocationKeySelectionChanged);
			this.allocationKeySelector.PreviewItemClicked += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.PreviewItemClieckedEventArgs>(this.allocationKeySelector_PreviewItemClicked);
			// 
			// labelAllocationKey
			// 
			resources.ApplyResources(this.labelAllocationKey, "labelAllocationKey");
			this.labelAllocationKey.Name = "labelAllocationKey";
			// 
			// CfdOrders
			// 
			this.AllowDrop = true;
			this.colorProvider.SetBackColorType(this, Dalneza.FrontEnd.ClientStation.ColorType.Background);
			this.Controls.Add(this.panelInfo);
			this.Controls.Add(this.panelButtons);
			this.Controls.Add(this.panelOcoOrder);
			this.Controls.Add(this.panelIfDoneOrders);
			this.Controls.Add(this.panelRelatedOrdersSelection);
			this.Controls.Add(this.panelOrder);
			this.Controls.Add(this.panelAllocationKey);
			this.Controls.Add(this.panelAccountInstrument);
			this.Controls.Add(this.panelSummary);
			resources.ApplyResources(this, "$this");
			this.MinimumSize = new System.Drawing.Size(400, 200);
			this.ModuleResizable = false;
			this.Name = "CfdOrders";
			this.SenseSetPanelVisibilitiesExecuted = true;
			this.panelSummary.ResumeLayout(false);
			this.panelSummary.PerformLayout();
			this.panelAccountInstrument.ResumeLayout(false);
			this.panelAccountInstrument.PerformLayout();
			this.panelOrder.ResumeLayout(false);
			this.panelOrder.PerformLayout();
			this.panelRelatedOrdersSelection.ResumeLayout(false);
			this.panelRelatedRadio.ResumeLayout(false);
			this.panelIfDoneOrders.ResumeLayout(false);
			this.panelIfDoneOrders.PerformLayout();
			this.panelNoStopLoss.ResumeLayout(false);
			this.panelNoTakeProfit.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownProfitOrderExpProfit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownStopLossOrderExpLoss)).EndInit();
			this.panelOcoOrder.ResumeLayout(false);
			this.panelOcoOrder.PerformLayout();
			this.panelNoOco.ResumeLayout(false);
			this.panelButtons.ResumeLayout(false);
            this.panelInfo.ResumeLayout(false);
            this.panelInfo.PerformLayout();
			this.panelAllocationKey.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion Designer Code
	}
}
