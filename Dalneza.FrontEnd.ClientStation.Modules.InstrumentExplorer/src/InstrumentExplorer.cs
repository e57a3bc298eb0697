using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Instruments;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Instrument browser panel with three tabs (instrument tree, search list, favourites); all
    /// three share one set of asset-class filters, _treeFilters, and trade-idea icons are kept in
    /// step across them.
    /// </summary>
    public class InstrumentExplorer : ModulePlugIn
    {
        /// <summary>
        /// Depth to which the instrument tree is opened. The numeric order matters:
        /// BuildInstrumentTree compares levels with &gt; to keep the deeper of the user's stored
        /// level and the level the filter text asks for, so CollapsedAll &lt;
        /// ExpandedToExchangeSectors &lt; ExpandedAll must stay in this order.
        /// </summary>
        private enum ExpandLevel
        {
            /// <summary>
            /// Means no level has been chosen by the user; at -1 it is lower than every real level,
            /// so it never wins the comparison in BuildInstrumentTree and the level from
            /// GetExpandLevel is used instead.
            /// </summary>
            Undefined = -1,
            CollapsedAll = 0,
            ExpandedToExchangeSectors = 1,
            ExpandedAll = 2
        };

        /// <summary>
        /// Instrument store that builds the tree, search and favourites elements and edits
        /// favourites. It is set from Shell.Instruments in InitializeInstrumentHandler;
        /// BuildInstrumentTree and UpdateFavorites return without doing anything while it is still
        /// null.
        /// </summary>
        private IInstrumentHandler _handler;
        /// <summary>
        /// Sends SetInstrument notifications to linked modules after NotificationDelayInterval.
        /// Dispose disposes it and sets it to null, which is why ModuleOnNotify and
        /// InstrumentSelected check it for null first; ReloadInstrumentTree toggles its IsEnabled
        /// around a rebuild.
        /// </summary>
        private Dalneza.FrontEnd.ClientStation.Helpers.IModuleLinkingNotificationHelper<Dalneza.Mits2.Communication.Clients.InstrumentContract> _instrumentNotifier;
        /// <summary>
        /// Expand level last picked by the user through the toolbar or the structure menu, stored
        /// by SetExpandLevel only for calls without restoreState. SetViewStateInstrument resets it
        /// to Undefined so a new grouping does not inherit a level chosen for the old one.
        /// </summary>
        private ExpandLevel _lastExpandLevel = ExpandLevel.Undefined;
        /// <summary>
        /// Grouping of the instrument tree: Mixed, ByExchange or BySector. It is passed to every
        /// instrument tree build and to the favourites folder inside that tree, drives which
        /// grouping and collapse buttons are checked or visible, and is persisted as an int under
        /// the ViewState key.
        /// </summary>
        private ViewStates _viewStateInstrument = ViewStates.Mixed;
        /// <summary>
        /// Top-level elements of the instrument tree from the last BuildInstrumentTree, with the
        /// favourites folder appended as the last entry. InstrumentListChanged handlers are
        /// attached to every group found below these elements, and icon passes walk them to find
        /// instruments with trade ideas.
        /// </summary>
        private List<DynamicStoreTreeElement> _treeElements = new List<DynamicStoreTreeElement>();
        /// <summary>
        /// Backing rows of the virtual search list, replaced as a whole by BuildSearchList. Each
        /// row's Tag holds its DynamicStoreInstrumentTreeElement; RetrieveVirtualItem, selection,
        /// copy, drag and icon code all read rows from here, and it starts empty so the list has no
        /// rows before the first build.
        /// </summary>
        private ListViewItem[] _searchListViewItems = new ListViewItem[0];
        /// <summary>
        /// Gate for shell notifications: false while ModuleInitialize fills the controls, set to
        /// true at its end and never cleared again in this class; OnModuleStateChanged, tab changes
        /// and DeleteSelected check it.
        /// </summary>
        private bool _instrumentTreeLoaded;
        /// <summary>
        /// When true, the next VisibleChanged rebuilds both favourites views and clears the flag
        /// again.
        /// </summary>
        private bool _favoritesUpdated;
        /// <summary>
        /// Shallow copy of the element last selected by the user, or of the node SetExpandLevel
        /// ended on. Because a rebuild creates new element objects, it is matched against the new
        /// tree with IsSimilar rather than by reference.
        /// </summary>
        private DynamicStoreTreeElement _persistedElement;
        /// <summary>
        /// True while a drag started from one of this module's lists is running, and also set once
        /// any instrument drag passes over the tab strip. While true,
        /// tabControlInstrument_DragEnter does not force the favourites tab; DragSelected clears it
        /// after DoDragDrop returns.
        /// </summary>
        private bool _dragDropStartedFromTree;
        /// <summary>
        /// Set by treeViewFavorites_DragEnter when the dragged data holds persist objects; DragOver
        /// offers a drop effect only while it is true, and the tab strip only switches pages under
        /// the cursor while it or the drag flag is set.
        /// </summary>
        private bool _dragDropInstrumentPresent;
        /// <summary>
        /// Favourites node currently painted as the drop target, or null; HighLightDropNode resets
        /// its colours before painting another node.
        /// </summary>
        private DynamicTreeNode _highLightedNode;
        /// <summary>
        /// Root favourites node whose text is the localized default folder name, found on
        /// DragEnter. DragOver highlights it when the cursor is over empty space, since a drop
        /// there goes into the default folder.
        /// </summary>
        private DynamicTreeNode _defaultDropNode;
        /// <summary>
        /// Font sizes indexed by Shell.Settings.TextSize; the first three sizes share 8.25pt. A
        /// TextSize above 5 would fall outside the array.
        /// </summary>
        private readonly float[] _fontTextSize = { 8.25f, 8.25f, 8.25f, 10f, 12f, 14f };
        /// <summary>
        /// Asset class switches shared by the instrument tree, the search list, both toolbars and
        /// the filter menu, so a toggle on any of them changes all tabs. Each switch is persisted
        /// under its own key, and its DisplayMode follows the shell's instrument display mode.
        /// </summary>
        private readonly InstrumentFilterSettings _treeFilters = new InstrumentFilterSettings();
        /// <summary>
        /// Only its DisplayMode is set in this class, always to the same value as
        /// _treeFilters.DisplayMode.
        /// </summary>
        private readonly InstrumentFilterSettings _favoritesFilters = new InstrumentFilterSettings();

        //TradeMaker support
        [Flags]
        enum InstrumentList
        {
            /// <summary>
            /// Bit values so that callers can name several lists at once; UpdateListsIcons tests
            /// each bit separately, and All sets all three.
            /// </summary>
            Instruments = 1,
            Favourites = 2,
            Search = 4,
            All = Instruments | Favourites | Search
        }

        /// <summary>
        /// Delay in milliseconds passed to the module-linking notifier.
        /// </summary>
        const int NotificationDelayInterval = 400;

        /// <summary>
        /// Source of trade ideas; created once in CreateTradeMakerSupport and only when the
        /// TradeMaker feature is enabled, otherwise null, so every TradeMaker path and Dispose
        /// check it before use.
        /// </summary>
        private ITradeMakerSupport _tradeMakerSupport;
        /// <summary>
        /// Full idea list from the last update that was acted on; the next update is compared with
        /// it and ignored when CompareTradeIdeaList finds the same objects.
        /// </summary>
        private TradeIdeaList _tradeIdeaListComplete;
        /// <summary>
        /// Ideas from the complete list whose instruments pass
        /// TradeMakerHelper.IsInstrumentOkForTm. It is cleared and refilled on every accepted
        /// update and is the only idea source for the icon dictionary and UpdateTradeMakerInfos.
        /// </summary>
        private readonly TradeIdeaList _tradeIdeaListFiltered;
        /// <summary>
        /// Instruments match when their Uic is equal and their type flags overlap in at least one
        /// bit.
        /// </summary>
        private readonly InstrumentMatchPredicate<InstrumentData> _instrumentSymbolCondition = new InstrumentMatchPredicate<InstrumentData>((instrument1, instrument2) => instrument1 != null && instrument2 != null && instrument1.Uic == instrument2.Uic && (instrument1.Type & instrument2.Type) != InstrumentTypes.None);
        /// <summary>
        /// True while Shell_TimerFlash is attached to Shell.TimerFlash; it keeps StartFlashTimer
        /// from attaching the handler a second time, and Shell_TimerFlash and StopFlashTimer clear
        /// it when they detach.
        /// </summary>
        private bool _timerFlashSubscribed;
        /// <summary>
        /// Number of TimerFlash events handled since the last StartFlashTimer; Shell_TimerFlash
        /// ends the animation once the count has passed 100.
        /// </summary>
        private int _tradeRecommendationIconTicker;
        /// <summary>
        /// Icon phase last applied by Shell_TimerFlash: true means alert icons are showing. Icons
        /// are redrawn only when the wanted phase differs from this value.
        /// </summary>
        private bool _flashing;
        /// <summary>
        /// TradeMaker state per instrument, keyed by symbol: icon indexes, alert flag, update
        /// state, idea list and the elements showing that instrument. The dictionary object itself
        /// is also the lock shared by UpdateInstrumentElementInfoDictionary and UpdateListsIcons;
        /// entries are added during updates and only removed by the Clear in Dispose.
        /// </summary>
        private readonly Dictionary<string, InstrumentElementInfo> _instrumentElementInfoDict = new Dictionary<string, InstrumentElementInfo>();

        //strings for saving from LayoutManager
        private const string Filter = "Filter";
        /// <summary>
        /// Keys under which ModulePersistState writes and ModuleInitializeState reads the layout
        /// values; renaming one makes saved layouts lose that value, which then falls back to the
        /// default in ModuleInitializeState.
        /// </summary>
        private const string Search = "Search";
        private const string ShowForex = "showForex";
        private const string ShowForexOptions = "showForexOptions";
        private const string ShowCfd = "showCFD";
        private const string ShowStock = "showStock";
        private const string ShowStockOptions = "showStockOptions";
        private const string ShowFund = "showFund";
        private const string ShowFuture = "showFuture";
        private const string ShowBonds = "showBonds";
        private const string ShowContractOptions = "showContractOptions";
        private const string ShowIndices = "showIndices";
        private const string ViewState = "ViewState";
        private const string TabSelection = "TabSelection";
        /// <summary>
        /// Tab positions matching the order in which InitializeComponent adds the pages
        /// (instrument, search, favourites); every switch on tabControlInstrument.SelectedIndex and
        /// the persisted TabSelection value depend on this order.
        /// </summary>
        private const int InstrumentTabIndex = 0;
        private const int SearchTabIndex = 1;
        private const int FavoritesTabIndex = 2;

            
        /// <summary>
        /// Environment.TickCount of the last change that needs a tree rebuild; 0 means no rebuild
        /// is pending. timer_Tick rebuilds once more than 500 ms have passed.
        /// </summary>
        private int _lastTickCountInstrumentTreeInvalidated;
        /// <summary>
        /// Same scheme as the tree timestamp, for the search list: set by search text changes,
        /// cleared by timer_Tick when it rebuilds or by Enter in the search box.
        /// </summary>
        private int _lastTickCountSearchListInvalidated;

        #region Designer fields
        /// <summary>
        /// Container created in InitializeComponent that owns the timer and the colour provider;
        /// Dispose disposes it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private TabControl tabControlInstrument;
        private TabPage tabInstrument;
        private TabPage tabFavorites;
        private TabPage tabSearch;
        private ListView lviSearch;
        private InstrumentTreeViewMulti treeViewFavorites;
        private ColumnHeader columnHeaderSearch;
        /// <summary>
        /// Drives the delayed rebuilds in timer_Tick. InitializeComponent sets no Interval, so the
        /// Windows Forms default applies; it is started in ModuleInitialize and on resume and
        /// stopped on suspend and in Dispose.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        private Dalneza.FrontEnd.ClientStation.Controls.SearchBox.SearchTextBox txtFilterSearch;
        private ColorProvider colorProvider1;
        private ToolStrip toolStripInstruments;
        private ToolStrip toolStripSearch;
        private ToolStripButton tsbGroupByMixedMode;
        private ToolStripButton tsbGroupByExchanges;
        private ToolStripButton tsbGroupBySectors;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tsbCollapseToExchanges;
        private ToolStripButton tsbCollapseToSectors;
        private ToolStripButton tsbExpand;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton tsbShowForex;
        private ToolStripButton tsbShowCFDs;
        private ToolStripButton tsbShowStocks;
        private ToolStripButton tsbShowStockIndices;
        private ToolStripButton tsbShowFutures;
        private ToolStripButton tsbShowFunds;
        private ToolStripButton tsbShowBonds;
        private ToolStripButton tsbShowForex_Search;
        private ToolStripButton tsbShowCFDs_Search;
        private ToolStripButton tsbShowStocks_Search;
        private ToolStripButton tsbShowStockIndices_Search;
        private ToolStripButton tsbShowFutures_Search;
        private ToolStripButton tsbShowFunds_Search;
        private ToolStripButton tsbShowBonds_Search;
        private Panel pnlSearch;
        private ToolStripButton tsbCollapseToContractTypes;
        private Panel pnlList;
        /// <summary>
        /// Main instrument tree; its font is the one resized on text size changes and measured for
        /// the row height of both trees.
        /// </summary>
        private InstrumentTreeViewMulti treeViewInstrument;
        private InfoFilter infoFilter1;
        private Dalneza.FrontEnd.ClientStation.Controls.SearchBox.SearchTextBox txtFilterInstrument;
        private ToolStripButton tsbShowContractOptions;
        private ToolStripButton tsbShowContractOptions_Search;
        private ToolStripButton tsbShowStockOptions;
        private ToolStripButton tsbShowStockOptions_Search;
        private ToolStripButton tsbShowForexOptions;
        private ToolStripButton tsbShowForexOptions_Search;
        #endregion

        /// <summary>
        /// Creates the controls and sets up the shared icon list, virtual search list and toolbar
        /// icons; no instrument data is loaded here, that waits for ModuleInitialize.
        /// </summary>
        public InstrumentExplorer()
        {
            // The notifier's callback does nothing; it is used only to send delayed notifications
            // out to linked modules.
            _instrumentNotifier = new DelayedModuleLinkingNotificationHelper<InstrumentContract>(instrumentContract => { }, this, NotificationDelayInterval);
            // Assigned here because the field is readonly; afterwards only its contents change,
            // through Clear and Add in the trade idea handler.
            _tradeIdeaListFiltered = new TradeIdeaList();

            InitializeComponent();
            // Starts on the instrument tab; ModuleInitializeState may then switch to the tab saved
            // in the layout.
            tabControlInstrument.SelectedTab = tabInstrument;

            // All three lists use the same icon list, so an image index computed for an element is
            // valid in any of them.
            treeViewInstrument.ImageList = ClientStation.Resources.Icons;
            treeViewFavorites.ImageList = ClientStation.Resources.Icons;
            lviSearch.SmallImageList = ClientStation.Resources.Icons;

            // The list runs in virtual mode, so every row comes from _searchListViewItems through
            // RetrieveVirtualItem; VirtualListSize must never exceed that array's length.
            lviSearch.RetrieveVirtualItem += lviSearch_RetrieveVirtualItem;
            // The handler is attached before VirtualMode is switched on, so the list always has a
            // source for rows once it starts asking for them.
            lviSearch.VirtualMode = true;

            // Only icons and tooltips are set here; which buttons are visible and checked is
            // decided later by UpdateToolbar, which needs _handler.
            SetupToolbar();
            // Set after InitializeComponent so the module scales with the font from a 6 by 13 base
            // unit.
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
        }

        /// <summary>
        /// Yields at most one SetInstrument event, built from the selection on the active tab;
        /// nothing is yielded when no instrument is selected.
        /// </summary>
        public override IEnumerable<NotifyEventArgs> ModuleLinkingCurrentState
        {
            // Reads the selection of whichever tab is visible, so the state offered to linked
            // modules follows the active tab; a tree node that is not an instrument yields
            // nothing.
            get
            {
                InstrumentContract contract = null;
                if (tabControlInstrument.SelectedTab == tabInstrument)
                {
                    contract = GetSelectedInstrumentContract(treeViewInstrument.DynamicSelectedNode);
                }
                else if (tabControlInstrument.SelectedTab == tabFavorites)
                {
                    contract = GetSelectedInstrumentContract(treeViewFavorites.DynamicSelectedNode);
                }
                else if (tabControlInstrument.SelectedTab == tabSearch)
                {
                    // Only the first of several selected search rows is reported.
                    InstrumentData instrument = GetSelectedSearchInstruments().FirstOrDefault();
                    if (instrument != null)
                    {
                        contract = new InstrumentContract(instrument, null);
                    }
                }
                if (contract != null)
                {
                    yield return new NotifyEventArgs(ClientStationEvent.SetInstrument, contract);
                }
            }
        }

        /// <summary>
        /// Version of the module linking protocol this module takes part in.
        /// </summary>
        public override int SupportedModuleLinkingVersion
        {
            get { return 1; }
        }

        /// <summary>
        /// Always true, so the shell is asked to hide its full-screen caption button for this
        /// module.
        /// </summary>
        public override bool SuppressFullScreenCaptionButton
        {
            get { return true; }
        }

        #region Clean up
        /// <summary>
        /// Detaches everything this module hooked into objects that outlive it (group listeners,
        /// the flash event, TradeMaker subscriptions, the notifier) before the base class disposes
        /// the controls. The IsDisposed check makes a repeated call skip this block and go straight
        /// to the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!IsDisposed)
                {
                    // The timer is stopped first so no delayed rebuild runs while the rest is torn
                    // down.
                    timer.Enabled = false;
                    // The search list drops its reference to the shared icon list before the
                    // controls are disposed.
                    lviSearch.SmallImageList = null;
                    TeardownToolbar();
                    // Removes the InstrumentListChanged handlers added by BuildInstrumentTree;
                    // while attached, each group holds a reference to this module through its
                    // event.
                    UpdateInstrumentGroupListeners(_treeElements, false);

                    if (Shell != null)
                    {
                        // Shell_TimerFlash may still be attached if an animation was running;
                        // removing it keeps the shell from calling into a disposed module.
                        Shell.TimerFlash -= Shell_TimerFlash;
                    }

                    if (_tradeMakerSupport != null)
                    {
                        // Drops this module's subscriptions on the TradeMaker support object and
                        // forgets it, so later TradeMaker paths see null.
                        _tradeMakerSupport.UnsubscribeAll(this);
                        _tradeMakerSupport = null;
                    }
                    _instrumentElementInfoDict?.Clear();

                    if (_instrumentNotifier != null)
                    {
                        // Disposed and set to null; ModuleOnNotify and InstrumentSelected check
                        // for null, so notifications after this point are ignored.
                        _instrumentNotifier.Dispose();
                        _instrumentNotifier = null;
                    }

                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Public Methods
        [Conditional("DEBUG")]
        private static void DebugPrint(string text)
        {
        }

        #endregion Public Methods

        #region Set up and Tear down

        #region Set up

        /// <summary>
        /// Restores the layout values written by ModulePersistState. Every read supplies a default
        /// for a missing key, so a new layout shows all asset classes in Mixed view on the
        /// instrument tab with empty filter boxes.
        /// </summary>
        public override void ModuleInitializeState(IPersistedDataGetter data)
        {
            // Setting the two Text properties raises TextChanged and stamps the rebuild tick
            // counts; ModuleInitialize resets both to 0 after its own builds, so these stamps do
            // not cause a second rebuild.
            txtFilterInstrument.Text = data.GetValue(Filter);
            txtFilterSearch.Text = data.GetValue(Search);
            // Each switch defaults to true, so a missing key shows that asset class.
            _treeFilters.ShowForex = data.GetValue(ShowForex, true);
            // Option filters fall back to their parent class's stored value, so a layout saved
            // before the option key existed keeps forex and stock options in step with forex and
            // stocks.
            _treeFilters.ShowForexOptions = data.GetValue(ShowForexOptions, _treeFilters.ShowForex);
            _treeFilters.ShowCfds = data.GetValue(ShowCfd, true);
            _treeFilters.ShowStocks = data.GetValue(ShowStock, true);
            _treeFilters.ShowStockOptions = data.GetValue(ShowStockOptions, _treeFilters.ShowStocks);
            _treeFilters.ShowMutualFunds = data.GetValue(ShowFund, true);
            _treeFilters.ShowFutures = data.GetValue(ShowFuture, true);
            _treeFilters.ShowBonds = data.GetValue(ShowBonds, true);
            _treeFilters.ShowContractOptions = data.GetValue(ShowContractOptions, true);
            _treeFilters.ShowIndices = data.GetValue(ShowIndices, true);
            // Stored as an int by ModulePersistState and cast back to the enum here.
            _viewStateInstrument = (ViewStates)data.GetValue(ViewState, (int)ViewStates.Mixed);
            // The stored tab index is applied as saved; a value outside 0..2 would make the
            // TabControl setter throw.
            tabControlInstrument.SelectedIndex = data.GetValue(TabSelection, InstrumentTabIndex);
        }

        /// <summary>
        /// Performs the first full build from the state restored by ModuleInitializeState. The
        /// handler must come first because the toolbar, tree, search list and favourites all read
        /// it; TradeMaker support is created before the builds; notifications and the rebuild timer
        /// are switched on only at the end.
        /// </summary>
        protected override void ModuleInitialize()
        {
            InitializeInstrumentHandler();

            // Both filter objects take the shell's current display mode; the
            // InstrumentDisplayModeChanged event keeps them in step later.
            _favoritesFilters.DisplayMode = Shell.InstrumentDisplayMode;
            _treeFilters.DisplayMode = Shell.InstrumentDisplayMode;
            // Instrument group branches are always part of the instrument tree.
            _treeFilters.ShowInstrumentGroups = true;

            // Painting the panel before the slow tree build lets the user see the module at once.
            Refresh(); // Refresh before doing the tree as can take a while.

            // Created before the lists are built, so its idea callback can fill the icon
            // dictionary that the builds read.
            CreateTradeMakerSupport();

            //build subsidary lists
            UpdateToolbar();
            // The tree is built after UpdateToolbar and before the filters below are overwritten;
            // the toolbar's check marks are therefore set from the persisted filters, not from the
            // forced ones.
            BuildInstrumentTree();
            // The search list is filled at once, even when the search tab is not showing.
            BuildSearchList();
            // The favourites tab is built in config mode: unfiltered, grouped by exchange, with
            // the root node always present.
            UpdateFavorites(treeViewFavorites, true);

            // When only one asset group is legal, the restored filters are replaced by the legal
            // trade types, so a hidden filter cannot stay switched off with no button to turn it
            // back on.
            if (VisibleInstrumentGoups() == 1)
            {
                // map TMTechnicalBase instrument types to Stationlib instrument types.
                _treeFilters.ShowForex = (_handler.InstrumentListLegalTradeTypes & (InstrumentTypes.AllForex | InstrumentTypes.ForexAnyOption)) != 0;
                // The tree and search list built above still used the restored filters; these
                // forced values first show after the next rebuild, for example after a filter text
                // change, a filter toggle or a display mode change.
                _treeFilters.ShowForexOptions = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.ForexAnyOption) != 0;
                _treeFilters.ShowCfds = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.AllCfds) != 0;
                _treeFilters.ShowStocks = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.Stocks) != 0;
                _treeFilters.ShowStockOptions = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.StockOption) != 0;
                _treeFilters.ShowMutualFunds = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.MutualFund) != 0;
                _treeFilters.ShowFutures = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.Futures) != 0;
                _treeFilters.ShowBonds = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.Bonds) != 0;
                _treeFilters.ShowContractOptions = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.AllOptions) != 0; 
                _treeFilters.ShowIndices = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.AllShareIndices) != 0;

            }

            // Row height is set once the tree font is final; ModuleOnTextSizeChanged repeats this
            // when the font changes.
            UpdateItemHeight();

            // From here on OnModuleStateChanged and tab changes start notifying the shell; before
            // this they are ignored during setup.
            _instrumentTreeLoaded = true;

            // make sure instrumentTree and searchList will be updated when module is resumed
            _lastTickCountInstrumentTreeInvalidated = 0;
            _lastTickCountSearchListInvalidated = 0;
            // Delayed rebuilds can run only from this point on; before it, stamped changes just
            // wait.
            timer.Enabled = true;

            // set focus to active tab when init or changing layout
            SelectNextControl(tabControlInstrument, true, true, true, true);
        }

        /// <summary>
        /// Returns the instrument tab's filter box whichever tab was restored.
        /// </summary>
        protected override Control GetControlToFocusOnCreation()
        {
            return txtFilterInstrument;
        }

        /// <summary>
        /// Only the instrument tree gets the new font size, but UpdateItemHeight applies the row
        /// height measured from it to both trees, so the favourites tree follows in row height
        /// only.
        /// </summary>
        protected override void ModuleOnTextSizeChanged(object sender, TextSizeChangedEventArgs e)
        {
            int currentSize = Shell.Settings.TextSize;

            //change tree view font
            Font treeViewFont = (Font)treeViewInstrument.Font.Clone();
            // The clone only supplies the font family; the size comes from the table, so TextSize
            // 3 gives 10pt and TextSize 5 gives 14pt.
            var treeViewFontNew = new Font(treeViewFont.FontFamily, _fontTextSize[currentSize]);
            treeViewInstrument.Font = treeViewFontNew;
            // The base handler runs before the height is measured; the measurement below reads the
            // tree font already set above.
            base.ModuleOnTextSizeChanged(sender, e);

            UpdateItemHeight();
        }

        // Item height will depend on the font
        private void UpdateItemHeight()
        {
            // Measures with the instrument tree's own Graphics so the height matches the font the
            // tree draws with; the using block disposes the Graphics afterwards.
            using (Graphics currentGraphics = treeViewInstrument.CreateGraphics())
            {
                // Text with a tall capital and a descender, so the measured height covers the full
                // line.
                string stringTest = "Mg";
                SizeF itemHeightSize = currentGraphics.MeasureString(stringTest, treeViewInstrument.Font);
                // Row height is the "Mg" text height, at least 16 px for the icons, plus 1; for
                // example a 14 px font gives 17, and a 19 px font gives 20.
                int newItemHeight = Math.Max((int)itemHeightSize.Height, 16) + 1;
                // The favourites tree gets the same height even though only the instrument tree's
                // font is measured.
                treeViewInstrument.ItemHeight = newItemHeight;
                treeViewFavorites.ItemHeight = newItemHeight;
            }
        }

        /// <summary>
        /// Counts how many asset groups are legal to trade; a count of 1 or less hides the filter
        /// toolbars and the filter menu. One type can count more than once: stocks, for example,
        /// add to two of these checks.
        /// </summary>
        private int VisibleInstrumentGoups()
        {
            int visibleInstrumentGroupCount = 0;
            // Each check below adds one when any bit of its type set is legal for the account, so
            // the result is a count of checks passed, not of distinct instrument types.
            if ((_handler.InstrumentListLegalTradeTypes & InstrumentTypes.AllForex) != 0)
            {
                visibleInstrumentGroupCount++;
            }
            // Forex options count as their own group, so an account legal for spot forex and forex
            // options reaches 2 and keeps the filter toolbars.
            if ((_handler.InstrumentListLegalTradeTypes & InstrumentTypes.ForexAnyOption) != 0)
            {
                visibleInstrumentGroupCount++;
            }
            if ((_handler.InstrumentListLegalTradeTypes & InstrumentTypes.AllCfds) != 0)
            {
                visibleInstrumentGroupCount++;
            }
            if ((_handler.InstrumentListLegalTradeTypes & InstrumentTypes.Stocks) != 0)
            {
                visibleInstrumentGroupCount++;
            }
            // This check matches on Stocks or Bond, so an account with only stocks gives a count
            // of 2.
            if ((_handler.InstrumentListLegalTradeTypes & (InstrumentTypes.Stocks | InstrumentTypes.Bond)) != 0)
            {
                visibleInstrumentGroupCount++;
            }
            if ((_handler.InstrumentListLegalTradeTypes & InstrumentTypes.StockOption) != 0)
            {
                visibleInstrumentGroupCount++;
            }
            if ((_handler.InstrumentListLegalTradeTypes & InstrumentTypes.Futures) != 0)
            {
                visibleInstrumentGroupCount++;
            }
            if ((_handler.InstrumentListLegalTradeTypes & InstrumentTypes.MutualFund) != 0)
            {
                visibleInstrumentGroupCount++;
            }
            if ((_handler.InstrumentListLegalTradeTypes & InstrumentTypes.Bonds) != 0)
            {
                visibleInstrumentGroupCount++;
            }
            if ((_handler.InstrumentListLegalTradeTypes & InstrumentTypes.AllOptions) != 0)
            {
                visibleInstrumentGroupCount++;
            }

            return visibleInstrumentGroupCount;
        }

        #endregion Set up

        #region Toolbar

        /// <summary>
        /// Gives every toolbar button its icon from the shared icon list and gives the grouping and
        /// collapse buttons localized tooltips; the asset class buttons get icons only. The
        /// instrument and search strips use the same category icon for each class, so a filter
        /// looks alike on both tabs.
        /// </summary>
        private void SetupToolbar()
        {
            // Paired with TearDownToolStrip in TeardownToolbar, which Dispose calls.
            UIHelper.InitializeToolStrip(toolStripInstruments);
            UIHelper.InitializeToolStrip(toolStripSearch);

            // Grouping buttons: one per ViewStates value; their click handlers call
            // SetViewStateInstrument.
            tsbGroupByMixedMode.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.OTHER_ICON_GROUP_BY_MIXED_MODE);
            tsbGroupByMixedMode.ToolTipText = ClientStation.Strings.InstrumentTreeOrganizeBySmartMode;
            tsbGroupByExchanges.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.OTHER_ICON_GROUP_BY_EXCHANGE);
            tsbGroupByExchanges.ToolTipText = ClientStation.Strings.InstrumentTreeOrganizeByExchange;
            tsbGroupBySectors.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.OTHER_ICON_GROUP_BY_SECTOR);
            tsbGroupBySectors.ToolTipText = ClientStation.Strings.InstrumentTreeOrganizeBySector;
            tsbCollapseToExchanges.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.OTHER_ICON_COLLAPSE_TO_EXCHANGE);
            tsbCollapseToExchanges.ToolTipText = ClientStation.Strings.InstrumentTreeCollapseExchange;
            tsbCollapseToSectors.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.OTHER_ICON_COLLAPSE_TO_SECTOR);
            tsbCollapseToSectors.ToolTipText = ClientStation.Strings.InstrumentTreeCollapseSector;
            tsbCollapseToContractTypes.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.OtherIconCollapseToCategory);
            tsbCollapseToContractTypes.ToolTipText = ClientStation.Strings.InstrumentTreeCollapseContractType;
            tsbExpand.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.OTHER_ICON_EXPAND_FULL);
            tsbExpand.ToolTipText = ClientStation.Strings.InstrumentTreeExpandFull;

            // Asset class buttons on the instrument tab; the mapping from category to icon comes
            // from UIHelper.GetCategoryIconId.
            tsbShowForex.ImageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.Forex));
            tsbShowForexOptions.ImageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.ForexOptions));
            tsbShowCFDs.ImageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.Cfd));
            tsbShowStocks.ImageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.Shares));
            tsbShowStockOptions.ImageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.StockOptions));
            tsbShowStockIndices.ImageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.ShareIndices));
            tsbShowFutures.ImageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.Futures));
            tsbShowFunds.ImageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.Funds));
            tsbShowBonds.ImageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.Bonds));
            tsbShowContractOptions.ImageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.ContractOptions));

            // The search strip repeats the same icons; its buttons share the click handlers of the
            // instrument strip, as wired in InitializeComponent.
            tsbShowForex_Search.ImageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.Forex));
            tsbShowForexOptions_Search.ImageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.ForexOptions));
            tsbShowCFDs_Search.ImageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.Cfd));
            tsbShowStocks_Search.ImageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.Shares));
            tsbShowStockOptions_Search.ImageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.StockOptions));
            tsbShowStockIndices_Search.ImageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.ShareIndices));
            tsbShowFutures_Search.ImageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.Futures));
            tsbShowFunds_Search.ImageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.Funds));
            tsbShowBonds_Search.ImageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.Bonds));
            tsbShowContractOptions_Search.ImageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentCategory.ContractOptions));
        }

        /// <summary>
        /// Brings both toolbars in line with the legal trade types, _treeFilters and the current
        /// grouping: visibility from what the account may trade, check marks from the switches, and
        /// grouping buttons from _viewStateInstrument. It must run again after any of these change,
        /// which UpdateAllTabs and SetViewStateInstrument do.
        /// </summary>
        private void UpdateToolbar()
        {
            // With one asset group or none, the filter buttons are pointless, so the else branch
            // hides them all along with the whole search strip.
            if (VisibleInstrumentGoups() > 1)
            {
                toolStripSeparator2.Visible = true;
                // The forex button shows when spot forex or forex options are legal, because it is
                // the parent of the forex options switch.
                tsbShowForex.Visible = (_handler.InstrumentListLegalTradeTypes & (InstrumentTypes.AllForex | InstrumentTypes.ForexAnyOption)) != 0;
                tsbShowForexOptions.Visible = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.ForexAnyOption) != 0;
                tsbShowCFDs.Visible = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.AllCfds) != 0;
                tsbShowStocks.Visible = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.Stocks) != 0;
                tsbShowStockOptions.Visible = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.StockOption) != 0;
                // The indices button needs the Bond flag, the client's ShowShareIndices right, and
                // a view other than Mixed; the search variant below leaves out the view check.
                tsbShowStockIndices.Visible = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.Bond) != 0
                                              && (Shell.Connection.ClientVisibleInstruments & InstrumentTypes.Indices) != 0
                                              && _viewStateInstrument != ViewStates.Mixed;
                tsbShowFutures.Visible = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.Futures) != 0;
                tsbShowFunds.Visible = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.MutualFund) != 0;
                tsbShowBonds.Visible = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.Bonds) != 0;
                // The contract options button needs any option type to be legal.
                tsbShowContractOptions.Visible = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.AllOptions) != 0;

                // The search strip is shown here because the else branch may have hidden it on an
                // earlier call.
                toolStripSearch.Visible = true;
                tsbShowForex_Search.Visible = (_handler.InstrumentListLegalTradeTypes & (InstrumentTypes.AllForex | InstrumentTypes.ForexAnyOption)) != 0;
                tsbShowForexOptions_Search.Visible = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.ForexAnyOption) != 0;
                tsbShowCFDs_Search.Visible = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.AllCfds) != 0;
                tsbShowStocks_Search.Visible = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.Stocks) != 0;
                tsbShowStockOptions_Search.Visible = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.StockOption) != 0;
                tsbShowStockIndices_Search.Visible = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.Bond) != 0
                                                     && (Shell.Connection.ClientVisibleInstruments & InstrumentTypes.Indices) != 0;
                tsbShowFutures_Search.Visible = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.Futures) != 0;
                tsbShowFunds_Search.Visible = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.MutualFund) != 0;
                tsbShowBonds_Search.Visible = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.Bonds) != 0;
                tsbShowContractOptions_Search.Visible = (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.AllOptions) != 0;
            }
            else
            {
                // Only the filter part of the instrument strip is hidden; the grouping, collapse
                // and expand buttons stay.
                toolStripSeparator2.Visible = false;
                tsbShowForex.Visible = false;
                tsbShowForexOptions.Visible = false;
                tsbShowCFDs.Visible = false;
                tsbShowStocks.Visible = false;
                tsbShowStockOptions.Visible = false;
                tsbShowStockIndices.Visible = false;
                tsbShowFutures.Visible = false;
                tsbShowFunds.Visible = false;
                tsbShowBonds.Visible = false;
                tsbShowContractOptions.Visible = false;
                // On the search tab the whole strip goes, since it holds only filter buttons.
                toolStripSearch.Visible = false;
            }

            // Check marks are set even on hidden buttons, so they are right if a later call shows
            // them again.
            tsbShowForex.Checked = _treeFilters.ShowForex;
            tsbShowForexOptions.Checked = _treeFilters.ShowForexOptions;
            tsbShowCFDs.Checked = _treeFilters.ShowCfds;
            tsbShowStocks.Checked = _treeFilters.ShowStocks;
            tsbShowStockOptions.Checked = _treeFilters.ShowStockOptions;
            tsbShowStockIndices.Checked = _treeFilters.ShowIndices;
            tsbShowFutures.Checked = _treeFilters.ShowFutures;
            tsbShowFunds.Checked = _treeFilters.ShowMutualFunds;
            tsbShowBonds.Checked = _treeFilters.ShowBonds;
            tsbShowContractOptions.Checked = _treeFilters.ShowContractOptions;

            // Exactly one grouping button is checked, the one matching _viewStateInstrument.
            tsbGroupByMixedMode.Checked = _viewStateInstrument == ViewStates.Mixed;
            tsbGroupByExchanges.Checked = _viewStateInstrument == ViewStates.ByExchange;
            tsbGroupBySectors.Checked = _viewStateInstrument == ViewStates.BySector;
            // Collapse-to-exchanges is also offered in Mixed view, because Mixed groups by
            // exchange as well.
            tsbCollapseToExchanges.Visible = tsbGroupByExchanges.Checked || tsbGroupByMixedMode.Checked;
            // Collapse-to-sectors is offered only in sector grouping, the one view with sector
            // folders to collapse to.
            tsbCollapseToSectors.Visible = tsbGroupBySectors.Checked;
            // The active grouping button is disabled so clicking it cannot rebuild the tree for
            // nothing.
            tsbGroupByMixedMode.Enabled = !tsbGroupByMixedMode.Checked;
            tsbGroupByExchanges.Enabled = !tsbGroupByExchanges.Checked;
            tsbGroupBySectors.Enabled = !tsbGroupBySectors.Checked;

            // The search strip reflects the same _treeFilters, so toggling a class on either tab
            // moves the check marks on both.
            tsbShowForex_Search.Checked = _treeFilters.ShowForex;
            tsbShowForexOptions_Search.Checked = _treeFilters.ShowForexOptions;
            tsbShowCFDs_Search.Checked = _treeFilters.ShowCfds;
            tsbShowStocks_Search.Checked = _treeFilters.ShowStocks;
            tsbShowStockOptions_Search.Checked = _treeFilters.ShowStockOptions;
            tsbShowStockIndices_Search.Checked = _treeFilters.ShowIndices;
            tsbShowFutures_Search.Checked = _treeFilters.ShowFutures;
            tsbShowFunds_Search.Checked = _treeFilters.ShowMutualFunds;
            tsbShowBonds_Search.Checked = _treeFilters.ShowBonds;
            tsbShowContractOptions_Search.Checked = _treeFilters.ShowContractOptions;
        }

        /// <summary>
        /// Undoes the strip setup from SetupToolbar; called from Dispose.
        /// </summary>
        private void TeardownToolbar()
        {
            UIHelper.TearDownToolStrip(toolStripInstruments);
            UIHelper.TearDownToolStrip(toolStripSearch);
        }

        #endregion Toolbar

        #region Persistence

        /// <summary>
        /// Writes back every key ModuleInitializeState reads, including the text in both filter
        /// boxes, so a reopened layout repeats the same searches, switches, grouping and tab.
        /// </summary>
        public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
        {
            // Filter texts are stored as typed, even if the debounce timer has not rebuilt the
            // list for them yet.
            data.SetValue(Filter, txtFilterInstrument.Text);
            data.SetValue(Search, txtFilterSearch.Text);
            data.SetValue(ShowForex, _treeFilters.ShowForex);
            data.SetValue(ShowForexOptions, _treeFilters.ShowForexOptions);
            data.SetValue(ShowCfd, _treeFilters.ShowCfds);
            data.SetValue(ShowStock, _treeFilters.ShowStocks);
            data.SetValue(ShowStockOptions, _treeFilters.ShowStockOptions);
            data.SetValue(ShowFund, _treeFilters.ShowMutualFunds);
            data.SetValue(ShowFuture, _treeFilters.ShowFutures);
            data.SetValue(ShowBonds, _treeFilters.ShowBonds);
            data.SetValue(ShowContractOptions, _treeFilters.ShowContractOptions);
            data.SetValue(ShowIndices, _treeFilters.ShowIndices);
            data.SetValue(ViewState, (int)_viewStateInstrument);
            // The tab index is stored raw and is read back into SelectedIndex as it is.
            data.SetValue(TabSelection, tabControlInstrument.SelectedIndex);
        }

        #endregion Persistence

        #endregion Set up and Tear down

        #region Message Handling

        #region Module Plug-In Overrides

        /// <summary>
        /// Reacts to shell events: TradeMaker setting changes repaint icons and start or stop the
        /// flash, display mode changes and reload requests rebuild lists, group or TradeMaker data
        /// changes refresh favourites, and SetInstrument is handed to the notifier. Other event
        /// types are ignored.
        /// </summary>
        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            switch (e.EventType)
            {
                case ClientStationEvent.SettingsChanged:
                    // Only the two advertising settings matter here; any other setting name is
                    // ignored.
                    if ((e.Data.ToString() == "TradeMakerAdvertisingAnimation" || e.Data.ToString() == "IsTradeMakerAdvertisingEnabled")
                        && _tradeMakerSupport != null)
                    {
                        // Turning advertising on repaints alert icons at once and starts the flash
                        // only for the Flashing animation; turning it off goes through
                        // StopFlashTimer, which detaches the flash handler and repaints with the
                        // now disabled setting, leaving plain icons.
                        if (Shell.Settings.IsTradeMakerAdvertisingEnabled)
                        {
                            UpdateListsIcons(InstrumentList.All, Shell.Settings.IsTradeMakerAdvertisingEnabled, false);
                            if (Shell.Settings.TradeMakerAdvertisingAnimation == TradeMakerAdvertisingAnimation.Flashing)
                            {
                                StartFlashTimer();
                            }
                        }
                        else
                        {
                            StopFlashTimer();
                        }
                    }
                    break;
                case ClientStationEvent.InstrumentDisplayModeChanged:
                    // Both filter objects take the new mode in one chained assignment, keeping
                    // them equal.
                    _treeFilters.DisplayMode = _favoritesFilters.DisplayMode = Shell.InstrumentDisplayMode;
                    // Rebuilds toolbar, instrument tree and search list; the favourites tab is not
                    // rebuilt by this call.
                    UpdateAllTabs();
                    break;
                case ClientStationEvent.ReloadInstrumentTree:
                    // Notifications are switched off during the rebuild so that selection changes
                    // inside it do not reach linked modules.
                    _instrumentNotifier.IsEnabled = false;
                    // Rebuilt without restoring the remembered selection, so SetExpandLevel
                    // selects the filter match or the first root.
                    BuildInstrumentTree(false);
                    BuildSearchList();
                    _instrumentNotifier.IsEnabled = true;
                    break;
                case ClientStationEvent.GroupsDataUpdated:
                case ClientStationEvent.TradeMakerSettingsUpdated:
                    // Both events rebuild the favourites folder in the instrument tree and the
                    // favourites tab; nothing else is rebuilt.
                    UpdateFavorites(false);
                    break;
                case ClientStationEvent.SetInstrument:
                    if (_instrumentNotifier != null)
                    {
                        // Incoming SetInstrument events go only to the notifier; nothing in this
                        // module's own views changes here.
                        _instrumentNotifier.HandleNotification(e.Data as InstrumentContract);
                    }
                    break;
            }
        }

        /// <summary>
        /// The timer restarts on resume, so changes stamped while suspended are rebuilt on the
        /// first tick.
        /// </summary>
        protected override void ModuleResume()
        {
            timer.Enabled = true;
        }

        /// <summary>
        /// Only the timer is stopped; text and group changes still stamp their tick counts and are
        /// rebuilt after resume.
        /// </summary>
        protected override void ModuleSuspend()
        {
            timer.Enabled = false;
        }

        #endregion

        #region Application based events - Context Menu

        /// <summary>
        /// Fills the right-click menu for the active tab. Each tree branch first decides which node
        /// the menu is for, selecting it when it lies outside the multi-selection, then collects
        /// the instruments under the selection for the module launch section.
        /// </summary>
        protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
        {
            // Stays Undefined when no node or no element is found; a single selection with an
            // Undefined type then gets no menu items at all.
            ElementType childType = ElementType.Undefined;

            // Index constants match the tab order set in InitializeComponent.
            switch (tabControlInstrument.SelectedIndex)
            {
                case InstrumentTabIndex:
                    DynamicTreeNode dynamicSelectedNode;
                    // A right-click selects the node under the mouse unless that node is already
                    // in the multi-selection, so a group right-click keeps the whole selection.
                    if (!treeViewInstrument.MousePoint.IsEmpty)
                    {
                        dynamicSelectedNode =
                            treeViewInstrument.GetNodeAt(treeViewInstrument.MousePoint) as DynamicTreeNode;
                        if (!treeViewInstrument.SelectedNodes.Contains(dynamicSelectedNode))
                        {
                            treeViewInstrument.DynamicSelectedNode = dynamicSelectedNode;
                        }
                    }
                    else
                    {
                        dynamicSelectedNode = treeViewInstrument.DynamicSelectedNode;
                    }
                    // Instruments are taken from the whole selection, so a menu opened on one node
                    // of a multi-selection acts on all selected nodes.
                    var list = new List<InstrumentData>();
                    GetInstrumentsBelowTreeNodes(treeViewInstrument.SelectedNodes, ref list);

                    // Right-clicking empty space leaves only the filter and tree structure
                    // sections.
                    if (dynamicSelectedNode != null)
                    {
                        if (dynamicSelectedNode.DynamicStoreElement != null)
                        {
                            childType = dynamicSelectedNode.DynamicStoreElement.ElementType;
                        }

                        // Single and multiple selections add the same menu sections; a single
                        // selection needs a known element type for the menu to be built.
                        if (treeViewInstrument.SelectedNodes.Count > 1)
                        {
                            //Multiple selection
                            ContextMenuAddModules(menu, list);
                            ContextMenuAddCopyPaste(menu, treeViewInstrument.SelectedNodes);
                            ContextMenuAddFilterSettings(menu);
                            ContextMenuAddTreeStructure(menu);
                        }
                        else if (childType != ElementType.Undefined) // Single selection
                        {
                            // The single-selection branch adds the same sections as the
                            // multi-selection branch above; only the element type check differs.
                            ContextMenuAddModules(menu, list);
                            ContextMenuAddCopyPaste(menu, treeViewInstrument.SelectedNodes);
                            ContextMenuAddFilterSettings(menu);
                            ContextMenuAddTreeStructure(menu);
                        }
                    }
                    else
                    {
                        ContextMenuAddFilterSettings(menu);
                        ContextMenuAddTreeStructure(menu);
                    }
                    break;

                case SearchTabIndex:
                    // Module and copy items appear only with a search row selected; the filter
                    // section is always added.
                    if (lviSearch.SelectedIndices.Count > 0)
                    {
                        // Reuses the list variable declared in the instrument tab case, since both
                        // cases share one switch scope.
                        list = GetSelectedSearchInstruments();
                        ContextMenuAddModules(menu, list);
                        ContextMenuAddCopyPaste(menu, list);
                    }
                    // The filter section is built only when more than one asset group is legal.
                    ContextMenuAddFilterSettings(menu);
                    break;

                // Same mouse-point rule as the instrument tab: a node outside the selection
                // becomes the selection.
                case FavoritesTabIndex:
                    DynamicTreeNode dynamicSelectedFavouriteNode;
                    if (!treeViewFavorites.MousePoint.IsEmpty)
                    {
                        dynamicSelectedFavouriteNode =
                            treeViewFavorites.GetNodeAt(treeViewFavorites.MousePoint) as DynamicTreeNode;
                        if (!treeViewFavorites.SelectedNodes.Contains(dynamicSelectedFavouriteNode))
                        {
                            treeViewFavorites.DynamicSelectedNode = dynamicSelectedFavouriteNode;
                        }
                    }
                    else
                    {
                        dynamicSelectedFavouriteNode = treeViewFavorites.DynamicSelectedNode;
                    }
                    // Collects the instruments below every selected favourites node, folders
                    // included.
                    var favlist = new List<InstrumentData>();
                    GetInstrumentsBelowTreeNodes(treeViewFavorites.SelectedNodes, ref favlist);

                    if (dynamicSelectedFavouriteNode != null)
                    {
                        if (dynamicSelectedFavouriteNode.DynamicStoreElement != null)
                        {
                            childType = dynamicSelectedFavouriteNode.DynamicStoreElement.ElementType;
                        }
                        // Element types not listed here, such as group branches, get no menu
                        // items.
                        switch (childType)
                        {
                            case ElementType.FolderBase:
                            case ElementType.FolderAlert:
                            case ElementType.FolderFavorites:
                                // Fixed folders (FolderBase, FolderAlert) cannot be renamed; the
                                // rename item is disabled for them.
                                bool folderBase = childType == ElementType.FolderBase ||
                                                  childType == ElementType.FolderAlert;
                                ContextMenuAddModules(menu, favlist);
                                ContextMenuAddFavorites(menu, folderBase);
                                ContextMenuAddCopyPaste(menu, treeViewFavorites.SelectedNodes);
                                break;

                            // Instrument nodes get module launch and copy/paste items, but no
                            // folder items.
                            case ElementType.Contract:
                            case ElementType.AlertInstrument:
                                ContextMenuAddModules(menu, favlist);
                                ContextMenuAddCopyPaste(menu, treeViewFavorites.SelectedNodes);
                                break;
                        }
                    }
                    else // outside tree
                    {
                        // Outside any node only the folder items are offered with rename disabled;
                        // passing null disables copy and delete.
                        ContextMenuAddFavorites(menu, true);
                        ContextMenuAddCopyPaste(menu, null);
                    }
                    break;
            }
        }
        #endregion Application based events - Context Menu

        #region User events

        #region Keyboard

        /// <summary>
        /// Copy from the menu uses the same routine as Ctrl+C.
        /// </summary>
        private void ContextMenuEditCopy_OnClick(object sender, EventArgs e)
        {
            CopyClipBoard();
        }

        /// <summary>
        /// The refresh after the paste reports both a folder and a node change, since the paste may
        /// have created the default folder; this rebuilds both favourites views and notifies the
        /// shell.
        /// </summary>
        private void ContextMenuEditPaste_OnClick(object sender, EventArgs e)
        {
            PasteClipBoard();
            //update favorites
            SendFavoriteUpdated(true, true, false);
        }

        /// <summary>
        /// DeleteSelected refreshes the views and notifies the shell itself.
        /// </summary>
        private void ContextMenuEditDelete_OnClick(object sender, EventArgs e)
        {
            DeleteSelected();
        }

        #endregion

        #region Controls Mouse
        //setting favorite expand state

        private void mnuContract_Click(object sender, EventArgs e)
        {
            // Collapses every node in the instrument tree; with no node passed in, SetExpandLevel
            // keeps the current selection or falls back to the first root.
            SetExpandLevel(ExpandLevel.CollapsedAll, null, false);
        }

        private void mnuFull_Click(object sender, EventArgs e)
        {
            // Full expansion keeps the current node selected and scrolls it into view afterwards.
            SetExpandLevel(ExpandLevel.ExpandedAll, treeViewInstrument.SelectedNode as DynamicTreeNode, false);
        }

        private void mnuSector_Click(object sender, EventArgs e)
        {
            // Sector and exchange collapse use the same level; which folders that shows depends on
            // the current grouping.
            SetExpandLevel(ExpandLevel.ExpandedToExchangeSectors, null, false);
        }

        private void mnuExchange_Click(object sender, EventArgs e)
        {
            // Same level as mnuSector_Click; the tree decides from its grouping whether exchanges
            // or sectors are on the first level.
            SetExpandLevel(ExpandLevel.ExpandedToExchangeSectors, null, false);
        }

        //folder
        private void mnuNewFavorite_Click(object sender, EventArgs e)
        {
            // Creates a favourites folder, rebuilds the views and opens the new node for renaming;
            // any non-critical failure is logged instead of escaping the click handler.
            try
            {
                // Label editing is switched on before the node exists so that BeginEdit below can
                // open the editor on it.
                treeViewFavorites.LabelEdit = true;
                // The handler supplies the folder name, and FindOrAddFavoriteFolder returns the
                // folder element with that name, creating it when needed.
                string folderName = _handler.GetNewFavoriteFolderName();
                //update favorites

                InstrumentHandler.FavoriteFolderElement newFolder = _handler.FindOrAddFavoriteFolder(folderName,
                                                                                                     ElementType.
                                                                                                         FolderFavorites);
                // Only a folder change is reported; both favourites views are rebuilt so the new
                // folder has a node to find below.
                SendFavoriteUpdated(true, false, false);

                // check sort order
                DynamicTreeNode folder = InstrumentHandler.GetFavouriteTopFolder(treeViewFavorites);
                // The new node is searched in the favourites tab's tree; without a favourites root
                // nothing is selected.
                if (folder != null)
                {
                    var folderElement = folder.DynamicStoreElement as DynamicStoreBranchElement;
                    if (folderElement != null)
                    {
                        // The folder is found again by name among the root's children because the
                        // rebuild replaced the element objects.
                        DynamicStoreTreeElement element = InstrumentHandler.FindElementFromString(folderElement.Children,
                                                                                                  newFolder.FolderName);
                        // Drilling the path makes sure the node exists and its parents are open
                        // before it is selected and edited.
                        DynamicTreeNode treeNode = DynamicTreeHelper.GetAndDrillPathToNode(element);
                        if (treeNode != null)
                        {
                            treeViewFavorites.DynamicSelectedNode = treeNode;
                            treeNode.EnsureVisible();
                            treeNode.BeginEdit();
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // Critical exceptions are rethrown; anything else is only logged.
                if (Util.IsCriticalException(error)) throw;
                ClientStation.Log.Warn("InstrumentExplorer.mnuNewFavorite_Click error", error);
            }
        }

        /// <summary>
        /// Same rename path as F2 in the favourites tree; only user folders are renamed.
        /// </summary>
        private void mnuModifyFavorite_Click(object sender, EventArgs e)
        {
            RenameElement();
        }

        //filter
        private void mnuForexFilter_Click(object sender, EventArgs e)
        {
            // Each filter handler flips one switch in the shared _treeFilters, then rebuilds the
            // toolbar, the instrument tree with selection restore and the search list, and tells
            // the shell that the module state changed. Toolbar buttons on both tabs and menu items
            // all reach these handlers.
            _treeFilters.ShowForex = !_treeFilters.ShowForex;
            UpdateAllTabs();
            OnModuleStateChanged();
        }

        private void mnuForexOptionsFilter_Click(object sender, EventArgs e)
        {
            // Forex options are toggled independently of the forex switch here, even though
            // ModuleInitializeState seeds one from the other.
            _treeFilters.ShowForexOptions = !_treeFilters.ShowForexOptions;
            UpdateAllTabs();
            OnModuleStateChanged();
        }

        private void mnuCFDFilter_Click(object sender, EventArgs e)
        {
            _treeFilters.ShowCfds = !_treeFilters.ShowCfds;
            UpdateAllTabs();
            OnModuleStateChanged();
        }

        private void mnuSharesFilter_Click(object sender, EventArgs e)
        {
            _treeFilters.ShowStocks = !_treeFilters.ShowStocks;
            UpdateAllTabs();
            OnModuleStateChanged();
        }

        private void mnuStockOptionsFilter_Click(object sender, EventArgs e)
        {
            _treeFilters.ShowStockOptions = !_treeFilters.ShowStockOptions;
            UpdateAllTabs();
            OnModuleStateChanged();
        }

        private void mnuFundFilter_Click(object sender, EventArgs e)
        {
            _treeFilters.ShowMutualFunds = !_treeFilters.ShowMutualFunds;
            UpdateAllTabs();
            OnModuleStateChanged();
        }

        private void mnuFutureFilter_Click(object sender, EventArgs e)
        {
            _treeFilters.ShowFutures = !_treeFilters.ShowFutures;
            UpdateAllTabs();
            OnModuleStateChanged();
        }

        private void mnuShareIndicesFilter_Click(object sender, EventArgs e)
        {
            // The indices switch is reachable from both toolbars and from the filter menu; its
            // visibility rules differ between them.
            _treeFilters.ShowIndices = !_treeFilters.ShowIndices;
            UpdateAllTabs();
            OnModuleStateChanged();
        }

        private void mnuBondsFilter_Click(object sender, EventArgs e)
        {
            _treeFilters.ShowBonds = !_treeFilters.ShowBonds;
            UpdateAllTabs();
            OnModuleStateChanged();
        }

        private void mnuContractOptionsFilter_Click(object sender, EventArgs e)
        {
            _treeFilters.ShowContractOptions = !_treeFilters.ShowContractOptions;
            UpdateAllTabs();
            OnModuleStateChanged();
        }

        #endregion

        #region Picked Module

        /// <summary>
        /// Launches the module stored in the clicked menu item's Tag with the instruments of the
        /// active tab. Each instrument is narrowed to the types the module accepts, and an
        /// instrument whose own type is not accepted is swapped for the same instrument in an
        /// accepted type when the shell can supply a valid one.
        /// </summary>
        private void mnuModule_Click(object sender, EventArgs e)
        {
            // Get the module associated with the menu item clicked.
            var menuItem = sender as ToolStripMenuItem;
            // A click from anything other than a menu item with a ModuleItem in its Tag does
            // nothing.
            ModuleItem module = null;
            if (menuItem != null)
            {
                module = menuItem.Tag as ModuleItem;
            }
            if (module != null)
            {
                // Create list of instruments to pass to module.
                var moduleParameters = new ModuleParameters();

                // The instruments come from the active tab, not from the tab where the menu was
                // built, though both are normally the same.
                switch (tabControlInstrument.SelectedIndex)
                {
                    case InstrumentTabIndex:
                        // Filled only when the selection is not a single group or collection.
                        var instruments = new List<InstrumentData>();

                        InstrumentGroup instrumentGroup = null;
                        InstrumentGroupCollection instrumentGroupCollection = null;

                        // A single group or collection node is passed as one persisted group, not
                        // as its instruments, so the receiving module sees the group itself.
                        if (IsInstrumentGroupOrCollection(treeViewInstrument.SelectedNodes, ref instrumentGroup,
                                                          ref instrumentGroupCollection))
                        {
                            // A group node is sent as the group's persist data, built with options
                            // derived from the current display mode.
                            if (instrumentGroup != null)
                            {
                                moduleParameters.InstrumentPersistDataList.Add(instrumentGroup.GetPersistData(InstrumentHandler.InstrumentOptionsFromDisplayMode(Shell.InstrumentDisplayMode)));
                            }
                            else if (instrumentGroupCollection != null)
                            {
                                moduleParameters.InstrumentPersistDataList.Add(instrumentGroupCollection.GetPersistData(InstrumentHandler.InstrumentOptionsFromDisplayMode(Shell.InstrumentDisplayMode)));
                            }
                         }
                        else
                        {
                            // Instruments below every selected node are collected, folders
                            // included, before narrowing.
                            GetInstrumentsBelowTreeNodes(treeViewInstrument.SelectedNodes, ref instruments);
                            foreach (InstrumentData instrument in instruments)
                            {
                                // Remove instrument types that are not compatible with the specified module
                                InstrumentTypes moduleCompatibleTypes = instrument.InstrumentTypes & module.CompatibleInstruments;
                                // When the accepted set overlaps the instrument's own Type, it is
                                // cut down to that overlap, so the instrument can be passed
                                // unchanged instead of converted.
                                if ((moduleCompatibleTypes & instrument.Type) != InstrumentTypes.None)
                                    moduleCompatibleTypes &= instrument.Type;
                                // Three cases pass the instrument unchanged: the narrowed set
                                // equals its Type; the module takes Option for an instrument typed
                                // Bond together with Option; or the narrowed set lies within
                                // ForexAnyOption.
                                if (moduleCompatibleTypes == instrument.Type ||
                                    (moduleCompatibleTypes == InstrumentTypes.Option &&
                                     instrument.Type == (InstrumentTypes.Bond | InstrumentTypes.Option)) ||
                                    ((moduleCompatibleTypes | InstrumentTypes.ForexAnyOption) ==
                                     InstrumentTypes.ForexAnyOption))
                                {
                                    moduleParameters.Instruments.Add(instrument);
                                }
                                else
                                {
                                    // Otherwise the shell is asked for the same instrument in the
                                    // narrowed types; in the example above that is the B version,
                                    // added only when it comes back valid.
                                    InstrumentData containingOption =
                                        ClientStation.Shell.Instruments.GetInstrument(instrument.GetPersistData(),
                                                                             moduleCompatibleTypes,
                                                                             InstrumentOptions.None);
                                    // An instrument that cannot be converted is dropped from the
                                    // launch without a message.
                                    if (containingOption != null && containingOption.IsValid)
                                    {
                                        moduleParameters.Instruments.Add(containingOption);
                                    }
                                }
                            }
                        }
                        break;

                    case SearchTabIndex:
                        // Search rows are narrowed exactly as on the instrument tab; groups cannot
                        // occur here.
                        List<InstrumentData> searchSelected = GetSelectedSearchInstruments();
                        foreach (InstrumentData instrument in searchSelected)
                        {
                            // Remove instrument types that are not compatible with the specified module
                            InstrumentTypes moduleCompatibleTypes = instrument.InstrumentTypes & module.CompatibleInstruments;
                            // Same narrowing as for the instrument tab: intersect, then cut to the
                            // own Type when they overlap.
                            if ((moduleCompatibleTypes & instrument.Type) != InstrumentTypes.None)
                                moduleCompatibleTypes &= instrument.Type;
                            if (moduleCompatibleTypes == instrument.Type ||
                                (moduleCompatibleTypes == InstrumentTypes.Option &&
                                 instrument.Type == (InstrumentTypes.Bond | InstrumentTypes.Option)) ||
                                ((moduleCompatibleTypes | InstrumentTypes.ForexAnyOption) == InstrumentTypes.ForexAnyOption))
                            {
                                moduleParameters.Instruments.Add(instrument);
                            }
                            else
                            {
                                // Falls back to the converted instrument, as on the instrument
                                // tab.
                                InstrumentData containingOption =
                                    ClientStation.Shell.Instruments.GetInstrument(instrument.GetPersistData(),
                                                                         moduleCompatibleTypes,
                                                                         InstrumentOptions.None);
                                if (containingOption != null && containingOption.IsValid)
                                {
                                    moduleParameters.Instruments.Add(containingOption);
                                }
                            }
                        }
                        break;

                    case FavoritesTabIndex:
                        // Favourites never pass groups; the instruments below all selected nodes
                        // are narrowed one by one.
                        var favlist = new List<InstrumentData>();
                        GetInstrumentsBelowTreeNodes(treeViewFavorites.SelectedNodes, ref favlist);
                        foreach (InstrumentData instrument in favlist)
                        {
                            // Remove instrument types that are not compatible with the specified module
                            InstrumentTypes moduleCompatibleTypes = instrument.InstrumentTypes & module.CompatibleInstruments;
                            // Same narrowing rule as the other two tabs.
                            if ((moduleCompatibleTypes & instrument.Type) != InstrumentTypes.None)
                                moduleCompatibleTypes &= instrument.Type;

                            if (moduleCompatibleTypes == instrument.Type ||
                                (moduleCompatibleTypes == InstrumentTypes.Option &&
                                 instrument.Type == (InstrumentTypes.Bond | InstrumentTypes.Option)) ||
                                ((moduleCompatibleTypes | InstrumentTypes.ForexAnyOption) == InstrumentTypes.ForexAnyOption))
                            {
                                moduleParameters.Instruments.Add(instrument);
                            }
                            else
                            {
                                InstrumentData containingOption =
                                    ClientStation.Shell.Instruments.GetInstrument(instrument.GetPersistData(),
                                                                         moduleCompatibleTypes,
                                                                         InstrumentOptions.None);
                                if (containingOption != null && containingOption.IsValid)
                                {
                                    moduleParameters.Instruments.Add(containingOption);
                                }
                            }
                        }
                        break;
                }
                // Provide arguments to the new module. What happens after that is up to the client. In this case 
                // the client will show the module to the user.

                if (moduleParameters.Instruments.Count > 0 || moduleParameters.InstrumentPersistDataList.Count > 0)
                {
                    // Shift-click opens the module hidden; otherwise it opens in the background.
                    LaunchState launchState = (ModifierKeys == Keys.Shift)? LaunchState.Hide : LaunchState.InBg;
                    // Reached only when narrowing left at least one instrument or the selection
                    // was a group; the new module is placed from this module's location.
                    Shell.LaunchModule(module.ModuleName, moduleParameters, launchState, ModuleStatistics, Helpers.ModuleLaunchHelper.LocationOf(this));
                }
            }
        }

        #endregion

        #region Instrument List View
        /// <summary>
        /// Raised for both selecting and deselecting a row; each event sends that row's instrument,
        /// so the last event raised decides what linked modules see.
        /// </summary>
        private void lviSearch_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Get InstrumentContract from clicked instrument
            InstrumentContract instrumentContract = null;
            // For a virtual list, e.Item is the row supplied by lviSearch_RetrieveVirtualItem.
            if (e.Item != null)
            {
                // Rows whose Tag holds no instrument element give a null contract.
                var instrument = GetInstrumentElement(e.Item)?.Instrument;
                if (instrument != null)
                {
                    instrumentContract = new InstrumentContract(instrument, null);
                }
            }

            // Notify other modules
            InstrumentSelected(instrumentContract);
        }
        #endregion

        #endregion

        #region Module Events
        private void InstrumentExplorer_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Refreshes both favourites views at most once per set flag, then clears it.
        /// </summary>
        private void InstrumentExplorer_VisibleChanged(object sender, EventArgs e)
        {
            // update favorites in case they have changed
            if (_favoritesUpdated)
            {
                // false means the favourites tab is rebuilt along with the favourites folder in
                // the instrument tree.
                UpdateFavorites(false);
                _favoritesUpdated = false;
            }
        }

        #endregion Module Events

        #region Message based controls events

        #region SearchList

        // set size to avoid horizontal scrollbar
        private void SetSearchColumnSize()
        {
            // ClientSize excludes the vertical scrollbar, so the single column fills the visible
            // width without a horizontal scrollbar.
            columnHeaderSearch.Width = lviSearch.ClientSize.Width;
        }

        /// <summary>
        /// Debounce for both lists: every change restamps its tick count, so a rebuild runs only
        /// after 500 ms with no newer change. A stamp at tick 10,000 rebuilds on the first timer
        /// tick after 10,500; typing again at 10,300 moves that to after 10,800. Tree and search
        /// list are handled independently.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            //rebuild InstrumentTree because list has been changed
            if (_lastTickCountInstrumentTreeInvalidated != 0 &&
                Environment.TickCount - _lastTickCountInstrumentTreeInvalidated > 500)
            {
                // The stamp is cleared before building, so a change stamped while the build runs
                // schedules one more rebuild.
                _lastTickCountInstrumentTreeInvalidated = 0;
                // Rebuilt without restoring the remembered selection; the filter match or first
                // root is selected.
                BuildInstrumentTree();
                
                OnModuleStateChanged();
            }

            //rebuild searchlist because list has been changed
            if (_lastTickCountSearchListInvalidated != 0 &&
                Environment.TickCount - _lastTickCountSearchListInvalidated > 500)
            {
                // Same clearing order as for the tree.
                _lastTickCountSearchListInvalidated = 0;
                BuildSearchList();
                OnModuleStateChanged();
            }
        }

        #endregion

        #region TreeView
        // On MouseDown here we only flag that this is the initial node to possibly be dragged.  
        // We don't actually set the selected node since we didn't want the click to affect the selection.  
        #region Mouse
        // persists the element of the node selected by the user
        private void treeViewInstrument_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Only nodes of the dynamic tree type are remembered.
            var selectedNode = e.Node as DynamicTreeNode;
            if (selectedNode != null)
            {
                // Selections made in code report Action Unknown; only selections by the user are
                // remembered for restoring after a rebuild.
                if (e.Action == TreeViewAction.Unknown)
                    return;

                // persists for recently selected node.
                DynamicStoreTreeElement element = selectedNode.DynamicStoreElement;
                // A shallow copy is kept because the live element is thrown away when the tree is
                // rebuilt; it is matched again later with IsSimilar.
                _persistedElement = element != null ? element.ShallowCopy() : null;
            }
        }

        private void treeViewInstrument_MouseDown(object sender, MouseEventArgs e)
        {
            // The point is read later by the context menu and the drag code to find the node under
            // the mouse.
            treeViewInstrument.MousePoint = new Point(e.X, e.Y);
        }

        private void treeViewInstrument_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // Only left-button drags start drag and drop; other buttons are ignored.
            if (e.Button == MouseButtons.Left)
            {
                DragSelected();
            }
        }
        #endregion
        private void treeViewInstrument_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+C copies the instrument tab's selection; Handled stops the tree from acting on
            // the key itself.
            if (e.Control && e.KeyCode == Keys.C)
            {
                CopyClipBoard(true);
                e.Handled = true;
            }
        }
        #region Folder State
        private void treeViewFavorites_AfterExpand(object sender, TreeViewEventArgs e)
        {
            // Index 1 is the favourites view slot in the folder state array; the instrument tree
            // uses slot 0 (InstrumentTabIndex), in line with markFolderForViewRestore in
            // UpdateFavorites.
            SetFavouriteElementFolderState(e.Node as DynamicTreeNode, true, 1);
        }

        private void treeViewFavorites_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            SetFavouriteElementFolderState(e.Node as DynamicTreeNode, false, 1);
        }

        private void treeViewInstrument_AfterExpand(object sender, TreeViewEventArgs e)
        {
            // Expand and collapse in the instrument tree write slot InstrumentTabIndex of the
            // folder state, so they do not change how the favourites tab opens the same folder.
            SetFavouriteElementFolderState(e.Node as DynamicTreeNode, true, InstrumentTabIndex);
        }

        private void treeViewInstrument_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            SetFavouriteElementFolderState(e.Node as DynamicTreeNode, false, InstrumentTabIndex);
        }
        #endregion
        // need new handler as nodes cannot be renamed in instrument tree
        private void treeViewFavorites_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // A rename the handler refuses, for example a duplicate or invalid name, cancels the
            // edit so the node keeps its old text.
            if (_handler.RenameFolderElement(e.Node as DynamicTreeNode, e.Label))
            {
                // true for skipUpdatingFavoritesView because the favourites tree already shows the
                // new label; only the instrument tree's favourites folder is rebuilt, then the
                // shell is notified.
                SendFavoriteUpdated(true, false, true);
            }
            else
            {
                // Cancelling makes the tree put the old text back on the node.
                e.CancelEdit = true;
            }
        }

        private void treeViewFavorites_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // allow or prevent node renaming
            var newNode = treeViewFavorites.SelectedNode as DynamicTreeNode;
            // GetNodeElementType gives the element type of the node, with Undefined expected for a
            // node that has none.
            var newNodeType = DynamicTreeHelper.GetNodeElementType(newNode);
            // Only user favourite folders may be renamed in place; fixed folders and instruments
            // may not.
            treeViewFavorites.LabelEdit = (newNodeType == ElementType.FolderFavorites);
        }

        private void treeViewFavorites_MouseDown(object sender, MouseEventArgs e)
        {
            // Kept for the context menu and for the node under the cursor when a drag starts.
            treeViewFavorites.MousePoint = new Point(e.X, e.Y);
        }

        private void treeViewFavorites_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // Left-button drags from favourites export the instruments below the dragged nodes.
            if (e.Button == MouseButtons.Left)
            {
                DragSelected();
            }
        }
        #region Drag and Drop
        // Actual Drop in favorites
        private void treeViewFavorites_DragDrop(object sender, DragEventArgs e)
        {
            // Handles a drop on the favourites tab: chooses the target folder from the node under
            // the cursor, converts the dropped persist data to instruments with option series
            // replaced by roots, adds them to that folder, and selects the added instruments in
            // the rebuilt tree.
            var dragAssist = new DragAssist();
            // Data without persist objects fails to populate and the drop is ignored.
            if (dragAssist.PopulateFromDataObject(e.Data))
            {
                // get insertion node
                treeViewFavorites.MousePoint = treeViewFavorites.PointToClient(new Point(e.X, e.Y));
                // An empty target means the drop landed outside any folder; the default new-folder
                // name is used below.
                string folderToInsertInto = "";
                // The event gives screen coordinates, so the point was converted to client
                // coordinates before this hit test.
                var node = treeViewFavorites.GetNodeAt(treeViewFavorites.MousePoint) as DynamicTreeNode;

                if (node != null)
                {
                    DynamicStoreTreeElement elementDb;
                    // elementDb receives the node's element, whose Text is used as the folder
                    // name.
                    ElementType currentElementType = DynamicTreeHelper.GetNodeElementType(node, out elementDb);

                    // User folders and the fixed base folder receive drops directly.
                    if (currentElementType == ElementType.FolderFavorites ||
                        currentElementType == ElementType.FolderBase)
                    {
                        folderToInsertInto = elementDb.Text;
                    }
                    else
                    {
                        // A drop on an instrument goes into that instrument's parent folder; a
                        // top-level instrument leaves the target empty.
                        if (node.Parent != null)
                        {
                            // The parent node's text is taken as the folder name.
                            folderToInsertInto = node.Parent.Text;
                        }
                    }
                }

                // paste the contents to given after 
                IList<InstrumentPersistData> persistDataList = dragAssist.DragList;
                // Persist data is resolved in the client's trade region, allowing all types.
                InstrumentDataList instrumentDataList = _handler.GetInstruments(persistDataList, Shell.ClientTradePreferences.TradeRegion, InstrumentTypes.All, InstrumentOptions.ReplaceOption);
                // Option series are turned into their roots, because favourites store only whole
                // instruments.
                instrumentDataList = ReplaceAnyOptionsWithTheirRoot(instrumentDataList);
                // Nothing is added or refreshed when no dropped item resolved to an instrument.
                if (instrumentDataList.Count > 0)
                {
                    if (string.IsNullOrEmpty(folderToInsertInto))
                    {
                        folderToInsertInto = ClientStation.Strings.InstrumentTreeNewFolder;
                        PasteSelected(instrumentDataList, folderToInsertInto);
                        // Only the default-folder path reports a folder change, since that folder
                        // may have just been created.
                        SendFavoriteUpdated(true, true, false);
                    }
                    else
                    {
                        // A drop into an existing folder reports only a node change.
                        PasteSelected(instrumentDataList, folderToInsertInto);
                        SendFavoriteUpdated(false, true, false);
                    }

                    // After inserting, the selection is moved to the pasted instruments; the first
                    // becomes the focused node.
                    treeViewFavorites.ClearSelectedNodes();
                    // select inserted elements
                    DynamicTreeNode favouritesRootNode = InstrumentHandler.GetFavouriteTopFolder(treeViewFavorites);
                    // The selection is searched under the rebuilt favourites root; without one
                    // nothing is selected.
                    if (favouritesRootNode != null)
                    {
                        var favouritesRootElement = favouritesRootNode.DynamicStoreElement as DynamicStoreBranchElement;
                        if (favouritesRootElement != null)
                        {
                            bool isFirst = true;
                            foreach (InstrumentData instrumentData in instrumentDataList)
                            {
                                // Each pasted instrument is looked up under the favourites root
                                // again, since the rebuild replaced the old elements.
                                DynamicStoreTreeElement element = _handler.FindElementFromInstrument(favouritesRootElement.Children, instrumentData, true);
                                // Instruments with no element in the rebuilt tree are skipped.
                                DynamicTreeNode treeNode = DynamicTreeHelper.GetAndDrillPathToNode(element);
                                if (treeNode != null)
                                {
                                    treeNode.EnsureVisible();
                                    // The first found node also becomes the focused node.
                                    if (isFirst)
                                    {
                                        treeViewFavorites.DynamicSelectedNode = treeNode;
                                        isFirst = false;
                                    }
                                    // Every found node joins the multi-selection, including the
                                    // first one.
                                    treeViewFavorites.AddToSelectedNodes(treeNode);
                                }
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// separate option instrument types, as favourites textfile and database cannot save optionelements, set originalDataList(InstrumentOption) to Instrument
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        InstrumentDataList ReplaceAnyOptionsWithTheirRoot(IEnumerable<InstrumentData> list)
        {
            var result = new InstrumentDataList();
            // Each input gives exactly one output in the same order, so two series of the same
            // root give that root twice.
            foreach (var data in list)
            {
                result.Add(InstrumentOrOptionRoot(data));
            }
            return result;
        }

        /// <summary>
        /// Maps a single instrument: option series go to their root through the handler, anything
        /// else is returned as it is.
        /// </summary>
        InstrumentData InstrumentOrOptionRoot(InstrumentData instrument)
        {
            // Only option series are mapped to their root; option roots and non-options pass
            // through unchanged.
            if (instrument.IsOption && !instrument.IsOptionRoot)
                return _handler.GetOptionRoot(instrument); // Will get translated to MITS2 instrument id if necessary
            // Option roots and non-options are returned unchanged.
            return instrument;
        }

        // new dragging
        private void treeViewFavorites_DragEnter(object sender, DragEventArgs e)
        {
            // Clears the effect and the state left over from the previous drag before checking the
            // new data.
            e.Effect = DragDropEffects.None;
            _dragDropInstrumentPresent = false;
            _defaultDropNode = null;

            // Only data carrying persist objects is accepted for the favourites tab.
            var dragAssist = new DragAssist();
            if (dragAssist.ArePersistObjectsPresent(e.Data))
            {
                _dragDropInstrumentPresent = true;

                // Copy is the only effect offered; dropping never moves anything out of the
                // source.
                e.Effect = DragDropEffects.Copy;
                // get default folder node if present
                foreach (DynamicTreeNode rootNode in treeViewFavorites.Nodes)
                {
                    // The default folder is recognised by its localized display text among the
                    // root nodes only.
                    if (rootNode.Text == ClientStation.Strings.InstrumentTreeNewFolder)
                    {
                        //default folder
                        _defaultDropNode = rootNode;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs continuously during a drag over the favourites tree: scrolls by hand near hidden
        /// neighbours, picks the effect from the node type under the cursor and highlights the
        /// folder a drop would go into.
        /// </summary>
        private void treeViewFavorites_DragOver(object sender, DragEventArgs e)
        {
            // Drags that DragEnter did not accept always show no effect.
            if (_dragDropInstrumentPresent)
            {
                treeViewFavorites.MousePoint = treeViewFavorites.PointToClient(new Point(e.X, e.Y));
                // The same client point is later used by DragDrop's own hit test.
                var node = treeViewFavorites.GetNodeAt(treeViewFavorites.MousePoint) as DynamicTreeNode;
                if (node != null)
                {
                    // Element type of the node under the cursor, which decides the effect below.
                    ElementType nodeType = DynamicTreeHelper.GetNodeElementType(node);

                    // scroll within tree view, we need to do this manually as we've got a custom OLE Drag and Drop may not work in this tree
                    if (node.NextVisibleNode != null && node.NextVisibleNode.IsVisible == false)
                    {
                        // Returning right after a scroll leaves the effect from the previous event
                        // in place until the next DragOver.
                        node.NextVisibleNode.EnsureVisible();
                        return;
                    }
                    // Same manual scrolling towards the top of the tree.
                    if (node.PrevVisibleNode != null && node.PrevVisibleNode.IsVisible == false)
                    {
                        node.PrevVisibleNode.EnsureVisible();
                        return;
                    }

                    // check node types
                    switch (nodeType)
                    {
                        // User folders accept the drop and are highlighted themselves.
                        case ElementType.FolderFavorites:
                            e.Effect = DragDropEffects.Copy;
                            HighLightDropNode(node);
                            break;

                        case ElementType.Contract:
                            e.Effect = DragDropEffects.Copy;
                            // Hovering an instrument highlights its parent folder, which is where
                            // the drop will go.
                            HighLightDropNode(node.Parent as DynamicTreeNode);
                            break;

                        // Fixed folders and alert entries refuse the drop, and any highlight is
                        // removed.
                        case ElementType.FolderBase:
                        case ElementType.FolderAlert:
                        case ElementType.AlertInstrument:
                            e.Effect = DragDropEffects.None;
                            HighLightDropNode(null);
                            break;
                    }
                }
                else
                {
                    // Empty space below the nodes accepts the drop into the default folder, which
                    // is highlighted when it exists; with no default folder nothing is
                    // highlighted.
                    e.Effect = DragDropEffects.Copy;
                    HighLightDropNode(_defaultDropNode);
                }
            }
            else
            {
                // No persist data in the drag: no effect.
                e.Effect = DragDropEffects.None;
            }
        }

        private void treeViewFavorites_DragLeave(object sender, EventArgs e)
        {
            HighLightDropNode(null); // needed to clear drop target in some rare drag and drop cases
        }

        #endregion


        #region Double mouse handling in Favourites

        /// <summary>
        /// Favourites keys: Ctrl+C copies, Ctrl+V pastes into the selected folder, Delete removes
        /// the selection and F2 renames a user folder.
        /// </summary>
        private void treeViewFavorites_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl combinations other than C and V fall through without effect.
            if (e.Control)
            {
                if (e.KeyCode == Keys.C)
                {
                    CopyClipBoard(true);
                    e.Handled = true;
                    return;
                }
                if (e.KeyCode == Keys.V)
                {
                    PasteClipBoard();
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                // Delete goes through the same routine as the menu item.
                if (e.KeyCode == Keys.Delete)
                {
                    DeleteSelected();
                    return;
                }
                // F2 works only on user favourite folders, as RenameElement checks.
                if (e.KeyCode == Keys.F2)
                {
                    //Rename folder alias
                    RenameElement();
                }
            }
        }

        #endregion
        #region NodeMouse LaunchTT

        #region Selection and Launch

        /// <summary>
        /// Shared by both trees; only tradable instrument nodes open a trade ticket.
        /// </summary>
        private void treeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            LaunchTTByNodeDoubleClick(e.Node);
        }

        /// <summary>
        /// Shared by both trees; clicking a folder gives a null contract, which is passed on to
        /// InstrumentSelected all the same.
        /// </summary>
        private void treeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            //Notify instrument selection
            // Get InstrumentContract from clicked instrument
            InstrumentContract instrumentContract = GetSelectedInstrumentContract(e.Node as DynamicTreeNode);

            // Notify other modules
            InstrumentSelected(instrumentContract);
        }

        /// <summary>
        /// Opens a trade ticket for an instrument node; non-critical errors are logged instead of
        /// escaping the mouse event.
        /// </summary>
        private void LaunchTTByNodeDoubleClick(TreeNode node)
        {
            try
            {
                // Folders and group nodes give a null instrument element, which
                // LaunchTTByDoubleCick ignores.
                var tn = node as DynamicTreeNode;
                if (tn != null)
                {
                    //instrument
                    var instrumentElement = tn.DynamicStoreElement as DynamicStoreInstrumentTreeElement;
                    LaunchTTByDoubleCick(instrumentElement);
                }
            }
            catch (Exception ex)
            {
                if (Util.IsCriticalException(ex)) throw;
                ClientStation.Log.Warn("InstrumentExplorer.LaunchTTByNodeDoubleClick error", ex);
            }
        }

        /// <summary>
        /// Shared by the trees and the search list; opens a ticket only for a tradable instrument.
        /// </summary>
        private void LaunchTTByDoubleCick(DynamicStoreInstrumentTreeElement instrumentElement)
        {
            try
            {
                if (instrumentElement != null && instrumentElement.Instrument != null)
                {
                    // Untradable instruments, drawn greyed out by the tree, do nothing on double
                    // click.
                    if (instrumentElement.Instrument.IsTradable)
                    {
                        LaunchTradeTicket(instrumentElement.Instrument);
                    }
                }
            }
            catch (Exception ex)
            {
                if (Util.IsCriticalException(ex)) throw;
                ClientStation.Log.Warn("InstrumentExplorer.LaunchTMModuleByDoubleCick error", ex);
            }
        }
        #endregion
        #endregion

        // Draw Target during drag and drop
        private void HighLightDropNode(DynamicTreeNode node)
        {
            // non Drag and draw highlighting
            if (_highLightedNode != null)
            {
                // Keeps at most one node painted as the drop target; calling it with the node
                // already painted leaves everything as it is.
                if (node != null)
                {
                    // Highlighting the same node again returns early, so the colours do not
                    // flicker between DragOver calls.
                    if (_highLightedNode.Equals(node))
                    {
                        // do nothing
                        return;
                    }
                }
                // The old node is reset to the standard window colours, not to any colours it had
                // before it was highlighted.
                _highLightedNode.ForeColor = Color.FromKnownColor(KnownColor.WindowText);
                _highLightedNode.BackColor = Color.FromKnownColor(KnownColor.Window);
                _highLightedNode = null;
            }
            // Passing null only clears the highlight; otherwise the new node is painted in
            // highlight colours and remembered.
            if (node != null)
            {
                _highLightedNode = node;
                _highLightedNode.ForeColor = Color.FromKnownColor(KnownColor.HighlightText);
                _highLightedNode.BackColor = Color.FromKnownColor(KnownColor.Highlight);
            }
        }

        /// <summary>
        /// Brings the favourites tab forward for drags entering the tab control from outside, so
        /// the drop target is visible.
        /// </summary>
        private void tabControlInstrument_DragEnter(object sender, DragEventArgs e)
        {
            // The check looks for persist objects only; other data leaves the tab as it is.
            var dragAssist = new DragAssist();
            // Drags coming from outside switch to the favourites tab, the only drop target; drags
            // started here do not switch tabs.
            if (dragAssist.ArePersistObjectsPresent(e.Data) && !_dragDropStartedFromTree)
            {
                // Switching tabs here makes the favourites tree receive the drag events that
                // follow.
                tabControlInstrument.SelectedTab = tabFavorites;
            }
        }

        /// <summary>
        /// Lets an instrument drag switch between the instrument and favourites tabs by hovering
        /// over their headers.
        /// </summary>
        private void tabControlInstrument_DragOver(object sender, DragEventArgs e)
        {
            // Other data, or a drag the favourites tree has not accepted, leaves the tabs alone.
            if (_dragDropInstrumentPresent || _dragDropStartedFromTree)
            {
                // The tab under the cursor is found from client coordinates of the tab control.
                var tabPoint = tabControlInstrument.PointToClient(new Point(e.X, e.Y));
                TabPage tabPageUnderCursor = UIHelper.GetTabPageByPoint(tabControlInstrument, tabPoint);

                // Hovering the search tab header does not switch to it.
                if (tabPageUnderCursor == tabFavorites || tabPageUnderCursor == tabInstrument)
                {
                    tabControlInstrument.SelectedTab = tabPageUnderCursor;
                }
                // Any drag over the tab strip from then on counts as started here, so tabs switch
                // under the cursor; DragSelected clears the flag when the drag ends.
                _dragDropStartedFromTree = true;
            }
        }

        #endregion

        #region Text Change

        /// <summary>
        /// Each keystroke only restamps the time; timer_Tick rebuilds after the typing pauses.
        /// </summary>
        private void txtFilterSearch_TextChanged(object sender, EventArgs e)
        {
            _lastTickCountSearchListInvalidated = Environment.TickCount;
        }

        private void txtFilterSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter is the only key with its own handling here; other keys just edit the text.
            if (e.KeyCode == Keys.Return)
            {
                // Enter rebuilds at once and clears the pending timestamp, so the timer does not
                // rebuild the list a second time.
                _lastTickCountSearchListInvalidated = 0;
                BuildSearchList();
                OnModuleStateChanged();
            }
        }

        private void txtFilterInstrument_TextChanged(object sender, EventArgs e)
        {
            // Same debounce as the search box, for the instrument tree filter.
            _lastTickCountInstrumentTreeInvalidated = Environment.TickCount;
        }

        #endregion

        #region View Toolbars

        #region Toolbar handlers

        /// <summary>
        /// The three grouping buttons only differ in the view state they pass on.
        /// </summary>
        private void tsbGroupByMixedMode_Click(object sender, EventArgs e)
        {
            SetViewStateInstrument(ViewStates.Mixed);
        }

        private void tsbGroupByExchanges_Click(object sender, EventArgs e)
        {
            SetViewStateInstrument(ViewStates.ByExchange);
        }

        private void tsbGroupBySectors_Click(object sender, EventArgs e)
        {
            SetViewStateInstrument(ViewStates.BySector);
        }

        #endregion

        /// <summary>
        /// Ignored until ModuleInitialize has finished, so the restored tab does not notify the
        /// shell or move focus during setup.
        /// </summary>
        private void tabControlInstrument_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_instrumentTreeLoaded)
            {
                OnModuleStateChanged();
                // set focus to active tab when changing tab
                SelectNextControl(tabControlInstrument, true, true, true, true);
                // ActiveControl can be null if no control accepted focus, and then this call
                // throws.
                ActiveControl.Focus();
            }
        }

        #endregion

        #region Control Events based context keyboard
        /// <summary>
        /// Ctrl+C copies the selected search rows; other keys keep their default list behaviour.
        /// </summary>
        private void lviSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.C)
            {
                CopyClipBoard(true);
                e.Handled = true;
            }
        }
        #endregion

        #region List View

        /// <summary>
        /// Keeps the single column as wide as the list whenever the list is resized.
        /// </summary>
        private void lviSearch_SizeChanged(object sender, EventArgs e)
        {
            // BeginInvoke needs a window handle, so the column is not resized before the handle
            // exists, while hidden or after disposal.
            if (!IsDisposed && Visible && IsHandleCreated)
            {
                // Posted with BeginInvoke so the width is read after the layout, including any
                // scrollbar, has settled.
                BeginInvoke((MethodInvoker)SetSearchColumnSize);
            }
        }

        /// <summary>
        /// Left-button drags from the search list export the selected rows.
        /// </summary>
        private void lviSearch_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                DragSelected();
            }
        }

        private void lviSearch_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            // Indexes the array directly; BuildSearchList always sets VirtualListSize right after
            // replacing the array, so indexes stay in range.
            e.Item = _searchListViewItems[e.ItemIndex];
        }

        /// <summary>
        /// Uses the row under the mouse, not the selection, to decide what to open.
        /// </summary>
        private void lviSearch_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                ListViewHitTestInfo hitTest = lviSearch.HitTest(e.X, e.Y);

                // A double click on empty space hits no item and does nothing.
                if (hitTest.Item != null)
                {
                    if (hitTest.Item.Tag != null)
                    {
                        var instrumentElement = hitTest.Item.Tag as DynamicStoreInstrumentTreeElement;
                        LaunchTTByDoubleCick(instrumentElement);
                    }
                }
            }
            catch (Exception ex)
            {
                if (Util.IsCriticalException(ex)) throw;
                ClientStation.Log.Warn("InstrumentExplorer.lviSearch_MouseDoubleClick error", ex);
            }
        }
        #endregion List View

        #endregion Message based controls events

        #region TradeMaker events

        /// <summary>
        /// Handles a new trade idea list: skips it when it holds the same objects as the last one,
        /// otherwise keeps the ideas whose instruments are acceptable, updates the icon dictionary,
        /// and repaints and starts the flash when advertising is on.
        /// </summary>
        private void tradeMakerSupport_TradeIdeaListUpdated(object sender, EventArgs e)
        {
            if (_tradeMakerSupport != null)
            {
                if (_tradeMakerSupport.TradeIdeaList != null)
                {
                    // The same idea list seen again, with equal count and identical objects by id,
                    // is ignored so icons are not rebuilt and flashing does not restart.
                    if (CompareTradeIdeaList(_tradeIdeaListComplete, _tradeMakerSupport.TradeIdeaList))
                    {
                        // Same list as before; no work is done.
                        return;
                    }
                    // The unfiltered list is stored, so the next update is compared against the
                    // full list rather than the filtered one.
                    _tradeIdeaListComplete = _tradeMakerSupport.TradeIdeaList;
                    // The filtered list is rebuilt from scratch on every accepted update.
                    _tradeIdeaListFiltered.Clear();
                    foreach (TradeIdea tradeIdea in _tradeIdeaListComplete)
                    {
                        // Ideas whose instruments fail IsInstrumentOkForTm are dropped here, so
                        // they never reach the icon dictionary.
                        InstrumentData instrument = ClientStation.Shell.Instruments.GetInstrument(tradeIdea.Instrument);

                        if (TradeMakerHelper.IsInstrumentOkForTm(instrument))
                        {
                            _tradeIdeaListFiltered.Add(tradeIdea);
                        }
                    }
                    // The dictionary is updated even when advertising is off, so icons are correct
                    // as soon as the setting is turned on.
                    UpdateInstrumentElementInfoDictionary();

                    // Icons are refreshed and flashing started only when at least one idea passed
                    // the filter.
                    if (Shell.Settings.IsTradeMakerAdvertisingEnabled && _tradeIdeaListFiltered.Count > 0)
                    {
                        UpdateListsIcons(InstrumentList.All, Shell.Settings.IsTradeMakerAdvertisingEnabled, false);
                        if (Shell.Settings.TradeMakerAdvertisingAnimation == TradeMakerAdvertisingAnimation.Flashing)
                        {
                            StartFlashTimer();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every TimerFlash event while subscribed, toggling between alert and plain icons
        /// until the animation ends.
        /// </summary>
        private void Shell_TimerFlash(object sender, TimerFlashEventArgs e)
        {
            // Stays false only on the stop path, which is what detaches the handler at the end.
            bool isAnimationShow = false;
            bool doFlash;
            // The ticker counts flash events since StartFlashTimer reset it to 0; after 101
            // events, or once the animation setting is no longer Flashing, doFlash is forced true
            // and the handler unsubscribes further down.
            if (_tradeRecommendationIconTicker++ >= 100 || Shell.Settings.TradeMakerAdvertisingAnimation != TradeMakerAdvertisingAnimation.Flashing)
            {
                doFlash = true;  // we are asked to stop, we end the search animation, other animation will continue
            }
            else
            {
                // While flashing, the icons show during the first half of each second (DeciSec
                // 0-4) and the plain icons during the second half (5-9).
                doFlash = e.DeciSec < 5;
                isAnimationShow = true;  // animation will stop after 10sec
            }
            // do the flashing
            if (_flashing != doFlash)
            {
                // Icons are redrawn only when the phase changes, twice per cycle of DeciSec, not
                // on every event.
                try
                {
                    UpdateListsIcons(InstrumentList.All, doFlash, true); // flashing
                    // Updated only after a redraw that did not throw, so a failed pass is tried
                    // again on the next event.
                    _flashing = doFlash;
                }
                catch (Exception ex)
                {
                    if (Util.IsCriticalException(ex)) throw;
                    ClientStation.Log.Warn("InstrumentExplorer.Shell_TimerFlash error", ex);
                }
            }
            // delete timer if search is finished and if no other animation is active
            if (!isAnimationShow)
            {
                // Reached only when doFlash was forced; the last pass above has left the alert
                // icons showing, and the subscription flag is cleared so StartFlashTimer can
                // subscribe again.
                _timerFlashSubscribed = false;
                // Detaching from inside the handler ends the events for this module;
                // StartFlashTimer can attach again later.
                ClientStation.Shell.TimerFlash -= Shell_TimerFlash;
            }
        }

        #endregion

        #endregion

        #region Message Handling

        #region ClientStation Handling
        /// <summary>
        /// Has no effect once the handler is set.
        /// </summary>
        private void InitializeInstrumentHandler()
        {
            if (_handler == null)
            {
                // InstrumentHandler is a singleton and should be accessed through runtime model
                _handler = Shell.Instruments;
            }
        }

        /// <summary>
        /// Applies an expand level to the instrument tree and then selects a node: the remembered
        /// element when restoreState is true, otherwise nodeToSelect, or else the current or first
        /// node. The remembered level is stored only when restoreState is false.
        /// </summary>
        private void SetExpandLevel(ExpandLevel expandLevel, DynamicTreeNode nodeToSelect, bool restoreState)
        {
            // The wait cursor and the suspended drawing cover the whole expand and select; both
            // are restored at the end of the method.
            Cursor = Cursors.WaitCursor;

            treeViewInstrument.SuspendLayout();
            treeViewInstrument.BeginUpdate();

            // Calls that restore state keep the stored level, so a rebuild does not overwrite the
            // level the user chose.
            if (!restoreState)
            {
                _lastExpandLevel = expandLevel;
            }

            // ExpandAll and CollapseAll act on every node of the tree.
            if (expandLevel == ExpandLevel.ExpandedAll)
            {
                treeViewInstrument.ExpandAll();
            }
            else if (expandLevel == ExpandLevel.CollapsedAll)
            {
                treeViewInstrument.CollapseAll();
            }
            else
            {
                // Middle level: each root opens one level and its children are closed, so the
                // exchange or sector folders show without their contents.
                foreach (DynamicTreeNode rootNode in treeViewInstrument.Nodes)
                {
                    // Default for each root; set to false only by the instrument check below.
                    bool expandRootNode = true;
                    foreach (DynamicTreeNode node in rootNode.DynamicNodes)
                    {
                        // When there are several roots, a root whose children include instruments
                        // stays collapsed so that long flat lists are not opened; with a single
                        // root it is always expanded.
                        if (treeViewInstrument.Nodes.Count > 1 && InstrumentHandler.IsNodeAnInstrument(node))
                        {
                            expandRootNode = false;
                            break;
                        }
                        node.Collapse();
                    }
                    // With a single root it is always opened, since the instrument check applies
                    // only when there are several roots.
                    if (expandRootNode)
                    {
                        rootNode.Expand();
                    }
                    else
                    {
                        rootNode.Collapse();
                    }
                    
                }
            }
            // Without a restore the node passed in is the target; a restore that finds nothing
            // keeps it as the fallback.
            var persistedNode = nodeToSelect;
            // The restore uses the element the user last selected, matched by similarity against
            // the new elements.
            if (restoreState && _persistedElement != null)
            {
                // The element remembered before the rebuild is found again by similarity, since
                // the old element objects were replaced.
                DynamicStoreTreeElement storeTreeElement = DynamicTreeHelper.FindDynamicElement(_treeElements, element => _persistedElement.IsSimilar(element));
                if (storeTreeElement != null)
                {
                    persistedNode = DynamicTreeHelper.GetAndDrillPathToNode(storeTreeElement);
                }
                if (persistedNode != null)
                {
                    treeViewInstrument.DynamicSelectedNode = persistedNode;
                }
            }
            // Fallback when no node was found: the current selection if there is one, otherwise
            // the first root.
            if (treeViewInstrument.Nodes.Count > 0 && persistedNode == null)
            {
                if (treeViewInstrument.DynamicSelectedNode == null)
                {
                    persistedNode = treeViewInstrument.Nodes[0] as DynamicTreeNode;
                }
                else
                {
                    persistedNode = treeViewInstrument.SelectedNode as DynamicTreeNode;
                }
            }

            // Clearing first leaves the chosen node as the only member of the multi-selection.
            treeViewInstrument.ClearSelectedNodes();
            treeViewInstrument.DynamicSelectedNode = persistedNode;
            // The new selection is remembered so that the next rebuild can restore it.
            _persistedElement = persistedNode?.DynamicStoreElement != null ? persistedNode.DynamicStoreElement.ShallowCopy() : null;

            // EndUpdate comes before the scroll below so the tree has its final layout when the
            // node is brought into view.
            treeViewInstrument.EndUpdate();
            treeViewInstrument.ResumeLayout();

            // Scrolls only after drawing is resumed, so the position matches what is painted.
            treeViewInstrument.EnsureSelectedNodeIsVisible();

            Cursor = Cursors.Default;
        }

        private void ResetLastExpandLevel()
        {
            _lastExpandLevel = ExpandLevel.Undefined;
        }

        /// <summary>
        /// Replaces the whole instrument tree from the handler using the grouping, filter text and
        /// _treeFilters, appends the favourites folder, moves group listeners to the new elements
        /// and then sets the expand level and selection. restoreState true, used after filter and
        /// grouping changes, reselects the previously selected element; false selects the filter
        /// match or the first root.
        /// </summary>
        private void BuildInstrumentTree(bool restoreState = false)
        {
            // Before InitializeInstrumentHandler has run, nothing is built.
            if (_handler != null)
            {
                Cursor = Cursors.WaitCursor;

                //stop layouts
                treeViewInstrument.SuspendLayout();
                treeViewInstrument.BeginUpdate();

                // Listeners are removed from the old groups before the elements are replaced;
                // otherwise the discarded groups would keep triggering rebuilds.
                UpdateInstrumentGroupListeners(_treeElements, false);

                // The old element list and all nodes are dropped before the new elements are
                // created.
                _treeElements.Clear();
                treeViewInstrument.Nodes.Clear();

                // build instrument tree elements to match filter criterias
                long instrumentCount;
                long unfilteredInstrumentCount;
                // The two counts are the instruments passing the filters and the total before
                // filtering; both go to the filter info line below.
                _treeElements = _handler.BuildInstrumentTreeElements(_viewStateInstrument, txtFilterInstrument.Text, _treeFilters, true, false, out instrumentCount, out unfilteredInstrumentCount);

                // add favourites folder on the top of instrument tree
                DynamicStoreBranchElement parentFolderElement = null;
                // The favourites folder in the instrument tree uses the tree's grouping, filter
                // text and switches, and folder state slot InstrumentTabIndex.
                _handler.UpdateFavoritesFolderElement(ref parentFolderElement, _viewStateInstrument, txtFilterInstrument.Text, _treeFilters, true, InstrumentTabIndex);
                // The favourites folder is added as the last root element;
                // UpdateFavoritesFolderElement is expected to set it, since the loop below reads
                // its children without a null check.
                _treeElements.Add(parentFolderElement);

                // Listeners go onto every group in the new elements, so changes to any of them
                // stamp a delayed rebuild.
                UpdateInstrumentGroupListeners(_treeElements, true);

                // build dynamic tree nodes and add them to treeView
                var _dynamicNodes = new List<DynamicTreeNode>();
                foreach (DynamicStoreTreeElement element in _treeElements)
                {
                    var branchElement = element as DynamicStoreBranchElement;
                    // Every element is assumed to be a branch; a leaf at the top level would throw
                    // here. Branches with no children get no node.
                    if (branchElement.Children != null && branchElement.Children.Count > 0)
                    {
                        _dynamicNodes.Add(new DynamicTreeNode(element));
                    }
                }
                // Only roots with children become nodes, so an empty category or an empty
                // favourites folder is not shown.
                treeViewInstrument.AddDynamicNodes(_dynamicNodes);
                _dynamicNodes.Clear();
                _dynamicNodes = null;

                // text if filter has been activated.
                infoFilter1.SetInfoText(instrumentCount, unfilteredInstrumentCount,
                                        ClientStation.Strings.FilterShortTextInstrument2, ClientStation.Strings.FilterLongTextInstrument2);

                // Run after the new nodes are in place and before any selection is set.
                treeViewInstrument.CleanUpSelectedNodes();

                // set expand level defined by user state
                ExpandLevel expandLevelCurrent = GetExpandLevel();
                // The level the user chose wins when it is deeper than the level the filter
                // requires.
                if (_lastExpandLevel > expandLevelCurrent)
                {
                    expandLevelCurrent = _lastExpandLevel;
                }

                // Example: with filter text, GetExpandLevel gives ExpandedToExchangeSectors; a
                // stored ExpandedAll is deeper and wins above, but with several roots the branch
                // below sets it back to ExpandedToExchangeSectors.
                if (treeViewInstrument.Nodes.Count > 0)
                {
                    DynamicTreeNode nodeToSelect = null;
                    if (txtFilterInstrument.Text.Length > 0)
                    {
                        // With filter text, the first element matching that text is selected
                        // instead of the first root.
                        DynamicStoreTreeElement element = InstrumentHandler.FindElementFromString(_treeElements, txtFilterInstrument.Text);
                        nodeToSelect = DynamicTreeHelper.GetAndDrillPathToNode(element);
                    }

                    // A single root is never shown collapsed, and a single root with a single
                    // child is fully expanded.
                    if (treeViewInstrument.Nodes.Count == 1)
                    {
                        // A lone root that would show collapsed is opened one level instead.
                        if (expandLevelCurrent == ExpandLevel.CollapsedAll)
                        {
                            expandLevelCurrent = ExpandLevel.ExpandedToExchangeSectors;
                        }
                        // A lone root with a lone child is opened fully, since there is nothing to
                        // choose between.
                        if (((DynamicTreeNode)treeViewInstrument.Nodes[0]).DynamicNodes.Count == 1)
                        {
                            expandLevelCurrent = ExpandLevel.ExpandedAll;
                        }
                    }
                    else if (treeViewInstrument.Nodes.Count > 1 && expandLevelCurrent == ExpandLevel.ExpandedAll)
                    {
                        //menu options from last time app was run
                        expandLevelCurrent = GetExpandLevel();
                    }

                    // Without a filter match the first root is selected.
                    if (nodeToSelect == null)
                    {
                        nodeToSelect = treeViewInstrument.Nodes[0] as DynamicTreeNode;
                    }
                    // SetExpandLevel also stores the level as the user's choice unless
                    // restoreState is true.
                    SetExpandLevel(expandLevelCurrent, nodeToSelect, restoreState);
                }

                // The rebuilt elements are new objects, so alert icons are applied to them again;
                // only the instrument list is repainted here.
                if (Shell.Settings.IsTradeMakerAdvertisingEnabled)
                {
                    UpdateListsIcons(InstrumentList.Instruments, Shell.Settings.IsTradeMakerAdvertisingEnabled, false);
                }

                treeViewInstrument.EndUpdate();
                treeViewInstrument.ResumeLayout();

                treeViewInstrument.EnsureSelectedNodeIsVisible();
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Walks the element tree depth first and adds or removes the change handler on every group
        /// it meets. Adding twice to the same group would attach the handler twice, which
        /// BuildInstrumentTree avoids by removing from the old elements before replacing them.
        /// </summary>
        private void UpdateInstrumentGroupListeners(IEnumerable<DynamicStoreTreeElement> elements, bool addListeners)
        {
            foreach (DynamicStoreTreeElement e in elements)
            {
                var branchElement = e as DynamicStoreBranchElement;
                if (branchElement != null)
                {
                    var groupElement = branchElement as DynamicStoreInstrumentGroupBranchElement;
                    // Elements that are branches but not group branches, or groups without an
                    // InstrumentGroup, are only descended into.
                    if (groupElement != null && groupElement.InstrumentGroup != null)
                    {
                        if (addListeners)
                        {
                            groupElement.InstrumentGroup.InstrumentListChanged += InstrumentGroup_InstrumentListChanged;
                        }
                        else
                        {
                            groupElement.InstrumentGroup.InstrumentListChanged -= InstrumentGroup_InstrumentListChanged;
                        }
                    }

                    // Groups nested inside other branches get the same treatment.
                    if (branchElement.Children != null)
                    {
                        UpdateInstrumentGroupListeners(branchElement.Children, addListeners);
                    }
                }
            }
        }

        /// <summary>
        /// Only stamps the time; timer_Tick does the rebuild, so a burst of group changes gives a
        /// single rebuild.
        /// </summary>
        private void InstrumentGroup_InstrumentListChanged(object sender, EventArgs e)
        {
            _lastTickCountInstrumentTreeInvalidated = Environment.TickCount;
        }

        /// <summary>
        /// Collapsed by default, or exchange/sector level when filter text is present so that
        /// matches can be seen.
        /// </summary>
        private ExpandLevel GetExpandLevel()
        {
            // Starts at the lowest level; the check below raises it when filter text is present.
            var requiredLevel = ExpandLevel.CollapsedAll;
            if (!string.IsNullOrEmpty(txtFilterInstrument.Text) && requiredLevel < ExpandLevel.ExpandedToExchangeSectors)
            {
                requiredLevel = ExpandLevel.ExpandedToExchangeSectors;
            }
            return requiredLevel;
        }

        /// <summary>
        /// Rebuilds the virtual search list from the search text and the shared filters. Every row
        /// is created up front with the element in its Tag, then the list size is set, alert icons
        /// are applied, and non-empty searches are reported to statistics.
        /// </summary>
        private void BuildSearchList()
        {
            Cursor = Cursors.WaitCursor;

            lviSearch.VirtualListSize = 0; // a virtual list's Items cannot be cleared (Mono throws)
            // Repaints the emptied list at once, so old rows disappear before the search runs.
            Refresh();

            // Layout and drawing stay suspended while rows are created and icons applied.
            lviSearch.SuspendLayout();
            lviSearch.BeginUpdate();
            // Rows keep the order BuildSearchElements returns; sorting is left off.
            lviSearch.Sorting = SortOrder.None;

            // The same _treeFilters as the instrument tree decide which asset classes appear.
            List<DynamicStoreInstrumentTreeElement> elements = _handler.BuildSearchElements(txtFilterSearch.Text, _treeFilters);
            // The array is replaced before VirtualListSize is updated; the list is emptied above
            // first so it does not read indexes from the old array.
            _searchListViewItems = new ListViewItem[elements.Count];

            if (elements.Count > 0)
            {
                // One row per element, at the same index as in the element list.
                for (int ii = 0; ii < elements.Count; ii++)
                {
                    DynamicStoreInstrumentTreeElement value = elements[ii];
                    // Text and icon come from the element; the icon may be replaced by an alert
                    // icon just below.
                    var viewItem = new ListViewItem(value.Text, value.ImageIndex)
                    {
                        Tag = value
                    };
                    _searchListViewItems[ii] = viewItem;
                }
            }
            // Setting VirtualListSize is what makes the list read its rows again.
            lviSearch.VirtualListSize = _searchListViewItems.Length; // refresh Listview

            // Only the search list is repainted with alert icons; the other tabs keep theirs.
            if (Shell.Settings.IsTradeMakerAdvertisingEnabled)
            {
                UpdateListsIcons(InstrumentList.Search, Shell.Settings.IsTradeMakerAdvertisingEnabled, false);
            }

            lviSearch.EndUpdate();
            lviSearch.ResumeLayout();

            Cursor = Cursors.Default;

            // Statistics are tracked only after a search with text, whether or not it found
            // anything.
            if (!string.IsNullOrEmpty(txtFilterSearch.Text))
            {
                // Only non-empty searches are reported to statistics, with the search text under
                // the key "Symbol".
                var dict = new Dictionary<string, string>();
                dict.Add("Symbol", txtFilterSearch.Text);
                ModuleStatistics.Track("BuildSearchList", dict);
            }
        }

        /// <summary>
        /// Rebuilds toolbar, instrument tree with selection restore, and search list after a filter
        /// or display mode change; the favourites tab is not rebuilt here.
        /// </summary>
        private void UpdateAllTabs()
        {
            // The toolbar reads the switches first, so its check marks match what the rebuilds
            // use.
            UpdateToolbar();
            BuildInstrumentTree(true);
            BuildSearchList();
        }

        private void SetViewStateInstrument(ViewStates viewState)
        {
            // The level is reset before the rebuild, so the new grouping opens at the default
            // level rather than at one chosen for the old grouping.
            _viewStateInstrument = viewState;
            //reset LastExpandLevel
            ResetLastExpandLevel();
            UpdateToolbar();

            //do not store expand level, as level is resetted if view is changed
            BuildInstrumentTree(true);
            OnModuleStateChanged();
        }

        #region Favorites

        /// <summary>
        /// The instrument tree's favourites folder is always rebuilt; the favourites tab is skipped
        /// when the caller has just updated it itself.
        /// </summary>
        private void UpdateFavorites(bool skipUpdatingFavoritesView)
        {
            // false: the instrument tree's favourites folder uses the tree's filter, grouping and
            // folder slot.
            UpdateFavorites(treeViewInstrument, false);
            if (!skipUpdatingFavoritesView)
            {
                UpdateFavorites(treeViewFavorites, true);
            }
        }

        /// <summary>
        /// Rebuilds the favourites folder inside the given tree in place. An existing root keeps
        /// its node and element and only its children are regenerated; without a root a new node is
        /// added. The folder states saved for this view are then reapplied.
        /// </summary>
        private void UpdateFavorites(DynamicTreeView tree, bool favouritesConfigMode)
        {
            // Before InitializeInstrumentHandler has run, neither favourites view is touched.
            if (_handler == null)
            {
                return;
            }
            string filterString;
            InstrumentFilterSettings filterSettings;
            ViewStates viewState;
            int markFolderForViewRestore;
            // Config mode is the favourites tab: no filter, grouped by exchange, folder state slot
            // 1; otherwise the instrument tab's filter, view and slot 0 are used.
            if (favouritesConfigMode)
            {
                filterString = "";
                filterSettings = null;
                viewState = ViewStates.ByExchange;
                markFolderForViewRestore = 1;
            }
            else
            {
                filterString = txtFilterInstrument.Text;
                filterSettings = _treeFilters;
                viewState = _viewStateInstrument;
                markFolderForViewRestore = InstrumentTabIndex;
            }

            // find old root
            DynamicTreeNode rootDynamicNode = InstrumentHandler.GetFavouriteTopFolder(tree);
            // Stays null when the tree has no favourites root yet; UpdateFavoritesFolderElement
            // then fills it.
            DynamicStoreBranchElement parentFolderElement = null;

            if (rootDynamicNode != null)
            {
                parentFolderElement = rootDynamicNode.DynamicStoreElement as DynamicStoreBranchElement;
                // The old child nodes are cleared before the element is rebuilt, so none of them
                // survive into the new folder.
                rootDynamicNode.DynamicNodes.Clear();

                //rebuild element
                _handler.UpdateFavoritesFolderElement(ref parentFolderElement, viewState, filterString, filterSettings, true, markFolderForViewRestore);
                // Called after the element has been rebuilt, so the node works from the updated
                // children.
                rootDynamicNode.UpdateDynamicBehaviour();

                //remove empty root
                if (!favouritesConfigMode && rootDynamicNode.DynamicNodes.Count == 0)
                {
                    // In the instrument tree an empty favourites folder disappears; in the
                    // favourites tab the root stays even when empty.
                    rootDynamicNode.Remove();
                }
            }
            else
            {
                //rebuild element
                _handler.UpdateFavoritesFolderElement(ref parentFolderElement, viewState, filterString, filterSettings, true, markFolderForViewRestore);

                //adding node if children present, or in edit mode
                if (favouritesConfigMode || (parentFolderElement.Children != null && parentFolderElement.Children.Count >= 0))
                {
                    // The new root node wraps the element returned by the handler.
                    rootDynamicNode = new DynamicTreeNode(parentFolderElement);
                    tree.AddDynamicNodes(rootDynamicNode);
                }
            }


            //fav list. update icon. high trade idea.
            if (Shell.Settings.IsTradeMakerAdvertisingEnabled)
            {
                // Only favourites are repainted with alert icons here, in both trees.
                UpdateListsIcons(InstrumentList.Favourites, Shell.Settings.IsTradeMakerAdvertisingEnabled, false);
            }

            // restore favorite state
            if (rootDynamicNode != null && !parentFolderElement.Collapsed)
            {
                // The root is opened only when its stored state is expanded; its sub-folders are
                // then opened from their own states.
                rootDynamicNode.Expand();
                RestoreFolderStates(rootDynamicNode.DynamicNodes);

            }
        }

        /// <summary>
        /// Re-expands sub-folders whose stored state is expanded, one level at a time;
        /// ResetDynamicBehaviour runs first so that the children are created before Expand.
        /// </summary>
        private static void RestoreFolderStates(TreeNodeCollection nodes)
        {
            if (nodes != null && nodes.Count > 0)
            {
                foreach (DynamicTreeNode node in nodes)
                {
                    var favoriteElement = node.DynamicStoreElement as DynamicStoreBranchElement;
                    if (favoriteElement != null && !favoriteElement.Collapsed)
                    {
                        // ResetDynamicBehaviour runs before Expand so the children exist when the
                        // node opens.
                        node.ResetDynamicBehaviour();
                        node.Expand();
                        RestoreFolderStates(node.DynamicNodes);
                    }
                }
            }
        }
        /// <summary>
        /// Used after every favourites edit: rebuilds the local views when something changed and
        /// always raises GroupsDataUpdated for the shell. The two change flags only decide whether
        /// local views are rebuilt; they are not sent on.
        /// </summary>
        private void SendFavoriteUpdated(bool folderUpdated, bool nodeUpdated, bool skipUpdatingFavoritesView)
        {
            // skipUpdatingFavoritesView is passed through, so a label rename does not rebuild the
            // favourites tab it happened in.
            if (folderUpdated || nodeUpdated)
            {
                UpdateFavorites(skipUpdatingFavoritesView);
            }
            // Other modules are notified even when nothing changed locally.
            Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.GroupsDataUpdated, null));
        }
        #endregion

        #region Module Instruments

        /// <summary>
        /// Collects instruments depth first: an instrument node adds its instrument, a branch node
        /// adds everything under its element's children, or under its child nodes when it has no
        /// branch element. Nothing is removed from the list, so selecting a folder and an
        /// instrument inside it adds that instrument twice.
        /// </summary>
        private void GetInstrumentsBelowTreeNodes(IList nodes, ref List<InstrumentData> list)
        {
            // Accepts any IList of tree nodes; entries of other node types are skipped.
            foreach (TreeNode node in nodes)
            {
                var dynamicTreeNode = node as DynamicTreeNode;
                if (dynamicTreeNode != null)
                {
                    var instrumentTreeElement = dynamicTreeNode.DynamicStoreElement as DynamicStoreInstrumentTreeElement;
                    var branchElement = dynamicTreeNode.DynamicStoreElement as DynamicStoreBranchElement;

                    // Instrument elements are checked before branches, so an instrument node never
                    // descends further.
                    if (instrumentTreeElement != null)
                    {
                        list.Add(instrumentTreeElement.Instrument);
                    }
                    else if (dynamicTreeNode.DynamicNodes.Count > 0)
                    {
                        // Branch elements are walked through their element children rather than
                        // through the nodes.
                        if (branchElement != null)
                        {
                            //branchElement.Children can be null as they can be inserted into the dynamic nodes
                            GetInstrumentsBelowElement(branchElement.Children, ref list);
                        }
                        else
                        {
                            // Nodes without a branch element are walked through their child nodes
                            // instead.
                            GetInstrumentsBelowTreeNodes(dynamicTreeNode.DynamicNodes, ref list);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Element version of the walk above: instruments are added and branches descended into,
        /// with a null child list treated as empty.
        /// </summary>
        private static void GetInstrumentsBelowElement(IEnumerable<DynamicStoreTreeElement> elements, ref List<InstrumentData> list)
        {
            if (elements == null) return;

            foreach (DynamicStoreTreeElement element in elements)
            {
                var branchElement = element as DynamicStoreBranchElement;
                var instrumentTreeElement = element as DynamicStoreInstrumentTreeElement;
                if (instrumentTreeElement != null)
                {
                    list.Add(instrumentTreeElement.Instrument);
                }
                else
                {
                    //branchElement.Children can be null as they can be inserted into the dynamic nodes
                    if (branchElement != null)
                    {
                        GetInstrumentsBelowElement(branchElement.Children, ref list);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the selected row indexes to instruments through _searchListViewItems; rows without
        /// an instrument element are skipped, so the result can be shorter than the selection.
        /// </summary>
        private List<InstrumentData> GetSelectedSearchInstruments()
        {
            // Sized to the selection count, the largest the result can be.
            var instrumentDataList = new List<InstrumentData>(lviSearch.SelectedIndices.Count);
            foreach (int index in lviSearch.SelectedIndices)
            {
                // Get the InstrumentData from the index.
                InstrumentData instrument = GetInstrumentElement(_searchListViewItems[index])?.Instrument;

                // Rows whose Tag holds no instrument element add nothing.
                if (instrument != null)
                {
                    instrumentDataList.Add(instrument);
                }
            }
            return instrumentDataList;
        }

        /// <summary>
        /// Returns the element stored in a search row's Tag, or null for a null row or a Tag of
        /// another type.
        /// </summary>
        private static DynamicStoreInstrumentTreeElement GetInstrumentElement(ListViewItem item)
        {
            if (item == null)
            {
                return null;
            }
            return item.Tag as DynamicStoreInstrumentTreeElement;
        }

        /// <summary>
        /// Forwards a selection to linked modules through the delayed notifier, then reports a
        /// module state change so the linking state follows the click.
        /// </summary>
        private void InstrumentSelected(InstrumentContract instrumentContract)
        {
            // Selection changes during setup are not sent to other modules.
            if (!IsInitialized)
            {
                return;
            }
            if (_instrumentNotifier == null)
            {
                return;
            }
            // The contract may be null, for example after clicking a folder; it is forwarded as it
            // is.
            _instrumentNotifier.Notify(instrumentContract, ClientStationEvent.SetInstrument, Host, this);
            OnModuleStateChanged();
        }

        /// <summary>
        /// Every state change notification passes through here, so none reach the shell before
        /// setup ends.
        /// </summary>
        private void OnModuleStateChanged()
        {
            if (_instrumentTreeLoaded)
            {
                ClientStation.Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ModuleStateChanged, null));
            }
        }

        #endregion Module Instruments

        #region FolderState

        /// <summary>
        /// Records a folder's expanded or collapsed state both on the live element and on the
        /// stored favourite folder of the same name. Example: collapsing folder X in the favourites
        /// tab writes Collapsed into slot 1 and leaves slot 0, the instrument tree's, untouched.
        /// </summary>
        private void SetFavouriteElementFolderState(DynamicTreeNode node, bool expanded, int viewIx)
        {
            if (node != null)
            {
                // Instrument nodes have no branch element and record nothing.
                var folderElement = node.DynamicStoreElement as DynamicStoreBranchElement;

                if (folderElement != null)
                {
                    // The live element changes at once, so an in-place rebuild keeps the state
                    // even without a stored folder.
                    folderElement.Collapsed = ! expanded;
                    // The stored folder is found by the node's text; folders whose text does not
                    // name a favourite folder keep only the live state.
                    InstrumentHandler.FavoriteFolderElement favFolder = _handler.FindFavoriteFolder(folderElement.Text);
                    if (favFolder != null)
                    {
                        // Both the live element and the stored favourite folder state are updated,
                        // so the state survives a rebuild.
                        favFolder.State[viewIx] = expanded ? FolderState.Expanded : FolderState.Collapsed;
                    }
                }
            }
        }

        #endregion FolderState

        #region TradeMaker Handling

        private void CreateTradeMakerSupport()
        {
            // Created only once and only when the TradeMaker feature is on; a failed first refresh
            // is logged and leaves the support object in place.
            if (_tradeMakerSupport == null
                && Shell.IsFeatureEnabled(ClientStationFeature.TradeMaker)
                )
            {
                // The support object comes from the service provider.
                _tradeMakerSupport = ServiceProvider.GetService<ITradeMakerSupport>();
                try
                {
                    // The callback is tradeMakerSupport_TradeIdeaListUpdated, which fills the icon
                    // dictionary.
                    _tradeMakerSupport.RefreshTradeIdeaList(tradeMakerSupport_TradeIdeaListUpdated);
                }
                catch (Exception ex)
                {
                    if (Util.IsCriticalException(ex)) throw;
                    ClientStation.Log.Error("Failed to refresh trade idea list", ex);
                }
            }
        }

        #region Animation
        /// <summary>
        /// Attaches Shell_TimerFlash unless it is attached already; called when ideas change and
        /// when advertising is switched on.
        /// </summary>
        private void StartFlashTimer()
        {
            _tradeRecommendationIconTicker = 0;
            // The ticker is reset on every start, so a running animation restarts its count; the
            // flag stops a second subscription.
            if (!_timerFlashSubscribed)
            {
                _timerFlashSubscribed = true;
                ClientStation.Shell.TimerFlash += Shell_TimerFlash;
            }
        }

        /// <summary>
        /// Detaches the flash handler and repaints using the current setting; when advertising was
        /// turned off, that pass shows plain icons everywhere.
        /// </summary>
        private void StopFlashTimer()
        {
            ClientStation.Shell.TimerFlash -= Shell_TimerFlash;
            _timerFlashSubscribed = false;
            // A full non-flash pass, so the cached element lists are also rebuilt.
            UpdateListsIcons(InstrumentList.All, Shell.Settings.IsTradeMakerAdvertisingEnabled, false);
        }
        #endregion

        #region List Update and Sort
        /// <summary>
        /// Adds an entry for each valid instrument in the filtered trade ideas, refreshes their
        /// update states, then works out their icons; runs under the same lock that
        /// UpdateListsIcons tries to take.
        /// </summary>
        private void UpdateInstrumentElementInfoDictionary()
        {
            try
            {
                // A blocking Enter, unlike the TryEnter in UpdateListsIcons, so this update always
                // runs and icon passes started meanwhile are skipped.
                Monitor.Enter(_instrumentElementInfoDict);
                // Entries are only added here; instruments whose ideas vanish keep their entries
                // and are handled through their update state.
                foreach (TradeIdea tradeIdea in _tradeIdeaListFiltered)
                {
                    InstrumentData instrument = Shell.Instruments.GetInstrument(tradeIdea.Instrument);

                    // The check uses the trade idea's symbol and the insert uses the looked-up
                    // instrument's symbol; if these differ, Add can throw on a duplicate key,
                    // which the catch below logs.
                    if (instrument.IsValid && !_instrumentElementInfoDict.ContainsKey(tradeIdea.Instrument.Symbol))
                    {
                        _instrumentElementInfoDict.Add(instrument.Symbol, new InstrumentElementInfo(instrument));
                    }
                }

                // Sets each entry's update state and idea list from the filtered ideas before the
                // icons are worked out below.
                UpdateTradeMakerInfos();

                foreach (InstrumentElementInfo element in _instrumentElementInfoDict.Values)
                {
                    int iconIndex;
                    // Decides the alert from the ideas just stored by UpdateTradeMakerInfos.
                    bool intentAlert = GetInstrumentState(element, out iconIndex);
                    // The plain icon comes from the instrument alone.
                    element.InstrumentIconIndex = UIHelper.GetInstrumentIconIndex(element.Instrument);
                    // AlertIconIndex falls back to the plain instrument icon when no idea is
                    // unworked, so using it never shows an alert by mistake.
                    element.AlertIconIndex = intentAlert ? iconIndex : element.InstrumentIconIndex;
                    element.InAlert = intentAlert;
                }
            }
            catch (Exception ex)
            {
                if (Util.IsCriticalException(ex)) throw;
                ClientStation.Log.Warn("InstrumentExplorer.UpdateInstrumentElementInfoDictionary error", ex);
            }
            finally
            {
                Monitor.Exit(_instrumentElementInfoDict);
            }
        }

        /// <summary>
        /// Writes alert or plain icons onto every element showing an instrument from the
        /// dictionary, in the lists named by listsToUpdate. showTM2Icons true shows alert icons for
        /// entries in alert, false shows plain icons; flashing marks an animation pass. When the
        /// lock is busy the pass is skipped, not delayed.
        /// </summary>
        private void UpdateListsIcons(InstrumentList listsToUpdate, bool showTM2Icons, bool flashing)
        {
            // Set only by TryEnter, so the finally block knows whether to release the lock.
            bool lockTaken = false;
            try
            {
                // TryEnter rather than Enter: if the dictionary is being rebuilt, this icon pass
                // is skipped instead of blocking the UI thread.
                Monitor.TryEnter(_instrumentElementInfoDict, ref lockTaken);
                // A skipped pass is not retried here; the next update or flash event repaints.
                if (!lockTaken)
                {
                    return;
                }

                // A full non-flash pass clears each entry's cached element list first, because the
                // trees may have been rebuilt and the old elements are stale; UpdateNodeIcon fills
                // the lists again.
                if(!flashing && listsToUpdate == InstrumentList.All)
                {
                    foreach (InstrumentElementInfo instrumentElementInfo in _instrumentElementInfoDict.Values)
                    {
                        instrumentElementInfo.InstrumentElements.Clear();
                    }
                }

                // Each entry is applied to every chosen list in turn.
                foreach (InstrumentElementInfo instrumentElementInfo in _instrumentElementInfoDict.Values)
                {
                    // During flashing, entries already in the Below state are skipped, so only
                    // newly inserted or changed ideas flash.
                    if (!(flashing && instrumentElementInfo.UpdateType == TradeIdeaUpdateType.Below))
                    {
                        if (instrumentElementInfo.UpdateType != TradeIdeaUpdateType.Present && instrumentElementInfo.UpdateType != TradeIdeaUpdateType.Inserted &&
                            instrumentElementInfo.UpdateType != TradeIdeaUpdateType.Below)
                        {
                            // This overwrites the parameter for every later entry in the loop too,
                            // not only the current one, so entry order changes the result.
                            showTM2Icons = false;
                        }

                        //instruments node
                        if ((listsToUpdate & InstrumentList.Instruments) > 0)
                        {
                                // The walk over _treeElements also reaches the favourites folder
                                // appended to them, so that folder is repainted here as well.
                                UpdateNodesIcon(_treeElements, instrumentElementInfo, showTM2Icons);
                        }

                        //favourites
                        if ((listsToUpdate & InstrumentList.Favourites) > 0)
                        {
                            // The favourites tab is repainted from its root node's element.
                            DynamicTreeNode rootDynamicNode = InstrumentHandler.GetFavouriteTopFolder(treeViewFavorites);
                            if (rootDynamicNode != null)
                            {
                                UpdateNodeIcon(rootDynamicNode.DynamicStoreElement, instrumentElementInfo, showTM2Icons);
                            }

                            // The instrument tree's favourites folder is repainted here too, so
                            // with both bits set it is visited twice.
                            rootDynamicNode = InstrumentHandler.GetFavouriteTopFolder(treeViewInstrument);
                            if (rootDynamicNode != null)
                            {
                                UpdateNodeIcon(rootDynamicNode.DynamicStoreElement, instrumentElementInfo, showTM2Icons);
                            }
                        }

                        //search list
                        if ((listsToUpdate & InstrumentList.Search) > 0)
                        {
                            // Set when any row changed, so the list repaints once after the loop.
                            bool needsUpdate = false;
                            // Every row is checked against the current entry, so the work grows
                            // with rows times entries.
                            foreach (ListViewItem item in _searchListViewItems)
                            {
                                // Rows whose Tag is not an instrument element give null, which
                                // UpdateNodeIcon ignores.
                                var instrumentTreeElement = item.Tag as DynamicStoreInstrumentTreeElement;

                                // UpdateNodeIcon returns true only when this search item matches
                                // the entry's instrument; only then is the list item's own
                                // ImageIndex compared and changed.
                                if (UpdateNodeIcon(instrumentTreeElement, instrumentElementInfo, showTM2Icons))
                                {
                                    // Set only when the row's icon actually changed.
                                    bool updateItem = false;
                                    if (showTM2Icons && instrumentElementInfo.InAlert)
                                    {
                                        if (item.ImageIndex != instrumentElementInfo.AlertIconIndex)
                                        {
                                            item.ImageIndex = instrumentElementInfo.AlertIconIndex;
                                            updateItem = true;
                                        }
                                    }
                                    else if (item.ImageIndex != instrumentElementInfo.InstrumentIconIndex)
                                    {
                                        item.ImageIndex = instrumentElementInfo.InstrumentIconIndex;
                                        updateItem = true;
                                    }
                                    if (updateItem)
                                    {
                                        // Only the changed item's bounds are invalidated, and a
                                        // single Update is issued after the loop.
                                        lviSearch.Invalidate(item.Bounds);
                                        needsUpdate = true;
                                    }
                                }
                            }
                            // One Update call repaints all the invalidated row areas together.
                            if (needsUpdate)
                            {
                                lviSearch.Update();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (Util.IsCriticalException(ex)) throw;
                ClientStation.Log.Warn("InstrumentExplorer.UpdateListsWithTM2Icon error", ex);
            }
            finally
            {
                // Monitor.Exit runs only when TryEnter above took the lock.
                if (lockTaken)
                {
                    Monitor.Exit(_instrumentElementInfoDict);
                }
            }
        }

        /// <summary>
        /// Applies one entry to every element in a list; a null list does nothing.
        /// </summary>
        private void UpdateNodesIcon(IEnumerable<DynamicStoreTreeElement> elements, InstrumentElementInfo instrumentElementInfo, bool showTM2Icons)
        {
            if (elements != null)
            {
                foreach (DynamicStoreTreeElement e in elements)
                {
                    UpdateNodeIcon(e, instrumentElementInfo, showTM2Icons);
                }
            }
        }

        /// <summary>
        /// Returns true only when the element is an instrument matching the entry's instrument;
        /// branches are searched recursively and always return false.
        /// </summary>
        private bool UpdateNodeIcon(DynamicStoreTreeElement element, InstrumentElementInfo instrumentElementInfo, bool showTM2Icons)
        {
            bool hasContent = false;
            if (element != null)
            {
                // Instrument elements are matched directly; any other element is treated as a
                // possible folder.
                var instrumentElement = element as DynamicStoreInstrumentTreeElement;

                if (instrumentElement != null)
                {
                    // Matching uses _instrumentSymbolCondition: same Uic and at least one shared
                    // type bit.
                    if (_instrumentSymbolCondition(instrumentElement.Instrument, instrumentElementInfo.Instrument))
                    {
                        // Each element is listed once per entry; the list is emptied by full
                        // non-flash passes in UpdateListsIcons.
                        if (!instrumentElementInfo.InstrumentElements.Contains(instrumentElement))
                        {
                            instrumentElementInfo.InstrumentElements.Add(instrumentElement);
                        }
                        UpdateInstrumentNode(instrumentElement, instrumentElementInfo, showTM2Icons);
                        hasContent = true;
                    }
                }
                else
                {
                    // Branches are searched recursively; their result does not change the return
                    // value.
                    var folderElement = element as DynamicStoreBranchElement;
                    if (folderElement != null)
                    {
                        UpdateNodesIcon(folderElement.Children, instrumentElementInfo, showTM2Icons);
                    }
                }
            }
            return hasContent;
        }

        /// <summary>
        /// Sets the element's icon and, when the element has a node, copies it to the node's normal
        /// and selected image so the icon does not change when the node is selected. The tooltip is
        /// refreshed from the element as well.
        /// </summary>
        private static void UpdateInstrumentNode(DynamicStoreInstrumentTreeElement instrumentElement, InstrumentElementInfo instrumentElementInfo, bool showTM2Icons)
        {
            // The alert icon is used only when alerts are wanted and the entry is in alert.
            if (showTM2Icons && instrumentElementInfo.InAlert)
            {
                instrumentElement.ImageIndex = instrumentElementInfo.AlertIconIndex;
            }
            else
            {
                instrumentElement.ImageIndex = instrumentElementInfo.InstrumentIconIndex;
            }
            // Elements without a node keep the index on the element only.
            if (instrumentElement.Node != null)
            {
                instrumentElement.Node.ImageIndex = instrumentElement.ImageIndex;
                instrumentElement.Node.SelectedImageIndex = instrumentElement.ImageIndex;
                instrumentElement.Node.ToolTipText = instrumentElement.ToolTipText;
            }
        }        
        #endregion

        #region TM Starter
        /// <summary>
        /// Opens the add-position module for one instrument, chosen from the instrument's preferred
        /// type, in front of other windows.
        /// </summary>
        private void LaunchTradeTicket(InstrumentData instrument)
        {
            var moduleParameters = new ModuleParameters();
            moduleParameters.Instruments.Add(instrument);
            // false is passed as the second argument to GetAddPositionModuleName in every case.
            string moduleName = ModuleNames.GetAddPositionModuleName(InstrumentData.GetPreferredInstrumentType(instrument.Type), false);
            Shell.LaunchModule(moduleName, moduleParameters, LaunchState.OnTop, ModuleStatistics, Helpers.ModuleLaunchHelper.LocationOf(this));
        }
        #endregion TM Starter

        /// <summary>
        /// Creates/Updates the Dictionary with TradeMaker informations
        /// </summary>
        private void UpdateTradeMakerInfos()
        {
            // Sets an update state per entry by comparing its stored ideas with the current New
            // ideas for its instrument, then stores the current ones. First sight gives Inserted;
            // the next update turns Inserted into Below; an idea id not stored before gives
            // Inserted again; all ideas gone gives Removed; other differences give Present.
            foreach (InstrumentElementInfo instrumentElementInfo in _instrumentElementInfoDict.Values)
            {
                // The instrument this entry was created for.
                InstrumentData id = instrumentElementInfo.Instrument;
                // Matching uses reference equality of the instrument objects, so it depends on
                // GetInstrument returning the same instance for the same instrument.
                TradeIdeaList tempTrIdList = _tradeIdeaListFiltered.FindAll(ti => ti.Instrument != null && id != null && ti.Instrument == id && ti.State == TradeIdeaState.New);

                //Set Update status
                if (instrumentElementInfo.UpdateType == TradeIdeaUpdateType.None)
                {
                    // Example: ideas 7 and 8 arrive for an instrument. First update: None becomes
                    // Inserted. Next update with the same ideas: Inserted becomes Below and none
                    // of the checks below changes it. If idea 9 then appears, it is not among 7
                    // and 8, so the state is Inserted again.
                    instrumentElementInfo.UpdateType = TradeIdeaUpdateType.Inserted;
                }
                else
                {
                    // Inserted lasts one update; from Below, only the checks below change the
                    // state.
                    if (instrumentElementInfo.UpdateType == TradeIdeaUpdateType.Inserted)
                    {
                        instrumentElementInfo.UpdateType = TradeIdeaUpdateType.Below;
                    }
                    // Becomes true when any current idea's id is missing from the stored list, and
                    // the search stops there.
                    bool tradeIdeaChanged = false;
                    foreach (TradeIdea tradeIdeaTemp in tempTrIdList)
                    {
                        tradeIdeaChanged = true;
                        foreach (TradeIdea tradeIdeaInfo in instrumentElementInfo.TradeIdeaList)
                        {
                            if (tradeIdeaTemp.Id == tradeIdeaInfo.Id)
                            {
                                tradeIdeaChanged = false;
                                break;
                            }
                        }
                        if (tradeIdeaChanged)
                        {
                            break;
                        }
                    }
                    if (tradeIdeaChanged)
                    {
                        // is set if old trade idea was worked on before update
                        instrumentElementInfo.UpdateType = TradeIdeaUpdateType.Inserted;
                    }
                    else if (instrumentElementInfo.TradeIdeaList.Count > 0 && tempTrIdList.Count == 0)
                    {
                        // Example: stored ideas 7 and 8, none current: Removed.
                        instrumentElementInfo.UpdateType = TradeIdeaUpdateType.Removed;
                    }
                    else if (!CompareTradeIdeaListWithState(instrumentElementInfo.TradeIdeaList, tempTrIdList))
                    {
                        // Example: stored 7 and 8, current only 7: no new id and not empty, but
                        // the counts differ, so Present.
                        instrumentElementInfo.UpdateType = TradeIdeaUpdateType.Present;
                    }
                }
                // Update TM worked instruments list
                instrumentElementInfo.TradeIdeaList = tempTrIdList;
            }
        }

        /// <summary>
        /// Two lists count as equal only if they have the same size and each old idea is either the
        /// same object as its new counterpart or has only moved from not worked on to worked on;
        /// that transition alone does not count as a change.
        /// </summary>
        private static bool CompareTradeIdeaListWithState(TradeIdeaList trl1, TradeIdeaList trl2)
        {
            if (trl1.Count != trl2.Count)
                return false;

            // Every old idea is looked up by id in the new list.
            foreach (TradeIdea trOld in trl1)
            {
                // Find by id is assumed to succeed when the counts match; a missing id gives a
                // null trNew, which then throws on UserState.
                TradeIdea trNew = trl2.Find(trOld.Id);
                // Example: old idea 5 not worked on and new idea 5 worked on passes; the reverse
                // makes the lists differ.
                if (trOld != trNew)
                {
                    if (!(((trOld.UserState & TradeIdeaUserState.Workedon) == 0) &&
                          ((trNew.UserState & TradeIdeaUserState.Workedon) != 0)))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false when either list is null, so the first update, with no stored list, always
        /// goes through.
        /// </summary>
        private static bool CompareTradeIdeaList(TradeIdeaList trl1, TradeIdeaList trl2)
        {
            bool same = false;
            if (trl1 != null && trl2 != null)
            {
                if (trl1.Count == trl2.Count)
                {
                    same = true;
                    foreach (TradeIdea trOld in trl1)
                    {
                        // Equality is by object identity after the id lookup, so a list of new
                        // objects with the same ids counts as different.
                        TradeIdea trNew = trl2.Find(trOld.Id);
                        if (trOld != trNew)
                        {
                            same = false;
                            break;
                        }
                    }
                }
            }
            return same;
        }
        /// <summary>
        /// An instrument is in alert while at least one of its ideas has not been worked on.
        /// iconIndex is the intent-alert icon whenever the instrument is set, and -1 otherwise.
        /// </summary>
        private static bool GetInstrumentState(InstrumentElementInfo instrumentElementInfo, out int iconIndex)
        {
            bool intentAlert = false;
            iconIndex = -1;
            if (instrumentElementInfo.Instrument != null)
            {
                // The alert icon index is worked out even when the instrument turns out not to be
                // in alert.
                iconIndex = UIHelper.GetInstrumentIconIndex(instrumentElementInfo.Instrument, ContractIconType.IntentAlert);
                if (instrumentElementInfo.TradeIdeaList.Count > 0)
                {
                    foreach (TradeIdea ti in instrumentElementInfo.TradeIdeaList)
                    {
                        // One idea without the worked-on flag is enough for an alert.
                        if ((ti.UserState & TradeIdeaUserState.Workedon) == 0)
                        {
                            intentAlert = true;
                            break;
                        }
                        
                    }
                }
            }
            return intentAlert;
        }
        /// <summary>
        /// An instrument counts as open when it has at least one trade idea in the icon dictionary.
        /// </summary>
        private bool GetInstrumentOpen(Dalneza.Mits2.Communication.Clients.Instrument instrument)
        {
            InstrumentElementInfo openInstrument = null;

            // Looked up by symbol, the key the dictionary is filled with; instruments without an
            // entry are not open.
            if(_instrumentElementInfoDict.ContainsKey(instrument.Symbol))
            {
                openInstrument = _instrumentElementInfoDict[instrument.Symbol];
            }

            if (openInstrument != null && openInstrument.TradeIdeaList.Count > 0)
            {
                return true;
            }

            return false;
        }

        private static string GetModuleName()
        {
            // Name passed to the module menu helper as the TradeMaker dialog for the open-ideas
            // check.
            return "Trade.All.TradeMakerDialog";
        }

        /// <summary>
        /// Builds a contract from an instrument node; returns null for no node, a folder node, or
        /// an element without an instrument.
        /// </summary>
        private static InstrumentContract GetSelectedInstrumentContract(DynamicTreeNode dynamicSelectedNode)
        {
            InstrumentContract contract = null;
            InstrumentData data = null;
            if (dynamicSelectedNode != null)
            {
                var instrumentElement = dynamicSelectedNode.DynamicStoreElement as DynamicStoreInstrumentTreeElement;
                if (instrumentElement != null)
                {
                    data = instrumentElement.Instrument;
                }
            }

            if (data != null)
            {
                contract = new InstrumentContract(data, null);
            }

            return contract;
        }
        #endregion

        #region Drag and Drop

        // Check Instrument Group
        private static bool IsInstrumentGroupOrCollection(IList nodes, ref InstrumentGroup ig, ref InstrumentGroupCollection igc)
        {
            // Only a single selected node can stand for a group or collection; any other count is
            // treated as plain instruments.
            if (nodes.Count != 1)
            {
                return false;
            }
            // The one selected entry must be a dynamic tree node whose element is a branch.
            var selectedTreeNode = nodes[0] as DynamicTreeNode;
            if (selectedTreeNode != null)
            {
                var treeNodeElementBranch = selectedTreeNode.DynamicStoreElement as DynamicStoreBranchElement;
                if (treeNodeElementBranch != null)
                {
                    var instrumentGroupBranch = treeNodeElementBranch as DynamicStoreInstrumentGroupBranchElement;
                    var instrumentGroupCollectionBranch = treeNodeElementBranch as DynamicStoreInstrumentGroupCollectionBranchElement;
                    // Both the element type and the element's class must agree; only the final
                    // else below clears both outputs, the earlier false returns leave them as the
                    // caller passed them.
                    if (treeNodeElementBranch.ElementType == ElementType.InstrumentGroupCollection && instrumentGroupCollectionBranch != null)
                    {
                        igc = instrumentGroupCollectionBranch.InstrumentGroupCollection;
                        ig = null;
                    }
                    else if (treeNodeElementBranch.ElementType == ElementType.InstrumentGroup && instrumentGroupBranch != null)
                    {
                        ig = instrumentGroupBranch.InstrumentGroup;
                        igc = null;
                    }
                    else
                    {
                        ig = null;
                        igc = null;
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        #region Paste

        /// <summary>
        /// Every path that adds instruments to favourites goes through here; callers refresh the
        /// views themselves afterwards.
        /// </summary>
        private void PasteSelected(IEnumerable<InstrumentData> instruments, string parentFolder)
        {
            _handler.AddInstrumentToFavorite(instruments, parentFolder, true);
        }

        /// <summary>
        /// Pastes clipboard instruments into favourites. The target is the selected user folder,
        /// the parent folder of a selected contract, or the default new folder when nothing or
        /// another type is selected. Option series are replaced by their roots, as for a drop.
        /// </summary>
        private void PasteClipBoard()
        {
            var selectedNode = treeViewFavorites.SelectedNode as DynamicTreeNode;
            DynamicStoreTreeElement elementDb;
            // elementDb receives the selected node's element, used for the folder name below.
            ElementType type = DynamicTreeHelper.GetNodeElementType(selectedNode, out elementDb);

            // No paste while a label is being edited, into the fixed root folder, or onto an
            // instrument directly under it.
            if (selectedNode != null)
            {
                if (selectedNode.IsEditing)
                {
                    return;
                }
                // cannot paste into base root folder
                if (type == ElementType.FolderBase)
                {
                    return;
                }
                if (DynamicStoreInstrumentTreeElement.IsElementTypeInstrument(type) && selectedNode.Parent != null)
                {
                    ElementType parentType = DynamicTreeHelper.GetNodeElementType(selectedNode.Parent as DynamicTreeNode);
                    if (parentType == ElementType.FolderBase)
                    {
                        return;
                    }
                }
            }

            // Clipboard data without persist objects fails to populate and nothing is pasted.
            var dragAssist = new DragAssist();
            if (dragAssist.PopulateFromDataObject(Clipboard.GetDataObject()))
            {
                string folderToInsertInto;
                // Undefined, for example with no selection, uses the default folder.
                if (type != ElementType.Undefined)
                {
                    // An empty text is used when the element is missing.
                    string elementText = elementDb != null ? elementDb.Text : "";
                    if (type == ElementType.FolderFavorites)
                    {
                        folderToInsertInto = elementText;
                    }
                    else if (type == ElementType.Contract)
                    {
                        // Pasting onto a top-level contract, with no parent folder, is ignored.
                        if (selectedNode != null)
                        {
                            if (selectedNode.Parent != null)
                            {
                                folderToInsertInto = selectedNode.Parent.Text;
                            }
                            else
                            {
                                return;
                            }
                        }
                        else
                        {
                            folderToInsertInto = ClientStation.Strings.InstrumentTreeNewFolder;
                        }
                    }
                    else
                    {
                        // Any other selected type, such as an alert entry, sends the paste to the
                        // default folder.
                        folderToInsertInto = ClientStation.Strings.InstrumentTreeNewFolder;
                    }
                }
                else
                {
                    folderToInsertInto = ClientStation.Strings.InstrumentTreeNewFolder;
                }

                IList<InstrumentPersistData> persistDataList = dragAssist.DragList;
                // Same conversion as a drop: persist data to instruments in the client's trade
                // region, then option series to their roots.
                InstrumentDataList instrumentDataList = _handler.GetInstruments(persistDataList, Shell.ClientTradePreferences.TradeRegion, InstrumentTypes.All, InstrumentOptions.ReplaceOption);
                instrumentDataList = ReplaceAnyOptionsWithTheirRoot(instrumentDataList);
                // Nothing is added when no item resolved to an instrument.
                if (instrumentDataList.Count > 0)
                {
                    PasteSelected(instrumentDataList, folderToInsertInto);
                }
            }
        }

        #endregion Paste

        #region CopyToClipboard

        /// <summary>
        /// Places the active tab's selection on the clipboard: a single group or collection node
        /// goes as one persist item, anything else as the instruments below the selection.
        /// </summary>
        private void CopyClipBoard(bool usingKeyboard = false)
        {
            switch (tabControlInstrument.SelectedIndex)
            {
                case InstrumentTabIndex:
                    // The selection is copied into a list so the clipboard work does not loop over
                    // the control's live collection.
                    var selectedNodes = new List<DynamicTreeNode>(treeViewInstrument.SelectedNodes);
                    InstrumentGroup instrumentGroup = null;
                    InstrumentGroupCollection instrumentGroupCollection = null;
                    // A single group or collection node is copied as the group itself, not as its
                    // instruments.
                    if (IsInstrumentGroupOrCollection(selectedNodes, ref instrumentGroup, ref instrumentGroupCollection))
                    {
                        if (instrumentGroup != null)
                        {
                            var dragAssist = new DragAssist();

                            // store instrument group as persist data to the drag list
                            dragAssist.Add(instrumentGroup.GetPersistData(InstrumentHandler.InstrumentOptionsFromDisplayMode(Shell.InstrumentDisplayMode)));

                            dragAssist.DoClipboard();
                        }
                        else if (instrumentGroupCollection != null)
                        {

                            var dragAssist2 = new DragAssist();
                            // store instrument group as persist data to the drag list
                            dragAssist2.Add(instrumentGroupCollection.GetPersistData(InstrumentHandler.InstrumentOptionsFromDisplayMode(Shell.InstrumentDisplayMode)));
                            dragAssist2.DoClipboard();
                        }

                    }
                    else
                    {
                        // Otherwise the instruments below all selected nodes are copied; nothing
                        // is placed on the clipboard when there are none.
                        var list = new List<InstrumentData>();
                        GetInstrumentsBelowTreeNodes(selectedNodes, ref list);
                        if (list.Count > 0)
                        {
                            var dragAssist = DragAssist.Create(list);
                            dragAssist.DoClipboard();
                        }
                    }
                    break;
                case SearchTabIndex:
                    // The search copy takes the selected rows in selection order.
                    var instruments = GetSelectedSearchInstruments();
                    var assist = DragAssist.Create(instruments);
                    assist.DoClipboard();
                    break;
                case FavoritesTabIndex:
                    // Favourites copy only instruments, so a folder is copied as its contents.
                    var selectedFavouriteNodes = new List<DynamicTreeNode>(treeViewFavorites.SelectedNodes);
                    var favlist = new List<InstrumentData>();
                    GetInstrumentsBelowTreeNodes(selectedFavouriteNodes, ref favlist);
                    if (favlist.Count > 0)
                    {
                        var dragAssist = DragAssist.Create(favlist);
                        dragAssist.DoClipboard();
                    }
                    break;
            }
        }

        #endregion CopyToClipboard

        #region StartDragDrop
        //this does the dragging
        private void DragSelected()
        {
            // Starts a drag from the active tab and blocks inside DoDragDrop until the drag ends.
            // On the trees the node under the mouse decides what is dragged; a single group or
            // collection node is dragged as its persist data, anything else as the instruments
            // below the dragged nodes.
            switch (tabControlInstrument.SelectedIndex)
            {
                case InstrumentTabIndex:
                    // new version to drag instrument groups
                    var nodeInstrument = treeViewInstrument.GetNodeAt(treeViewInstrument.MousePoint) as DynamicTreeNode;

                    //mix of selected and mouseclicked node
                    var draggedNodes = new List<DynamicTreeNode>();
                    // Dragging a node that is outside the selection drags that node alone, not the
                    // selection.
                    if (treeViewInstrument.SelectedNodes.Contains(nodeInstrument))
                    {
                        // The node under the mouse is part of the selection, so the whole
                        // selection goes.
                        draggedNodes.AddRange(treeViewInstrument.SelectedNodes);
                    }
                    else
                    {
                        //trading single node.
                        draggedNodes.Add(nodeInstrument);
                    }

                    // Filled only when the dragged nodes are one group or collection.
                    InstrumentGroup instrumentGroup = null;
                    InstrumentGroupCollection instrumentGroupCollection = null;
                    if (IsInstrumentGroupOrCollection(draggedNodes, ref instrumentGroup,
                                                      ref instrumentGroupCollection))
                    {
                        // drag instrument group
                        if (instrumentGroup != null)
                        {
                            var dragAssist = new DragAssist();

                            // store instrument group as persist data to the drag list
                            dragAssist.Add(instrumentGroup.GetPersistData(InstrumentHandler.InstrumentOptionsFromDisplayMode(Shell.InstrumentDisplayMode)));
                            //startDragging
                            _dragDropStartedFromTree = true;
                            // The flag is set before DoDragDrop so the tab strip does not jump to
                            // favourites when the drag re-enters it.
                            dragAssist.DoDragDrop(this);
                        }

                        else if (instrumentGroupCollection != null)
                        {

                            var dragAssist = new DragAssist();
                            // store instrument group as persist data to the drag list
                            dragAssist.Add(instrumentGroupCollection.GetPersistData(InstrumentHandler.InstrumentOptionsFromDisplayMode(Shell.InstrumentDisplayMode)));
                            //startDragging
                            _dragDropStartedFromTree = true;
                            dragAssist.DoDragDrop(this);

                        }

                    }
                    else
                        // drag instruments. no matter if parent folder or group/collection are selected
                    {
                        // Instruments below every dragged node are collected; no drag starts when
                        // there are none.
                        var list = new List<InstrumentData>();
                        GetInstrumentsBelowTreeNodes(draggedNodes, ref list);
                        if (list.Count > 0)
                        {
                            _dragDropStartedFromTree = true;
                            DragAssist dragAssist = DragAssist.Create(list);
                            dragAssist.DoDragDrop(this);
                        }
                    }
                    //drag chancelled/ended
                    break;
                case SearchTabIndex:
                    List<InstrumentData> instruments = GetSelectedSearchInstruments();
                    if (instruments.Count > 0)
                    {
                        // The search drag starts only with rows selected.
                        _dragDropStartedFromTree = true;
                        DragAssist dragAssist = DragAssist.Create(instruments);
                        // The search list is the drag source here; the tree drags use the module
                        // itself.
                        dragAssist.DoDragDrop(lviSearch);
                    }
                    break;
                case FavoritesTabIndex:
                    var draggedFavouriteNodes = new List<DynamicTreeNode>();
                    var nodeFavourite = treeViewFavorites.GetNodeAt(treeViewFavorites.MousePoint) as DynamicTreeNode;
                    // Same rule as the instrument tab: the node under the mouse decides whether
                    // the selection or just that node is dragged.
                    if (treeViewFavorites.SelectedNodes.Contains(nodeFavourite))
                    {
                        draggedFavouriteNodes.AddRange(treeViewFavorites.SelectedNodes);
                    }
                    else
                    {
                        //trading single node;
                        draggedFavouriteNodes.Add(nodeFavourite);
                    }

                    // Favourites drags never carry groups, only instruments.
                    var favlist = new List<InstrumentData>();
                    GetInstrumentsBelowTreeNodes(draggedFavouriteNodes, ref favlist);
                    if (favlist.Count > 0)
                    {
                        _dragDropStartedFromTree = true;
                        DragAssist dragAssist = DragAssist.Create(favlist);
                        dragAssist.DoDragDrop(this);
                    }

                    break;
            }
            // DoDragDrop returns only when the drag has ended, so the flag is cleared after every
            // drop or cancel.
            _dragDropStartedFromTree = false;
            //Drag ended if code is reached
        }
        #endregion

        #region Delete Selected Favorite
        /// <summary>
        /// Removes favourites for the selected favourites nodes: an instrument is removed from its
        /// parent folder, a user folder is removed whole, and the views refresh once at the end.
        /// Example: selecting two instruments and then a folder deletes the two instruments, then
        /// the folder, and stops.
        /// </summary>
        private void DeleteSelected()
        {
            // Folder and instrument changes are tracked separately and passed on to
            // SendFavoriteUpdated.
            bool folderUpdated = false;
            bool elementUpdated = false;

            foreach (DynamicTreeNode selectedNode in treeViewFavorites.SelectedNodes)
            {
                DynamicStoreTreeElement elementDB;
                // elementDB is the element of the current node; it is reused for the parent folder
                // further down.
                ElementType type = DynamicTreeHelper.GetNodeElementType(selectedNode, out elementDB);
                var instrumentElementDB = elementDB as DynamicStoreInstrumentTreeElement;

                // cannot delete base root folder.
                if (type == ElementType.FolderBase)
                {
                    UserMessage.Information(ClientStation.Strings.InstrumentTreeDeleteFolderProhibited);
                    // Deletion stops at the first fixed folder; nodes selected after it are not
                    // deleted.
                    break;
                }

                if (type == ElementType.FolderFavorites) //only folders and favorites 
                {
                    // A false result stops the loop without any refresh.
                    if (!_handler.RemoveFavoriteFolder(elementDB.Text, this))
                    {
                        break;
                    }
                    folderUpdated = true;
                    elementUpdated = true;
                    // A folder deletion ends the loop, so only one folder is removed per call.
                    break;
                }
                if (type == ElementType.Contract)
                {
                    // An instrument without a parent folder ends the loop.
                    if (selectedNode.Parent == null)
                    {
                        break;
                    }
                    var parentNode = selectedNode.Parent as DynamicTreeNode;

                    // elementDB now holds the parent folder, whose text names the folder the
                    // instrument is removed from.
                    DynamicTreeHelper.GetNodeElementType(parentNode, out elementDB);
                    if (elementDB != null && instrumentElementDB != null)
                    {
                        // The instrument is removed from its parent folder, found by the parent's
                        // text.
                        _handler.RemoveFavoriteInstrument(instrumentElementDB.Instrument, elementDB.Text);
                        elementUpdated = true;
                    }
                }
            }
            // Views are rebuilt and the shell notified only when something was removed.
            if (folderUpdated || elementUpdated)
            {
                SendFavoriteUpdated(folderUpdated, elementUpdated, false);
            }
            // The module state change is reported even when nothing was deleted.
            if (_instrumentTreeLoaded)
            {
                OnModuleStateChanged();
            }
        }


        #endregion Delete Selected Favorite

        #region StartFavoritesEditing
        //Editing
        private void RenameElement()
        {
            // Starts in-place editing for the selected user folder; the new name is applied and
            // checked in treeViewFavorites_AfterLabelEdit.
            var selectedNode = treeViewFavorites.SelectedNode as DynamicTreeNode;
            if (selectedNode != null)
            {
                ElementType type = DynamicTreeHelper.GetNodeElementType(selectedNode);
                // cannot edit base root folder or alert.
                if (type != ElementType.FolderFavorites)
                {
                    return;
                }
                // LabelEdit is switched on here because AfterSelect may have switched it off.
                treeViewFavorites.LabelEdit = true;
                selectedNode.BeginEdit();
            }
        }
        #endregion
        #endregion

        #region ContextMenuAdd
        /// <summary>
        ///     Builds the controls context menu portion to do with controls settings
        /// </summary>
        private void ContextMenuAddTreeStructure(ContextMenuStrip menu)
        {
            // Builds a submenu with collapse to contract types always, collapse to exchanges or
            // sectors depending on the grouping, and full expansion; each item reaches
            // SetExpandLevel through its click handler.
            var structureRootItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentTreeExpandText);
            // The submenu shares the main menu's image list, so the icon indexes below refer to
            // the same images.
            structureRootItem.DropDown.ImageList = menu.ImageList;
            var contractTypesItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentTreeCollapseContractType,
                null, mnuContract_Click);
            contractTypesItem.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.OtherIconCollapseToCategory);
            structureRootItem.DropDownItems.Add(contractTypesItem);

            // Exchange collapse is offered in exchange and Mixed grouping, the same rule as the
            // toolbar.
            if (_viewStateInstrument == ViewStates.ByExchange || _viewStateInstrument == ViewStates.Mixed)
            {
                var exchangeItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentTreeCollapseExchange, null,
                                                                          mnuExchange_Click);
                exchangeItem.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.OTHER_ICON_COLLAPSE_TO_EXCHANGE);
                structureRootItem.DropDownItems.Add(exchangeItem);
            }
            else if (_viewStateInstrument == ViewStates.BySector)
            {
                var sectorItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentTreeCollapseSector, null,
                                                                        mnuSector_Click);
                sectorItem.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.OTHER_ICON_COLLAPSE_TO_SECTOR);
                structureRootItem.DropDownItems.Add(sectorItem);
            }
            // Full expansion is always offered.
            var fullItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentTreeExpandFull, null, mnuFull_Click);
            fullItem.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.OTHER_ICON_EXPAND_FULL);
            structureRootItem.DropDownItems.Add(fullItem);
            // A separator is added only after existing items, so the menu never starts with one;
            // the other section builders follow the same rule.
            if (menu.Items.Count > 0)
            {
                menu.Items.Add(new ToolStripSeparator());
            }
            menu.Items.Add(structureRootItem);
        }

        /// <summary>
        ///     Builds the controls context menu portion to do with modifying Favorites
        /// </summary>
        private void ContextMenuAddFavorites(ContextMenuStrip menu, bool fixedFolder)
        {
            // Adds new-folder and rename items; new-folder is always enabled, rename only when
            // fixedFolder is false.
            var addFolder = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentTreeNewFolder, null,
                                                                   mnuNewFavorite_Click);
            var modifyFolder = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentTreeRenameFolder, null,
                                                                      mnuModifyFavorite_Click);
            // Shows F2 as the shortcut, the key treeViewFavorites_KeyDown uses for renaming.
            modifyFolder.ShortcutKeys = Keys.F2;
            modifyFolder.Enabled = !fixedFolder;

            if (menu.Items.Count > 0)
            {
                menu.Items.Add(new ToolStripSeparator());
            }
            menu.Items.Add(addFolder);
            menu.Items.Add(modifyFolder);
        }

        /// <summary>
        ///     Builds the filter options context menu section showing check marks
        ///     according to the visibility of the symbols.
        /// </summary>
        private void ContextMenuAddFilterSettings(ContextMenuStrip menu)
        {
            // Same threshold as the toolbars: with one asset group or none there is no filter
            // section.
            if (VisibleInstrumentGoups() <= 1)
                return;
            // The submenu shares the main menu's image list.
            var rootItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentFilterSettings)
            {
                DropDown = {ImageList = menu.ImageList}
            };

            // Categories are visited in enum order with duplicate values removed, so items appear
            // in category order and each category adds only its own items.
            foreach (InstrumentCategory key in Enum.GetValues(typeof(InstrumentCategory)).Cast<InstrumentCategory>().Distinct())
            {
                // The forex item needs spot forex to be legal, while the toolbar button also shows
                // for forex options alone.
                if (key == InstrumentCategory.Forex && (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.AllForex) != InstrumentTypes.None)
                {
                    var forexSF = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentShowForex, null,
                                                                         mnuForexFilter_Click);
                    forexSF.Checked = _treeFilters.ShowForex;
                    rootItem.DropDownItems.Add(forexSF);
                }
                // Forex options are listed under the Forex category, right after the forex item.
                if (key == InstrumentCategory.Forex && (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.ForexAnyOption) != InstrumentTypes.None)
                {
                    var forexOptionsSF = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentShowForexOptions, null,
                                                                         mnuForexOptionsFilter_Click);
                    forexOptionsSF.Checked = _treeFilters.ShowForexOptions;
                    rootItem.DropDownItems.Add(forexOptionsSF);
                }
                if (key == InstrumentCategory.Futures && (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.Futures) != InstrumentTypes.None)
                {
                    var futuresSF = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentShowFutures, null,
                                                                           mnuFutureFilter_Click);
                    futuresSF.Checked = _treeFilters.ShowFutures;
                    rootItem.DropDownItems.Add(futuresSF);
                }
                // Each item's check mark shows the current switch in _treeFilters.
                if (key == InstrumentCategory.Cfd && (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.AllCfds) != InstrumentTypes.None)
                {
                    var cfdSF = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentShowCFDs, null,
                                                                   mnuCFDFilter_Click);
                    cfdSF.Checked = _treeFilters.ShowCfds;
                    rootItem.DropDownItems.Add(cfdSF);
                }
                if (key == InstrumentCategory.Shares && (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.Stocks) != InstrumentTypes.None)
                {
                    var sharesSF = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentShowShares, null,
                                                                          mnuSharesFilter_Click);
                    sharesSF.Checked = _treeFilters.ShowStocks;
                    rootItem.DropDownItems.Add(sharesSF);
                }
                if (key == InstrumentCategory.StockOptions && (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.StockOption) != InstrumentTypes.None)
                {
                    var stockOptions = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentShowStockOptions, null,
                                                                              mnuStockOptionsFilter_Click);
                    stockOptions.Checked = _treeFilters.ShowStockOptions;
                    rootItem.DropDownItems.Add(stockOptions);
                }
                if (key == InstrumentCategory.Funds && (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.MutualFund) != InstrumentTypes.None)
                {
                    var fundsSF = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentShowFunds, null,
                                                                         mnuFundFilter_Click);
                    fundsSF.Checked = _treeFilters.ShowMutualFunds;
                    rootItem.DropDownItems.Add(fundsSF);
                }
                if (key == InstrumentCategory.Bonds && (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.Bonds) != InstrumentTypes.None)
                {
                    var bondsSF = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentShowBonds, null,
                                                                         mnuBondsFilter_Click);
                    bondsSF.Checked = _treeFilters.ShowBonds;
                    rootItem.DropDownItems.Add(bondsSF);
                }
                if (key == InstrumentCategory.ContractOptions && (_handler.InstrumentListLegalTradeTypes & InstrumentTypes.AllOptions) != InstrumentTypes.None)
                {
                    var contractOptionsSF = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentShowContractOptions, null,
                                                                                   mnuContractOptionsFilter_Click);
                    contractOptionsSF.Checked = _treeFilters.ShowContractOptions;
                    rootItem.DropDownItems.Add(contractOptionsSF);
                }
                // The indices item is hidden in Mixed view when the client can see share indices,
                // in line with the toolbar rule.
                if (_viewStateInstrument != ViewStates.Mixed || (Shell.Connection.ClientVisibleInstruments & InstrumentTypes.Indices) == 0)
                {
                    // Indices also need a legal share index type, checked only for the
                    // ShareIndices category.
                    if (key == InstrumentCategory.ShareIndices && (_handler.InstrumentListLegalTradeTypes & (InstrumentTypes.AllShareIndices)) != InstrumentTypes.None)
                    {
                        var shareIndicesSF = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentShowIndices, null, mnuShareIndicesFilter_Click);
                        shareIndicesSF.Checked = _treeFilters.ShowIndices;
                        rootItem.DropDownItems.Add(shareIndicesSF);
                    }
                }
            }
            if (menu.Items.Count > 0)
            {
                menu.Items.Add(new ToolStripSeparator());
            }
            menu.Items.Add(rootItem);
        }

        /// <summary>
        ///     Builds the module copy paste context menu.
        /// </summary>
        private void ContextMenuAddCopyPaste(ContextMenuStrip menu, IList selected)
        {
            // Creates copy, paste and delete items, enabling copy for a non-empty selection and
            // paste and delete only on the favourites tab.
            var copyItem = ContextMenuHelper.MakeModuleMenuCopyItem(ContextMenuEditCopy_OnClick);
            var pasteItem = ContextMenuHelper.MakeModuleMenuPasteItem(ContextMenuEditPaste_OnClick);
            var deleteItem = ContextMenuHelper.MakeModuleMenuDeleteItem(ContextMenuEditDelete_OnClick);

            // Paste and delete are allowed only on the favourites tab; delete needs every selected
            // element to be a user folder or a contract.
            copyItem.Enabled = selected != null && selected.Count > 0;
            // Paste and delete start disabled and are enabled only on the favourites tab below.
            pasteItem.Enabled = false;
            deleteItem.Enabled = false;

            //can only paste in favourites tab
            if (tabControlInstrument.SelectedIndex == FavoritesTabIndex)
            {
                var dragAssist = new DragAssist();
                // Paste is enabled only when the clipboard currently holds persist objects.
                if (dragAssist.ArePersistObjectsPresent(Clipboard.GetDataObject()))
                {
                    pasteItem.Enabled = true;
                }

                if (selected != null && selected.Count > 0)
                {
                    // Nodes without an element are left out of the delete check.
                    IEnumerable<DynamicStoreTreeElement> selectedElements = TreeNodesToElements(selected);
                    bool canDelete = true;
                    foreach (DynamicStoreTreeElement element in selectedElements)
                    {
                        // Delete is enabled only when every selected element is a user folder or a
                        // contract; a single fixed folder or alert entry disables it.
                        if (element.ElementType != ElementType.FolderFavorites && element.ElementType != ElementType.Contract)
                        {
                            canDelete = false;
                            break;
                        }
                    }
                    deleteItem.Enabled = canDelete;
                }
            }
            if (menu.Items.Count > 0)
            {
                menu.Items.Add(new ToolStripSeparator());
            }

            menu.Items.Add(copyItem);
            menu.Items.Add(pasteItem);
            menu.Items.Add(deleteItem);
        }

        private static IEnumerable<DynamicStoreTreeElement> TreeNodesToElements(IList selected)
        {
            // null entries and nodes without an element are skipped.
            var elements = new List<DynamicStoreTreeElement>();
            foreach (DynamicTreeNode treeNode in selected)
            {
                var node = treeNode;
                if (node != null)
                {
                    DynamicStoreTreeElement element = node.DynamicStoreElement;
                    if (element != null)
                    {
                        elements.Add(element);
                    }
                }
            }
            return elements;
        }
        // setting Module context menus. 
        private void ContextMenuAddModules(ContextMenuStrip menu, List<InstrumentData> selected)
        {
            // Passes mnuModule_Click as the click handler and this module's own ModuleItem to the
            // shared helper.
            AddModulesMenuSection(menu, selected, mnuModule_Click, ModuleItem);
        }

        private void AddModulesMenuSection(ContextMenuStrip menu, IList<InstrumentData> selected, EventHandler handler, ModuleItem thisItem)
        {
            // Nothing is added for an empty selection or a single null instrument.
            if (selected != null && selected.Count > 0)
            {
                ModulePlacementFunction placementFunction;
                // For a single instrument, the TradeMaker dialog entry is flagged when that
                // instrument has ideas in the dictionary.
                if (selected.Count == 1)
                {
                    InstrumentData instrument = selected[0];
                    if (instrument == null)
                    {
                        return;
                    }
                    bool open = GetInstrumentOpen(instrument);
                    // For a single instrument with open ideas the module list is adjusted so the
                    // TradeMaker dialog is flagged; several instruments are never flagged.
                    placementFunction = mi => ContextMenuHelper.AlertAndCorrectModule(open, mi.ModuleName, GetModuleName());
                }
                else
                {
                    placementFunction = mi => ContextMenuHelper.AlertAndCorrectModule(false, mi.ModuleName, GetModuleName());
                }
                // The helper builds the module entries from the selection, the click handler and
                // the placement function.
                ContextMenuHelper.AddModulesMenuSection(menu.Items, menu.ImageList, selected, handler, thisItem, placementFunction, false);
            }
        }
        #endregion

        #endregion

        #endregion Message Handling

        #region Component Designer generated code

        /// <summary>
        /// Designer-generated layout: creates the tabs, toolbars, lists and timer and wires every
        /// event handler. The filter buttons on both strips share the same click handlers as the
        /// menu, so toolbar and context menu toggle the same switches.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstrumentExplorer));
            this.tsbGroupByMixedMode = new System.Windows.Forms.ToolStripButton();
            this.tsbGroupByExchanges = new System.Windows.Forms.ToolStripButton();
            this.tsbGroupBySectors = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbCollapseToExchanges = new System.Windows.Forms.ToolStripButton();
            this.tsbCollapseToSectors = new System.Windows.Forms.ToolStripButton();
            this.tsbCollapseToContractTypes = new System.Windows.Forms.ToolStripButton();
            this.tsbExpand = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbShowForex = new System.Windows.Forms.ToolStripButton();
            this.tsbShowCFDs = new System.Windows.Forms.ToolStripButton();
            this.tsbShowStocks = new System.Windows.Forms.ToolStripButton();
            this.tsbShowStockIndices = new System.Windows.Forms.ToolStripButton();
            this.tsbShowFutures = new System.Windows.Forms.ToolStripButton();
            this.tsbShowFunds = new System.Windows.Forms.ToolStripButton();
            this.tsbShowBonds = new System.Windows.Forms.ToolStripButton();
            this.tabControlInstrument = new System.Windows.Forms.TabControl();
            this.tabInstrument = new System.Windows.Forms.TabPage();
            this.pnlList = new System.Windows.Forms.Panel();
            this.treeViewInstrument = new InstrumentTreeViewMulti();
            this.infoFilter1 = new Dalneza.FrontEnd.ClientStation.Controls.InfoFilter();
            this.txtFilterInstrument = new Dalneza.FrontEnd.ClientStation.Controls.SearchBox.SearchTextBox();
            this.toolStripInstruments = new System.Windows.Forms.ToolStrip();
            this.tsbShowForexOptions = new System.Windows.Forms.ToolStripButton();
            this.tsbShowStockOptions = new System.Windows.Forms.ToolStripButton();
            this.tsbShowContractOptions = new System.Windows.Forms.ToolStripButton();
            this.tabSearch = new System.Windows.Forms.TabPage();
            this.pnlSearch = new System.Windows.Forms.Panel();
            this.txtFilterSearch = new Dalneza.FrontEnd.ClientStation.Controls.SearchBox.SearchTextBox();
            this.lviSearch = new System.Windows.Forms.ListView();
            this.columnHeaderSearch = new System.Windows.Forms.ColumnHeader();
            this.toolStripSearch = new System.Windows.Forms.ToolStrip();
            this.tsbShowForex_Search = new System.Windows.Forms.ToolStripButton();
            this.tsbShowForexOptions_Search = new System.Windows.Forms.ToolStripButton();
            this.tsbShowCFDs_Search = new System.Windows.Forms.ToolStripButton();
            this.tsbShowStocks_Search = new System.Windows.Forms.ToolStripButton();
            this.tsbShowStockOptions_Search = new System.Windows.Forms.ToolStripButton();
            this.tsbShowStockIndices_Search = new System.Windows.Forms.ToolStripButton();
            this.tsbShowFutures_Search = new System.Windows.Forms.ToolStripButton();
            this.tsbShowContractOptions_Search = new System.Windows.Forms.ToolStripButton();
            this.tsbShowFunds_Search = new System.Windows.Forms.ToolStripButton();
            this.tsbShowBonds_Search = new System.Windows.Forms.ToolStripButton();
            this.tabFavorites = new System.Windows.Forms.TabPage();
            this.treeViewFavorites = new InstrumentTreeViewMulti();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.colorProvider1 = new Dalneza.FrontEnd.ClientStation.Controls.ColorProvider(this.components);
            this.tabControlInstrument.SuspendLayout();
            this.tabInstrument.SuspendLayout();
            this.pnlList.SuspendLayout();
            this.toolStripInstruments.SuspendLayout();
            this.tabSearch.SuspendLayout();
            this.pnlSearch.SuspendLayout();
            this.toolStripSearch.SuspendLayout();
            this.tabFavorites.SuspendLayout();
            this.SuspendLayout();
            // 
            // tsbGroupByMixedMode
            // 
            this.tsbGroupByMixedMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbGroupByMixedMode.Name = "tsbGroupByMixedMode";
            resources.ApplyResources(this.tsbGroupByMixedMode, "tsbGroupByMixedMode");
            this.tsbGroupByMixedMode.Click += new System.EventHandler(this.tsbGroupByMixedMode_Click);
            // 
            // tsbGroupByExchanges
            // 
            this.tsbGroupByExchanges.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbGroupByExchanges, "tsbGroupByExchanges");
            this.tsbGroupByExchanges.Name = "tsbGroupByExchanges";
            this.tsbGroupByExchanges.Click += new System.EventHandler(this.tsbGroupByExchanges_Click);
            // 
            // tsbGroupBySectors
            // 
            this.tsbGroupBySectors.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbGroupBySectors, "tsbGroupBySectors");
            this.tsbGroupBySectors.Name = "tsbGroupBySectors";
            this.tsbGroupBySectors.Click += new System.EventHandler(this.tsbGroupBySectors_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // tsbCollapseToExchanges
            // 
            this.tsbCollapseToExchanges.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbCollapseToExchanges, "tsbCollapseToExchanges");
            this.tsbCollapseToExchanges.Name = "tsbCollapseToExchanges";
            this.tsbCollapseToExchanges.Click += new System.EventHandler(this.mnuExchange_Click);
            // 
            // tsbCollapseToSectors
            // 
            this.tsbCollapseToSectors.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbCollapseToSectors, "tsbCollapseToSectors");
            this.tsbCollapseToSectors.Name = "tsbCollapseToSectors";
            this.tsbCollapseToSectors.Click += new System.EventHandler(this.mnuSector_Click);
            // 
            // tsbCollapseToContractTypes
            // 
            this.tsbCollapseToContractTypes.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbCollapseToContractTypes, "tsbCollapseToContractTypes");
            this.tsbCollapseToContractTypes.Name = "tsbCollapseToContractTypes";
            this.tsbCollapseToContractTypes.Click += new System.EventHandler(this.mnuContract_Click);
            // 
            // tsbExpand
            // 
            this.tsbExpand.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbExpand, "tsbExpand");
            this.tsbExpand.Name = "tsbExpand";
            this.tsbExpand.Click += new System.EventHandler(this.mnuFull_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // tsbShowForex
            // 
            this.tsbShowForex.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowForex, "tsbShowForex");
            this.tsbShowForex.Name = "tsbShowForex";
            this.tsbShowForex.Click += new System.EventHandler(this.mnuForexFilter_Click);
            // 
            // tsbShowCFDs
            // 
            this.tsbShowCFDs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowCFDs, "tsbShowCFDs");
            this.tsbShowCFDs.Name = "tsbShowCFDs";
            this.tsbShowCFDs.Click += new System.EventHandler(this.mnuCFDFilter_Click);
            // 
            // tsbShowStocks
            // 
            this.tsbShowStocks.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowStocks, "tsbShowStocks");
            this.tsbShowStocks.Name = "tsbShowStocks";
            this.tsbShowStocks.Click += new System.EventHandler(this.mnuSharesFilter_Click);
            // 
            // tsbShowStockIndices
            // 
            this.tsbShowStockIndices.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowStockIndices, "tsbShowStockIndices");
            this.tsbShowStockIndices.Name = "tsbShowStockIndices";
            this.tsbShowStockIndices.Click += new System.EventHandler(this.mnuShareIndicesFilter_Click);
            // 
            // tsbShowFutures
            // 
            this.tsbShowFutures.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowFutures, "tsbShowFutures");
            this.tsbShowFutures.Name = "tsbShowFutures";
            this.tsbShowFutures.Click += new System.EventHandler(this.mnuFutureFilter_Click);
            // 
            // tsbShowFunds
            // 
            this.tsbShowFunds.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowFunds, "tsbShowFunds");
            this.tsbShowFunds.Name = "tsbShowFunds";
            this.tsbShowFunds.Click += new System.EventHandler(this.mnuFundFilter_Click);
            // 
            // tsbShowBonds
            // 
            this.tsbShowBonds.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowBonds, "tsbShowBonds");
            this.tsbShowBonds.Name = "tsbShowBonds";
            this.tsbShowBonds.Click += new System.EventHandler(this.mnuBondsFilter_Click);
            // 
            // tabControlInstrument
            // 
            this.tabControlInstrument.AllowDrop = true;
            this.tabControlInstrument.Controls.Add(this.tabInstrument);
            this.tabControlInstrument.Controls.Add(this.tabSearch);
            this.tabControlInstrument.Controls.Add(this.tabFavorites);
            resources.ApplyResources(this.tabControlInstrument, "tabControlInstrument");
            this.tabControlInstrument.Name = "tabControlInstrument";
            this.tabControlInstrument.SelectedIndex = 0;
            this.tabControlInstrument.SelectedIndexChanged += new System.EventHandler(this.tabControlInstrument_SelectedIndexChanged);
            this.tabControlInstrument.DragEnter += new System.Windows.Forms.DragEventHandler(this.tabControlInstrument_DragEnter);
            this.tabControlInstrument.DragOver += new System.Windows.Forms.DragEventHandler(this.tabControlInstrument_DragOver);
            // 
            // tabInstrument
            // 
            this.tabInstrument.Controls.Add(this.pnlList);
            this.tabInstrument.Controls.Add(this.toolStripInstruments);
            resources.ApplyResources(this.tabInstrument, "tabInstrument");
            this.tabInstrument.Name = "tabInstrument";
            this.tabInstrument.UseVisualStyleBackColor = true;
            // 
            // pnlList
            // 
            this.pnlList.Controls.Add(this.treeViewInstrument);
            this.pnlList.Controls.Add(this.infoFilter1);
            this.pnlList.Controls.Add(this.txtFilterInstrument);
            resources.ApplyResources(this.pnlList, "pnlList");
            this.pnlList.Name = "pnlList";
            // 
            // treeViewInstrument
            // 
            resources.ApplyResources(this.treeViewInstrument, "treeViewInstrument");
            this.treeViewInstrument.ItemHeight = 17;
            this.treeViewInstrument.Name = "treeViewInstrument";
            this.treeViewInstrument.ShowNodeToolTips = true;
            this.treeViewInstrument.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeViewInstrument_AfterCollapse);
            this.treeViewInstrument.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeViewInstrument_AfterExpand);
            this.treeViewInstrument.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeViewInstrument_ItemDrag);
            this.treeViewInstrument.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewInstrument_BeforeSelect);
            this.treeViewInstrument.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_NodeMouseClick);
            this.treeViewInstrument.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_NodeMouseDoubleClick);
            this.treeViewInstrument.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeViewInstrument_KeyDown);
            this.treeViewInstrument.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeViewInstrument_MouseDown);
            // 
            // infoFilter1
            // 
            resources.ApplyResources(this.infoFilter1, "infoFilter1");
            this.infoFilter1.Name = "infoFilter1";
            this.infoFilter1.TabStop = false;
            // 
            // txtFilterInstrument
            // 
            resources.ApplyResources(this.txtFilterInstrument, "txtFilterInstrument");
            this.txtFilterInstrument.Name = "txtFilterInstrument";
            this.txtFilterInstrument.TextChanged += new System.EventHandler(this.txtFilterInstrument_TextChanged);
            // 
            // toolStripInstruments
            // 
            this.toolStripInstruments.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripInstruments.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbGroupByMixedMode,
            this.tsbGroupByExchanges,
            this.tsbGroupBySectors,
            this.toolStripSeparator1,
            this.tsbCollapseToContractTypes,
            this.tsbCollapseToExchanges,
            this.tsbCollapseToSectors,
            this.tsbExpand,
            this.toolStripSeparator2,
            this.tsbShowForex,
            this.tsbShowForexOptions,
            this.tsbShowCFDs,
            this.tsbShowStocks,
            this.tsbShowStockOptions,
            this.tsbShowStockIndices,
            this.tsbShowFutures,
            this.tsbShowContractOptions,
            this.tsbShowFunds,
            this.tsbShowBonds});
            resources.ApplyResources(this.toolStripInstruments, "toolStripInstruments");
            this.toolStripInstruments.BackColor = System.Drawing.Color.Transparent;
            this.toolStripInstruments.Name = "toolStripInstruments";
            // 
            // tsbShowForexOptions
            // 
            this.tsbShowForexOptions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowForexOptions, "tsbShowForexOptions");
            this.tsbShowForexOptions.Name = "tsbShowForexOptions";
            this.tsbShowForexOptions.Click += new System.EventHandler(this.mnuForexOptionsFilter_Click);
            // 
            // tsbShowStockOptions
            // 
            this.tsbShowStockOptions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowStockOptions, "tsbShowStockOptions");
            this.tsbShowStockOptions.Name = "tsbShowStockOptions";
            this.tsbShowStockOptions.Click += new System.EventHandler(this.mnuStockOptionsFilter_Click);
            // 
            // tsbShowContractOptions
            // 
            this.tsbShowContractOptions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowContractOptions, "tsbShowContractOptions");
            this.tsbShowContractOptions.Name = "tsbShowContractOptions";
            this.tsbShowContractOptions.Click += new System.EventHandler(this.mnuContractOptionsFilter_Click);
            // 
            // tabSearch
            // 
            this.tabSearch.Controls.Add(this.pnlSearch);
            this.tabSearch.Controls.Add(this.toolStripSearch);
            resources.ApplyResources(this.tabSearch, "tabSearch");
            this.tabSearch.Name = "tabSearch";
            this.tabSearch.UseVisualStyleBackColor = true;
            // 
            // pnlSearch
            // 
            this.pnlSearch.Controls.Add(this.txtFilterSearch);
            this.pnlSearch.Controls.Add(this.lviSearch);
            resources.ApplyResources(this.pnlSearch, "pnlSearch");
            this.pnlSearch.Name = "pnlSearch";
            // 
            // txtFilterSearch
            // 
            resources.ApplyResources(this.txtFilterSearch, "txtFilterSearch");
            this.txtFilterSearch.Name = "txtFilterSearch";
            this.txtFilterSearch.TextChanged += new System.EventHandler(this.txtFilterSearch_TextChanged);
            this.txtFilterSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtFilterSearch_KeyDown);
            // 
            // lviSearch
            // 
            resources.ApplyResources(this.lviSearch, "lviSearch");
            this.lviSearch.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderSearch});
            this.lviSearch.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lviSearch.HideSelection = false;
            this.lviSearch.Name = "lviSearch";
            this.lviSearch.ShowItemToolTips = true;
            this.lviSearch.UseCompatibleStateImageBehavior = false;
            this.lviSearch.View = System.Windows.Forms.View.Details;
            this.lviSearch.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lviSearch_ItemDrag);
            this.lviSearch.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lviSearch_ItemSelectionChanged);
            this.lviSearch.SizeChanged += new System.EventHandler(this.lviSearch_SizeChanged);
            this.lviSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lviSearch_KeyDown);
            this.lviSearch.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lviSearch_MouseDoubleClick);
            // 
            // columnHeaderSearch
            // 
            resources.ApplyResources(this.columnHeaderSearch, "columnHeaderSearch");
            // 
            // toolStripSearch
            // 
            this.toolStripSearch.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripSearch.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbShowForex_Search,
            this.tsbShowForexOptions_Search,
            this.tsbShowCFDs_Search,
            this.tsbShowStocks_Search,
            this.tsbShowStockOptions_Search,
            this.tsbShowStockIndices_Search,
            this.tsbShowFutures_Search,
            this.tsbShowContractOptions_Search,
            this.tsbShowFunds_Search,
            this.tsbShowBonds_Search});
            resources.ApplyResources(this.toolStripSearch, "toolStripSearch");
            this.toolStripSearch.BackColor = System.Drawing.Color.Transparent;
            this.toolStripSearch.Name = "toolStripSearch";
            // 
            // tsbShowForex_Search
            // 
            this.tsbShowForex_Search.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowForex_Search, "tsbShowForex_Search");
            this.tsbShowForex_Search.Name = "tsbShowForex_Search";
            this.tsbShowForex_Search.Click += new System.EventHandler(this.mnuForexFilter_Click);
            // 
            // tsbShowCFDs_Search
            // 
            this.tsbShowCFDs_Search.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowCFDs_Search, "tsbShowCFDs_Search");
            this.tsbShowCFDs_Search.Name = "tsbShowCFDs_Search";
            this.tsbShowCFDs_Search.Click += new System.EventHandler(this.mnuCFDFilter_Click);
            // 
            // tsbShowStocks_Search
            // 
            this.tsbShowStocks_Search.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowStocks_Search, "tsbShowStocks_Search");
            this.tsbShowStocks_Search.Name = "tsbShowStocks_Search";
            this.tsbShowStocks_Search.Click += new System.EventHandler(this.mnuSharesFilter_Click);
            // 
            // tsbShowStockOptions_Search
            // 
            this.tsbShowStockOptions_Search.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowStockOptions_Search, "tsbShowStockOptions_Search");
            this.tsbShowStockOptions_Search.Name = "tsbShowStockOptions_Search";
            this.tsbShowStockOptions_Search.Click += new System.EventHandler(this.mnuStockOptionsFilter_Click);
            // 
            // tsbShowStockIndices_Search
            // 
            this.tsbShowStockIndices_Search.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowStockIndices_Search, "tsbShowStockIndices_Search");
            this.tsbShowStockIndices_Search.Name = "tsbShowStockIndices_Search";
            this.tsbShowStockIndices_Search.Click += new System.EventHandler(this.mnuShareIndicesFilter_Click);
            // 
            // tsbShowFutures_Search
            // 
            this.tsbShowFutures_Search.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowFutures_Search, "tsbShowFutures_Search");
            this.tsbShowFutures_Search.Name = "tsbShowFutures_Search";
            this.tsbShowFutures_Search.Click += new System.EventHandler(this.mnuFutureFilter_Click);
            // 
            // tsbShowContractOptions_Search
            // 
            this.tsbShowContractOptions_Search.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowContractOptions_Search, "tsbShowContractOptions_Search");
            this.tsbShowContractOptions_Search.Name = "tsbShowContractOptions_Search";
            this.tsbShowContractOptions_Search.Click += new System.EventHandler(this.mnuContractOptionsFilter_Click);
            // 
            // tsbShowFunds_Search
            // 
            this.tsbShowFunds_Search.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowFunds_Search, "tsbShowFunds_Search");
            this.tsbShowFunds_Search.Name = "tsbShowFunds_Search";
            this.tsbShowFunds_Search.Click += new System.EventHandler(this.mnuFundFilter_Click);
            // 
            // tsbShowBonds_Search
            // 
            this.tsbShowBonds_Search.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowBonds_Search, "tsbShowBonds_Search");
            this.tsbShowBonds_Search.Name = "tsbShowBonds_Search";
            this.tsbShowBonds_Search.Click += new System.EventHandler(this.mnuBondsFilter_Click);
            // 
            // tabFavorites
            // 
            this.tabFavorites.Controls.Add(this.treeViewFavorites);
            resources.ApplyResources(this.tabFavorites, "tabFavorites");
            this.tabFavorites.Name = "tabFavorites";
            this.tabFavorites.UseVisualStyleBackColor = true;
            // 
            // treeViewFavorites
            // 
            this.treeViewFavorites.AllowDrop = true;
            resources.ApplyResources(this.treeViewFavorites, "treeViewFavorites");
            this.treeViewFavorites.ItemHeight = 17;
            this.treeViewFavorites.Name = "treeViewFavorites";
            this.treeViewFavorites.ShowNodeToolTips = true;
            this.treeViewFavorites.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewFavorites_AfterLabelEdit);
            this.treeViewFavorites.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeViewFavorites_AfterCollapse);
            this.treeViewFavorites.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeViewFavorites_AfterExpand);
            this.treeViewFavorites.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeViewFavorites_ItemDrag);
            this.treeViewFavorites.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewFavorites_AfterSelect);
            this.treeViewFavorites.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_NodeMouseClick);
            this.treeViewFavorites.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_NodeMouseDoubleClick);
            this.treeViewFavorites.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeViewFavorites_DragDrop);
            this.treeViewFavorites.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeViewFavorites_DragEnter);
            this.treeViewFavorites.DragOver += new System.Windows.Forms.DragEventHandler(this.treeViewFavorites_DragOver);
            this.treeViewFavorites.DragLeave += new System.EventHandler(this.treeViewFavorites_DragLeave);
            this.treeViewFavorites.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeViewFavorites_KeyDown);
            this.treeViewFavorites.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeViewFavorites_MouseDown);
            // 
            // timer
            // 
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // tsbShowForexOptions_Search
            // 
            this.tsbShowForexOptions_Search.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowForexOptions_Search, "tsbShowForexOptions_Search");
            this.tsbShowForexOptions_Search.Name = "tsbShowForexOptions_Search";
            this.tsbShowForexOptions_Search.Click += new System.EventHandler(this.mnuForexOptionsFilter_Click);
            // 
            // InstrumentExplorer
            // 
            this.Controls.Add(this.tabControlInstrument);
            resources.ApplyResources(this, "$this");
            this.Name = "InstrumentExplorer";
            this.Load += new System.EventHandler(this.InstrumentExplorer_Load);
            this.VisibleChanged += new System.EventHandler(this.InstrumentExplorer_VisibleChanged);
            this.tabControlInstrument.ResumeLayout(false);
            this.tabInstrument.ResumeLayout(false);
            this.tabInstrument.PerformLayout();
            this.pnlList.ResumeLayout(false);
            this.toolStripInstruments.ResumeLayout(false);
            this.toolStripInstruments.PerformLayout();
            this.tabSearch.ResumeLayout(false);
            this.tabSearch.PerformLayout();
            this.pnlSearch.ResumeLayout(false);
            this.toolStripSearch.ResumeLayout(false);
            this.toolStripSearch.PerformLayout();
            this.tabFavorites.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region InstrumentTreeViewMulti

        /// <summary>
        /// Multi-select tree used by both the instrument tab and the favourites tab; it limits
        /// multi-selection to instruments and greys out instruments that cannot be traded.
        /// </summary>
        private class InstrumentTreeViewMulti : TreeViewMulti
        {
            /// <summary>
            /// Folders never join a multi-selection that started on an instrument, and nothing
            /// joins one that started on a folder.
            /// </summary>
            public override bool MayNodeBeMultiSelected(DynamicTreeNode node)
            {
                // A node can join the multi-selection only when it and the first selected node are
                // both instruments. SelectedNodes[0] is assumed to exist.
                return InstrumentHandler.IsNodeAnInstrument(node) && InstrumentHandler.IsNodeAnInstrument(SelectedNodes[0]);
            }

            /// <summary>
            /// Gives the colours for drawing a node; only untradable instruments get a non-empty
            /// colour.
            /// </summary>
            public override void GetNodeColors(DynamicTreeNode node, out Color foreColor, out Color backColor)
            {
                // Empty colours are returned for null nodes, folders and tradable instruments.
                foreColor = Color.Empty;
                backColor = Color.Empty;
                if (node == null)
                {
                    return;
                }
                DynamicStoreInstrumentTreeElement instrumentElement;
                // IsNodeAnInstrument also returns the instrument element, whose instrument decides
                // the colour.
                if (InstrumentHandler.IsNodeAnInstrument(node, out instrumentElement))
                {
                    // grey out instruments that cannot be traded
                    foreColor = instrumentElement.Instrument.IsTradable ? Color.Empty : SystemColors.GrayText;
                }
            }
        }

        #endregion
    }
}
