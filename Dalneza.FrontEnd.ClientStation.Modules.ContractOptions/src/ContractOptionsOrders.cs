/*
 * Provides the WinForms order-entry module for exchange-traded options, layering option-specific
 * selection, information fields and Greeks on the shared order form base class. The constructor
 * builds the trade logic, summary builder and UI adapters, then registers the designer controls
 * with the base class. ModuleInitialize creates the controller before BeginInitialization, which
 * builds an OptionSelectorViewModel around the module properties and Controller.Items and then
 * subscribes to the trade feed. The view model's SpecificOption, Account and Waiting notifications
 * drive instrument selection, account changes and whether the form is enabled. Trade feed updates
 * fill open interest and the Greeks panel, and Dispose detaches every handler that initialization
 * attached.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Dalneza.FrontEnd.ClientStation.Controls;
    using Dalneza.FrontEnd.ClientStation.Netting;
    using Dalneza.FrontEnd.ClientStation.PriceManager;
    using Dalneza.FrontEnd.ClientStation.Prices;
    using Dalneza.FrontEnd.ClientStation.UI;
    using Dalneza.FrontEnd.Utils;
    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;

    public partial class ContractOptionsOrders : OrdersFormBase, IOrderFormView
    {
        /// <summary>
        /// Created once in the constructor and shared by the option selector view model, drop/paste
        /// filtering and the underlying-instrument lookup in DoPopulateInfoFields;
        /// ModuleCreateProperties gives the module properties a separate DefaultInstrumentLookUp
        /// instance.
        /// </summary>
        private readonly IProvideInstrumentLookUp _instrumentLookup;
        /// <summary>
        /// Instrument type for which TradeLogicPropertyChanged last ran its related-order prefill
        /// check; it starts at the enum default and is only updated when both IfDone and Oco
        /// relations are supported.
        /// </summary>
        private InstrumentTypes _previousInstrumentType;
        /// <summary>
        /// Null until BeginInitialization runs InitializeOptionSelectorViewModel; replaced on each
        /// re-initialization and disposed and set to null in Dispose.
        /// </summary>
        private OptionSelectorViewModel _optionSelectorViewModel;
        /// <summary>
        /// Designer component container; colorProvider is created with it, so disposing it in
        /// Dispose also disposes that provider.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Default construction resolves every dependency from ClientStation.Services and gives the
        /// trade logic a null ISynchronizeInvoke; IPositionsAndOrdersCache is requested once for
        /// the trade logic and again for the base class.
        /// </summary>
        public ContractOptionsOrders()
            : this(
                new ContractOptionsOrderTradeLogic(
                    (IServiceProviderExt)ClientStation.Services,
                    ((IServiceProviderExt)ClientStation.Services).GetService<IPositionsAndOrdersCache>(),
                    (System.ComponentModel.ISynchronizeInvoke)null),
                new PositionCacheHelper(),
                ClientStation.Log,
                new NetOrdersAlerter((IServiceProviderExt)ClientStation.Services, true),
                ((IServiceProviderExt)ClientStation.Services).GetService<IPositionsAndOrdersCache>(),
                ((IServiceProviderExt)ClientStation.Services).GetService<IClientInformation>())
        {
        }

        /// <summary>
        /// Fixes the base instrument type to ContractOption and builds the trade summary builder
        /// and UI adapters from the injected trade logic and position helper, so a test can supply
        /// its own collaborators here.
        /// </summary>
        public ContractOptionsOrders(IOrderTradeLogic orderTradeLogic, IPositionCacheHelper positionCacheHelper, Dalneza.FrontEnd.ClientStation.ILog log, INetOrdersAlerter netOrdersAlerter, IPositionsAndOrdersCache positionsAndOrderCache, IClientInformation clientInformation)
            : base(
                InstrumentTypes.ContractOption,
                orderTradeLogic,
                positionCacheHelper,
                log,
                netOrdersAlerter,
                positionsAndOrderCache,
                clientInformation,
                new UIHelperNonStaticWrapper(),
                new TradeSummaryBuilder(positionCacheHelper, orderTradeLogic),
                new OrdersFormBaseUIAdapters(orderTradeLogic))
        {
            // Assigned before InitializeComponent so the lookup exists before any later
            // initialization step can reach it.
            _instrumentLookup = new DefaultInstrumentLookUp();
            InitializeComponent();
            // Hands this form to the UI adapters that the base constructor call created from
            // orderTradeLogic.
            this.OrdersFormBaseUIAdapters.SetUIDelegation(this);
            // Applied after InitializeComponent, so these font-based scaling values follow the
            // values loaded from resources.
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

            // The client account and instrument selectors come from inside optionSelector rather
            // than from separate designer fields.
            RegisterGeneralControls(optionSelector.ClientAccountSelector, allocationKeySelector, optionSelector.InstrumentSelector, buttonOK, buttonEnable, buttonCancel, panelInfo, infoDetails, panelGreeks, greeksDetails, labelOrderAmount);
            // Hands the related-order checkboxes, radio buttons and labels to the base class,
            // which manages them together with the panels registered next.
            RegisterRelatedOrderControls(checkBoxStopLoss, checkBoxTakeProfit, checkBoxOco, radioButtonRelatedOrderNone, radioButtonRelatedOrdersIfDone, radioButtonRelatedOrdersOco, labelTakeProfit, labelStopLoss, labelOco, labelNoTakeProfit, labelNoStopLoss, labelNoOco, labelProfitOrderAmount, labelStopLossOrderAmount, labelOcoOrderAmount);
            // These panels are the same set that SetPanelVisibilities and
            // ConfigureClientAccountSelectorVisibility resize or show, apart from panelButtons,
            // panelInfo and panelGreeks.
            RegisterPanelControls(panelSummary, panelAccountInstrument, panelAllocationKey, panelOrder, panelRelatedOrdersSelection, panelIfDoneOrders, panelOcoOrder);

            // All three link indicators, for the primary, stop loss and OCO prices, share one
            // trailing-stop tooltip string.
            ModuleSetToolTip(linkIndicatorOrderPrices, ClientStation.Strings.ToolTipTrailingStopLinkIndicator);
            ModuleSetToolTip(linkIndicatorStopLossOrderPrices, ClientStation.Strings.ToolTipTrailingStopLinkIndicator);
            ModuleSetToolTip(linkIndicatorOcoOrderPrices, ClientStation.Strings.ToolTipTrailingStopLinkIndicator);
        }

        /// <summary>
        /// Handlers are detached before the view model is disposed so that no callback reaches a
        /// form that is being torn down.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // Matches the subscription made in InitializeFeedEvents.
                Controller.Items.TradeLogic.TradeFeedUpdate -= TradeLogicTradeFeedUpdate;

                // The view model is only present if BeginInitialization ran, so a form disposed
                // before initialization skips this block.
                if (_optionSelectorViewModel != null)
                {
                    _optionSelectorViewModel.PropertyChanged -= OptionSelectorViewModelPropertyChanged;
                    _optionSelectorViewModel.UserChangedTradeDetails -= OptionSelectorViewModelUserChangedTradeDetails;
                    _optionSelectorViewModel.DisplayUserMessage -= OptionSelectorViewModelDisplayUser;
                    _optionSelectorViewModel.Dispose();
                    _optionSelectorViewModel = null;
                }
            }
            // The base dispose runs last, after this class has released its own subscriptions.
            base.Dispose(disposing);
        }

        /// <summary>
        /// The form is passed twice, once as the view and once for a second interface parameter,
        /// together with the shared UI adapters.
        /// </summary>
        protected override IOrdersFormBaseController CreateController()
        {
            return new ContractOptionsOrdersController(this, NetOrdersAlerter, OrderTradeLogic, Shell, Host, this, this.OrdersFormBaseUIAdapters);
        }

        /// <summary>
        /// Points all four amount selectors at the newly selected instrument, the same steps the
        /// SpecificOption branch of OptionSelectorViewModelPropertyChanged performs.
        /// </summary>
        protected override void OrdersControllerInstrumentSelected(object sender, EventArgs<InstrumentData> e)
        {
            speedAmountOrder.Instrument = e.Value;
            speedAmountOco.Instrument = e.Value;
            speedAmountProfit.Instrument = e.Value;
            speedAmountStopLoss.Instrument = e.Value;

            // The take-profit, stop-loss and OCO amount selectors stay disabled; only the primary
            // amount remains editable here.
            speedAmountProfit.Enabled = false;
            speedAmountStopLoss.Enabled = false;
            speedAmountOco.Enabled = false;

            // Rebuilds the information panel so its fields match the new instrument.
            InitializeInfoFields();
        }

        /// <summary>
        /// Can run more than once; handlers on a previous view model are detached first so events
        /// from the old instance no longer reach this form.
        /// </summary>
        private void InitializeOptionSelectorViewModel()
        {
            if (_optionSelectorViewModel != null)
            {
                _optionSelectorViewModel.PropertyChanged -= OptionSelectorViewModelPropertyChanged;
                _optionSelectorViewModel.UserChangedTradeDetails -= OptionSelectorViewModelUserChangedTradeDetails;
                _optionSelectorViewModel.DisplayUserMessage -= OptionSelectorViewModelDisplayUser;
            }

            // The `as` cast yields null when ModuleProperties is not a
            // ContractOptionOrderModuleProperties; the option cache is wrapped in
            // TimeOutOptionCache and marshalling uses the server connection's synchronizing
            // object.
            _optionSelectorViewModel = new OptionSelectorViewModel(
                ServiceProvider.GetService<IClientInformation>(),
                new TimeOutOptionCache(ServiceProvider.GetService<IOptionCache>()),
                _instrumentLookup,
                ServerConnection.SynchronizingObject,
                ModuleProperties as ContractOptionOrderModuleProperties,
                Controller.Items,
                new LastTradedPriceProvider(ServiceProvider, ServerConnection.SynchronizingObject));

            // Subscriptions are made only after construction, so nothing raised inside the
            // constructor reaches these handlers.
            _optionSelectorViewModel.PropertyChanged += OptionSelectorViewModelPropertyChanged;
            _optionSelectorViewModel.UserChangedTradeDetails += OptionSelectorViewModelUserChangedTradeDetails;
            _optionSelectorViewModel.DisplayUserMessage += OptionSelectorViewModelDisplayUser;

            // Must follow the assignment above because it reads ClientInformation from the new
            // view model to decide the layout.
            ConfigureClientAccountSelectorVisibility();

            // Unlike the `as` cast above, this direct cast throws if the module properties are of
            // another type.
            optionSelector.IntializeViewModel(_optionSelectorViewModel, ModuleProperties.AccountId, ((ContractOptionOrderModuleProperties)ModuleProperties).ClientId);
            // Attaches the form's validation provider to the selector's input controls.
            optionSelector.InitializeValidation(new ValidationProvider[] { validationProvider });
            // The allocation key selector takes its client data from the same view model as the
            // account selector.
            allocationKeySelector.ClientInformation = _optionSelectorViewModel.ClientInformation;

            // The last step loads the saved module properties into the view model, after all
            // handlers are attached, so the resulting SpecificOption and Account notifications are
            // handled by this form.
            _optionSelectorViewModel.AllowPanelCollapse = false;
            _optionSelectorViewModel.UpdateFromModuleProperties(false);
        }

        /// <summary>
        /// Picks one of three layouts: more than one client grows the form by the account
        /// selector's height; at most one account and one client with no shared account shrinks it
        /// by that height; any other combination, including a null Clients or Accounts list, leaves
        /// it unchanged.
        /// </summary>
        private void ConfigureClientAccountSelectorVisibility()
        {
            IClientInformation clientInformation = _optionSelectorViewModel.ClientInformation;
            if (clientInformation == null)
            {
                // Without client information no branch applies and the designer layout stays as it
                // is.
                return;
            }

            // Example: with a selector height of 25 and a form height of 400, every panel below
            // moves down 25 and the preferred size becomes 400 + 25 = 425.
            if (clientInformation.Clients != null && clientInformation.Clients.Count > 1)
            {
                int extraHeight = optionSelector.ClientAccountSelector.Height;
                panelAccountInstrument.Height += extraHeight;
                optionSelector.Height += extraHeight;
                panelAllocationKey.Top += extraHeight;
                panelOrder.Top += extraHeight;
                panelRelatedOrdersSelection.Top += extraHeight;
                panelIfDoneOrders.Top += extraHeight;
                panelOcoOrder.Top += extraHeight;
                panelButtons.Top += extraHeight;
                panelInfo.Top += extraHeight;
                panelGreeks.Top += extraHeight;
                // Reports the new height to the host; Width stays as it is.
                ModulePreferredSize = new ModuleSize(Width, Height + extraHeight);
                // Returns so the shrink test below is not also evaluated.
                return;
            }

            // A shared account keeps the selector visible even when there is only one account and
            // one client.
            if (clientInformation.Accounts != null && clientInformation.Clients != null
                && clientInformation.Accounts.Count <= 1 && clientInformation.Clients.Count <= 1
                && !clientInformation.Accounts.Any(account => account.IsSharedAccount))
            {
                // The same panels move by the same height as in the growing branch, only upward;
                // with a height of 25 a 400-pixel form gets a preferred height of 375.
                int hiddenHeight = optionSelector.ClientAccountSelector.Height;
                panelAccountInstrument.Height -= hiddenHeight;
                optionSelector.Height -= hiddenHeight;
                panelAllocationKey.Top -= hiddenHeight;
                panelOrder.Top -= hiddenHeight;
                panelRelatedOrdersSelection.Top -= hiddenHeight;
                panelIfDoneOrders.Top -= hiddenHeight;
                panelOcoOrder.Top -= hiddenHeight;
                panelButtons.Top -= hiddenHeight;
                panelInfo.Top -= hiddenHeight;
                panelGreeks.Top -= hiddenHeight;
                ModulePreferredSize = new ModuleSize(Width, Height - hiddenHeight);
            }
        }

        /// <summary>
        /// The order matters: the controller has to exist before BeginInitialization, which reads
        /// Controller.Items while building the view model and subscribing to the trade feed.
        /// </summary>
        protected override void ModuleInitialize()
        {
            if (ParentForm != null)
            {
                // Makes the Escape key click buttonCancel when the module is hosted in a form.
                ParentForm.CancelButton = buttonCancel;
            }

            InitializeControler();
            // Restricts the embedded instrument selector to ContractOption instruments; the second
            // argument is passed as null.
            optionSelector.InitializeInstrumentSelector(Shell, null, InstrumentTypes.ContractOption);
            BeginInitialization();

            // Each buy/sell selector is set up together with its label; the primary selector
            // decides whether radio buttons are used.
            UIHelper.SetupBuySell(labelBuySell, buySellSelector);
            UIHelper.SetupBuySell(labelOcoOrderBuySell, ocoOrderBuySellSelector);
            UIHelper.SetupBuySell(labelProfitOrderBuySell, profitOrderBuySellSelector);
            UIHelper.SetupBuySell(labelStopLossOrderBuySell, stopLossOrderBuySellSelector);

            // Radio-button mode needs a different layout, so the read-only buy/sell text boxes
            // replace the secondary selectors.
            if (buySellSelector.UseRadioButtons)
            {
                ConfigureUiForRadioButtons();
            }
        }

        /// <summary>
        /// Picks the first input the user still has to fill: the instrument selector when no valid
        /// instrument is selected, then the amount, and otherwise the order price.
        /// </summary>
        protected override System.Windows.Forms.Control GetControlToFocusOnCreation()
        {
            InstrumentData selectedInstrument = optionSelector.InstrumentSelector.SelectedInstrumentData;
            if (selectedInstrument == null || !selectedInstrument.IsValid)
            {
                // The `as` cast yields null when the selector is not a Control.
                return optionSelector.InstrumentSelector as System.Windows.Forms.Control;
            }

            // Written as a negated comparison, so an invalid amount and every amount that is not
            // strictly positive, such as 0, move focus to the amount selector.
            if (!Parameters.IsAmountValid || !(Parameters.Amount > 0))
            {
                return speedAmountOrder;
            }

            return priceUpDownOrderPrice;
        }

        /// <summary>
        /// The steps run in this order: base setup first, then the view model, which needs
        /// Controller.Items, then the feed subscription, then position and order initialization.
        /// </summary>
        protected override void BeginInitialization()
        {
            BasicInitialization();
            InitializeOptionSelectorViewModel();
            InitializeFeedEvents();
            BeginPAndOInitialization();
        }

        /// <summary>
        /// Subscribes before enabling the feed so the first update already has a handler.
        /// </summary>
        private void InitializeFeedEvents()
        {
            Controller.Items.TradeLogic.TradeFeedUpdate += TradeLogicTradeFeedUpdate;
            Controller.Items.TradeLogic.EnableTradeFeed = true;
        }

        /// <summary>
        /// Open interest is formatted as an amount; the volatilities become percentages with 2
        /// decimals, delta a price with 2 decimals and gamma, vega, rho and theta prices with 4
        /// decimals.
        /// </summary>
        private void TradeLogicTradeFeedUpdate(object sender, TradeFeedUpdateEventArgs e)
        {
            FeedData feedData;
            // A field missing from this update keeps its previous text; a field that is present
            // but has no usable number is blanked.
            if (e.GetFieldData(TradeFeedField.OpenInterest, out feedData))
            {
                infoDetails.SetValue("OpenInterest", HasNumericValue(feedData) ? Formatting.FormatAmount(feedData.Value, false, null) : string.Empty);
            }

            UpdateGreeksValue(e, TradeFeedField.GreeksVolatilityBid, "GreeksVolatilityBid", value => Formatting.FormatPercent(value, 2, true));
            UpdateGreeksValue(e, TradeFeedField.GreeksVolatilityAsk, "GreeksVolatilityAsk", value => Formatting.FormatPercent(value, 2, true));
            UpdateGreeksValue(e, TradeFeedField.GreeksVolatilityMid, "GreeksVolatilityMid", value => Formatting.FormatPercent(value, 2, true));
            UpdateGreeksValue(e, TradeFeedField.GreeksDeltaMid, "GreeksDeltaMid", value => Formatting.FormatPrice(value, 2));
            UpdateGreeksValue(e, TradeFeedField.GreeksGammaMid, "GreeksGammaMid", value => Formatting.FormatPrice(value, 4));
            UpdateGreeksValue(e, TradeFeedField.GreeksVegaMid, "GreeksVegaMid", value => Formatting.FormatPrice(value, 4));
            UpdateGreeksValue(e, TradeFeedField.GreeksRhoMid, "GreeksRhoMid", value => Formatting.FormatPrice(value, 4));
            UpdateGreeksValue(e, TradeFeedField.GreeksThetaMid, "GreeksThetaMid", value => Formatting.FormatPrice(value, 4));
        }

        /// <summary>
        /// Writes one Greeks item only when the update carries that field, so partial updates never
        /// clear the items they omit.
        /// </summary>
        private void UpdateGreeksValue(TradeFeedUpdateEventArgs e, TradeFeedField field, string itemKey, Func<double, string> format)
        {
            FeedData feedData;
            if (e.GetFieldData(field, out feedData))
            {
                greeksDetails.SetValue(itemKey, HasNumericValue(feedData) ? format(feedData.Value) : string.Empty);
            }
        }

        /// <summary>
        /// Example: a valid field whose value is NaN or positive infinity returns false, and the
        /// caller shows an empty string instead of a formatted number.
        /// </summary>
        private static bool HasNumericValue(FeedData feedData)
        {
            return feedData.IsValid && !double.IsNaN(feedData.Value) && !double.IsInfinity(feedData.Value);
        }

        /// <summary>
        /// In radio-button mode the secondary buy/sell selectors are hidden and read-only text
        /// boxes are shown in their place; DoPopulateInfoFields copies the hidden selectors'
        /// display strings into those boxes.
        /// </summary>
        private void ConfigureUiForRadioButtons()
        {
            SetupUILayoutForRadioButtons(buySellSelector, labelOrderType, orderTypeSelector, labelOrderDuration, orderDurationSelector);

            profitOrderBuySellSelector.Visible = false;
            profitOrderBuySellType.Visible = true;
            stopLossOrderBuySellSelector.Visible = false;
            stopLossOrderBuySellType.Visible = true;
            ocoOrderBuySellSelector.Visible = false;
            ocoOrderBuySellType.Visible = true;
        }

        /// <summary>
        /// Stretches the buy/sell selector down to the bottom edge of the order type selector, then
        /// moves the type and duration rows down to make room.
        /// </summary>
        private void SetupUILayoutForRadioButtons(BuySellSelector sourceBuySellSelector, System.Windows.Forms.Label typeLabel, System.Windows.Forms.Control typeSelector, System.Windows.Forms.Label durationLabel, System.Windows.Forms.Control durationSelector)
        {
            int typeSelectorBottom = typeSelector.Bottom;
            // Example: a type selector bottom of 60 and a buy/sell bottom of 40 add 20 to the
            // buy/sell height, so both controls end at 60.
            sourceBuySellSelector.Height += typeSelectorBottom - sourceBuySellSelector.Bottom;
            UIHelper.MoveSelectorAndLabelDown(typeLabel, typeSelector);
            UIHelper.MoveSelectorAndLabelDown(durationLabel, durationSelector);
        }

        /// <summary>
        /// The properties object gets its own DefaultInstrumentLookUp, which its Instrument setter
        /// uses to find the option root.
        /// </summary>
        protected override ModulePropertiesBase ModuleCreateProperties()
        {
            return new ContractOptionOrderModuleProperties(this, SupportedInstrumentTypes, new DefaultInstrumentLookUp());
        }

        /// <summary>
        /// A direct cast, so it throws when the controller's trade logic is another type and
        /// returns null only when that trade logic is null.
        /// </summary>
        private ContractOptionsTradeLogic ContractOptionTradeLogic
        {
            get { return (ContractOptionsTradeLogic)Controller.Items.TradeLogic; }
        }

        /// <summary>
        /// Rejects everything while selection is disabled or the instrument is null; otherwise the
        /// Uic decides which test applies.
        /// </summary>
        protected override bool CanSelectInstrument(InstrumentData instrument)
        {
            if (!CanSelectInstruments)
            {
                return false;
            }

            if (instrument == null)
            {
                return false;
            }

            // A negative Uic passes when the instrument is tradable and its Type shares any bit
            // with ContractOption; one common flag is enough.
            if (instrument.Uic < 0)
            {
                return (instrument.Type & InstrumentTypes.ContractOption) != 0 && instrument.IsTradable;
            }

            // Other instruments must be tradable as a stock, stock index or futures option, the
            // same three types IsSupportedInstrumentType accepts.
            return instrument.IsTradableAs(InstrumentTypes.StockOption)
                || instrument.IsTradableAs(InstrumentTypes.StockIndexOption)
                || instrument.IsTradableAs(InstrumentTypes.FuturesOption);
        }

        protected override void DoSelectAllocationKey(AllocationKeyInfo allocationKeyInfo)
        {
            allocationKeySelector.SelectedAllocationKey = allocationKeyInfo;
        }

        /// <summary>
        /// The two arrays are matched by index, so their order must stay aligned; panelButtons,
        /// panelInfo and panelGreeks are always visible.
        /// </summary>
        protected override void SetPanelVisibilities(bool showSummary, bool showAccountInstrument, bool showAllocationKey, bool showOrder, bool showRelatedOrdersSelection, bool showIfDoneOrders, bool showOcoOrder)
        {
            System.Windows.Forms.Panel[] panels =
            {
                panelSummary, panelAccountInstrument, panelAllocationKey, panelOrder, panelRelatedOrdersSelection,
                panelIfDoneOrders, panelOcoOrder, panelButtons, panelInfo, panelGreeks
            };
            bool[] visibilities =
            {
                showSummary, showAccountInstrument, showAllocationKey, showOrder, showRelatedOrdersSelection,
                showIfDoneOrders, showOcoOrder, true, true, true
            };
            UpdatePanelUIState(panels, visibilities);
        }

        /// <summary>
        /// Uses exact equality, so a Type value that combines several flags is not accepted here,
        /// unlike the bitwise test in CanSelectInstrument.
        /// </summary>
        protected override bool IsSupportedInstrumentType(InstrumentTypes instrumentType)
        {
            return instrumentType == InstrumentTypes.FuturesOption
                || instrumentType == InstrumentTypes.StockOption
                || instrumentType == InstrumentTypes.StockIndexOption;
        }

        /// <summary>
        /// Extends the base information items with the option-specific ones; each key added here
        /// has to match the keys used in DoClearInfoFields and DoPopulateInfoFields.
        /// </summary>
        protected override void DoSetupInfoFields()
        {
            base.DoSetupInfoFields();

            // Null-conditional access gives a null instrument when there is no controller or no
            // items yet, which hides the underlying row below.
            InstrumentData instrument = Controller?.Items?.TradeLogic.Instrument;

            infoDetails.SetLabel("EstimatedTotal", ClientStation.Strings.InformationItemPremium1, instrument, false);
            // EstimatedTotal shows when no items exist yet, or when the primary order exists and
            // is active.
            infoDetails.SetVisibility("EstimatedTotal", Controller.Items == null || (Controller.Items.OrderPrimary != null && Controller.Items.OrderPrimary.Active));

            infoDetails.AddItem("LastTradingDate", ClientStation.Strings.InformationItemLastTradingDate, false);
            infoDetails.SetVisibility("LastTradingDate", true);
            infoDetails.AddItem("ExpiryDate", ClientStation.Strings.InformationItemExpiryDate, false);
            infoDetails.SetVisibility("ExpiryDate", true);
            infoDetails.AddItem("OpenInterest", ClientStation.Strings.InformationItemOpenInterest, false);
            infoDetails.SetVisibility("OpenInterest", true);
            infoDetails.AddItem("ExerciseStyle", ClientStation.Strings.InformationItemExerciseStyle, false);
            infoDetails.SetVisibility("ExerciseStyle", true);
            infoDetails.AddItem("SettlementStyle", ClientStation.Strings.InformationItemSettlementStyle, false);
            infoDetails.SetVisibility("SettlementStyle", true);
            infoDetails.AddItem("UnderlyingInstrument", ClientStation.Strings.InformationUnderItemlyingInstrument, false);
            // The underlying row is shown only for an instrument whose Type is exactly
            // FuturesOption.
            infoDetails.SetVisibility("UnderlyingInstrument", instrument != null && instrument.Type == InstrumentTypes.FuturesOption);
            infoDetails.AddItem("ContractSize", ClientStation.Strings.InformationItemContractSize, false);
            infoDetails.SetVisibility("ContractSize", true);
        }

        /// <summary>
        /// Adds the EtoBoxPrice item and hides four of the base price items: last traded, day high
        /// bid, day low ask and percent change.
        /// </summary>
        protected override void DoSetupPriceInfoFields()
        {
            base.DoSetupPriceInfoFields();

            infoDetails.AddItem("EtoBoxPrice", ClientStation.Strings.InformationItemEtoBoxPrice, false);
            infoDetails.SetVisibility("EtoBoxPrice", true);
            infoDetails.SetVisibility("LastTraded", false);
            infoDetails.SetVisibility("DayHighBid", false);
            infoDetails.SetVisibility("DayLowAsk", false);
            infoDetails.SetVisibility("PercentChange", false);
        }

        /// <summary>
        /// Keys added here must match the keys that TradeLogicTradeFeedUpdate writes and
        /// DoClearGreeksFields clears; the items are looked up by key, so the order of the calls
        /// does not matter for that.
        /// </summary>
        protected override void DoSetupGreeksFields()
        {
            base.DoSetupGreeksFields();

            greeksDetails.AddItem("GreeksVolatilityBid", ClientStation.Strings.InformationItemGreeksVolatilityBid, false);
            greeksDetails.SetVisibility("GreeksVolatilityBid", true);
            greeksDetails.AddItem("GreeksVolatilityAsk", ClientStation.Strings.InformationItemGreeksVolatilityAsk, false);
            greeksDetails.SetVisibility("GreeksVolatilityAsk", true);
            greeksDetails.AddItem("GreeksVolatilityMid", ClientStation.Strings.InformationItemGreeksVolatilityMid, false);
            greeksDetails.SetVisibility("GreeksVolatilityMid", true);
            greeksDetails.AddItem("GreeksDeltaMid", ClientStation.Strings.InformationItemGreeksDeltaMid, false);
            greeksDetails.SetVisibility("GreeksDeltaMid", true);
            greeksDetails.AddItem("GreeksGammaMid", ClientStation.Strings.InformationItemGreeksGammaMid, false);
            greeksDetails.SetVisibility("GreeksGammaMid", true);
            greeksDetails.AddItem("GreeksRhoMid", ClientStation.Strings.InformationItemGreeksRhoMid, false);
            greeksDetails.SetVisibility("GreeksRhoMid", true);
            greeksDetails.AddItem("GreeksThetaMid", ClientStation.Strings.InformationItemGreeksThetaMid, false);
            greeksDetails.SetVisibility("GreeksThetaMid", true);
            greeksDetails.AddItem("GreeksVegaMid", ClientStation.Strings.InformationItemGreeksVegaMid, false);
            greeksDetails.SetVisibility("GreeksVegaMid", true);
        }

        /// <summary>
        /// Clears the option-specific items after the base class has cleared its own;
        /// EstimatedTotal is not cleared here.
        /// </summary>
        protected override void DoClearInfoFields()
        {
            base.DoClearInfoFields();

            infoDetails.ClearItem("EtoBoxPrice");
            infoDetails.ClearItem("LastTradingDate");
            infoDetails.ClearItem("ExpiryDate");
            infoDetails.ClearItem("OpenInterest");
            infoDetails.ClearItem("ExerciseStyle");
            infoDetails.ClearItem("SettlementStyle");
            infoDetails.ClearItem("UnderlyingInstrument");
            infoDetails.ClearItem("ContractSize");
        }

        /// <summary>
        /// Clears the eight Greeks items that TradeLogicTradeFeedUpdate fills.
        /// </summary>
        protected override void DoClearGreeksFields()
        {
            base.DoClearGreeksFields();

            greeksDetails.ClearItem("GreeksVolatilityBid");
            greeksDetails.ClearItem("GreeksVolatilityAsk");
            greeksDetails.ClearItem("GreeksVolatilityMid");
            greeksDetails.ClearItem("GreeksDeltaMid");
            greeksDetails.ClearItem("GreeksGammaMid");
            greeksDetails.ClearItem("GreeksVegaMid");
            greeksDetails.ClearItem("GreeksRhoMid");
            greeksDetails.ClearItem("GreeksThetaMid");
        }

        /// <summary>
        /// Instrument details are filled only for a valid instrument, but the three buy/sell text
        /// boxes at the end are refreshed every time.
        /// </summary>
        protected override void DoPopulateInfoFields()
        {
            base.DoPopulateInfoFields();

            InstrumentData instrument = Controller.Items.TradeLogic.Instrument;
            if (instrument != null && instrument.IsValid)
            {
                // Last trading date shows date and time, while expiry shows only the date, both in
                // the exchange's local time.
                infoDetails.SetExchangeLocalDateTimeTextAndTooltip("LastTradingDate", instrument.LastTradingDate, DateTimeFormatType.DateAndTime, string.Empty);
                infoDetails.SetExchangeLocalDateTimeTextAndTooltip("ExpiryDate", instrument.ExpiryDate, DateTimeFormatType.Date, string.Empty);
                infoDetails.SetValue("ExerciseStyle", StringHelper.GetString(instrument.ExerciseStyle));
                infoDetails.SetValue("SettlementStyle", StringHelper.GetString(instrument.SettlementStyle));
                // The box price's validity comes from the last-traded price type that TradeHelper
                // derives from the dealer bid and ask price types.
                infoDetails.SetMarketPriceText(
                    "EtoBoxPrice",
                    ContractOptionTradeLogic.BoxedPrice,
                    ContractOptionTradeLogic.Instrument,
                    false,
                    PriceAid.PriceTypeToPriceValidity(TradeHelper.GetLastTradedPriceType(ContractOptionTradeLogic.DealerBidPriceType, ContractOptionTradeLogic.DealerAskPriceType)));

                // Asks for base instruments of any type and uses only the first one; a null list
                // makes `?.Count > 0` false, so the row is cleared.
                InstrumentDataList baseInstruments = _instrumentLookup.InstrumentHandler.GetBaseInstruments(instrument, InstrumentTypes.All, InstrumentOptions.None);
                if (baseInstruments?.Count > 0)
                {
                    infoDetails.SetValue("UnderlyingInstrument", baseInstruments[0].Description);
                }
                else
                {
                    infoDetails.ClearItem("UnderlyingInstrument");
                }

                // ToString uses the current culture's number format.
                infoDetails.SetValue("ContractSize", instrument.ContractSize.ToString());
            }

            // Keeps the read-only text boxes used in radio-button mode in step with the hidden
            // secondary buy/sell selectors.
            profitOrderBuySellType.Text = profitOrderBuySellSelector.OrderBuySell.DisplayString;
            ocoOrderBuySellType.Text = ocoOrderBuySellSelector.OrderBuySell.DisplayString;
            stopLossOrderBuySellType.Text = stopLossOrderBuySellSelector.OrderBuySell.DisplayString;
        }

        /// <summary>
        /// Shows the base class's trade summary in the read-only summary text box.
        /// </summary>
        protected override void UpdateTradeSummary()
        {
            textBoxOrderPositionSummary.Text = BuildTradeSummary();
        }

        /// <summary>
        /// Accepts a drop or paste only when ContractOptionsUtils finds at least one usable
        /// instrument in the data.
        /// </summary>
        protected override bool CanDropOrPaste(System.Windows.Forms.IDataObject data)
        {
            return ContractOptionsUtils.GetFilteredDropOrPasteList(_instrumentLookup, data).Count > 0;
        }

        /// <summary>
        /// Uses only the first filtered instrument and ignores the rest.
        /// </summary>
        protected override void DoDropOrPaste(System.Windows.Forms.IDataObject data)
        {
            IList<InstrumentData> instruments = ContractOptionsUtils.GetFilteredDropOrPasteList(_instrumentLookup, data);
            if (instruments.Count > 0)
            {
                ((ContractOptionOrderModuleProperties)Properties).ResetOptionParams();
                // The module properties are reset first, which clears the option root, the
                // underlying and the instrument, so values from the previous option do not carry
                // over to the dropped one.
                _optionSelectorViewModel.SelectInstrument(instruments[0]);
            }
        }

        /// <summary>
        /// Only two property names matter here: SupportedOrderBuySellTypes refreshes the UI, and
        /// Instrument continues into the related-order prefill below; every other name returns
        /// after the base handler.
        /// </summary>
        protected override void TradeLogicPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.TradeLogicPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case "SupportedOrderBuySellTypes":
                    UpdateUI();
                    return;
                case "Instrument":
                    break;
                default:
                    return;
            }

            // Prefill runs only for a valid instrument whose type differs from the last one
            // checked, while no related-order mode is set; moving between two options of the same
            // type skips it.
            if (Controller.Items.Instrument != null
                && Controller.Items.Instrument.IsValid
                && Controller.Items.TradeLogic.Instrument.Type != _previousInstrumentType
                && Controller.Items.Mode == OrderTradeLogicMode.None)
            {
                // Only a new order qualifies: either no primary order exists or its OrderId is
                // still 0.
                if (Controller.Items.OrderPrimary == null || Controller.Items.OrderPrimary.OrderId == 0)
                {
                    // Both relations must be supported; for example, support for IfDone alone
                    // gives a masked value of IfDone, which is not equal to the required pair, so
                    // nothing happens.
                    OrderRelationTypes requiredRelations = OrderRelationTypes.IfDone | OrderRelationTypes.Oco;
                    if ((Controller.Items.SupportedOrderRelations & requiredRelations) == requiredRelations)
                    {
                        PriceDistanceData priceDistanceData = ClientStation.Shell.Instruments.GetPriceDistanceData(Controller.Items.Instrument);
                        // Price distance data decides whether related orders are prefilled; when
                        // it is null or prefill is off, the mode stays None.
                        if (priceDistanceData != null && priceDistanceData.PrefillRelatedOrdersForOrders)
                        {
                            Controller.Items.Mode = OrderTradeLogicMode.IfDone;
                            // Each secondary order is activated only if it supports at least one
                            // order type.
                            Controller.Items.OrderSecondaryTakeProfit.Active = Controller.Items.OrderSecondaryTakeProfit.SupportedOrderTypes != null && Controller.Items.OrderSecondaryTakeProfit.SupportedOrderTypes.Length != 0;
                            Controller.Items.OrderSecondaryStopLoss.Active = Controller.Items.OrderSecondaryStopLoss.SupportedOrderTypes != null && Controller.Items.OrderSecondaryStopLoss.SupportedOrderTypes.Length != 0;
                        }
                        // Recorded even when prefill was not wanted, so the same instrument type
                        // is not checked again until the type changes.
                        _previousInstrumentType = Controller.Items.TradeLogic.Instrument.Type;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread; calls from another thread are queued with BeginInvoke to this
        /// same handler, which returns at once without waiting.
        /// </summary>
        private void OptionSelectorViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new PropertyChangedEventHandler(OptionSelectorViewModelPropertyChanged), new object[] { sender, e });
                return;
            }

            // A new specific option becomes the selected instrument, and all four amount selectors
            // follow it, as in OrdersControllerInstrumentSelected.
            if (e.PropertyName == "SpecificOption")
            {
                InstrumentData specificOption = _optionSelectorViewModel.SpecificOption;
                SelectInstrument(specificOption);
                speedAmountOrder.Instrument = specificOption;
                speedAmountProfit.Instrument = specificOption;
                speedAmountStopLoss.Instrument = specificOption;
                speedAmountOco.Instrument = specificOption;

                // The secondary amount selectors stay disabled here too.
                speedAmountProfit.Enabled = false;
                speedAmountStopLoss.Enabled = false;
                speedAmountOco.Enabled = false;
            }
            else if (e.PropertyName == "Account")
            {
                // Changes the account only when order trade logic exists.
                if (OrderTradeLogic != null)
                {
                    SetAccount(_optionSelectorViewModel.Account.AccountId);
                }
            }
            else if (e.PropertyName == "Waiting")
            {
                // The whole module is disabled while the view model waits.
                bool enabled = !_optionSelectorViewModel.Waiting;
                Enabled = enabled;

                // When waiting ends, the prices of the primary order and of each secondary adapter
                // are populated again from the current state.
                if (enabled)
                {
                    if (PrimaryOrPosition != null)
                    {
                        PrimaryOrPosition.PopulatePrice();
                        PrimaryOrPosition.PopulateStopLimitPrice();
                        PrimaryOrPosition.PopulateTrailingStopPriceChangeThreshold();
                    }

                    if (this.OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter != null)
                    {
                        this.OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter.PopulateBuySell();
                        this.OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter.PopulateStopLimitPrice();
                        this.OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter.PopulateTrailingStopPriceChangeThreshold();
                    }

                    if (this.OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter != null)
                    {
                        this.OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter.PopulateBuySell();
                        this.OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter.PopulateStopLimitPrice();
                        this.OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter.PopulateTrailingStopPriceChangeThreshold();
                    }

                    // The take-profit adapter repopulates only its order type and buy/sell
                    // direction, not its prices.
                    if (this.OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter != null)
                    {
                        this.OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter.PopulateOrderType();
                        this.OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter.PopulateBuySell();
                    }
                }
            }
        }

        /// <summary>
        /// Any trade detail the user changes hides the shell's current message.
        /// </summary>
        private void OptionSelectorViewModelUserChangedTradeDetails(object sender, EventArgs e)
        {
            ShellHideMessage();
        }

        /// <summary>
        /// The NoMessage value hides the message; any other argument shows its text with the icon
        /// passed as an int.
        /// </summary>
        private void OptionSelectorViewModelDisplayUser(object sender, UserMessageEventArgs e)
        {
            if (e == UserMessageEventArgs.NoMessage)
            {
                ShellHideMessage();
            }
            else
            {
                ShellShowMessage(e.Message, (int)e.Icon);
            }
        }

        /// <summary>
        /// The key chosen in the selector is used unless an existing order is being edited and the
        /// trade logic already holds a positive key id; in that case the stored key is looked up
        /// and assigned instead.
        /// </summary>
        private void AllocationKeySelectorAllocationKeySelectionChanged(object sender, AllocationKeyChangedEventArgs e)
        {
            ShellHideMessage();

            // Choosing the create item opens the allocation key editor docked right; the handler
            // still goes on to assign a key afterwards.
            if (e.IsCreateItemSelected)
            {
                Shell.LaunchModule("TradeAllocation.AllocationKeyEditor.Display", null, LaunchState.DockRight, ModuleStatistics);
            }

            AllocationKeyInfo allocationKeyInfo = allocationKeySelector.SelectedAllocationKey;
            if (Parameters.IsOrderIdValid && OrderTradeLogic.AllocationKeyId > 0)
            {
                allocationKeyInfo = GetAllocationKey(OrderTradeLogic.AllocationKeyId, true);
            }
            OrderTradeLogic.AllocationKey = allocationKeyInfo;
        }

        /// <summary>
        /// Copies the selector's auto checkbox into the controller items when they exist.
        /// </summary>
        private void AllocationKeySelectorAutoCheckChanged(object sender, EventArgs e)
        {
            if (Controller.Items != null)
            {
                Controller.Items.AutoAllocationKeySelectionEnabled = allocationKeySelector.AutoChecked;
            }
        }

        /// <summary>
        /// Opens the allocation preview for the current order; it needs trade logic with an
        /// instrument and returns without action otherwise.
        /// </summary>
        private void AllocationKeySelectorPreviewItemClicked(object sender, PreviewItemClieckedEventArgs e)
        {
            if (ContractOptionTradeLogic == null || ContractOptionTradeLogic.Instrument == null)
            {
                return;
            }

            // A null account becomes an empty string; a buy uses the dealer ask price and a sell
            // the dealer bid price.
            var parameters = new ModuleParameters
                {
                    Account = ContractOptionTradeLogic.Account ?? string.Empty,
                    Amount = ContractOptionTradeLogic.Amount,
                    BuySell = ContractOptionTradeLogic.BuySell,
                    OpenClose = ContractOptionTradeLogic.OpenClose,
                    OrderPrice = (ContractOptionTradeLogic.BuySell == BuySellType.Buy) ? ContractOptionTradeLogic.DealerAskPrice : ContractOptionTradeLogic.DealerBidPrice,
                    Cost = OrderTradeLogic.OrderPrimary.Cost
                };
            // The key id and position build-up come from the order trade logic, not from the
            // selector.
            parameters.AllocationParameters.AllocationKeyId = OrderTradeLogic.AllocationKeyId;
            parameters.AllocationParameters.PositionBuildUp = OrderTradeLogic.PositionBuildUp;

            parameters.Instruments.Add(ContractOptionTradeLogic.Instrument);
            Shell.LaunchModule("TradeAllocation.Preview.Display", parameters, LaunchState.DockRight, ModuleStatistics);
        }

        /// <summary>
        /// Setups the primary UI controls for the given object adapter.
        /// Derived classe must override if there are inherited properties available and how to setup the UI
        /// </summary>
        /// <param name="adapter">TObjectAdapter to take over the UI submitted values into the object not yet submitted</param>
        public override void SetupPrimaryUIControls(IOpenOrderItemUIAdapter adapter)
        {
            // The base setup runs first; then every primary control is registered, price inputs
            // each with their read-only text box.
            base.SetupPrimaryUIControls(adapter);
            adapter.RegisterInstrumentSelectorControl(this.optionSelector.InstrumentSelector);
            adapter.RegisterAccountSelectorControl(this.optionSelector.ClientAccountSelector.AccountSelector);
            adapter.RegisterSpeedAmountControl(this.speedAmountOrder);
            adapter.RegisterBuySellSelector(this.buySellSelector);
            adapter.RegisterOrderTypeSelector(this.orderTypeSelector);
            adapter.RegisterDurationControl(this.orderDurationSelector);
            adapter.RegisterPriceControl(this.priceUpDownOrderPrice, this.textBoxOrderPrice);
            adapter.RegisterLimitPriceControl(this.priceUpDownOrderLimitPrice, this.textBoxOrderLimitPrice, this.labelStopLimit);
            adapter.RegisterTrailingStopDiffControl(this.priceUpDownTrailingStopDiff, this.textBoxTrailingStopDiff, this.labelTrailingStopDiff);
            adapter.RegisterTrailingStopStepControl(this.priceUpDownTrailingStopStep);
            adapter.RegisterOrderPriceLinkIndicator(this.linkIndicatorOrderPrices);
        }

        /// <summary>
        /// The take-profit order registers no limit or trailing controls, only the controls listed
        /// here and its show-panel checkbox.
        /// </summary>
        public override void SetupProfitUIControls(IOpenOrderItemUIAdapter adapter)
        {
            base.SetupProfitUIControls(adapter);

            adapter.RegisterSpeedAmountControl(this.speedAmountProfit);
            adapter.RegisterPriceControl(this.priceUpDownProfitOrderPrice);
            adapter.RegisterBuySellSelector(this.profitOrderBuySellSelector);
            adapter.RegisterOrderTypeSelector(this.profitOrderTypeSelector);
            adapter.RegisterDurationControl(this.profitOrderDurationSelector);
            adapter.RegisterProfitLossControl(numericUpDownProfitOrderExpProfit);
            adapter.RegisterShowPanelCheckBox(checkBoxTakeProfit);
        }

        /// <summary>
        /// The stop-limit price has no read-only text box, so null is passed for it.
        /// </summary>
        public override void SetupLossUIControls(IOpenOrderItemUIAdapter adapter)
        {
            base.SetupLossUIControls(adapter);

            adapter.RegisterSpeedAmountControl(this.speedAmountStopLoss);
            adapter.RegisterPriceControl(this.priceUpDownStopLossOrderPrice, this.textBoxStopLossOrderPrice);
            adapter.RegisterBuySellSelector(this.stopLossOrderBuySellSelector);
            adapter.RegisterOrderTypeSelector(this.stopLossOrderTypeSelector);
            adapter.RegisterDurationControl(this.stopLossOrderDurationSelector);
            adapter.RegisterProfitLossControl(numericUpDownStopLossOrderExpLoss);
            adapter.RegisterLimitPriceControl(this.priceUpDownStopLossStopLimitPrice, null, this.labelStopLossOrderLimitPrice);
            adapter.RegisterTrailingStopDiffControl(this.priceUpDownStopLossTrailingDiff, this.textBoxStopLossTrailingDiff, this.labelStopLossTrailingDiff);
            adapter.RegisterTrailingStopStepControl(this.priceUpDownStopLossTrailingStep);
            adapter.RegisterOrderPriceLinkIndicator(this.linkIndicatorStopLossOrderPrices);
            adapter.RegisterShowPanelCheckBox(checkBoxStopLoss);
        }

        /// <summary>
        /// The OCO order registers no profit/loss control and no show-panel checkbox, unlike take
        /// profit and stop loss.
        /// </summary>
        public override void SetupOcoUIControls(IOpenOrderItemUIAdapter adapter)
        {
            base.SetupOcoUIControls(adapter);

            adapter.RegisterSpeedAmountControl(this.speedAmountOco);
            adapter.RegisterPriceControl(this.priceUpDownOcoOrderPrice, this.textBoxOcoOrderPrice);
            adapter.RegisterBuySellSelector(this.ocoOrderBuySellSelector);
            adapter.RegisterOrderTypeSelector(this.ocoOrderTypeSelector);
            adapter.RegisterDurationControl(this.ocoOrderDurationSelector);
            adapter.RegisterLimitPriceControl(this.priceUpDownOcoStopLimitPrice, null, this.labelOcoStopLimitPrice);
            adapter.RegisterTrailingStopDiffControl(this.priceUpDownOcoTrailingDiff, this.textBoxOcoTrailingDiff, this.labelOcoTrailingDiff);
            adapter.RegisterTrailingStopStepControl(this.priceUpDownOcoTrailingStep);
            adapter.RegisterOrderPriceLinkIndicator(this.linkIndicatorOcoOrderPrices);
        }

        /// <summary>
        /// Selects the synchronized instrument
        /// </summary>
        /// <param name="instrumentData">The instrument data of the instrument to be selected</param>
        public void SetSelectedInstrumentData(InstrumentData instrumentData)
        {
            // Requires BeginInitialization to have run first, because the view model field is used
            // without a null check.
            _optionSelectorViewModel.SelectInstrument(instrumentData);
        }

        /// <summary>
        /// Gets currently selected account.
        /// </summary>
        public Account Account
        {
            // Also needs the view model built, for the same reason.
            get { return _optionSelectorViewModel.Account; }
        }

        /// <summary>
        /// Gets primary or main order amount selector.
        /// </summary>
        public IAmountSelector AmountOrder
        {
            get { return speedAmountOrder; }
        }

        /// <summary>
        /// Gets "one cancels others" order amount selector.
        /// </summary>
        public IAmountSelector AmountOco
        {
            get { return speedAmountOco; }
        }

        /// <summary>
        /// Gets stop loss order amount selector.
        /// </summary>
        public IAmountSelector AmountStopLoss
        {
            get { return speedAmountStopLoss; }
        }

        /// <summary>
        /// Gets profit (also known as take profit) order amount selector.
        /// </summary>
        public IAmountSelector AmountProfit
        {
            get { return speedAmountProfit; }
        }

        /// <summary>
        /// Gets check box checked state
        /// </summary>
        /// <returns>Check box checked state</returns>
        public bool IsCheckBoxTakeProfitChecked()
        {
            return checkBoxTakeProfit.Checked;
        }

        /// <summary>
        /// Gets check box checked state
        /// </summary>
        /// <returns>Check box checked state</returns>
        public bool IsCheckBoxStopLossChecked()
        {
            return checkBoxStopLoss.Checked;
        }

        /// <summary>
        /// Gets check box checked state
        /// </summary>
        /// <returns>Check box checked state</returns>
        public bool IsCheckBoxOcoChecked()
        {
            return checkBoxOco.Checked;
        }

        /// <summary>
        /// Set panel NoTakeProfit visible state
        /// </summary>
        /// <param name="visible">Panel NoTakeProfit visible state</param>
        public void SetPanelNoTakeProfitVisible(bool visible)
        {
            // panelNoTakeProfit lies inside panelIfDoneOrders and holds only labelNoTakeProfit, so
            // this toggles that label.
            panelNoTakeProfit.Visible = visible;
        }

        /// <summary>
        /// Set panel NoStopLoss visible state
        /// </summary>
        /// <param name="visible">Panel NoStopLoss visible state</param>
        public void SetPanelNoStopLossVisible(bool visible)
        {
            // panelNoStopLoss holds only labelNoStopLoss inside panelIfDoneOrders.
            panelNoStopLoss.Visible = visible;
        }

        /// <summary>
        /// Set panel NoOco visible state
        /// </summary>
        /// <param name="visible">Panel NoOco visible state</param>
        public void SetPanelNoOcoVisible(bool visible)
        {
            // panelNoOco holds only labelNoOco inside panelOcoOrder.
            panelNoOco.Visible = visible;
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContractOptionsOrders));
            this.panelSummary = new System.Windows.Forms.Panel();
            this.textBoxOrderPositionSummary = new System.Windows.Forms.TextBox();
            this.panelAccountInstrument = new System.Windows.Forms.Panel();
            this.optionSelector = new OptionSelector();
            this.panelOrder = new System.Windows.Forms.Panel();
            this.linkIndicatorOrderPrices = new LinkIndicator();
            this.orderTypeSelector = new OrderTypeSelector();
            this.buySellSelector = new BuySellSelector();
            this.orderDurationSelector = new OrderDurationSelector();
            this.speedAmountOrder = new AmountSelector();
            this.labelBuySell = new System.Windows.Forms.Label();
            this.labelOrderDuration = new System.Windows.Forms.Label();
            this.labelOrderPrice = new System.Windows.Forms.Label();
            this.labelOrderAmount = new System.Windows.Forms.Label();
            this.labelOrderType = new System.Windows.Forms.Label();
            this.priceUpDownOrderPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.textBoxOrderPrice = new System.Windows.Forms.TextBox();
            this.labelTralingStopStep = new System.Windows.Forms.Label();
            this.priceUpDownTrailingStopStep = new PriceUpDown();
            this.labelStopLimit = new System.Windows.Forms.Label();
            this.labelTrailingStopDiff = new System.Windows.Forms.Label();
            this.priceUpDownOrderLimitPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.textBoxOrderLimitPrice = new System.Windows.Forms.TextBox();
            this.priceUpDownTrailingStopDiff = new PriceUpDown();
            this.textBoxTrailingStopDiff = new System.Windows.Forms.TextBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.panelInfo = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            this.infoDetails = new Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl();
            this.colorProvider = new Dalneza.FrontEnd.ClientStation.Controls.ColorProvider(this.components);
            this.textBoxOcoOrderPrice = new System.Windows.Forms.TextBox();
            this.textBoxOcoTrailingDiff = new System.Windows.Forms.TextBox();
            this.textBoxStopLossTrailingDiff = new System.Windows.Forms.TextBox();
            this.textBoxStopLossOrderPrice = new System.Windows.Forms.TextBox();
            this.panelOcoOrder = new System.Windows.Forms.Panel();
            this.panelNoOco = new System.Windows.Forms.Panel();
            this.labelNoOco = new System.Windows.Forms.Label();
            this.checkBoxOco = new System.Windows.Forms.CheckBox();
            this.labelOcoStopLimitPrice = new System.Windows.Forms.Label();
            this.linkIndicatorOcoOrderPrices = new LinkIndicator();
            this.labelOcoTrailingStep = new System.Windows.Forms.Label();
            this.priceUpDownOcoTrailingStep = new PriceUpDown();
            this.labelOcoTrailingDiff = new System.Windows.Forms.Label();
            this.ocoOrderBuySellSelector = new BuySellSelector();
            this.ocoOrderBuySellType = new System.Windows.Forms.TextBox();
            this.ocoOrderTypeSelector = new OrderTypeSelector();
            this.ocoOrderDurationSelector = new OrderDurationSelector();
            this.speedAmountOco = new AmountSelector();
            this.labelOco = new System.Windows.Forms.Label();
            this.labelOcoOrderPrice = new System.Windows.Forms.Label();
            this.labelOcoOrderAmount = new System.Windows.Forms.Label();
            this.labelOcoOrderDuration = new System.Windows.Forms.Label();
            this.labelOcoOrderType = new System.Windows.Forms.Label();
            this.labelOcoOrderBuySell = new System.Windows.Forms.Label();
            this.priceUpDownOcoOrderPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.priceUpDownOcoStopLimitPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.priceUpDownOcoTrailingDiff = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.panelIfDoneOrders = new System.Windows.Forms.Panel();
            this.panelNoStopLoss = new System.Windows.Forms.Panel();
            this.labelNoStopLoss = new System.Windows.Forms.Label();
            this.panelNoTakeProfit = new System.Windows.Forms.Panel();
            this.labelNoTakeProfit = new System.Windows.Forms.Label();
            this.labelStopLossOrderLimitPrice = new System.Windows.Forms.Label();
            this.labelStopLossTrailingStep = new System.Windows.Forms.Label();
            this.stopLossOrderBuySellSelector = new BuySellSelector();
            this.stopLossOrderBuySellType = new System.Windows.Forms.TextBox();
            this.profitOrderBuySellSelector = new BuySellSelector();
            this.profitOrderBuySellType = new System.Windows.Forms.TextBox();
            this.profitOrderTypeSelector = new OrderTypeSelector();
            this.stopLossOrderTypeSelector = new OrderTypeSelector();
            this.stopLossOrderDurationSelector = new OrderDurationSelector();
            this.priceUpDownStopLossOrderPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.speedAmountStopLoss = new AmountSelector();
            this.priceUpDownProfitOrderPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.speedAmountProfit = new AmountSelector();
            this.labelStopLossOrderPrice = new System.Windows.Forms.Label();
            this.labelStopLossOrderAmount = new System.Windows.Forms.Label();
            this.labelStopLossOrderDuration = new System.Windows.Forms.Label();
            this.labelStopLossOrderType = new System.Windows.Forms.Label();
            this.labelStopLossOrderBuySell = new System.Windows.Forms.Label();
            this.labelProfitOrderPrice = new System.Windows.Forms.Label();
            this.labelProfitOrderAmount = new System.Windows.Forms.Label();
            this.labelProfitOrderDuration = new System.Windows.Forms.Label();
            this.labelProfitOrderType = new System.Windows.Forms.Label();
            this.labelProfitOrderBuySell = new System.Windows.Forms.Label();
            this.checkBoxTakeProfit = new System.Windows.Forms.CheckBox();
            this.checkBoxStopLoss = new System.Windows.Forms.CheckBox();
            this.profitOrderDurationSelector = new OrderDurationSelector();
            this.priceUpDownStopLossTrailingStep = new PriceUpDown();
            this.linkIndicatorStopLossOrderPrices = new LinkIndicator();
            this.labelProfitOrderExpProfit = new System.Windows.Forms.Label();
            this.numericUpDownProfitOrderExpProfit = new System.Windows.Forms.NumericUpDown();
            this.labelStopLoss = new System.Windows.Forms.Label();
            this.labelTakeProfit = new System.Windows.Forms.Label();
            this.numericUpDownStopLossOrderExpLoss = new System.Windows.Forms.NumericUpDown();
            this.labelStopLossOrderExpLoss = new System.Windows.Forms.Label();
            this.labelStopLossTrailingDiff = new System.Windows.Forms.Label();
            this.priceUpDownStopLossStopLimitPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.priceUpDownStopLossTrailingDiff = new PriceUpDown();
            this.panelRelatedOrdersSelection = new System.Windows.Forms.Panel();
            this.panelRelatedRadio = new System.Windows.Forms.Panel();
            this.radioButtonRelatedOrdersOco = new System.Windows.Forms.RadioButton();
            this.radioButtonRelatedOrdersIfDone = new System.Windows.Forms.RadioButton();
            this.radioButtonRelatedOrderNone = new System.Windows.Forms.RadioButton();
            this.labelRelatedOrderSelection = new System.Windows.Forms.Label();
            this.panelAllocationKey = new Dalneza.FrontEnd.ClientStation.Controls.MinSizePanel();
            this.allocationKeySelector = new Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelector();
            this.labelAllocationKey = new System.Windows.Forms.Label();
            this.panelGreeks = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            this.greeksDetails = new Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl();
            this.buttonEnable = new System.Windows.Forms.Button();
            this.panelSummary.SuspendLayout();
            this.panelAccountInstrument.SuspendLayout();
            this.panelOrder.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.panelInfo.SuspendLayout();
            this.panelOcoOrder.SuspendLayout();
            this.panelNoOco.SuspendLayout();
            this.panelIfDoneOrders.SuspendLayout();
            this.panelNoStopLoss.SuspendLayout();
            this.panelNoTakeProfit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownProfitOrderExpProfit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownStopLossOrderExpLoss)).BeginInit();
            this.panelRelatedOrdersSelection.SuspendLayout();
            this.panelRelatedRadio.SuspendLayout();
            this.panelAllocationKey.SuspendLayout();
            this.panelGreeks.SuspendLayout();
            this.SuspendLayout();
            // panelSummary
            this.panelSummary.Controls.Add(this.textBoxOrderPositionSummary);
            resources.ApplyResources(this.panelSummary, "panelSummary");
            this.panelSummary.Name = "panelSummary";
            // textBoxOrderPositionSummary
            resources.ApplyResources(this.textBoxOrderPositionSummary, "textBoxOrderPositionSummary");
            this.textBoxOrderPositionSummary.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxOrderPositionSummary, Dalneza.FrontEnd.ClientStation.ColorType.Black);
            this.textBoxOrderPositionSummary.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxOrderPositionSummary.Name = "textBoxOrderPositionSummary";
            this.textBoxOrderPositionSummary.ReadOnly = true;
            this.textBoxOrderPositionSummary.TabStop = false;
            // panelAccountInstrument
            this.panelAccountInstrument.Controls.Add(this.optionSelector);
            resources.ApplyResources(this.panelAccountInstrument, "panelAccountInstrument");
            this.panelAccountInstrument.Name = "panelAccountInstrument";
            // optionSelector
            resources.ApplyResources(this.optionSelector, "optionSelector");
            this.optionSelector.Name = "optionSelector";
            this.optionSelector.SummaryBackColor = System.Drawing.Color.White;
            this.optionSelector.ToolTipProvider = this.ModuleToolTip;
            // panelOrder
            this.panelOrder.Controls.Add(this.linkIndicatorOrderPrices);
            this.panelOrder.Controls.Add(this.orderTypeSelector);
            this.panelOrder.Controls.Add(this.buySellSelector);
            this.panelOrder.Controls.Add(this.orderDurationSelector);
            this.panelOrder.Controls.Add(this.speedAmountOrder);
            this.panelOrder.Controls.Add(this.labelBuySell);
            this.panelOrder.Controls.Add(this.labelOrderDuration);
            this.panelOrder.Controls.Add(this.labelOrderPrice);
            this.panelOrder.Controls.Add(this.labelOrderAmount);
            this.panelOrder.Controls.Add(this.labelOrderType);
            this.panelOrder.Controls.Add(this.priceUpDownOrderPrice);
            this.panelOrder.Controls.Add(this.textBoxOrderPrice);
            this.panelOrder.Controls.Add(this.labelTralingStopStep);
            this.panelOrder.Controls.Add(this.priceUpDownTrailingStopStep);
            this.panelOrder.Controls.Add(this.labelStopLimit);
            this.panelOrder.Controls.Add(this.labelTrailingStopDiff);
            this.panelOrder.Controls.Add(this.priceUpDownOrderLimitPrice);
            this.panelOrder.Controls.Add(this.textBoxOrderLimitPrice);
            this.panelOrder.Controls.Add(this.priceUpDownTrailingStopDiff);
            this.panelOrder.Controls.Add(this.textBoxTrailingStopDiff);
            resources.ApplyResources(this.panelOrder, "panelOrder");
            this.panelOrder.Name = "panelOrder";
            // linkIndicatorOrderPrices
            resources.ApplyResources(this.linkIndicatorOrderPrices, "linkIndicatorOrderPrices");
            this.linkIndicatorOrderPrices.Name = "linkIndicatorOrderPrices";
            // orderTypeSelector
            this.orderTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.orderTypeSelector, "orderTypeSelector");
            this.orderTypeSelector.InstrumentType = Dalneza.Mits2.Communication.InstrumentTypes.ContractOption;
            this.orderTypeSelector.Name = "orderTypeSelector";
            this.orderTypeSelector.ToolTipProvider = this.ModuleToolTip;
            // buySellSelector
            resources.ApplyResources(this.buySellSelector, "buySellSelector");
            this.buySellSelector.Name = "buySellSelector";
            this.buySellSelector.ToolTipProvider = this.ModuleToolTip;
            // orderDurationSelector
            this.orderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.orderDurationSelector, "orderDurationSelector");
            this.orderDurationSelector.Name = "orderDurationSelector";
            this.orderDurationSelector.ToolTipProvider = this.ModuleToolTip;
            // speedAmountOrder
            resources.ApplyResources(this.speedAmountOrder, "speedAmountOrder");
            this.speedAmountOrder.Increment = 1;
            this.speedAmountOrder.Name = "speedAmountOrder";
            // labelBuySell
            resources.ApplyResources(this.labelBuySell, "labelBuySell");
            this.labelBuySell.Name = "labelBuySell";
            // labelOrderDuration
            resources.ApplyResources(this.labelOrderDuration, "labelOrderDuration");
            this.labelOrderDuration.Name = "labelOrderDuration";
            // labelOrderPrice
            resources.ApplyResources(this.labelOrderPrice, "labelOrderPrice");
            this.labelOrderPrice.Name = "labelOrderPrice";
            // labelOrderAmount
            resources.ApplyResources(this.labelOrderAmount, "labelOrderAmount");
            this.labelOrderAmount.Name = "labelOrderAmount";
            // labelOrderType
            resources.ApplyResources(this.labelOrderType, "labelOrderType");
            this.labelOrderType.Name = "labelOrderType";
            // priceUpDownOrderPrice
            resources.ApplyResources(this.priceUpDownOrderPrice, "priceUpDownOrderPrice");
            this.priceUpDownOrderPrice.Name = "priceUpDownOrderPrice";
            this.priceUpDownOrderPrice.UseRounding = false;
            // textBoxOrderPrice
            this.textBoxOrderPrice.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxOrderPrice, Dalneza.FrontEnd.ClientStation.ColorType.Black);
            this.textBoxOrderPrice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxOrderPrice, "textBoxOrderPrice");
            this.textBoxOrderPrice.Name = "textBoxOrderPrice";
            this.textBoxOrderPrice.ReadOnly = true;
            this.textBoxOrderPrice.TabStop = false;
            // labelTralingStopStep
            resources.ApplyResources(this.labelTralingStopStep, "labelTralingStopStep");
            this.labelTralingStopStep.Name = "labelTralingStopStep";
            // priceUpDownTrailingStopStep
            resources.ApplyResources(this.priceUpDownTrailingStopStep, "priceUpDownTrailingStopStep");
            this.priceUpDownTrailingStopStep.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Manual;
            this.priceUpDownTrailingStopStep.Name = "priceUpDownTrailingStopStep";
            this.priceUpDownTrailingStopStep.UseRounding = false;
            // labelStopLimit
            resources.ApplyResources(this.labelStopLimit, "labelStopLimit");
            this.labelStopLimit.Name = "labelStopLimit";
            // labelTrailingStopDiff
            resources.ApplyResources(this.labelTrailingStopDiff, "labelTrailingStopDiff");
            this.labelTrailingStopDiff.Name = "labelTrailingStopDiff";
            // priceUpDownOrderLimitPrice
            resources.ApplyResources(this.priceUpDownOrderLimitPrice, "priceUpDownOrderLimitPrice");
            this.priceUpDownOrderLimitPrice.Name = "priceUpDownOrderLimitPrice";
            this.priceUpDownOrderLimitPrice.UseRounding = false;
            // textBoxOrderLimitPrice
            this.textBoxOrderLimitPrice.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxOrderLimitPrice, Dalneza.FrontEnd.ClientStation.ColorType.Black);
            this.textBoxOrderLimitPrice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxOrderLimitPrice, "textBoxOrderLimitPrice");
            this.textBoxOrderLimitPrice.Name = "textBoxOrderLimitPrice";
            this.textBoxOrderLimitPrice.ReadOnly = true;
            this.textBoxOrderLimitPrice.TabStop = false;
            // priceUpDownTrailingStopDiff
            resources.ApplyResources(this.priceUpDownTrailingStopDiff, "priceUpDownTrailingStopDiff");
            this.priceUpDownTrailingStopDiff.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Manual;
            this.priceUpDownTrailingStopDiff.Name = "priceUpDownTrailingStopDiff";
            this.priceUpDownTrailingStopDiff.UseRounding = false;
            // textBoxTrailingStopDiff
            this.textBoxTrailingStopDiff.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxTrailingStopDiff, Dalneza.FrontEnd.ClientStation.ColorType.Black);
            this.textBoxTrailingStopDiff.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxTrailingStopDiff, "textBoxTrailingStopDiff");
            this.textBoxTrailingStopDiff.Name = "textBoxTrailingStopDiff";
            this.textBoxTrailingStopDiff.ReadOnly = true;
            this.textBoxTrailingStopDiff.TabStop = false;
            // buttonCancel
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            // buttonOK
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            // panelButtons
            this.panelButtons.Controls.Add(this.buttonEnable);
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Controls.Add(this.buttonOK);
            resources.ApplyResources(this.panelButtons, "panelButtons");
            this.panelButtons.Name = "panelButtons";
            // panelInfo
            this.panelInfo.Controls.Add(this.infoDetails);
            resources.ApplyResources(this.panelInfo, "panelInfo");
            this.panelInfo.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.Light;
            this.panelInfo.Name = "panelInfo";
            // infoDetails
            resources.ApplyResources(this.infoDetails, "infoDetails");
            this.infoDetails.BackColor = System.Drawing.SystemColors.Window;
            this.infoDetails.Name = "infoDetails";
            // textBoxOcoOrderPrice
            this.textBoxOcoOrderPrice.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxOcoOrderPrice, Dalneza.FrontEnd.ClientStation.ColorType.Black);
            this.textBoxOcoOrderPrice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxOcoOrderPrice, "textBoxOcoOrderPrice");
            this.textBoxOcoOrderPrice.Name = "textBoxOcoOrderPrice";
            this.textBoxOcoOrderPrice.ReadOnly = true;
            this.textBoxOcoOrderPrice.TabStop = false;
            // textBoxOcoTrailingDiff
            this.textBoxOcoTrailingDiff.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxOcoTrailingDiff, Dalneza.FrontEnd.ClientStation.ColorType.Black);
            this.textBoxOcoTrailingDiff.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxOcoTrailingDiff, "textBoxOcoTrailingDiff");
            this.textBoxOcoTrailingDiff.Name = "textBoxOcoTrailingDiff";
            this.textBoxOcoTrailingDiff.ReadOnly = true;
            this.textBoxOcoTrailingDiff.TabStop = false;
            // textBoxStopLossTrailingDiff
            this.textBoxStopLossTrailingDiff.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxStopLossTrailingDiff, Dalneza.FrontEnd.ClientStation.ColorType.Black);
            this.textBoxStopLossTrailingDiff.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxStopLossTrailingDiff, "textBoxStopLossTrailingDiff");
            this.textBoxStopLossTrailingDiff.Name = "textBoxStopLossTrailingDiff";
            this.textBoxStopLossTrailingDiff.ReadOnly = true;
            this.textBoxStopLossTrailingDiff.TabStop = false;
            // textBoxStopLossOrderPrice
            this.textBoxStopLossOrderPrice.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxStopLossOrderPrice, Dalneza.FrontEnd.ClientStation.ColorType.Black);
            this.textBoxStopLossOrderPrice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxStopLossOrderPrice, "textBoxStopLossOrderPrice");
            this.textBoxStopLossOrderPrice.Name = "textBoxStopLossOrderPrice";
            this.textBoxStopLossOrderPrice.ReadOnly = true;
            this.textBoxStopLossOrderPrice.TabStop = false;
            // panelOcoOrder
            this.panelOcoOrder.Controls.Add(this.panelNoOco);
            this.panelOcoOrder.Controls.Add(this.checkBoxOco);
            this.panelOcoOrder.Controls.Add(this.labelOcoStopLimitPrice);
            this.panelOcoOrder.Controls.Add(this.linkIndicatorOcoOrderPrices);
            this.panelOcoOrder.Controls.Add(this.labelOcoTrailingStep);
            this.panelOcoOrder.Controls.Add(this.priceUpDownOcoTrailingStep);
            this.panelOcoOrder.Controls.Add(this.labelOcoTrailingDiff);
            this.panelOcoOrder.Controls.Add(this.ocoOrderBuySellSelector);
            this.panelOcoOrder.Controls.Add(this.ocoOrderBuySellType);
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
            this.panelOcoOrder.Controls.Add(this.priceUpDownOcoTrailingDiff);
            this.panelOcoOrder.Controls.Add(this.textBoxOcoTrailingDiff);
            resources.ApplyResources(this.panelOcoOrder, "panelOcoOrder");
            this.panelOcoOrder.Name = "panelOcoOrder";
            // panelNoOco
            resources.ApplyResources(this.panelNoOco, "panelNoOco");
            this.panelNoOco.Controls.Add(this.labelNoOco);
            this.panelNoOco.Name = "panelNoOco";
            // labelNoOco
            this.labelNoOco.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(this.labelNoOco, "labelNoOco");
            this.labelNoOco.Name = "labelNoOco";
            // checkBoxOco
            resources.ApplyResources(this.checkBoxOco, "checkBoxOco");
            this.checkBoxOco.Name = "checkBoxOco";
            // labelOcoStopLimitPrice
            resources.ApplyResources(this.labelOcoStopLimitPrice, "labelOcoStopLimitPrice");
            this.labelOcoStopLimitPrice.Name = "labelOcoStopLimitPrice";
            // linkIndicatorOcoOrderPrices
            resources.ApplyResources(this.linkIndicatorOcoOrderPrices, "linkIndicatorOcoOrderPrices");
            this.linkIndicatorOcoOrderPrices.Name = "linkIndicatorOcoOrderPrices";
            // labelOcoTrailingStep
            resources.ApplyResources(this.labelOcoTrailingStep, "labelOcoTrailingStep");
            this.labelOcoTrailingStep.Name = "labelOcoTrailingStep";
            // priceUpDownOcoTrailingStep
            resources.ApplyResources(this.priceUpDownOcoTrailingStep, "priceUpDownOcoTrailingStep");
            this.priceUpDownOcoTrailingStep.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Manual;
            this.priceUpDownOcoTrailingStep.Name = "priceUpDownOcoTrailingStep";
            // labelOcoTrailingDiff
            resources.ApplyResources(this.labelOcoTrailingDiff, "labelOcoTrailingDiff");
            this.labelOcoTrailingDiff.Name = "labelOcoTrailingDiff";
            // ocoOrderBuySellSelector
            resources.ApplyResources(this.ocoOrderBuySellSelector, "ocoOrderBuySellSelector");
            this.ocoOrderBuySellSelector.Name = "ocoOrderBuySellSelector";
            this.ocoOrderBuySellSelector.ToolTipProvider = this.ModuleToolTip;
            // ocoOrderBuySellType
            resources.ApplyResources(this.ocoOrderBuySellType, "ocoOrderBuySellType");
            this.ocoOrderBuySellType.Name = "ocoOrderBuySellType";
            // ocoOrderTypeSelector
            this.ocoOrderTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.ocoOrderTypeSelector, "ocoOrderTypeSelector");
            this.ocoOrderTypeSelector.InstrumentType = Dalneza.Mits2.Communication.InstrumentTypes.ContractOption;
            this.ocoOrderTypeSelector.Name = "ocoOrderTypeSelector";
            this.ocoOrderTypeSelector.ToolTipProvider = this.ModuleToolTip;
            // ocoOrderDurationSelector
            this.ocoOrderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.ocoOrderDurationSelector, "ocoOrderDurationSelector");
            this.ocoOrderDurationSelector.Name = "ocoOrderDurationSelector";
            this.ocoOrderDurationSelector.ToolTipProvider = this.ModuleToolTip;
            // speedAmountOco
            resources.ApplyResources(this.speedAmountOco, "speedAmountOco");
            this.speedAmountOco.Increment = 1;
            this.speedAmountOco.Name = "speedAmountOco";
            // labelOco
            resources.ApplyResources(this.labelOco, "labelOco");
            this.labelOco.Name = "labelOco";
            // labelOcoOrderPrice
            resources.ApplyResources(this.labelOcoOrderPrice, "labelOcoOrderPrice");
            this.labelOcoOrderPrice.Name = "labelOcoOrderPrice";
            // labelOcoOrderAmount
            resources.ApplyResources(this.labelOcoOrderAmount, "labelOcoOrderAmount");
            this.labelOcoOrderAmount.Name = "labelOcoOrderAmount";
            // labelOcoOrderDuration
            resources.ApplyResources(this.labelOcoOrderDuration, "labelOcoOrderDuration");
            this.labelOcoOrderDuration.Name = "labelOcoOrderDuration";
            // labelOcoOrderType
            resources.ApplyResources(this.labelOcoOrderType, "labelOcoOrderType");
            this.labelOcoOrderType.Name = "labelOcoOrderType";
            // labelOcoOrderBuySell
            resources.ApplyResources(this.labelOcoOrderBuySell, "labelOcoOrderBuySell");
            this.labelOcoOrderBuySell.Name = "labelOcoOrderBuySell";
            // priceUpDownOcoOrderPrice
            resources.ApplyResources(this.priceUpDownOcoOrderPrice, "priceUpDownOcoOrderPrice");
            this.priceUpDownOcoOrderPrice.Name = "priceUpDownOcoOrderPrice";
            // priceUpDownOcoStopLimitPrice
            resources.ApplyResources(this.priceUpDownOcoStopLimitPrice, "priceUpDownOcoStopLimitPrice");
            this.priceUpDownOcoStopLimitPrice.Name = "priceUpDownOcoStopLimitPrice";
            // priceUpDownOcoTrailingDiff
            resources.ApplyResources(this.priceUpDownOcoTrailingDiff, "priceUpDownOcoTrailingDiff");
            this.priceUpDownOcoTrailingDiff.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Manual;
            this.priceUpDownOcoTrailingDiff.Name = "priceUpDownOcoTrailingDiff";
            this.priceUpDownOcoTrailingDiff.UseRounding = false;
            // panelIfDoneOrders
            this.panelIfDoneOrders.Controls.Add(this.panelNoStopLoss);
            this.panelIfDoneOrders.Controls.Add(this.panelNoTakeProfit);
            this.panelIfDoneOrders.Controls.Add(this.labelStopLossOrderLimitPrice);
            this.panelIfDoneOrders.Controls.Add(this.labelStopLossTrailingStep);
            this.panelIfDoneOrders.Controls.Add(this.stopLossOrderBuySellSelector);
            this.panelIfDoneOrders.Controls.Add(this.stopLossOrderBuySellType);
            this.panelIfDoneOrders.Controls.Add(this.profitOrderBuySellSelector);
            this.panelIfDoneOrders.Controls.Add(this.profitOrderBuySellType);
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
            this.panelIfDoneOrders.Controls.Add(this.labelProfitOrderPrice);
            this.panelIfDoneOrders.Controls.Add(this.labelProfitOrderAmount);
            this.panelIfDoneOrders.Controls.Add(this.labelProfitOrderDuration);
            this.panelIfDoneOrders.Controls.Add(this.labelProfitOrderType);
            this.panelIfDoneOrders.Controls.Add(this.labelProfitOrderBuySell);
            this.panelIfDoneOrders.Controls.Add(this.checkBoxTakeProfit);
            this.panelIfDoneOrders.Controls.Add(this.checkBoxStopLoss);
            this.panelIfDoneOrders.Controls.Add(this.profitOrderDurationSelector);
            this.panelIfDoneOrders.Controls.Add(this.priceUpDownStopLossTrailingStep);
            this.panelIfDoneOrders.Controls.Add(this.textBoxStopLossOrderPrice);
            this.panelIfDoneOrders.Controls.Add(this.linkIndicatorStopLossOrderPrices);
            this.panelIfDoneOrders.Controls.Add(this.labelProfitOrderExpProfit);
            this.panelIfDoneOrders.Controls.Add(this.numericUpDownProfitOrderExpProfit);
            this.panelIfDoneOrders.Controls.Add(this.labelStopLoss);
            this.panelIfDoneOrders.Controls.Add(this.labelTakeProfit);
            this.panelIfDoneOrders.Controls.Add(this.numericUpDownStopLossOrderExpLoss);
            this.panelIfDoneOrders.Controls.Add(this.labelStopLossOrderExpLoss);
            this.panelIfDoneOrders.Controls.Add(this.labelStopLossTrailingDiff);
            this.panelIfDoneOrders.Controls.Add(this.priceUpDownStopLossStopLimitPrice);
            this.panelIfDoneOrders.Controls.Add(this.priceUpDownStopLossTrailingDiff);
            this.panelIfDoneOrders.Controls.Add(this.textBoxStopLossTrailingDiff);
            resources.ApplyResources(this.panelIfDoneOrders, "panelIfDoneOrders");
            this.panelIfDoneOrders.Name = "panelIfDoneOrders";
            // panelNoStopLoss
            resources.ApplyResources(this.panelNoStopLoss, "panelNoStopLoss");
            this.panelNoStopLoss.Controls.Add(this.labelNoStopLoss);
            this.panelNoStopLoss.Name = "panelNoStopLoss";
            // labelNoStopLoss
            this.labelNoStopLoss.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(this.labelNoStopLoss, "labelNoStopLoss");
            this.labelNoStopLoss.Name = "labelNoStopLoss";
            // panelNoTakeProfit
            resources.ApplyResources(this.panelNoTakeProfit, "panelNoTakeProfit");
            this.panelNoTakeProfit.Controls.Add(this.labelNoTakeProfit);
            this.panelNoTakeProfit.Name = "panelNoTakeProfit";
            // labelNoTakeProfit
            this.labelNoTakeProfit.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(this.labelNoTakeProfit, "labelNoTakeProfit");
            this.labelNoTakeProfit.Name = "labelNoTakeProfit";
            // labelStopLossOrderLimitPrice
            resources.ApplyResources(this.labelStopLossOrderLimitPrice, "labelStopLossOrderLimitPrice");
            this.labelStopLossOrderLimitPrice.Name = "labelStopLossOrderLimitPrice";
            // labelStopLossTrailingStep
            resources.ApplyResources(this.labelStopLossTrailingStep, "labelStopLossTrailingStep");
            this.labelStopLossTrailingStep.Name = "labelStopLossTrailingStep";
            // stopLossOrderBuySellSelector
            resources.ApplyResources(this.stopLossOrderBuySellSelector, "stopLossOrderBuySellSelector");
            this.stopLossOrderBuySellSelector.Name = "stopLossOrderBuySellSelector";
            this.stopLossOrderBuySellSelector.ToolTipProvider = this.ModuleToolTip;
            // stopLossOrderBuySellType
            resources.ApplyResources(this.stopLossOrderBuySellType, "stopLossOrderBuySellType");
            this.stopLossOrderBuySellType.Name = "stopLossOrderBuySellType";
            // profitOrderBuySellSelector
            resources.ApplyResources(this.profitOrderBuySellSelector, "profitOrderBuySellSelector");
            this.profitOrderBuySellSelector.Name = "profitOrderBuySellSelector";
            this.profitOrderBuySellSelector.ToolTipProvider = this.ModuleToolTip;
            // profitOrderBuySellType
            resources.ApplyResources(this.profitOrderBuySellType, "profitOrderBuySellType");
            this.profitOrderBuySellType.Name = "profitOrderBuySellType";
            // profitOrderTypeSelector
            this.profitOrderTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.profitOrderTypeSelector, "profitOrderTypeSelector");
            this.profitOrderTypeSelector.InstrumentType = Dalneza.Mits2.Communication.InstrumentTypes.ContractOption;
            this.profitOrderTypeSelector.Name = "profitOrderTypeSelector";
            this.profitOrderTypeSelector.ToolTipProvider = this.ModuleToolTip;
            // stopLossOrderTypeSelector
            this.stopLossOrderTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.stopLossOrderTypeSelector, "stopLossOrderTypeSelector");
            this.stopLossOrderTypeSelector.InstrumentType = Dalneza.Mits2.Communication.InstrumentTypes.ContractOption;
            this.stopLossOrderTypeSelector.Name = "stopLossOrderTypeSelector";
            this.stopLossOrderTypeSelector.ToolTipProvider = this.ModuleToolTip;
            // stopLossOrderDurationSelector
            this.stopLossOrderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.stopLossOrderDurationSelector, "stopLossOrderDurationSelector");
            this.stopLossOrderDurationSelector.Name = "stopLossOrderDurationSelector";
            this.stopLossOrderDurationSelector.ToolTipProvider = this.ModuleToolTip;
            // priceUpDownStopLossOrderPrice
            resources.ApplyResources(this.priceUpDownStopLossOrderPrice, "priceUpDownStopLossOrderPrice");
            this.priceUpDownStopLossOrderPrice.Name = "priceUpDownStopLossOrderPrice";
            this.priceUpDownStopLossOrderPrice.UseRounding = false;
            // speedAmountStopLoss
            resources.ApplyResources(this.speedAmountStopLoss, "speedAmountStopLoss");
            this.speedAmountStopLoss.Increment = 1;
            this.speedAmountStopLoss.Name = "speedAmountStopLoss";
            // priceUpDownProfitOrderPrice
            resources.ApplyResources(this.priceUpDownProfitOrderPrice, "priceUpDownProfitOrderPrice");
            this.priceUpDownProfitOrderPrice.Name = "priceUpDownProfitOrderPrice";
            this.priceUpDownProfitOrderPrice.UseRounding = false;
            // speedAmountProfit
            resources.ApplyResources(this.speedAmountProfit, "speedAmountProfit");
            this.speedAmountProfit.Increment = 1;
            this.speedAmountProfit.Name = "speedAmountProfit";
            // labelStopLossOrderPrice
            resources.ApplyResources(this.labelStopLossOrderPrice, "labelStopLossOrderPrice");
            this.labelStopLossOrderPrice.Name = "labelStopLossOrderPrice";
            // labelStopLossOrderAmount
            resources.ApplyResources(this.labelStopLossOrderAmount, "labelStopLossOrderAmount");
            this.labelStopLossOrderAmount.Name = "labelStopLossOrderAmount";
            // labelStopLossOrderDuration
            resources.ApplyResources(this.labelStopLossOrderDuration, "labelStopLossOrderDuration");
            this.labelStopLossOrderDuration.Name = "labelStopLossOrderDuration";
            // labelStopLossOrderType
            resources.ApplyResources(this.labelStopLossOrderType, "labelStopLossOrderType");
            this.labelStopLossOrderType.Name = "labelStopLossOrderType";
            // labelStopLossOrderBuySell
            resources.ApplyResources(this.labelStopLossOrderBuySell, "labelStopLossOrderBuySell");
            this.labelStopLossOrderBuySell.Name = "labelStopLossOrderBuySell";
            // labelProfitOrderPrice
            resources.ApplyResources(this.labelProfitOrderPrice, "labelProfitOrderPrice");
            this.labelProfitOrderPrice.Name = "labelProfitOrderPrice";
            // labelProfitOrderAmount
            resources.ApplyResources(this.labelProfitOrderAmount, "labelProfitOrderAmount");
            this.labelProfitOrderAmount.Name = "labelProfitOrderAmount";
            // labelProfitOrderDuration
            resources.ApplyResources(this.labelProfitOrderDuration, "labelProfitOrderDuration");
            this.labelProfitOrderDuration.Name = "labelProfitOrderDuration";
            // labelProfitOrderType
            resources.ApplyResources(this.labelProfitOrderType, "labelProfitOrderType");
            this.labelProfitOrderType.Name = "labelProfitOrderType";
            // labelProfitOrderBuySell
            resources.ApplyResources(this.labelProfitOrderBuySell, "labelProfitOrderBuySell");
            this.labelProfitOrderBuySell.Name = "labelProfitOrderBuySell";
            // checkBoxTakeProfit
            resources.ApplyResources(this.checkBoxTakeProfit, "checkBoxTakeProfit");
            this.checkBoxTakeProfit.Name = "checkBoxTakeProfit";
            // checkBoxStopLoss
            resources.ApplyResources(this.checkBoxStopLoss, "checkBoxStopLoss");
            this.checkBoxStopLoss.Name = "checkBoxStopLoss";
            // profitOrderDurationSelector
            this.profitOrderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.profitOrderDurationSelector, "profitOrderDurationSelector");
            this.profitOrderDurationSelector.Name = "profitOrderDurationSelector";
            this.profitOrderDurationSelector.ToolTipProvider = this.ModuleToolTip;
            // priceUpDownStopLossTrailingStep
            resources.ApplyResources(this.priceUpDownStopLossTrailingStep, "priceUpDownStopLossTrailingStep");
            this.priceUpDownStopLossTrailingStep.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Manual;
            this.priceUpDownStopLossTrailingStep.Name = "priceUpDownStopLossTrailingStep";
            this.priceUpDownStopLossTrailingStep.UseRounding = false;
            // linkIndicatorStopLossOrderPrices
            resources.ApplyResources(this.linkIndicatorStopLossOrderPrices, "linkIndicatorStopLossOrderPrices");
            this.linkIndicatorStopLossOrderPrices.Name = "linkIndicatorStopLossOrderPrices";
            // labelProfitOrderExpProfit
            resources.ApplyResources(this.labelProfitOrderExpProfit, "labelProfitOrderExpProfit");
            this.labelProfitOrderExpProfit.Name = "labelProfitOrderExpProfit";
            // numericUpDownProfitOrderExpProfit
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
            // labelStopLoss
            resources.ApplyResources(this.labelStopLoss, "labelStopLoss");
            this.labelStopLoss.Name = "labelStopLoss";
            // labelTakeProfit
            resources.ApplyResources(this.labelTakeProfit, "labelTakeProfit");
            this.labelTakeProfit.Name = "labelTakeProfit";
            // numericUpDownStopLossOrderExpLoss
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
            // labelStopLossOrderExpLoss
            resources.ApplyResources(this.labelStopLossOrderExpLoss, "labelStopLossOrderExpLoss");
            this.labelStopLossOrderExpLoss.Name = "labelStopLossOrderExpLoss";
            // labelStopLossTrailingDiff
            resources.ApplyResources(this.labelStopLossTrailingDiff, "labelStopLossTrailingDiff");
            this.labelStopLossTrailingDiff.Name = "labelStopLossTrailingDiff";
            // priceUpDownStopLossStopLimitPrice
            resources.ApplyResources(this.priceUpDownStopLossStopLimitPrice, "priceUpDownStopLossStopLimitPrice");
            this.priceUpDownStopLossStopLimitPrice.Name = "priceUpDownStopLossStopLimitPrice";
            this.priceUpDownStopLossStopLimitPrice.UseRounding = false;
            // priceUpDownStopLossTrailingDiff
            resources.ApplyResources(this.priceUpDownStopLossTrailingDiff, "priceUpDownStopLossTrailingDiff");
            this.priceUpDownStopLossTrailingDiff.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Manual;
            this.priceUpDownStopLossTrailingDiff.Name = "priceUpDownStopLossTrailingDiff";
            this.priceUpDownStopLossTrailingDiff.UseRounding = false;
            // panelRelatedOrdersSelection
            this.panelRelatedOrdersSelection.Controls.Add(this.panelRelatedRadio);
            this.panelRelatedOrdersSelection.Controls.Add(this.labelRelatedOrderSelection);
            resources.ApplyResources(this.panelRelatedOrdersSelection, "panelRelatedOrdersSelection");
            this.panelRelatedOrdersSelection.Name = "panelRelatedOrdersSelection";
            // panelRelatedRadio
            this.panelRelatedRadio.Controls.Add(this.radioButtonRelatedOrdersOco);
            this.panelRelatedRadio.Controls.Add(this.radioButtonRelatedOrdersIfDone);
            this.panelRelatedRadio.Controls.Add(this.radioButtonRelatedOrderNone);
            resources.ApplyResources(this.panelRelatedRadio, "panelRelatedRadio");
            this.panelRelatedRadio.Name = "panelRelatedRadio";
            // radioButtonRelatedOrdersOco
            resources.ApplyResources(this.radioButtonRelatedOrdersOco, "radioButtonRelatedOrdersOco");
            this.radioButtonRelatedOrdersOco.Name = "radioButtonRelatedOrdersOco";
            // radioButtonRelatedOrdersIfDone
            resources.ApplyResources(this.radioButtonRelatedOrdersIfDone, "radioButtonRelatedOrdersIfDone");
            this.radioButtonRelatedOrdersIfDone.Name = "radioButtonRelatedOrdersIfDone";
            // radioButtonRelatedOrderNone
            resources.ApplyResources(this.radioButtonRelatedOrderNone, "radioButtonRelatedOrderNone");
            this.radioButtonRelatedOrderNone.Name = "radioButtonRelatedOrderNone";
            // labelRelatedOrderSelection
            resources.ApplyResources(this.labelRelatedOrderSelection, "labelRelatedOrderSelection");
            this.labelRelatedOrderSelection.Name = "labelRelatedOrderSelection";
            // panelAllocationKey
            this.panelAllocationKey.Controls.Add(this.allocationKeySelector);
            this.panelAllocationKey.Controls.Add(this.labelAllocationKey);
            resources.ApplyResources(this.panelAllocationKey, "panelAllocationKey");
            this.panelAllocationKey.Name = "panelAllocationKey";
            // allocationKeySelector
            resources.ApplyResources(this.allocationKeySelector, "allocationKeySelector");
            this.allocationKeySelector.CheckBoxAutoAnchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.allocationKeySelector.CheckboxAutoLocation = new System.Drawing.Point(207, -1);
            this.allocationKeySelector.CheckboxAutoWithd = 105;
            this.allocationKeySelector.CheckBoxPositionBuildUpAnchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.allocationKeySelector.CheckboxPositionBuildupEnabled = true;
            this.allocationKeySelector.CheckboxPositionBuildupLocation = new System.Drawing.Point(212, -1);
            this.allocationKeySelector.CheckboxPositionBuildupTooltip = null;
            this.allocationKeySelector.CheckboxPositionBuildupVisible = false;
            this.allocationKeySelector.CheckboxPositionBuildupWidth = 142;
            this.allocationKeySelector.ComboBoxAnchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this.allocationKeySelector.ComboBoxWidth = 165;
            this.allocationKeySelector.Name = "allocationKeySelector";
            this.allocationKeySelector.PreviewButtonLocation = new System.Drawing.Point(167, -1);
            this.allocationKeySelector.PreviewButtonShowArrow = false;
            this.allocationKeySelector.ToolTipProvider = this.ModuleToolTip;
            this.allocationKeySelector.ViewMode = Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelectorViewMode.Compact;
            this.allocationKeySelector.AutoCheckChanged += new System.EventHandler(this.AllocationKeySelectorAutoCheckChanged);
            this.allocationKeySelector.PreviewItemClicked += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.PreviewItemClieckedEventArgs>(this.AllocationKeySelectorPreviewItemClicked);
            this.allocationKeySelector.AllocationKeySelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.AllocationKeyChangedEventArgs>(this.AllocationKeySelectorAllocationKeySelectionChanged);
            // labelAllocationKey
            resources.ApplyResources(this.labelAllocationKey, "labelAllocationKey");
            this.labelAllocationKey.Name = "labelAllocationKey";
            // panelGreeks
            this.panelGreeks.Controls.Add(this.greeksDetails);
            resources.ApplyResources(this.panelGreeks, "panelGreeks");
            this.panelGreeks.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.Light;
            this.panelGreeks.Name = "panelGreeks";
            // greeksDetails
            resources.ApplyResources(this.greeksDetails, "greeksDetails");
            this.greeksDetails.BackColor = System.Drawing.SystemColors.Window;
            this.greeksDetails.Name = "greeksDetails";
            // buttonEnable
            resources.ApplyResources(this.buttonEnable, "buttonEnable");
            this.buttonEnable.Name = "buttonEnable";
            // ContractOptionsOrders
            this.AllowDrop = true;
            this.colorProvider.SetBackColorType(this, Dalneza.FrontEnd.ClientStation.ColorType.None);
            this.Controls.Add(this.panelGreeks);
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
            this.Name = "ContractOptionsOrders";
            this.panelSummary.ResumeLayout(false);
            this.panelSummary.PerformLayout();
            this.panelAccountInstrument.ResumeLayout(false);
            this.panelOrder.ResumeLayout(false);
            this.panelOrder.PerformLayout();
            this.panelButtons.ResumeLayout(false);
            this.panelInfo.ResumeLayout(false);
            this.panelInfo.PerformLayout();
            this.panelOcoOrder.ResumeLayout(false);
            this.panelOcoOrder.PerformLayout();
            this.panelNoOco.ResumeLayout(false);
            this.panelIfDoneOrders.ResumeLayout(false);
            this.panelIfDoneOrders.PerformLayout();
            this.panelNoStopLoss.ResumeLayout(false);
            this.panelNoTakeProfit.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownProfitOrderExpProfit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownStopLossOrderExpLoss)).EndInit();
            this.panelRelatedOrdersSelection.ResumeLayout(false);
            this.panelRelatedRadio.ResumeLayout(false);
            this.panelAllocationKey.ResumeLayout(false);
            this.panelGreeks.ResumeLayout(false);
            this.panelGreeks.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        #region Designer generated fields

        private System.Windows.Forms.Panel panelSummary;
        private System.Windows.Forms.Panel panelAccountInstrument;
        /// <summary>
        /// Read-only and outside the tab order; UpdateTradeSummary sets its text.
        /// </summary>
        private System.Windows.Forms.TextBox textBoxOrderPositionSummary;

        private System.Windows.Forms.Panel panelOrder;
        private System.Windows.Forms.Label labelStopLimit;
        private System.Windows.Forms.Label labelOrderDuration;
        private System.Windows.Forms.Label labelOrderPrice;
        private System.Windows.Forms.Label labelOrderAmount;
        private System.Windows.Forms.Label labelOrderType;
        private System.Windows.Forms.Label labelBuySell;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Panel panelButtons;
        private CollapsiblePanel panelInfo;
        private Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl infoDetails;
        private PriceUpDown priceUpDownOrderLimitPrice;
        private PriceUpDown priceUpDownOrderPrice;
        /// <summary>
        /// Created with the components container; it assigns color types to the summary and
        /// read-only price text boxes.
        /// </summary>
        private ColorProvider colorProvider;
        private OrderDurationSelector orderDurationSelector;
        private BuySellSelector buySellSelector;
        private OrderTypeSelector orderTypeSelector;
        private PriceUpDown priceUpDownTrailingStopDiff;
        private LinkIndicator linkIndicatorOrderPrices;
        private System.Windows.Forms.Label labelTralingStopStep;
        private PriceUpDown priceUpDownTrailingStopStep;
        private System.Windows.Forms.Label labelTrailingStopDiff;
        private System.Windows.Forms.TextBox textBoxOrderLimitPrice;
        /// <summary>
        /// Read-only companion of priceUpDownOrderPrice; both are passed to the adapter in one
        /// RegisterPriceControl call.
        /// </summary>
        private System.Windows.Forms.TextBox textBoxOrderPrice;
        private System.Windows.Forms.TextBox textBoxTrailingStopDiff;

        private System.Windows.Forms.Panel panelOcoOrder;
        private System.Windows.Forms.Panel panelIfDoneOrders;

        private System.Windows.Forms.Panel panelNoOco;
        private System.Windows.Forms.Label labelNoOco;
        private LinkIndicator linkIndicatorOcoOrderPrices;
        private System.Windows.Forms.Label labelOcoTrailingStep;
        private PriceUpDown priceUpDownOcoTrailingStep;
        private System.Windows.Forms.Label labelOcoTrailingDiff;
        private BuySellSelector ocoOrderBuySellSelector;
        private OrderTypeSelector ocoOrderTypeSelector;
        private OrderDurationSelector ocoOrderDurationSelector;
        private System.Windows.Forms.Label labelOco;
        private System.Windows.Forms.Label labelOcoOrderPrice;
        private System.Windows.Forms.Label labelOcoOrderAmount;
        private System.Windows.Forms.Label labelOcoOrderDuration;
        private System.Windows.Forms.Label labelOcoOrderType;
        private System.Windows.Forms.Label labelOcoOrderBuySell;
        private PriceUpDown priceUpDownOcoOrderPrice;
        private System.Windows.Forms.TextBox textBoxOcoOrderPrice;
        private PriceUpDown priceUpDownOcoTrailingDiff;
        private System.Windows.Forms.TextBox textBoxOcoTrailingDiff;

        private System.Windows.Forms.Panel panelNoStopLoss;
        private System.Windows.Forms.Label labelNoStopLoss;
        private PriceUpDown priceUpDownStopLossTrailingDiff;
        private System.Windows.Forms.Label labelStopLossTrailingDiff;
        private System.Windows.Forms.Label labelStopLossTrailingStep;
        private System.Windows.Forms.Panel panelNoTakeProfit;
        private System.Windows.Forms.Label labelNoTakeProfit;
        private BuySellSelector stopLossOrderBuySellSelector;
        private BuySellSelector profitOrderBuySellSelector;
        /// <summary>
        /// These three text boxes take the place of the secondary buy/sell selectors when radio
        /// buttons are used.
        /// </summary>
        private System.Windows.Forms.TextBox profitOrderBuySellType;
        private System.Windows.Forms.TextBox stopLossOrderBuySellType;
        private System.Windows.Forms.TextBox ocoOrderBuySellType;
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
        private OrderDurationSelector profitOrderDurationSelector;
        private PriceUpDown priceUpDownStopLossTrailingStep;
        private System.Windows.Forms.TextBox textBoxStopLossTrailingDiff;
        private System.Windows.Forms.TextBox textBoxStopLossOrderPrice;
        private LinkIndicator linkIndicatorStopLossOrderPrices;
        private System.Windows.Forms.Label labelProfitOrderExpProfit;
        /// <summary>
        /// Steps by 1000 up to a maximum of 10,000,000; the decimal is built from int parts whose
        /// only non-zero value is the low word.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numericUpDownProfitOrderExpProfit;
        private System.Windows.Forms.Label labelStopLoss;
        private System.Windows.Forms.Label labelTakeProfit;
        /// <summary>
        /// Configured exactly like the expected-profit control: an increment of 1000 and a maximum
        /// of 10,000,000.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numericUpDownStopLossOrderExpLoss;
        private System.Windows.Forms.Label labelStopLossOrderExpLoss;

        private System.Windows.Forms.Panel panelRelatedOrdersSelection;
        private System.Windows.Forms.Panel panelRelatedRadio;
        private System.Windows.Forms.RadioButton radioButtonRelatedOrdersOco;
        private System.Windows.Forms.RadioButton radioButtonRelatedOrdersIfDone;
        private System.Windows.Forms.RadioButton radioButtonRelatedOrderNone;
        private System.Windows.Forms.Label labelRelatedOrderSelection;
        private System.Windows.Forms.Label labelStopLossOrderLimitPrice;
        private PriceUpDown priceUpDownStopLossStopLimitPrice;
        private System.Windows.Forms.Label labelOcoStopLimitPrice;
        private PriceUpDown priceUpDownOcoStopLimitPrice;
        /// <summary>
        /// Every amount selector steps by 1; all four follow the selected instrument, and only this
        /// one stays enabled.
        /// </summary>
        private AmountSelector speedAmountOrder;
        private AmountSelector speedAmountOco;
        private AmountSelector speedAmountStopLoss;
        private AmountSelector speedAmountProfit;
        private MinSizePanel panelAllocationKey;
        private AllocationKeySelector allocationKeySelector;
        private System.Windows.Forms.Label labelAllocationKey;
        /// <summary>
        /// Contains the client account selector and the instrument selector that the constructor
        /// and SetupPrimaryUIControls use.
        /// </summary>
        private OptionSelector optionSelector;
        private System.Windows.Forms.CheckBox checkBoxOco;
        /// <summary>
        /// A collapsible panel that holds greeksDetails and is always visible in
        /// SetPanelVisibilities.
        /// </summary>
        private CollapsiblePanel panelGreeks;
        private Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl greeksDetails;
        private System.Windows.Forms.Button buttonEnable;

        #endregion
    }
}
