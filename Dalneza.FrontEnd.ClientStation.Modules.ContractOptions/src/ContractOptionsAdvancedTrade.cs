/*
 * A docking module for trading contract options that runs two ContractOptionsTradeLogic instances,
 * one feeding the trade, information and greeks panels and one feeding the orders panel, and wraps
 * them in one view model per panel. ModuleInitialize builds the logics, wires their events, builds
 * the view models and then imports the module parameters; most handlers dereference these objects
 * and so expect it to have run. Instrument, account and allocation-key changes flow both ways
 * through module-linking notifiers: incoming notifications are routed to SelectInstrument,
 * SelectAccount and SelectAllocationKey, and changes on the trade logic are broadcast back out.
 * Panel visibility changes decide whether each logic is suspended or resumed and recompute the
 * module's preferred size from the visible panels. Paste, drag-drop and the context menu all end
 * by selecting the first instrument from a filtered list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public partial class ContractOptionsAdvancedTrade : ModulePlugIn
    {
        /// <summary>
        /// Panel view models; each is replaced by its Initialize method, which first unhooks the
        /// handlers from the previous instance so the old view model no longer calls back into this
        /// module.
        /// </summary>
        OptionSelectorViewModel _optionSelectorViewModel = null;
        OptionTradeAreaViewModel _optionTradeAreaViewModel = null;
        OptionOrdersAreaViewModel _optionOrdersAreaViewModel = null;
        OptionInformationAreaViewModel _optionInformationAreaViewModel = null;
        OptionGreeksAreaViewModel _optionGreeksAreaViewModel = null;
        TradeMakerAlerter _tradeMakerAlerter;
        readonly ContractOptionsTradeModuleProperties _moduleProperties;
        private readonly IProvideInstrumentLookUp _instrumentLookup;
        private IClientInformation _clientInfo;
        /// <summary>
        /// Logic behind the trade panel, whose instrument, account and allocation key are also what
        /// this module broadcasts to linked modules.
        /// </summary>
        ContractOptionsTradeLogic _contractOptionTradeLogic = null;
        /// <summary>
        /// Separate logic used only by the orders panel, set up in TradeMode.Orders and suspended
        /// while that panel is hidden or collapsed.
        /// </summary>
        ContractOptionsTradeLogic _contractOptionOrderTradeLogic = null;
        /// <summary>
        /// Both logics in one array, handed to the selector view model and to TradeLogicHelper when
        /// deciding whether the module may be enabled.
        /// </summary>
        ContractOptionsTradeLogic[] _contractOptionTradeLogics;
        private readonly FrontEnd.ClientStation.Helpers.IModuleLinkingNotificationHelper<InstrumentContract> _instrumentNotifier;
        private readonly FrontEnd.ClientStation.Helpers.IModuleLinkingNotificationHelper<Account> _accountNotifier;
        private readonly FrontEnd.ClientStation.Helpers.IModuleLinkingNotificationHelper<AllocationKeyInfo> _allocationKeyNotifier;
        /// <summary>
        /// Starts at -1 so the first UpdateAmountFromDefault sees a change; for example a first
        /// default of 10 differs from -1 and is written to both logics even when they already hold
        /// an amount.
        /// </summary>
        private double _previousDefaultAmount = -1;

        #region private controls

        System.ComponentModel.IContainer components;
        private OptionSelector optionSelector;
        private OptionOrdersArea optionOrdersArea;
        private OptionTradeArea optionTradeArea;
        private Dalneza.FrontEnd.ClientStation.Controls.ColorProvider colorProvider;
        private Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider validationProvider;
        private Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider validationProviderOrders;
        private Button btnCancel;
        private Panel cancelButtonPanel;
        private OptionInformationArea optionInformationArea;
        private OptionGreeksArea optionGreeksArea;

        /// <summary>
        /// Passes through to the trade area's net-position box so the constructor can attach a
        /// tooltip to it.
        /// </summary>
        Control TextBoxNetPosition
        {
            get { return optionTradeArea.TextBoxNetPosition; }
        }

        #endregion

        #region construction

        //  Default constructor.
        public ContractOptionsAdvancedTrade()
        {
            // Same properties type that ModuleCreateProperties creates; the as-cast yields null
            // for any other type.
            _moduleProperties = Properties as ContractOptionsTradeModuleProperties;
            _instrumentLookup = new DefaultInstrumentLookUp();

            // Runs first because every control used below, including the trade area behind
            // TextBoxNetPosition, is created here.
            InitializeComponent();

            // Set after InitializeComponent, which assigns AutoScaleMode.Inherit, so these values
            // are the ones left in effect.
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;

            // Initial size only; UpdateModulePreferredSize and
            // ConfigureClientAccountSelectorVisibility replace it once panels are known.
            ModulePreferredSize = new ModuleSize(400, 300);

            ModuleSetToolTip(TextBoxNetPosition, ClientStation.Strings.TooltipNetPosition);

            // Each notifier forwards a linked module's notification to the given handler;
            // ContractOptionTradeLogicPropertyChanged uses the same notifiers to send this
            // module's changes out.
            _instrumentNotifier = new FrontEnd.ClientStation.Helpers.ModuleLinkingNotificationHelper<InstrumentContract>(HandleInstrumentContractNotification);
            _accountNotifier = new FrontEnd.ClientStation.Helpers.ModuleLinkingNotificationHelper<Account>(SelectAccount);
            _allocationKeyNotifier = new FrontEnd.ClientStation.Helpers.ModuleLinkingNotificationHelper<AllocationKeyInfo>(HandleAllocationKeyNotification);
        }

        #endregion

        #region initialization

        /// <summary>
        /// Built on the trade logic, not the orders logic, so its data follows the trade panel's
        /// instrument.
        /// </summary>
        void InitializeOptionInformationAreaViewModel()
        {
            if (_optionInformationAreaViewModel != null)
            {
                _optionInformationAreaViewModel.PropertyChanged -= OptionInformationAreaViewModelPropertyChanged;
            }

            _optionInformationAreaViewModel = new OptionInformationAreaViewModel(_contractOptionTradeLogic, _moduleProperties);

            _optionInformationAreaViewModel.PropertyChanged += OptionInformationAreaViewModelPropertyChanged;

            optionInformationArea.InitializeViewModel(_optionInformationAreaViewModel);
        }

        /// <summary>
        /// Like the information view model, this one reads from the trade logic, and its visibility
        /// takes part in UpdateTradeLogicSuspended.
        /// </summary>
        void InitializeOptionGreeksAreaViewModel()
        {
            if (_optionGreeksAreaViewModel != null)
            {
                _optionGreeksAreaViewModel.PropertyChanged -= OptionGreeksAreaViewModelPropertyChanged;
            }

            _optionGreeksAreaViewModel = new OptionGreeksAreaViewModel( _contractOptionTradeLogic,
                                                                        _moduleProperties);

            _optionGreeksAreaViewModel.PropertyChanged += OptionGreeksAreaViewModelPropertyChanged;

            optionGreeksArea.InitializeViewModel(_optionGreeksAreaViewModel);
        }

        /// <summary>
        /// The selector view model drives instrument and account choice for both logics, which is
        /// why it receives the whole logic array.
        /// </summary>
        void InitializeOptionSelectorViewModel()
        {
            if (_optionSelectorViewModel != null)
            {
                _optionSelectorViewModel.PropertyChanged -= OptionSelectorViewModelPropertyChanged;
                _optionSelectorViewModel.UserChangedTradeDetails -= ViewModelUserChangedTradeDetails;
                _optionSelectorViewModel.DisplayUserMessage -= OptionSelectorViewModelDisplayUserMessage;
            }

            // The injected option cache is wrapped in TimeOutOptionCache, and all callbacks are
            // marshalled through the server connection's synchronizing object.
            _optionSelectorViewModel =
                new OptionSelectorViewModel(_clientInfo,
                                            new TimeOutOptionCache(ServiceProvider.GetService<IOptionCache>()),
                                            _instrumentLookup,
                                            ServerConnection.SynchronizingObject,
                                            _moduleProperties,
                                            _contractOptionTradeLogics,
                                            null,
                                            new PriceManager.LastTradedPriceProvider(ServiceProvider, ServerConnection.SynchronizingObject));

            _optionSelectorViewModel.PropertyChanged += OptionSelectorViewModelPropertyChanged;
            _optionSelectorViewModel.UserChangedTradeDetails += ViewModelUserChangedTradeDetails;
            _optionSelectorViewModel.DisplayUserMessage += OptionSelectorViewModelDisplayUserMessage;

            // Adjusts the selector height and shifts the other panels before the selector control
            // is bound; needs _clientInfo, which ModuleInitialize sets first.
            ConfigureClientAccountSelectorVisibility();

            optionSelector.InitializeInstrumentSelector(Shell, _tradeMakerAlerter, InstrumentTypes.ContractOption);
            // In ModuleInitialize this runs before ImportParameters, so the account and client ids
            // are those the properties hold before import.
            optionSelector.IntializeViewModel(_optionSelectorViewModel, _moduleProperties.AccountId, _moduleProperties.ClientId);

            // The selector validates against both providers, since its choice affects the trade
            // and orders panels alike.
            optionSelector.InitializeValidation(new[] { validationProvider, validationProviderOrders });
        }

        /// <summary>
        /// Grows or shrinks the selector by the height of its client account selector and moves
        /// every panel below by the same amount. More than one client grows it; at most one
        /// account, at most one client and no shared account shrinks it; any other mix, or a null
        /// list, leaves the layout unchanged. For example with a selector height of 24 and three
        /// clients, each panel moves down 24 and the preferred height grows by 24.
        /// </summary>
        void ConfigureClientAccountSelectorVisibility()
        {
            var clientInfo = _clientInfo;
            if (clientInfo == null)
            {
                return;
            }

            // Clients is checked for null here but Accounts is not, since only the second branch
            // reads Accounts.
            if (clientInfo.Clients != null && clientInfo.Clients.Count > 1)
            {
                var delta = optionSelector.ClientAccountSelector.Height;

                optionSelector.Height += delta;

                optionTradeArea.Top += delta;
                optionOrdersArea.Top += delta;
                optionInformationArea.Top += delta;
                optionGreeksArea.Top += delta;
                cancelButtonPanel.Top += delta;

                ModulePreferredSize = new ModuleSize(Width, Height + delta);
            }
            else if (clientInfo.Accounts != null
                && clientInfo.Clients != null
                && clientInfo.Accounts.Count <= 1
                && clientInfo.Clients.Count <= 1)
            {
                // A shared account keeps the selector visible even with a single account and
                // client.
                if (!clientInfo.Accounts.Any(account => account.IsSharedAccount))
                {
                    //  if there's no reason to show client account selector then decrease panel
                    var delta = optionSelector.ClientAccountSelector.Height;

                    optionSelector.Height -= delta;

                    optionTradeArea.Top -= delta;
                    optionOrdersArea.Top -= delta;
                    optionInformationArea.Top -= delta;
                    optionGreeksArea.Top -= delta;
                    cancelButtonPanel.Top -= delta;

                    ModulePreferredSize = new ModuleSize(Width, Height - delta);
                }
            }
        }

        /// <summary>
        /// Trade panel view model, built on the trade logic and the client information.
        /// </summary>
        void InitializeTradeAreaViewModel()
        {
            if (_optionTradeAreaViewModel != null)
            {
                _optionTradeAreaViewModel.PropertyChanged -= OptionTradeAreaViewModelPropertyChanged;
                _optionTradeAreaViewModel.UserChangedTradeDetails -= ViewModelUserChangedTradeDetails;
                _optionTradeAreaViewModel.InvalidAmountSelected -= ShowUserMessage;
                _optionTradeAreaViewModel.LaunchModuleRequired -= OptionOrdersAreaViewModelLaunchModuleRequired;
            }

            _optionTradeAreaViewModel =
                new OptionTradeAreaViewModel(_moduleProperties,
                                             new ProvideDefaultAmounts(),
                                             _contractOptionTradeLogic,
                                             _clientInfo);

            _optionTradeAreaViewModel.PropertyChanged += OptionTradeAreaViewModelPropertyChanged;
            _optionTradeAreaViewModel.UserChangedTradeDetails += ViewModelUserChangedTradeDetails;
            _optionTradeAreaViewModel.InvalidAmountSelected += ShowUserMessage;
            _optionTradeAreaViewModel.LaunchModuleRequired += OptionOrdersAreaViewModelLaunchModuleRequired;

            // In a dialog the trade panel is hidden and the orders panel expanded; this reads
            // _optionOrdersAreaViewModel, so InitializeOrdersViewModel must have run first, as it
            // does in ModuleInitialize.
            if (IsDialog)
            {
                _optionTradeAreaViewModel.PanelTradeVisible = false;
                _optionOrdersAreaViewModel.PanelOrdersCollapsed = false;
            }

            // ShellShowMessage is passed as a delegate so the area can report to the shell's
            // message bar itself.
            optionTradeArea.IntializeViewModel(_optionTradeAreaViewModel,
                                               Shell,
                                               _contractOptionTradeLogic,
                                               _clientInfo,
                                               ServiceProvider.GetService<IMarginInfo>(),
                                               ShellShowMessage);

            // The trade panel uses validationProvider, while the orders panel uses
            // validationProviderOrders, so each panel's errors are tracked apart.
            optionTradeArea.InitializeValidation(validationProvider);
        }

        /// <summary>
        /// Orders panel view model, built on the orders logic; each of its invalid-input events is
        /// shown through ShowUserMessage.
        /// </summary>
        void InitializeOrdersViewModel()
        {
            if (_optionOrdersAreaViewModel != null)
            {
                _optionOrdersAreaViewModel.PropertyChanged -= OptionOrdersAreaViewModelPropertyChanged;
                _optionOrdersAreaViewModel.InvalidOrderTypeSelected -= ShowUserMessage;
                _optionOrdersAreaViewModel.InvalidDurationTypeSelected -= ShowUserMessage;
                _optionOrdersAreaViewModel.InvalidAmountSelected -= ShowUserMessage;
                _optionOrdersAreaViewModel.InvalidOrderPriceSelected -= ShowUserMessage;
                _optionOrdersAreaViewModel.InvalidTrailingStepPriceSelected -= ShowUserMessage;
                _optionOrdersAreaViewModel.InvalidPriceDistancePriceSelected -= ShowUserMessage;
                _optionOrdersAreaViewModel.InvalidStopLimitPriceSelected -= ShowUserMessage;
                _optionOrdersAreaViewModel.InvalidAllocationKeySelected -= ShowUserMessage;
                _optionOrdersAreaViewModel.UserChangedTradeDetails -= ViewModelUserChangedTradeDetails;
                _optionOrdersAreaViewModel.LaunchModuleRequired -= OptionOrdersAreaViewModelLaunchModuleRequired;
            }

            _optionOrdersAreaViewModel =
                new OptionOrdersAreaViewModel(_moduleProperties,
                                              new ProvideDefaultAmounts(),
                                              _contractOptionOrderTradeLogic,
                                              _clientInfo);

            _optionOrdersAreaViewModel.PropertyChanged += OptionOrdersAreaViewModelPropertyChanged;
            _optionOrdersAreaViewModel.InvalidOrderTypeSelected += ShowUserMessage;
            _optionOrdersAreaViewModel.InvalidDurationTypeSelected += ShowUserMessage;
            _optionOrdersAreaViewModel.InvalidAmountSelected += ShowUserMessage;
            _optionOrdersAreaViewModel.InvalidOrderPriceSelected += ShowUserMessage;
            _optionOrdersAreaViewModel.InvalidTrailingStepPriceSelected += ShowUserMessage;
            _optionOrdersAreaViewModel.InvalidPriceDistancePriceSelected += ShowUserMessage;
            _optionOrdersAreaViewModel.InvalidStopLimitPriceSelected += ShowUserMessage;
            _optionOrdersAreaViewModel.InvalidAllocationKeySelected += ShowUserMessage;
            _optionOrdersAreaViewModel.UserChangedTradeDetails += ViewModelUserChangedTradeDetails;
            _optionOrdersAreaViewModel.LaunchModuleRequired += OptionOrdersAreaViewModelLaunchModuleRequired;

            optionOrdersArea.InitializeViewModels(_optionOrdersAreaViewModel,
                                                  Shell,
                                                  _contractOptionOrderTradeLogic,
                                                  _clientInfo,
                                                  ServiceProvider.GetService<IMarginInfo>(),
                                                  ShellShowMessage);

            optionOrdersArea.InitializeValidation(validationProviderOrders);
        }

        /// <summary>
        /// Handles launch requests from both the trade and orders view models, placing the new
        /// module relative to this one.
        /// </summary>
        void OptionOrdersAreaViewModelLaunchModuleRequired(object sender, LaunchModuleRequiredEventArgs e)
        {
            Shell.LaunchModule(e.ModuleName,
                               e.ModuleParameters,
                               e.LaunchState,
                               ModuleStatistics,
                               FrontEnd.ClientStation.Helpers.ModuleLaunchHelper.LocationOf(this));
        }

        /// <summary>
        /// Configures a logic inside BeginChanges/EndChanges, with EndChanges in finally so it runs
        /// even if a setter throws. Handlers are added, not replaced, so it must run once per
        /// logic; ModuleInitialize calls it once for each.
        /// </summary>
        void SetUpTradeLogic(ContractOptionsTradeLogic tradeLogic, TradeMode tradeMode)
        {
            try
            {
                tradeLogic.BeginChanges();

                tradeLogic.TradeMode = tradeMode;
                tradeLogic.EnableNoAccountSelection = true;
                tradeLogic.UserMessage += ShowUserMessage;
                tradeLogic.TradeStateUpdated += TradeLogicTradeStateUpdated;
                tradeLogic.ApproveOrderTrade += TradeLogicApproveOrderTrade;
                tradeLogic.ShowPreTradeDisclaimer += TradeLogic_ShowPreTradeDisclaimer;
                tradeLogic.TradeObject.OrderPlaced += TradeObjectOrderPlaced;
                tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
                tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                // Both logics clear their allocation key after a trade.
                tradeLogic.ResetAllocationKeyAfterTrade = true;
                tradeLogic.EnableTradeFeed = true;
            }
            finally
            {
                tradeLogic.EndChanges();
            }
        }

        /// <summary>
        /// In dialog mode a placed order from either logic closes the module.
        /// </summary>
        void TradeObjectOrderPlaced(object sender, OrderPlacedEventArgs e)
        {
            if (IsDialog)
            {
                ShellKillMe();
            }
        }

        /// <summary>
        /// Raised by both logics; the module is disabled while TradeLogicHelper reports that
        /// trade-logic properties may not change.
        /// </summary>
        void TradeLogicTradeStateUpdated(object sender, EventArgs e)
        {
            UpdateCursor();
            UpdateAllocationPreviewMenu();

            Enabled = IsTradeLogicPropertyChangeAllowed;
        }

        void TradeLogicApproveOrderTrade(object sender, ApproveOrderTradeEventArgs e)
        {
            TradeUIHelper.ShowOrderApprovalDialog(this, e);
        }

        void TradeLogic_ShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
        {
            TradeUIHelper.ShowPreTradeDisclaimers(Shell, e);
        }

        /// <summary>
        /// Subscribed only on the trade logic, so linked modules see the trade panel's state, never
        /// the orders logic's.
        /// </summary>
        void ContractOptionTradeLogicPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Instrument":
                {
                    // Nothing is broadcast before initialization or while the option cache is
                    // loading, and the notifier is left as it is in that case.
                    if (!IsInitialized || _optionSelectorViewModel.WaitingForOptionCache || _instrumentNotifier == null)
                    {
                        return;
                    }

                    _instrumentNotifier.Notify(_contractOptionTradeLogic.GetInstrumentContract(), ClientStationEvent.Instrument, Host, this);
                    // Re-enables the notifier that HandleInstrumentContractNotification disables
                    // before selecting.
                    _instrumentNotifier.IsEnabled = true;
                    break;
                }

                case "AccountObject":
                {
                    // Account and allocation key are not sent out while their notifier reports
                    // IsActive.
                    if (IsInitialized && _accountNotifier != null && !_accountNotifier.IsActive)
                    {
                        _accountNotifier.Notify(_contractOptionTradeLogic.AccountObject, ClientStationEvent.AccountSet, Host, this);
                    }
                    break;
                }

                case "AllocationKey":
                {
                    if (IsInitialized && _allocationKeyNotifier != null && !_allocationKeyNotifier.IsActive)
                    {
                        _allocationKeyNotifier.Notify(_contractOptionTradeLogic.AllocationKey, ClientStationEvent.AllocationKeyChanged, Host, this);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Chooses a cursor by priority: a pending trade on either logic gives the wait cursor,
        /// otherwise a pending quote on the trade logic gives AppStarting. The last branch restores
        /// the default only when one of those two is set, so a cursor set elsewhere is left alone.
        /// </summary>
        void UpdateCursor()
        {
            if (_contractOptionTradeLogic.IsTradePending || _contractOptionOrderTradeLogic.IsTradePending)
            {
                Cursor = Cursors.WaitCursor;
            }
            else if (_contractOptionTradeLogic.IsQuotePending)
            {
                Cursor = Cursors.AppStarting;
            }
            else if (Cursor == Cursors.WaitCursor || Cursor == Cursors.AppStarting)
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Refreshes the allocation preview menus of both panels after either logic's trade state
        /// changes.
        /// </summary>
        void UpdateAllocationPreviewMenu()
        {
            optionTradeArea.UpdateAllocationPreviewMenu();
            optionOrdersArea.UpdateAllocationPreviewMenu();
        }

        #endregion

        #region module handlers

        /// <summary>
        /// Two trade logics: one for the trade panel (which also feeds the information and greeks
        /// panels), one for the orders panel. The view models are made before the parameters are
        /// imported, because the import ends by raising PropertiesInitialized, which they apply.
        /// </summary>
        protected override void ModuleInitialize()
        {
            // Read first because the selector, trade and orders view models all take the client
            // information.
            _clientInfo = ServiceProvider.GetService<IClientInformation>();

            _contractOptionTradeLogic = new ContractOptionsTradeLogic(ServiceProvider, this);
            _contractOptionOrderTradeLogic = new ContractOptionsTradeLogic(ServiceProvider, this);
            // Kept in the order trade logic, then orders logic.
            _contractOptionTradeLogics = new[] { _contractOptionTradeLogic, _contractOptionOrderTradeLogic };
            SetUpTradeLogic(_contractOptionTradeLogic, TradeMode.Advanced);
            SetUpTradeLogic(_contractOptionOrderTradeLogic, TradeMode.Orders);
            // Hooked after SetUpTradeLogic so the setup changes themselves are not broadcast as
            // linking events.
            _contractOptionTradeLogic.PropertyChanged += ContractOptionTradeLogicPropertyChanged;

            InitializeOptionSelectorViewModel();
            InitializeOptionInformationAreaViewModel();
            InitializeOptionGreeksAreaViewModel();
            // Orders before trade: InitializeTradeAreaViewModel writes to the orders view model in
            // dialog mode.
            InitializeOrdersViewModel();
            InitializeTradeAreaViewModel();
            SetDialogMode(IsDialog);

            // Applies the module parameters to the properties the view models already observe.
            _moduleProperties.ImportParameters(Parameters);
            // Suspends the trade logic if, after import, no trade, information or greeks panel is
            // showing.
            UpdateTradeLogicSuspended();
            UpdateModulePreferredSize();
        }

        /// <summary>
        /// Reuse is refused while either logic has a trade pending, or when the new instrument type
        /// shares no bit with the selected account's legal instrument types. Notifications are off
        /// during reset and import and switched back on afterwards.
        /// </summary>
        protected override bool DoModuleInitializeForReuse(ModuleParameters parameters)
        {
            if ((_contractOptionTradeLogic != null && _contractOptionTradeLogic.IsTradePending) ||
                (_contractOptionOrderTradeLogic != null && _contractOptionOrderTradeLogic.IsTradePending))
            {
                return false;
            }

            // Bitwise test on the instrument-type flags: a result of zero means no requested type
            // is legal for the account.
            if ((parameters.InstrumentType & _optionSelectorViewModel.Account.LegalInstrumentTypes) == 0)
            {
                return false;
            }

            _moduleProperties.EnableNotify = false;

            Parameters = parameters.Clone();

            _moduleProperties.ResetParameters();
            _moduleProperties.ImportParameters(Parameters);

            _moduleProperties.EnableNotify = true;

            return true;
        }

        /// <summary>
        /// Maps a message type to the value passed to ShellShowMessage; any other type passes -1.
        /// The Error value is the same one the catch blocks below pass.
        /// </summary>
        void ShowUserMessage(object sender, MessageEventArgs e)
        {
            int messageIcon = -1;
            switch (e.MessageType)
            {
                case MessageType.Info:
                    messageIcon = 306;
                    break;

                case MessageType.Warning:
                    messageIcon = 305;
                    break;

                case MessageType.Error:
                    messageIcon = 304;
                    break;
            }
            ShellShowMessage(e.Text, messageIcon);
        }

        /// <summary>
        /// Ignores null contracts; otherwise resolves the contract to instrument data and tries to
        /// select it.
        /// </summary>
        void HandleInstrumentContractNotification(InstrumentContract instrumentContract)
        {
            if (instrumentContract == null)
            {
                return;
            }

            var instrument = Shell.Instruments.DissolveInstrument(instrumentContract.Instrument);

            // Disabled while selecting; if selection succeeds, the notifier is turned back on
            // later by the Instrument property handler or by the Waiting handler, and only a
            // failed selection re-enables it here.
            _instrumentNotifier.IsEnabled = false;

            if (!SelectInstrument(instrument))
            {
                _instrumentNotifier.IsEnabled = true;
            }
        }

        /// <summary>
        /// A null key is ignored rather than clearing the current key.
        /// </summary>
        void HandleAllocationKeyNotification(AllocationKeyInfo allocationKey)
        {
            if (allocationKey == null)
            {
                return;
            }
            SelectAllocationKey(allocationKey);
        }

        /// <summary>
        /// Applies an account from a linked module to both logics. It does nothing before
        /// ModuleInitialize or for null or Account.None, and an account the selector will not
        /// accept becomes null.
        /// </summary>
        void SelectAccount(Account account)
        {
            if (_contractOptionTradeLogic == null
                || _contractOptionOrderTradeLogic == null
                || account == null || account == Account.None)
            {
                return;
            }

            if (!optionSelector.ClientAccountSelector.AccountSelector.WillAcceptAccount(account.AccountId))
            {
                account = null; // like it doesn't work at all
            }

            try
            {
                // Both logics are held in BeginChanges so the two account assignments are applied
                // together; EndChanges runs in finally even after an ArgumentException.
                _contractOptionTradeLogic.BeginChanges();
                _contractOptionOrderTradeLogic.BeginChanges();

                _optionSelectorViewModel.Account = account; // kind of centralized setting
                // The orders logic gets the account id directly, while the trade logic receives it
                // through the selector view model.
                _contractOptionOrderTradeLogic.Account = account != null ? account.AccountId : (string)null;
            }
            catch (ArgumentException ex)
            {
                ShellShowMessage(ex.Message, 304);
            }
            finally
            {
                _contractOptionTradeLogic.EndChanges();
                _contractOptionOrderTradeLogic.EndChanges();
            }
        }

        /// <summary>
        /// Sets the same key on both panel view models; returns early before ModuleInitialize and
        /// shows an ArgumentException as an error message.
        /// </summary>
        void SelectAllocationKey(AllocationKeyInfo allocationKey)
        {
            if (_contractOptionTradeLogic == null)
            {
                return;
            }

            try
            {
                _optionTradeAreaViewModel.AllocationKey = allocationKey;
                _optionOrdersAreaViewModel.AllocationKey = allocationKey;
            }
            catch (ArgumentException ex)
            {
                ShellShowMessage(ex.Message, 304);
            }
        }

        /// <summary>
        /// Returns true only when the selector was asked to select something different from its
        /// current option root. An unsupported type is first mapped to a supported instrument, and
        /// an invalid or untradable one becomes null, so null can be selected to clear the
        /// selection.
        /// </summary>
        bool SelectInstrument(InstrumentData instrument)
        {
            try
            {
                _contractOptionTradeLogic.BeginChanges();
                _contractOptionOrderTradeLogic.BeginChanges();

                if (instrument != null)
                {
                    if (!_contractOptionTradeLogic.IsSupportedInstrumentType(instrument.Type))
                    {
                        instrument = Shell.Instruments.GetInstrument(instrument, _contractOptionTradeLogic.SupportedInstrumentTypes, InstrumentOptions.Zero);
                    }

                    instrument = (instrument.IsValid && instrument.IsTradable) ? instrument : null;
                }

                // Selecting the current root again returns false, which makes the caller re-enable
                // the instrument notifier.
                if (instrument == _optionSelectorViewModel.OptionRootInstrument)
                {
                    return false;
                }

                _optionSelectorViewModel.SelectInstrument(instrument);

                // The return inside try still runs the finally block, so both logics always leave
                // BeginChanges.
                return true;
            }
            catch (ArgumentException ex)
            {
                // Puts the selector's display back to the instrument the trade logic still holds
                // before showing the error.
                optionSelector.InstrumentSelector.SetSelectedInstrumentData(_contractOptionTradeLogic.Instrument);

                ShellShowMessage(ex.Message, 304);

                return false;
            }
            finally
            {
                _contractOptionTradeLogic.EndChanges();
                _contractOptionOrderTradeLogic.EndChanges();
            }
        }

        #endregion

        #region change notification handlers

        /// <summary>
        /// View model events may arrive off the UI thread; BeginInvoke queues this handler on the
        /// UI thread and returns at once, so the work happens later.
        /// </summary>
        void OptionSelectorViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new PropertyChangedEventHandler(OptionSelectorViewModelPropertyChanged), new Object[] { sender, e });
                return;
            }

            switch (e.PropertyName)
            {
                case "SpecificOption":
                {
                    // A new option changes the window caption and may reset the amounts to the
                    // instrument's default.
                    ShellSetCaption(_optionSelectorViewModel.WindowCaption(ModuleItem.DisplayName));
                    UpdateAmountFromDefault();
                    break;
                }

                case "Waiting":
                {
                    // Both panels' controls are disabled while the selector waits.
                    optionOrdersArea.EnableControls(!_optionSelectorViewModel.Waiting);
                    optionTradeArea.EnableControls(!_optionSelectorViewModel.Waiting);
                    // Linked instrument notifications are accepted again only once the option
                    // cache is no longer loading.
                    _instrumentNotifier.IsEnabled = !_optionSelectorViewModel.WaitingForOptionCache;
                    break;
                }

                case "PanelAccountCollapsed":
                {
                    UpdateModulePreferredSize();
                    break;
                }
            }
        }

        void OptionOrdersAreaSizeChanged(object sender, EventArgs e)
        {
            UpdateModulePreferredSize();
        }

        /// <summary>
        /// The orders logic runs only while the orders panel is both visible and expanded.
        /// </summary>
        void OptionOrdersAreaViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PanelOrdersCollapsed" || e.PropertyName == "PanelOrdersVisible")
            {
                var panelOrdersVisible = _optionOrdersAreaViewModel.PanelOrdersVisible && !_optionOrdersAreaViewModel.PanelOrdersCollapsed;
                if (panelOrdersVisible)
                {
                    _contractOptionOrderTradeLogic.Resume();
                }
                else
                {
                    _contractOptionOrderTradeLogic.Suspend();
                }

                // Only a visibility change resizes here; a collapse that changes the area's size
                // reaches UpdateModulePreferredSize through OptionOrdersAreaSizeChanged.
                if (e.PropertyName == "PanelOrdersVisible")
                {
                    UpdateModulePreferredSize();
                }
            }
        }

        void OptionTradeAreaSizeChanged(object sender, EventArgs e)
        {
            UpdateModulePreferredSize();
        }

        /// <summary>
        /// Hiding or showing the trade panel can change whether the trade logic is needed, and
        /// changes the module height.
        /// </summary>
        void OptionTradeAreaViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PanelTradeVisible")
            {
                UpdateTradeLogicSuspended();
                UpdateModulePreferredSize();
            }
        }

        void OptionInformationAreaViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PanelInformationVisible" || e.PropertyName == "PanelInformationCollapsed")
            {
                UpdateTradeLogicSuspended();
                UpdateModulePreferredSize();
            }
        }

        void OptionGreeksAreaViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PanelGreeksVisible" || e.PropertyName == "PanelGreeksCollapsed")
            {
                UpdateTradeLogicSuspended();
                UpdateModulePreferredSize();
            }
        }

        /// <summary>
        /// The trade logic is needed while the trade panel is visible, or the information or greeks
        /// panel is visible and expanded. A suspended logic resumes when any of these holds; a
        /// running one is suspended when none does. For example trade hidden, information visible
        /// but collapsed and greeks hidden suspends it. Collapsing the trade panel is not part of
        /// this test.
        /// </summary>
        void UpdateTradeLogicSuspended()
        {
            if (_contractOptionTradeLogic.IsSuspended)
            {
                if ((_optionTradeAreaViewModel != null && _optionTradeAreaViewModel.PanelTradeVisible) ||
                    (_optionInformationAreaViewModel != null &&
                     _optionInformationAreaViewModel.PanelInformationVisible &&
                     !_optionInformationAreaViewModel.PanelInformationCollapsed) ||
                    (_optionGreeksAreaViewModel != null && _optionGreeksAreaViewModel.PanelGreeksVisible &&
                     !_optionGreeksAreaViewModel.PanelGreeksCollapsed))
                {
                    _contractOptionTradeLogic.Resume();
                }
            }
            else
            {
                // Suspending requires the trade, information and greeks view models to exist;
                // resuming needs any one of them.
                if (_optionTradeAreaViewModel != null && !_optionTradeAreaViewModel.PanelTradeVisible && _optionInformationAreaViewModel != null)
                {
                    if (!_optionInformationAreaViewModel.PanelInformationVisible ||
                        _optionInformationAreaViewModel.PanelInformationCollapsed)
                    {
                        if (_optionGreeksAreaViewModel != null)
                        {
                            if (!_optionGreeksAreaViewModel.PanelGreeksVisible ||
                                _optionGreeksAreaViewModel.PanelGreeksCollapsed)
                            {
                                _contractOptionTradeLogic.Suspend();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any user edit in a panel hides the message currently shown by the shell.
        /// </summary>
        void ViewModelUserChangedTradeDetails(object sender, EventArgs e)
        {
            ShellHideMessage(false);
        }

        void OptionSelectorViewModelDisplayUserMessage(object sender, UserMessageEventArgs e)
        {
            // NoMessage is a sentinel meaning the selector has nothing to say, so the current
            // message is cleared.
            if (e == UserMessageEventArgs.NoMessage)
            {
                ShellHideMessage(false);
                return;
            }

            ShellShowMessage(e.Message, (int)e.Icon);
        }
        #endregion

        #region module plugin overrides

        /// <summary>
        /// Provides the properties object that the constructor casts Properties to.
        /// </summary>
        protected override ModulePropertiesBase ModuleCreateProperties()
        {
            return new ContractOptionsTradeModuleProperties(this);
        }

        /// <summary>
        /// All persisted state goes through the module properties; workspaceClosing is not used.
        /// </summary>
        public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
        {
            _moduleProperties.ExportModuleState(data);
        }

        public override void ModuleInitializeState(IPersistedDataGetter data)
        {
            _moduleProperties.ImportModuleState(data);
        }

        /// <summary>
        /// Null checks cover calls before ModuleInitialize has created the logics.
        /// </summary>
        protected override void ModuleSuspend()
        {
            if (_contractOptionTradeLogic != null)
            {
                _contractOptionTradeLogic.Suspend();
            }

            if (_contractOptionOrderTradeLogic != null)
            {
                _contractOptionOrderTradeLogic.Suspend();
            }
        }

        /// <summary>
        /// Resumes both logics without checking panel visibility.
        /// </summary>
        protected override void ModuleResume()
        {
            if (_contractOptionTradeLogic != null)
            {
                _contractOptionTradeLogic.Resume();
            }

            if (_contractOptionOrderTradeLogic != null)
            {
                _contractOptionOrderTradeLogic.Resume();
            }
        }

        /// <summary>
        /// Dispatches shell notifications to the logics, the view models or the linking notifiers;
        /// an unknown event type does nothing.
        /// </summary>
        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            switch (e.EventType)
            {
                case ClientStationEvent.Connection:
                    Enabled = IsTradeLogicPropertyChangeAllowed;
                    break;

                case ClientStationEvent.WorkspaceLoaded:
                    Enabled = IsTradeLogicPropertyChangeAllowed;
                    break;

                // Both logics follow the shell's trading-enabled flag.
                case ClientStationEvent.GotTrading:
                    if (_contractOptionTradeLogic != null)
                    {
                        _contractOptionTradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
                    }
                    if (_contractOptionOrderTradeLogic != null)
                    {
                        _contractOptionOrderTradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
                    }
                    break;

                case ClientStationEvent.TradingSafetySettingChanged:
                    if (_contractOptionTradeLogic != null)
                    {
                        _contractOptionTradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                    }
                    if (_contractOptionOrderTradeLogic != null)
                    {
                        _contractOptionOrderTradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                    }
                    break;

                case ClientStationEvent.OptionsSettingChanged:
                    // Only this one option setting is handled, and only the trade logic is told.
                    if (e.Data.ToString() == "UseSecondAlternativePriceColors")
                    {
                        _contractOptionTradeLogic.PriceColorSettingsChanged();
                    }
                    break;

                // Refreshes the selector's most-recently-used option list.
                case ClientStationEvent.MostRecentContractOptionUpdated:
                    _optionSelectorViewModel.MruInstUpdated();
                    break;

                case ClientStationEvent.Instrument:
                    if (_instrumentNotifier != null)
                    {
                        _instrumentNotifier.HandleNotification(e.Data as InstrumentContract);
                    }

                    break;

                case ClientStationEvent.PreTradeDisclaimerRuleChanged:
                {
                    // Without a current instrument nothing is refreshed.
                    if (_contractOptionTradeLogic == null || _contractOptionTradeLogic.Instrument == null)
                    {
                        return;
                    }

                    var rule = e.Data as PreTradeDisclaimerRule;
                    // A rule whose compatible types share no bit with the current instrument type
                    // is skipped; a null rule, or data that is not a rule, refreshes both logics.
                    if (rule != null && (rule.CompatibleInstruments & _contractOptionTradeLogic.Instrument.Type) == 0)
                    {
                        return;
                    }

                    _contractOptionTradeLogic.PreTradedeDisclaimersChanged();
                    _contractOptionOrderTradeLogic.PreTradedeDisclaimersChanged();
                }
                break;

                // Reloads allocation data held by the client information service.
                case ClientStationEvent.RefreshModules:
                    if (_clientInfo != null)
                    {
                        _clientInfo.RefreshAllocationData();
                    }
                    break;

                case ClientStationEvent.PositionWindowParams:
                    if (_contractOptionTradeLogic != null)
                    {
                        _contractOptionTradeLogic.DynamicTradePropertyChanged();
                    }

                    if (_contractOptionOrderTradeLogic != null)
                    {
                        _contractOptionOrderTradeLogic.DynamicTradePropertyChanged();
                    }
                    break;

                case ClientStationEvent.AccountSet:
                    if (_accountNotifier != null)
                    {
                        _accountNotifier.HandleNotification(e.Data as Account);
                    }
                    break;

                case ClientStationEvent.AllocationKeyChanged:
                    if (_allocationKeyNotifier != null)
                    {
                        _allocationKeyNotifier.HandleNotification(e.Data as AllocationKeyInfo);
                    }
                    break;

                case ClientStationEvent.WorkspaceLoadComplete:
                    // The instrument selector's linking group is taken from the shell once the
                    // workspace has finished loading.
                    optionSelector.InstrumentSelector.ModuleLinkingGroup = Shell.ModuleLinkingGroups.GetGroup(this);
                    break;
            }
        }

        /// <summary>
        /// Re-reads localized data in the selector, trade and orders areas.
        /// </summary>
        protected override void ModuleOnLocaleChanged(object sender, LocaleChangedEventArgs e)
        {
            optionSelector.RefreshData();
            optionTradeArea.RefreshData();
            optionOrdersArea.RefreshData();
        }

        /// <summary>
        /// Asks TradeLogicHelper about both logics together.
        /// </summary>
        bool IsTradeLogicPropertyChangeAllowed
        {
            get { return TradeLogicHelper.IsTradeLogicPropertyChangeAllowed(_contractOptionTradeLogics); }
        }

        /// <summary>
        /// False while ModuleItem is null; otherwise tests the IsDialog bit of its attributes.
        /// </summary>
        bool IsDialog
        {
            get { return ModuleItem != null && ((ModuleItem.ObjectAttributes & ObjectAttributes.IsDialog) != 0); }
        }

        /// <summary>
        /// Builds the context menu from the trade logic's instrument; instrument-dependent items
        /// are disabled or left out when there is none. The panel toggles keep trade or orders
        /// showing: the trade item is enabled only if the trade panel is hidden or orders is
        /// visible, so with trade visible and orders hidden the trade item is disabled and orders
        /// stays enabled. Information and greeks can always be shown but only hidden while trade or
        /// orders is visible.
        /// </summary>
        protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
        {
            var instrumentForMenu = _contractOptionTradeLogic.Instrument;

            var settingsSubMenu = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSettingsSubMenu);

            var selectInstrumentMenuItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSelectInstrument, null, ContextMenuSelectInstrument_OnClick);
            var addToFavoritesMenuItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuAddToFavorites, null, ContextMenuAddToFavorites_OnClick);
            var copyMenuItem = ContextMenuHelper.MakeModuleMenuCopyItem(ContextMenuEditCopy_OnClick);
            var pasteMenuItem = ContextMenuHelper.MakeModuleMenuPasteItem(ContextMenuEditPaste_OnClick);

            var showTradePanelMenuItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowTradePanel, null, ContextMenuTradePanel_OnClick)
            {
                Checked = optionTradeArea.Visible,
                Enabled = !optionTradeArea.Visible || optionOrdersArea.Visible
            };

            var showOrdersPanelMenuItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowOrdersPanel, null, ContextMenuOrdersPanel_OnClick)
            {
                Checked = optionOrdersArea.Visible,
                Enabled = !optionOrdersArea.Visible || optionTradeArea.Visible
            };

            var showInformationPanelMenuItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowInformationPanel, null, ContextMenuInformationPanel_OnClick)
            {
                Checked = optionInformationArea.Visible,
                Enabled = !optionInformationArea.Visible || optionTradeArea.Visible || optionOrdersArea.Visible
            };

            var showGreeksPanelMenuItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowGreeksPanel, null, ContextMenuGreeksPanel_OnClick)
            {
                Checked = optionGreeksArea.Visible,
                Enabled = !optionGreeksArea.Visible || optionTradeArea.Visible || optionOrdersArea.Visible
            };

            settingsSubMenu.DropDown.ImageList = menu.ImageList; // preserve reference to Menu ImageList, so "AppearOnMenu" elements will have icons where present
            if (instrumentForMenu != null)
            {
                // Labelled with the option root's symbol when the instrument has one, matching the
                // root passed to EditAmountsForm.
                var editAmountsMenuItem = new ToolStripMenuItem_WithClickCleanup(string.Format(ClientStation.Strings.AmountEditAmount1, Shell.Instruments.GetOptionRootOrInstrument(instrumentForMenu).Symbol), null, ContextMenuEditAmounts_OnClick);

                settingsSubMenu.DropDownItems.AddRange(new ToolStripItem[] { editAmountsMenuItem, new ToolStripSeparator() });
            }
            // The trade panel toggle is left out in a dialog, where that panel stays hidden.
            if (!IsDialog)
            {
                settingsSubMenu.DropDownItems.Add(showTradePanelMenuItem);
            }
            settingsSubMenu.DropDownItems.Add(showOrdersPanelMenuItem);
            settingsSubMenu.DropDownItems.Add(showInformationPanelMenuItem);
            settingsSubMenu.DropDownItems.Add(showGreeksPanelMenuItem);

            var hasInstrumentsInClipboard = ClipboardHasInstruments();

            addToFavoritesMenuItem.Enabled = (instrumentForMenu != null);
            copyMenuItem.Enabled = (instrumentForMenu != null);
            pasteMenuItem.Enabled = hasInstrumentsInClipboard;

            menu.Items.AddRange(new ToolStripItem[] { selectInstrumentMenuItem, addToFavoritesMenuItem });

            if (instrumentForMenu != null)
            {
                // Adds the launchable-modules section for the current instrument.
                ContextMenuHelper.AddModulesMenuSection(menu.Items, menu.ImageList, new[] { _contractOptionTradeLogic.Instrument }, ContextMenuModule_OnClick, ModuleItem, mi => ModulePlacementInMenu.ToConfiguredPlacementPlus, false);
            }
            menu.Items.AddRange(new ToolStripItem[] { new ToolStripSeparator(), copyMenuItem, pasteMenuItem, new ToolStripSeparator(), settingsSubMenu});
        }

        /// <summary>
        /// Launches the chosen module with the trade logic's instrument, allocation key, account
        /// and amount, placed relative to this module.
        /// </summary>
        void ContextMenuModule_OnClick(object sender, EventArgs e)
        {
            UIHelper.LaunchModule(sender as ToolStripMenuItem,
                              _contractOptionTradeLogic.Instrument,
                              _contractOptionTradeLogic.AllocationKey,
                              _contractOptionTradeLogic.Account,
                              _contractOptionTradeLogic.Amount,
                              ModuleStatistics,
                              FrontEnd.ClientStation.Helpers.ModuleLaunchHelper.LocationOf(this),
                              _moduleProperties.ClientId);
        }

        /// <summary>
        /// Toggles the orders panel against its current visibility.
        /// </summary>
        void ContextMenuOrdersPanel_OnClick(object sender, EventArgs e)
        {
            optionOrdersArea.ShowPanel(!optionOrdersArea.Visible);
        }

        void ContextMenuTradePanel_OnClick(object sender, EventArgs e)
        {
            optionTradeArea.ShowPanel(!optionTradeArea.Visible);
        }

        void ContextMenuInformationPanel_OnClick(object sender, EventArgs e)
        {
            optionInformationArea.ShowPanel(!optionInformationArea.Visible);
        }

        void ContextMenuGreeksPanel_OnClick(object sender, EventArgs e)
        {
            optionGreeksArea.ShowPanel(!optionGreeksArea.Visible);
        }

        /// <summary>
        /// Selects the first filtered instrument on the clipboard after resetting the option
        /// parameters; an empty list does nothing. This goes straight to the selector view model,
        /// without the type mapping, tradable check and BeginChanges bracket of SelectInstrument.
        /// </summary>
        void ContextMenuEditPaste_OnClick(object sender, EventArgs e)
        {
            var instrumentList = ContractOptionsUtils.GetFilteredDropOrPasteList(
                                _instrumentLookup,
                                System.Windows.Forms.Clipboard.GetDataObject());

            if (instrumentList.Count > 0)
            {
                _moduleProperties.ResetOptionParams();
                _optionSelectorViewModel.SelectInstrument(instrumentList[0]);
            }
        }

        /// <summary>
        /// Places the current instrument's persisted data on the clipboard; does nothing without an
        /// instrument.
        /// </summary>
        void ContextMenuEditCopy_OnClick(object sender, EventArgs e)
        {
            if (_contractOptionTradeLogic.Instrument != null)
            {
                var assist = new DragAssist();
                assist.Add(_contractOptionTradeLogic.Instrument.GetPersistData());
                assist.DoClipboard();
            }
        }

        /// <summary>
        /// Adds the trade logic's instrument to the favorites; the menu item is disabled when there
        /// is none.
        /// </summary>
        void ContextMenuAddToFavorites_OnClick(object sender, EventArgs e)
        {
            if (_contractOptionTradeLogic.Instrument != null)
            {
                Shell.Instruments.AddInstrumentToFavorite(_contractOptionTradeLogic.Instrument);
            }
        }

        void ContextMenuEditAmounts_OnClick(object sender, EventArgs e)
        {
            // The menu item exists only while an instrument is selected; the amounts are kept per option root.
            using (var form = new Controls.EditAmountsForm(Shell.Instruments.GetOptionRootOrInstrument(_contractOptionTradeLogic.Instrument), _contractOptionTradeLogic.TradeSubType, _contractOptionTradeLogic.IsSupportedOrderType))
            {
                // Shown modally; the using block disposes the form after it closes.
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the instrument selector.
        /// </summary>
        void ContextMenuSelectInstrument_OnClick(object sender, EventArgs e)
        {
            optionSelector.ShowSelector();
        }

        /// <summary>
        /// Offers a copy drop only when the dragged data yields at least one instrument; a null
        /// list is treated like an empty one.
        /// </summary>
        void ContractOptionsAdvancedTradeDragEnter(object sender, DragEventArgs e)
        {
            var instrumentsInClipboard = ContractOptionsUtils.GetFilteredDropOrPasteList(
                                _instrumentLookup,
                                e.Data);

            e.Effect = (instrumentsInClipboard != null && instrumentsInClipboard.Count > 0) ? 
                            DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// Same selection as a paste: options reset, then the first instrument only.
        /// </summary>
        void ContractOptionsAdvancedTradeDragDrop(object sender, DragEventArgs e)
        {
            var instrumentList = ContractOptionsUtils.GetFilteredDropOrPasteList(
                    _instrumentLookup,
                    e.Data);

            if (instrumentList.Count > 0)
            {
                _moduleProperties.ResetOptionParams();
                _optionSelectorViewModel.SelectInstrument(instrumentList[0]);
            }
        }

        /// <summary>
        /// Used by the context menu to enable paste; null and empty lists both give false.
        /// </summary>
        private bool ClipboardHasInstruments()
        {
            var instrumentsInClipboard = ContractOptionsUtils.GetFilteredDropOrPasteList(
                   _instrumentLookup,
                   System.Windows.Forms.Clipboard.GetDataObject());

            return (instrumentsInClipboard != null && instrumentsInClipboard.Count > 0);
        }
        #endregion

        #region module overrides

        /// <summary>
        /// Module-linking version reported to the shell.
        /// </summary>
        public override int SupportedModuleLinkingVersion
        {
            get { return 1; }
        }

        /// <summary>
        /// Current linking state comes entirely from the trade logic: account, instrument contract
        /// and allocation key, in that order.
        /// </summary>
        public override IEnumerable<NotifyEventArgs> ModuleLinkingCurrentState
        {
            get
            {
                return new[]
                           {
                               new NotifyEventArgs(ClientStationEvent.AccountSet, _contractOptionTradeLogic.AccountObject),
                               new NotifyEventArgs(ClientStationEvent.Instrument, _contractOptionTradeLogic.GetInstrumentContract()),
                               new NotifyEventArgs(ClientStationEvent.AllocationKeyChanged, _contractOptionTradeLogic.AllocationKey)
                           };
            }
        }

        /// <summary>
        /// Focuses the instrument selector; the as-cast yields null if it is not a Control.
        /// </summary>
        protected override Control GetControlToFocusOnCreation()
        {
            return optionSelector.InstrumentSelector as Control;
        }

        /// <summary>
        /// Preferred size is the widest minimum width among the counted panels by the summed height
        /// of the visible ones.
        /// </summary>
        void UpdateModulePreferredSize()
        {
            var panelWidth = CalculatePanelWidth();

            var panelHeight = CalculateTotalPanelHeight();

            ModulePreferredSize = new ModuleSize(panelWidth, panelHeight);
        }

        /// <summary>
        /// Width is the largest of the selector's minimum width and, when shown, the orders and
        /// trade minimum widths. For example a selector at 300, an expanded orders area at 350 and
        /// a trade area at 320 give 350; a collapsed orders area is ignored.
        /// </summary>
        int CalculatePanelWidth()
        {
            var width = 0;

            if (optionSelector.MinimumWidth > width)
            {
                width = optionSelector.MinimumWidth;
            }

            if (_optionOrdersAreaViewModel != null && _optionOrdersAreaViewModel.PanelOrdersVisible && !_optionOrdersAreaViewModel.PanelOrdersCollapsed)
            {
                if (optionOrdersArea.MinimumWidth > width)
                {
                    width = optionOrdersArea.MinimumWidth;
                }
            }

            if (_optionTradeAreaViewModel != null && _optionTradeAreaViewModel.PanelTradeVisible)
            {
                if (optionTradeArea.MinimumWidth > width)
                {
                    width = optionTradeArea.MinimumWidth;
                }
            }

            return width;
        }

        /// <summary>
        /// In a dialog the cancel button is shown, reachable by Tab and, when a parent form exists,
        /// set as its CancelButton so Escape clicks it.
        /// </summary>
        void SetDialogMode(bool dialog)
        {
            if (dialog)
            {
                cancelButtonPanel.Visible = true;
                btnCancel.TabStop = true;
                if (ParentForm != null)
                {
                    ParentForm.CancelButton = btnCancel;
                }
            }
            else
            {
                // Outside a dialog the button is hidden and removed from the tab order.
                btnCancel.TabStop = false;
                cancelButtonPanel.Visible = false;
            }
        }

        /// <summary>
        /// Closes the module, used both for the Cancel button and Escape in dialog mode.
        /// </summary>
        void CancelButtonClick(object sender, EventArgs e)
        {
            ShellKillMe();
        }

        /// <summary>
        /// Adds the height of each visible panel to the selector's height, collapsed or not, plus
        /// the cancel panel in a dialog. For example a selector of 60, a trade area of 120 and an
        /// information area of 40 with orders and greeks hidden give 220.
        /// </summary>
        int CalculateTotalPanelHeight()
        {
            var totalHeight = optionSelector.Height;

            if (_optionTradeAreaViewModel != null && _optionTradeAreaViewModel.PanelTradeVisible)
            {
                totalHeight += optionTradeArea.Height;
            }

            if (_optionOrdersAreaViewModel != null && _optionOrdersAreaViewModel.PanelOrdersVisible)
            {
                totalHeight += optionOrdersArea.Height;
            }

            if (_optionInformationAreaViewModel != null && _optionInformationAreaViewModel.PanelInformationVisible)
            {
                totalHeight += optionInformationArea.Height;
            }

            if (_optionGreeksAreaViewModel != null && _optionGreeksAreaViewModel.PanelGreeksVisible)
            {
                totalHeight += optionGreeksArea.Height;
            }

            if (IsDialog)
            {
                totalHeight += cancelButtonPanel.Height;
            }

            return totalHeight;
        }

        /// <summary>
        /// Applies the instrument's default amount to a logic whose amount is zero, or to both
        /// logics when the default differs from the last one seen. For example with a previous
        /// default of 10, a new default of 10, a trade amount of 5 and an orders amount of 0, only
        /// the orders amount becomes 10; a new default of 20 would overwrite both.
        /// </summary>
        void UpdateAmountFromDefault()
        {
            if (_contractOptionTradeLogic == null || _contractOptionTradeLogic.Instrument == null)
            {
                return;
            }

            var defaultAmount = this.Shell.Instruments.GetDefaultAmount(_contractOptionTradeLogic.Instrument);

            //  if DefaultAmounts was changed or amount is zero default amount became actual
            var changedDefaultAmount = _previousDefaultAmount != defaultAmount;
            if (changedDefaultAmount || _contractOptionTradeLogic.Amount == 0)
            {
                _contractOptionTradeLogic.Amount = defaultAmount;
            }

            if (_contractOptionOrderTradeLogic != null)
            {
                //  if DefaultAmounts was changed or amount is zero default amount became actual
                if (changedDefaultAmount || _contractOptionOrderTradeLogic.Amount == 0)
                {
                    _contractOptionOrderTradeLogic.Amount = defaultAmount;
                }
            }

            // Remembered so the next call can tell a changed default from one the user has already
            // overridden.
            _previousDefaultAmount = defaultAmount;
        }

        #endregion
    }
}
