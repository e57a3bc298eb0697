/*
 * Runs a tabbed trade ticket module in which one instrument selector and one account selector sit
 * above up to four trade views (spot, order, option and algorithmic). ModuleInitialize builds a
 * controller and view model through the injected factories, restores the account, instrument and
 * amount from the module properties, and then shows only the tabs that the current trade adapter
 * supports. A view control is created when its tab page is first shown and is disposed when the
 * page is removed. Instrument changes from the selector, drag and drop, the clipboard, linked
 * modules and restored state all pass through the private SelectInstrument, which swaps the trade
 * adapter, moves the event subscriptions to it and re-evaluates tabs and validators. Several flags
 * block re-entrant loops between these paths, and two notification helpers exchange instrument
 * contracts and accounts with linked modules.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Keybindings;
using Dalneza.FrontEnd.ClientStation.Modules.Enums;
using Dalneza.FrontEnd.ClientStation.Modules.Helpers;
using Dalneza.FrontEnd.ClientStation.Modules.Model;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Trade Ticket module for FX spot, forward, order, option and algorithmic trades
    /// </summary>
    public class TradeTicket : ModulePlugIn, IModuleOnKeyActionInfoProvider
    {
        #region Fields
        #region Adjust control style
        /// <summary>
        /// Windows message raised when the visual theme changes; WndProc watches for it because the
        /// tab pages lose their back colour when the theme switches.
        /// </summary>
        private const int WM_THEMECHANGED = 0x031A;
        /// <summary>
        /// Extended window style that makes Windows paint this window and its children
        /// bottom-to-top with double buffering; CreateParams ORs it into ExStyle.
        /// </summary>
        private const int WS_EX_COMPOSITED = 0x02000000;
        #endregion // Adjust control style

        #region Models view models and tabs
        /// <summary>
        /// The three factories are checked for null in the constructor and kept for the module's
        /// lifetime; the model factory also creates the module properties, both for this ticket and
        /// for the comparison object built in IsThisYou.
        /// </summary>
        private readonly IModelFactory _modelFactory;
        private readonly IViewModelFactory _viewModelFactory;
        private readonly IInstrumentAlerterFactory _instrumentAlerterFactory;

        /// <summary>
        /// Captured from Bounds just after InitializeComponent. ModuleOnClosing writes it back to
        /// ModulePreferredSize, so a ticket that grew at run time (for example, when the client
        /// selector was revealed) closes with its designed size rather than the grown one.
        /// </summary>
        private readonly ModuleSize _initialSizeToRestoreOnClose;

        /// <summary>
        /// Both stay null until ModuleInitialize creates them, and Dispose sets _viewModel back to
        /// null, which is why many public accessors test _viewModel before using it.
        /// </summary>
        private ITradeTicketViewModel _viewModel;
        private ITradeTicketController _controller;

        /// <summary>
        /// Created by the instrument alerter factory in ModuleInitialize; SelectInstrument points
        /// its single subscription at each newly selected instrument, and Dispose disposes it and
        /// clears the field.
        /// </summary>
        private ITradeMakerAlerter _tradeMakerAlerter;

        /// <summary>
        /// Created in ModuleInitialize; ModuleOnKeyAction passes every recognised action that
        /// IsHidden does not swallow to it.
        /// </summary>
        private IModuleOnKeyActionHelper _moduleOnKeyActionProcessor;

        /// <summary>
        /// Arming is toggled by SwapTradingKeyboardArming and forced off by a PanicStop
        /// notification; UpdateTradingKeyboardState combines it with _moduleActive to work out the
        /// keyboard state of the spot and option view models.
        /// </summary>
        private bool _tradingKeyboardArmed;

        /// <summary>
        /// True between ModuleActivated and ModuleDeactivated; while it is false, IsHidden reports
        /// the module as hidden, so keyboard actions are treated as handled without being
        /// performed.
        /// </summary>
        private bool _moduleActive;
        /// <summary>
        /// Re-entrancy guard for TabView_EnabledChanged, because changing Enabled on the selectors
        /// and the tab control can raise EnabledChanged on a view again.
        /// </summary>
        private bool _suppressEnabledUpdates;

        /// <summary>
        /// Stops UpdatePreferredSize from recursing when the heights it assigns raise SizeChanged
        /// on the views.
        /// </summary>
        private bool _isResizing;
        /// <summary>
        /// While set, a size change from the selected view is only recorded in
        /// _sizeChangeRequestWhileSuppressed; ReenableSizeChanged then performs a single
        /// UpdatePreferredSize, however many requests arrived.
        /// </summary>
        private bool _suppressSizeChanged;
        private bool _sizeChangeRequestWhileSuppressed;

        /// <summary>
        /// Set in the finally block of ModuleInitialize, so it becomes true even when
        /// initialization failed; it gates the Invalidate in OnSizeChanged and the tab refresh
        /// after an account selection.
        /// </summary>
        private bool _initialised;

        /// <summary>
        /// True while the invalid-instrument reject text is on display.
        /// ClearInvalidInstrumentMessage clears the message only while this is set and the order
        /// view model reports a valid order.
        /// </summary>
        private bool _invalidInstrumentMessageShown;

        /// <summary>
        /// Makes SelectInstrument return at once. It is raised while SelectInstrument runs and
        /// while ViewModel_CacheUpdated pushes an instrument into the selector, so the selector's
        /// InstrumentSelected event cannot start a nested selection.
        /// </summary>
        private bool _suppressInstrumentUpdates;

        /// <summary>
        /// Set by ModuleInitializeState before persisted state is imported;
        /// RestoreInstrumentFromModuleProperties then suspends property setters (if they were on)
        /// while it re-selects the restored instrument.
        /// </summary>
        private bool _isBeingDeserialized;

        /// <summary>
        /// Raised by InitializeFromModuleProperties around the account, instrument and amount
        /// restore, so ShowTabsRelevantForCurrentInstrument returns early; the caller arranges the
        /// tabs once the restore has finished.
        /// </summary>
        private bool _tabControlIsFrozenForInit;

        /// <summary>
        /// False while a restored contract-option instrument still needs its stored amount applied;
        /// ContractOptionsInstrumentChanged applies ModuleProperties.Amount once and then sets this
        /// back to true.
        /// </summary>
        private bool _contractOptionInitialized = true;
        #endregion // Models view models and tabs

        #region User interface
        /// <summary>
        /// Each view control field is non-null only while its tab page hosts it.
        /// AddControlToTabPage creates and assigns it, and RemoveControlsFromTabPage disposes it
        /// and sets the field to null.
        /// </summary>
        private Panels.SpotTradeView _spotTradeViewControl;
        private Panels.OrderView _orderViewControl;
        private Panels.OptionView _optionViewControl;
        private Panels.AlgorithmicOrderView _algorithmicOrderViewControl;

        /// <summary>
        /// Icon of the last message shown through ShowMessage. While it is Warning, an empty
        /// message does not clear the shell message.
        /// </summary>
        private StatusIcon _currentMessageStatus;

        /// <summary>
        /// All four designer tab pages keyed by Name, captured before any page is removed, so pages
        /// taken out of the TabControl can be inserted again when a later instrument supports them.
        /// </summary>
        private NamedTabPagesCollection _tabPagesCache;

        private IContainer components;
        private Label labelInstrument;
        private ValidationProvider validationProviderSpot;
        private ValidationProvider validationProviderOrders;
        private ValidationProvider validationProviderOptions;
        private InstrumentSelectorSingle instrumentSelector;
        private Panel panelHeader;
        private Panel panelInstrument;
        private Panel panelAccount;
        private Label labelInstrumentDescription;
        private ValidationProvider validationProviderAlgorithmicOrders;
        private ToolTip toolTip;
        private ClientAccountSelector accountSelector;
        private Label labelSharedAccountWarning;
        private Label lblLastUpdated;
        private Panel panelLastUpdateInfo;
        private ImageControl imageLastUpdated;
        /// <summary>
        /// The set of pages in this control changes with the instrument. Each page's Name equals
        /// one of the TradeTicketViewConstants view names that the view model returns, and tab
        /// lookups match on that name.
        /// </summary>
        private TabControl tabControlViews;
        private TabPage SpotTradeView;
        private TabPage OrderView;
        private TabPage OptionView;
        private TabPage AlgorithmicOrderView;
        #endregion // User interface

        #region Module tracking
        /// <summary>
        /// Sends instrument contracts to linked modules and receives theirs; received contracts are
        /// passed to HandleInstrumentContractNotification, as set up in the constructor.
        /// </summary>
        private readonly IModuleLinkingNotificationHelper<InstrumentContract> _instrumentNotifier;
        /// <summary>
        /// Receives linked account selections through HandleChangedNotification;
        /// ViewModel_PropertyChanged sends the adapter's account through it when "Account" changes.
        /// </summary>
        private readonly IModuleLinkingNotificationHelper<Account> _accountNotifier;
        /// <summary>
        /// Last contract sent or received. NotifyInsrumentChanged compares the current contract
        /// with it and skips the broadcast when they are equal, so a contract that has just arrived
        /// from a linked module is not sent straight back.
        /// </summary>
        private InstrumentContract _lastInstrumentContract;
        /// <summary>
        /// One-shot flag checked by NotifyInsrumentChanged; when set, the next complete option
        /// contract is not broadcast and the flag is cleared.
        /// </summary>
        private bool _dropNextCompleteUpdate;
        #endregion Module tracking

        #endregion // Fields

        #region Properties

        /// <summary>
        /// Casted ViewModel per TradeTicketViewType
        /// </summary>
        public virtual ITradeTicketTabView<ISpotTradeViewModel, ISpotTradeModel> SpotTradeViewControl
        {
            get
            {
                // Returns the concrete spot control through its typed interface, or null while the
                // spot page has no control; the other three view properties follow the same rule
                // for their own pages.
                return _spotTradeViewControl;
            }
        }

        /// <summary>
        /// Casted ViewModel per TradeTicketViewType
        /// </summary>
        public virtual ITradeTicketTabView<IOrderViewModel, IOrderModel> OrderViewControl
        {
            get
            {
                return _orderViewControl;
            }
        }

        /// <summary>
        /// Casted ViewModel per TradeTicketViewType
        /// </summary>
        public virtual ITradeTicketTabView<IOptionViewModel, IForexOptionModel> OptionViewControl
        {
            get
            {
                return _optionViewControl;
            }
        }

        /// <summary>
        /// Casted ViewModel per TradeTicketViewType
        /// </summary>
        public virtual ITradeTicketTabView<IAlgorithmicOrderViewModel, IAlgorithmicOrderModel> AlgorithmicOrderViewControl
        {
            get
            {
                return _algorithmicOrderViewControl;
            }
        }

        /// <summary>
        /// Set once in the constructor by casting the base Properties; most methods use it
        /// directly, so the properties object that ModuleCreateProperties returns must implement
        /// ITradeTicketModuleProperties.
        /// </summary>
        public ITradeTicketModuleProperties ModuleProperties { get; private set; }
        #endregion // Properties

        #region Constructors

        /// <summary>
        /// Default constructor used when the module is loaded
        /// </summary>
        public TradeTicket()
            : this(new ModelFactory(), new ViewModelFactory(), new InstrumentAlerterFactory())
        {
        }

        /// <summary>
        /// Initializes the trade ticket with the specified factories
        /// </summary>
        public TradeTicket(IModelFactory modelFactory, IViewModelFactory viewModelFactory, IInstrumentAlerterFactory instrumentAlerterFactory)
        {
            // The factories are validated before anything else is built, so a null factory fails
            // construction before any control exists.
            if (modelFactory == null)
                throw new ArgumentNullException("modelFactory");

            if (viewModelFactory == null)
                throw new ArgumentNullException("viewModelFactory");

            if (instrumentAlerterFactory == null)
                throw new ArgumentNullException("instrumentAlerterFactory");

            // The notifiers are created before InitializeComponent and the factory assignments;
            // each one forwards received data to the handler passed to it here.
            _instrumentNotifier = new ModuleLinkingNotificationHelper<InstrumentContract>(HandleInstrumentContractNotification);
            _accountNotifier = new ModuleLinkingNotificationHelper<Account>(HandleChangedNotification);

            _modelFactory = modelFactory;
            _viewModelFactory = viewModelFactory;
            _instrumentAlerterFactory = instrumentAlerterFactory;

            // CacheTabPages reads tabControlViews.TabPages, so it must run after
            // InitializeComponent and before any page is removed, while all four pages are still
            // present.
            InitializeComponent();
            CacheTabPages();

            // Bounds now holds the designer size, and that is what ModuleOnClosing restores.
            _initialSizeToRestoreOnClose = new ModuleSize(Bounds.Width, Bounds.Height);
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;

            // The width matches the MinimumSize width set in InitializeComponent;
            // UpdatePreferredSize later replaces this with a computed height at the same minimum
            // width.
            ModulePreferredSize = new ModuleSize(276, 292);
            ModuleProperties = Properties as ITradeTicketModuleProperties;

            // The tab control shares the application's icon list; Dispose detaches it again
            // without disposing it.
            tabControlViews.ImageList = ClientStation.Resources.Icons;
            SetTabBackgroundColour();
        }

        /// <summary>
        /// Copies every designer tab page into the name-keyed cache; adding two pages with the same
        /// Name would make the keyed collection throw.
        /// </summary>
        private void CacheTabPages()
        {
            _tabPagesCache = new NamedTabPagesCollection();

            foreach (var tabPage in from TabPage tabPage in tabControlViews.TabPages
                                    select tabPage)
                _tabPagesCache.Add(tabPage);
        }
        #endregion // Constructors

        #region Overridden methods/ window drawing methods

        protected override CreateParams CreateParams
        {
            get
            {
                // Adds the composited style to whatever the base class requests, leaving the other
                // flags unchanged.
                var createParams = base.CreateParams;
                createParams.ExStyle |= WS_EX_COMPOSITED; // reduce flickering when drawing controls
                return createParams;
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, so the theme change has already taken effect when the
            // colours are reapplied below.
            base.WndProc(ref m);

            // Reset the tabcontrol back colour as it loses all colour information when changing theme
            if (m.Msg == WM_THEMECHANGED)
            {
                // Reapplies the page colours, because the tab control loses its colour information
                // when the theme changes.
                SetTabBackgroundColour();
            }
        }

        private void SetTabBackgroundColour()
        {
            // With visual styles active, pages use ControlLightLight so they match the themed tab
            // body; otherwise they use the plain Control colour.
            var colour = (Application.RenderWithVisualStyles) ? SystemColors.ControlLightLight : SystemColors.Control;

            foreach (var tabPage in tabControlViews.TabPages)
            {
                ((TabPage)tabPage).BackColor = colour;
            }

            // The hosted view controls get the same colour as their pages; only views whose pages
            // are loaded have a control to colour.
            if (_spotTradeViewControl != null)
            {
                _spotTradeViewControl.BackColor = colour;
            }

            if (_orderViewControl != null)
            {
                _orderViewControl.BackColor = colour;
            }

            if (_optionViewControl != null)
            {
                _optionViewControl.BackColor = colour;
            }

            if (_algorithmicOrderViewControl != null)
            {
                _algorithmicOrderViewControl.BackColor = colour;
            }
        }

        private void UpdateTabVisibilityState()
        {
            // Without a controller there are no tab models to update, so this does nothing before
            // ModuleInitialize.
            if (_controller != null)
            {
                // ensure tabs know about their visible states
                var tabModelList = new Dictionary<TabPage, ITabModel>();

                // Maps each designer page to its controller tab model. Only the selected page gets
                // TabIsSelected true; for example, with OrderView selected, OrderModel is true and
                // the spot, option and algorithmic models are false. ShowMessage and
                // DisplayLastInstrumentError read ForexOptionModel.TabIsSelected.
                if (AlgorithmicOrderView != null)
                    tabModelList.Add(AlgorithmicOrderView, _controller.AlgorithmicOrderModel);

                if (OptionView != null)
                    tabModelList.Add(OptionView, _controller.ForexOptionModel);

                if (OrderView != null)
                    tabModelList.Add(OrderView, _controller.OrderModel);

                if (SpotTradeView != null)
                    tabModelList.Add(SpotTradeView, _controller.SpotTradeModel);

                foreach (var tabModel in tabModelList)
                {
                    // A controller may have no model for a view, and such entries are skipped.
                    if (tabModel.Value != null)
                    {
                        tabModel.Value.TabIsSelected = tabControlViews.SelectedTab == tabModel.Key;
                    }
                }
            }
        }

        /// <summary>
        /// Suppress our size change handling, allowing the controls to layout our content
        /// without us over-riding it.
        ///</summary>
        private void SuppressSizeChanged()
        {
            _suppressSizeChanged = true;
        }

        /// <summary>
        /// Re-enable specific size changed handling - this should always be called after calling SuppressSizeChanged
        /// </summary>
        private void ReenableSizeChanged()
        {
            // Replays at most one deferred resize, then clears both flags, so later size changes
            // from the selected view are handled straight away.
            if (_sizeChangeRequestWhileSuppressed) UpdatePreferredSize();
            _sizeChangeRequestWhileSuppressed = false;
            _suppressSizeChanged = false;
        }
        #endregion // Overridden methods / window drawing methods

        #region Utility
        private void SetInstrumentDescription()
        {
            // Doubles every ampersand because a Label treats a single & as a mnemonic prefix; for
            // example, "A&B" becomes "A&&B" and is displayed as "A&B".
            var description = _viewModel.CurrentInstrumentTradeAdapter.InstrumentDescription;
            if (description != null) description = description.Replace("&", "&&");

            // The text and tooltip are updated only when the description actually changed.
            if (labelInstrumentDescription.Text != description)
            {
                labelInstrumentDescription.Text = description;
                UIHelper.SetToolTip(toolTip, labelInstrumentDescription, description);
            }
        }

        private void ShowMessage(string message, int icon)
        {
            // The bad-barrier reject text is swallowed while the option tab is selected, as in
            // DisplayLastInstrumentError, so barrier auto-suggest pricing can be attempted without
            // an error being shown.
            if (message == ServerConnection.GetRejectReasonText(RejectReason.BadBarrierValues) &&
                _controller != null && _controller.ForexOptionModel.TabIsSelected)
            {
                // There is a new barrier option mode where we will allow a try for barrier auto suggest pricing,
                // therefore we should not display any error message if current trade mode is barrier
                return;
            }

            // An empty message does not remove a warning; for example, a warning from a failed
            // keyboard action stays until ClearMessage is called directly, such as on a tab
            // change, an account selection or a trade data edit.
            if (_currentMessageStatus == StatusIcon.Warning && string.IsNullOrEmpty(message))
            {
                return;
            }

            // Any other empty message clears the display through ClearMessage, which keeps the
            // edit-order error pinned while an order is being edited.
            if (string.IsNullOrEmpty(message))
            {
                ClearMessage();
                return;
            }

            // For the invalid-instrument reject text, the flag is raised and the order view model
            // is forced invalid; when the order later becomes valid, OrderIsValidChanged leads to
            // ClearInvalidInstrumentMessage, which removes this message.
            if (ServerConnection != null && message == ServerConnection.GetRejectReasonText(RejectReason.InvalidInstrument))
            {
                _invalidInstrumentMessageShown = true;

                IOrderViewModel orderViewModel = null;
                if (_orderViewControl != null)
                {
                    orderViewModel = _orderViewControl.ViewModel as IOrderViewModel;
                }

                if (orderViewModel != null)
                {
                    // Set OrderIsValid as false to trigger OrderIsValidChanged event and ClearInvalidInstrumentMessage.
                    orderViewModel.OrderIsValid = false;
                }
            }
            else
            {
                // Any other message clears the flag, so a later order validity change does not
                // clear that message.
                _invalidInstrumentMessageShown = false;
            }

            // The icon is recorded before the message is shown, so the Warning check above sees
            // the latest message.
            _currentMessageStatus = (StatusIcon)icon;
            ShellShowMessage(message, icon);
        }

        /// <summary>
        /// Clear any displayed message.
        /// </summary>
        private void ClearMessage()
        {
            // While an order is being edited and an edit error message exists, that error stays on
            // screen and nothing is cleared.
            if (IsEditingOrder() && !string.IsNullOrEmpty(ModuleProperties.EditOrdersErrorMessage))
            {
                return;
            }

            // Hides the shell message and clears the invalid-instrument flag, so
            // ClearInvalidInstrumentMessage does nothing until that text is shown again.
            ShellHideMessage(false);
            _invalidInstrumentMessageShown = false;
        }

        private void UpdateValidationLogic()
        {
            // Each validation provider gets its view's validator only if the view model supports
            // that view and its control is loaded; otherwise the provider's validator is null and
            // its view goes unvalidated.
            var validViews = _viewModel.GetSupportedViews();

            validationProviderSpot.Validator = validViews.Contains(TradeTicketViewConstants.SpotTradeView) && SpotTradeViewControl != null ? SpotTradeViewControl.Validator : null;
            validationProviderOrders.Validator = validViews.Contains(TradeTicketViewConstants.OrderView) && OrderViewControl != null ? OrderViewControl.Validator : null;
            validationProviderOptions.Validator = validViews.Contains(TradeTicketViewConstants.OptionView) && OptionViewControl != null ? OptionViewControl.Validator : null;
            validationProviderAlgorithmicOrders.Validator = validViews.Contains(TradeTicketViewConstants.AlgorithmicOrderView) && AlgorithmicOrderViewControl != null ? AlgorithmicOrderViewControl.Validator : null;
        }

        private void DisableValidationLogic()
        {
            // Used by SelectInstrument while the trade adapter is being swapped; the finally block
            // there calls UpdateValidationLogic to restore the validators against the new adapter.
            validationProviderSpot.Validator = null;
            validationProviderOrders.Validator = null;
            validationProviderOptions.Validator = null;
            validationProviderAlgorithmicOrders.Validator = null;
        }

        #region Tab management
        private void ShowTabsRelevantForCurrentInstrument(bool changeOfInstrumentType)
        {
            // Save state of IModuleProperties (this will be overwritten by the selection of the tabs)
            var settersOn = ModuleProperties.AreSettersSwitchedOn;

            // don't change tabs while initialisation is in progress
            if (_tabControlIsFrozenForInit) return;

            // Setters are suspended so that selecting a tab, which reaches SetCurrentView and
            // writes SelectedView, does not overwrite the stored properties; the finally block
            // resumes them only if they were on to begin with.
            try
            {
                if (settersOn) ModuleProperties.SuspendPropertySetters();

                // With no tab selected, the first default view stands in as the current view, so
                // at least one default view is then required.
                var currentViewModelViews = _viewModel.GetSupportedViews();
                var defaultViews = _viewModel.DefaultViews ?? new List<string>();
                var currentViewName = tabControlViews.SelectedTab != null ? tabControlViews.SelectedTab.Name : defaultViews.First();
                var tabControlTabPageCollection = tabControlViews.TabPages;

                // Assume all tabs are unsupported until verified.
                var unsupportedTabPages = new List<TabPage>(tabControlViews.TabPages.OfType<TabPage>());
                TabPage preferredTabPage = null;
                var defaultTabPages = new List<TabPage>();

                IList<TabPage> additionTabPages = new List<TabPage>();

                // Walks the cached pages (all four, in designer order) that the view model
                // supports. For each one it notes whether the page must be re-added, removes it
                // from the unsupported list, checks whether it is the current view, and checks
                // whether it is a default view.
                foreach (var supportedTabPage in from TabPage tabPage in _tabPagesCache
                                                 where currentViewModelViews.Contains(tabPage.Name)
                                                 select tabPage)
                {
                    if (!tabControlTabPageCollection.Contains(supportedTabPage)) additionTabPages.Add(supportedTabPage);
                    unsupportedTabPages.Remove(supportedTabPage);
                    if (supportedTabPage.Name.Equals(currentViewName)) preferredTabPage = supportedTabPage;
                    if (defaultViews.Contains(supportedTabPage.Name)) defaultTabPages.Add(supportedTabPage);
                }

                // Unsupported pages are removed before supported pages are added, so
                // AddSupportedViews works out positions only from pages that remain.
                RemoveUnsupportedViews(unsupportedTabPages);
                AddSupportedViews(additionTabPages);

                // Example: defaults [SpotTradeView], current OptionView now unsupported:
                // preferredTabPage is null, so SpotTradeView is chosen.
                TabPage tabPageToSelect = GetTabPageToSelect(defaultTabPages, preferredTabPage, changeOfInstrumentType);

                if (tabPageToSelect != null)
                {
                    // When the page to select is already selected and no instrument is set, its
                    // control is torn down; AddControlToTabPage then finds the page empty and
                    // builds a fresh control.
                    if (tabControlViews.SelectedTab == tabPageToSelect && _viewModel.CurrentInstrumentTradeAdapter.Instrument == InstrumentData.NoInstrument)
                        RemoveControlsFromTabPage(tabControlViews.SelectedTab);

                    // Selecting the page raises the Selected event, whose handler also calls
                    // AddControlToTabPage and SetCurrentView; both return early when repeated for
                    // the same page and view.
                    tabControlViews.SelectedTab = tabPageToSelect;
                    AddControlToTabPage(tabPageToSelect);
                    SetCurrentView(tabPageToSelect.Name);
                }

                // Order is important
                tabControlViews.Enabled = !(_viewModel.CurrentInstrumentTradeAdapter is NoInstrumentSelectedTradeAdapter);
                // Invalidate(false) repaints the tab control without invalidating its children,
                // and Update forces that repaint to happen immediately.
                tabControlViews.Invalidate(false);
                tabControlViews.Update();

            }
            finally
            {
                // Setters are resumed only if they were on when the method started, so a caller
                // that had them off finds them still off.
                if (settersOn) ModuleProperties.ResumePropertySetters();
            }
        }

        private int GetTabIndex(string tabViewName)
        {
            // Gives each view a fixed position: spot 0, order 1, option 2, algorithmic 3, matching
            // the designer order. Any other name throws ArgumentOutOfRangeException, so every new
            // view page must be added here.
            switch (tabViewName)
            {
                case TradeTicketViewConstants.SpotTradeView:
                    return 0;

                case TradeTicketViewConstants.OrderView:
                    return 1;

                case TradeTicketViewConstants.OptionView:
                    return 2;

                case TradeTicketViewConstants.AlgorithmicOrderView:
                    return 3;

                default:
                    throw new ArgumentOutOfRangeException("tabViewName", string.Format("Not supported Tab View Name: {0}", tabViewName));
            }
        }

        private void RemoveUnsupportedViews(IEnumerable<TabPage> removalList)
        {
            // Each page leaves the TabControl before its control is disposed and detached.
            foreach (var currentTabPage in removalList)
            {
                tabControlViews.TabPages.Remove(currentTabPage);
                RemoveControlsFromTabPage(currentTabPage);
            }
        }

        private void RemoveControlsFromTabPage(TabPage tabPage)
        {
            // Each branch runs the view's dispose helper (which unhooks its events), removes the
            // control from the page and nulls the field, so GetTabForView returns null for that
            // view afterwards.
            if (tabPage == SpotTradeView)
            {
                DisposeSpotTradeView();
                tabPage.Controls.Remove(_spotTradeViewControl);
                _spotTradeViewControl = null;
            }
            else if (tabPage == OrderView)
            {
                DisposeOrderView();
                tabPage.Controls.Remove(_orderViewControl);
                _orderViewControl = null;
            }
            else if (tabPage == OptionView)
            {
                DisposeOptionView();
                tabPage.Controls.Remove(_optionViewControl);
                _optionViewControl = null;
            }
            else if (tabPage == AlgorithmicOrderView)
            {
                DisposeAlgorithmicView();
                tabPage.Controls.Remove(_algorithmicOrderViewControl);
                _algorithmicOrderViewControl = null;
            }
        }

        private void AddControlToTabPage(TabPage tabPage)
        {
            // A page that already hosts a control is left as it is, so repeated calls for the same
            // page are harmless.
            if (tabPage.Controls.Count != 0) return;

            switch (tabPage.Name)
            {
                case TradeTicketViewConstants.SpotTradeView:
                    // Every branch follows the same order: create, add to the page, store in the
                    // field (the Initialize method reads the field), wire events, refresh the
                    // validators now that a validator exists, fix the panel order, and apply the
                    // theme colour.
                    var spotTradeViewControl = new Panels.SpotTradeView();
                    tabPage.Controls.Add(spotTradeViewControl);
                    _spotTradeViewControl = spotTradeViewControl;
                    InitializeSpotTradeView();
                    UpdateValidationLogic();
                    UIHelper.FixPanelOrdering(spotTradeViewControl);
                    SetTabBackgroundColour();
                    break;

                case TradeTicketViewConstants.OrderView:
                    var orderViewControl = new Panels.OrderView();
                    tabPage.Controls.Add(orderViewControl);
                    _orderViewControl = orderViewControl;
                    InitializeOrderView();
                    UpdateValidationLogic();
                    UIHelper.FixPanelOrdering(orderViewControl);
                    SetTabBackgroundColour();
                    break;

                case TradeTicketViewConstants.OptionView:
                    var optionViewControl = new Panels.OptionView();
                    tabPage.Controls.Add(optionViewControl);
                    _optionViewControl = optionViewControl;
                    InitializeOptionView();
                    UpdateValidationLogic();
                    UIHelper.FixPanelOrdering(optionViewControl);
                    SetTabBackgroundColour();
                    break;

                case TradeTicketViewConstants.AlgorithmicOrderView:
                    var algorithmicOrderViewControl = new Panels.AlgorithmicOrderView();
                    tabPage.Controls.Add(algorithmicOrderViewControl);
                    _algorithmicOrderViewControl = algorithmicOrderViewControl;
                    InitializeAlgorithmicView();
                    UpdateValidationLogic();
                    UIHelper.FixPanelOrdering(algorithmicOrderViewControl);
                    SetTabBackgroundColour();
                    break;
            }
        }

        private void AddSupportedViews(IEnumerable<TabPage> additionList)
        {
            // Builds a position-ordered map of current and added pages. Example: with Spot (0) and
            // Option (2) shown and Order (1) added, the map is {0 Spot, 1 Order, 2 Option}; Order
            // is missing, IndexOfKey(1) is 1, and it is inserted at 1, giving Spot, Order, Option.
            SortedList<int, TabPage> indexedTabPages = new SortedList<int, TabPage>();

            foreach (TabPage tabPage in tabControlViews.TabPages)
            {
                indexedTabPages.Add(GetTabIndex(tabPage.Name), tabPage);
            }

            foreach (TabPage tabPage in additionList)
            {
                // SortedList.Add throws on a duplicate key, so the addition list must not contain
                // pages that are already shown; the caller adds only pages missing from the
                // TabControl.
                indexedTabPages.Add(GetTabIndex(tabPage.Name), tabPage);
            }

            foreach (KeyValuePair<int, TabPage> indexedTabPage in indexedTabPages)
            {
                if (!tabControlViews.TabPages.Contains(indexedTabPage.Value))
                {
                    int insertIndex = indexedTabPages.IndexOfKey(indexedTabPage.Key);
                    // Pages are inserted in ascending key order, so each insert index is valid
                    // against the pages already in place.
                    tabControlViews.TabPages.Insert(insertIndex, indexedTabPage.Value);
                }
            }
        }

        private TabPage GetTabPageToSelect(IEnumerable<TabPage> defaultTabPages, TabPage previousTabPage, bool changeOfInstrumentType)
        {
            // The first default page wins only when the previous page is not itself a default and
            // either the instrument type changed, nothing was selected, or the previous page is no
            // longer shown. Example: defaults [Spot], previous Option, type changed: Spot. Same
            // case without a type change, Option still shown: Option stays.
            if (defaultTabPages != null &&
                defaultTabPages.Count() > 0 &&
                !defaultTabPages.Contains(previousTabPage) &&
                (changeOfInstrumentType || previousTabPage == null || !tabControlViews.TabPages.Contains(previousTabPage)))
            {
                return defaultTabPages.First();
            }

            // Otherwise the previous page, possibly null, is kept; a null result leaves the
            // current selection untouched.
            return previousTabPage;
        }

        private void SelectTabForCurrentView()
        {
            // Brings the tab strip into line with the view model's CurrentView; a tab must already
            // be selected, because SelectedTab is read straight away.
            string tabName = _viewModel.CurrentView;

            if (tabControlViews.SelectedTab.Name == tabName) return;

            // If the view's page is not shown, nothing changes. Otherwise the page is selected and
            // populated, and every other page that still hosts a control loses it, so only the
            // selected view keeps a live control.
            if (tabControlViews.TabPages.ContainsKey(tabName))
            {
                tabControlViews.SelectTab(tabName);
                AddControlToTabPage(tabControlViews.TabPages[tabName]);
                foreach (TabPage tabPage in tabControlViews.TabPages)
                {
                    if (tabPage != tabControlViews.TabPages[tabName] && tabPage.Controls.Count != 0)
                        RemoveControlsFromTabPage(tabPage);
                }
            }
        }

        private void SetCurrentView(string viewName)
        {
            // no change, nothing to do.  Note this is also fundamental to ensuring no
            // re-entrance through here when the tab strip selection changes.
            if (_viewModel.CurrentView == viewName) return;

            // The current setter and notifier states are captured so both can be put back in the
            // finally block, whatever happens.
            var propertiesUpdatedSuccesfully = true;
            var settersOn = ModuleProperties.AreSettersSwitchedOn;
            var lastState = _instrumentNotifier.IsEnabled;

            try
            {
                // The instrument notifier is switched off while the view changes; it is restored
                // below and NotifyInsrumentChanged runs once after the switch, so at most one
                // broadcast follows the change.
                _instrumentNotifier.IsEnabled = false;

                if (settersOn) ModuleProperties.SuspendPropertySetters();
                // Setting CurrentView on the view model raises "CurrentView" in
                // ViewModel_PropertyChanged, which moves the adapter subscriptions and refreshes
                // the validators.
                _viewModel.CurrentView = viewName;
                ModuleProperties.SelectedView = _viewModel.CurrentView;
                UpdateTradingKeyboardState();
            }
            catch (Exception)
            {
                // The exception is rethrown after the flag is cleared, so the finally block skips
                // the property write-back and the title update but still restores the setters and
                // the notifier.
                propertiesUpdatedSuccesfully = false;
                throw;
            }
            finally
            {
                if (settersOn) ModuleProperties.ResumePropertySetters();

                if (propertiesUpdatedSuccesfully)
                {
                    // When an instrument is set, SelectedView is written again with setters forced
                    // on, so the chosen view is stored even when the caller had setters off; the
                    // setters are switched off again afterwards.
                    if (ModuleProperties.Instrument != InstrumentData.NoInstrument)
                    {
                        if (!settersOn) ModuleProperties.ResumePropertySetters();
                        ModuleProperties.SelectedView = viewName;
                        if (!settersOn) ModuleProperties.SuspendPropertySetters();
                    }

                    SetTitle();
                }

                _instrumentNotifier.IsEnabled = lastState;
                // The notifier state is restored before the call, so the notification is only sent
                // if the notifier was enabled when this method started.
                NotifyInsrumentChanged();
            }
        }

        private void NotifyInsrumentChanged()
        {
            // we should only be notifying on instrument change.
            if (!IsInitialized || _instrumentNotifier == null)
                return;

            // prevent streaming
            if (_instrumentNotifier.IsActive || !_instrumentNotifier.IsEnabled)
                return;

            // Only the option view filters incomplete contracts; other views broadcast any changed
            // contract through the branch below.
            if (_viewModel.CurrentView == TradeTicketViewConstants.OptionView)
            {
                var current = _viewModel.CurrentInstrumentTradeAdapter.GetInstrumentContract();

                // No broadcast is made when the contract equals the last one sent or received,
                // which also covers both being null.
                if ((current == null && _lastInstrumentContract == null) || Equals(current, _lastInstrumentContract))
                {
                    return;
                }

                // The barrier flags default to false when the adapter exposes no option trade
                // interface, so missing barriers then never block the broadcast.
                bool upperBarrierActive = false, lowerBarrierActive = false;
                var interfaceState = _viewModel.CurrentInstrumentTradeAdapter.GetOptionTradeInterface();
                if (interfaceState != null)
                {
                    upperBarrierActive = interfaceState.IsUpperBarrierActive;
                    lowerBarrierActive = interfaceState.IsLowerBarrierActive;
                }

                if (current != null && current.Contract != null)
                {
                    // The broadcast is skipped while an active barrier, or the strike, is NaN or
                    // an auto-suggest value. The strike is exempt for the two option-root types.
                    // Example: upper barrier active and NaN: skipped; upper barrier NaN but
                    // inactive, strike set: sent.
                    if ((PriceHelper.IsNaNOrAutoSuggestPriceValue(current.Contract.UpperBarrier) && upperBarrierActive) ||
                        (PriceHelper.IsNaNOrAutoSuggestPriceValue(current.Contract.LowerBarrier) && lowerBarrierActive) ||
                        (PriceHelper.IsNaNOrAutoSuggestPriceValue(current.Contract.Strike) &&
                        current.Instrument.Type != InstrumentTypes.VanillaOptionUsingOptionRoot &&
                        current.Instrument.Type != InstrumentTypes.ExoticOptionUsingOptionRoot))
                    {
                        // if the instrument is actively trading then don't bother notifying, otherwise mark to drop
                        // the next update if it has a value
                        _dropNextCompleteUpdate = _instrumentNotifier.IsActive;
                        return;
                    }
                }
                // drop logic, this should only be hit if there was a complete instrument update
                // following local updates, which should only ever occur during streaming
                if (_dropNextCompleteUpdate)
                {
                    // The dropped contract is not stored as the last contract, so a later
                    // identical contract still counts as a change.
                    _dropNextCompleteUpdate = false;
                    return;
                }

                // The contract is stored before it is sent, so a linked module echoing it back is
                // recognised as unchanged.
                _lastInstrumentContract = current;
                _instrumentNotifier.Notify(current, ClientStationEvent.Instrument, Host, this);
            }
            else if (_viewModel.CurrentInstrumentTradeAdapter != null)
            {
                // For non-option views, any contract that differs from the last one is broadcast
                // without checking for completeness.
                var current = _viewModel.CurrentInstrumentTradeAdapter.GetInstrumentContract();

                if ((current == null && _lastInstrumentContract == null) || Equals(current, _lastInstrumentContract))
                {
                    return;
                }

                _lastInstrumentContract = current;
                _instrumentNotifier.Notify(current, ClientStationEvent.Instrument, Host, this);
            }
        }

        private ITradeTicketTabView GetTabForCurrentView()
        {
            // Returns null before initialization or after Dispose, because _viewModel is null
            // then.
            if (_viewModel == null) return null;
            return GetTabForView(_viewModel.CurrentView);
        }

        private ITradeTicketTabViewModel GetViewModelForCurrentView()
        {
            var tab = GetTabForCurrentView();
            if (tab == null) return null;
            return tab.ViewModel;
        }

        private ITradeTicketTabView GetTabForView(string viewName)
        {
            // The returned view is also null when the page for a known view has no control loaded.
            switch (viewName)
            {
                case TradeTicketViewConstants.SpotTradeView:
                    return SpotTradeViewControl;

                case TradeTicketViewConstants.OrderView:
                    return OrderViewControl;

                case TradeTicketViewConstants.OptionView:
                    return OptionViewControl;

                case TradeTicketViewConstants.AlgorithmicOrderView:
                    return AlgorithmicOrderViewControl;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Re-displays the status icon and error message for the last failure to retrieve an instrument,
        /// or clears this information if the last instrument request was successful.
        /// </summary>
        public void DisplayLastInstrumentError()
        {
            // The reject reason comes from the current trade object and is None when any link in
            // the chain is missing, which clears the message below.
            var rejectReason = RejectReason.None;
            if (_viewModel != null && _viewModel.CurrentInstrumentTradeAdapter != null && _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic != null &&
                _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic.TradeObjectBase != null)
            {
                rejectReason = _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic.TradeObjectBase.InstrumentRejectReason;
            }

            if (rejectReason == RejectReason.BadBarrierValues && _controller != null && _controller.ForexOptionModel.TabIsSelected)
            {
                // There is a new barrier option mode where we will allow a try for barrier auto suggest pricing,
                // therefore we should not display any error message if current trade mode is barrier
                return;
            }

            if (rejectReason == RejectReason.None)
            {
                ClearMessage();
                return;
            }

            // Unlike ShowMessage, this shows the text through ShellShowMessage directly, so
            // _currentMessageStatus and _invalidInstrumentMessageShown keep their previous values.
            ShellShowMessage(ServerConnection.GetRejectReasonText(rejectReason));
        }
        #endregion // Tab management
        #endregion // Utility

        #region Account selector helpers

        /// <summary>
        /// Change of ClientId or AccountId
        /// </summary>
        /// <param name="account">Account id to switch to</param>
        /// <returns></returns>
        public bool SetSelectedAccountId(string account)
        {
            // Returns true only if the selector ended up on exactly the requested id, compared
            // case-sensitively; an id the selector cannot select returns false.
            accountSelector.SetSelectedAccountId(account, false);
            return accountSelector.SelectedAccountId == account;
        }

        public string GetSelectedAccountId()
        {
            // The first selected entry is taken when several are selected, and null is returned
            // when none are.
            if (!accountSelector.GetSelectedAccounts().Any())
                return null;

            return accountSelector.GetSelectedAccounts().First().AccountId;
        }

        public IList<string> GetAccountIds()
        {
            // Group entries are excluded, so only individual account ids are returned.
            return accountSelector.Accounts.Where(acc => !acc.IsGroup).Select(o => o.AccountId).ToList();
        }

        /// <summary>
        /// Returns a map from AccountId to LegalInstrumentTypes.
        /// </summary>
        public IDictionary<string, InstrumentTypes> GetAccountLegalInstrumentTypes()
        {
            // Builds the map from non-group accounts; ToDictionary throws if two such accounts
            // share an AccountId.
            return accountSelector.Accounts.Where(acc => !acc.IsGroup).ToDictionary(a => a.AccountId, a => a.LegalInstrumentTypes);
        }
        #endregion // Account selector helpers

        #region Trade ticket access
        public void SelectInstrument(InstrumentData instrument, bool resetProperties)
        {
            // Public entry point: no contract, and no forced selector refresh; resetProperties is
            // passed on to the adapter selection.
            SelectInstrument(instrument, null, resetProperties, false);
        }

        public void ModuleShowWarning(string message)
        {
            ShowMessage(message, (int)StatusIcon.Warning);
        }

        public void FocusAmountField()
        {
            var tab = GetTabForCurrentView();
            if (tab == null) return;
            tab.FocusAmountField();
        }

        /// <summary>
        /// The amount and price fields belong to the current view's control and are null when that
        /// control is not loaded.
        /// </summary>
        private AmountSelector AmountField
        {
            get
            {
                var tab = GetTabForCurrentView();
                if (tab == null) return null;
                return tab.AmountField;
            }
        }

        private PriceUpDown PriceField
        {
            get
            {
                var tab = GetTabForCurrentView();
                if (tab == null) return null;
                return tab.PriceField;
            }
        }

        public bool IsValidInstrument()
        {
            // False before initialization, with no loaded view, or when the view has no
            // instrument.
            var viewModel = GetViewModelForCurrentView();
            if (viewModel == null) return false;
            if (viewModel.Instrument == null) return false;
            return viewModel.Instrument.IsValid;
        }

        public double GetAmountValue()
        {
            // NaN stands for "no amount" when there is no trade logic to read from.
            if (_viewModel == null || _viewModel.CurrentInstrumentTradeAdapter == null || _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic == null)
                return double.NaN;

            return _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic.AmountValue;
        }

        public AmountInputFormat GetAmountValueFormat()
        {
            // None is returned when there is no trade logic.
            if (_viewModel == null || _viewModel.CurrentInstrumentTradeAdapter == null || _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic == null)
                return AmountInputFormat.None;

            return _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic.AmountValueFormat;
        }

        public bool TrySetFormattedAmount(double amount)
        {
            var tab = GetTabForCurrentView();
            if (tab == null) return false;
            return tab.TrySetFormattedAmount(amount);
        }

        public bool TrySetRawAmount(double amount)
        {
            var tab = GetTabForCurrentView();
            if (tab == null) return false;
            return tab.TrySetRawAmount(amount);
        }

        public AmountData GetAmountData()
        {
            // Amount data is only looked up for a valid instrument on a loaded view.
            if (!IsValidInstrument()) return null;

            var viewModel = GetViewModelForCurrentView();
            if (viewModel == null) return null;

            return Shell.Instruments.GetAmountData(viewModel.Instrument);
        }

        public InstrumentData GetInstrument()
        {
            if (!IsValidInstrument()) return null;

            var viewModel = GetViewModelForCurrentView();
            if (viewModel == null) return null;

            return viewModel.Instrument;
        }

        public bool GetPriceAskVisible()
        {
            if (_viewModel == null || _viewModel.CurrentInstrumentTradeAdapter == null)
                return false;

            return _viewModel.CurrentInstrumentTradeAdapter.PriceAskVisible;
        }

        public double GetMaxAmount()
        {
            if (_viewModel == null || _viewModel.CurrentInstrumentTradeAdapter == null || _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic == null)
                return double.NaN;

            return _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic.MaxAmount;
        }

        public bool IsDirectTradeAvailable()
        {
            // Direct trading is available only when the current view model implements
            // IDirectTradeViewModel; the two direct-trade calls below return false otherwise.
            return GetViewModelForCurrentView() is IDirectTradeViewModel;
        }

        public bool DirectTradeProcessLink()
        {
            var directTradeViewModel = GetViewModelForCurrentView() as IDirectTradeViewModel;
            if (directTradeViewModel == null) return false;
            return directTradeViewModel.ProcessLink();
        }

        public bool DirectTradeProcessTrade(BuySellType buySellType)
        {
            var directTradeViewModel = GetViewModelForCurrentView() as IDirectTradeViewModel;
            if (directTradeViewModel == null) return false;
            return directTradeViewModel.ProcessTrade(buySellType);
        }

        public bool GetIsTradingEnabled()
        {
            return Shell.IsTradingEnabled;
        }

        public InstrumentData GetInstrumentFromPersistData(InstrumentPersistData ipd, bool onlyValidIfExists)
        {
            // With onlyValidIfExists set, the lookup is restricted to FX spot, forward and
            // option-group types and to valid instruments only.
            if (!onlyValidIfExists)
                return Shell.Instruments.GetInstrument(ipd);

            return Shell.Instruments.GetInstrument(ipd, InstrumentTypes.SpotOrForwardFX | InstrumentTypes.OptionGroup, InstrumentOptions.ValidOnly);
        }

        public void EnsureTradingEnabled()
        {
            UIHelper.EnsureTradingEnabled(Shell);
        }

        public bool IsInstrumentTradableAgainstSelectedAccount()
        {
            var selectedInstrument = GetInstrument();
            // The instrument counts as tradable if any selected account can trade its type.
            return selectedInstrument != null && selectedInstrument.IsValid &&
                   accountSelector.GetSelectedAccounts().Any(a => a.CanTrade(selectedInstrument.Type));
        }
        #endregion // Trade ticket access

        #region Module linking
        /// <summary>
        /// The supported <see cref="ModuleLinkingNotifyType" />
        /// </summary>
        public override int SupportedModuleLinkingVersion
        {
            get { return 1; }
        }

        /// <summary>
        /// Process any <see cref="ModuleLinkingNotifyType" /> module group notifications.
        /// </summary>
        /// <param name="e"><see cref="NotifyEventArgs"/></param>
        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            // Dispatches shell and linked-module notifications. Most cases need the view model and
            // do nothing before ModuleInitialize.
            switch (e.EventType)
            {
                case ClientStationEvent.Streaming:
                    if (_viewModel == null) break;
                    // While streaming, the whole module is enabled only if the trade logic allows
                    // property changes.
                    Enabled = _viewModel.IsTradeLogicPropertyChangeAllowed();
                    break;

                case ClientStationEvent.TradingEnabled:
                    // Unlike the streaming case, ShouldEnable keeps the module enabled when there
                    // is no valid instrument.
                    Enabled = ShouldEnable();
                    break;

                case ClientStationEvent.TradingKeyboardEnabled:
                    if (_viewModel != null)
                    {
                        // The view model re-reads the trading-enabled state, and then every loaded
                        // view refreshes its shell settings.
                        _viewModel.UpdateTradingEnabled();
                    }
                    UpdateShellSettings();
                    break;

                case ClientStationEvent.OrderSafetyChanged:
                    if (_viewModel == null) break;
                    _viewModel.UpdateTradingSafetySettings();
                    break;

                case ClientStationEvent.PreTradeDisclaimersChanged:
                    if (_viewModel == null) break;
                    _viewModel.PreTradedeDisclaimersChanged(e.Data as PreTradeDisclaimerRule);
                    break;

                case ClientStationEvent.AccountLegalInstrumentTypesChanged:
                    UpdateShellSettings();
                    break;

                case ClientStationEvent.PositionState:
                    if (_viewModel == null) break;
                    _viewModel.RefreshAllocationData();
                    break;

                case ClientStationEvent.PanicStop:
                    // A panic stop disarms keyboard trading, which also pushes the Disabled state
                    // to the spot and option view models.
                    SetTradingKeyboardArmed(false);
                    break;

                case ClientStationEvent.PriceSplitUpdate:
                    instrumentSelector.RefreshRecentlyTradedInstruments();
                    break;

                case ClientStationEvent.Instrument:
                    // The notifier helper forwards a received contract to
                    // HandleInstrumentContractNotification.
                    _instrumentNotifier.HandleNotification(e.Data as InstrumentContract);
                    break;
                case ClientStationEvent.AccountSelection:
                    _accountNotifier.HandleNotification(e.Data as Account);
                    break;
                case ClientStationEvent.InstrumentGroup:
                    // The selector is given this module's current linking group.
                    instrumentSelector.ModuleLinkingGroup = Shell.ModuleLinkingGroups.GetGroup(this);
                    break;

                // Link and unlink events are received but need no handling here.
                case ClientStationEvent.InstrumentLinked:
                case ClientStationEvent.InstrumentUnlinked:
                    break;
            }
        }
        #endregion

        private bool ShouldEnable()
        {
            // False without a view model. True when no valid instrument is selected, so the user
            // can still pick one. Otherwise it follows IsTradeLogicPropertyChangeAllowed.
            return
                _viewModel != null &&
                (_viewModel.CurrentInstrumentTradeAdapter.Instrument == null ||
                 !_viewModel.CurrentInstrumentTradeAdapter.Instrument.IsValid ||
                 _viewModel.IsTradeLogicPropertyChangeAllowed());
        }

        private void UpdateShellSettings()
        {
            // Pushes the shell settings into every supported view whose control is loaded; views
            // without a control are skipped.
            if (_viewModel != null && _viewModel.CurrentInstrumentTradeAdapter != null)
            {
                // update all views only (tabs may be similar but may also just have static properties
                foreach (string viewName in _viewModel.GetSupportedViews())
                {
                    var tab = GetTabForView(viewName);
                    if (tab != null && tab.ViewModel != null)
                    {
                        tab.ViewModel.UpdateShellSettings();
                    }
                }
            }
        }

        #region IModuleOnKeyActionInfoProvider Members

        private void SetTradingKeyboardArmed(bool armed)
        {
            // The flag is stored first, because UpdateTradingKeyboardState reads it.
            _tradingKeyboardArmed = armed;
            UpdateTradingKeyboardState();
        }

        public override void ModuleActivated()
        {
            _moduleActive = true;
            UpdateTradingKeyboardState();
        }

        public override void ModuleDeactivated()
        {
            _moduleActive = false;
            UpdateTradingKeyboardState();
        }

        private void UpdateTradingKeyboardState()
        {
            // Armed and active gives EnabledActive; armed and inactive gives EnabledInactive;
            // unarmed gives Disabled whether or not the module is active.
            TradingKeyboardState keyboardState = _tradingKeyboardArmed ? (_moduleActive ? TradingKeyboardState.EnabledActive : TradingKeyboardState.EnabledInactive) : TradingKeyboardState.Disabled;

            // Only the spot and option view models receive the keyboard state; the order and
            // algorithmic views are not updated.
            if (SpotTradeViewControl != null && SpotTradeViewControl.TypedViewModel != null)
            {
                SpotTradeViewControl.TypedViewModel.TradingKeyboardState = keyboardState;
            }

            if (OptionViewControl != null && OptionViewControl.TypedViewModel != null)
            {
                OptionViewControl.TypedViewModel.TradingKeyboardState = keyboardState;
            }
        }

        public bool AreTradeButtonsEnabled()
        {
            // Trade buttons count as enabled only when keyboard trading is armed and the module is
            // active.
            return _tradingKeyboardArmed && _moduleActive;
        }

        public void SwapTradingKeyboardArming()
        {
            SetTradingKeyboardArmed(!_tradingKeyboardArmed);
        }

        public override bool ModuleOnKeyAction(string actionId, ModuleParameters mParams)
        {
            bool actionHandled = false;
            string failureString = null;

            TradingAction tradingAction;
            bool validTrade = true;

            try
            {
                // Enum.Parse is case-sensitive here and also accepts numeric strings; any other
                // unknown name throws ArgumentException and marks the action as invalid.
                tradingAction = (TradingAction)Enum.Parse(typeof(TradingAction), actionId);
            }
            catch (ArgumentException)
            {
                validTrade = false;
                tradingAction = TradingAction.Unknown;
            }
            // try to perform requested action
            // conditions for actionHandled == true:
            //      - "You are not the selected ticket"
            //      - Action performed by this module successfully.
            if (IsHidden() || (validTrade && _moduleOnKeyActionProcessor.ShouldIgnoreAction(tradingAction, mParams)))
            {
                // Hidden tickets and actions the helper chooses to ignore are reported as handled,
                // so no failure message is shown; invalid action ids are never passed to
                // ShouldIgnoreAction.
                actionHandled = true;
            }
            else
            {
                ClientStation.Log.DebugFormat("TradeTicket: keyboard trading action \"{0}\" with params {1}", actionId, mParams);
                if (validTrade)
                {
                    actionHandled = _moduleOnKeyActionProcessor.ModuleOnKeyAction(tradingAction, mParams, ref failureString);
                }
                else
                {
                    // An unrecognised action leaves actionHandled false, so ProcessKeyActionResult
                    // shows the default failure text for TradingAction.Unknown.
                    ClientStation.Log.WarnFormat("TradeTicket: keyboard trading action \"{0}\" has not been recognized.", actionId);
                }

                ProcessKeyActionResult(actionHandled, failureString, tradingAction);
            }

            return actionHandled;
        }

        private void ProcessKeyActionResult(bool actionResult, string error, TradingAction tradingAction)
        {
            // Success clears any message. Failure shows a warning, raised to an error for
            // BuyNumberTwo and SellNumberTwo, and uses the helper's default text when no failure
            // text was supplied.
            if (actionResult)
            {
                ClearMessage();
            }
            else
            {
                var level = StatusIcon.Warning;
                if (tradingAction == TradingAction.BuyNumberTwo || tradingAction == TradingAction.SellNumberTwo)
                {
                    level = StatusIcon.Error;
                }

                if (string.IsNullOrEmpty(error))
                {
                    error = ModuleOnKeyActionHelper.GetDefaultActionFailedMessage(tradingAction);
                }
                ShowMessage(error, (int)level);
            }
        }
        #endregion

        #region Parent methods
        protected override void ModuleParentHierarchyChanged()
        {
            // After the parent changes, the module tooltip provider is handed to each loaded view;
            // unloaded views get it in their Initialize methods.
            base.ModuleParentHierarchyChanged();

            if (_spotTradeViewControl != null)
            {
                _spotTradeViewControl.Tooltip = ModuleToolTip;
            }

            if (_orderViewControl != null)
            {
                _orderViewControl.Tooltip = ModuleToolTip;
            }

            if (_optionViewControl != null)
            {
                _optionViewControl.Tooltip = ModuleToolTip;
            }

            if (_algorithmicOrderViewControl != null)
            {
                _algorithmicOrderViewControl.Tooltip = ModuleToolTip;
            }
        }
        #endregion // Parent methods

        #region Initialization
        protected override void ModuleInitialize()
        {
            // A disposed module is not initialized.
            if (IsDisposed) return;

            // The key action helper is created before the try block, so it exists even if a later
            // step fails.
            _moduleOnKeyActionProcessor = new ModuleOnKeyActionHelper(this, Shell);

            try
            {
                // The wait cursor, size suppression and initialised flag are all handled in the
                // finally block, whatever the outcome.
                Cursor = Cursors.WaitCursor;
                SuspendLayout();
                SuppressSizeChanged();

                _controller = _modelFactory.CreateTradeTicketController(this, _modelFactory, ModuleProperties, Shell, ServiceProvider);
                // Subscriptions are made before any state is restored, so changes raised during
                // the restore reach these handlers.
                _controller.TradeStateUpdated += ControllerTradeStateUpdated;

                _viewModel = _viewModelFactory.CreateTradeTicketViewModel(_controller);
                _viewModel.PropertyChanged += ViewModel_PropertyChanged;
                _viewModel.CacheUpdated += ViewModel_CacheUpdated;
                _viewModel.ShellMessageChanged += TabView_ShellMessage;
                // Subscribes to the initial trade adapter; SelectInstrument moves these
                // subscriptions whenever the adapter is replaced.
                SubscribeToPropertiesForCurrentInstrumentViewModel();

                _tradeMakerAlerter = _instrumentAlerterFactory.CreateTradeMakerAlerter();
                // The selector offers FX spot and forward, option-group and the module's
                // compatible instrument types.
                instrumentSelector.Initialize(Shell, _tradeMakerAlerter, Shell.Instruments, InstrumentTypes.SpotOrForwardFX | InstrumentTypes.OptionGroup | ModuleItem.CompatibleInstruments, ForexOptionStrategyTypes.None, InstrumentDisplayMode.Default, null);
                ModuleSetToolTip(lblLastUpdated, ClientStation.Strings.ColumnHeadingLastUpdated);
                instrumentSelector.BeforeDragAndDrop += instrumentSelector_BeforeDragAndDrop;

                // With the instruments of the module's own row (a stock ticket's shares), which the restore looks up.
                ModuleProperties.SupportedInstrumentTypes = InstrumentTypes.SpotOrForwardFX | InstrumentTypes.OptionGroup | ModuleItem.CompatibleInstruments;
                // The module parameters are imported before the restore below reads them.
                ModuleProperties.ImportParameters(Parameters);

                try
                {
                    // Property notifications are off during the restore and are always switched
                    // back on in the finally block.
                    ModuleProperties.EnableNotify = false;
                    InitializeFromModuleProperties();
                }
                finally
                {
                    ModuleProperties.EnableNotify = true;
                }

                // Subscribed only after the restore, so changes raised while the restore runs do
                // not reach AlgorithmicOrderModelHasValidStrategiesChanged.
                _controller.AlgorithmicOrderModel.ShowAlgorithmicOrderTabChanged += AlgorithmicOrderModelHasValidStrategiesChanged;

                var viewRestored = false;
                // With a saved view, the tabs are arranged with changeOfInstrumentType false, so
                // the restored tab is kept while it is supported; without one, true lets the
                // default tab win.
                if (!string.IsNullOrEmpty(ModuleProperties.SelectedView))
                {
                    SetCurrentView(ModuleProperties.SelectedView);
                    viewRestored = true;
                }

                ShowTabsRelevantForCurrentInstrument(!viewRestored);
                UpdateTabVisibilityState();
                InitializeValidation();

                ResumeLayout();
                UpdatePreferredSize();
            }
            catch (Exception ex)
            {
                // Critical exceptions propagate; any other failure is logged and leaves the module
                // partly initialized but open.
                if (Util.IsCriticalException(ex)) throw;

                ClientStation.Log.Error("TradeTicket: Unable to initialize module.", ex);
            }
            finally
            {
                Cursor = Cursors.Default;
                // Set even after a failure, so later size changes and account selections behave as
                // for an initialized module.
                _initialised = true;
                ReenableSizeChanged();
                Invalidate();
            }
        }

        private void InitializeAlgorithmicView()
        {
            // Maps the "Account" and "Instrument" validation keys onto the shared selectors, so
            // errors for those fields show next to the selectors rather than inside the view. Each
            // Initialize method below does the same for its own provider.
            validationProviderAlgorithmicOrders.AddMapping("Account", accountSelector.AccountSelector, ErrorIconAlignment.MiddleLeft, 2);
            validationProviderAlgorithmicOrders.AddMapping("Instrument", instrumentSelector, ErrorIconAlignment.MiddleRight, 2);

            // Initialize runs before the events are wired, so events raised during initialization
            // do not reach the module's handlers.
            _algorithmicOrderViewControl.Initialize(_controller.AlgorithmicOrderModel, _viewModelFactory, Shell, validationProviderAlgorithmicOrders);
            _algorithmicOrderViewControl.Tooltip = ModuleToolTip;
            _algorithmicOrderViewControl.UserChangedTradeData += ClearMessages;
            _algorithmicOrderViewControl.ModuleLaunchRequired += TabView_ModuleLaunchRequired;
            _algorithmicOrderViewControl.EnabledChanged += TabView_EnabledChanged;
            _algorithmicOrderViewControl.SizeChanged += TabView_SizeChanged;
        }

        private void InitializeOptionView()
        {
            validationProviderOptions.AddMapping("Account", accountSelector.AccountSelector, ErrorIconAlignment.MiddleLeft, 2);
            validationProviderOptions.AddMapping("Instrument", instrumentSelector, ErrorIconAlignment.MiddleRight, 2);

            // The expiration cut is hidden when bit 0 of ConfigMode is set; for example,
            // ConfigMode 3 hides it and ConfigMode 2 shows it.
            _controller.ForexOptionModel.ShowExpirationCut = (ModuleItem.ConfigMode & 1) != 1;
            _optionViewControl.Tooltip = ModuleToolTip;
            _optionViewControl.Initialize(_controller.ForexOptionModel, _viewModelFactory, Shell, validationProviderOptions);
            _optionViewControl.UserChangedTradeData += ClearMessages;
            _optionViewControl.ModuleLaunchRequired += TabView_ModuleLaunchRequired;
            _optionViewControl.EnabledChanged += TabView_EnabledChanged;
            _optionViewControl.CloseModule += TabView_CloseModule;
            _optionViewControl.SizeChanged += TabView_SizeChanged;
        }

        private void InitializeOrderView()
        {
            validationProviderOrders.AddMapping("Account", accountSelector.AccountSelector, ErrorIconAlignment.MiddleLeft, 2);
            validationProviderOrders.AddMapping("Instrument", instrumentSelector, ErrorIconAlignment.MiddleRight, 2);

            _orderViewControl.Initialize(_controller.OrderModel, _viewModelFactory, Shell, validationProviderOrders);
            _orderViewControl.Tooltip = ModuleToolTip;
            _orderViewControl.OrderIsValidChanged += OrderIsValidChanged;
            _orderViewControl.ModuleLaunchRequired += TabView_ModuleLaunchRequired;
            // The order view's close request comes from the controller's OrderModel rather than
            // from the control, and DisposeOrderView unhooks it from there.
            _controller.OrderModel.CloseModule += TabView_CloseModule;
            _orderViewControl.EnabledChanged += TabView_EnabledChanged;
            _orderViewControl.ContractOptionsInstrumentChanged += ContractOptionsInstrumentChanged;
            _orderViewControl.SizeChanged += TabView_SizeChanged;
            // Drops onto the order control go through the module's own drag handlers, which apply
            // the same instrument checks.
            _orderViewControl.DragEnter += TradeTicket_DragEnter;
            _orderViewControl.DragDrop += TradeTicket_DragDrop;
        }

        private void InitializeSpotTradeView()
        {
            validationProviderSpot.AddMapping("Account", accountSelector.AccountSelector, ErrorIconAlignment.MiddleLeft, 2);
            validationProviderSpot.AddMapping("Instrument", instrumentSelector, ErrorIconAlignment.MiddleRight, 2);

            _spotTradeViewControl.Initialize(_controller.SpotTradeModel, _viewModelFactory, Shell, validationProviderSpot);
            _spotTradeViewControl.ModuleLaunchRequired += TabView_ModuleLaunchRequired;
            _spotTradeViewControl.Tooltip = ModuleToolTip;
            _spotTradeViewControl.UserChangedTradeData += ClearMessages;
            _spotTradeViewControl.EnabledChanged += TabView_EnabledChanged;
            // A forward date change retitles the module, because SetTitle reads the title from the
            // view model.
            _spotTradeViewControl.ForwardDateChanged += ForwardDateChanged;
            _spotTradeViewControl.SizeChanged += TabView_SizeChanged;
        }

        public override bool ModuleInitializeForReuse(ModuleParameters parameters, ModuleItem moduleItem)
        {
            // A ticket is reused only for a module of the same type that is not in options-board
            // mode, not being edited when the request has no order id, and has no pending trade.
            if (!IsSimilarTo(moduleItem)) return false;

            if (ModuleProperties.ForexOptionModuleMode == ForexOptionModuleMode.OptionsBoard) return false;

            if (parameters == null)
                throw new ArgumentNullException("parameters");

            if (parameters.OrderId == 0 && IsEditingOrder()) return false;

            // A missing trade logic also refuses reuse.
            var tL = _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic;
            if (tL == null || tL.IsTradePending) return false;

            ModuleItem = moduleItem;

            try
            {
                ModuleProperties.EnableNotify = false;
                Parameters = parameters.Clone();
                // The properties are reset before the new parameters are imported. The same
                // restore, tab, validation and sizing steps as ModuleInitialize then follow, with
                // changeOfInstrumentType true so the default tab wins.
                ModuleProperties.ResetParameters();
                ModuleProperties.ImportParameters(Parameters);
                InitializeFromModuleProperties();
            }
            finally
            {
                ModuleProperties.EnableNotify = true;
            }

            ShowTabsRelevantForCurrentInstrument(true);
            UpdateTabVisibilityState();
            InitializeValidation();
            UpdatePreferredSize();
            // Moves focus as on creation; see GetControlToFocusOnCreation.
            FocusStartupControl();
            return true;
        }

        public bool IsEditingOrder()
        {
            // An order is being edited whenever the properties hold a non-zero order id.
            return ModuleProperties != null && ModuleProperties.OrderId != 0;
        }

        public override void ModuleInitializeState(IPersistedDataGetter data)
        {
            // Raised before the import, so the later instrument restore runs with property setters
            // suspended.
            _isBeingDeserialized = true;
            ModuleProperties.ImportModuleState(data);
        }

        public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
        {
            ModuleProperties.ExportModuleState(data);
        }

        protected override ModulePropertiesBase ModuleCreateProperties()
        {
            // Also called by IsThisYou to build a separate properties object for comparison.
            return _modelFactory.CreateModuleProperties(this);
        }

        protected override void ModuleSuspend()
        {
            _viewModel.SuspendAll();
        }

        protected override void ModuleResume()
        {
            _viewModel.Resume();
        }

        protected override void ModuleOnLocaleChanged(object sender, LocaleChangedEventArgs e)
        {
            if (_controller != null)
            {
                _controller.NotifyLocaleChanged();
            }
        }

        private void InitializeValidation()
        {
            UIHelper.InitializeValidationProvider(validationProviderSpot);
            UIHelper.InitializeValidationProvider(validationProviderOrders);
            UIHelper.InitializeValidationProvider(validationProviderOptions);
            UIHelper.InitializeValidationProvider(validationProviderAlgorithmicOrders);
        }

        #region Overridden methods/ window drawing methods
        /// <summary>
        /// Size has changed, make sure our refresh layout doesn't explode in a mess
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Repaints after a resize only once initialization has finished.
            if (_initialised) Invalidate();
        }
        #endregion

        /// <summary>
        /// Current trade state, used when trading is enabled to send prices to any linked modules
        /// </summary>
        public override IEnumerable<NotifyEventArgs> ModuleLinkingCurrentState
        {
            get
            {
                // An empty array is returned when there is no trade logic; otherwise the
                // instrument contract, account and allocation key are returned, in that order.
                if (_viewModel == null || _viewModel.CurrentInstrumentTradeAdapter == null || _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic == null)
                {
                    return new NotifyEventArgs[0];
                }

                var tradeLogic = _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic;
                return new[]
                           {
                               new NotifyEventArgs(ClientStationEvent.Instrument, tradeLogic.GetInstrumentContract()),
                               new NotifyEventArgs(ClientStationEvent.AccountSelection, tradeLogic.AccountObject),
                               new NotifyEventArgs(ClientStationEvent.AllocationKeySelection, tradeLogic.AllocationKey),
                           };
            }
        }
        #endregion //Initialization

        #region Menu management
        protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
        {
            // The copy item and the settings submenu both depend on the current trade logic having
            // an instrument.
            var tL = _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic;
            var hasTradeLogic = tL != null;

            var copyItem = ContextMenuHelper.MakeModuleMenuCopyItem(ContextMenuEditCopy_OnClick);
            var hasInstrument = hasTradeLogic && tL.Instrument != null;
            copyItem.Enabled = hasInstrument;

            var pasteItem = ContextMenuHelper.MakeModuleMenuPasteItem(ContextMenuEditPaste_OnClick);
            // Paste is enabled only when the clipboard holds valid FX spot, forward or
            // option-group instruments.
            pasteItem.Enabled = UIHelper.HasInstruments(Clipboard.GetDataObject(), InstrumentTypes.SpotOrForwardFX | InstrumentTypes.OptionGroup, InstrumentOptions.ValidOnly, ForexOptionStrategyTypes.None);

            ToolStripMenuItem settingsMenu = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSettingsSubMenu);

            if (_viewModel.CurrentView == TradeTicketViewConstants.SpotTradeView)
            {
                var instrument = _viewModel.CurrentInstrumentTradeAdapter.Instrument;
                // Each type test requires all bits of its flag. An FX swap, CFD or contract future
                // gets no duration submenu; a null instrument makes this false, so the submenu is
                // built but disabled.
                var hasNoOrderDurations = instrument != null &&
                    ((instrument.Type & InstrumentTypes.FxSwap) == InstrumentTypes.FxSwap ||
                     (instrument.Type & InstrumentTypes.Cfd) == InstrumentTypes.Cfd ||
                     (instrument.Type & InstrumentTypes.ContractFutures) == InstrumentTypes.ContractFutures);

                if (!hasNoOrderDurations)
                {
                    ToolStripMenuItem durationMenu = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuOrderDurationSubMenu) { Enabled = hasInstrument, Visible = true };
                    ToolStripMenuItem gtcItem = new ToolStripMenuItem_WithClickCleanup(StringHelper.GetString(DurationType.GoodTillCancel), null, ContextMenuDurationGtcOrder_OnClick);
                    ToolStripMenuItem dayOrderItem = new ToolStripMenuItem_WithClickCleanup(StringHelper.GetString(DurationType.DayOrder), null, ContextMenuDurationDoOrder_OnClick);

                    durationMenu.DropDown.ImageList = menu.ImageList;
                    durationMenu.DropDownItems.AddRange(new ToolStripItem[] { gtcItem, dayOrderItem });

                    // Each duration item is shown only if the trade logic supports that duration,
                    // and it is ticked from ModuleProperties.
                    gtcItem.Visible = hasTradeLogic && tL.IsSupportedOrderDuration(DurationType.GoodTillCancel);
                    gtcItem.Checked = ModuleProperties.OrderDuration == DurationType.GoodTillCancel;
                    dayOrderItem.Visible = hasTradeLogic && tL.IsSupportedOrderDuration(DurationType.DayOrder);
                    dayOrderItem.Checked = ModuleProperties.OrderDuration == DurationType.DayOrder;

                    settingsMenu.DropDown.ImageList = menu.ImageList;
                    settingsMenu.DropDownItems.AddRange(new ToolStripItem[] { durationMenu, new ToolStripSeparator() });
                }
            }

            // Choosing another instrument is not offered while an order is being edited.
            if (!IsEditingOrder())
            {
                ToolStripMenuItem selectInstrumentItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSelectInstrument, null, ContextMenuSelectInstrument_OnClick);
                menu.Items.Add(selectInstrumentItem);
            }

            ToolStripMenuItem addToFavoritesItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuAddToFavorites, null, ContextMenuAddToFavorites_OnClick) { Enabled = hasInstrument };
            menu.Items.Add(addToFavoritesItem);

            if (hasInstrument)
            {
                ContextMenuHelper.AddModulesMenuSection(menu.Items, menu.ImageList, tL.Instrument, ContextMenuModule_OnClick, ModuleItem, _tradeMakerAlerter);
            }

            ToolStripMenuItem editAmountsItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.AmountEditAmount1, null, ContextMenuEditAmounts_OnClick) { Visible = hasInstrument };
            if (hasInstrument)
            {
                // The format placeholder is filled with the option root's symbol when the
                // instrument has one, and with the instrument's own symbol otherwise.
                editAmountsItem.Text = string.Format(editAmountsItem.Text, Shell.Instruments.GetOptionRootOrInstrument(tL.Instrument).Symbol);
            }
            settingsMenu.DropDownItems.Add(editAmountsItem);

            var tab = GetTabForCurrentView();
            // Items from the current view are appended after a separator, and only when the view
            // returns any.
            var tabMenuItems = tab == null ? null : tab.GetContextMenuItems();
            if (tabMenuItems != null && tabMenuItems.Length != 0)
            {
                settingsMenu.DropDownItems.Add(new ToolStripSeparator());
                settingsMenu.DropDownItems.AddRange(tabMenuItems);
            }

            menu.Items.AddRange(new ToolStripItem[] { new ToolStripSeparator(), copyItem, pasteItem });

            // The settings submenu is attached only when there is an instrument, so its duration
            // and edit-amount items are never reachable without one.
            if (hasInstrument)
            {
                menu.Items.AddRange(new ToolStripItem[] { new ToolStripSeparator(), settingsMenu });
            }
        }

        private void ContextMenuModule_OnClick(object sender, EventArgs e)
        {
            var tL = _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic;
            if (tL == null) return;

            var contract = _viewModel.CurrentInstrumentTradeAdapter.ContractParameters;
            // The contract is passed only when the adapter has one; the launched module also
            // receives the allocation key, account, amount, amount format and client id.
            var contractListToPass =  contract == null ? null : new List<ContractParameters>(1) { contract };

            UIHelper.LaunchModule(sender as ToolStripMenuItem, new List<InstrumentData>(1) { tL.Instrument }, contractListToPass, tL.AllocationKey, tL.Account, tL.Amount, ModuleStatistics, ModuleLaunchHelper.LocationOf(this), tL.AmountValueFormat, tL.AmountValue, ModuleProperties.ClientId);
        }

        private void ContextMenuSelectInstrument_OnClick(object sender, EventArgs e)
        {
            instrumentSelector.ShowSelector();
        }

        private void ContextMenuAddToFavorites_OnClick(object sender, EventArgs e)
        {
            var tL = _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic;
            if (tL == null) return;

            Shell.Instruments.AddInstrumentToFavorite(tL.Instrument);
        }

        private void ContextMenuDurationGtcOrder_OnClick(object sender, EventArgs e)
        {
            var tL = _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic;
            if (tL == null)  return;

            // The properties and the trade logic are both updated, with no end date and an
            // unlimited period; the day-order handler below does the same for DayOrder.
            ModuleProperties.OrderDuration = DurationType.GoodTillCancel;
            ModuleProperties.OrderDurationPeriod = DurationPeriod.Infinity;
            tL.SetOrderDuration(new OrderDuration(DurationType.GoodTillCancel, DateTime.MinValue, DurationPeriod.Infinity), true);
        }

        private void ContextMenuDurationDoOrder_OnClick(object sender, EventArgs e)
        {
            var tL = _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic;
            if (tL == null) return;

            ModuleProperties.OrderDuration = DurationType.DayOrder;
            ModuleProperties.OrderDurationPeriod = DurationPeriod.Infinity;
            tL.SetOrderDuration(new OrderDuration(DurationType.DayOrder, DateTime.MinValue, DurationPeriod.Infinity), true);
        }

        private void ContextMenuEditAmounts_OnClick(object sender, EventArgs e)
        {
            var tL = _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic;
            if (tL == null) return;

            // The next/previous amounts option is passed as true only when every bit of
            // NextPrevAmounts is set in ConfigMode.
            using (var dialog = new EditAmountsForm(tL.Instrument, tL.TradeSubType, tL.IsSupportedOrderType,
                (ModuleItem.ConfigMode & (int)ModuleConfigMode.NextPrevAmounts) == (int)ModuleConfigMode.NextPrevAmounts, GetAmountValueFormat()))
            {
                dialog.ShowDialog();
            }
        }

        private void ContextMenuEditCopy_OnClick(object sender, EventArgs e)
        {
            var tL = _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic;
            if (tL == null) return;

            if (tL.Instrument != null)
            {
                // The instrument's persist data is copied, plus its contract parameters when
                // present, so a paste can rebuild the same contract.
                var dragAssist = new DragAssist();
                dragAssist.Add(tL.Instrument.GetPersistData());

                var contract = _viewModel.CurrentInstrumentTradeAdapter.ContractParameters;
                if (contract != null)
                {
                    dragAssist.AddContractParameters(contract);
                }

                dragAssist.DoClipboard();
            }
        }

        private void ContextMenuEditPaste_OnClick(object sender, EventArgs e)
        {
            // Pasting uses the same path as a drop; see SelectInstrumentFromDataObject.
            SelectInstrumentFromDataObject(Clipboard.GetDataObject());
        }
        #endregion // Menu management

        #region Helpers

        void HandleChangedNotification(Account obj)
        {
            // A null account is passed on as an empty id.
            SetSelectedAccountId(obj != null ? obj.AccountId : string.Empty);
        }

        void HandleInstrumentContractNotification(InstrumentContract instrumentContract)
        {
            // A null contract from a linked module is ignored.
            if (instrumentContract == null)
            {
                return;
            }

            // Stored as the last contract before anything else, so the resulting change is not
            // broadcast back.
            _lastInstrumentContract = instrumentContract;

            var instrumentData = Shell.Instruments.DissolveInstrument(instrumentContract.Instrument);
            var contract = instrumentContract.Contract;
            // When the received instrument is not an FX or option type, or is not tradable or
            // valid, a valid FX or option instrument is looked up instead and the foreign contract
            // is dropped.
            if ((instrumentData.Type & (InstrumentTypes.SpotOrForwardFX | InstrumentTypes.OptionGroup)) == 0
                || !instrumentData.IsTradable || !instrumentData.IsValid)
            {
                instrumentData = Shell.Instruments.GetInstrument(instrumentData, InstrumentTypes.SpotOrForwardFX | InstrumentTypes.OptionGroup, InstrumentOptions.ValidOnly);
                contract = null;
            }

            SetSelectedInstrument(instrumentData, contract);
        }

        private bool IsHidden()
        {
            // Hidden means the host reports this module as not visible, the module has no width or
            // height, or it is inactive.
            return (Host != null && !Host.IsVisible(this)) || Width == 0 || Height == 0 || !_moduleActive;
        }

        private void SetTitle()
        {
            // Uses the module's display name when the view model has no title.
            var tabTitle = _viewModel.GetTitle();
            if (string.IsNullOrEmpty(tabTitle))
            {
                tabTitle = ModuleItem.DisplayName;
            }
            ShellSetCaption(tabTitle);
        }

        private void clientAccountSelector_ManualSizingRequired(object sender, EventArgs e)
        {
            // Unsubscribes first, so this layout pass runs at most once.
            accountSelector.ManualSizingRequired -= clientAccountSelector_ManualSizingRequired;

            var clientInformation = _viewModel.ClientInformation;
            if (clientInformation == null) return;

            // The account label width is aligned with the instrument label, and the selector takes
            // the space to the right of it.
            accountSelector.SetLabelWidth(labelInstrument.Width);
            accountSelector.SetSelectorWidth(accountSelector.MaximumSize.Width - labelInstrument.Bounds.Right);

            // With several clients, the header grows by the selector's current height. Example: a
            // 24 px selector makes the account panel, selector and header 24 px taller, moves the
            // tab control down 24 and adds 24 to the preferred height.
            if (clientInformation.Clients != null && clientInformation.Clients.Count > 1)
            {
                accountSelector.ClientSelectorVisible = true;

                var extraHeight = accountSelector.Height;
                panelAccount.Height += extraHeight;
                accountSelector.Height += extraHeight;
                panelHeader.Height += extraHeight;
                tabControlViews.Top += extraHeight;
                ModulePreferredSize = new ModuleSize(Width, Height + extraHeight);
            }
            else
            {
                accountSelector.ClientSelectorVisible = false;
            }

            // The account panel is hidden when there is at most one account and one client and no
            // shared account; the header shrinks and the tab control moves up by the panel's
            // height.
            if (clientInformation.Accounts != null && clientInformation.Clients != null &&
                clientInformation.Accounts.Count <= 1 && clientInformation.Clients.Count <= 1 &&
                !HasSharedAccount(clientInformation.Accounts))
            {
                panelAccount.Visible = false;
                panelHeader.Height -= panelAccount.Height;
                tabControlViews.Top -= panelAccount.Height;
            }

            PlacePanelLastUpdated();
        }

        private static bool HasSharedAccount(IEnumerable<Account> accounts)
        {
            if (accounts != null)
            {
                // Null input counts as having no shared account.
                return accounts.Any(account => account.IsSharedAccount);
            }

            return false;
        }

        #region Initialize from module properties
        private void InitializeFromModuleProperties()
        {
            // Order matters: the account is restored first because SelectInstrument reads the
            // selector's selected account, then the instrument, then the amount for the resulting
            // view.
            try
            {
                try
                {
                    _tabControlIsFrozenForInit = true;

                    RestoreAccountFromModuleProperties(ModuleProperties);
                    RestoreInstrumentFromModuleProperties(ModuleProperties);

                    RestoreAmountFromModuleProperties(ModuleProperties);
                }
                finally
                {
                    // Tab changes are allowed again even if a restore step threw.
                    _tabControlIsFrozenForInit = false;
                }

                if (IsEditingOrder())
                {
                    // When editing, the adapter is switched to the order being edited after the
                    // normal restore.
                    _viewModel.SetTradeAdapterFromOrderId(ModuleProperties.OrderId);
                }

                instrumentSelector.Enabled = _viewModel.InstrumentSelectorEnabled;
                accountSelector.Enabled = _viewModel.AccountSelectorEnabled;

                if (_controller != null && _controller.AlgorithmicOrderModel != null)
                {
                    _controller.AlgorithmicOrderModel.Initialize();
                }
            }
            catch (ArgumentException ex)
            {
                if (Util.IsCriticalException(ex)) throw;

                // Invalid stored settings only produce a warning in the log; the module continues
                // with whatever was restored.
                ClientStation.Log.Warn("TradeTicket.ModuleInitialize() - invalid module settings/parameters", ex);
            }
        }

        private void RestoreAmountFromModuleProperties(ITradeTicketModuleProperties props)
        {
            // Restore state of IModuleProperties
            var settersOn = props.AreSettersSwitchedOn;

            // Nothing is restored when no amount format was stored; otherwise the format and value
            // go to the current view's view model, if one is loaded, with setters suspended.
            if (props.AmountValueFormat != AmountInputFormat.None)
            {
                props.SuspendPropertySetters();
                try
                {
                    var viewModel = GetViewModelForCurrentView();
                    if (viewModel != null)
                    {
                        viewModel.AmountValueFormat = props.AmountValueFormat;
                        viewModel.AmountValue = props.AmountValue;
                    }
                }
                finally
                {
                    if (settersOn) props.ResumePropertySetters();
                }
            }
        }

        private void RestoreAccountFromModuleProperties(ITradeTicketModuleProperties props)
        {
            // Init the Account Selector.
            if (!accountSelector.IsInitialized)
            {
                // The handlers are wired and the selector is initialized only the first time;
                // later calls just select the stored account.
                accountSelector.AccountSelected += AccountSelector_AccountSelected;
                accountSelector.ClientSelected += AccountSelector_ClientSelected;
                accountSelector.ManualSizingRequired += clientAccountSelector_ManualSizingRequired;
                accountSelector.Initialize(_viewModel.ClientInformation, InstrumentTypes.SpotOrForwardFX | InstrumentTypes.OptionGroup, props.Account, props.ClientId, -3);
            }
            else
            {
                accountSelector.SetSelectedAccountId(ModuleProperties.Account, false);
            }

            // If the selector settled on a different account from the stored one (compared
            // case-insensitively), that account is written back. Example: stored "abc", selected
            // "ABC": no write; a stored account that is no longer available: the selector's choice
            // is stored.
            if (accountSelector.SelectedAccountId != string.Empty && string.Compare(accountSelector.SelectedAccountId, props.Account, true, CultureInfo.InvariantCulture) != 0)
            {
                props.Account = accountSelector.SelectedAccountId;
            }
        }

        private void RestoreInstrumentFromModuleProperties(ITradeTicketModuleProperties props)
        {
            InstrumentData contractInstrument;
            if (props.Instrument != null) // restore previous instrument
            {
                // A stored contract option waits for ContractOptionsInstrumentChanged to apply its
                // amount.
                var isContractOption = (props.Instrument.Type & InstrumentTypes.ContractOptionGroup) != 0;
                _contractOptionInitialized = !isContractOption;
                // When the module's compatible types have no bits outside the contract-option
                // group and the stored instrument is not a contract option, it is treated as an
                // underlying and mapped to its option root; the underlying is kept in
                // InitialUnderlyingInstrument.
                if ((ModuleItem.CompatibleInstruments & ~InstrumentTypes.ContractOptionGroup) == 0 && !isContractOption)
                {
                    contractInstrument = ContractOptionsHelper.GetOptionRootFromUnderlying(Shell.Instruments, props.Instrument);
                    props.InitialUnderlyingInstrument = props.Instrument;
                }
                else
                {
                    contractInstrument = Shell.Instruments.GetInstrument(props.Instrument.GetPersistData(), ModuleItem.CompatibleInstruments, InstrumentOptions.ValidOnly);
                }

                if (contractInstrument.Type != props.Instrument.Type && (props.Instrument.Type & (InstrumentTypes.OptionGroup | InstrumentTypes.Deprecated)) == 0)
                {
                    // if instrument is NoInstrument or a option root, skip replacing with contract option, next selected option contract will be set.
                    props.Instrument = contractInstrument;
                }
            }

            // Restore state of IModuleProperties
            var settersOn = ModuleProperties.AreSettersSwitchedOn;

            // Setters are suspended only when persisted state is being deserialized and they were
            // on to begin with.
            try
            {
                if (settersOn && _isBeingDeserialized) props.SuspendPropertySetters();

                var contract = props.ContractParameters;
                // For a forward, a contract carrying the stored forward date is created when there
                // is no contract, or when the contract's date is invalid and the stored date is
                // valid.
                if (props.Instrument != null && ((props.Instrument.Type & InstrumentTypes.Forward) != 0))
                {
                    // Ensure the ContractParameters has a forward date for a forward contract
                    if (props.ContractParameters == null || (!contract.ForwardDate.IsValid && props.ForwardDate.IsValid))
                        contract = new ContractParameters(props.ForwardDate);
                }

                SelectInstrument(props.Instrument, contract, false, false);
            }
            finally
            {
                if (settersOn && _isBeingDeserialized) props.ResumePropertySetters();
                // The instrument label starts disabled; ViewModel_PropertyChanged later sets it
                // from InstrumentSelectorEnabled.
                labelInstrument.Enabled = false;
            }
        }

        private void SelectInstrumentFromDataObject(IDataObject data)
        {
            InstrumentDataList instruments;
            // Only the first valid FX or option instrument is used; data without one is ignored.
            if (!UIHelper.GetInstrumentsFromDataObject(data, InstrumentTypes.SpotOrForwardFX | InstrumentTypes.OptionGroup, InstrumentOptions.ValidOnly, -1, out instruments) || instruments.Count < 1)
            {
                return;
            }

            ContractParameters contract = null;
            IList<ContractParameters> contracts;
            if (UIHelper.GetContractParametersFromDataObject(data, out contracts))
            {
                // Only the first contract is used and is paired with the first instrument.
                contract = contracts[0];
            }

            SetSelectedInstrument(instruments[0], contract);
        }

        private void SetSelectedInstrument(InstrumentData instrument, ContractParameters contract)
        {
            // HasFlag requires every bit of the instrument's types to lie within the FX and option
            // mask; a non-tradable or outside instrument becomes null, which clears the selection.
            if (instrument == null || !instrument.IsTradable ||
                !(InstrumentTypes.SpotOrForwardFX | InstrumentTypes.OptionGroup).HasFlag(instrument.InstrumentTypes))
            {
                instrument = null;
            }

            // Reset amount values if new instrument
            if (instrument != _viewModel.CurrentInstrumentTradeAdapter.Instrument)
            {
                // Amount and slippage settings are cleared whenever the instrument differs from
                // the current adapter's, so values for one instrument are not carried over to
                // another.
                ModuleProperties.Amount = double.NaN;
                ModuleProperties.AmountValue = double.NaN;
                ModuleProperties.AmountValueFormat = AmountInputFormat.None;

                ModuleProperties.UseMaxSlippage = null;
                ModuleProperties.MaxSlippageFormat = DistanceFormat.None;
                ModuleProperties.MaxSlippageValue = double.NaN;
            }

            if (instrument == null)
            {
                // Clearing forces a selector refresh so the selector shows no instrument.
                SelectInstrument(null, null, true, true);
                return;
            }

            // Ensure the ContractParameters has a forward date for a forward contract
            var forward = instrument.Type == InstrumentTypes.Forward;
            // A supplied contract is stored, along with its cash-settled flag and expiration cut;
            // the forward date is taken from it only for forwards and is Empty otherwise.
            if (contract != null)
            {
                ModuleProperties.ContractParameters = contract;
                ModuleProperties.ForwardDate = forward ? contract.ForwardDate : ForwardDate.Empty;

                // cash swap setting depends on the type of instrument
                ModuleProperties.CashSettled = contract.CashSettled;
                ModuleProperties.ExpirationCut = contract.ExpirationCut;

                if (Instrument.IsForexOption(instrument.Type))
                {
                    SetupStrategyType(instrument, contract);
                }

                SelectInstrument(instrument, contract, false, false);
                return;
            }

            if (forward)
            {
                // A forward without a contract gets the default forward date when the stored one
                // is invalid, and a contract is built from that date.
                if (!ModuleProperties.ForwardDate.IsValid)
                    ModuleProperties.ForwardDate = ForwardDate.MakeForwardDate(ForwardDateType.Default);
                ModuleProperties.ContractParameters = new ContractParameters(ModuleProperties.ForwardDate);
                SelectInstrument(instrument, ModuleProperties.ContractParameters, false, false);
                return;
            }

            // Other instruments get the option type worked out for a put, with zero for the two
            // numeric arguments.
            ModuleProperties.OptionType = TradeHelper.GetOptionType(instrument.Type, PutCallType.Put, 0d, 0d);
            SelectInstrument(instrument, null, false, false);
        }

        /// <summary>
        /// Used to update the trade logic based on current values on the UI
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="contractParameters"></param>
        /// <param name="resetProperties"></param>
        /// <param name="forceUpdateInstrumentSelector">this is used to force an instrument selector update for all cases (like cleared selection)</param>
        private void SelectInstrument(InstrumentData instrument, ContractParameters contractParameters, bool resetProperties, bool forceUpdateInstrumentSelector)
        {
            if (_suppressInstrumentUpdates) return;

            if (IsDisposed)
            {
                return;
            }

            InstrumentData oldInstrument = _viewModel.CurrentInstrumentTradeAdapter.Instrument;
            ContractParameters oldContractParameters = _viewModel.CurrentInstrumentTradeAdapter.ContractParameters;

            // Nothing happens when both the instrument and the contract equal the current ones,
            // compared with ==.
            if (oldInstrument == instrument && oldContractParameters == contractParameters)
            {
                // nothing to change, as we aren't changing instrument
                return;
            }
            var resubscribeNeeded = false;
            // try - finally to suppress ICommand.CanExecuteChanged events until we are done adjusting things
            try
            {
                // Everything below runs with instrument updates blocked, layout suspended, size
                // handling deferred, adapter events unhooked and validators off; the finally block
                // undoes each of these.
                _suppressInstrumentUpdates = true;

                SuspendLayout();
                SuppressSizeChanged();
                UnsubscribeToPropertiesForCurrentInstrumentViewModel();
                resubscribeNeeded = true;
                DisableValidationLogic();

                var prevTradeAdapter = _viewModel.CurrentInstrumentTradeAdapter;
                var instrumentType = instrument != null ? instrument.Type : InstrumentTypes.None;
                // Picks the adapter for the instrument type; a cleared selection passes
                // InstrumentTypes.None.
                _viewModel.SelectInstrumentTradeAdapter(instrumentType, resetProperties);

                // Check for new adapter to update selected instrument type.
                var instrumentWithUpdatedType = _viewModel.CurrentInstrumentTradeAdapter != prevTradeAdapter;

                // Save state of IModuleProperties
                if (!string.IsNullOrEmpty(accountSelector.SelectedAccountId))
                {
                    // The selector's account is used if one is selected; otherwise the client's
                    // default account is stored and applied.
                    ModuleProperties.Account = accountSelector.SelectedAccountId;
                    _viewModel.SetAccount(accountSelector.SelectedAccount);
                }
                else if (_viewModel.ClientInformation != null && _viewModel.ClientInformation.ClientInfo != null)
                {
                    ModuleProperties.Account = _viewModel.ClientInformation.ClientInfo.DefaultAccountId;
                    _viewModel.SetAccount(_viewModel.ClientInformation.GetAccount(_viewModel.ClientInformation.ClientInfo.DefaultAccountId));
                }

                // Subscribes to the new adapter before SetInstrument, so that call's property
                // events reach this class; the flag stops the finally block from subscribing
                // twice.
                SubscribeToPropertiesForCurrentInstrumentViewModel();
                resubscribeNeeded = false;
                // The returned instrument can differ from the one requested, and it is the one
                // that is stored, subscribed and shown in the selector.
                InstrumentData resultingInstrument = _viewModel.SetInstrument(instrument, contractParameters);
                _tradeMakerAlerter.SetSingleSubscription(resultingInstrument);
                ResetDelayIconAndLastUpdateTimeStamp();

                // Temporarily switch on the setters of IModuleProperties if they are off
                var settersOff = !ModuleProperties.AreSettersSwitchedOn;

                try
                {
                    // Setters are switched on just long enough to store the instrument and its
                    // actual type; option roots are not stored.
                    if (settersOff) ModuleProperties.ResumePropertySetters();

                    if (resultingInstrument != null && !resultingInstrument.IsOptionRoot)
                    {
                        ModuleProperties.Instrument = resultingInstrument;
                        ModuleProperties.ActualInstrumentType = instrumentType;
                    }

                    if (resultingInstrument != null)
                    {
                        PriceDistanceData data = Shell.Instruments.GetPriceDistanceData(resultingInstrument);
                        // The related-orders option follows the instrument's prefill setting
                        // unless the user has set it.
                        if (!ModuleProperties.ShowAddRelatedOrdersSetByUser)
                            ModuleProperties.ShowAddRelatedOrders = data.PrefillRelatedOrdersForTrades;
                    }
                }
                finally
                {
                    if (settersOff) ModuleProperties.SuspendPropertySetters();
                }

                // Also treats the type as changed when the adapter stayed the same but the kind
                // changed: an option after a non-option, a forward after a non-forward, or a spot
                // bit after a non-spot. Example: Forward then Spot: true, so the default tab is
                // chosen.
                if (!instrumentWithUpdatedType && oldInstrument != null &&
                    ((Instrument.IsForexOption(instrumentType) && !Instrument.IsForexOption(oldInstrument.Type)) ||
                     (instrumentType == InstrumentTypes.Forward && oldInstrument.Type != InstrumentTypes.Forward) ||
                     ((instrumentType & InstrumentTypes.Spot) != 0 && oldInstrument.Type != InstrumentTypes.Spot)))
                {
                    instrumentWithUpdatedType = true;
                }

                _controller.AlgorithmicOrderModel.UpdateShowAlgorithmicOrderTab(true);
                if ((instrumentWithUpdatedType || oldInstrument != resultingInstrument) || forceUpdateInstrumentSelector)
                {
                    // instrument really has changed (or been subscribed to)
                    // we must set defaults before showing tabs as the tabs render their icons & mappings according to
                    // the current trading model (through SetDefaultValues)
                    _viewModel.CurrentInstrumentTradeAdapter.SetDefaultValues(ModuleProperties);
                    ShowTabsRelevantForCurrentInstrument(instrumentWithUpdatedType);
                    if (instrumentSelector.SelectedInstrumentData != resultingInstrument)
                    {
                        instrumentSelector.SetSelectedInstrumentData(resultingInstrument);
                    }
                }

                SetTitle();
            }
            catch (ArgumentException ex)
            {
                // The selector is put back to the old instrument and the error is logged; the
                // finally block still restores all suspended state.
                instrumentSelector.SetSelectedInstrumentData(oldInstrument);
                ClientStation.Log.Error("TradeTicket: Unable to select an instrument.", ex);
            }
            finally
            {
                _suppressInstrumentUpdates = false;

                if (resubscribeNeeded) SubscribeToPropertiesForCurrentInstrumentViewModel();
                ResumeLayout();

                ReenableSizeChanged();
                // The validators are re-attached last, against whichever adapter is now current.
                UpdateValidationLogic();
            }
        }

        private void SetupStrategyType(InstrumentData instrumentData, ContractParameters contractParameters)
        {
            // Without a contract, the option type is worked out as a put.
            ModuleProperties.OptionType = TradeHelper.GetOptionType(instrumentData.Type, contractParameters == null ? PutCallType.Put : contractParameters.PutCallType, 0d, 0d);

            // Vanilla options map to a call or put strategy; exotic types map by type; any other
            // type keeps the existing strategy.
            if (Instrument.IsForexVanillaOption(instrumentData.Type))
            {
                ModuleProperties.OptionStrategyType = ForexOptionStrategyTypes.VanillaCall;
                if (ModuleProperties.OptionType == OptionType.Put)
                {
                    ModuleProperties.OptionStrategyType = ForexOptionStrategyTypes.VanillaPut;
                }
            }
            else if (Instrument.IsForexExoticOption(instrumentData.Type))
            {
                switch (instrumentData.Type)
                {
                    case InstrumentTypes.PriceTouchOption:
                        ModuleProperties.OptionStrategyType = ForexOptionStrategyTypes.Touch;
                        break;

                    case InstrumentTypes.AmericanBarrierOption:
                    case InstrumentTypes.EuropeanBarrierOption:
                    case InstrumentTypes.ExoticOptionUsingOptionRoot:
                        ModuleProperties.OptionStrategyType = ForexOptionStrategyTypes.Barrier;
                        break;

                    case InstrumentTypes.VanillaOptionUsingOptionRoot:
                        ModuleProperties.OptionStrategyType = ForexOptionStrategyTypes.Digital;
                        break;
                }
            }
        }
        #endregion // Initialize from module properties
        #endregion // Helpers

        #region Event Handlers
        private void instrumentSelector_BeforeDragAndDrop(object sender, BeforeDragAndDropEventArgs e)
        {
            // During a drag, the selector's instrument is replaced by the model's concrete
            // instrument: a forward with its date on the spot view, a listed option type with its
            // contract on the option view, or a contract option on the order view.
            if (_viewModel.CurrentView == TradeTicketViewConstants.SpotTradeView)
            {
                if ((_controller.SpotTradeModel.Instrument.Type & InstrumentTypes.Forward) != 0)
                {
                    e.InstrumentOverride = _controller.SpotTradeModel.Instrument;
                    DragAssist.SetDataObjectContractParameters(e.DataObject,
                                                               new[] { new ContractParameters(_controller.SpotTradeModel.ForwardDate) });
                }
            }
            else if (_viewModel.CurrentView == TradeTicketViewConstants.OptionView)
            {
                // Any one of the listed option bits is enough.
                if ((_controller.ForexOptionModel.Instrument.Type & (InstrumentTypes.ForexOption | InstrumentTypes.ForexOptionVanilla | InstrumentTypes.PriceTouchOption | InstrumentTypes.AmericanBarrierOption | InstrumentTypes.ForwardEuropeanVanillaOption)) != 0)
                {
                    e.InstrumentOverride = _controller.ForexOptionModel.Instrument;
                    DragAssist.SetDataObjectContractParameters(e.DataObject,
                        new[] { _controller.ForexOptionModel.ContractParameters });
                }
            }
            else if (_viewModel.CurrentView == TradeTicketViewConstants.OrderView)
            {
                if ((_controller.OrderModel.Instrument.Type & InstrumentTypes.ContractOptionGroup) != 0)
                {
                    e.InstrumentOverride = _controller.OrderModel.Instrument;
                }
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "InstrumentSelectorEnabled":
                case "CurrentInstrumentTradeAdapter":
                    // When the adapter changes, the selectors and label follow its enablement, the
                    // non-group accounts are handed to the view model, and the validators are
                    // refreshed.
                    instrumentSelector.Enabled = _viewModel.InstrumentSelectorEnabled;
                    labelInstrument.Enabled = _viewModel.InstrumentSelectorEnabled;
                    _viewModel.SetAllocatedAccounts(accountSelector.Accounts.Where(acc => !acc.IsGroup).ToList());
                    UpdateValidationLogic();
                    break;

                case "AccountSelectorEnabled":
                    accountSelector.Enabled = _viewModel.AccountSelectorEnabled;
                    break;

                case "CurrentView":
                    // Unsubscribes before subscribing, so switching views never leaves this class
                    // attached twice to the same adapter.
                    UnsubscribeToPropertiesForCurrentInstrumentViewModel();
                    SubscribeToPropertiesForCurrentInstrumentViewModel();
                    UpdateValidationLogic();
                    break;

                case "Account":
                    if (_viewModel.CurrentInstrumentTradeAdapter != null)
                    {
                        // Sends the adapter's account to linked modules.
                        _accountNotifier.Notify(_viewModel.CurrentInstrumentTradeAdapter.Account, ClientStationEvent.AccountSelection, Host, this);
                    }
                    break;

                case "OptionType":
                case "ExpiryDate":
                case "Strike":
                case "UpperBarrier":
                case "LowerBarrier":
                case "Instrument":
                case "ForwardDate":
                    // Changes that affect the contract lead to a notification;
                    // NotifyInsrumentChanged drops unchanged or incomplete contracts.
                    NotifyInsrumentChanged();
                    break;
            }
        }

        private void ViewModel_CacheUpdated(object sender, EventArgs e)
        {
            // When the order cannot be edited, only the error is shown and the cached data is not
            // applied.
            if (!_controller.CanEditOrder)
            {
                ShowMessage(Strings.ErrorUnableToEditOrder, (int)StatusIcon.Error);
                return;
            }

            if (_viewModel.CurrentInstrumentTradeAdapter != null)
            {
                if (_viewModel.CurrentInstrumentTradeAdapter.Account != null)
                {
                    accountSelector.SetSelectedAccount(_viewModel.CurrentInstrumentTradeAdapter.Account);
                }

                try
                {
                    // Blocks SelectInstrument while the selector shows the cached instrument, so
                    // the selector's event does not start a new selection.
                    _suppressInstrumentUpdates = true;
                    instrumentSelector.SetSelectedInstrumentData(_viewModel.CurrentInstrumentTradeAdapter.DisplayInstrument);
                }
                finally
                {
                    _suppressInstrumentUpdates = false;
                }

                // A stored edit error is shown again after the cache update.
                if (!string.IsNullOrEmpty(ModuleProperties.EditOrdersErrorMessage))
                {
                    ShowMessage(ModuleProperties.EditOrdersErrorMessage, (int)StatusIcon.Error);
                }
            }
        }

        private void AccountSelector_ClientSelected(object sender, EventArgs e)
        {
            ModuleProperties.ClientId = accountSelector.SelectedClientId;
        }

        private void AccountSelector_AccountSelected(object sender, EventArgs e)
        {
            ClearMessage();

            // An empty selection only clears the message.
            if (string.IsNullOrEmpty(accountSelector.SelectedAccountId)) return;

            try
            {
                var selectedAccount = accountSelector.SelectedAccount;
                _viewModel.SetAllocatedAccounts(accountSelector.Accounts.Where(acc => !acc.IsGroup).ToList());
                _viewModel.SetAccount(selectedAccount);
                SetSharedAccountWarning(selectedAccount);

                if (selectedAccount != null)
                {
                    ModuleProperties.Account = selectedAccount.AccountId;
                }
                ModuleProperties.ClientId = accountSelector.SelectedClientId;

                // The tabs are re-evaluated only after initialization; during the restore, the
                // caller arranges them.
                if (_initialised)
                {
                    ShowTabsRelevantForCurrentInstrument(false);
                }

                _controller.AlgorithmicOrderModel.UpdateShowAlgorithmicOrderTab(true);
                SetTitle();
            }
            catch (ArgumentException ex)
            {
                // Argument errors from the view model are shown as error messages.
                ShowMessage(ex.Message, (int)StatusIcon.Error);
            }
        }

        private void SetSharedAccountWarning(Account selectedAccount)
        {
            // The panel height changes only when the warning appears or disappears. Example:
            // hidden then shared: the panel grows by the label height; shared then shared with new
            // text: no change.
            var warningWasShown = !string.Empty.Equals(labelSharedAccountWarning.Text);
            var showWarning = selectedAccount != null && selectedAccount.IsSharedAccount;

            if (showWarning)
            {
                var warning = string.Format("{0} ({1})", ClientStation.Strings.AccountShared, selectedAccount.BaseCurrency);
                // Accounts shared through a trading floor use a separate resource text; both forms
                // append the account's base currency in brackets.
                if (selectedAccount.SharingType == AccountSharingType.TradingFloor)
                {
                    warning = string.Format("{0} ({1})", ClientStation.Resources.GetString("Account_Shared_Through_TradingFloorDotCom"), selectedAccount.BaseCurrency);
                }
                labelSharedAccountWarning.Text = warning;
            }
            else
            {
                labelSharedAccountWarning.Text = string.Empty;
            }

            if (warningWasShown && !showWarning)
            {
                panelAccount.Height -= labelSharedAccountWarning.Height;
            }

            if (!warningWasShown && showWarning)
            {
                panelAccount.Height += labelSharedAccountWarning.Height;
            }

            labelSharedAccountWarning.Visible = showWarning;
        }

        private void InstrumentSelector_InstrumentSelected(object sender, CancelEventArgs e)
        {
            ClearMessage();

            var selectedInstrument = instrumentSelector.SelectedInstrumentData;
            if (selectedInstrument == null) return;

            // Options get their strategy from the instrument type before selection.
            var isOption = Instrument.IsForexOption(selectedInstrument.Type);
            var isForward = selectedInstrument.Type == InstrumentTypes.Forward;

            if (isOption)
            {
                SetupStrategyType(selectedInstrument, null);
            }

            ContractParameters contract = null;
            if (isForward)
            {
                // A forward gets a contract only when the stored date is invalid or differs from
                // today's default; otherwise it is selected without one.
                var defaultForwardDate = ForwardDate.MakeForwardDate(ForwardDateType.Default);
                if (!ModuleProperties.ForwardDate.IsValid || ModuleProperties.ForwardDate != defaultForwardDate)
                {
                    ModuleProperties.ForwardDate = defaultForwardDate;
                    contract = new ContractParameters(defaultForwardDate);
                }
            }

            // Selections from the selector pass resetProperties true.
            SelectInstrument(selectedInstrument, contract, true, false);
        }

        private void TradeTicket_DragEnter(object sender, DragEventArgs e)
        {
            // Drops are refused unless the data holds valid FX or option instruments, no order is
            // being edited and the module is not in options-board mode.
            e.Effect = DragDropEffects.None;

            if (UIHelper.HasInstruments(e.Data, InstrumentTypes.SpotOrForwardFX | InstrumentTypes.OptionGroup, InstrumentOptions.ValidOnly, ForexOptionStrategyTypes.None) &&
                !IsEditingOrder() &&
                ModuleProperties.ForexOptionModuleMode != ForexOptionModuleMode.OptionsBoard)
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void TradeTicket_DragDrop(object sender, DragEventArgs e)
        {
            SelectInstrumentFromDataObject(e.Data);
            // Focus moves to the module so keyboard trading applies to it after a drop.
            Focus();
        }

        private void TabControlViews_Selected(object sender, TabControlEventArgs e)
        {
            if (e == null || e.TabPage == null) return;

            // The page is populated before the view switches, so SetCurrentView's keyboard update
            // reaches the new view model; leaving a tab also clears any message.
            AddControlToTabPage(e.TabPage);
            SetCurrentView(e.TabPage.Name);
            ClearMessage();
        }

        private void TabControlViews_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each tab shows a different view height, so the module is resized.
            UpdatePreferredSize();
        }

        private void TabPage_VisibilityChanged(object sender, EventArgs e)
        {
            // Keeps each tab model's TabIsSelected in step with the selection.
            UpdateTabVisibilityState();
        }

        private void lblLastUpdated_SizeChanged(object sender, EventArgs e)
        {
            PlacePanelLastUpdated();
        }

        private void PlacePanelLastUpdated()
        {
            // Right-aligned to the tab control, 4 px below its top. Example: tab width 276, label
            // 60 and image 16: panel width 76 at X 200.
            panelLastUpdateInfo.Width = lblLastUpdated.Width + imageLastUpdated.Width;
            panelLastUpdateInfo.Location = new Point(tabControlViews.Width - panelLastUpdateInfo.Width, tabControlViews.Top + 4);
        }

        private void UnsubscribeToPropertiesForCurrentInstrumentViewModel()
        {
            // Unsubscribe and subscribe must stay paired around every adapter swap; both act on
            // whatever adapter is current when they are called.
            _viewModel.CurrentInstrumentTradeAdapter.PropertyChanged -= CurrentInstrumentViewModel_PropertyChanged;
            _viewModel.CurrentInstrumentTradeAdapter.TradeStateUpdated -= CurrentInstrumentTradeAdapter_TradeStateUpdated;
        }

        private void SubscribeToPropertiesForCurrentInstrumentViewModel()
        {
            _viewModel.CurrentInstrumentTradeAdapter.PropertyChanged += CurrentInstrumentViewModel_PropertyChanged;
            _viewModel.CurrentInstrumentTradeAdapter.TradeStateUpdated += CurrentInstrumentTradeAdapter_TradeStateUpdated;
        }

        private void UpdateDelayIcon(double delay)
        {
            var isDelayed = delay > 0d;

            var iconId = 0;
            // Delay 20 gives 248, delay 5 gives 247, delay 0 gives 246, and NaN keeps 0; the
            // tooltip shows the delayed text only for a positive delay.
            if (delay > 15d)
            {
                iconId = 248;
            }
            else if (delay > 0d)
            {
                iconId = 247;
            }
            else if (!double.IsNaN(delay))
            {
                iconId = 246;
            }

            var iconIndex = ClientStation.Resources.GetIconIndex(iconId);
            imageLastUpdated.Image = ClientStation.Resources.Icons.Images[iconIndex];
            ModuleSetToolTip(imageLastUpdated, isDelayed
                ? string.Format(ClientStation.Strings.TooltipPriceControlDelayedPrice1, delay)
                : ClientStation.Strings.TooltipPriceControlRealTimePrice);
        }

        private void ResetDelayIconAndLastUpdateTimeStamp()
        {
            // Clears the delay icon, its tooltip and the last-update time; this runs on each
            // instrument change and when a view is disposed.
            imageLastUpdated.Image = null;
            ModuleSetToolTip(imageLastUpdated, string.Empty);
            lblLastUpdated.Text = string.Empty;
        }

        private void CurrentInstrumentViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A view change from the adapter also moves the tab strip and refreshes the
                // description.
                case "CurrentView":
                    SelectTabForCurrentView();
                    SetInstrumentDescription();
                    break;

                case "Instrument":
                    SetInstrumentDescription();
                    break;

                case "PriceDelay":
                    if (_viewModel != null && _viewModel.CurrentInstrumentTradeAdapter != null && _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic != null)
                    {
                        UpdateDelayIcon(_viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic.PriceDelay);
                    }
                    break;

                case "LastUpdated":
                    if (_viewModel != null && _viewModel.CurrentInstrumentTradeAdapter != null && _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic != null)
                    {
                        var lastUpdated = _viewModel.CurrentInstrumentTradeAdapter.CurrentTradeLogic.LastUpdated;
                        // DateTime.MinValue stands for "never updated" and blanks the label.
                        lblLastUpdated.Text = lastUpdated != DateTime.MinValue
                            ? Formatting.FormatTime(lastUpdated, DateTimeFormatFlags.None)
                            : string.Empty;
                    }
                    break;
            }
        }

        private void CurrentInstrumentTradeAdapter_TradeStateUpdated(object sender, EventArgs e)
        {
            // Each trade state update re-enables or disables the module and may clear a stale
            // invalid-instrument message.
            Enabled = _viewModel.IsTradeLogicPropertyChangeAllowed();
            ClearInvalidInstrumentMessage();
        }

        protected override void ModuleOnClosing()
        {
            // The designed size is restored before base closing runs.
            ModulePreferredSize = _initialSizeToRestoreOnClose;
            base.ModuleOnClosing();
        }

        private void UpdatePreferredSize()
        {
            // The method returns if the tab control is disposed or a resize is already in
            // progress.
            if (tabControlViews.IsDisposed) return;
            if (_isResizing) return;

            _isResizing = true;

            var preferredHeight = panelHeader.Height;
            // Height = header + twice the vertical padding + tab strip span + vertical margin +
            // selected view height. Example: header 60, padding 3 (6), span 20, margin 6, view
            // 180: tab control 212, preferred 272.
            var tabControlHeight = 2 * tabControlViews.Padding.Y;

            if (tabControlViews.TabCount > 0)
            {
                // Measures from the top of the highest tab to the bottom of the lowest, so several
                // rows of a multiline strip are counted.
                var tabsTop = int.MaxValue;
                var tabsBottom = int.MinValue;

                foreach (TabPage tabPage in tabControlViews.TabPages)
                {
                    var tabRect = tabControlViews.GetTabRect(tabControlViews.TabPages.IndexOf(tabPage));
                    tabsTop = Math.Min(tabsTop, tabRect.Top);
                    tabsBottom = Math.Max(tabsBottom, tabRect.Bottom);
                }

                tabControlHeight += tabsBottom - tabsTop;
            }

            tabControlHeight += Margin.Vertical;

            var selectedTab = tabControlViews.SelectedTab;
            var viewHeight = 0;

            if (selectedTab == SpotTradeView)
            {
                viewHeight += SpotTradeViewControl == null ? 0 : SpotTradeViewControl.GetHeight();
            }
            else if (selectedTab == OrderView)
            {
                viewHeight += OrderViewControl == null ? 0 : OrderViewControl.GetHeight();
            }
            else if (selectedTab == OptionView)
            {
                viewHeight += OptionViewControl == null ? 0 : OptionViewControl.GetHeight();
            }
            else if (selectedTab == AlgorithmicOrderView)
            {
                viewHeight += AlgorithmicOrderViewControl == null ? 0 : AlgorithmicOrderViewControl.GetHeight();
            }

            tabControlHeight += viewHeight;
            preferredHeight += tabControlHeight;

            ModuleMinimumSize = SizeMatters.FromSize(MinimumSize);
            // The preferred width stays at the minimum width; only the height follows the content.
            ModulePreferredSize = new ModuleSize(MinimumSize.Width, preferredHeight);
            tabControlViews.Height = tabControlHeight;

            // The selected view is set to exactly its own height, and this does not recurse
            // because _isResizing is set.
            if (selectedTab == SpotTradeView)
            {
                if (_spotTradeViewControl != null) _spotTradeViewControl.Height = viewHeight;
            }
            else if (selectedTab == OrderView)
            {
                if (_orderViewControl != null) _orderViewControl.Height = viewHeight;
            }
            else if (selectedTab == OptionView)
            {
                if (_optionViewControl != null) _optionViewControl.Height = viewHeight;
            }
            else if (selectedTab == AlgorithmicOrderView)
            {
                if (_algorithmicOrderViewControl != null) _algorithmicOrderViewControl.Height = viewHeight;
            }

            _isResizing = false;
        }

        private void OrderIsValidChanged(object sender, EventArgs e)
        {
            ClearInvalidInstrumentMessage();
        }

        private void ClearInvalidInstrumentMessage()
        {
            // The message clears only while the invalid-instrument text is showing and the order
            // view model reports a valid order.
            if (!_invalidInstrumentMessageShown) return;

            var orderIsValid = false;
            if (OrderViewControl != null)
            {
                var orderViewModel = OrderViewControl.ViewModel as IOrderViewModel;
                if (orderViewModel != null && orderViewModel.OrderIsValid)
                {
                    orderIsValid = true;
                }
            }

            if (orderIsValid)
            {
                ClearMessage();
            }
        }

        private void ForwardDateChanged(object sender, EventArgs e)
        {
            SetTitle();
        }

        private void ContractOptionsInstrumentChanged(object sender, EventArgs e)
        {
            // The stored amount is applied once, on the first contract instrument change after a
            // contract option is restored.
            if (!_contractOptionInitialized)
            {
                TrySetRawAmount(ModuleProperties.Amount);
                _contractOptionInitialized = true;
            }

            SetTitle();
        }

        private void ClearMessages(object sender, EventArgs e)
        {
            ClearMessage();
        }

        private void AlgorithmicOrderModelHasValidStrategiesChanged(object sender, EventArgs e)
        {
            // When the algorithmic tab should show and was the saved view, tabs are re-evaluated
            // with changeOfInstrumentType true if the algorithmic view is supported; otherwise it
            // is true only when no instrument is set.
            if (_controller.AlgorithmicOrderModel.ShowAlgorithmicOrderTab && ModuleProperties.SelectedView == TradeTicketViewConstants.AlgorithmicOrderView)
            {
                ShowTabsRelevantForCurrentInstrument(_viewModel.GetSupportedViews().Contains(TradeTicketViewConstants.AlgorithmicOrderView));
                return;
            }

            ShowTabsRelevantForCurrentInstrument(_controller.CurrentInstrumentTradeAdapter.Instrument == InstrumentData.NoInstrument);
        }

        private void TabView_EnabledChanged(object sender, EventArgs e)
        {
            // Blocks nested calls while the enablement below is changed.
            if (_suppressEnabledUpdates) return;

            _suppressEnabledUpdates = true;

            var enable = ShouldEnable();
            // The selectors follow both ShouldEnable and the view model's own enablement flags.
            instrumentSelector.Enabled = enable && _viewModel.InstrumentSelectorEnabled;
            labelInstrument.Enabled = enable && _viewModel.InstrumentSelectorEnabled;
            accountSelector.Enabled = enable && _viewModel.AccountSelectorEnabled;

            // When an order cannot be edited, the tab control follows ShouldEnable alone;
            // otherwise it also needs a real instrument adapter.
            if (IsEditingOrder() && !_controller.CanEditOrder)
            {
                tabControlViews.Enabled = enable;
            }
            else
            {
                tabControlViews.Enabled = enable && !(_viewModel.CurrentInstrumentTradeAdapter is NoInstrumentSelectedTradeAdapter);
            }

            _suppressEnabledUpdates = false;
        }

        private void TabView_SizeChanged(object sender, EventArgs e)
        {
            var isSelectedView = false;
            var selectedTab = tabControlViews.SelectedTab;

            // Only a size change from the selected view's control counts; other views are ignored.
            if (selectedTab == SpotTradeView)
            {
                isSelectedView = sender == _spotTradeViewControl;
            }
            else if (selectedTab == OrderView)
            {
                isSelectedView = sender == _orderViewControl;
            }
            else if (selectedTab == OptionView)
            {
                isSelectedView = sender == _optionViewControl;
            }
            else if (selectedTab == AlgorithmicOrderView)
            {
                isSelectedView = sender == _algorithmicOrderViewControl;
            }

            if (!isSelectedView) return;

            // While size handling is suppressed, the request is recorded for ReenableSizeChanged.
            if (_suppressSizeChanged)
            {
                _sizeChangeRequestWhileSuppressed = true;
            }
            else
            {
                UpdatePreferredSize();
            }
        }

        private void TabView_ModuleLaunchRequired(object sender, ModuleLaunchEventArgs e)
        {
            // Modules requested by a view open from this module's location.
            Shell.LaunchModule(e.ModuleName, e.Parameters, e.LaunchState, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
        }

        private void TabView_CloseModule(object sender, EventArgs e)
        {
            ShellKillMe();
        }

        private void TabView_ShellMessage(object sender, ShellMessageEventArgs e)
        {
            ShowMessage(e.Message, e.Icon);
        }

        private void ControllerTradeStateUpdated(object sender, EventArgs e)
        {
            SetTitle();
        }

        protected override Control GetControlToFocusOnCreation()
        {
            // Focus goes to the selector without a valid instrument. With no positive amount (NaN
            // included), it goes to the amount field if one exists. Otherwise the order is price,
            // amount, then selector.
            if (instrumentSelector.SelectedInstrumentData == null || !instrumentSelector.SelectedInstrumentData.IsValid)
            {
                return instrumentSelector;
            }
            // Without an incoming amount, focus on the amount field
            if (!Parameters.IsAmountValid || !(Parameters.Amount > 0))
            {
                if (AmountField != null) return AmountField;
            }

            if (PriceField != null) return PriceField;
            if (AmountField != null) return AmountField;

            return instrumentSelector;
        }

        public override bool IsThisYou(ModuleItem moduleItem, ModuleParameters parameters)
        {
            // A request matches this module only if its type is the same.
            if (!IsSimilarTo(moduleItem)) return false;

            // An order id must match the one being edited; an active edit never matches a request
            // without one.
            if (parameters.IsOrderIdValid) return parameters.OrderId == ModuleProperties.OrderId;
            else if (IsEditingOrder()) return false;  // an active edit should continue until finished/canceled

            if (parameters.IsContractIdValid)
            {
                // A contract id request matches on the first contract's id and on the
                // options-board buy/sell side.
                return parameters.ContractParameters[0].ContractId == ModuleProperties.OptionContractId && parameters.BuySell == ModuleProperties.OptionsBoardBuySell;
            }

            // check current properties.
            ModulePropertiesBase compareProperties = ModuleCreateProperties();
            if (compareProperties == null) return false;

            // disable auto notify to reduce memory churn while comparing properties.
            compareProperties.EnableNotify = false;
            // Otherwise the parameters are imported into a fresh properties object and compared
            // with the current ones.
            compareProperties.ImportParameters(parameters);

            if (!Properties.AreEqual(compareProperties)) return false;
            return true;
        }

        /// <summary>
        /// This method is added for accommodating third party modules to extend the keyboard trade functionality.
        /// </summary>
        public override bool IsSimilarTo(ModuleItem otherModuleItem)
        {
            // Modules count as similar when their type names are equal.
            return otherModuleItem.TypeName == ModuleItem.TypeName;
        }
        #endregion // Event Handlers

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            // The view controls are released first, which unhooks their events, while the
            // controller and view model they use still exist.
            if (disposing && !IsDisposed)
            {
                instrumentSelector.BeforeDragAndDrop -= instrumentSelector_BeforeDragAndDrop;

                DisposeSpotTradeView();
                DisposeOrderView();
                DisposeOptionView();
                DisposeAlgorithmicView();

                if (_controller != null)
                {
                    if (_controller.AlgorithmicOrderModel != null)
                    {
                        _controller.AlgorithmicOrderModel.ShowAlgorithmicOrderTabChanged -= AlgorithmicOrderModelHasValidStrategiesChanged;
                    }
                    _controller.TradeStateUpdated -= ControllerTradeStateUpdated;
                }

                if (_tradeMakerAlerter != null)
                {
                    _tradeMakerAlerter.Dispose();
                    _tradeMakerAlerter = null;
                }

                if (tabControlViews != null)
                {
                    // The shared icon list is detached rather than disposed.
                    tabControlViews.ImageList = null;
                }

                if (components != null)
                {
                    components.Dispose();
                }

                if (_viewModel != null)
                {
                    // The view model's handlers are removed before it is disposed and set to null.
                    UnsubscribeToPropertiesForCurrentInstrumentViewModel();
                    _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
                    _viewModel.CacheUpdated -= ViewModel_CacheUpdated;
                    _viewModel.ShellMessageChanged -= TabView_ShellMessage;
                    _viewModel.Dispose();
                    _viewModel = null;
                }

                if (_controller != null)
                {
                    _controller.Dispose();
                }

                if (_instrumentNotifier != null)
                {
                    _instrumentNotifier.Dispose();
                }

                if (_accountNotifier != null)
                {
                    _accountNotifier.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void DisposeAlgorithmicView()
        {
            if (_algorithmicOrderViewControl == null) return;

            // Each dispose helper clears the last-update indicator, removes the handlers its
            // Initialize method attached and disposes the control; the field is set to null by
            // RemoveControlsFromTabPage.
            ResetDelayIconAndLastUpdateTimeStamp();
            _algorithmicOrderViewControl.UserChangedTradeData -= ClearMessages;
            _algorithmicOrderViewControl.SizeChanged -= TabView_SizeChanged;
            _algorithmicOrderViewControl.ModuleLaunchRequired -= TabView_ModuleLaunchRequired;
            _algorithmicOrderViewControl.EnabledChanged -= TabView_EnabledChanged;
            _algorithmicOrderViewControl.Dispose();
        }

        private void DisposeOptionView()
        {
            if (_optionViewControl == null) return;

            ResetDelayIconAndLastUpdateTimeStamp();
            _optionViewControl.UserChangedTradeData -= ClearMessages;
            _optionViewControl.ModuleLaunchRequired -= TabView_ModuleLaunchRequired;
            _optionViewControl.SizeChanged -= TabView_SizeChanged;
            _optionViewControl.EnabledChanged -= TabView_EnabledChanged;
            _optionViewControl.CloseModule -= TabView_CloseModule;
            _optionViewControl.Dispose();
        }

        private void DisposeOrderView()
        {
            if (_orderViewControl == null) return;

            // Market depth is switched off before the order control is disposed.
            _orderViewControl.ShowMarketDepth = false;
            ResetDelayIconAndLastUpdateTimeStamp();
            _orderViewControl.OrderIsValidChanged -= OrderIsValidChanged;
            _orderViewControl.ModuleLaunchRequired -= TabView_ModuleLaunchRequired;
            _orderViewControl.SizeChanged -= TabView_SizeChanged;
            // Uses the controller's OrderModel, so this must run while the controller still
            // exists.
            _controller.OrderModel.CloseModule -= TabView_CloseModule;
            _orderViewControl.EnabledChanged -= TabView_EnabledChanged;
            _orderViewControl.ContractOptionsInstrumentChanged -= ContractOptionsInstrumentChanged;
            _orderViewControl.DragEnter -= TradeTicket_DragEnter;
            _orderViewControl.DragDrop -= TradeTicket_DragDrop;
            _orderViewControl.Dispose();
        }

        private void DisposeSpotTradeView()
        {
            if (_spotTradeViewControl == null) return;

            ResetDelayIconAndLastUpdateTimeStamp();
            _spotTradeViewControl.ModuleLaunchRequired -= TabView_ModuleLaunchRequired;
            _spotTradeViewControl.SizeChanged -= TabView_SizeChanged;
            _spotTradeViewControl.UserChangedTradeData -= ClearMessages;
            _spotTradeViewControl.EnabledChanged -= TabView_EnabledChanged;
            _spotTradeViewControl.ForwardDateChanged -= ForwardDateChanged;
            _spotTradeViewControl.Dispose();
        }
        #endregion // Dispose

        #region Component Designer generated code
        /// <summary>
        /// The pages are added in the order spot, order, option, algorithmic, matching the indexes
        /// in GetTabIndex; their Name values are the view keys matched throughout the module.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TradeTicket));
            this.labelInstrument = new Label();
            this.validationProviderSpot = new ValidationProvider(this.components);
            this.validationProviderOrders = new ValidationProvider(this.components);
            this.validationProviderOptions = new ValidationProvider(this.components);
            this.instrumentSelector = new InstrumentSelectorSingle();
            this.panelHeader = new Panel();
            this.panelInstrument = new Panel();
            this.labelInstrumentDescription = new Label();
            this.panelAccount = new Panel();
            this.labelSharedAccountWarning = new Label();
            this.accountSelector = new ClientAccountSelector();
            this.lblLastUpdated = new Label();
            this.validationProviderAlgorithmicOrders = new ValidationProvider(this.components);
            this.toolTip = new ToolTip(this.components);
            this.panelLastUpdateInfo = new Panel();
            this.imageLastUpdated = new ImageControl();
            this.AlgorithmicOrderView = new TabPage();
            this.OptionView = new TabPage();
            this.OrderView = new TabPage();
            this.SpotTradeView = new TabPage();
            this.tabControlViews = new TabControl();
            ((ISupportInitialize)(this.validationProviderSpot)).BeginInit();
            ((ISupportInitialize)(this.validationProviderOrders)).BeginInit();
            ((ISupportInitialize)(this.validationProviderOptions)).BeginInit();
            this.panelHeader.SuspendLayout();
            this.panelInstrument.SuspendLayout();
            this.panelAccount.SuspendLayout();
            ((ISupportInitialize)(this.validationProviderAlgorithmicOrders)).BeginInit();
            this.panelLastUpdateInfo.SuspendLayout();
            this.tabControlViews.SuspendLayout();
            this.SuspendLayout();
            //
            // labelInstrument
            //
            this.labelInstrument.BackColor = Color.Transparent;
            resources.ApplyResources(this.labelInstrument, "labelInstrument");
            this.labelInstrument.Name = "labelInstrument";
            //
            // instrumentSelector
            //
            resources.ApplyResources(this.instrumentSelector, "instrumentSelector");
            this.instrumentSelector.BackColor = Color.Transparent;
            this.instrumentSelector.Name = "instrumentSelector";
            this.instrumentSelector.SelectorFont = new Font("Tahoma", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.instrumentSelector.ToolTipProvider = this.ModuleToolTip;
            this.instrumentSelector.InstrumentSelected += new CancelEventHandler(this.InstrumentSelector_InstrumentSelected);
            //
            // panelHeader
            //
            this.panelHeader.Controls.Add(this.panelInstrument);
            this.panelHeader.Controls.Add(this.panelAccount);
            resources.ApplyResources(this.panelHeader, "panelHeader");
            this.panelHeader.Name = "panelHeader";
            //
            // panelInstrument
            //
            this.panelInstrument.Controls.Add(this.labelInstrumentDescription);
            this.panelInstrument.Controls.Add(this.instrumentSelector);
            this.panelInstrument.Controls.Add(this.labelInstrument);
            resources.ApplyResources(this.panelInstrument, "panelInstrument");
            this.panelInstrument.Name = "panelInstrument";
            //
            // labelInstrumentDescription
            //
            this.labelInstrumentDescription.AutoEllipsis = true;
            resources.ApplyResources(this.labelInstrumentDescription, "labelInstrumentDescription");
            this.labelInstrumentDescription.ForeColor = SystemColors.ControlDarkDark;
            this.labelInstrumentDescription.Name = "labelInstrumentDescription";
            //
            // panelAccount
            //
            this.panelAccount.Controls.Add(this.labelSharedAccountWarning);
            this.panelAccount.Controls.Add(this.accountSelector);
            resources.ApplyResources(this.panelAccount, "panelAccount");
            this.panelAccount.Name = "panelAccount";
            //
            // labelSharedAccountWarning
            //
            this.labelSharedAccountWarning.AutoEllipsis = true;
            resources.ApplyResources(this.labelSharedAccountWarning, "labelSharedAccountWarning");
            this.labelSharedAccountWarning.ForeColor = SystemColors.ControlDarkDark;
            this.labelSharedAccountWarning.Name = "labelSharedAccountWarning";
            //
            // accountSelector
            //
            resources.ApplyResources(this.accountSelector, "accountSelector");
            this.accountSelector.BackColor = SystemColors.Control;
            this.accountSelector.EnableAllClientsSelection = true;
            this.accountSelector.Name = "accountSelector";
            this.accountSelector.AccountSelectorToolTipProvider = this.ModuleToolTip;
            this.accountSelector.ClientSelectorToolTipProvider = this.ModuleToolTip;
            //
            // lblLastUpdated
            //
            resources.ApplyResources(this.lblLastUpdated, "lblLastUpdated");
            this.lblLastUpdated.BackColor = Color.Transparent;
            this.lblLastUpdated.ForeColor = Color.DimGray;
            this.lblLastUpdated.Name = "lblLastUpdated";
            this.lblLastUpdated.SizeChanged += new EventHandler(this.lblLastUpdated_SizeChanged);
            //
            // panelLastUpdateInfo
            //
            this.panelLastUpdateInfo.BackColor = Color.Transparent;
            this.panelLastUpdateInfo.Controls.Add(this.lblLastUpdated);
            this.panelLastUpdateInfo.Controls.Add(this.imageLastUpdated);
            resources.ApplyResources(this.panelLastUpdateInfo, "panelLastUpdateInfo");
            this.panelLastUpdateInfo.Name = "panelLastUpdateInfo";
            //
            // imageLastUpdated
            //
            resources.ApplyResources(this.imageLastUpdated, "imageLastUpdated");
            this.imageLastUpdated.Name = "imageLastUpdated";
            //
            // AlgorithmicOrderView
            //
            this.AlgorithmicOrderView.BackColor = SystemColors.Control;
            resources.ApplyResources(this.AlgorithmicOrderView, "AlgorithmicOrderView");
            this.AlgorithmicOrderView.Name = "AlgorithmicOrderView";
            this.AlgorithmicOrderView.VisibleChanged += new EventHandler(this.TabPage_VisibilityChanged);
            //
            // OptionView
            //
            this.OptionView.BackColor = SystemColors.Control;
            resources.ApplyResources(this.OptionView, "OptionView");
            this.OptionView.Name = "OptionView";
            this.OptionView.VisibleChanged += new EventHandler(this.TabPage_VisibilityChanged);
            //
            // OrderView
            //
            this.OrderView.BackColor = SystemColors.Control;
            resources.ApplyResources(this.OrderView, "OrderView");
            this.OrderView.Name = "OrderView";
            this.OrderView.VisibleChanged += new EventHandler(this.TabPage_VisibilityChanged);
            //
            // SpotTradeView
            //
            this.SpotTradeView.BackColor = SystemColors.Control;
            resources.ApplyResources(this.SpotTradeView, "SpotTradeView");
            this.SpotTradeView.Name = "SpotTradeView";
            this.SpotTradeView.VisibleChanged += new EventHandler(this.TabPage_VisibilityChanged);
            //
            // tabControlViews
            //
            this.tabControlViews.Controls.Add(this.SpotTradeView);
            this.tabControlViews.Controls.Add(this.OrderView);
            this.tabControlViews.Controls.Add(this.OptionView);
            this.tabControlViews.Controls.Add(this.AlgorithmicOrderView);
            resources.ApplyResources(this.tabControlViews, "tabControlViews");
            this.tabControlViews.Multiline = true;
            this.tabControlViews.Name = "tabControlViews";
            this.tabControlViews.SelectedIndex = 0;
            this.tabControlViews.SelectedIndexChanged += new EventHandler(this.TabControlViews_SelectedIndexChanged);
            this.tabControlViews.Selected += new TabControlEventHandler(this.TabControlViews_Selected);
            //
            // TradeTicket
            //
            this.AllowDrop = true;
            this.Controls.Add(this.panelLastUpdateInfo);
            this.Controls.Add(this.tabControlViews);
            this.Controls.Add(this.panelHeader);
            this.DoubleBuffered = true;
            resources.ApplyResources(this, "$this");
            this.MinimumSize = new Size(276, 0);
            this.ModuleResizable = false;
            this.Name = "TradeTicket";
            this.DragDrop += new DragEventHandler(this.TradeTicket_DragDrop);
            this.DragEnter += new DragEventHandler(this.TradeTicket_DragEnter);
            ((ISupportInitialize)(this.validationProviderSpot)).EndInit();
            ((ISupportInitialize)(this.validationProviderOrders)).EndInit();
            ((ISupportInitialize)(this.validationProviderOptions)).EndInit();
            this.panelHeader.ResumeLayout(false);
            this.panelInstrument.ResumeLayout(false);
            this.panelInstrument.PerformLayout();
            this.panelAccount.ResumeLayout(false);
            this.panelAccount.PerformLayout();
            ((ISupportInitialize)(this.validationProviderAlgorithmicOrders)).EndInit();
            this.panelLastUpdateInfo.ResumeLayout(false);
            this.panelLastUpdateInfo.PerformLayout();
            this.tabControlViews.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion // Component Designer generated code

        /// <summary>
        /// Tab pages keyed by their name
        /// </summary>
        private class NamedTabPagesCollection : KeyedCollection<string, TabPage>
        {
            protected override string GetKeyForItem(TabPage tabPage)
            {
                // Pages are keyed by Name, so adding two pages with the same Name throws.
                return tabPage.Name;
            }
        }
    }
}
