/*
 * Shows a put board and a call board side by side, sharing one selected instrument, strategy pair,
 * amount and account. ModuleInitialize either goes into a suspended state when too many instances
 * are open, or wires up the selectors, view models, feed managers and validation and then picks
 * the start instrument from the stored properties. Selector, drag-and-drop, clipboard and
 * module-linking events all lead into SelectInstrument and UpdateInstrument. These narrow the
 * allowed instrument types by account and strategy before handing the instrument to both view
 * models. Amount edits are debounced and checked by the nested Validator before both boards
 * receive them, and ModuleProperties keeps the settings that go to and from the workspace.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules
{
    using Dalneza.FrontEnd.ClientStation.Controls;
    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;
    using Dalneza.Mits2.Communication.Clients.Internal;
    using Dalneza.Mits2.Communication.Clients.ForexOptionsBoard;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard;
    using Dalneza.FrontEnd.ClientStation.Helpers;
    using Dalneza.FrontEnd.ClientStation.UI;
    using Dalneza.FrontEnd.ClientStation.Statistics;

    /// <summary>
    /// Module ForexOptionsBoard.
    /// </summary>
    public partial class ForexOptionsBoard : ModulePlugIn
    {
        /// <summary>
        /// Code-compatible InstrumentTypes to be used for the Module.
        /// </summary>
        internal static readonly InstrumentTypes CodeCompatibleInstrumentTypes = InstrumentTypes.InstrumentPairFx | InstrumentTypes.InstrumentMs2BinaryIndex | InstrumentTypes.InstrumentMs2BinaryStock;

        /// <summary>
        /// Code-compatible StrategyTypes to be used for the Module.
        /// </summary>
        internal static readonly ForexOptionStrategyTypes CodeCompatibleStrategyTypes = ForexOptionStrategyTypes.Call | ForexOptionStrategyTypes.Put | ForexOptionStrategyTypes.IBOneTouch | ForexOptionStrategyTypes.IBNoTouch;

        /// <summary>
        /// Symbol tried when no stored instrument could be selected, before falling back to the
        /// first compatible instrument in the shell's list. It is resolved against the current
        /// instrument types, so it may yield nothing usable.
        /// </summary>
        private const string DefaultInstrumentSymbol = "EURUSD";

        /// <summary>
        /// Quiet period for amount edits. An edit is applied only when more than this many
        /// milliseconds have passed since the previous AmountSelected event; otherwise
        /// amountUpdateTimer retries until that is true.
        /// </summary>
        private const int AmountSelectorDelayMillis = 400;

        /// <summary>
        /// Bit of ModuleItem.ConfigMode that starts the module in binary mode. For example,
        /// ConfigMode 0x103 has this bit set, so IsBinaryMode becomes true.
        /// </summary>
        private const int IsBinariesStartupModeFlagSet = 0x100;

        /// <summary>
        /// The low eight bits of ConfigMode give the maximum number of simultaneous instances, with
        /// 0 meaning no limit. For example, 0x103 masked with this gives 3.
        /// </summary>
        private const int InstanceNumberMask = 0xff;

        /// <summary>
        /// Message id passed to ShellShowMessage for feed errors and for a strategy that cannot be
        /// selected.
        /// </summary>
        private const int ModuleMessageId = 304;

        /// <summary>
        /// Message id used for the instance-limit warning and for the strategy/instrument mismatch
        /// message.
        /// </summary>
        private const int ModuleConfigurationMessageId = 305;

        /// <summary>
        /// Decides whether the selected strategy can be used with an instrument's legal types. It
        /// is consulted on drag enter and before contracts are pushed to the boards.
        /// </summary>
        private readonly IForexStrategyAndInstrumentTypeValidator _forexStrategyAndInstrumentTypeValidator;

        /// <summary>
        /// Set when ModuleInitialize finds the instance limit exceeded. The module then creates no
        /// view models or feed managers, so reuse, resume, the context menu and connection events
        /// check this flag before going further.
        /// </summary>
        private bool _suspendedMode;
        /// <summary>
        /// Set by ModuleInitializeState when a workspace supplied the state. ModuleInitialize then
        /// skips the binary-mode account, strategy and tile-field defaults, so the stored choices
        /// stand.
        /// </summary>
        private bool _propertiesWereReadFromWorkspace;

        /// <summary>
        /// Shared by both feed managers. Dispose drops all of its data and layout subscriptions
        /// before disposing it.
        /// </summary>
        private IForexOptionsBoardFeed _forexOptionsBoardFeed;
        private readonly IUIHelper _uiHelper;
        /// <summary>
        /// Handed to the net position manager together with both view models.
        /// </summary>
        private readonly IPositionsAndOrdersCache _positionsAndOrdersCache;
        private IClientInformation _clientInformation;

        /// <summary>
        /// Bound to _callBoard. It receives the same account, amount, trading and validity flags as
        /// _putViewModel, but its own strategy.
        /// </summary>
        private IOptionsBoardViewModel _callViewModel;
        private IOptionsBoardFeedManager _callFeedManager;

        /// <summary>
        /// Bound to _putBoard. Unlike the call side, its events drive the spot price textbox and
        /// supply the contract size used for amounts.
        /// </summary>
        private IOptionsBoardViewModel _putViewModel;
        private IOptionsBoardFeedManager _putFeedManager;

        /// <summary>
        /// Built in ModuleInitialize from both view models and the positions cache, after both view
        /// models exist.
        /// </summary>
        private OptionsBoardNetPositionManager _netPositionManager;

        /// <summary>
        /// Single store for instrument, strategy, account, amount and display choices. Most methods
        /// read the current state from here rather than from the controls, and it is what gets
        /// written to the workspace.
        /// </summary>
        private readonly IModuleProperties _moduleProperties;

        /// <summary>
        /// Amount in effect. It stays null until a default can be computed, which needs a known
        /// contract size. Its value goes to both view models and to the validator.
        /// </summary>
        private double? _amount;

        /// <summary>
        /// Amount taken from the properties, and non-null only during initialization.
        /// ModuleInitialize and reuse set it back to null at their end, so any later reset of
        /// _amount to this value clears the amount.
        /// </summary>
        private double? _defaultAmount;

        /// <summary>
        /// Indicates the last time the amount was updated in the view model coming from the GUI. Does nothing else.
        /// </summary>
        private int _amountLastUpdatedTick;

        /// <summary>
        /// The contract size of the currently selected Instrument.
        /// </summary>
        private double _contractSize;

        /// <summary>
        /// Validates the currently proposed trade - amount validation and allocation selection validation.
        /// </summary>
        private readonly Validator _validator;

        /// <summary>
        /// Count of live instances, shared by all instances of this class. ModuleInitialize raises
        /// it, Dispose lowers it, and it is compared against the ConfigMode limit.
        /// </summary>
        private static int s_instanceCounter;

        /// <summary>
        /// Display names of the instances seen so far, joined through Strings.DisplayNameCombine2.
        /// Only the instance-limit warning uses it.
        /// </summary>
        private static string s_instanceName;

        /// <summary>
        /// Module-linking channel for instrument contracts. Incoming contracts are handed to it in
        /// ModuleOnNotify, and outgoing ones are sent through it by ModuleLinkingNotify.
        /// </summary>
        private IModuleLinkingNotificationHelper<InstrumentContract> _instrumentNotifier;

        /// <summary>
        /// Module-linking channel for accounts, used the same way as the instrument notifier.
        /// </summary>
        private IModuleLinkingNotificationHelper<Account> _accountNotifier;

        /// <summary>
        /// Child controls laid out by InitializeComponent. The components container owns the timer
        /// and the providers and is disposed with the module.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label LblInstrument;
        private System.Windows.Forms.Label lblAmount;
        private System.Windows.Forms.Label lblStrategy;
        private InstrumentSelectorSingle _instrumentSelector;
        private StrategySelector _strategySelector;
        private System.Windows.Forms.TableLayoutPanel _boardsLayout;
        private OptionsBoardControl _callBoard;
        private OptionsBoardControl _putBoard;
        private System.Windows.Forms.Panel _spotPricePanel;
        private System.Windows.Forms.Label _midSpotLabel;
        private System.Windows.Forms.TextBox _spotPriceTextbox;
        private System.Windows.Forms.Button _resetScrollBtn;
        private ClientAccountSelector _clientAccountSelector;
        private ColorProvider colorProvider;
        private System.Windows.Forms.CheckBox _launchOptionModuleCheckbox;
        private AmountSelector _amountSelector;
        private ValidationProvider validationProvider;
        private System.Windows.Forms.FlowLayoutPanel _headerFlowLayout;
        private System.Windows.Forms.FlowLayoutPanel _layoutFlags;
        private System.Windows.Forms.FlowLayoutPanel _layoutInstrument;
        private System.Windows.Forms.FlowLayoutPanel _layoutStrategy;
        private System.Windows.Forms.FlowLayoutPanel _layoutAmount;
        private System.Windows.Forms.FlowLayoutPanel _layoutAccount;
        private System.Windows.Forms.TableLayoutPanel _spotPriceTableLayout;
        private System.Windows.Forms.Panel _resetScrollBtnPanel;
        private System.Windows.Forms.Panel _spotPriceTextboxPanel;
        private System.Windows.Forms.Timer amountUpdateTimer;
        private System.Windows.Forms.FlowLayoutPanel _allocationKeyPanel;
        private AllocationKeySelector _allocationKeySelector;
        private System.Windows.Forms.Label lbAllocation;

        /// <summary>
        /// Initializes a new instance of the <see cref="ForexOptionsBoard"/> class.
        /// </summary>
        public ForexOptionsBoard() :
            this(
                ClientStation.Services.GetService<IClientInformation>(),
                ClientStation.Services.GetService<IPositionsAndOrdersCache>(),
                ClientStation.Services.GetService<IForexOptionsBoardFeed>(),
                new UIHelperNonStaticWrapper(),
                new ForexStrategyAndInstrumentTypeValidator())
        {
        }

        /// <summary>
        /// Dispose method for clean up.
        /// </summary>
        /// <param name="disposing">true to release managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed teardown disposes each helper that is present. The feed's data and layout
            // subscriptions are dropped before the feed itself is disposed. The feed, client
            // information and both notifiers are then set to null, so a second call skips them.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }

                if (this._callFeedManager != null)
                {
                    this._callFeedManager.Dispose();
                }

                if (this._putFeedManager != null)
                {
                    this._putFeedManager.Dispose();
                }

                if (this._positionsAndOrdersCache != null)
                {
                    this._positionsAndOrdersCache.Dispose();
                }

                if (this._netPositionManager != null)
                {
                    this._netPositionManager.Dispose();
                }

                if (this._forexOptionsBoardFeed != null)
                {
                    this._forexOptionsBoardFeed.UnsubscribeAllData();
                    this._forexOptionsBoardFeed.UnsubscribeAllLayouts();

                    this._forexOptionsBoardFeed.Dispose();
                    this._forexOptionsBoardFeed = null;
                }

                if (this._clientInformation != null)
                {
                    this._clientInformation.Dispose();
                    this._clientInformation = null;
                }

                if (this._instrumentNotifier != null)
                {
                    this._instrumentNotifier.Dispose();
                    this._instrumentNotifier = null;
                }

                if (this._accountNotifier != null)
                {
                    this._accountNotifier.Dispose();
                    this._accountNotifier = null;
                }
            }

            base.Dispose(disposing);

            // Runs on every Dispose whatever the value of disposing, and the counter never drops
            // below zero.
            if (s_instanceCounter > 0)
            {
                s_instanceCounter--;
            }
        }

        // ==========================
        // == SENSING INSTRUMENTS ==
        // ==========================

        protected internal int SenseSetupStrategiesInvoked { get; set; }

        /// <summary>
        /// Like the neighbouring Sense properties, this counts calls to the method it is named
        /// after. The shown code only increments or assigns these values.
        /// </summary>
        protected internal int SenseUpdatePanelVisibilityInvoked { get; set; }

        protected internal int SenseRefreshSpotPricePanelLocationInvoked { get; set; }

        protected internal int SenseSelectInstrumentInvoked { get; set; }

        protected internal int SenseRefreshAmountInvoked { get; set; }

        /// <summary>
        /// Holds the last instrument passed to the private SelectInstrument overload, including
        /// null.
        /// </summary>
        protected internal InstrumentData SenseSelectedInstrument { get; set; }

        protected internal int SenseSelectTileFieldsInvoked { get; set; }

        protected internal int SenseRefreshBoardHeadingsInvoked { get; set; }

        protected internal int SenseRefreshBoardContractsInvoked { get; set; }

        // ======================
        // == MODULE CALLBACKS ==
        // ======================

        /// <summary>
        /// Initialization of the Module no UI elements
        /// All Module GUI initialization code should be done here.
        /// </summary>
        protected override void ModuleInitialize()
        {
            // ConfigMode packs two settings: the instance limit in the low byte and the binary
            // startup bit. Without a ModuleItem both stay 0, which means no limit and non-binary
            // mode.
            int n = 0;
            if (this.ModuleItem != null)
            {
                n = this.ModuleItem.ConfigMode;
            }
            int maxInstances = n & InstanceNumberMask;
            
            if (maxInstances < 0)
            {
                maxInstances = 0;
            }

            // Counted before the limit check, so the instance that exceeds the limit is itself
            // counted, and Dispose later removes it from the count.
            s_instanceCounter++;

            if (this.ModuleItem != null)
            {
                // Collects distinct display names. A first instance named A stores A; a second
                // named B combines the two through the format string; another A is skipped because
                // the text already contains it.
                if (string.IsNullOrEmpty(s_instanceName))
                {
                    s_instanceName = this.ModuleItem.DisplayName;
                }
                else
                {
                    if (!s_instanceName.Contains(this.ModuleItem.DisplayName))
                    {
                        s_instanceName = string.Format(Strings.DisplayNameCombine2, s_instanceName, this.ModuleItem.DisplayName);
                    }
                }
            }

            // Over the limit, the module stays inert. The reset button is disabled, the suspended
            // flag is set and a warning is shown, and no selectors, view models or feeds are set
            // up.
            if (maxInstances != 0 && s_instanceCounter > maxInstances)
            {
                _resetScrollBtn.Enabled = false;
                _suspendedMode = true;
                this.ShellShowMessage(string.Format(Strings.WarningMaxNumberOfInstances2, s_instanceName, maxInstances), ModuleConfigurationMessageId);
            }
            else
            {
                // Selector setup is bracketed by BeginInit and EndInit, with a filter that admits
                // only instruments tradable as one of the legal option instrument types.
                this._instrumentSelector.BeginInit();
                this._instrumentSelector.Initialize(
                    (IShell)this.Shell,
                    null,
                    this.Shell.Instruments,
                    LegalOptionInstrumentTypes,
                    LegalOptionStrategyTypes,
                    InstrumentDisplayMode.Symbol,
                    null);
                this._instrumentSelector.ChangeFilter(new TradableInstrumentTypeFilter(LegalOptionInstrumentTypes));
                this._instrumentSelector.EndInit();
                this._instrumentSelector.SetShowDialogButton(false);

                // Change notification stays off while parameters are imported and the start state
                // is applied; InitializeFromModuleProperties switches it back on at its end.
                this._moduleProperties.EnableNotify = false;
                this._moduleProperties.ImportParameters(this.Parameters);
                // Set after ImportParameters; from here on DefaultInstrumentType and
                // DefaultStrategy follow this flag.
                this._moduleProperties.IsBinaryMode = (n & IsBinariesStartupModeFlagSet) != 0;

                this._allocationKeySelector.ClientInformation = this._clientInformation;

                // Order matters below. Validation and the view models must exist before
                // InitializeFromModuleProperties refreshes amounts and boards, and the net
                // position manager needs both view models. Selector events are hooked last, so the
                // start selection does not run their handlers.
                this.InitializeSpotPricePanel();

                this.InitializeValidation();

                this.InitializeViewModels();

                this.CorrectModulePropertiesForBinaryModeIfNeeded(this._propertiesWereReadFromWorkspace);

                // A stored strategy other than the mode default replaces the default type with all
                // legal types, narrowed by that strategy. For example, the IB pair outside binary
                // mode gives InstrumentMs2BinaryIndex when IB is legal.
                InstrumentTypes defaultInstrumentType = this._moduleProperties.DefaultInstrumentType;
                if (this._moduleProperties.Strategy != this._moduleProperties.DefaultStrategy)
                {
                    defaultInstrumentType = LegalOptionInstrumentTypes;
                    this.UpdateWithStrategy(ref defaultInstrumentType, this._moduleProperties.Strategy);
                }

                this.InitializeFromModuleProperties(defaultInstrumentType);

                this.SetupAccounts();

                this.InitializeFeedManagers();

                this._netPositionManager = new OptionsBoardNetPositionManager(this._callViewModel, this._putViewModel, this._positionsAndOrdersCache);

                // Runs after the view models exist because it sets their tile fields.
                this.SetupBinaryModeIfNeeded(this._propertiesWereReadFromWorkspace);

                this.SubscribeSelectors();

                // Both boards share the module's context menu, so ModuleBuildContextMenu can find
                // the clicked tile through its SourceControl.
                this._callBoard.ModuleContextMenuStrip = this.ModuleContextMenuStrip;
                this._putBoard.ModuleContextMenuStrip = this.ModuleContextMenuStrip;

                this._callBoard.ExceptionUpdatingUI += this.ForexOptionBoardControlExceptionUpdatingUI;
                this._putBoard.ExceptionUpdatingUI += this.ForexOptionBoardControlExceptionUpdatingUI;

                this._callBoard.TradeRequested += this.ForexOptionBoardControlTradeRequested;
                this._putBoard.TradeRequested += this.ForexOptionBoardControlTradeRequested;

                this.SizeChanged += this.ForexOptionsBoardSizeChanged;

                // Cleared after use, so later resets of _amount to _defaultAmount give null and
                // make RefreshAmount compute a fresh default.
                this._defaultAmount = null;
            }
        }

        /// <summary>
        /// Hooks the three selector events. DoModuleInitializeForReuse unhooks them around its
        /// reload and hooks them again afterwards, so the two calls must stay paired to avoid
        /// duplicate handlers.
        /// </summary>
        private void SubscribeSelectors()
        {
            this._instrumentSelector.InstrumentSelected += this.InstrumentSelectorInstrumentSelected;
            this._amountSelector.AmountSelected += this.AmountSelectorAmountSelected;
            this._strategySelector.SelectionChanged += this.StrategySelectorSelectionChanged;
        }

        private void UnsubscribeSelectors()
        {
            this._instrumentSelector.InstrumentSelected -= this.InstrumentSelectorInstrumentSelected;
            this._amountSelector.AmountSelected -= this.AmountSelectorAmountSelected;
            this._strategySelector.SelectionChanged -= this.StrategySelectorSelectionChanged;
        }

        /// <summary>
        /// Shows the allocation key panel only for pre-allocation accounts. An account must be
        /// selected, since SelectedAccount is dereferenced.
        /// </summary>
        protected internal void UpdatePanelVisibility()
        {
            this.SenseUpdatePanelVisibilityInvoked++;

            this._allocationKeyPanel.Visible = this._clientAccountSelector.SelectedAccount.IsPreAllocationAccount;
        }

        private void InitializeValidation()
        {
            // The validator's entries are mapped to controls by property name. Amount entries and
            // entries with an empty name show at the amount selector, allocation key and position
            // build-up entries at the allocation selector, and account entries at the account
            // dropdown.
            UIHelper.InitializeValidationProvider(this.validationProvider);
            this.validationProvider.Validator = this._validator;

            this.validationProvider.AddMapping("Amount", this._amountSelector, ErrorIconAlignment.MiddleLeft, 2);
            this.validationProvider.AddMapping(string.Empty, this._amountSelector, ErrorIconAlignment.MiddleLeft, 2);

            this.validationProvider.AddMapping("AllocationKey", this._allocationKeySelector, ErrorIconAlignment.MiddleLeft, 2);
            this.validationProvider.AddMapping("PositionBuildUp", this._allocationKeySelector, ErrorIconAlignment.MiddleLeft, 2);

            this.validationProvider.AddMapping("Account", this._clientAccountSelector.AccountSelector, ErrorIconAlignment.MiddleLeft, 2);

            // Every Validate call raises this event, which recomputes the TradingValid flag on
            // both boards.
            this._validator.ValidationResultChanged += this.ValidatorValidationResultChanged;
        }

        /// <summary>
        /// An instrument is compatible when it is valid, is tradable as an FX pair or as one of the
        /// two binary types, and offers at least one of the four supported strategies. Null is
        /// rejected.
        /// </summary>
        private static bool InstrumentIsCompatible(InstrumentData id)
        {
            if (id == null || !id.IsValid)
            {
                return false;
            }

            return (
                       id.IsTradableAs(InstrumentTypes.InstrumentPairFx) ||
                       id.IsTradableAs(InstrumentTypes.InstrumentMs2BinaryStock) ||
                       id.IsTradableAs(InstrumentTypes.InstrumentMs2BinaryIndex)) &&
                   (id.ForexOptionStrategyTypes & CodeCompatibleStrategyTypes) != 0;
        }

        /// <summary>
        /// Picks the start instrument in steps: the stored instrument re-resolved for the allowed
        /// types, then the default symbol, then the first compatible instrument in the shell list.
        /// It then refreshes strategies, amount, tile fields, headings and contracts.
        /// </summary>
        protected internal void InitializeFromModuleProperties(InstrumentTypes defaultInstrumentType)
        {
            ForexOptionStrategyTypes defaultStrategy = this._moduleProperties.Strategy;

            if (this._moduleProperties.Instrument != null)
            {
                // The stored instrument's type must lie entirely within the allowed types;
                // otherwise it is re-resolved for them, as when an FX pair meets binary-only
                // types. A valid, tradable result resets the stored amount to -1, which then fails
                // the >= 0 test below.
                if ((this._moduleProperties.Instrument.Type & defaultInstrumentType) != this._moduleProperties.Instrument.Type)
                {
                    this._moduleProperties.Instrument = this.Shell.Instruments.GetInstrument(this._moduleProperties.Instrument, defaultInstrumentType, InstrumentOptions.None);
                   
                    // The instrument might be changed in Binary mode, so amount will be updated accordingly.
                    if (this._moduleProperties.Instrument.IsValid && this._moduleProperties.Instrument.IsTradable)
                    {
                        this._moduleProperties.Amount = ModuleProperties.DefaultResetAmount;
                    }
                }

                // A non-tradable instrument falls back to the mode's default type and strategy,
                // and only tradable matches are requested.
                if (!this._moduleProperties.Instrument.IsTradable)
                {
                    defaultInstrumentType = this._moduleProperties.DefaultInstrumentType;
                    defaultStrategy = this._moduleProperties.DefaultStrategy;
                    this._moduleProperties.Instrument = this.Shell.Instruments.GetInstrument(this._moduleProperties.Instrument, defaultInstrumentType, InstrumentOptions.OnlyTradable);
                }
            }

            // The strategy is normalised to what is legal, and the types are narrowed to it before
            // use; see UpdateWithStrategy.
            defaultStrategy = this.UpdateWithStrategy(ref defaultInstrumentType, defaultStrategy);
            if (InstrumentIsCompatible(this._moduleProperties.Instrument))
            {
                this.UpdateInstrument(this._moduleProperties.Instrument, defaultInstrumentType, defaultStrategy, false);
                // Negative and NaN amounts fail this test, for example DefaultResetAmount of -1,
                // or the NaN stored when parameters demand a default. That leaves _amount null,
                // and a default is computed once the contract size is known.
                if (this._moduleProperties.Amount >= 0.0)
                {
                    this._amount = this._moduleProperties.Amount;
                    this._defaultAmount = this._amount;
                }

                if (!string.IsNullOrEmpty(this._moduleProperties.Account))
                {
                    this._allocationKeySelector.Account = this._clientInformation.GetAccount(this._moduleProperties.Account);
                }

                if (this._moduleProperties.AllocationKeyId > 0)
                {
                    this._allocationKeySelector.SelectedAllocationKey = this._clientInformation.GetAllocationKey(this._moduleProperties.AllocationKeyId);
                }
            }

            // Reached when no stored instrument was selected. The default symbol is tried first,
            // then the shell's instrument list in order until one is compatible.
            if (this._instrumentSelector.SelectedInstrumentData == null)
            {
                InstrumentData instrumentData = this.Shell.Instruments.GetInstrument(DefaultInstrumentSymbol, defaultInstrumentType);
                if (InstrumentIsCompatible(instrumentData))
                {
                    this.SelectInstrument(instrumentData, false);
                }
            }

            if (this._instrumentSelector.SelectedInstrumentData == null)
            {
                foreach (InstrumentData id in this.Shell.Instruments.InstrumentList)
                {
                    if (InstrumentIsCompatible(id))
                    {
                        this.SelectInstrument(id, false);
                        break;
                    }
                }
            }

            // These calls use _moduleProperties.Strategy, which UpdateInstrument may already have
            // replaced with the normalised strategy.
            this.SetupStrategies(this._moduleProperties.Strategy);
            this.UpdateViewModelStrategy(this._moduleProperties.Strategy);
            this.RefreshAmount();

            this.SelectTileFields(this._moduleProperties.AllTileFields, this._moduleProperties.TileFields);

            this.RefreshBoardHeadings();

            this.RefreshBoardContracts();

            // Pairs with the EnableNotify = false set before the import in ModuleInitialize.
            this._moduleProperties.EnableNotify = true;
        }

        /// <summary>
        /// Acts only on a fresh start in binary mode with an IB strategy legal and client
        /// information present. It makes sure the stored account can trade both binary types,
        /// switching to the first account that can, and then forces the strategy to the IB pair.
        /// </summary>
        private void CorrectModulePropertiesForBinaryModeIfNeeded(bool wasPropertiesReadFromWorkspace)
        {
            bool hasIbStrategy = (this.LegalOptionStrategyTypes & (ForexOptionStrategyTypes.IBOneTouch | ForexOptionStrategyTypes.IBNoTouch)) != 0;

            if (this._clientInformation != null &&
                this._moduleProperties.IsBinaryMode &&
                hasIbStrategy &&
                !wasPropertiesReadFromWorkspace)
            {
                string account = this._moduleProperties.Account;

                // An empty or unknown stored account falls back to the client's default account.
                if (string.IsNullOrEmpty(account) || this._clientInformation.GetAccount(account) == null)
                {
                    account = this._clientInformation.ClientInfo.DefaultAccountId;
                }

                Account defaultAccount = this._clientInformation.GetAccount(account);

                // Default account doesn't support IB.
                if (defaultAccount != null && (defaultAccount.LegalInstrumentTypes & (InstrumentTypes.InstrumentMs2BinaryIndex | InstrumentTypes.InstrumentMs2BinaryStock)) !=
                    (InstrumentTypes.InstrumentMs2BinaryIndex | InstrumentTypes.InstrumentMs2BinaryStock))
                {
                    // Reached only when the chosen account lacks at least one binary type; an
                    // account with only InstrumentMs2BinaryIndex fails the equality because both
                    // bits are required. If no account has both, the stored account is kept.
                    foreach (Account acc in this._clientInformation.Accounts)
                    {
                        if ((acc.LegalInstrumentTypes & (InstrumentTypes.InstrumentMs2BinaryIndex | InstrumentTypes.InstrumentMs2BinaryStock)) ==
                            (InstrumentTypes.InstrumentMs2BinaryIndex | InstrumentTypes.InstrumentMs2BinaryStock))
                        {
                            this._moduleProperties.Account = acc.AccountId;
                            break; // First account with IB is selected.
                        }
                    }
                }

                // Always IB.
                this._moduleProperties.Strategy = ForexOptionStrategyTypes.IBOneTouch | ForexOptionStrategyTypes.IBNoTouch;
            }
        }

        /// <summary>
        /// On a fresh binary-mode start with IB legal, narrows the tile fields on both boards to
        /// ReturnIfBuy alone. It needs the view models to exist.
        /// </summary>
        private void SetupBinaryModeIfNeeded(bool wasPropertiesReadFromWorkspace)
        {
            bool hasIbStrategy = (this.LegalOptionStrategyTypes & (ForexOptionStrategyTypes.IBOneTouch | ForexOptionStrategyTypes.IBNoTouch)) != 0;

            if (this._moduleProperties.IsBinaryMode &&
                hasIbStrategy &&
                !wasPropertiesReadFromWorkspace)
            {
                this.SelectTileFields(false, new List<TileField> { TileField.ReturnIfBuy });
            }
        }

        private void ValidatorValidationResultChanged(object sender, EventArgs e)
        {
            this.RefreshValidFlags();
        }

        /// <summary>
        /// Trading counts as valid unless the last result has Error status, and no result yet
        /// counts as valid. The null checks cover calls made before the view models are built.
        /// </summary>
        private void RefreshValidFlags()
        {
            bool validationValid = (this._validator.ValidationResult == null || this._validator.ValidationResult.Status != ValidationStatus.Error);
            if (this._putViewModel != null)
            {
                this._putViewModel.TradingValid = validationValid;
            }
            if (this._callViewModel != null)
            {
                this._callViewModel.TradingValid = validationValid;
            }
        }

        /// <summary>
        /// This method is used for setting up Accounts
        /// selector by passing parameters to Client Account Selector
        /// </summary>
        protected internal void SetupAccounts()
        {
            // The first call hooks AccountSelected and initializes the selector with the stored
            // account and client. It also installs a filter that admits accounts able to trade FX
            // pairs, or both binary types together, so an account with only
            // InstrumentMs2BinaryStock is left out. Later calls only reselect the stored account
            // id.
            if (!this._clientAccountSelector.IsInitialized)
            {
                this._clientAccountSelector.AccountSelected += this.AccountSelectorAccountSelected;
                this._clientAccountSelector.AccountFilter =
                    (account) => (account.LegalInstrumentTypes & InstrumentTypes.InstrumentPairFx) ==
                                     InstrumentTypes.InstrumentPairFx ||
                                 (account.LegalInstrumentTypes & (InstrumentTypes.InstrumentMs2BinaryIndex | InstrumentTypes.InstrumentMs2BinaryStock)) ==
                                 (InstrumentTypes.InstrumentMs2BinaryIndex | InstrumentTypes.InstrumentMs2BinaryStock);

                this._clientAccountSelector.Initialize(
                    this._clientInformation,
                    this.LegalOptionInstrumentTypes,
                    this._moduleProperties.Account,
                    this._moduleProperties.ClientId,
                    -3);
            }
            else
            {
                this._clientAccountSelector.SetSelectedAccountId(this._moduleProperties.Account, false);
            }
        }

        /// <summary>
        /// The four supported strategies intersected with what the shell's instruments allow. It is
        /// recomputed on every access.
        /// </summary>
        private ForexOptionStrategyTypes LegalOptionStrategyTypes
        {
            get { return ForexOptionsBoard.CodeCompatibleStrategyTypes & this.Shell.Instruments.LegalOptionStrategyTypes; }
        }

        private InstrumentTypes LegalOptionInstrumentTypes
        {
            get
            {
                // Maps legal strategies to instrument types: Call or Put enables FX pairs,
                // IBNoTouch the binary stock type, and IBOneTouch the binary index type. For
                // example, legal Call|IBOneTouch gives InstrumentPairFx|InstrumentMs2BinaryIndex.
                // The result is then masked to the compatible types.
                InstrumentTypes instrumentTypes = 0;
                if ((this.LegalOptionStrategyTypes & (ForexOptionStrategyTypes.Call | ForexOptionStrategyTypes.Put)) != 0)
                {
                    instrumentTypes |= InstrumentTypes.InstrumentPairFx;
                }

                if ((this.LegalOptionStrategyTypes & ForexOptionStrategyTypes.IBNoTouch) != 0)
                {
                    instrumentTypes |= InstrumentTypes.InstrumentMs2BinaryStock;
                }

                if ((this.LegalOptionStrategyTypes & ForexOptionStrategyTypes.IBOneTouch) != 0)
                {
                    instrumentTypes |= InstrumentTypes.InstrumentMs2BinaryIndex;
                }

                return instrumentTypes & ForexOptionsBoard.CodeCompatibleInstrumentTypes;
            }
        }

        /// <summary>
        /// With no account, or an account with no legal types, the selector is left as it is.
        /// Otherwise it is limited to the account's types within the legal set, filled with the
        /// legal strategies it reports for that account, and set to the requested strategy.
        /// </summary>
        protected internal void SetupStrategies(ForexOptionStrategyTypes strategy)
        {
            this.SenseSetupStrategiesInvoked++;

            if (this._clientAccountSelector.SelectedAccount == null || this._clientAccountSelector.SelectedAccount.LegalInstrumentTypes == InstrumentTypes.None)
            {
                return;
            }

            this._strategySelector.LegalAccountInstrumentTypes = this._clientAccountSelector.SelectedAccount.LegalInstrumentTypes & this.LegalOptionInstrumentTypes;
            this._strategySelector.PopulateComboBox(this.LegalOptionStrategyTypes & this._strategySelector.LegalAccountStrategyTypes);
            this._strategySelector.StrategyType = strategy;
        }

        /// <summary>
        /// Pushes the amount range and value to the amount selector, validates them, and forwards
        /// the amount to both boards.
        /// </summary>
        private void RefreshAmount()
        {
            this.SenseRefreshAmountInvoked++;

            // We don't (and cannot) know what the min or max amounts
            // are until we are able to determine what the contract size is.
            // Until that time we need to disable the amount input area.
            if (this._contractSize == 0.0)
            {
                // With no contract size yet, the selector and both boards show 0 and no validation
                // runs.
                this._amountSelector.Amount = 0.0;
                this._putViewModel.Amount = 0.0;
                this._callViewModel.Amount = 0.0;
                return;
            }

            // Bounds come from the stored instrument: the minimum is one contract, and the maximum
            // is the instrument's MaxAmount rounded by ContractSizeHelper to a multiple of the
            // contract size. With a contract size of 10000, the minimum is 10000.
            InstrumentData selectedInstrument = this._moduleProperties.Instrument;
            this._amountSelector.Instrument = selectedInstrument;
            if (selectedInstrument != null)
            {
                this._amountSelector.Minimum = this._contractSize;
                this._amountSelector.Maximum = ContractSizeHelper.RoundAmountToContractSizeMultiple(selectedInstrument.MaxAmount, this._contractSize);

                // A missing amount is filled with the shell's default for the selected instrument,
                // rounded to the contract size.
                if (!this._amount.HasValue)
                {
                    this._amount = this.GetDefaultAmount();
                }

                this._amountSelector.Amount = this._amount.Value;
            }
            else
            {
                // Without an instrument, the range runs from 0 to the maximum across all FX and
                // binary types, and the selector's amount is not changed.
                this._amountSelector.Minimum = 0.0;
                this._amountSelector.Maximum = InstrumentData.GetMaxAmount(
                    InstrumentTypes.InstrumentPairFx |
                    InstrumentTypes.InstrumentFxOptions |
                    InstrumentTypes.InstrumentFxOptionStrategy |
                    InstrumentTypes.InstrumentMs2BinaryStock |
                    InstrumentTypes.InstrumentMs2BinaryIndex);
            }

            this._amountSelector.Refresh();

            // Validation runs on every refresh, so the TradingValid flag on both boards follows
            // the new amount.
            this._validator.Validate(this._amount, this._contractSize, this.GetTradeValidationData());
            this._putViewModel.Amount = this._amount;
            this._callViewModel.Amount = this._amount;
        }

        /// <summary>
        /// The stored instrument is passed as the previous one, so amounts and contract size are
        /// recomputed only when the selection changes.
        /// </summary>
        protected internal void SelectInstrument(InstrumentData instrument, bool updateOtherControls)
        {
            this.SelectInstrument(instrument, this._moduleProperties.Instrument, updateOtherControls);
        }

        private void SelectInstrument(InstrumentData instrument, InstrumentData origInstrument, bool updateOtherControls)
        {
            this.SenseSelectInstrumentInvoked++;
            this.SenseSelectedInstrument = instrument;

            // The allowed types are the account's legal types within the legal option types,
            // narrowed by the stored strategy. Zero means the account can trade none of them.
            InstrumentTypes instrumentType = this.GetInstrumentType();
            this.UpdateWithStrategy(ref instrumentType, this._moduleProperties.Strategy);

            if (instrument != null && instrumentType == 0)
            {
                // req #1427861 - if instrument is set to valid instrument but
                //  user has no authorization for that instrument type
                //  change instrument selection to no instrument
                this.SetNoInstrument(instrument);
            }
            else
            {
                this._instrumentSelector.SetSelectedInstrumentData(instrument);
                // The selector may not take the instrument, so the value read back from it is what
                // gets stored, possibly null.
                this._moduleProperties.Instrument = instrument = this._instrumentSelector.SelectedInstrumentData;

                // Dependent controls are refreshed when asked, or when no instrument remains. A
                // null selection shows the FX option icon, and a different non-null instrument
                // recomputes contract size and amounts.
                if (updateOtherControls || instrument == null)
                {
                    if (instrument == null)
                    {
                        this._instrumentSelector.SetCurrentItemImageIndex(ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.FxOption)));
                    }
                    else if (origInstrument != instrument)
                    {
                        this.UpdateAmountsAndContractSize();
                    }

                    this.RefreshBoardHeadings();
                    this.RefreshBoardContracts();
                    this.SetupStrategies(this._moduleProperties.Strategy);
                }
            }
        }

        /// <summary>
        /// Special initialization for re-used Modules with updated parameters
        /// That is because most of Module's happens in ModuleInitialize, which only called once,
        /// while something may happen when Module is re-used, causing parameters change.
        /// </summary>
        /// <param name="parameters">inial parameters for Module</param>
        /// <returns>true/false - successful operation</returns>
        protected override bool DoModuleInitializeForReuse(ModuleParameters parameters)
        {
            // A suspended module refuses reuse, since it has nothing set up to reload.
            if (this._suspendedMode)
            {
                return false;
            }

            // Selector events are detached so the reload does not run their handlers. The
            // parameters are cloned, the properties are reset to defaults, and then only the
            // values the new parameters mark as valid are imported.
            this.UnsubscribeSelectors();
            this.Parameters = parameters.Clone();
            this._moduleProperties.ResetParameters();
            this._moduleProperties.ImportParameters(this.Parameters);
            // After a completed initialization _defaultAmount is null, so this clears the amount
            // before the reload.
            this._amount = this._defaultAmount;

            InstrumentTypes instrumentType = this.GetInstrumentType();
            this.UpdateWithStrategy(ref instrumentType);
            this.InitializeFromModuleProperties(instrumentType);

            // Passing false applies the binary tile-field setting on every reuse in binary mode,
            // whatever a workspace held.
            this.SetupBinaryModeIfNeeded(false);

            if (!parameters.IsInstrumentPersistDataValid && !parameters.AreInstrumentsValid &&
                !parameters.IsSymbolValid && !parameters.IsUicValid && !parameters.IsIsinValid)
            {
                // Only update the selected account when the Module is NOT launched from Watchlist
                // or from another Module via Module linking.
                this.SetupAccounts();
            }
            this._defaultAmount = null;

            this.SubscribeSelectors();

            return true;
        }

        /// <summary>
        /// Restore Module state from Workspace file
        /// </summary>
        /// <param name="data">Object that handles persistence data</param>
        public override void ModuleInitializeState(IPersistedDataGetter data)
        {
            // Only records the state. ModuleInitialize reads the flag when deciding whether to
            // apply the binary-mode defaults.
            this._moduleProperties.ImportModuleState(data);
            this._propertiesWereReadFromWorkspace = true;
        }

        /// <summary>
        /// Save Module state into workspace file
        /// </summary>
        /// <param name="data">Object that handles persistence data</param>
        /// <param name="workspaceClosing">Is Workspace closing flag</param>
        public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
        {
            // Everything persisted lives in the properties object; see DoExportModuleState.
            this._moduleProperties.ExportModuleState(data);
        }

        /// <summary>
        /// User LCID was changed.
        /// </summary>
        /// <param name="sender">
        /// Sender of Locale changed event.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        protected override void ModuleOnLocaleChanged(object sender, LocaleChangedEventArgs e)
        {
            // Both boards reformat their dates; the null checks cover a call before the controls
            // exist.
            if (this._callBoard != null)
            {
                this._callBoard.RefreshDateFormats();
            }
            if (this._putBoard != null)
            {
                this._putBoard.RefreshDateFormats();
            }
        }

        /// <summary>
        /// Suspends the Module causing it to stop updating.
        /// </summary>
        protected override void ModuleSuspend()
        {
            // Suspend and resume are passed on to the shared feed.
            if (this._forexOptionsBoardFeed != null)
            {
                this._forexOptionsBoardFeed.Suspend();
            }
        }

        /// <summary>
        /// Resumes the Modules from a suspended state.
        /// </summary>
        protected override void ModuleResume()
        {
            // Resume is withheld from a module that the instance limit put into suspended mode.
            if (this._forexOptionsBoardFeed != null && !this._suspendedMode)
            {
                this._forexOptionsBoardFeed.Resume();
            }
        }

        /// <summary>
        /// Notification from the framework about various events, no specific handling or GUI framework should be done here.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            // Connection loss marks both boards' prices with PriceType.Snap and disables the
            // module; restoration marks them RealTime, passing true, and re-enables it. The
            // suspended checks matter because a suspended module has no view models.
            switch (e.EventType)
            {
                case ClientStationEvent.TradingStateChanged:
                    this.RefreshTradingState();
                    break;

                case ClientStationEvent.ConnectionLost:
                    if (!this._suspendedMode)
                    {
                        this._putViewModel.InvalidatePrices(PriceType.Snap, false);
                        this._callViewModel.InvalidatePrices(PriceType.Snap, false);
                        this.Enabled = false;
                    }
                    break;

                case ClientStationEvent.ConnectionRestored:
                    if (!this._suspendedMode)
                    {
                        this._putViewModel.InvalidatePrices(PriceType.RealTime, true);
                        this._callViewModel.InvalidatePrices(PriceType.RealTime, true);
                        this.Enabled = true;
                    }
                    break;

                case ClientStationEvent.AllocationsDataChanged:
                    if (this._clientInformation != null)
                    {
                        this._clientInformation.RefreshAllocationData();
                    }
                    break;

                case ClientStationEvent.InstrumentCycleRecentlyTradedAdded:
                    this._instrumentSelector.RefreshRecentlyTradedInstruments();
                    break;

                // Linking notifications from other modules are handed to the matching notifier,
                // except in suspended mode.
                case ClientStationEvent.ModuleLinking_InstrumentContractReceived:
                    if (!this._suspendedMode)
                    {
                        if (this._instrumentNotifier != null)
                        {
                            this._instrumentNotifier.HandleNotification(e.Data as InstrumentContract);
                        }
                    }

                    break;

                case ClientStationEvent.ModuleLinking_AccountReceived:
                    if (!this._suspendedMode)
                    {
                        if (this._accountNotifier != null)
                        {
                            this._accountNotifier.HandleNotification(e.Data as Account);
                        }
                    }

                    break;

                // Re-reads this module's linking group so the instrument selector follows group
                // changes.
                case ClientStationEvent.LinkingGroupsChanged:
                    this._instrumentSelector.ModuleLinkingGroup = this.Shell.ModuleLinkingGroups.GetGroup(this);
                    break;
            }
        }
        
        /// <summary>
        /// Maps the shell's trading switch to Enabled or Disabled on both boards; the null checks
        /// allow calls before the view models exist.
        /// </summary>
        private void RefreshTradingState()
        {
            TradingState tradingState = this.Shell.IsTradingEnabled ? TradingState.Enabled : TradingState.Disabled;
            if (this._putViewModel != null)
            {
                this._putViewModel.TradingState = tradingState;
            }
            if (this._callViewModel != null)
            {
                this._callViewModel.TradingState = tradingState;
            }
        }

        /// <summary>
        /// Custom context menu for the Module.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="menu">Menu to be built.</param>
        protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
        {
            // A suspended module adds nothing to the menu.
            if (this._suspendedMode)
            {
                return;
            }
            else
            {
                DragAssist dragAssist = new DragAssist();
                // Paste is enabled only when the clipboard holds persisted instrument objects, and
                // copy only when an instrument other than NoInstrument is stored.
                bool clipboardInstruments = dragAssist.ArePersistObjectsPresent(Clipboard.GetDataObject());
                bool instrumentExists = (this._moduleProperties.Instrument != null) && (this._moduleProperties.Instrument != InstrumentData.NoInstrument);

                if (instrumentExists)
                {
                    // When the menu was opened on a tile, that tile's contract is passed on to the
                    // modules launched from the menu.
                    OptionTileControl optionTileControl = this.ModuleContextMenuStrip.SourceControl as OptionTileControl;
                    ContractParameters contract = optionTileControl == null || optionTileControl.ViewModelItem == null ? null : optionTileControl.ViewModelItem.CreateContractParameters();
                    IList<ContractParameters> contracts = contract == null ? null : new[] { contract };

                    ContextMenuHelper.AddModulesMenuSection(
                        menu.Items, 
                        menu.ImageList, 
                        new List<InstrumentData>() { this._moduleProperties.Instrument }, 
                        this.ContextMenuModule_OnClick, 
                        this.ModuleItem, 
                        (o) =>
                        {
                            // Placement rule: with a tile contract the options trade module goes
                            // on top, without one the options dialog does, and the trade maker
                            // dialog is always on top. Every other module is left out.
                            if (contracts != null && o.ModuleName == "Trade.Forex.Options")
                            {
                                return ModulePlacementInMenu.AddTop;
                            }
                            else if (contract == null && o.ModuleName == "Trade.Forex.OptionsDialog")
                            {
                                return ModulePlacementInMenu.AddTop;
                            }
                            else if (o.ModuleName == "Trade.All.TradeMakerDialog")
                            {
                                return ModulePlacementInMenu.AddTop;
                            }
                            else
                            {
                                return ModulePlacementInMenu.DoNotAdd;
                            }
                        }, 
                        true);
                }

                ToolStripMenuItem tileFields = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuVisibleFields + "...", null, this.ContextMenuTileFields_OnClick);
                ToolStripMenuItem settingsSubMenu = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSettingsSubMenu);
                ToolStripMenuItem showPrices = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuShowPrices, null, this.ContextMenuShowPrices_OnClick);
                ToolStripMenuItem showPremiums = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuShowPremiums, null, this.ContextMenuShowPremiums_OnClick);
                ToolStripMenuItem showPriceMovement = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuShowPriceMovement, null, this.ContextShowPriceMovement_OnClick);

                settingsSubMenu.DropDown.ImageList = menu.ImageList;
                settingsSubMenu.DropDownItems.Add(tileFields);
                settingsSubMenu.DropDownItems.Add(new ToolStripSeparator());
                settingsSubMenu.DropDownItems.Add(showPrices);
                settingsSubMenu.DropDownItems.Add(showPremiums);
                settingsSubMenu.DropDownItems.Add(new ToolStripSeparator());
                settingsSubMenu.DropDownItems.Add(showPriceMovement);

                menu.Items.Add(new ToolStripSeparator());

                ToolStripMenuItem copyItem = ContextMenuHelper.MakeModuleMenuCopyItem(this.ContextMenuEditCopy_OnClick);
                ToolStripMenuItem pasteItem = ContextMenuHelper.MakeModuleMenuPasteItem(this.ContextMenuEditPaste_OnClick);

                menu.Items.Add(copyItem);
                menu.Items.Add(pasteItem);

                copyItem.Enabled = instrumentExists;
                pasteItem.Enabled = clipboardInstruments;

                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(settingsSubMenu);

                // Each display-mode item is disabled and checked while its mode is active. In
                // Premium mode, for example, show prices is enabled and unchecked, while show
                // premiums is disabled and checked.
                showPrices.Enabled = this._moduleProperties.ButtonValueType == ButtonValueType.Premium;
                showPrices.Checked = !showPrices.Enabled;
                showPremiums.Enabled = this._moduleProperties.ButtonValueType == ButtonValueType.Price;
                showPremiums.Checked = !showPremiums.Enabled;
                showPriceMovement.Checked = this._moduleProperties.DisplayPriceMovement;
            }
        }

        protected override ModulePropertiesBase ModuleCreateProperties()
        {
            // Passing this lets the new properties start from the current strategy; see the
            // ModuleProperties constructor.
            return new ModuleProperties(this);
        }

        public override int SupportedModuleLinkingVersion
        {
            get
            {
                return 1;
            }
        }

        public override IEnumerable<NotifyEventArgs> ModuleLinkingCurrentState
        {
            get
            {
                // Reports the current account and instrument to linked modules. The instrument is
                // wrapped in a contract, or null when none is stored.
                InstrumentContract instrumentContract = null;
                if (this._moduleProperties.Instrument != null)
                {
                    instrumentContract = new InstrumentContract(this._moduleProperties.Instrument, null);
                }

                return new[]
                        {
                            new NotifyEventArgs(ClientStationEvent.ModuleLinking_AccountReceived, this._clientAccountSelector.SelectedAccount),
                            new NotifyEventArgs(ClientStationEvent.ModuleLinking_InstrumentContractReceived,
                                instrumentContract)
                        };
            }
        }

        // ==================================
        // == FOREX OPTIONS BOARD CONTROLS ==
        // ==================================

        protected internal void ForexOptionBoardControlTradeRequested(object sender, OptionTileTradeRequestedEventArgs e)
        {
            // Opens the add-position module for the clicked tile. Nothing happens without a stored
            // instrument, a tile and an amount. The parameters carry the board's account,
            // instrument type and amount, the selected client, the buy/sell side, the spot
            // instrument, the tile's contract and any chosen allocation key.
            InstrumentData instrument = this._moduleProperties.Instrument;
            if (instrument != null && e.ViewModelItem != null)
            {
                if (e.ViewModelItem.ViewModel.Amount.HasValue)
                {
                    ModuleParameters parameters = new ModuleParameters
                                                        {
                                                            Account = e.ViewModelItem.ViewModel.AccountId,
                                                            ClientId = this._clientAccountSelector.SelectedClientId,
                                                            InstrumentType = e.ViewModelItem.ViewModel.InstrumentType,
                                                            Amount = e.ViewModelItem.ViewModel.Amount.Value,
                                                            BuySell = e.BuySellType
                                                        };

                    parameters.InstrumentPersistDataList.Add(instrument.GetPersistData());
                    // The contract size is passed as text in the round-trip R format, so the
                    // receiving side can parse back the same double; 10000 gives "10000".
                    parameters["ContractSize"] = this._contractSize.ToString("R");

                    if (this._allocationKeySelector.SelectedAllocationKey != null)
                    {
                        parameters.AllocationParameters.AllocationKeyId = this._allocationKeySelector.SelectedAllocationKey.Id;
                    }

                    ContractParameters contract = e.ViewModelItem.CreateContractParameters();
                    parameters.ContractParameters[0] = contract;

                    // Only a tradable instrument leads to a launch, after which the allocation key
                    // selection is cleared.
                    if (instrument.IsTradable)
                    {
                        string addPositionModuleName = ModuleNames.GetAddPositionModuleName(instrument.Type, true);
                        this.Shell.LaunchModule(addPositionModuleName, parameters, LaunchState.Normal, this.ModuleStatistics, e.TileScreenLocation);
                        this._allocationKeySelector.SelectedAllocationKey = null;
                    }
                }
            }
        }

        /// <summary>
        /// Runs when a board fails to update its UI. Both boards are cleared, the feed managers,
        /// cache and net position manager are disposed, and the feed subscriptions are dropped. The
        /// module is then disabled, shows a message and logs the error.
        /// </summary>
        private void ForexOptionBoardControlExceptionUpdatingUI(object sender, EventArgs e)
        {
            // Clear board and disable data feeds.
            if (this._callViewModel != null)
            {
                this._callViewModel.ClearLayout();
            }
            if (this._putViewModel != null)
            {
                this._putViewModel.ClearLayout();
            }
            if (this._callFeedManager != null)
            {
                this._callFeedManager.Dispose();
            }
            if (this._putFeedManager != null)
            {
                this._putFeedManager.Dispose();
            }
            if (this._positionsAndOrdersCache != null)
            {
                this._positionsAndOrdersCache.Dispose();
            }
            if (this._netPositionManager != null)
            {
                this._netPositionManager.Dispose();
            }
            if (this._forexOptionsBoardFeed != null)
            {
                this._forexOptionsBoardFeed.UnsubscribeAllData();
                this._forexOptionsBoardFeed.UnsubscribeAllLayouts();
            }

            this.ShellShowMessage(Strings.ErrorWithForexOptionsBoardUI, -1);
            this.Enabled = false;
            ClientStation.Log.Error("ForexOptionsBoard: Error creating/updating UI, board cleared and disabled.");
        }

        // =====================
        // == CONTEXT M E N U ==
        // =====================

        private void ContextMenuEditCopy_OnClick(object sender, EventArgs e)
        {
            // Copies the spot instrument, plus the tile's contract when the menu was opened on a
            // tile.
            OptionTileControl optionTileControl = this.ModuleContextMenuStrip.SourceControl as OptionTileControl;
            ContractParameters contract = optionTileControl == null || optionTileControl.ViewModelItem == null ? null : optionTileControl.ViewModelItem.CreateContractParameters();

            this.CopySelectionToClipboard(contract);
        }

        private void ContextMenuEditPaste_OnClick(object sender, EventArgs e)
        {
            this.PasteInstrumentsFromClipboard();
        }

        /// <summary>
        /// With allFieldsSelected, the boards get every TileField value and the passed list is not
        /// used for display. Either way, the passed list itself, not the expanded one, is stored
        /// with the flag: true with an empty list stores AllTileFields true and no TileFields. The
        /// list is enumerated twice, so it must be re-enumerable.
        /// </summary>
        private void SelectTileFields(bool allFieldsSelected, IEnumerable<TileField> selectedFieldItems)
        {
            this.SenseSelectTileFieldsInvoked++;

            List<TileField> selectedFields = new List<TileField>();
            if (allFieldsSelected)
            {
                foreach (TileField fieldItem in Enum.GetValues(typeof(TileField)))
                {
                    selectedFields.Add(fieldItem);
                }
            }
            else
            {
                foreach (TileField fieldItem in selectedFieldItems)
                {
                    selectedFields.Add(fieldItem);
                }
            }

            this._putViewModel.SelectedTileFields = new ReadOnlyCollection<TileField>(selectedFields);
            this._callViewModel.SelectedTileFields = new ReadOnlyCollection<TileField>(selectedFields);

            this._moduleProperties.AllTileFields = allFieldsSelected;
            this._moduleProperties.TileFields = new ReadOnlyCollection<TileField>(new List<TileField>(selectedFieldItems));
        }

        /// <summary>
        /// Opens the field chooser with every field the put board offers, each checked if it is in
        /// the stored list. On OK, the chosen fields and the all-fields flag are applied to both
        /// boards and stored.
        /// </summary>
        private void ContextMenuTileFields_OnClick(object sender, EventArgs e)
        {
            List<TileFieldItem> fieldItemList = new List<TileFieldItem>();
            foreach (TileField f in this._putViewModel.AvailableTileFields)
            {
                fieldItemList.Add(new TileFieldItem(f, this._moduleProperties.TileFields.Contains(f)));
            }

            TileFieldsSelectorForm tileFieldsSelector = new TileFieldsSelectorForm(fieldItemList, this._moduleProperties.AllTileFields);
            DialogResult tileFieldSelectorResult = tileFieldsSelector.ShowDialog();
            if (tileFieldSelectorResult == DialogResult.OK)
            {
                bool allFields = tileFieldsSelector.AllTileFieldsSelected;
                List<TileFieldItem> allSelectedFields = tileFieldsSelector.SelectedTileFields;
                List<TileField> selectedFields = new List<TileField>();
                foreach (var t in allSelectedFields)
                {
                    selectedFields.Add(t.Field);
                }

                this.SelectTileFields(allFields, selectedFields);
            }
        }

        private void ContextShowPriceMovement_OnClick(object sender, EventArgs e)
        {
            // Toggles the stored flag and copies it to both boards.
            this._moduleProperties.DisplayPriceMovement = !this._moduleProperties.DisplayPriceMovement;
            this._callViewModel.DisplayPriceMovement = this._moduleProperties.DisplayPriceMovement;
            this._putViewModel.DisplayPriceMovement = this._moduleProperties.DisplayPriceMovement;
        }

        private void ContextMenuShowPremiums_OnClick(object sender, EventArgs e)
        {
            this.SwitchButtonValueTypesTo(ButtonValueType.Premium);
        }

        private void ContextMenuShowPrices_OnClick(object sender, EventArgs e)
        {
            this.SwitchButtonValueTypesTo(ButtonValueType.Price);
        }

        /// <summary>
        /// Launches the module behind the clicked menu item for the stored instrument, which needs
        /// a selected account. The amount is 0 when none is set, and the launch location is the
        /// clicked tile, or the module itself.
        /// </summary>
        protected internal void ContextMenuModule_OnClick(object sender, EventArgs e)
        {
            InstrumentData instrument = this._moduleProperties.Instrument;
            if (instrument != null && this._clientAccountSelector.SelectedAccountId != null)
            {
                OptionTileControl optionTileControl = this.ModuleContextMenuStrip.SourceControl as OptionTileControl;
                ContractParameters contract = optionTileControl == null || optionTileControl.ViewModelItem == null ? null : optionTileControl.ViewModelItem.CreateContractParameters();
                IList<ContractParameters> contracts = contract == null ? null : new[] { contract };

                // Use the IB no touch instrument for a no touch contract.
                if (instrument.Type == InstrumentTypes.InstrumentMs2BinaryIndex && contract != null && 
                    contract.StrategyType == ForexOptionStrategyTypes.IBNoTouch)
                {
                    instrument = this.Shell.Instruments.GetInstrument(instrument, InstrumentTypes.InstrumentMs2BinaryStock, InstrumentOptions.None);
                }

                this._uiHelper.LaunchModule(
                    sender as ToolStripMenuItem, 
                    new[] { instrument }, 
                    contracts, 
                    this._allocationKeySelector.SelectedAllocationKey, 
                    this._clientAccountSelector.SelectedAccountId, 
                    this._amount.HasValue ? this._amount.Value : 0.0, 
                    this.ModuleStatistics, 
                    ModuleLaunchHelper.LocationOf(optionTileControl != null ? (Control)optionTileControl : this), 
                    this._clientAccountSelector.SelectedClientId);
            }
        }

        /// <summary>
        /// This method switches the button value type of both boards and refreshes the headings.
        /// </summary>
        private void SwitchButtonValueTypesTo(ButtonValueType type)
        {
            // The property is set first because RefreshBoardHeadings reads it to choose the price
            // or premium labels.
            this._moduleProperties.ButtonValueType = type;
            this.RefreshBoardHeadings();

            this._putViewModel.ButtonValueType = type;
            this._callViewModel.ButtonValueType = type;
        }

        // ================================
        // ==  D R A G    D R O P      ==
        // ================================

        /// <summary>
        /// DragEnter event handler called when drag operation enter the Module area.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Drag event arguments.</param>
        private void ForexOptionsBoardDragEnter(object sender, DragEventArgs e)
        {
            // Copy is offered when the data holds a tradable instrument for the legal types and
            // strategies. It is withheld only when the first extracted instrument does not fit the
            // current strategy, so a failed or empty extraction still gets Copy.
            if (UIHelper.HasInstruments(e.Data, this.LegalOptionInstrumentTypes, InstrumentOptions.OnlyTradable, this.LegalOptionStrategyTypes))
            {
                InstrumentDataList instrumentList;
                if (UIHelper.GetInstrumentsFromDataObject(
                        e.Data,
                        this.LegalOptionInstrumentTypes,
                        InstrumentOptions.OnlyTradable,
                        -1,
                        this.LegalOptionStrategyTypes,
                        out instrumentList) &&
                    instrumentList.Count > 0)
                {
                    InstrumentData instrumentData = instrumentList[0];
                    if (!this._forexStrategyAndInstrumentTypeValidator.IsCompatible(this._strategySelector.StrategyType, instrumentData.LegalInstrumentTypes))
                    {
                        return;
                    }
                }
                e.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// DragDrop event handler called when dragged object is dropped onto the Module area.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Drag event arguments.</param>
        private void ForexOptionsBoardDragDrop(object sender, DragEventArgs e)
        {
            // Dropped data follows the same path as paste.
            this.AddInstrumentsFromDataObject(e.Data);
        }

        private void ForexOptionsBoardSizeChanged(object sender, EventArgs e)
        {
            // Re-centres the spot price panel over the boards after every resize.
            this.RefreshSpotPricePanelLocation();
        }

        /// <summary>
        /// This method is used for instrument selection
        /// When instrument is selected on instrument selector
        /// a instrument needs to be set to Forex Options board feed
        /// because of the price updates on order bid, ask and trade price for symbol instrument 
        /// </summary>
        protected internal void InstrumentSelectorInstrumentSelected(object sender, CancelEventArgs e)
        {
            // A null selection is ignored. Otherwise the instrument is applied with dependent
            // controls refreshed and then sent to linked modules.
            if (this._instrumentSelector.SelectedInstrumentData == null)
            {
                return;
            }

            InstrumentData instrumentData = this._instrumentSelector.SelectedInstrumentData;

            this.SelectInstrument(instrumentData, this._moduleProperties.Instrument, true);

            InstrumentContract instrumentContract = null;
            if (instrumentData != null)
            {
                instrumentContract = new InstrumentContract(instrumentData, null);
            }

            this.ModuleLinkingNotify(instrumentContract);
        }

        protected internal void AccountSelectorAccountSelected(object sender, EventArgs e)
        {
            // Both boards, the stored properties and the allocation selector take the new account,
            // and the amount is revalidated if set. Strategies are then rebuilt for the account
            // and the instrument is re-resolved for its types, before the panel and the linked
            // modules are updated.
            this._putViewModel.AccountId = this._clientAccountSelector.SelectedAccountId;
            this._callViewModel.AccountId = this._clientAccountSelector.SelectedAccountId;
            this._moduleProperties.ClientId = this._clientAccountSelector.SelectedClientId;
            this._moduleProperties.Account = this._clientAccountSelector.SelectedAccountId;

            this._allocationKeySelector.Account = this._clientAccountSelector.SelectedAccount;

            if (this._amount.HasValue)
            {
                this._validator.Validate(this._amount, this._contractSize, this.GetTradeValidationData());
            }
            this.SetupStrategies(this._moduleProperties.Strategy);

            // false makes UpdateInstrument carry on even with no instrument selected, so it falls
            // back to the default symbol.
            this.UpdateInstrument(false);

            this.UpdatePanelVisibility();
            this.RefreshSpotPricePanelLocation();

            this.ModuleLinkingNotify(this._clientAccountSelector.SelectedAccount);
        }

        /// <summary>
        /// Re-resolves the selected instrument for the current account and strategy. It drops to no
        /// instrument when the account allows none of the types.
        /// </summary>
        private void UpdateInstrument(bool breakWhenInstrumentNotSelected)
        {
            InstrumentData instrument = this._instrumentSelector.SelectedInstrumentData;
            if (instrument == null && breakWhenInstrumentNotSelected)
            {
                return;
            }

            InstrumentTypes instrumentTypes = this.GetInstrumentType();
            ForexOptionStrategyTypes strategy = this.UpdateWithStrategy(ref instrumentTypes, this._moduleProperties.Strategy);
            if (instrument != null && instrumentTypes == 0)
            {
                // req #1427861 - if instrument is set to valid instrument but
                //  user has no authorization for that instrument type
                //  change instrument selection to no instrument
                this.SetNoInstrument(instrument);
            }
            else
            {
                this.UpdateInstrument(instrument, instrumentTypes, strategy, true);
            }
        }

        /// <summary>
        /// Keeps the instrument visible in the selector, resolved for all legal types, while
        /// clearing the stored instrument and resetting the strategy to the mode default. With the
        /// contract size at 0, the next RefreshAmount zeroes the amount fields, and the boards are
        /// refreshed with no instrument.
        /// </summary>
        private void SetNoInstrument(InstrumentData instrument)
        {
            instrument = this.Shell.Instruments.GetInstrument(
                instrument,
                this.LegalOptionInstrumentTypes,
                InstrumentOptions.None);

            this._moduleProperties.Strategy = this._moduleProperties.DefaultStrategy;

            this._instrumentSelector.BeginInit();
            this._instrumentSelector.ChangeInstrumentTypes(this.LegalOptionInstrumentTypes);
            this._instrumentSelector.ChangeStrategyTypes(this._moduleProperties.DefaultStrategy);
            this._instrumentSelector.ChangeFilter(new TradableInstrumentTypeFilter(this.LegalOptionInstrumentTypes));
            this._instrumentSelector.SetCurrentItemImageIndex(ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.FxOption)));
            this._instrumentSelector.EndInit();

            this._instrumentSelector.SetSelectedInstrumentData(instrument);

            this._moduleProperties.Instrument = null;

            this._amount = this._defaultAmount;
            this._contractSize = 0.0;

            this.RefreshBoardHeadings();
            this.RefreshBoardContracts();
            this.SetupStrategies(this._moduleProperties.Strategy);
        }

        /// <summary>
        /// Stores the strategy and reconfigures the selector for the given types and strategy. It
        /// then selects the instrument resolved for those types, or the default symbol when none is
        /// given. If nothing ends up selected, the selector's first item is tried.
        /// </summary>
        private void UpdateInstrument(InstrumentData instrument, InstrumentTypes instrumentTypes, ForexOptionStrategyTypes strategy, bool updateOtherControls)
        {
            this._moduleProperties.Strategy = strategy;

            this._instrumentSelector.BeginInit();
            this._instrumentSelector.ChangeInstrumentTypes(instrumentTypes);
            this._instrumentSelector.ChangeStrategyTypes(strategy);
            this._instrumentSelector.ChangeFilter(new TradableInstrumentTypeFilter(instrumentTypes));
            this._instrumentSelector.EndInit();

            InstrumentData id;
            if (instrument == null)
            {
                id = this.Shell.Instruments.GetInstrument(DefaultInstrumentSymbol, instrumentTypes);
            }
            else
            {
                id = this.Shell.Instruments.GetInstrument(instrument, instrumentTypes, InstrumentOptions.None);
            }

            if (InstrumentIsCompatible(id))
            {
                this.SelectInstrument(id, updateOtherControls);
            }

            if (this._instrumentSelector.SelectedInstrumentData == null && this._instrumentSelector.Items.Count > 0)
            {
                id = this._instrumentSelector.Items[0] as InstrumentData;

                if (InstrumentIsCompatible(id))
                {
                    this.SelectInstrument(id, updateOtherControls);
                }
            }
        }

        private void AllocationKeySelectorAllocationKeySelectionChanged(object sender, AllocationKeyChangedEventArgs e)
        {
            // Picking the create entry opens the allocation key editor; the selection is
            // revalidated either way.
            if (e.IsCreateItemSelected)
            {
                this.Shell.LaunchModule("TradeAllocation.AllocationKeyEditor.Display", null, LaunchState.Create, this.ModuleStatistics, null);
            }

            this._validator.Validate(this._amount, this._contractSize, this.GetTradeValidationData());
        }

        private void StrategySelectorSelectionChanged(object sender, EventArgs e)
        {
            // Acts only on a real change. The amount returns to _defaultAmount, normally null, so
            // a new default is computed, and the Strategy setter updates the boards and
            // re-resolves the instrument.
            if (this.Strategy != this._strategySelector.StrategyType)
            {
                this._amount = this._defaultAmount;
                this.Strategy = this._strategySelector.StrategyType;
                if (this._moduleProperties.Instrument != null)
                {
                    this.ModuleLinkingNotify(new InstrumentContract(this._moduleProperties.Instrument, null));
                }

                this.UpdatePanelVisibility();
                this.RefreshSpotPricePanelLocation();
                this.RefreshBoardHeadings();
            }
        }

        /// <summary>
        /// Only the two paired values are handled. Call|Put gives the put board Put and the call
        /// board Call; the IB pair gives the put board one-touch and the call board no-touch. Any
        /// other value, including a single strategy, leaves the boards unchanged and shows a
        /// message.
        /// </summary>
        private void UpdateViewModelStrategy(ForexOptionStrategyTypes strategy)
        {
            switch (strategy)
            {
                case ForexOptionStrategyTypes.Call | ForexOptionStrategyTypes.Put:
                    {
                        this._putViewModel.Strategy = ForexOptionStrategyTypes.Put;
                        this._callViewModel.Strategy = ForexOptionStrategyTypes.Call;
                        break;
                    }
                case ForexOptionStrategyTypes.IBOneTouch | ForexOptionStrategyTypes.IBNoTouch:
                    {
                        this._putViewModel.Strategy = ForexOptionStrategyTypes.IBOneTouch;
                        this._callViewModel.Strategy = ForexOptionStrategyTypes.IBNoTouch;
                        break;
                    }
                default:
                    {
                        this.ShellShowMessage(Strings.CannotSelectForexOptionsStrategy, ModuleMessageId);
                    }
                    break;
            }
        }

        /// <summary>
        /// Debounces amount edits. An edit applies at once if the previous event was more than 400
        /// ms ago; otherwise the timer retries. The tick is recorded after the attempt, so a burst
        /// of quick edits keeps postponing the update. With edits at 0 and 100 ms, the first
        /// applies at once and the second at the first timer tick after 500 ms.
        /// </summary>
        private void AmountSelectorAmountSelected(object sender, EventArgs e)
        {
            bool directlyUpdated = this.AmountUpdateIfNoneRecent();
            if (!directlyUpdated)
            {
                this.amountUpdateTimer.Start();
            }

            this._amountLastUpdatedTick = Environment.TickCount;
        }

        /// <summary>
        /// Retries on each tick, at the default WinForms interval of 100 ms since none is set here,
        /// and stops once the update goes through.
        /// </summary>
        private void AmountUpdateTimerTick(object sender, EventArgs e)
        {
            if (this.AmountUpdateIfNoneRecent())
            {
                this.amountUpdateTimer.Stop();
            }
        }

        protected internal bool AmountUpdateIfNoneRecent()
        {
            // Returns true when the update was applied. The subtraction gives the elapsed time
            // even across TickCount wraparound, because int subtraction wraps as well.
            var delay = Environment.TickCount - this._amountLastUpdatedTick;
            if (delay > AmountSelectorDelayMillis)
            {
                // GUI has been updated, update the state in this object and do certain non-trivial things.
                this._amount = this._amountSelector.Amount;

                // Validate the amount and the account for amount capability.
                this._validator.Validate(this._amount, this._contractSize, this.GetTradeValidationData());

                // Both boards take the new amount. The properties keep it, together with the
                // selected instrument, only when a value exists.
                this._putViewModel.Amount = this._amount;
                this._callViewModel.Amount = this._amount;

                // Save module properties.
                if (this._amount.HasValue)
                {
                    this._moduleProperties.Instrument = this._instrumentSelector.SelectedInstrumentData;
                    this._moduleProperties.Amount = this._amount.Value;
                }

                return true;
            }

            return false; // Not directly updated.
        }

        private void ResetScrollBtnClick(object sender, EventArgs e)
        {
            // Scrolls both boards back to their highlighted position.
            this._putViewModel.ResetScrollToHighlight();
            this._callViewModel.ResetScrollToHighlight();
        }

        // ==============================
        // == Private Member Functions ==
        // ==============================
        private ForexOptionStrategyTypes Strategy
        {
            get
            {
                return this._moduleProperties.Strategy;
            }

            set
            {
                // Setting a different value stores it, retargets the boards and re-resolves the
                // instrument; an equal value does nothing.
                if (this.Strategy != value)
                {
                    this._moduleProperties.Strategy = value;
                    this.UpdateViewModelStrategy(value);
                    this.UpdateInstrument(false);
                }
            }
        }

        /// <summary>
        /// Gathers what the validator needs; group accounts are left out of the allocated accounts.
        /// </summary>
        private TradeValidationData GetTradeValidationData()
        {
            TradeValidationData validationData = new TradeValidationData
                {
                    Account = this._clientAccountSelector.SelectedAccount,
                    Instrument = this._instrumentSelector.SelectedInstrumentData,
                    AllocationKey = this._allocationKeySelector.SelectedAllocationKey,
                    AllocatedAccounts = this._clientAccountSelector.Accounts.Where(acc => !acc.IsGroup).ToList()
                };

            return validationData;
        }

        /// <summary>
        /// Initializes spot price panel location according to boards.
        /// </summary>
        /// <remarks>
        /// Need to hide the Spot price textbox on the page initialization (this action causes warning on Module start),
        /// then set the width for the separating panel, refresh it and then set the correct location for the Spot rate panel.
        /// </remarks>
        private void InitializeSpotPricePanel()
        {
            this._spotPriceTextbox.Visible = false;
            this._resetScrollBtn.Visible = false;

            Size putPanelSize = this._putBoard.SpotPricePanelSpaceSize;
            Size callPanelSize = this._callBoard.SpotPricePanelSpaceSize;

            // The overlay spans both boards' spot price areas minus the margin, so widths of 200
            // and 200 give 375. Its height is the smaller of the two.
            const int SeparationPanelMargin = 25;

            // Setup the spot price transparent panel.
            this._spotPricePanel.Visible = true;
            this._spotPricePanel.Size = new Size(
                putPanelSize.Width + callPanelSize.Width - SeparationPanelMargin,
                Math.Min(putPanelSize.Height, callPanelSize.Height));
            this._spotPricePanel.Refresh();

            this.RefreshSpotPricePanelLocation();

            this._spotPriceTextbox.Visible = true;
            this._resetScrollBtn.Visible = true;
        }

        /// <summary>
        /// Refreshes the location of the spot price panel. Keeps it in the middle of the boards.
        /// </summary>
        private void RefreshSpotPricePanelLocation()
        {
            this.SenseRefreshSpotPricePanelLocationInvoked++;
            // Centres the panel horizontally over the board layout, 2 pixels below its top. A
            // layout at X 0 that is 800 wide, with a 375-wide panel, gives X 400 - 187 = 213,
            // since the halves use integer division.
            this._spotPricePanel.Location = new Point(
                this._boardsLayout.Location.X + (this._boardsLayout.Width / 2) - (this._spotPricePanel.Width / 2),
                this._boardsLayout.Top + 2);
        }

        private void InitializeViewModels()
        {
            // Only the put view model's events are subscribed, so it alone supplies the spot price
            // and the contract size to the module.
            this._putViewModel = new OptionsBoardViewModel(PutCallType.Put);
            this._callViewModel = new OptionsBoardViewModel(PutCallType.Call);

            this._putBoard.ViewModel = this._putViewModel;
            this._callBoard.ViewModel = this._callViewModel;

            this._putViewModel.PropertyChanged += this.PutViewModelPropertyChanged;
            this._putViewModel.LayoutChanged += this.PutViewModelLayoutChanged;
        }

        /// <summary>
        /// Initializes the feed managers.
        /// </summary>
        /// <remarks>
        /// Feed manager is created passing Forex Options feed and one of the view models
        /// (Call or Put).
        /// Feed managers represent direct mini data handlers for its own board.
        /// </remarks>
        private void InitializeFeedManagers()
        {
            // Both managers share the one feed, and each feeds its own board.
            this._putFeedManager = new OptionsBoardFeedManager(this._forexOptionsBoardFeed, this._putViewModel);
            this._callFeedManager = new OptionsBoardFeedManager(this._forexOptionsBoardFeed, this._callViewModel);

            this._putFeedManager.ErrorStateChanged += this.FeedManagerErrorStateChanged;
            this._callFeedManager.ErrorStateChanged += this.FeedManagerErrorStateChanged;
        }

        private void FeedManagerErrorStateChanged(object sender, EventArgs e)
        {
            // One message covers both managers: it is shown while either is in error and hidden
            // once both are clear.
            bool errorState = this._callFeedManager.ErrorState || this._putFeedManager.ErrorState;
            if (errorState)
            {
                this.ShellShowMessage(Strings.ErrorWithForexOptionsBoardFeed, ModuleMessageId);
            }
            else
            {
                this.ShellHideMessage(false);
            }
        }

        /// <summary>
        /// This method is handling the view model layout's contract changes.
        /// </summary>
        protected internal void PutViewModelLayoutChanged(object sender, EventArgs e)
        {
            // Each layout change on the put board re-reads the contract size; see
            // UpdateAmountsAndContractSize.
            this.UpdateAmountsAndContractSize();
        }

        /// <summary>
        /// Runs only once the put board has contracts. The contract size is then taken from it, a
        /// missing amount is defaulted, and the amount display is refreshed.
        /// </summary>
        private void UpdateAmountsAndContractSize()
        {
            // If new contracts are available, update the fields that are relying on this.
            if (this._putViewModel.HasContracts)
            {
                this._contractSize = this._putViewModel.ContractSize;
                if (this._amount == null)
                {
                    this._amount = this.GetDefaultAmount();
                }

                this.RefreshAmount();
            }
        }

        private double GetDefaultAmount()
        {
            // The shell's default amount for the selected instrument, rounded by
            // ContractSizeHelper to the current contract size.
            double defaultAmount = this.Shell.Instruments.GetDefaultAmount(this._instrumentSelector.SelectedInstrumentData);
            return ContractSizeHelper.RoundAmountToContractSizeMultiple(defaultAmount, this._contractSize);
        }

        /// <summary>
        /// This method handles certain (specified) property change events in the view model assigned to Put board.
        /// </summary>
        private void PutViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SpotPrice":
                    // Shows the put board's spot price with that board's number of decimals; other
                    // property changes are ignored.
                    this._spotPriceTextbox.Text = Formatting.FormatPrice(this._putViewModel.SpotPrice, this._putViewModel.Decimals);
                    break;
            }
        }

        // ======================
        // == INSTRUMENT CONTAINER ==
        // ======================

        private void CopySelectionToClipboard(ContractParameters contract)
        {
            // Copies nothing when no instrument is selected.
            if (this._instrumentSelector.SelectedInstrumentData != null)
            {
                DragAssist dragAssist = new DragAssist();
                dragAssist.Add(this._instrumentSelector.SelectedInstrumentData.GetPersistData());

                if (contract != null)
                {
                    dragAssist.AddContractParameters(contract);
                }

                dragAssist.DoClipboard();
            }
        }

        private void PasteInstrumentsFromClipboard()
        {
            this.AddInstrumentsFromDataObject(Clipboard.GetDataObject());
        }

        /// <summary>
        /// Takes the first tradable instrument in the data and ignores it if it is already
        /// selected. Layout and data refresh on both feed managers is switched off while the
        /// strategy and the instrument change, and switched back on afterwards. When the instrument
        /// implies a strategy, the strategy is switched first.
        /// </summary>
        public void AddInstrumentsFromDataObject(IDataObject dataObject)
        {
            InstrumentDataList instrumentList;
            if (this._uiHelper.GetInstrumentsFromDataObject(
                    dataObject,
                    this.LegalOptionInstrumentTypes,
                    InstrumentOptions.OnlyTradable,
                    -1,
                    this.LegalOptionStrategyTypes,
                    out instrumentList) && instrumentList.Count > 0)
            {
                InstrumentData instrument = instrumentList[0];

                if (!instrument.Equals(this._instrumentSelector.SelectedInstrumentData))
                {
                    this._putFeedManager.AllowRefreshLayoutAndDataSubscriptions = false;
                    this._callFeedManager.AllowRefreshLayoutAndDataSubscriptions = false;
                    if (InstrumentIsCompatible(instrument))
                    {
                        ForexOptionStrategyTypes strategy = this.GetStrategyTypeFromInstrument(instrument.Type);
                        if (strategy != 0)
                        {
                            this.Strategy = strategy;
                        }
                    }

                    this.SelectInstrument(instrument, true);
                    this._putFeedManager.AllowRefreshLayoutAndDataSubscriptions = true;
                    this._callFeedManager.AllowRefreshLayoutAndDataSubscriptions = true;

                    this.ModuleLinkingNotify(new InstrumentContract(instrument, null));
                }
            }
        }

        // ======================
        // == DATA RETRIEVING ==
        // ======================

        /// <summary>
        /// This method performs setting the Forex Options instrument on each of
        /// the View Models(Call/Put).
        /// It sends the tile data feed (for different type on each View Model) to
        /// the View Models.
        /// </summary>
        private void RefreshBoardContracts()
        {
            // Clears any message first. Each board then gets its own instrument, resolved from the
            // spot instrument for that board's instrument type. With no instrument, or one that
            // does not fit the selected strategy, both boards get null, and a mismatch also shows
            // a message. Display settings, trading state, validity and amount are then copied to
            // both boards.
            this.ShellHideMessage(false);
            this.SenseRefreshBoardContractsInvoked++;

            InstrumentData instrument = this._moduleProperties.Instrument;
            if (instrument == null)
            {
                this._putViewModel.Instrument = null;
                this._callViewModel.Instrument = null;
            }
            else if (!this._forexStrategyAndInstrumentTypeValidator.IsCompatible(this._strategySelector.StrategyType, instrument.LegalInstrumentTypes))
            {
                this.ShellShowMessage(string.Format(Strings.ErrorStrategyAndInstrumentNotCompatible, instrument.Symbol, StringHelper.GetString(this._strategySelector.StrategyType)), ModuleConfigurationMessageId);
                this._putViewModel.Instrument = null;
                this._callViewModel.Instrument = null;
            }
            else
            {
                // Find out the right InstrumentData (Put or Call) and assign this to the appropriate View Model.
                this._putViewModel.Instrument = this.Shell.Instruments.GetInstrument(instrument, this._putViewModel.InstrumentType, InstrumentOptions.None);
                this._callViewModel.Instrument = this.Shell.Instruments.GetInstrument(instrument, this._callViewModel.InstrumentType, InstrumentOptions.None);
            }

            this._putViewModel.ButtonValueType = this._moduleProperties.ButtonValueType;
            this._callViewModel.ButtonValueType = this._moduleProperties.ButtonValueType;

            this._putViewModel.DisplayPriceMovement = this._moduleProperties.DisplayPriceMovement;
            this._callViewModel.DisplayPriceMovement = this._moduleProperties.DisplayPriceMovement;

            this.RefreshTradingState();
            this.RefreshValidFlags();

            this._putViewModel.Amount = this._amount;
            this._callViewModel.Amount = this._amount;
        }

        /// <summary>
        /// This method refreshes the board's axis headings.
        /// </summary>
        private void RefreshBoardHeadings()
        {
            // Labels are picked by display mode and strategy pair, and other strategies leave the
            // titles empty. For the IB pair the price axis reads barrier instead of strike.
            this.SenseRefreshBoardHeadingsInvoked++;
            InstrumentData selectedInstrument = this._moduleProperties.Instrument;

            string putTitleText = string.Empty;
            string callTitleText = string.Empty;
            string priceAxisText = Strings.ForexOptionBoardPriceAxisStrikeText;

            if (selectedInstrument != null)
            {
                if (this._moduleProperties.ButtonValueType == ButtonValueType.Premium)
                {
                    // Premium selected.
                    if (this._moduleProperties.Strategy == (ForexOptionStrategyTypes.Call | ForexOptionStrategyTypes.Put))
                    {
                        putTitleText = Strings.ForexOptionBoardPutPremiumLabel;
                        callTitleText = Strings.ForexOptionBoardCallPremiumLabel;
                    }
                    else if (this._moduleProperties.Strategy == (ForexOptionStrategyTypes.IBOneTouch | ForexOptionStrategyTypes.IBNoTouch))
                    {
                        putTitleText = Strings.ForexOptionBoardOneTouchPremiumLabel;
                        callTitleText = Strings.ForexOptionBoardNoTouchPremiumLabel;
                        priceAxisText = Strings.ForexOptionBoardPriceAxisBarrierText;
                    }
                }
                else
                {
                    // Price selected.
                    if (this._moduleProperties.Strategy == (ForexOptionStrategyTypes.Call | ForexOptionStrategyTypes.Put))
                    {
                        putTitleText = Strings.ForexOptionBoardPutPriceLabel;
                        callTitleText = Strings.ForexOptionBoardCallPriceLabel;
                    }
                    else if (this._moduleProperties.Strategy == (ForexOptionStrategyTypes.IBOneTouch | ForexOptionStrategyTypes.IBNoTouch))
                    {
                        putTitleText = Strings.ForexOptionBoardOneTouchPriceLabel;
                        callTitleText = Strings.ForexOptionBoardNoTouchPriceLabel;
                        priceAxisText = Strings.ForexOptionBoardPriceAxisBarrierText;
                    }
                }

                // The symbol is split after its third character, so EURUSD gives EUR and USD,
                // which become the two format arguments of both titles.
                string currencyPair = selectedInstrument.Symbol.Substring(0, 3);
                string currencyPortfolio = selectedInstrument.Symbol.Substring(3);

                putTitleText = string.Format(putTitleText, currencyPair, currencyPortfolio);
                callTitleText = string.Format(callTitleText, currencyPair, currencyPortfolio);
            }

            this._putBoard.Title = putTitleText;
            this._callBoard.Title = callTitleText;
            this._putBoard.PriceAxisText = priceAxisText;
            this._callBoard.PriceAxisText = priceAxisText;
        }

        // ===========================
        // == MODULE LINKING STUFF ==
        // ==========================

        private void ModuleLinkingNotify(Account data)
        {
            // An outgoing account notification is skipped before initialization, when there is no
            // notifier, or while the notifier reports itself active.
            if (!this.IsInitialized)
            {
                return;
            }

            if (this._accountNotifier == null)
            {
                return;
            }

            if (this._accountNotifier.IsActive)
            {
                return;
            }

            this._accountNotifier.Notify(data, ClientStationEvent.ModuleLinking_AccountReceived, this.Host, this);
        }

        private void ModuleLinkingNotify(InstrumentContract data)
        {
            // Same guards as the account overload, applied to instrument contracts.
            if (!this.IsInitialized)
            {
                return;
            }

            if (this._instrumentNotifier == null)
            {
                return;
            }

            if (this._instrumentNotifier.IsActive)
            {
                return;
            }

            this._instrumentNotifier.Notify(data, ClientStationEvent.ModuleLinking_InstrumentContractReceived, this.Host, this);
        }

        /// <summary>
        /// Handles an incoming instrument contract. Null and FX option instruments clear the
        /// selection, and an instrument that maps to a strategy pair switches to that pair and is
        /// selected. Otherwise the instrument is resolved for the current types, then for the
        /// mode's default strategy, and cleared if neither fits.
        /// </summary>
        private void HandleChanged(InstrumentContract instrument)
        {
            if (instrument != null)
            {
                InstrumentData instrumentData = instrument.Instrument;
                if (instrumentData.Type == InstrumentTypes.InstrumentFxOptions || 
                    instrumentData.Type == InstrumentTypes.InstrumentFxOptionCall ||
                    instrumentData.Type == InstrumentTypes.InstrumentFxOptionPut)
                {
                    this.SelectInstrument(null, false);
                    return;
                }

                ForexOptionStrategyTypes strategyType = this.GetStrategyTypeFromInstrument(instrumentData.Type);

                InstrumentData id;
                InstrumentTypes instrumentTypes;

                if (strategyType == (ForexOptionStrategyTypes.Call | ForexOptionStrategyTypes.Put) || strategyType == (ForexOptionStrategyTypes.IBOneTouch | ForexOptionStrategyTypes.IBNoTouch))
                {
                    this.Strategy = strategyType;
                    this.SelectInstrument(instrumentData, true);
                }
                else
                {
                    instrumentTypes = this.GetInstrumentType();
                    this.UpdateWithStrategy(ref instrumentTypes);

                    id = this.Shell.Instruments.GetInstrument(instrumentData, instrumentTypes, InstrumentOptions.None);

                    if (InstrumentIsCompatible(id) && id.IsTradableAs(instrumentTypes))
                    {
                        this.SelectInstrument(id, true);
                    }
                    else
                    {
                        instrumentTypes = this.GetInstrumentType();
                        strategyType = this.UpdateWithStrategy(ref instrumentTypes, this._moduleProperties.DefaultStrategy);

                        id = this.Shell.Instruments.GetInstrument(instrumentData, instrumentTypes, InstrumentOptions.None);

                        if (InstrumentIsCompatible(id) && id.IsTradableAs(instrumentTypes))
                        {
                            // The strategy is stored directly rather than through the Strategy
                            // setter, so the boards and the selector are updated explicitly next.
                            this._moduleProperties.Strategy = strategyType;
                            this.UpdateViewModelStrategy(strategyType);
                            this.UpdateInstrument(id, instrumentTypes, strategyType, true);
                        }
                        else
                        {
                            this.SelectInstrument(null, false);
                        }
                    }
                }
            }
            else
            {
                this.SelectInstrument(null, false);
            }
        }

        private void UpdateWithStrategy(ref InstrumentTypes instrumentTypes)
        {
            this.UpdateWithStrategy(ref instrumentTypes, this._moduleProperties.Strategy);
        }

        /// <summary>
        /// Masks the strategy to the legal ones, falling back first to Call|Put and then to the IB
        /// pair. The instrument types are narrowed to FX pairs for Call|Put, to the binary index
        /// type for the IB pair, and left alone for any other value. For example, the IB pair with
        /// only Call|Put legal becomes Call|Put and narrows the types to InstrumentPairFx.
        /// </summary>
        private ForexOptionStrategyTypes UpdateWithStrategy(ref InstrumentTypes instrumentTypes, ForexOptionStrategyTypes strategy)
        {
            strategy &= this.LegalOptionStrategyTypes;

            if (strategy == 0)
            {
                strategy = (ForexOptionStrategyTypes.Call | ForexOptionStrategyTypes.Put) & this.LegalOptionStrategyTypes;
            }

            if (strategy == 0)
            {
                strategy = (ForexOptionStrategyTypes.IBOneTouch | ForexOptionStrategyTypes.IBNoTouch) & this.LegalOptionStrategyTypes;
            }

            if (strategy == (ForexOptionStrategyTypes.Call | ForexOptionStrategyTypes.Put))
            {
                instrumentTypes &= InstrumentTypes.InstrumentPairFx;
            }
            else if (strategy == (ForexOptionStrategyTypes.IBOneTouch | ForexOptionStrategyTypes.IBNoTouch))
            {
                instrumentTypes &= InstrumentTypes.InstrumentMs2BinaryIndex;
            }

            return strategy;
        }

        /// <summary>
        /// Maps an instrument type to strategy pairs, each only when both members of the pair are
        /// legal. FX pairs give Call|Put, either binary type gives the IB pair, an instrument with
        /// both kinds gives all four, and anything else gives 0. InstrumentMs2BinaryStock with only
        /// IBOneTouch legal gives 0.
        /// </summary>
        private ForexOptionStrategyTypes GetStrategyTypeFromInstrument(InstrumentTypes instrumentTypes)
        {
            ForexOptionStrategyTypes strategy = 0;

            if (this.LegalOptionStrategyTypes == 0)
            {
                return strategy;
            }

            bool isRegularInstrument = (instrumentTypes & InstrumentTypes.InstrumentPairFx) == InstrumentTypes.InstrumentPairFx &&
                                       (this.LegalOptionStrategyTypes & (ForexOptionStrategyTypes.Call | ForexOptionStrategyTypes.Put)) == (ForexOptionStrategyTypes.Call | ForexOptionStrategyTypes.Put);

            bool isIbInstrument = (instrumentTypes & (InstrumentTypes.InstrumentMs2BinaryIndex | InstrumentTypes.InstrumentMs2BinaryStock)) != 0 &&
                                  (this.LegalOptionStrategyTypes & (ForexOptionStrategyTypes.IBOneTouch | ForexOptionStrategyTypes.IBNoTouch)) == (ForexOptionStrategyTypes.IBOneTouch | ForexOptionStrategyTypes.IBNoTouch);

            if (isRegularInstrument && isIbInstrument)
            {
                return ForexOptionStrategyTypes.Call | ForexOptionStrategyTypes.Put | ForexOptionStrategyTypes.IBOneTouch | ForexOptionStrategyTypes.IBNoTouch;
            }

            if (isRegularInstrument)
            {
                return ForexOptionStrategyTypes.Call | ForexOptionStrategyTypes.Put;
            }

            if (isIbInstrument)
            {
                return ForexOptionStrategyTypes.IBOneTouch | ForexOptionStrategyTypes.IBNoTouch;
            }

            return strategy;
        }

        private InstrumentTypes GetInstrumentType()
        {
            // Once the account selector is initialized, its selected account decides. Before that,
            // the stored account or else the client's default account is looked up, and finding
            // neither gives None.
            if (this._clientAccountSelector.IsInitialized)
            {
                return this.LegalOptionInstrumentTypes & this._clientAccountSelector.SelectedAccount.LegalInstrumentTypes;
            }
            else
            {
                Account account = this._clientInformation.GetAccount(this._moduleProperties.Account);

                if (account == null)
                {
                    if (this._clientInformation.ClientInfo != null)
                    {
                        account = this._clientInformation.GetAccount(this._clientInformation.ClientInfo.DefaultAccountId);
                    }

                    if (account == null)
                    {
                        return InstrumentTypes.None;
                    }
                }

                return this.LegalOptionInstrumentTypes & account.LegalInstrumentTypes;
            }
        }

        /// <summary>
        /// Builds the control tree: a header flow panel with instrument, strategy, amount, account,
        /// flag and allocation groups, and a two-column table with the put board in column 0 and
        /// the call board in column 1. The transparent spot price panel is added before them. It
        /// also hooks drag and drop, the reset button, the allocation selector and the timer tick.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Label launchOptionModuleLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ForexOptionsBoard));
            this._midSpotLabel = new System.Windows.Forms.Label();
            this.LblInstrument = new System.Windows.Forms.Label();
            this._instrumentSelector = new InstrumentSelectorSingle();
            this._strategySelector = new StrategySelector();
            this.lblStrategy = new System.Windows.Forms.Label();
            this.lblAmount = new System.Windows.Forms.Label();
            this._amountSelector = new AmountSelector();
            this._clientAccountSelector = new ClientAccountSelector();
            this._launchOptionModuleCheckbox = new System.Windows.Forms.CheckBox();
            this._boardsLayout = new System.Windows.Forms.TableLayoutPanel();
            this._putBoard = new OptionsBoardControl();
            this._callBoard = new OptionsBoardControl();
            this._spotPricePanel = new System.Windows.Forms.Panel();
            this._spotPriceTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this._resetScrollBtnPanel = new System.Windows.Forms.Panel();
            this._resetScrollBtn = new System.Windows.Forms.Button();
            this._spotPriceTextboxPanel = new System.Windows.Forms.Panel();
            this._spotPriceTextbox = new System.Windows.Forms.TextBox();
            this.colorProvider = new ColorProvider(this.components);
            this.validationProvider = new ValidationProvider(this.components);
            this._headerFlowLayout = new System.Windows.Forms.FlowLayoutPanel();
            this._layoutInstrument = new System.Windows.Forms.FlowLayoutPanel();
            this._layoutStrategy = new System.Windows.Forms.FlowLayoutPanel();
            this._layoutAmount = new System.Windows.Forms.FlowLayoutPanel();
            this._layoutAccount = new System.Windows.Forms.FlowLayoutPanel();
            this._layoutFlags = new System.Windows.Forms.FlowLayoutPanel();
            this._allocationKeyPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.lbAllocation = new System.Windows.Forms.Label();
            this._allocationKeySelector = new AllocationKeySelector();
            this.amountUpdateTimer = new System.Windows.Forms.Timer(this.components);
            launchOptionModuleLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Panel midSpotPanel = new System.Windows.Forms.Panel();
            midSpotPanel.SuspendLayout();
            this._boardsLayout.SuspendLayout();
            this._spotPricePanel.SuspendLayout();
            this._spotPriceTableLayout.SuspendLayout();
            this._resetScrollBtnPanel.SuspendLayout();
            this._spotPriceTextboxPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.validationProvider).BeginInit();
            this._headerFlowLayout.SuspendLayout();
            this._layoutInstrument.SuspendLayout();
            this._layoutStrategy.SuspendLayout();
            this._layoutAmount.SuspendLayout();
            this._layoutAccount.SuspendLayout();
            this._layoutFlags.SuspendLayout();
            this._allocationKeyPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _launchOptionModuleLabel
            // 
            resources.ApplyResources(launchOptionModuleLabel, "_launchOptionModuleLabel");
            launchOptionModuleLabel.Name = "_launchOptionModuleLabel";
            // 
            // midSpotPanel
            // 
            midSpotPanel.Controls.Add(this._midSpotLabel);
            resources.ApplyResources(midSpotPanel, "midSpotPanel");
            midSpotPanel.Name = "midSpotPanel";
            // 
            // _midSpotLabel
            // 
            resources.ApplyResources(this._midSpotLabel, "_midSpotLabel");
            this._midSpotLabel.Name = "_midSpotLabel";
            // 
            // LblInstrument
            // 
            resources.ApplyResources(this.LblInstrument, "LblInstrument");
            this.LblInstrument.Name = "LblInstrument";
            // 
            // _instrumentSelector
            // 
            this._instrumentSelector.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this._instrumentSelector, "_instrumentSelector");
            this._instrumentSelector.Name = "_instrumentSelector";
            this._instrumentSelector.SelectorFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._instrumentSelector.ToolTipProvider = this.ModuleToolTip;
            // 
            // _strategySelector
            // 
            this._strategySelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this._strategySelector, "_strategySelector");
            this._strategySelector.Name = "_strategySelector";
            this._strategySelector.ToolTipProvider = this.ModuleToolTip;
            // 
            // lblStrategy
            // 
            resources.ApplyResources(this.lblStrategy, "lblStrategy");
            this.lblStrategy.Name = "lblStrategy";
            // 
            // lblAmount
            // 
            resources.ApplyResources(this.lblAmount, "lblAmount");
            this.lblAmount.Name = "lblAmount";
            // 
            // _amountSelector
            // 
            resources.ApplyResources(this._amountSelector, "_amountSelector");
            this._amountSelector.Increment = 1D;
            this._amountSelector.Name = "_amountSelector";
            // 
            // _clientAccountSelector
            // 
            resources.ApplyResources(this._clientAccountSelector, "_clientAccountSelector");
            this._clientAccountSelector.AllowDrop = true;
            this._clientAccountSelector.AccountSelectorToolTipProvider = this.ModuleToolTip;
            this._clientAccountSelector.ClientSelectorToolTipProvider = this.ModuleToolTip;
            this._clientAccountSelector.EnableAllClientsSelection = true;
            this._clientAccountSelector.Name = "_clientAccountSelector";
            // 
            // _launchOptionModuleCheckbox
            // 
            resources.ApplyResources(this._launchOptionModuleCheckbox, "_launchOptionModuleCheckbox");
            this._launchOptionModuleCheckbox.Checked = true;
            this._launchOptionModuleCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this._launchOptionModuleCheckbox.Name = "_launchOptionModuleCheckbox";
            this._launchOptionModuleCheckbox.UseVisualStyleBackColor = true;
            // 
            // _boardsLayout
            // 
            resources.ApplyResources(this._boardsLayout, "_boardsLayout");
            this._boardsLayout.Controls.Add(this._putBoard, 0, 0);
            this._boardsLayout.Controls.Add(this._callBoard, 1, 0);
            this._boardsLayout.Name = "_boardsLayout";
            // 
            // _putBoard
            // 
            resources.ApplyResources(this._putBoard, "_putBoard");
            this._putBoard.IsStrikeAxisOnLeft = false;
            this._putBoard.Name = "_putBoard";
            this._putBoard.Title = "";
            this._putBoard.ToolTipProvider = this.ModuleToolTip;
            // 
            // _callBoard
            // 
            resources.ApplyResources(this._callBoard, "_callBoard");
            this._callBoard.Name = "_callBoard";
            this._callBoard.Title = "";
            this._callBoard.ToolTipProvider = this.ModuleToolTip;
            // 
            // _spotPricePanel
            // 
            resources.ApplyResources(this._spotPricePanel, "_spotPricePanel");
            this._spotPricePanel.BackColor = System.Drawing.Color.Transparent;
            this._spotPricePanel.Controls.Add(this._spotPriceTableLayout);
            this._spotPricePanel.Name = "_spotPricePanel";
            // 
            // _spotPriceTableLayout
            // 
            resources.ApplyResources(this._spotPriceTableLayout, "_spotPriceTableLayout");
            this._spotPriceTableLayout.Controls.Add(midSpotPanel, 0, 0);
            this._spotPriceTableLayout.Controls.Add(this._resetScrollBtnPanel, 0, 1);
            this._spotPriceTableLayout.Controls.Add(this._spotPriceTextboxPanel, 1, 0);
            this._spotPriceTableLayout.Name = "_spotPriceTableLayout";
            this._spotPriceTableLayout.SetColumnSpan(this._resetScrollBtnPanel, 2);
            // 
            // _resetScrollBtnPanel
            // 
            this._resetScrollBtnPanel.Controls.Add(this._resetScrollBtn);
            resources.ApplyResources(this._resetScrollBtnPanel, "_resetScrollBtnPanel");
            this._resetScrollBtnPanel.Name = "_resetScrollBtnPanel";
            // 
            // _resetScrollBtn
            // 
            resources.ApplyResources(this._resetScrollBtn, "_resetScrollBtn");
            this._resetScrollBtn.Name = "_resetScrollBtn";
            this._resetScrollBtn.UseVisualStyleBackColor = true;
            this._resetScrollBtn.Click += new System.EventHandler(this.ResetScrollBtnClick);
            // 
            // _spotPriceTextboxPanel
            // 
            this._spotPriceTextboxPanel.Controls.Add(this._spotPriceTextbox);
            resources.ApplyResources(this._spotPriceTextboxPanel, "_spotPriceTextboxPanel");
            this._spotPriceTextboxPanel.Name = "_spotPriceTextboxPanel";
            // 
            // _spotPriceTextbox
            // 
            resources.ApplyResources(this._spotPriceTextbox, "_spotPriceTextbox");
            this._spotPriceTextbox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.colorProvider.SetBackColorType(this._spotPriceTextbox, ColorType.ReadOnlyBackground);
            this._spotPriceTextbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._spotPriceTextbox.Name = "_spotPriceTextbox";
            this._spotPriceTextbox.ReadOnly = true;
            // 
            // validationProvider
            // 
            this.validationProvider.ContainerControl = this;
            // 
            // _headerFlowLayout
            // 
            resources.ApplyResources(this._headerFlowLayout, "_headerFlowLayout");
            this._headerFlowLayout.Controls.Add(this._layoutInstrument);
            this._headerFlowLayout.Controls.Add(this._layoutStrategy);
            this._headerFlowLayout.Controls.Add(this._layoutAmount);
            this._headerFlowLayout.Controls.Add(this._layoutAccount);
            this._headerFlowLayout.Controls.Add(this._layoutFlags);
            this._headerFlowLayout.Controls.Add(this._allocationKeyPanel);
            this._headerFlowLayout.Name = "_headerFlowLayout";
            // 
            // _layoutInstrument
            // 
            resources.ApplyResources(this._layoutInstrument, "_layoutInstrument");
            this._layoutInstrument.Controls.Add(this.LblInstrument);
            this._layoutInstrument.Controls.Add(this._instrumentSelector);
            this._layoutInstrument.Name = "_layoutInstrument";
            // 
            // _layoutStrategy
            // 
            resources.ApplyResources(this._layoutStrategy, "_layoutStrategy");
            this._layoutStrategy.Controls.Add(this.lblStrategy);
            this._layoutStrategy.Controls.Add(this._strategySelector);
            this._layoutStrategy.Name = "_layoutStrategy";
            // 
            // _layoutAmount
            // 
            resources.ApplyResources(this._layoutAmount, "_layoutAmount");
            this._layoutAmount.Controls.Add(this.lblAmount);
            this._layoutAmount.Controls.Add(this._amountSelector);
            this._layoutAmount.Name = "_layoutAmount";
            // 
            // _layoutAccount
            // 
            resources.ApplyResources(this._layoutAccount, "_layoutAccount");
            this._layoutAccount.Controls.Add(this._clientAccountSelector);
            this._layoutAccount.Name = "_layoutAccount";
            // 
            // _layoutFlags
            // 
            resources.ApplyResources(this._layoutFlags, "_layoutFlags");
            this._layoutFlags.Controls.Add(this._launchOptionModuleCheckbox);
            this._layoutFlags.Controls.Add(launchOptionModuleLabel);
            this._layoutFlags.Name = "_layoutFlags";
            // 
            // _allocationKeyPanel
            // 
            resources.ApplyResources(this._allocationKeyPanel, "_allocationKeyPanel");
            this._allocationKeyPanel.Controls.Add(this.lbAllocation);
            this._allocationKeyPanel.Controls.Add(this._allocationKeySelector);
            this._allocationKeyPanel.Name = "_allocationKeyPanel";
            // 
            // lbAllocation
            // 
            resources.ApplyResources(this.lbAllocation, "lbAllocation");
            this.lbAllocation.Name = "lbAllocation";
            // 
            // _allocationKeySelector
            // 
            this._allocationKeySelector.AutoCheckboxVisible = false;
            this._allocationKeySelector.CheckBoxAutoAnchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this._allocationKeySelector.CheckboxAutoLocation = new System.Drawing.Point(125, 20);
            this._allocationKeySelector.CheckboxAutoWithd = 105;
            this._allocationKeySelector.CheckBoxPositionBuildUpAnchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this._allocationKeySelector.CheckboxPositionBuildupLocation = new System.Drawing.Point(189, -1);
            this._allocationKeySelector.CheckboxPositionBuildupTooltip = "";
            this._allocationKeySelector.CheckboxPositionBuildupVisible = false;
            this._allocationKeySelector.CheckboxPositionBuildupWidth = 124;
            this._allocationKeySelector.ComboBoxAnchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this._allocationKeySelector.ComboBoxWidth = 179;
            resources.ApplyResources(this._allocationKeySelector, "_allocationKeySelector");
            this._allocationKeySelector.Name = "_allocationKeySelector";
            this._allocationKeySelector.PreviewButtonLocation = new System.Drawing.Point(200, -1);
            this._allocationKeySelector.PreviewButtonVisible = false;
            this._allocationKeySelector.ViewMode = AllocationKeySelectorViewMode.Compact;
            this._allocationKeySelector.AllocationKeySelectionChanged += new System.EventHandler<AllocationKeyChangedEventArgs>(this.AllocationKeySelectorAllocationKeySelectionChanged);
            // 
            // amountUpdateTimer
            // 
            this.amountUpdateTimer.Tick += new System.EventHandler(this.AmountUpdateTimerTick);
            // 
            // ForexOptionsBoard
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this._spotPricePanel);
            this.Controls.Add(this._boardsLayout);
            this.Controls.Add(this._headerFlowLayout);
            resources.ApplyResources(this, "$this");
            this.Name = "ForexOptionsBoard";
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ForexOptionsBoardDragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ForexOptionsBoardDragEnter);
            midSpotPanel.ResumeLayout(false);
            this._boardsLayout.ResumeLayout(false);
            this._spotPricePanel.ResumeLayout(false);
            this._spotPriceTableLayout.ResumeLayout(false);
            this._resetScrollBtnPanel.ResumeLayout(false);
            this._spotPriceTextboxPanel.ResumeLayout(false);
            this._spotPriceTextboxPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)this.validationProvider).EndInit();
            this._headerFlowLayout.ResumeLayout(false);
            this._headerFlowLayout.PerformLayout();
            this._layoutInstrument.ResumeLayout(false);
            this._layoutInstrument.PerformLayout();
            this._layoutStrategy.ResumeLayout(false);
            this._layoutStrategy.PerformLayout();
            this._layoutAmount.ResumeLayout(false);
            this._layoutAmount.PerformLayout();
            this._layoutAccount.ResumeLayout(false);
            this._layoutAccount.PerformLayout();
            this._layoutFlags.ResumeLayout(false);
            this._layoutFlags.PerformLayout();
            this._allocationKeyPanel.ResumeLayout(false);
            this._allocationKeyPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Represents internal properties for ForexOptionsBoard Module
        /// </summary>
        public class ModuleProperties : ModulePropertiesBase, IModuleProperties
        {
            /// <summary>
            /// Keys under which the settings below are written to the workspace. Tile fields use
            /// the prefix plus an index, with their count under TileFieldsCount.
            /// </summary>
            private const string AllTileFieldsPersistKey = "AllTileFields";
            private const string ButtonValueTypePersistKey = "ButtonValueType";
            private const string DisplayPriceMovementPersistKey = "DisplayPriceMovement";
            private const string TileFieldsCountPersistKey = "TileFieldsCount";
            private const string TileFieldsPersistKeyPrefix = "TileFields_";
            private const string StrategyPersistKey = "Strategy";
            /// <summary>
            /// Stored amount meaning no amount. Being negative, it is skipped by
            /// InitializeFromModuleProperties, so a default is computed instead.
            /// </summary>
            public const int DefaultResetAmount = -1;

            private int _clientId;
            private string _account;
            private bool _allTileFields;
            private double _amount;
            private ButtonValueType _buttonValueType;
            private bool _displayPriceMovement;
            private InstrumentData _instrument;
            private ForexOptionStrategyTypes _strategy;
            private ReadOnlyCollection<TileField> _tileFields;

            /// <summary>
            /// Parameterized Constructor
            /// </summary>
            /// <param name="module">this Module instance</param>
            public ModuleProperties(ForexOptionsBoard module)
                : base(module)
            {
                // Initialize strategy from the current module properties if exist.
                this._strategy = module._moduleProperties != null ? module._moduleProperties.Strategy : this.DefaultStrategy;
            }

            /// <summary>
            /// Parameterized Constructor
            /// </summary>
            /// <param name="module">some Module instance</param>
            public ModuleProperties(IModule module)
                : base(module)
            {
            }

            /// <summary>
            /// Represents specific property in Module for ClientId
            /// </summary>
            public int ClientId
            {
                get
                {
                    return this._clientId;
                }

                set
                {
                    // Each setter here stores only a real change and calls NotifyChange for it;
                    // the import and reset methods write the fields directly and do not notify.
                    if (this._clientId != value)
                    {
                        this._clientId = value;
                        this.NotifyChange();
                    }
                }
            }

            /// <summary>
            /// Represents specific property in Module for Account
            /// </summary>
            public string Account
            {
                get
                {
                    return this._account;
                }

                set
                {
                    if (this._account != value)
                    {
                        this._account = value;
                        this.NotifyChange();
                    }
                }
            }

            /// <summary>
            /// Represents specific property in Module for AllTileFields
            /// </summary>
            public bool AllTileFields
            {
                get
                {
                    return this._allTileFields;
                }

                set
                {
                    if (this._allTileFields != value)
                    {
                        this._allTileFields = value;
                        this.NotifyChange();
                    }
                }
            }

            /// <summary>
            /// Represents specific property in Module for Amount
            /// </summary>
            public double Amount
            {
                get
                {
                    return this._amount;
                }

                set
                {
                    if (this._amount != value)
                    {
                        this._amount = value;
                        this.NotifyChange();
                    }
                }
            }

            /// <summary>
            /// Represents specific property in Module for ButtonValueType
            /// </summary>
            public ButtonValueType ButtonValueType
            {
                get
                {
                    return this._buttonValueType;
                }

                set
                {
                    if (this._buttonValueType != value)
                    {
                        this._buttonValueType = value;
                        this.NotifyChange();
                    }
                }
            }

            /// <summary>
            /// Represents specific property in Module for DisplayPriceMovement
            /// </summary>
            public bool DisplayPriceMovement
            {
                get
                {
                    return this._displayPriceMovement;
                }

                set
                {
                    if (this._displayPriceMovement != value)
                    {
                        this._displayPriceMovement = value;
                        this.NotifyChange();
                    }
                }
            }

            /// <summary>
            /// Represents specific property in Module for Instrument
            /// </summary>
            public InstrumentData Instrument
            {
                get
                {
                    return this._instrument;
                }

                set
                {
                    if (this._instrument != value)
                    {
                        this._instrument = value;
                        this.NotifyChange();
                    }
                }
            }

            /// <summary>
            /// Represents specific property in Module for Strategy
            /// </summary>
            public ForexOptionStrategyTypes Strategy
            {
                get
                {
                    return this._strategy;
                }

                set
                {
                    if (this._strategy != value)
                    {
                        this._strategy = value;
                        this.NotifyChange();
                    }
                }
            }

            /// <summary>
            /// Represents specific property in Module for TileFields
            /// </summary>
            public ReadOnlyCollection<TileField> TileFields
            {
                get
                {
                    return this._tileFields;
                }

                set
                {
                    if (this._tileFields != value)
                    {
                        this._tileFields = value;
                        this.NotifyChange();
                    }
                }
            }

            /// <summary>
            /// Gets default instrument type depending on the binary mode.
            /// </summary>
            public InstrumentTypes DefaultInstrumentType
            {
                get
                {
                    // Binary mode allows both binary types; otherwise FX pairs.
                    return this.IsBinaryMode ? InstrumentTypes.InstrumentMs2BinaryIndex | InstrumentTypes.InstrumentMs2BinaryStock : InstrumentTypes.InstrumentPairFx;
                }
            }

            /// <summary>
            /// Gets default strategy depending on the binary mode.
            /// </summary>
            public ForexOptionStrategyTypes DefaultStrategy
            {
                get
                {
                    // Binary mode defaults to the IB pair; otherwise Call|Put.
                    return this.IsBinaryMode ? ForexOptionStrategyTypes.IBOneTouch | ForexOptionStrategyTypes.IBNoTouch : ForexOptionStrategyTypes.Put | ForexOptionStrategyTypes.Call;
                }
            }

            /// <summary>
            /// Gets or sets a value indicating whether binaries mode is on.
            /// </summary>
            public bool IsBinaryMode { get; set; }

            /// <summary>
            /// Allocation key taken from launch parameters. It is set without NotifyChange and is
            /// not written to the workspace.
            /// </summary>
            public int AllocationKeyId { get; set; }

            /// <summary>
            /// Implementation for DoAreEquals - equality comparison.
            /// </summary>
            /// <param name="properties">Object to be compared to.</param>
            /// <returns>True - are equal, false - not.</returns>
            protected override bool DoAreEqual(ModulePropertiesBase properties)
            {
                // No two property sets ever compare equal here.
                return false;
            }

            /// <summary>
            /// This method performs exporting of Module specific state
            /// </summary>
            /// <param name="data">Store for persisted properties.</param>
            protected override void DoExportModuleState(IPersistedDataSetter data)
            {
                // The instrument is written only when one is set. Tile fields are written one per
                // indexed key, followed by their count, and only when not all fields are shown:
                // two fields give TileFields_0, TileFields_1 and TileFieldsCount 2.
                if (this.Instrument != null)
                {
                    data.SetValue("Instrument", this.Instrument.GetPersistData());
                }
                data.SetValue("Account", this.Account);
                data.SetValue("ClientId", this.ClientId);
                data.SetValue("Amount", this.Amount);
                data.SetValue(ForexOptionsBoard.ModuleProperties.ButtonValueTypePersistKey, (int)this.ButtonValueType);
                data.SetValue(ForexOptionsBoard.ModuleProperties.DisplayPriceMovementPersistKey, this.DisplayPriceMovement);
                data.SetValue(ForexOptionsBoard.ModuleProperties.StrategyPersistKey, (int)this.Strategy);
                data.SetValue(ForexOptionsBoard.ModuleProperties.AllTileFieldsPersistKey, this.AllTileFields);
                if (!this.AllTileFields)
                {
                    int n = 0;
                    foreach (TileField tileField in this.TileFields)
                    {
                        data.SetValue(ForexOptionsBoard.ModuleProperties.TileFieldsPersistKeyPrefix + n, (int)tileField);
                        n++;
                    }
                    data.SetValue(ForexOptionsBoard.ModuleProperties.TileFieldsCountPersistKey, n);
                }
            }

            /// <summary>
            /// This method performs importing of Module specific state
            /// </summary>
            /// <param name="data">Store for persisted properties.</param>
            protected override void DoImportModuleState(IPersistedDataGetter data)
            {
                // Missing keys fall back to no account, client -1, amount -1, price display, price
                // movement on, all tile fields, and the mode's default strategy.
                this._account = data.GetValue("Account", string.Empty);
                this._clientId = data.GetValue("ClientId", -1);
                this._amount = data.GetValue("Amount", -1d);
                this._buttonValueType = data.GetEnumValue<ButtonValueType>(ForexOptionsBoard.ModuleProperties.ButtonValueTypePersistKey, ButtonValueType.Price);
                this._displayPriceMovement = data.GetValue(ForexOptionsBoard.ModuleProperties.DisplayPriceMovementPersistKey, true);

                InstrumentPersistData instrumentData = data.GetValue("Instrument", InstrumentPersistData.Empty);
                // Outside edit mode only currently tradable instruments are restored, and an
                // invalid result leaves the instrument unchanged.
                var instrumentOptions = InstrumentOptions.OnlyTradable | (ClientStation.Shell.EditMode? InstrumentOptions.None: InstrumentOptions.OnlyCurrentlyTradable);
                InstrumentData instrument = this.ModulePlugIn.Shell.Instruments.GetInstrument(instrumentData, CodeCompatibleInstrumentTypes, instrumentOptions);
                if (instrument.IsValid)
                {
                    this._instrument = instrument;
                }

                this._allTileFields = data.GetValue(ForexOptionsBoard.ModuleProperties.AllTileFieldsPersistKey, true);
                List<TileField> hideFields = new List<TileField>();
                if (!this._allTileFields)
                {
                    int tileFieldsCount = data.GetValue(ForexOptionsBoard.ModuleProperties.TileFieldsCountPersistKey, 0);
                    if (tileFieldsCount > 0)
                    {
                        // Reads each indexed field in turn. An entry whose read or cast throws is
                        // skipped, and a missing entry gives -1 cast to TileField.
                        for (int n = 0; n < tileFieldsCount; n++)
                        {
                            try
                            {
                                hideFields.Add((TileField)data.GetValue(ForexOptionsBoard.ModuleProperties.TileFieldsPersistKeyPrefix + n, -1));
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                this._tileFields = new ReadOnlyCollection<TileField>(hideFields);

                this._strategy = data.GetEnumValue<ForexOptionStrategyTypes>(
                    ForexOptionsBoard.ModuleProperties.StrategyPersistKey, 
                    this.DefaultStrategy);
            }

            /// <summary>
            /// This method performs importing ModuleParameters
            /// </summary>
            /// <param name="parameters">ModuleParameters instance to import from</param>
            protected override void DoImportParameters(ModuleParameters parameters)
            {
                // Only values the parameters mark as valid replace the current ones.
                if (parameters.IsAccountValid)
                {
                    this._account = parameters.Account;
                }

                if (parameters.IsClientIdValid)
                {
                    this._clientId = parameters.ClientId;
                }

                if (parameters.IsAmountValid)
                {
                    this._amount = parameters.Amount;
                }

                InstrumentDataList instruments;
                if (UIHelper.GetInstrumentsFromModuleParameters(
                    parameters, CodeCompatibleInstrumentTypes, InstrumentOptions.OnlyTradable, 1, out instruments))
                {
                    this._instrument = instruments[0];
                    ////// On change-instrument commands reset the amount.
                    if (ModuleParameterHelper.MustDefaultAmount(parameters.Instruments.FirstOrDefault() as InstrumentData, this._instrument))
                    {
                        this._amount = double.NaN;
                    }
                }

                if (parameters.AreAllocationParametersValid)
                {
                    this.AllocationKeyId = parameters.AllocationParameters.AllocationKeyId;
                }
            }

            /// <summary>
            /// This method performs resetting Module parameters (in case of a re-use)
            /// </summary>
            protected override void DoResetParameters()
            {
                // Restores every setting to its start value, except IsBinaryMode, which is kept.
                this._account = string.Empty;
                this._clientId = 0;
                this._amount = DefaultResetAmount;
                this._allTileFields = true;
                this._buttonValueType = ButtonValueType.Price;
                this._displayPriceMovement = true;
                this._instrument = null;
                this._strategy = this.DefaultStrategy;
                this._tileFields = new ReadOnlyCollection<TileField>(new List<TileField>());
                this.AllocationKeyId = 0;
            }
        }

        /// <summary>
        /// Keeps the last validation result for the validation provider and raises
        /// ValidationResultChanged after each run.
        /// </summary>
        private class Validator : IValidator
        {
            private ValidationResult _validationResult;

            private TradeValidator _validator;

            internal void Validate(double? amount, double contractSizeFactor, TradeValidationData validationData)
            {
                // Each run starts from an empty result, then adds amount entries and allocation
                // entries, in that order.
                this._validationResult = new ValidationResult(null, null);

                ValidateAmount(amount, contractSizeFactor, validationData.Instrument, ref this._validationResult);
                this.ValidateAllocationKey(amount, validationData, ref this._validationResult);

                this.ValidationResultChanged.SafeInvoke(this, EventArgs.Empty);
            }

            /// <summary>
            /// Validates the amount for the selected instrument.
            /// </summary>
            /// <param name="amount">
            /// The amount proposed in a trade.
            /// </param>
            /// <param name="contractSizeFactor">
            /// The contract size, used to verify the amount is rounded to whole contracts.
            /// </param>
            /// <param name="instrumentData">
            /// The instrument spot data.
            /// </param>
            /// <param name="result">
            /// The validation result.
            /// </param>
            private static void ValidateAmount(
                  double? amount, double contractSizeFactor, InstrumentData instrumentData, ref ValidationResult result)
            {
                // Checks in order and records at most one amount error: not a finite number, above
                // the maximum rounded to the contract size, below 1, or not a whole number of
                // contracts. With a contract size of 10000, an amount of 25000 leaves 5000 as the
                // remainder and gets the rounding error. A null amount passes the first three
                // checks, but null % size is null, which is unequal to 0, so it also gets the
                // rounding error.
                double maxAllowed = ContractSizeHelper.RoundAmountToContractSizeMultiple(
                    (instrumentData != null)
                        ? instrumentData.MaxAmount
                        : InstrumentData.GetMaxAmount(InstrumentTypes.InstrumentPairFx | InstrumentTypes.InstrumentFxOptions | InstrumentTypes.InstrumentFxOptionStrategy | InstrumentTypes.InstrumentMs2BinaryStock | InstrumentTypes.InstrumentMs2BinaryIndex),
                    contractSizeFactor);

                double amountValue = (amount ?? 0);

                if (double.IsNaN(amountValue) || double.IsInfinity(amountValue))
                {
                    result.AddEntry(ValidationStatus.Error, "Amount", Strings.ValidationErrorValueIsInvalid);
                }
                else if (amountValue > maxAllowed)
                {
                    result.AddEntryFormat(ValidationStatus.Error, "Amount", Strings.ValidationErrorValueMustBeLessThan1, Formatting.FormatAmount(maxAllowed));
                }
                else if (amount < 1)
                {
                    result.AddEntryFormat(ValidationStatus.Error, "Amount", Strings.ValidationErrorValueMustBeXOrGreater1, Formatting.FormatAmount(1));
                }
                else if (amount < Math.Max(1, contractSizeFactor) || (amount % Math.Max(1, contractSizeFactor)) != 0)
                {
                    result.AddEntry(ValidationStatus.Error, "Amount", string.Format(Strings.ValidationErrorAmountNotRoundedToContractSize1, Math.Max(1, contractSizeFactor)));
                }
            }

            private void ValidateAllocationKey(double? amount, TradeValidationData validationData, ref ValidationResult result)
            {
                // The trade validator is created once, on first use, with no particular instrument
                // type.
                if (this._validator == null)
                {
                    this._validator = TradeValidator.Create(InstrumentTypes.None);
                }

                // Without an amount, no trade parameters are passed to the allocation check.
                var tradeParameters = !amount.HasValue ? null : new TradeParameters
                {
                    Amount = amount.Value
                };

                this._validator.ValidateAllocationSelection(validationData, tradeParameters, ref result);
            }

            public IValidationResult ValidationResult
            {
                get
                {
                    return this._validationResult;
                }
            }

            public event EventHandler ValidationResultChanged;
        }

        /// <summary>
        /// A filter which allows only instruments that are tradable with the specified <see cref="InstrumentTypes"/> to be selected. 
        /// </summary>
        private class TradableInstrumentTypeFilter : Dalneza.FrontEnd.ClientStation.Instruments.IInstrumentFilter
        {
            /// <summary>
            /// The <see cref="InstrumentTypes"/> that instrument data has to be tradable with.
            /// </summary>
            private readonly InstrumentTypes _instrumentTypes;

            /// <summary>
            /// Initializes a new instance of the <see cref="TradableInstrumentTypeFilter"/> class.
            /// </summary>
            /// <param name="instrumentTypes">
            /// The instrument types for the filter.
            /// </param>
            public TradableInstrumentTypeFilter(InstrumentTypes instrumentTypes)
            {
                this._instrumentTypes = instrumentTypes;
            }

            /// <summary>
            /// Method to check whether specified instrument is allowed to be shown in instrument selector
            /// </summary>
            /// <param name="instrument"> instrument to check </param>
            /// <returns> is this instrument allowed? </returns>
            public bool Allow(Instrument instrument)
            {
                // Items that are not InstrumentData always pass. An instrument passes if it is
                // tradable as any of the filter's types, so a PairFx|Ms2BinaryIndex filter admits
                // an instrument tradable only as Ms2BinaryIndex.
                InstrumentData instrumentData = instrument as InstrumentData;

                if (instrumentData == null)
                {
                    return true;
                }

                bool isPermitted = (instrumentData.TradableInstrumentTypes & this._instrumentTypes) != 0;

                return isPermitted;
            }
        }

        /// <summary>
        /// Settings contract the module works against; ModuleProperties implements it, and the
        /// module holds it through _moduleProperties.
        /// </summary>
        public interface IModuleProperties : IModulePropertiesBase, Dalneza.FrontEnd.ClientStation.Module.IModuleProperties
        {
            int ClientId { get; set; }

            string Account { get; set; }

            int AllocationKeyId { get; set; }

            bool AllTileFields { get; set; }

            double Amount { get; set; }

            ButtonValueType ButtonValueType { get; set; }

            bool DisplayPriceMovement { get; set; }

            InstrumentData Instrument { get; set; }

            ForexOptionStrategyTypes Strategy { get; set; }

            ForexOptionStrategyTypes DefaultStrategy { get; }

            ReadOnlyCollection<TileField> TileFields { get; set; }

            InstrumentTypes DefaultInstrumentType { get; }

            bool IsBinaryMode { get; set; }
        }
    }
}
