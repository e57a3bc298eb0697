/*
 * Runs a news module inside the client station: the header panel builds a query, which is turned
 * into a news manager subscription, and headlines come back through callbacks into the headline
 * grid. Selecting a headline fetches its story into a collapsible panel under a split container,
 * and opening a headline fetches it into a separate story window kept per headline id.
 * Subscription state lives in the _active* fields and is changed only through
 * UpdateNewsSubscription, DoSubscribeNews, UnsubscribeNews and the error callback, while three
 * timers report no results, retry after system errors and warn about feed disconnects. A
 * subscription starts only after initialization has finished, news access rights are known and the
 * connection is up. Layout choices, the saved query, the font and the grid state are held by the
 * nested ModuleProperties, which persists them in the workspace.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Modules.News2Components;
using Dalneza.FrontEnd.ClientStation.Modules.News2Components.Events;
using Dalneza.FrontEnd.ClientStation.Services;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;
using News.Common;
using SortOrder = System.Windows.Forms.SortOrder;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Only event wiring and control creation happen in the constructor; services, the subscription
    /// and persisted settings are set up later in ModuleInitialize.
    /// </summary>
    public class News2 : ModulePlugIn
    {
        /// <summary>
        /// Reentrancy guard for EnforcePanel1MinSize: setting SplitterDistance there can raise
        /// SplitterMoved, whose handler calls EnforcePanel1MinSize again.
        /// </summary>
        private bool _movingSplitter;
        /// <summary>
        /// Separate story windows keyed by headline Id, so opening the same headline again reuses
        /// its window. Entries can hold disposed windows until UpdateOpenedStoriesCollection prunes
        /// them.
        /// </summary>
        private readonly Dictionary<string, News2StoryWindow> _openedStories = new Dictionary<string, News2StoryWindow>();

        /// <summary>
        /// Streaming subscriptions ask the news manager for up to 500 headlines and the grid keeps
        /// at most 500, while each historic page asks for 50.
        /// </summary>
        private const int MaxHeadlinesShownInGrid = 500;
        /// <summary>
        /// Related instruments are listed in the context menu only when a headline has between 1
        /// and 10 of them.
        /// </summary>
        private const int MaxRelatedInstrumentsInContextMenu = 10;
        private const int MaxHeadlinesPerFetchForHistoric = 50;
        /// <summary>
        /// Dragged text, or a dragged headline's text, must be shorter than this, so a length of
        /// exactly 1000 is rejected.
        /// </summary>
        private const int MaximumTextDragDropLength = 1000;
        /// <summary>
        /// Set once in the static constructor. The illegal types are the complement of the allowed
        /// ones.
        /// </summary>
        private static readonly InstrumentTypes s_dragDropAllowedInstrumentTypes;
        private static readonly InstrumentOptions s_dragDropAllowedInstrumentOptions;
        private static readonly InstrumentTypes s_dragDropIllegalInstrumentTypes;
        /// <summary>
        /// Smallest height, 100, that the headline list panel keeps while the story panel is shown.
        /// </summary>
        private static readonly int s_newsListPanelMinSize;

        /// <summary>
        /// Stays null when the service is missing, in which case the module is disabled and the
        /// subscription and caption paths skip their work.
        /// </summary>
        private INewsManager _newsManager;
        private IInstrumentTranslator _instrumentTranslator;

        private readonly ModuleProperties _moduleProperties;

        private INewsResourcesLoader _newsResources;
        private NewsModuleKeyMessageFilter _messageFilter;
        private bool _isInitialized;
        /// <summary>
        /// Together with _isInitialized and _isClientStationConnected, this must be true before
        /// DoSubscribeNews will start anything.
        /// </summary>
        private bool _newsAccessRightsInitialized;

        /// <summary>
        /// A null id means there is no running subscription. Headline and error callbacks that
        /// arrive while it is null are ignored.
        /// </summary>
        private string _activeNewsSubscriptionId;
        /// <summary>
        /// The query of the running subscription, compared in UpdateNewsSubscription so that an
        /// equal query does not restart the subscription.
        /// </summary>
        private NewsSubscriptionQuery _activeNewsSubscriptionQuery;
        /// <summary>
        /// Last page reported with headlines. FetchMoreHistory pages forward from its first and
        /// last item ids.
        /// </summary>
        private PageData _activeNewsSubscriptionLastReturnedPage;
        /// <summary>
        /// Makes the generic retrieval warning appear once per error run. Arriving headlines, or
        /// any non-system error, clear it again.
        /// </summary>
        private bool _haveShownSystemErrorMessage;

        /// <summary>
        /// Instrument groups in the current query whose InstrumentListChanged event is hooked, kept
        /// so the handlers can be removed later.
        /// </summary>
        private IList<InstrumentGroup> _activeListenedToInstrumentGroups;

        /// <summary>
        /// Source of each headline's DisplayOrder. It is reset to 0 for every new subscription and
        /// lowered by 100000 for each historic batch.
        /// </summary>
        private int _headlineDisplayOrderCounter;

        private IClientInformation _clientInformation;
        /// <summary>
        /// Source ids the user may receive news from. It is null after a failure to read them, and
        /// ValidateSources then returns null.
        /// </summary>
        private ReadOnlyCollection<int> NewsAccessRights { get; set; }

        /// <summary>
        /// Labels handed to the story service with every story fetch. It is rebuilt on locale
        /// change, so open stories can be refetched with new labels.
        /// </summary>
        private Dictionary<string, string> _relatedNewsDictionary = new Dictionary<string, string>();
        private readonly PrintHelper _printHelper = new PrintHelper();

        private readonly IModuleLinkingNotificationHelper<InstrumentContract> _instrumentNotifier;
        /// <summary>
        /// Cleared on MITSConnectionLost and set again on MITSConnectionEstablished. While it is
        /// false, DoSubscribeNews returns without subscribing.
        /// </summary>
        private bool _isClientStationConnected = true;

        public News2()
        {
            InitializeComponent();

            collapsibleNewsStoryPanel.Text = string.Empty;

            _moduleProperties = Properties as ModuleProperties;

            Disposed += News2_Disposed;

            // Drag handlers go on the module and also on the grid, so a drop onto the headline
            // list is handled the same way as one onto the module.
            DragEnter += News2_DragEnter;
            newsHeadlineGridView.DragEnter += News2_DragEnter;

            DragDrop += News2_DragDrop;
            newsHeadlineGridView.DragDrop += News2_DragDrop;

            // Instruments sent by module linking reach HandleInstrumentContractNotification
            // through this helper.
            _instrumentNotifier =
                new ModuleLinkingNotificationHelper<InstrumentContract>(HandleInstrumentContractNotification);
        }

        #region ModulePlugIn Overloads

        /// <summary>
        /// The illegal mask is the bitwise complement of the allowed mask, so any type flag outside
        /// the allowed set counts as illegal in drag checks.
        /// </summary>
        static News2()
        {
            s_dragDropAllowedInstrumentTypes = News2Utils.ValidFilterInstrumentTypes;
            s_dragDropAllowedInstrumentOptions = InstrumentOptions.None;
            s_dragDropIllegalInstrumentTypes = ~s_dragDropAllowedInstrumentTypes;

            s_newsListPanelMinSize = 100;
        }

        /// <summary>
        /// Cleanup when the module goes away: it closes every story window, stops the subscription,
        /// removes the application-wide key filter and detaches from and disposes the client
        /// information service.
        /// </summary>
        private void News2_Disposed(object sender, EventArgs e)
        {
            CloseAllStoryWindows();
            UnsubscribeNews();

            if (_messageFilter != null)
            {
                Application.RemoveMessageFilter(_messageFilter);
            }

            if (_clientInformation != null)
            {
                _clientInformation.NewsAccessRightsUpdated -= _clientInformation_NewsAccessRightsUpdated;
                _clientInformation.Dispose();
                _clientInformation = null;
            }
        }

        #region module initialization, state, parameters

        /// <summary>
        /// The order matters. Every subscription request made before _isInitialized is set (from
        /// the access rights setup, or from headerPanel.SetQuery inside
        /// InitializeFromModuleProperties) returns early in DoSubscribeNews, and the explicit
        /// UpdateNewsSubscription call afterwards starts the real one. EnableNotify stays false
        /// while the properties are being filled, so setup writes do not count as user changes.
        /// </summary>
        protected override void ModuleInitialize()
        {
            // Connect headers to main window
            headerPanel.Shell = Shell;
            _newsManager = ServiceProvider.GetService<INewsManager>();
            if (_newsManager == null)
            {
                Log.Error("News2 module unable to retrieve INewsManager service - no news will be shown");
                // Initialization goes on without the manager, so the controls are still built, but
                // subscription and story paths check for null.
                Enabled = false;
            }

            _instrumentTranslator = new News2Components.InstrumentTranslator();

            // This can initialize the rights at once and call UpdateNewsSubscription, which does
            // nothing yet because _isInitialized is still false.
            GetNewsAccessRights();

            _messageFilter = new NewsModuleKeyMessageFilter(this);
            // The filter sees keyboard messages for the whole application and handles F3 only
            // while this module has focus. It is removed again in News2_Disposed.
            Application.AddMessageFilter(_messageFilter);

            newsHeadlineGridView.Initialize();

            _newsResources = ServiceProvider.GetService<INewsResourcesLoader>();
            // The grid gets a second Initialize overload with the resource loader and read-news
            // service, after the parameterless one above.
            newsHeadlineGridView.Initialize(_newsResources, ServiceProvider.GetService<IReadNewsService>());
            storyDetail.Initialize(_newsResources, ModuleItem);
            storyDetail.ShowRelatedNewsClicked += storyDetail_ShowRelatedNewsClicked;

            _moduleProperties.EnableNotify = false;

            // Setup the header controller
            headerPanel.Initialize(
                newsHeadlineGridView,
                () => ShellGetDefaultSettings(typeof(AdvancedSearchControl), false),
                settings => ShellSetDefaultSettings(typeof(AdvancedSearchControl), settings, false));

            headerPanel.QueryUpdated += headerPanel_QueryUpdated;
            headerPanel.SubscribeLinkClicked += headerPanel_SubscribeLinkClicked;

            // Setup the grid
            newsHeadlineGridView.ShowNewsStory += newsHeadlineGridView_ShowNewsStory;
            newsHeadlineGridView.SelectedNewsChanged += newsHeadlineGridView_SelectedNewsChanged;
            newsHeadlineGridView.PersistenceStateChanged += NewsHeadlineGridView_PersistenceStateChanged;
            newsHeadlineGridView.CurrentFontChanged += NewsHeadlineGridView_CurrentFontChanged;
            newsHeadlineGridView.ContextMenuNeeded += NewsHeadlineGridView_ContextMenuNeeded;
            newsHeadlineGridView.MoreHistoryNeeded += NewsHeadlineGridView_MoreHistoryNeeded;

            // Setup the splitter
            splitContainer.SplitterMoved += splitContainer_SplitterMoved;

            // Launch parameters can replace the saved query, for example with the instruments a
            // linked module passed in.
            _moduleProperties.ImportParameters(Parameters);

            InitializeFromModuleProperties();

            _isInitialized = true;
            // First point at which a subscription can really start. The stored query and filter
            // text are used.
            UpdateNewsSubscription(_moduleProperties.SavedQuery, _moduleProperties.FilterText);

            // Create the story dictionary
            RefreshNewsStoryDictionary();

            _moduleProperties.EnableNotify = true;
        }

        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            switch (e.EventType)
            {
                // Losing the connection disables the module and stops the subscription, and the
                // flag keeps DoSubscribeNews from starting a new one until the connection comes
                // back.
                case ClientStationEvent.MITSConnectionLost:
                    Enabled = false;
                    _isClientStationConnected = false;
                    UnsubscribeNews();
                    break;

                case ClientStationEvent.MITSConnectionEstablished:
                    if (_newsManager != null)
                    {
                        // The module is re-enabled only if the news manager exists, so a module
                        // disabled for a missing service stays disabled.
                        Enabled = true;
                    }
                    _isClientStationConnected = true;

                    UpdateUIState();

                    // Resubscribes only when nothing is running, for example after the connection
                    // was lost and UnsubscribeNews cleared the id.
                    if (_activeNewsSubscriptionId == null && _moduleProperties.SavedQuery != null)
                    {
                        UpdateNewsSubscription(_moduleProperties.SavedQuery, _moduleProperties.FilterText);
                    }

                    break;

                case ClientStationEvent.UserSettingsRequest:
                    //Insures that the settings for the advance search dialog is applied.
                    if ((Type)e.Data == typeof(AdvancedSearchControl))
                    {
                        headerPanel.UpdateQueries();
                    }
                    break;

                case ClientStationEvent.DisplayDateTimeInLocalZone:
                    // This event is acted on only when its data text matches. Regrouping and
                    // resorting redraws the headline times in the chosen zone.
                    if (e.Data.ToString() == "DisplayDateTimeInLocalZone")
                    {
                        newsHeadlineGridView.GridView.ViewModel.RegroupAndResort();
                    }
                    break;

                case ClientStationEvent.ModuleLinkingInstrumentToNewsSelectRequest:
                    if (_instrumentNotifier != null)
                    {
                        // The cast yields null for any other payload, and
                        // HandleInstrumentContractNotification ignores null.
                        _instrumentNotifier.HandleNotification(e.Data as InstrumentContract);
                    }
                    break;
            }
        }

        /// <summary>
        /// Labels are rebuilt before the story windows are reloaded, so the refetched stories use
        /// the new language, and the panel story is fetched again for the same reason.
        /// </summary>
        protected override void ModuleOnLocaleChanged(object sender, LocaleChangedEventArgs e)
        {
            newsHeadlineGridView.LocaleChanged();
            RefreshNewsStoryDictionary();

            ReloadAllStoryWindows();
            // A null selection just clears the story panel.
            ShowStoryInPanel(newsHeadlineGridView.SelectedNewsHeadline);
        }

        public override void ModuleInitializeState(IPersistedDataGetter data)
        {
            // All persisted state is read and written by ModuleProperties. This module only
            // forwards the data objects.
            _moduleProperties.ImportModuleState(data);
        }

        public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
        {
            _moduleProperties.ExportModuleState(data);
        }

        #endregion

        #region laying out the module's controls and grid

        public override void ModulePrint()
        {
            // Both printing and preview use the grid's export view, so they show the headlines and
            // not the story panel.
            _printHelper.Print(
                Shell as IShell,
                ModuleDisplayName,
                newsHeadlineGridView.GetGridExportView());
        }

        public override void ModulePrintPreview()
        {
            _printHelper.PrintPreview(
                Shell as IShell,
                ModuleDisplayName,
                newsHeadlineGridView.GetGridExportView());
        }

        /// <summary>
        /// Builds the menu in layers. Headline actions appear only for a right click on the grid
        /// with a read or unread headline selected. Otherwise only "close all story windows" is
        /// offered. Next come per-instrument module submenus and a combined section for the
        /// headline's related instruments, and the settings submenu always comes last.
        /// </summary>
        protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
        {
            var isNewsHeadlineGridView = sender == newsHeadlineGridView;
            var settingsMenu = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSettingsSubMenu);
            var openStoryWindowsMenuItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuOpenStoryWindows, null,
                ContextMenuOpenStoryWindows_OnClick);
            var closeAllStoryWindowsMenuItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuCloseAllStoryWindows, null,
                ContextMenuCloseAllStoryWindows_OnClick);
            var chooseColumnsMenuItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ColumnAndGroupSelectorTitle + "...", null,
                ContextMenuChooseColumns_OnClick);
            var fontMenuItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuFont, null,
                ContextMenuFont_OnClick);
            var showHeaderPanelMenuItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuShowHeaderPanel, null,
                ContextMenuShowHeaderPanel_OnClick);
            var showStoryPanelMenuItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuShowHeadlineDetailsPanel, null,
                ContextMenuShowStoryPanel_OnClick);
            var highlightHotNewsMenuItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuHighlightHotNews, null,
                ContextMenuHighlightHotNews_OnClick);
            var newsStateMenu = new ToolStripMenuItem_WithClickCleanup(string.Empty, null, ContextNewsState_OnClick);

            fontMenuItem.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.Font16);
            showHeaderPanelMenuItem.Checked = _moduleProperties.ShowHeaderPanel;
            showStoryPanelMenuItem.Checked = _moduleProperties.ShowStoryPanel;
            showStoryPanelMenuItem.Enabled = AllowStoryPanel;

            // Disposed windows are pruned first, so "close all" is enabled only while at least one
            // live window remains.
            UpdateOpenedStoriesCollection(this, new EventArgs());
            closeAllStoryWindowsMenuItem.Enabled = _openedStories.Count > 0;

            switch (newsHeadlineGridView.SelectedItemReadState)
            {
                case News2HeadlineGridView.ReadState.Unread:
                    newsStateMenu.Text = Strings.ContextMarkAsRead;
                    break;

                case News2HeadlineGridView.ReadState.Read:
                    newsStateMenu.Text = Strings.ContextMarkAsUnread;
                    break;

                // Any state other than read or unread, such as no selection, disables both the
                // read toggle and opening the story, and the headline section is then left out.
                default:
                    newsStateMenu.Enabled = false;
                    openStoryWindowsMenuItem.Enabled = false;
                    break;
            }
            highlightHotNewsMenuItem.Checked = _moduleProperties.HighlightHotNews;

            settingsMenu.DropDown.ImageList = menu.ImageList;
            settingsMenu.DropDownItems.AddRange(new ToolStripItem[]
            {
                chooseColumnsMenuItem,
                fontMenuItem,
                new ToolStripSeparator(),
                showHeaderPanelMenuItem,
                showStoryPanelMenuItem,
                new ToolStripSeparator(),
                highlightHotNewsMenuItem
            });

            // items that apply to the currently selected headline only
            if (isNewsHeadlineGridView && newsStateMenu.Enabled)
            {
                // Opening and closing story windows and the read toggle all act on the selected
                // headline.
                menu.Items.AddRange(new ToolStripItem[]
                {
                    openStoryWindowsMenuItem,
                    closeAllStoryWindowsMenuItem,
                    new ToolStripSeparator(),
                    newsStateMenu,
                });
            }
            else
            {
                menu.Items.Add(closeAllStoryWindowsMenuItem);
            }

            // items that apply to the currently selected instrument only
            if (isNewsHeadlineGridView && newsHeadlineGridView.SelectedNewsHeadline != null)
            {
                var instruments = newsHeadlineGridView.SelectedNewsHeadlineInstruments;

                // With more than 10 related instruments, or none, the instrument section is
                // skipped.
                if (instruments.Count > 0 && instruments.Count <= MaxRelatedInstrumentsInContextMenu)
                {
                    // Sorted by Description so the menu is alphabetical. Sort reorders the list
                    // held in instruments.
                    instruments.Sort((InstrumentData a, InstrumentData b) => a.Description.CompareTo(b.Description));
                    menu.Items.Add(new ToolStripSeparator());
                    // ContextMenuModule_OnClick reads the menu's Tag as an InstrumentDataList when
                    // a combined-section item is clicked.
                    menu.Tag = instruments;
                    var count = 0;
                    var menuItems = new List<ToolStripItem>();
                    foreach (var item in instruments)
                    {
                        // Doubling "&" keeps WinForms from reading it as a mnemonic prefix. For
                        // example, "A&B Corp" with symbol "AB" shows as "A&B Corp (AB)".
                        string menuCaption = item.Description.Replace("&", "&&") + " (" + item.Symbol + ")";
                        var menuItem = new ToolStripMenuItem_WithClickCleanup(menuCaption);
                        menuItem.ImageIndex = UIHelper.GetInstrumentIconIndex(item);
                        menuItem.Tag = item;

                        menuItem.DropDown.ImageList = menu.ImageList;
                        ContextMenuHelper.AddModulesMenuSection(menuItem.DropDownItems, menuItem.DropDown.ImageList,
                            item, ContextMenuModule_OnClick, null);

                        // An instrument is shown only if at least one module entry was added for
                        // it, and only those are counted.
                        if (menuItem.DropDownItems.Count > 0)
                        {
                            menuItems.Add(menuItem);
                            count++;
                        }
                    }
                    menu.Items.AddRange(menuItems.ToArray());

                    // The combined section for all instruments is added only when at least two
                    // instruments got their own submenus.
                    if (count > 1)
                    {
                        var sep = new ToolStripSeparator();
                        menu.Items.Add(sep);
                        // ReSharper disable ImplicitlyCapturedClosure
                        ContextMenuHelper.AddModulesMenuSection(menu.Items, menu.ImageList, instruments,
                            ContextMenuModule_OnClick, null, mi => ModulePlacementInMenu.Bottom, false);
                        // ReSharper restore ImplicitlyCapturedClosure
                        menu.Items.Remove(sep);
                    }
                }
            }

            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(settingsMenu);
        }

        protected override ModulePropertiesBase ModuleCreateProperties()
        {
            return new ModuleProperties(this);
        }

        #endregion

        #endregion

        #region Module Linking

        public override int SupportedModuleLinkingVersion
        {
            // Module linking protocol version 1. The current state property publishes no events.
            get { return 1; }
        }

        public override IEnumerable<NotifyEventArgs> ModuleLinkingCurrentState
        {
            get { return new NotifyEventArgs[] {}; }
        }

        #endregion

        /// <summary>
        /// The update handler is attached before the refresh is requested, so a refresh that
        /// finishes later is still seen. If no refresh is in progress after the request, the rights
        /// are read at once.
        /// </summary>
        private void GetNewsAccessRights()
        {
            _clientInformation = ServiceProvider.GetService<IClientInformation>();

            if (_clientInformation != null)
            {
                _clientInformation.NewsAccessRightsUpdated += _clientInformation_NewsAccessRightsUpdated;
                if (_clientInformation.RefreshNewsAccessRights() == RefreshStatus.NotInProgress)
                {
                    InitializeNewsAccessRights();
                }
            }
            else
            {
                Log.Error("News2 module unable to retrieve IClientInformation service - no news will be shown");
            }
        }

        private void _clientInformation_NewsAccessRightsUpdated(object sender, EventArgs e)
        {
            InitializeNewsAccessRights();
        }

        /// <summary>
        /// On success the rights reach the header panel and a subscription is attempted with the
        /// saved query. On a non-critical failure the rights are cleared, any subscription is
        /// stopped and a warning goes to the info bar, while critical exceptions are rethrown.
        /// </summary>
        private void InitializeNewsAccessRights()
        {
            try
            {
                if (_clientInformation != null)
                {
                    NewsAccessRights = _clientInformation.NewsAccessRights;
                    headerPanel.NewsAccessRights = NewsAccessRights;
                    _newsAccessRightsInitialized = true;
                    UpdateNewsSubscription(_moduleProperties.SavedQuery, _moduleProperties.FilterText);
                }
            }
            catch (Exception ex)
            {
                Log.Error("News2: Error getting news access permissions for the user.", ex);
                if (Util.IsCriticalException(ex))
                {
                    throw;
                }

                NewsAccessRights = null;
                UnsubscribeNews();
                UIMessageUtils.Warning(this, UIMessageUtils.DisplayMethod.InfoBar, Strings.ErrorGettingNewsAccess, ex);
            }
        }

        /// <summary>
        /// The subscription restarts only when the resulting NewsSubscriptionQuery differs from the
        /// active one. A query with an unsupported instrument stops the subscription and reports
        /// that instrument's symbol. A query the manager does not require stops the subscription
        /// and shows "no matching stories". With no news manager the method returns before group
        /// listening is updated.
        /// </summary>
        private void UpdateNewsSubscription(News2Query newQuery, string filterText)
        {
            InstrumentData invalidInstrument = null;
            if (News2Utils.AllQueryInstrumentsAreValid(newQuery, Shell, ref invalidInstrument))
            {
                try
                {
                    if (_newsManager == null)
                    {
                        return;
                    }
                    NewsSubscriptionQuery subscriptionQuery = CreateNewsSubscriptionQuery(newQuery, filterText);

                    // An unchanged query, for example after an instrument group change that leaves
                    // the asset list the same, keeps the running subscription.
                    if (!subscriptionQuery.Equals(_activeNewsSubscriptionQuery))
                    {
                        UnsubscribeNews();
                        DoSubscribeNews(subscriptionQuery);
                    }
                }
                catch (QueryNotRequiredException)
                {
                    UnsubscribeNews();
                    newsHeadlineGridView.ShowErrorMessage(Strings.ErrorNoMatchingStories);
                }

                // Runs after a successful update and also after QueryNotRequiredException, so
                // group listening follows the query in both cases.
                UpdateInstrumentGroupChangeListening(newQuery);
            }
            else
            {
                UnsubscribeNews();
                newsHeadlineGridView.ShowErrorMessage(string.Format(Strings.UnsupportedInstrumentFromModuleLinking1,
                    invalidInstrument.Symbol));
                // Cleared so that ErrorRetryTimer_Tick would attempt a new subscription.
                _activeNewsSubscriptionQuery = null;
            }
        }

        /// <summary>
        /// Old handlers are removed first, then a handler is attached to each group the shell
        /// resolves in the query's instruments. A null query, as passed by UnsubscribeNews, only
        /// detaches.
        /// </summary>
        private void UpdateInstrumentGroupChangeListening(News2Query query)
        {
            if (_activeListenedToInstrumentGroups != null)
            {
                foreach (InstrumentGroup instrumentGroup in _activeListenedToInstrumentGroups)
                {
                    instrumentGroup.InstrumentListChanged -= new EventHandler(InstrumentGroup_InstrumentListChanged);
                }
                _activeListenedToInstrumentGroups = null;
            }

            //iterate the list of instrument ids
            //create InstrumentGroup for those that are groups
            //subscribe to changed event
            //add instrumentgroup to local list so that we can unsubscribe later
            if (query != null && query.Instruments != null)
            {
                foreach (InstrumentPersistData instrumentPersistData in query.Instruments)
                {
                    if (Shell.Instruments.IsInstrumentGroup(instrumentPersistData))
                    {
                        var instrumentGroup = Shell.Instruments.GetInstrumentGroup(instrumentPersistData);
                        if (instrumentGroup != null)
                        {
                            instrumentGroup.InstrumentListChanged +=
                                new EventHandler(InstrumentGroup_InstrumentListChanged);
                            if (_activeListenedToInstrumentGroups == null)
                            {
                                _activeListenedToInstrumentGroups = new List<InstrumentGroup>();
                            }
                            _activeListenedToInstrumentGroups.Add(instrumentGroup);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A change to a group's members can change the asset list, so the saved query is run
        /// through UpdateNewsSubscription again.
        /// </summary>
        private void InstrumentGroup_InstrumentListChanged(object sender, EventArgs e)
        {
            Log.Debug("News detected changed InstrumentGroup as part of query - resubscribing.");
            UpdateNewsSubscription(_moduleProperties.SavedQuery, _moduleProperties.FilterText);
        }

        /// <summary>
        /// Copies the query fields into the subscription query, turns the instruments into an asset
        /// string and limits the sources to those the user is allowed to receive.
        /// </summary>
        private NewsSubscriptionQuery CreateNewsSubscriptionQuery(News2Query query, string additionalFilterText)
        {
            var subscription =
                new NewsSubscriptionQuery
                {
                    Filter = query.SearchTerms,
                    SubFilter = additionalFilterText,
                    Sectors = query.Sectors,
                    Subjects = query.Subjects,
                    Countries = query.Countries,
                    FromDate = query.FromDate,
                    ToDate = query.ToDate,
                    Assets = News2Utils.InstrumentPersistDataToAssetString(query.Instruments),
                };

            NodeData newsTree = _newsManager.GetTree(FilterTreeType.Sources);
            // An empty or missing allowed list gives null sources, which DoSubscribeNews reports
            // as no news services available.
            subscription.Sources = ValidateSources(query.Sources, NewsAccessRights);

            return subscription;
        }

        /// <summary>
        /// Returns silently until the manager, initialization, access rights and connection are all
        /// in place. Then it clears the story panel, stores a copy of the query as active, starts
        /// the subscription with the streaming or historic headline cap and restarts the no-results
        /// timer. Headlines and errors come back through the two callbacks passed here.
        /// </summary>
        private void DoSubscribeNews(NewsSubscriptionQuery subscriptionQuery)
        {
            if (_newsManager == null || !_isInitialized || !_newsAccessRightsInitialized || !_isClientStationConnected)
            {
                return;
            }

            //Client Station not configured to allow any sources
            if (string.IsNullOrEmpty(subscriptionQuery.Sources))
            {
                UIMessageUtils.Information(this, UIMessageUtils.DisplayMethod.InfoBar, Strings.NoNewsServicesAvailable);
                return;
            }

            if (!_haveShownSystemErrorMessage)
            {
                // While the system error warning is up, the grid does not switch to its loading
                // view.
                newsHeadlineGridView.ShowLoading(null);
            }

            ShowStoryInPanel(null);
            _headlineDisplayOrderCounter = 0;

            // A copy built from ToArray is stored, and UpdateNewsSubscription compares later
            // queries against it.
            _activeNewsSubscriptionQuery = new NewsSubscriptionQuery(subscriptionQuery.ToArray());
            var maxToShow = subscriptionQuery.SubscriptionType == NewsSubscriptionType.Streaming
                ? MaxHeadlinesShownInGrid
                : MaxHeadlinesPerFetchForHistoric;

            _activeNewsSubscriptionId = _newsManager.StartSubscription(Shell.Connection.UserId, subscriptionQuery,
                maxToShow, NewsManager_NewsHeadlinesReady,
                NewsManager_NewsErrorOccurred, this, _instrumentTranslator);

            Log.DebugFormat("Started subscription for query: {0}, got ID: {1}", subscriptionQuery,
                _activeNewsSubscriptionId);

            // Stop then Start restarts the full 10 second no-results interval even if the timer
            // was already running.
            noResultsTimer.Stop();
            noResultsTimer.Start();
        }

        /// <summary>
        /// Only historic subscriptions page. Each call requests the next 50 headlines after the
        /// last returned page, and only when that page says another one exists. The results come
        /// back through NewsManager_NewsHeadlinesReady.
        /// </summary>
        private void FetchMoreHistory()
        {
            if (_newsManager != null && _activeNewsSubscriptionId != null &&
                _activeNewsSubscriptionQuery != null &&
                _activeNewsSubscriptionQuery.SubscriptionType == NewsSubscriptionType.Historic &&
                _activeNewsSubscriptionLastReturnedPage != null && _activeNewsSubscriptionLastReturnedPage.IsNextPageAvailable)
            {
                _newsManager.GoToPage(_activeNewsSubscriptionId,
                    _activeNewsSubscriptionLastReturnedPage.FirstItemId,
                    _activeNewsSubscriptionLastReturnedPage.LastItemId,
                    PageMoveDirection.NextPage,
                    MaxHeadlinesPerFetchForHistoric);

                Log.DebugFormat("GoToPage for subscription ID: {0}", _activeNewsSubscriptionId);
            }
        }

        /// <summary>
        /// Does nothing without an active id. Otherwise it stops the timers and the subscription,
        /// clears all active state and detaches instrument group handlers, and it does not touch
        /// the grid.
        /// </summary>
        private void UnsubscribeNews()
        {
            if (_newsManager != null && _activeNewsSubscriptionId != null)
            {
                noResultsTimer.Stop();
                errorRetryTimer.Stop();

                _newsManager.StopSubscription(_activeNewsSubscriptionId);

                Log.DebugFormat("Stopped subscription with ID: {0}", _activeNewsSubscriptionId);

                _activeNewsSubscriptionId = null;
                _activeNewsSubscriptionQuery = null;
                _activeNewsSubscriptionLastReturnedPage = null;
                UpdateInstrumentGroupChangeListening(null);
            }
        }

        private void NewsManager_NewsHeadlinesReady(IList<Headline> headlines, bool clearExistingHeadlines, PageData page)
        {
            // Late callbacks after disposal or unsubscribe are dropped, so old results never reach
            // the grid.
            if (IsDisposed || _activeNewsSubscriptionId == null || _activeNewsSubscriptionQuery == null)
            {
                return;
            }

            noResultsTimer.Stop();
            disconnectWarningTimer.Stop();

            UIMessageUtils.ResetMessage(this, UIMessageUtils.DisplayMethod.InfoBar);
            // Any headline arrival ends an error run, so the next system error shows its warning
            // again.
            _haveShownSystemErrorMessage = false;

            _activeNewsSubscriptionLastReturnedPage = page;

            // Ensure that history headlines are placed before the most recently added sector
            if (_activeNewsSubscriptionQuery.SubscriptionType == NewsSubscriptionType.Historic)
            {
                // Each historic batch is numbered below all earlier ones. For example, from 0 a
                // batch of three gets -100000, -99999 and -99998 and leaves the counter at -99997,
                // and the next batch then starts at -199997.
                _headlineDisplayOrderCounter -= 100000;
            }

            var headlineModelItems = new List<News2HeadlineModelItem>();
            foreach (Headline headline in headlines)
            {
                var modelItem = new News2HeadlineModelItem
                {
                    Id = headline.Id,
                    DisplayOrder = _headlineDisplayOrderCounter++,
                    DateTime = DateTime.SpecifyKind(headline.DateTime, DateTimeKind.Utc),
                    HeadlineText = headline.HeadlineText,
                    IsHot = headline.IsHot,
                    Provider = headline.Provider,
                    Assets = headline.Assets,
                };
                headlineModelItems.Add(modelItem);
            }

            newsHeadlineGridView.ShowNews(headlineModelItems, clearExistingHeadlines, MaxHeadlinesShownInGrid);
        }

        /// <summary>
        /// Stops the pending timers and, when the error ends the subscription, clears the active
        /// state so the retry timer can resubscribe. Query-related errors show a grid message and
        /// clear the info bar. A recoverable feed disconnect waits 60 seconds before warning. Any
        /// other error shows the retrieval warning once, keeps it up and starts the 60 second
        /// retry.
        /// </summary>
        private void NewsManager_NewsErrorOccurred(NewsErrorType errorType, string message,
            bool errorStopsSubscription)
        {
            Log.Debug("News2.NewsErrorOccurred: " + errorType + " - " + message + " - stops subscription: " + errorStopsSubscription);

            if (IsDisposed || _activeNewsSubscriptionId == null)
            {
                return;
            }

            noResultsTimer.Stop();
            disconnectWarningTimer.Stop();

            // With the id cleared, later callbacks for the dead subscription are ignored and the
            // module resubscribes later.
            if (errorStopsSubscription)
            {
                _activeNewsSubscriptionId = null;
                _activeNewsSubscriptionQuery = null;
                _activeNewsSubscriptionLastReturnedPage = null;
            }

            var resetMessage = true;

            switch (errorType)
            {
                case NewsErrorType.NoResultError:
                    newsHeadlineGridView.ShowErrorMessage(Strings.ErrorNoMatchingStories);
                    break;

                case NewsErrorType.QueryError:
                    newsHeadlineGridView.ShowErrorMessage(Strings.ErrorInvalidSearchTerms);
                    break;

                case NewsErrorType.RefineQueryError:
                    newsHeadlineGridView.ShowErrorMessage(Strings.ErrorTooManyResults);
                    break;

                case NewsErrorType.RecoverableFeedDisconnectError:
                    // Arriving headlines or a later error stop this timer, so the warning appears
                    // only if the feed stays silent for 60 seconds.
                    disconnectWarningTimer.Start();
                    break;

                default:
                    if (!_haveShownSystemErrorMessage)
                    {
                        UIMessageUtils.Warning(this, UIMessageUtils.DisplayMethod.InfoBar,
                            Strings.ErrorUnableToRetrieveNews, null);
                        _haveShownSystemErrorMessage = true;
                    }

                    // The warning shown above must stay, so the reset below is skipped.
                    resetMessage = false;
                    errorRetryTimer.Start();
                    break;
            }

            if (resetMessage)
            {
                UIMessageUtils.ResetMessage(this, UIMessageUtils.DisplayMethod.InfoBar);
                _haveShownSystemErrorMessage = false;
            }
        }

        private void NoResultTimer_Tick(object sender, EventArgs e)
        {
            // The timer is one-shot. It fires only if no headlines or errors came within 10
            // seconds of subscribing.
            noResultsTimer.Stop();
            newsHeadlineGridView.ShowErrorMessage(Strings.ErrorNoMatchingStoriesFoundYet);
        }

        private void ErrorRetryTimer_Tick(object sender, EventArgs e)
        {
            errorRetryTimer.Stop();
            newsHeadlineGridView.ShowErrorMessage(Strings.ErrorUnableToRetrieveNews);

            // Resubscribes only if the failed subscription was cleared. A subscription that is
            // still running keeps going.
            if (_activeNewsSubscriptionQuery == null)
            {
                UpdateNewsSubscription(_moduleProperties.SavedQuery, _moduleProperties.FilterText);
            }
        }

        private void DisconnectWarningTimer_Tick(object sender, EventArgs e)
        {
            disconnectWarningTimer.Stop();
            UIMessageUtils.Warning(this, UIMessageUtils.DisplayMethod.InfoBar, Strings.ErrorUnableToRetrieveNews, null);
        }

        /// <summary>
        /// Gives the space-separated source ids to request. For example, with allowed ids {3, 9}, a
        /// selection of "3 7 9" gives "3 9", and an empty selection gives every allowed id, "3 9".
        /// A null or empty allowed list gives null. Each selected token is parsed as an integer and
        /// must appear in the allowed list.
        /// </summary>
        internal static string ValidateSources(string selectedSources, ReadOnlyCollection<int> allowedSources)
        {
            if (allowedSources == null || allowedSources.Count == 0)
            {
                return null;
            }

            var sources = new StringBuilder();
            if (!String.IsNullOrEmpty(selectedSources))
            {
                List<string> tmp = new List<string>(selectedSources.Split(' '));
                foreach (string s in tmp)
                {
                    if (allowedSources.Contains(int.Parse(s)))
                    {
                        sources.Append(s);
                        sources.Append(' ');
                    }
                }
            }
            else
            {
                foreach (int s in allowedSources)
                {
                    sources.Append(s);
                    sources.Append(' ');
                }
            }
            // The trailing space after the last id is removed.
            return sources.ToString().TrimEnd();
        }

        /// <summary>
        /// Whether the split container is tall enough for both panels. For example, with
        /// Panel1MinSize 25, Panel2MinSize 50 and SplitterWidth 4, the headline side needs max(25,
        /// 100) = 100, so at least 154 pixels are required.
        /// </summary>
        private bool AllowStoryPanel
        {
            get
            {
                var minSplitterDistance = Math.Max(splitContainer.Panel1MinSize, s_newsListPanelMinSize);
                var minHeightForStoryPanel = minSplitterDistance + splitContainer.Panel2MinSize + splitContainer.SplitterWidth;
                return (splitContainer.Height >= minHeightForStoryPanel);
            }
        }

        private void UpdateModuleCaption(News2Query query, string queryName)
        {
            string newCaption;
            // A query named like the Advanced Search label is treated as unnamed and captioned
            // from its content instead.
            if (!String.IsNullOrEmpty(queryName) && queryName != Strings.AdvancedSearch)
            {
                newCaption = ModuleDisplayName + " - " + queryName;
            }
            else if (query != null && !query.IsEmpty && _newsManager != null)
            {
                // Unnamed non-empty queries get a caption that News2Utils derives from the query
                // and the news manager.
                newCaption = ModuleDisplayName + " - " + News2Utils.GetModuleCaptionForQuery(query, _newsManager);
            }
            else
            {
                newCaption = ModuleDisplayName;
            }

            ShellSetCaption(newCaption);
        }

        #region Related News

        /// <summary>
        /// The keys are fixed names sent with every story fetch. The values are the current-locale
        /// labels, which is why the dictionary is rebuilt on locale change.
        /// </summary>
        private void RefreshNewsStoryDictionary()
        {
            var dictionary = new Dictionary<string, string>();
            dictionary["RelatedNews"] = Strings.RelatedNewsLabel;
            dictionary["Companies"] = Strings.CompaniesLabel;
            dictionary["Regions"] = Strings.CountriesLabel;
            dictionary["Sectors"] = Strings.SectorsLabel;
            dictionary["Subjects"] = Strings.SubjectsLabel;
            dictionary["CompanyLinkTooltip"] = Strings.InstrumentLinkTooltip;
            dictionary["RegionLinkTooltip"] = Strings.RegionLinkTooltip;
            dictionary["SectorLinkTooltip"] = Strings.SectorLinkTooltip;
            dictionary["SubjectLinkTooltip"] = Strings.SubjectLinkTooltip;
            dictionary["OpenReportLinkText"] = Strings.OpenReportLinkText;

            _relatedNewsDictionary = dictionary;
        }

        #endregion

        #region Drag support

        /// <summary>
        /// Accepts a drag as a copy when it carries usable instruments (any drag list in edit mode,
        /// otherwise instruments of allowed types), or when it does not consist only of illegal
        /// instruments and carries a headline or text shorter than 1000 characters.
        /// </summary>
        private void News2_DragEnter(object sender, DragEventArgs e)
        {
            var hasIllegalInstruments = UIHelper.OnlyHasInstrumentsOfType(
                e.Data, s_dragDropIllegalInstrumentTypes, InstrumentOptions.None);
            var isValid = false;

            if (Shell.EditMode)
            {
                var dragAssist = new DragAssist();
                isValid = dragAssist.PopulateFromDataObject(e.Data) && dragAssist.DragList.Count > 0;
            }
            else
            {
                isValid = UIHelper.HasInstruments(
                    e.Data, s_dragDropAllowedInstrumentTypes, s_dragDropAllowedInstrumentOptions, 0);
            }

            if (!isValid && !hasIllegalInstruments)
            {
                var story = e.Data.GetData(typeof(News2HeadlineModelItem)) as News2HeadlineModelItem;
                if (story != null)
                {
                    isValid = true;
                }
                else
                {
                    var text = e.Data.GetData(typeof(string)) as string;
                    if (text != null && text.Length < MaximumTextDragDropLength)
                    {
                        isValid = true;
                    }
                }
            }

            e.Effect = isValid ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// Drops become a new header query. Dragged instruments of allowed types form an instrument
        /// query. Otherwise a headline's text, or plain text under 1000 characters, becomes the
        /// search terms. Anything else is refused with DragDropEffects.None.
        /// </summary>
        private void News2_DragDrop(object sender, DragEventArgs e)
        {
            News2Query query = null;

            var instruments = new List<InstrumentPersistData>();
            var dragAssist = new DragAssist();
            if (dragAssist.PopulateFromDataObject(e.Data))
            {
                foreach (var persistData in dragAssist.DragList)
                {
                    var instrument = Shell.Instruments.GetInstrument(persistData);
                    // An instrument is kept if its type shares at least one flag with the allowed
                    // mask.
                    if ((instrument.Type & s_dragDropAllowedInstrumentTypes) != 0)
                    {
                        instruments.Add(persistData);
                    }
                }
            }

            if (instruments.Count > 0)
            {
                query = new News2Query();
                query.Instruments = instruments;
            }
            else
            {
                string text;
                var story = e.Data.GetData(typeof(News2HeadlineModelItem)) as News2HeadlineModelItem;
                if (story != null)
                {
                    text = story.HeadlineText;
                }
                else
                {
                    text = e.Data.GetData(typeof(string)) as string;
                }

                if (text != null && text.Length < MaximumTextDragDropLength)
                {
                    query = new News2Query();
                    query.SearchTerms = text;
                }
            }


            if (query != null)
            {
                // The new query has no name and no filter text, and it replaces the whole header
                // query.
                headerPanel.SetQuery(null, query, "");
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        #endregion

        /// <summary>
        /// F3 from the module or any story window brings the header panel back if hidden and puts
        /// focus in its search field.
        /// </summary>
        private void ReturnFocusInSearchField()
        {
            if (!_moduleProperties.ShowHeaderPanel)
            {
                _moduleProperties.ShowHeaderPanel = true;
                UpdateUIState();
            }

            headerPanel.SetFocusInSearchField();
        }

        /// <summary>
        /// Removes entries whose window is null or disposed. The keys are copied first because
        /// removing from a dictionary while enumerating its keys is not allowed.
        /// </summary>
        private void UpdateOpenedStoriesCollection(object sender, System.EventArgs e)
        {
            if (_openedStories != null && _openedStories.Count > 0)
            {
                foreach (var k in new List<string>(_openedStories.Keys))
                {                    
                    if (_openedStories[k] == null || _openedStories[k].IsDisposed)
                    {
                        _openedStories.Remove(k);
                    }
                }
            }
        }

        /// <summary>
        /// called when we launch into a new instance of the same module
        /// </summary>
        private void InitializeFromModuleProperties()
        {
            // Update the grid
            newsHeadlineGridView.CurrentFont = _moduleProperties.FontConfiguration.ToFont();

            // Only a stored grid state replaces the grid's current one.
            if (_moduleProperties.GridViewState != null)
                newsHeadlineGridView.GridViewState = _moduleProperties.GridViewState;
            newsHeadlineGridView.HighlightHotNews = _moduleProperties.HighlightHotNews;

            // Update the splitters
            var colapsedDetailsSplitterDistance = _moduleProperties.SplitterDistance;
            // Panel visibility and minimum sizes are applied before the stored splitter distance,
            // since those limits decide which distances are accepted.
            UpdateUIState();

            // A stored distance of 0 means none was saved, so the layout keeps what UpdateUIState
            // set.
            if (colapsedDetailsSplitterDistance > 0)
            {
                try
                {
                    splitContainer.SplitterDistance = colapsedDetailsSplitterDistance;
                }
                catch (Exception)
                {

                }
            }

            // Update the header control (this will trigger another subscription)
            headerPanel.SetQuery(_moduleProperties.SavedQueryName, _moduleProperties.SavedQuery, _moduleProperties.FilterText);
            headerPanel.UpdateQueries();
        }

        /// <summary>
        /// Stores the query, name and filter text so they persist, then updates the subscription
        /// and the caption from the same values.
        /// </summary>
        private void headerPanel_QueryUpdated(object sender, QueryEventArgs e)
        {
            _moduleProperties.SavedQuery = e.Query;
            _moduleProperties.SavedQueryName = e.QueryName;
            _moduleProperties.FilterText = e.FilterText;

            UpdateNewsSubscription(e.Query, e.FilterText);
            UpdateModuleCaption(e.Query, e.QueryName);
        }

        private void headerPanel_SubscribeLinkClicked(object sender, EventArgs e)
        {
            Shell.LaunchModule("Account.ServiceBilling.ManageSubscriptions", null, LaunchState.Visible, null, null);
        }

        private void newsHeadlineGridView_ShowNewsStory(object sender, Components.Events.News2EventArgs e)
        {
            ShowNewsStory(e.NewsHeadline);
        }

        private void ContextMenuOpenStoryWindows_OnClick(object sender, EventArgs e)
        {
            ShowNewsStory(newsHeadlineGridView.SelectedNewsHeadline);
        }

        /// <summary>
        /// Marks the headline read, then brings an existing window for the same Id to the front if
        /// it can be activated. Otherwise it creates a window, hooks its events, records it by Id,
        /// shows it owned by this module and fetches the story into it asynchronously.
        /// </summary>
        private void ShowNewsStory(News2HeadlineModelItem newsToShow)
        {
            if (newsToShow != null)
            {
                //Set read state to read without triggering a save state.
                newsHeadlineGridView.SelectedItemReadState = News2HeadlineGridView.ReadState.Read;

                News2StoryWindow newWindow;
                if (_openedStories.TryGetValue(newsToShow.Id, out newWindow))
                {
                    if (newWindow != null && newWindow.TryActivate())
                    {
                        return;
                    }
                }

                newWindow = new News2StoryWindow(newsToShow.HeadlineText,
                                                 newsToShow.Provider,
                                                 null,
                                                 _newsResources,
                                                 ModuleItem,
                                                 ModuleStatistics);
                newWindow.F3Pressed += storyWindow_F3Pressed;
                // When the window is disposed, the dictionary is pruned.
                newWindow.Disposed += UpdateOpenedStoriesCollection;
                newWindow.CloseAllStoryWindowsClicked += storyWindow_CloseAllStoryWindowsClicked;
                newWindow.ShowRelatedNewsClicked += storyWindow_ShowRelatedNewsClicked;
                _openedStories[newsToShow.Id] = newWindow;

                newWindow.Show(this);
                newWindow.Activate();

                // Story windows ask for the story without ad or header but with the footer. The
                // panel view additionally asks for the company header.
                var storyParams = new NewsStoryParams(NewsStoryParts.NoAd | NewsStoryParts.NoHeader | NewsStoryParts.StoryFooter, _relatedNewsDictionary, CultureInfo.CurrentCulture.Name);
                _newsManager.FetchStory(Shell.Connection.UserId, newsToShow.Id, newsToShow.Provider, storyParams,
                                        newWindow.NewsManager_NewsStoryReady,
                                        newWindow.NewsManager_NewsErrorOccurred,
                                        newWindow, _instrumentTranslator);
            }
        }

        private void storyWindow_ShowRelatedNewsClicked(object sender, News2QueryEventArgs e)
        {
            LaunchNewModule(e.Query);
        }

        private void storyDetail_ShowRelatedNewsClicked(object sender, News2QueryEventArgs e)
        {
            LaunchNewModule(e.Query);
        }

        /// <summary>
        /// Related news opens in a new module instance whose launch parameters carry the query
        /// instead of changing this module's query.
        /// </summary>
        private void LaunchNewModule(News2Query query)
        {
            var parameters = CreateNews2Query(query);

            Shell.LaunchModule(ModuleItem.ModuleName, parameters, LaunchState.NewInstance, ModuleStatistics, null);
        }

        /// <summary>
        /// Only instruments, countries, sectors and subjects are carried over, under the parameter
        /// keys that ModuleProperties.DoImportParameters reads back.
        /// </summary>
        private static ModuleParameters CreateNews2Query(News2Query query)
        {
            var parameters = new ModuleParameters();
            if (query.Instruments != null)
            {
                foreach (InstrumentPersistData persistData in query.Instruments)
                {
                    parameters.InstrumentPersistDataList.Add(persistData);
                }
            }

            parameters[ModuleProperties.CountriesModuleParam] = query.Countries;
            parameters[ModuleProperties.SectorsModuleParam] = query.Sectors;
            parameters[ModuleProperties.SubjectsModuleParam] = query.Subjects;
            return parameters;
        }

        private void storyWindow_F3Pressed(object sender, KeyEventArgs e)
        {
            ReturnFocusInSearchField();
        }

        private void storyWindow_CloseAllStoryWindowsClicked(object sender, EventArgs e)
        {
            CloseAllStoryWindows();
        }

        /// <summary>
        /// The Disposed handler is removed before each close so that UpdateOpenedStoriesCollection
        /// cannot change the dictionary while it is being enumerated here. The dictionary is
        /// cleared afterwards.
        /// </summary>
        private void CloseAllStoryWindows()
        {
            if (_openedStories != null)
            {
                foreach (var window in _openedStories.Values)
                {
                    if (window != null)
                    {
                        window.Disposed -= UpdateOpenedStoriesCollection;
                        if (!window.IsDisposed)
                        {
                            window.Close();
                        }
                    }
                }
                _openedStories.Clear();
            }
        }

        /// <summary>
        /// Refetches every live window's story with the current labels and culture and leaves
        /// disposed entries untouched.
        /// </summary>
        private void ReloadAllStoryWindows()
        {
            if (_openedStories != null)
            {
                foreach (var item in _openedStories)
                {
                    string newsId = item.Key;
                    News2StoryWindow window = item.Value;
                    if (window != null && !window.IsDisposed)
                    {
                        var storyParams = new NewsStoryParams(NewsStoryParts.NoAd | NewsStoryParts.NoHeader | NewsStoryParts.StoryFooter, _relatedNewsDictionary, CultureInfo.CurrentCulture.Name);
                        _newsManager.FetchStory(Shell.Connection.UserId, newsId, window.Provider, storyParams,
                                                window.NewsManager_NewsStoryReady, window.NewsManager_NewsErrorOccurred,
                                                window, _instrumentTranslator);
                    }
                }
            }
        }

        private void NewsHeadlineGridView_ContextMenuNeeded(object sender, ContextMenuEventArgs e)
        {
            // The grid raises its own context menu event, so the normal build and post-build steps
            // are run here for it.
            ModuleBuildContextMenu(sender, e.ContextMenuStrip);
            ModulePostBuildContextMenu(sender, e.ContextMenuStrip);
        }

        private void NewsHeadlineGridView_PersistenceStateChanged(object sender, EventArgs e)
        {
            // Grid changes made while the module is still initializing are not stored as user
            // changes.
            if (_isInitialized)
            {
                _moduleProperties.GridViewState = newsHeadlineGridView.GridViewState;
            }
        }

        private void NewsHeadlineGridView_CurrentFontChanged(object sender, EventArgs e)
        {
            if (newsHeadlineGridView.CurrentFont != null)
            {
                _moduleProperties.FontConfiguration = FontConfiguration.FromFont(newsHeadlineGridView.CurrentFont, true);
            }
        }

        private void newsHeadlineGridView_SelectedNewsChanged(object sender, Components.Events.News2EventArgs e)
        {
            // With the story panel turned off, selection changes fetch nothing.
            if (_moduleProperties.ShowStoryPanel)
            {
                ShowStoryInPanel(e.NewsHeadline);
            }
        }

        private void ContextMenuShowStoryPanel_OnClick(object sender, EventArgs e)
        {
            // The story is loaded before the layout is updated so the panel has content when it
            // appears.
            _moduleProperties.ShowStoryPanel = !_moduleProperties.ShowStoryPanel;

            if (_moduleProperties.ShowStoryPanel)
            {
                var newsHeadline = newsHeadlineGridView.SelectedNewsHeadline;
                ShowStoryInPanel(newsHeadline);
            }

            UpdateUIState();
        }

        /// <summary>
        /// Opening the panel refetches the selected story unless it is already loaded. In that case
        /// it is only marked read again.
        /// </summary>
        private void CollapsibleNewsStoryPanel_CollapsedChanged(object sender, EventArgs e)
        {
            if (_isInitialized)
            {
                _moduleProperties.StoryPanelCollapsed = collapsibleNewsStoryPanel.Collapsed;
                UpdateUIState();

                // fetch the story when opened
                var newsHeadline = newsHeadlineGridView.SelectedNewsHeadline;

                if (!collapsibleNewsStoryPanel.Collapsed && newsHeadline != null)
                {
                    // don't refetch, just mark as read again
                    if (storyDetail.CurrentNewsReceived && storyDetail.CurrentNewsId == newsHeadline.Id)
                    {
                        newsHeadlineGridView.MarkItemAsRead(newsHeadline);
                    }
                    // else, go get the story
                    else
                    {
                        ShowStoryInPanel(newsHeadline);
                    }
                }
            }
        }

        /// <summary>
        /// A null headline clears the panel. Otherwise the panel switches to the story id and
        /// headline text at once and fetches the story only while it is expanded.
        /// </summary>
        private void ShowStoryInPanel(News2HeadlineModelItem storyToShow)
        {
            if (storyToShow == null)
            {
                storyDetail.Clear();
                collapsibleNewsStoryPanel.Text = "";
                return;
            }

            // The id is changed before fetching, so the callback below can tell whether the answer
            // still belongs to the current story.
            storyDetail.ChangeStory(storyToShow.Id, this);
            collapsibleNewsStoryPanel.Text = storyToShow.HeadlineText;

            if (!collapsibleNewsStoryPanel.Collapsed)
            {
                var storyParams = new NewsStoryParams(NewsStoryParts.NoAd | NewsStoryParts.NoHeader | NewsStoryParts.CompanyHeader | NewsStoryParts.StoryFooter, _relatedNewsDictionary, CultureInfo.CurrentCulture.Name);
                _newsManager.FetchStory(Shell.Connection.UserId, storyToShow.Id, storyToShow.Provider, storyParams,
                    story =>
                    {
                        storyDetail.NewsManager_NewsStoryReady(story);
                        // The headline is marked read only if the panel is still shown and
                        // expanded and the user has not moved to another story while the fetch was
                        // running.
                        if (!splitContainer.Panel2Collapsed && !collapsibleNewsStoryPanel.Collapsed &&
                            storyDetail.CurrentNewsId == storyToShow.Id)
                        {
                            newsHeadlineGridView.MarkItemAsRead(storyToShow);
                        }
                    },
                    (errorType, message, errorStopsSubscription) =>
                    {
                        // A failed fetch is logged, shown in the info bar and passed on to the
                        // panel so it can show its own error state.
                        Log.WarnFormat("Error retrieving news story: {0}", message);
                        UIMessageUtils.Warning(
                            this, UIMessageUtils.DisplayMethod.InfoBar, Strings.ErrorFetchingStory, null);
                        storyDetail.NewsManager_NewsErrorOccurred(errorType, message);
                    }, storyDetail, _instrumentTranslator);
            }
        }

        private void NewsHeadlineGridView_MoreHistoryNeeded(object sender, EventArgs e)
        {
            FetchMoreHistory();
        }

        private void ContextMenuModule_OnClick(object sender, EventArgs e)
        {
            // Items in a per-instrument submenu take their instrument from the owner item's Tag.
            // Items in the combined section take the list stored in the menu's Tag.
            var menuItem = sender as ToolStripMenuItem;
            if (menuItem != null)
            {
                if (menuItem.OwnerItem != null)
                {
                    var item = menuItem.OwnerItem.Tag as InstrumentData;
                    if (item != null)
                    {
                        UIHelper.LaunchModule(menuItem, item, null, null, 0, ModuleStatistics,
                            ModuleLaunchHelper.LocationOf(this), -1);
                    }
                }
                else if (menuItem.Owner != null)
                {
                    var items = menuItem.Owner.Tag as InstrumentDataList;
                    if (items != null)
                    {
                        UIHelper.LaunchModule(menuItem, items, null, ModuleStatistics, ModuleLaunchHelper.LocationOf(this),
                            -1);
                    }
                }
            }
        }

        private void ContextMenuFont_OnClick(object sender, EventArgs e)
        {
            // The font dialog starts from the stored configuration. On OK the stored configuration
            // and the grid font are both updated.
            using (var selectFont = new SelectFont())
            {
                selectFont.FontSelection.SelectedFont = _moduleProperties.FontConfiguration.ToFont();
                selectFont.FontSelection.UseSpecificFont = _moduleProperties.FontConfiguration.UseSpecificFont;
                if (selectFont.ShowDialog(this) == DialogResult.OK)
                {
                    FontConfiguration fontConfiguration = FontConfiguration.FromFont(selectFont.FontSelection.SelectedFont,
                        selectFont.FontSelection.UseSpecificFont);
                    _moduleProperties.FontConfiguration = fontConfiguration;
                    newsHeadlineGridView.CurrentFont = selectFont.FontSelection.SelectedFont;
                }
            }
        }

        private void ContextNewsState_OnClick(object sender, EventArgs e)
        {
            // Any state other than Read becomes Read. The menu item is enabled only for Read or
            // Unread.
            News2HeadlineGridView.ReadState state = newsHeadlineGridView.SelectedItemReadState;
            newsHeadlineGridView.SelectedItemReadState = state == News2HeadlineGridView.ReadState.Read
                ? News2HeadlineGridView.ReadState.Unread
                : News2HeadlineGridView.ReadState.Read;
        }

        private void ContextMenuChooseColumns_OnClick(object sender, EventArgs e)
        {
            newsHeadlineGridView.ShowColumnAndGroupSelector(ClientStation.Strings.SettingsTabVisibleColumns);
        }

        private void ContextMenuShowHeaderPanel_OnClick(object sender, EventArgs e)
        {
            _moduleProperties.ShowHeaderPanel = !_moduleProperties.ShowHeaderPanel;
            UpdateUIState();
        }

        private void ContextMenuCloseAllStoryWindows_OnClick(object sender, EventArgs e)
        {
            CloseAllStoryWindows();
        }

        private void ContextMenuHighlightHotNews_OnClick(object sender, EventArgs e)
        {
            _moduleProperties.HighlightHotNews = !_moduleProperties.HighlightHotNews;
            newsHeadlineGridView.HighlightHotNews = _moduleProperties.HighlightHotNews;
        }

        /// <summary>
        /// The preference decides the story panel's visibility, but the bottom split panel is shown
        /// only when the container is also tall enough.
        /// </summary>
        private void UpdateUIState()
        {
            var showStoryPanel = _moduleProperties.ShowStoryPanel && AllowStoryPanel;

            headerPanel.Visible = _moduleProperties.ShowHeaderPanel;
            collapsibleNewsStoryPanel.Visible = _moduleProperties.ShowStoryPanel;
            splitContainer.Panel2Collapsed = !showStoryPanel;
            collapsibleNewsStoryPanel.Collapsed = _moduleProperties.StoryPanelCollapsed;

            EnforcePanel1MinSize();
            CollapseSplitter();
        }

        /// <summary>
        /// Sizes the bottom panel: a collapsed panel reserves just its minimum height, and an
        /// expanded one reserves the story page size, capped by the room left. For example, with
        /// height 400, Panel1MinSize 100 and SplitterWidth 4, the room is 296, so a page size of
        /// 350 gives a minimum of 296. The splitter then sits right above the panel, and it is
        /// locked while the panel is collapsed.
        /// </summary>
        private void CollapseSplitter()
        {
            try
            {
                if (collapsibleNewsStoryPanel.Collapsed)
                {
                    splitContainer.Panel2MinSize = collapsibleNewsStoryPanel.MinimumHeight;
                }
                else
                {
                    var potentialHeight = splitContainer.Height - splitContainer.Panel1MinSize - splitContainer.SplitterWidth;
                    if (storyDetail.ActivePageSize > potentialHeight && potentialHeight > 0)
                    {
                        splitContainer.Panel2MinSize = potentialHeight;
                    }
                    else
                    {
                        splitContainer.Panel2MinSize = storyDetail.ActivePageSize;
                    }
                }

                var calculatedSplitterDistance = splitContainer.Height - splitContainer.SplitterWidth - collapsibleNewsStoryPanel.Height;
                if (calculatedSplitterDistance > 0)
                {
                    splitContainer.SplitterDistance = calculatedSplitterDistance;
                }

                splitContainer.IsSplitterFixed = collapsibleNewsStoryPanel.Collapsed;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Moves the splitter down to 100 when the list panel became smaller than that while the
        /// story panel is shown. A container shorter than 100 gets its full height instead, for
        /// example 80.
        /// </summary>
        private void EnforcePanel1MinSize()
        {
            if (_movingSplitter)
            {
                return;
            }

            if (!splitContainer.Panel2Collapsed && splitContainer.SplitterDistance < s_newsListPanelMinSize)
            {
                _movingSplitter = true;
                splitContainer.SplitterDistance = splitContainer.Height < s_newsListPanelMinSize
                    ? splitContainer.Height
                    : s_newsListPanelMinSize;
                _movingSplitter = false;
            }
        }

        /// <summary>
        /// Makes the expanded story panel fill the space below the splitter, restores the page-size
        /// minimum when the container has room for it again, and stores the new distance.
        /// </summary>
        private void MoveSplitter()
        {
            try
            {
                if (!collapsibleNewsStoryPanel.Collapsed)
                {
                    var calculatedHeight = splitContainer.Height - splitContainer.SplitterWidth - splitContainer.SplitterDistance;
                    collapsibleNewsStoryPanel.Height = calculatedHeight;

                    if (splitContainer.Panel2MinSize < storyDetail.ActivePageSize &&
                        splitContainer.Height - splitContainer.Panel2MinSize - splitContainer.SplitterWidth >= storyDetail.ActivePageSize)
                    {
                        splitContainer.Panel2MinSize = storyDetail.ActivePageSize;
                    }

                    _moduleProperties.SplitterDistance = splitContainer.SplitterDistance;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Only a visible story panel follows the splitter. The distance is stored after the list
        /// panel minimum has been enforced.
        /// </summary>
        private void splitContainer_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (!splitContainer.Panel2Collapsed)
            {
                MoveSplitter();
                EnforcePanel1MinSize();
                _moduleProperties.SplitterDistance = splitContainer.SplitterDistance;
            }
        }

        private void headerPanel_SizeChanged(object sender, EventArgs e)
        {
            splitContainer.Invalidate();
        }

        /// <summary>
        /// When the story panel preference is on but its visibility no longer matches whether it
        /// fits, the layout is rebuilt before the splitter is adjusted.
        /// </summary>
        private void ResizeControl(object sender, EventArgs e)
        {
            if (_moduleProperties != null && _moduleProperties.ShowStoryPanel)
            {
                var storyPanelVisible = !splitContainer.Panel2Collapsed;
                if (AllowStoryPanel != storyPanelVisible)
                {
                    UpdateUIState();
                }
            }

            ResizeSplitter();
        }

        /// <summary>
        /// When the module is shorter than the two panel minimums plus the splitter, the bottom
        /// minimum shrinks to the space left, or to 0 if that space is less than Panel1MinSize plus
        /// the splitter width. When the list panel sits at its minimum, the panel is refitted. A
        /// collapsed panel is pinned to the bottom.
        /// </summary>
        private void ResizeSplitter()
        {
            try
            {
                if (!collapsibleNewsStoryPanel.Collapsed)
                {
                    var minHeightForSplitterMove = splitContainer.Panel1MinSize + splitContainer.SplitterWidth + splitContainer.Panel2MinSize;
                    if (Height < minHeightForSplitterMove)
                    {
                        var calculatedHeight = splitContainer.Height - splitContainer.Panel1MinSize - splitContainer.SplitterWidth;
                        if (calculatedHeight < splitContainer.Panel1MinSize + splitContainer.SplitterWidth)
                        {
                            calculatedHeight = 0;
                        }
                        splitContainer.Panel2MinSize = calculatedHeight;
                        Height += 1; // Force Resize Client to not show Zero Height on Panel2 (Bottom panel)                        
                    }
                    else if (splitContainer.Panel1.Height == splitContainer.Panel1MinSize)
                    {
                        MoveSplitter();
                    }
                }
                else
                {
                    var calculatedSplitterDistance = splitContainer.Height - splitContainer.SplitterWidth - collapsibleNewsStoryPanel.Height;
                    if (calculatedSplitterDistance > 0)
                    {
                        splitContainer.SplitterDistance = calculatedSplitterDistance;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void HandleInstrumentContractNotification(InstrumentContract instrumentContract)
        {
            if (instrumentContract == null) { return; }

            //  Support dissolving FX Option Strategy back to base instrument to be selected
            var instrument = Shell.Instruments.DissolveInstrument(instrumentContract.Instrument);
            SelectInstrument(instrument);
        }

        /// <summary>
        /// Replaces only the instruments of the current header query, or of a new query. An
        /// instrument of a disallowed type is swapped for a related allowed one when the shell
        /// finds a valid one, and the original is kept otherwise. If the lookup returns null, the
        /// query ends up with no instruments.
        /// </summary>
        private void SelectInstrument(InstrumentData instrument)
        {
            var originalInstrument = instrument;
            var instruments = new List<InstrumentPersistData>();

            if ((instrument.Type & s_dragDropAllowedInstrumentTypes) == InstrumentTypes.None)
            {
                instrument = Shell.Instruments.GetInstrument(instrument, s_dragDropAllowedInstrumentTypes, InstrumentOptions.None);
            }

            if (instrument != null)
            {
                if (instrument.IsValid && ((instrument.Type & s_dragDropAllowedInstrumentTypes) != InstrumentTypes.None))
                {
                    instruments.Add(instrument.GetPersistData());
                }
                else
                {
                    instruments.Add(originalInstrument.GetPersistData());
                }
            }

            News2Query query = headerPanel.GetQuery() ?? new News2Query();
            query.Instruments = instruments;
            headerPanel.SetQuery(null, query, string.Empty);
        }

        #region Dispose/InitializeComponent

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Dalneza.FrontEnd.ClientStation.Modules.News2));
            this.noResultsTimer = new System.Windows.Forms.Timer(this.components);
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.newsHeadlineGridView = new Dalneza.FrontEnd.ClientStation.Modules.News2Components.News2HeadlineGridView();
            this.collapsibleNewsStoryPanel = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            this.storyDetail = new Dalneza.FrontEnd.ClientStation.Modules.News2Components.News2StoryDetail();
            this.errorRetryTimer = new System.Windows.Forms.Timer(this.components);
            this.disconnectWarningTimer = new System.Windows.Forms.Timer(this.components);
            this.headerPanel = new Dalneza.FrontEnd.ClientStation.Modules.News2Components.News2HeaderControl();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.collapsibleNewsStoryPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // noResultsTimer
            // 
            this.noResultsTimer.Interval = 10000;
            this.noResultsTimer.Tick += new System.EventHandler(this.NoResultTimer_Tick);
            // 
            // splitContainer
            // 
            resources.ApplyResources(this.splitContainer, "splitContainer");
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.newsHeadlineGridView);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.collapsibleNewsStoryPanel);
            this.splitContainer.TabStop = false;
            // 
            // newsHeadlineGridView
            // 
            this.newsHeadlineGridView.CurrentFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            resources.ApplyResources(this.newsHeadlineGridView, "newsHeadlineGridView");
            this.newsHeadlineGridView.Name = "newsHeadlineGridView";
            // 
            // collapsibleNewsStoryPanel
            // 
            this.collapsibleNewsStoryPanel.Controls.Add(this.storyDetail);
            resources.ApplyResources(this.collapsibleNewsStoryPanel, "collapsibleNewsStoryPanel");
            this.collapsibleNewsStoryPanel.Name = "collapsibleNewsStoryPanel";
            this.collapsibleNewsStoryPanel.CollapsedChanged += new System.EventHandler(this.CollapsibleNewsStoryPanel_CollapsedChanged);
            // 
            // storyDetail
            // 
            resources.ApplyResources(this.storyDetail, "storyDetail");
            this.storyDetail.Name = "storyDetail";
            this.storyDetail.TabStop = false;
            // 
            // errorRetryTimer
            // 
            this.errorRetryTimer.Interval = 60000;
            this.errorRetryTimer.Tick += new System.EventHandler(this.ErrorRetryTimer_Tick);
            // 
            // disconnectWarningTimer
            // 
            this.disconnectWarningTimer.Interval = 60000;
            this.disconnectWarningTimer.Tick += new System.EventHandler(this.DisconnectWarningTimer_Tick);
            // 
            // headerPanel
            // 
            this.headerPanel.AllowDrop = true;
            resources.ApplyResources(this.headerPanel, "headerPanel");
            this.headerPanel.Name = "headerPanel";
            this.headerPanel.ToolTipProvider = this.ModuleToolTip;
            this.headerPanel.SizeChanged += new System.EventHandler(this.headerPanel_SizeChanged);
            // 
            // News2
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.headerPanel);
            this.Name = "News2";
            this.Resize += new System.EventHandler(this.ResizeControl);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.collapsibleNewsStoryPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Fires once, 10 seconds after subscribing, unless headlines or an error arrive first.
        /// </summary>
        private System.Windows.Forms.Timer noResultsTimer;
        private System.Windows.Forms.SplitContainer splitContainer;
        private Dalneza.FrontEnd.ClientStation.Modules.News2Components.News2HeadlineGridView newsHeadlineGridView;
        private Dalneza.FrontEnd.ClientStation.Modules.News2Components.News2HeaderControl headerPanel;
        private Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel collapsibleNewsStoryPanel;
        private Dalneza.FrontEnd.ClientStation.Modules.News2Components.News2StoryDetail storyDetail;
        /// <summary>
        /// Retries the subscription 60 seconds after a system error that cleared it.
        /// </summary>
        private System.Windows.Forms.Timer errorRetryTimer;
        /// <summary>
        /// Warns 60 seconds after a recoverable feed disconnect if no headlines have arrived since.
        /// </summary>
        private System.Windows.Forms.Timer disconnectWarningTimer;

        #endregion

        #region Nested classes

        /// <summary>
        /// Persisted and launch-time settings of the module. Each property setter raises
        /// NotifyChange only when the new value differs, while the module turns notifications off
        /// during initialization.
        /// </summary>
        internal class ModuleProperties : ModulePropertiesBase
        {
            private const string ShowHeaderPanelPersistKey = "ShowHeaderPanel";
            private const string ShowStoryPanelPersistKey = "ShowStoryPanel";
            private const string CollapsedDetailsPanelPersistKey = "CollapsedDetailsPanel";
            private const string SplitterDistancePersistKey = "SplitterDistance";
            private const string SavedQueryNamePersistKey = "SavedQueryName";
            private const string SavedQueryPersistKey = "SavedQuery";
            private const string HighlightHotNewsPersistKey = "HighlightHotNews";

            /// <summary>
            /// Launch parameter keys written by CreateNews2Query and read in DoImportParameters
            /// when a related-news module is launched.
            /// </summary>
            internal const string SectorsModuleParam = "News2Sectors";
            internal const string SubjectsModuleParam = "News2Subjects";
            internal const string CountriesModuleParam = "News2Countries";

            private FontConfiguration _fontConfiguration;
            private GridViewState _gridViewState;
            private bool _highlightHotNews;
            private News2Query _savedQuery;
            private string _savedQueryName;
            private bool _showHeaderPanel;
            private bool _showStoryPanel;
            private bool _storyPanelCollapsed;
            private int _splitterDistance;

            public ModuleProperties(ModulePlugIn module) : base(module)
            {
            }

            public FontConfiguration FontConfiguration
            {
                get { return _fontConfiguration; }

                set
                {
                    if (_fontConfiguration != value)
                    {
                        _fontConfiguration = value;
                        NotifyChange();
                    }
                }
            }

            public GridViewState GridViewState
            {
                get { return _gridViewState; }

                set
                {
                    if (_gridViewState != value)
                    {
                        _gridViewState = value;
                        NotifyChange();
                    }
                }
            }

            public bool HighlightHotNews
            {
                get { return _highlightHotNews; }

                set
                {
                    if (_highlightHotNews != value)
                    {
                        _highlightHotNews = value;
                        NotifyChange();
                    }
                }
            }

            public News2Query SavedQuery
            {
                get { return _savedQuery; }

                set
                {
                    if (_savedQuery != value)
                    {
                        _savedQuery = value;
                        NotifyChange();
                    }
                }
            }

            public string SavedQueryName
            {
                get { return _savedQueryName; }

                set
                {
                    if (_savedQueryName != value)
                    {
                        _savedQueryName = value;
                        NotifyChange();
                    }
                }
            }

            public bool ShowHeaderPanel
            {
                get { return _showHeaderPanel; }

                set
                {
                    if (_showHeaderPanel != value)
                    {
                        _showHeaderPanel = value;
                        NotifyChange();
                    }
                }
            }

            public bool ShowStoryPanel
            {
                get { return _showStoryPanel; }

                set
                {
                    if (_showStoryPanel != value)
                    {
                        _showStoryPanel = value;
                        NotifyChange();
                    }
                }
            }

            public bool StoryPanelCollapsed
            {
                get { return _storyPanelCollapsed; }

                set
                {
                    if (_storyPanelCollapsed != value)
                    {
                        _storyPanelCollapsed = value;
                        NotifyChange();
                    }
                }
            }

            public int SplitterDistance
            {
                get { return _splitterDistance; }

                set
                {
                    if (_splitterDistance != value)
                    {
                        _splitterDistance = value;
                        NotifyChange();
                    }
                }
            }

            /// <summary>
            /// Filter text is kept only in memory. It raises no change notification and is not
            /// exported.
            /// </summary>
            internal string FilterText { get; set; }

            /// <summary>
            /// Two property sets are equal only when this one has a saved query and it equals the
            /// other's. A null saved query never compares equal.
            /// </summary>
            protected override bool DoAreEqual(ModulePropertiesBase properties)
            {
                // Only save the advance query, in the workspace.
                var otherProperties = properties as ModuleProperties;
                return
                    otherProperties != null &&
                    _savedQuery != null &&
                    _savedQuery.Equals(otherProperties._savedQuery);
            }

            protected override void DoExportModuleState(IPersistedDataSetter data)
            {
                data.SetValue(HighlightHotNewsPersistKey, HighlightHotNews);
                data.SetValue(SavedQueryNamePersistKey, SavedQueryName);
                data.SetValue(ShowHeaderPanelPersistKey, ShowHeaderPanel);
                data.SetValue(ShowStoryPanelPersistKey, ShowStoryPanel);
                data.SetValue(CollapsedDetailsPanelPersistKey, StoryPanelCollapsed);
                data.SetValue(SplitterDistancePersistKey, SplitterDistance);

                // Font and query are saved only when present. The grid state is saved under a
                // guard so a failure there is logged and the rest is still written.
                if (FontConfiguration != null)
                {
                    FontConfiguration.Save(data);
                }

                if (SavedQuery != null)
                {
                    SavedQuery.SaveQuery(data, SavedQueryPersistKey);
                }

                try
                {
                    if (GridViewState != null)
                    {
                        GridViewState.Save(data);
                    }
                }
                catch (Exception ex)
                {
                    if (Util.IsCriticalException(ex))
                    {
                        throw;
                    }
                    Log.Error("News: Error persisting grid state to the workspace.", ex);
                }
            }

            protected override void DoImportModuleState(IPersistedDataGetter data)
            {
                // Missing keys fall back to the same defaults as DoResetParameters, except that
                // font and grid state are loaded from the data. A failed grid state load is logged
                // and the fresh default state is kept.
                _highlightHotNews = data.GetValue(HighlightHotNewsPersistKey, true);
                _savedQueryName = data.GetValue(SavedQueryNamePersistKey, "");
                _showHeaderPanel = data.GetValue(ShowHeaderPanelPersistKey, true);
                _showStoryPanel = data.GetValue(ShowStoryPanelPersistKey, false);
                _splitterDistance = data.GetValue(SplitterDistancePersistKey, 0);
                _storyPanelCollapsed = data.GetValue(CollapsedDetailsPanelPersistKey, false);
                _fontConfiguration = new FontConfiguration();
                _fontConfiguration.Load(data);
                _savedQuery = News2Query.LoadQuery(data, SavedQueryPersistKey);

                try
                {
                    _gridViewState = new GridViewState();
                    _gridViewState.Load(data);
                }
                catch (Exception ex)
                {
                    if (Util.IsCriticalException(ex))
                    {
                        throw;
                    }

                    Log.Error("News: Error retrieving the grid state from the workspace, using default settings.", ex);
                }
            }

            /// <summary>
            /// Sector, subject and country parameters overwrite those parts of the saved query.
            /// Instruments of filterable types found in the parameters become a new saved query
            /// holding just those instruments.
            /// </summary>
            protected override void DoImportParameters(ModuleParameters parameters)
            {
                if (!String.IsNullOrEmpty(parameters[SectorsModuleParam]))
                {
                    _savedQuery.Sectors = parameters[SectorsModuleParam];
                }

                if (!String.IsNullOrEmpty(parameters[SubjectsModuleParam]))
                {
                    _savedQuery.Subjects = parameters[SubjectsModuleParam];
                }

                if (!String.IsNullOrEmpty(parameters[CountriesModuleParam]))
                {
                    _savedQuery.Countries = parameters[CountriesModuleParam];
                }

                InstrumentDataList iifl;
                if (UIHelper.GetInstrumentsFromModuleParameters(parameters,
                    News2Utils.ValidFilterInstrumentTypes, InstrumentOptions.None, -1, out iifl))
                {
                    var list = new List<InstrumentPersistData>();
                    foreach (InstrumentData instrument in iifl)
                    {
                        list.Add(instrument.GetPersistData());
                    }

                    _savedQuery = new News2Query();
                    _savedQuery.Instruments = list;
                }
            }

            /// <summary>
            /// Defaults: header shown, story panel hidden and expanded, hot news highlighted, an
            /// empty query and no splitter distance.
            /// </summary>
            protected override void DoResetParameters()
            {
                _fontConfiguration = new FontConfiguration();
                _highlightHotNews = true;
                _savedQuery = new News2Query();
                _savedQueryName = "";
                _showHeaderPanel = true;
                _showStoryPanel = false;
                _splitterDistance = 0;
                _storyPanelCollapsed = false;
                FilterText = null;
            }
        }

        /// <summary>
        /// Lets F3 jump to the search field from anywhere inside the module, whichever child
        /// control has focus.
        /// </summary>
        private class NewsModuleKeyMessageFilter : IMessageFilter
        {
            private readonly News2 _module;
            private const int KeyDown = 0x100;

            public NewsModuleKeyMessageFilter(News2 module)
            {
                _module = module;
            }

            /// <summary>
            /// Returning true consumes the key so the focused control never sees it. Every other
            /// message passes through.
            /// </summary>
            bool IMessageFilter.PreFilterMessage(ref Message m)
            {
                if (m.Msg == KeyDown && _module.ContainsFocus)
                {
                    var wParam = m.WParam;
                    // The key code is taken from the low 16 bits of WParam.
                    var keyCode = (Keys)(wParam.ToInt64() & 0xFFFF);
                    if (keyCode == Keys.F3)
                    {
                        _module.ReturnFocusInSearchField();
                        return true;
                    }
                }

                return false;
            }
        }

        #endregion
    }
}
