/*
 * Shows a modal picker in which the user chooses one instrument from a tree built by
 * ClientStation.Shell.Instruments, filtered by a text box, the requested instrument and strategy
 * types, and a display mode held in an InstrumentFilterSettings. Load sets up the toolbar, builds
 * the tree and only then marks it loaded, so property setters that run before Load just store
 * values and later setters rebuild at once. Typing in the filter box records a tick count, and the
 * timer rebuilds once the text has been quiet for more than 500 ms. BuildTree picks the grouping
 * from the checked toolbar button and puts a favorites folder first. It then chooses an expansion
 * level and hands off to SetExpandLevel, which reselects the last user-chosen element held in
 * _persistedElement. Select or double-click resolves the node to an InstrumentData of an allowed
 * type, stores it, sets DialogResult.OK and closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.SearchBox;
using Dalneza.FrontEnd.ClientStation.Instruments;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Utils;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class InstrumentSelectionForm : Form
    {
        /// <summary>
        /// Tree expansion depths used by SetExpandLevel. Declaration order matters: BuildTree
        /// compares values with "&lt;" to raise a collapsed level to ExpandedToExchangeSectors.
        /// </summary>
        private enum ExpandLevel
        {
            CollapsedAll,
            ExpandedToExchangeSectors,
            ExpandedAll
        }

        /// <summary>
        /// Bits of InstrumentTypes treated as simple types. When _instrumentTypes sets any bit
        /// outside this mask, the collapse-to-exchange and collapse-to-sector controls are offered
        /// in the toolbar and context menu.
        /// </summary>
        private const int SimpleInstrumentTypesMask = 253959;

        /// <summary>
        /// False until Load has built the tree once. The filter-related setters rebuild only when
        /// it is true, so configuring the dialog before ShowDialog costs no extra builds.
        /// </summary>
        private bool _instrumentTreeLoaded;

        /// <summary>
        /// Single settings object passed to every tree build and to the favorites build. Properties
        /// and toolbar buttons mutate it in place.
        /// </summary>
        private readonly InstrumentFilterSettings _settings = new InstrumentFilterSettings();

        private ForexOptionStrategyTypes _strategyTypes;
        private InstrumentTypes _instrumentTypes;
        private InstrumentDisplayMode _displayMode;
        /// <summary>
        /// Environment.TickCount of the last filter keystroke. Zero means no rebuild is pending,
        /// and timer_Tick resets it to zero after rebuilding.
        /// </summary>
        private int _lastTickCount;
        /// <summary>
        /// Root elements of the current tree, with the favorites folder at index 0. Used to find
        /// the filter match and the persisted element after a rebuild.
        /// </summary>
        private List<DynamicStoreTreeElement> _treeElements = new List<DynamicStoreTreeElement>();
        private Dalneza.Mits2.Communication.Clients.InstrumentData _selectedInstrumentData;
        /// <summary>
        /// Shallow copy of the element last selected, either by the user or by SetExpandLevel.
        /// After a rebuild, a similar element is looked up with IsSimilar so the selection survives
        /// regrouping.
        /// </summary>
        private DynamicStoreTreeElement _persistedElement;
        private IContainer components;
        private DynamicTreeView treeViewInstrument;
        private SearchTextBox txtFilter;
        private Button btnCancel;
        private Button btnSelect;
        private System.Windows.Forms.Timer timer;
        private Panel pnlInfo;
        private InfoFilter infoFilter1;
        private ContextMenuStrip contextMenuStrip;
        private ToolStrip toolStrip;
        private ToolStripButton tsbGroupByMixedMode;
        private ToolStripButton tsbGroupByExchanges;
        private ToolStripButton tsbGroupBySectors;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tsbCollapsToContractTypes;
        private ToolStripButton tsbCollapsToExchanges;
        private ToolStripButton tsbCollapsToSectors;
        private ToolStripSeparator toolStripSeparatorShowAll;
        private ToolStripButton tsbShowAllInstruments;
        private ToolStripButton tsbExpandAll;

        /// <summary>
        /// Starts in mixed grouping mode and assigns toolbar icons and tooltips from the shared
        /// resources.
        /// </summary>
        public InstrumentSelectionForm()
        {
            InitializeComponent();
            toolStrip.ImageList = ClientStation.Resources.Icons;
            tsbGroupByMixedMode.Checked = true;
            tsbGroupByExchanges.Checked = false;
            tsbGroupBySectors.Checked = false;
            tsbGroupByMixedMode.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.SmartMode);
            tsbGroupByMixedMode.ToolTipText = ClientStation.Strings.InstrumentTreeOrganizeBySmartMode;
            tsbGroupByExchanges.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.Exchange);
            tsbGroupByExchanges.ToolTipText = ClientStation.Strings.InstrumentTreeOrganizeByExchange;
            tsbGroupBySectors.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.Sector);
            tsbGroupBySectors.ToolTipText = ClientStation.Strings.InstrumentTreeOrganizeBySector;
            tsbCollapsToContractTypes.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.CollapseToContractTypes);
            tsbCollapsToContractTypes.ToolTipText = ClientStation.Strings.InstrumentTreeCollapseContractType;
            tsbCollapsToExchanges.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.CollapseToExchanges);
            tsbCollapsToExchanges.ToolTipText = ClientStation.Strings.InstrumentTreeCollapseExchange;
            tsbCollapsToSectors.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.CollapseToSectors);
            tsbCollapsToSectors.ToolTipText = ClientStation.Strings.InstrumentTreeCollapseSector;
            tsbExpandAll.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.ExpandAll);
            tsbExpandAll.ToolTipText = ClientStation.Strings.InstrumentTreeExpandFull;
            tsbShowAllInstruments.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.ShowNonTradableInstruments);
            // Removes the ampersand, which in menu text marks an access key, so the tooltip shows
            // plain text.
            tsbShowAllInstruments.ToolTipText = ClientStation.Strings.InstrumentTreeShowNotTradableInstruments.Replace("&", "");
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
        }

        /// <summary>
        /// Unhooks the Opening handler before the menu is torn down and detaches the shared
        /// Resources.Icons list from the tree, then lets the base class dispose the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                if (contextMenuStrip != null)
                {
                    contextMenuStrip.Opening -= contextMenuStrip_Opening;
                    ContextMenuHelper.TearDownContextMenu(contextMenuStrip);
                    contextMenuStrip = null;
                }

                treeViewInstrument.ImageList = null;
                UIHelper.TearDownToolStrip(toolStrip);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Result of the dialog, filled by SelectInstrument just before it closes with
        /// DialogResult.OK.
        /// </summary>
        public Dalneza.Mits2.Communication.Clients.InstrumentData SelectedInstrumentData
        {
            get { return _selectedInstrumentData; }
            set
            {
                _selectedInstrumentData = value;
            }
        }

        /// <summary>
        /// Allowed instrument types. A change is pushed into the filter settings and rebuilds the
        /// tree if it is already loaded. FindSelectedInstrument also uses it to check or substitute
        /// the chosen instrument's type.
        /// </summary>
        public InstrumentTypes InstrumentTypes
        {
            get { return _instrumentTypes; }
            set
            {
                if (_instrumentTypes != value)
                {
                    _instrumentTypes = value;
                    _settings.SetFilter(_instrumentTypes);

                    if (_instrumentTreeLoaded)
                    {
                        BuildTree(false);
                    }
                }
            }
        }

        public ForexOptionStrategyTypes StrategyTypes
        {
            get { return _strategyTypes; }
            set
            {
                if (_strategyTypes != value)
                {
                    _strategyTypes = value;
                    _settings.SetStrategyFilter(_strategyTypes);

                    if (_instrumentTreeLoaded)
                    {
                        BuildTree(false);
                    }
                }
            }
        }

        /// <summary>
        /// Passes straight through to the settings. Unlike the other setters it does not rebuild,
        /// so a change after Load shows only on the next build.
        /// </summary>
        public bool ShowInstrumentGroups
        {
            get { return _settings.ShowInstrumentGroups; }
            set { _settings.ShowInstrumentGroups = value; }
        }

        public string DialogTitle
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>
        /// AllInstruments is not stored in the settings as such. The shell's global
        /// InstrumentDisplayMode is used instead, while the getter still returns the value the
        /// caller set.
        /// </summary>
        public InstrumentDisplayMode DisplayMode
        {
            get { return _displayMode; }
            set
            {
                if (_displayMode != value)
                {
                    _displayMode = value;
                    if (_displayMode != InstrumentDisplayMode.AllInstruments)
                    {
                        _settings.DisplayMode = _displayMode;
                    }
                    else
                    {
                        _settings.DisplayMode = ClientStation.Shell.InstrumentDisplayMode;
                    }

                    if (_instrumentTreeLoaded)
                    {
                        BuildTree(false);
                    }
                }
            }
        }

        /// <summary>
        /// When true, the toolbar shows the toggle between tradable and all instruments.
        /// </summary>
        public bool SupportNonTradableInstruments { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dalneza.FrontEnd.ClientStation.Instruments.IInstrumentFilter Filter
        {
            get
            {
                return _settings.Filter;
            }
            set
            {
                if (_settings.Filter != value)
                {
                    _settings.Filter = value;

                    if (_instrumentTreeLoaded)
                    {
                        BuildTree(false);
                    }
                }
            }
        }

        /// <summary>
        /// Disables whichever grouping button is checked so the active grouping cannot be
        /// reselected. It also shows the show-all toggle only when non-tradable instruments are
        /// supported and ties its checked state to the settings. The collapse-to-exchange button
        /// appears in mixed and exchange grouping, and collapse-to-sector in sector grouping, but
        /// only when strategy types are enabled.
        /// </summary>
        private void UpdateToolbar()
        {
            tsbGroupByMixedMode.Enabled = !tsbGroupByMixedMode.Checked;
            tsbGroupByExchanges.Enabled = !tsbGroupByExchanges.Checked;
            tsbGroupBySectors.Enabled = !tsbGroupBySectors.Checked;

            toolStripSeparatorShowAll.Visible = SupportNonTradableInstruments;
            tsbShowAllInstruments.Visible = SupportNonTradableInstruments;
            tsbShowAllInstruments.Checked = _settings.DisplayMode == InstrumentDisplayMode.AllInstruments;

            // True when _instrumentTypes has at least one bit the simple-types mask lacks.
            var stratEnabled = ((int)_instrumentTypes & SimpleInstrumentTypesMask) != (int)_instrumentTypes;
            if (stratEnabled)
            {
                tsbCollapsToExchanges.Visible = tsbGroupByMixedMode.Checked || tsbGroupByExchanges.Checked;                
                tsbCollapsToSectors.Visible = tsbGroupBySectors.Checked;
            }
            else
            {
                tsbCollapsToExchanges.Visible = false;
                tsbCollapsToSectors.Visible = false;
            }

            tsbGroupByMixedMode.Enabled = !tsbGroupByMixedMode.Checked;
            tsbGroupByExchanges.Enabled = !tsbGroupByExchanges.Checked;
            tsbGroupBySectors.Enabled = !tsbGroupBySectors.Checked;

            Refresh();
        }

        /// <summary>
        /// Applies an expansion level and settles the selection. When beginEndUpdate is false the
        /// caller already holds BeginUpdate, as BuildTree does. With restoreState, a node similar
        /// to _persistedElement takes precedence over nodeToSelect.
        /// </summary>
        private void SetExpandLevel(ExpandLevel expandLevel, DynamicTreeNode nodeToSelect, bool beginEndUpdate, bool restoreState)
        {
            Cursor = Cursors.WaitCursor;
            if (beginEndUpdate)
                treeViewInstrument.BeginUpdate();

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
                // first expand all exchanges, but not sectors.
                foreach (DynamicTreeNode root in treeViewInstrument.Nodes)
                {
                    var expandAllSubTree = true;

                    foreach (TreeNode childNode in root.DynamicNodes)
                    {
                        var dynamicChildNode = childNode as DynamicTreeNode;
                        if (treeViewInstrument.Nodes.Count >1 && InstrumentHandler.IsNodeAnInstrument(dynamicChildNode))
                        {
                            expandAllSubTree = false;
                            break;
                        }

                        childNode.Collapse();
                    }

                    if (expandAllSubTree)
                    {
                        root.Expand();
                    }
                    else
                    {
                        root.Collapse();
                    }
                }
            }

            if (restoreState && _persistedElement != null)
            {
                // Searches the rebuilt elements for one similar to the persisted selection.
                // GetAndDrillPathToNode then turns it into a node, opening the path down to it.
                var element = InstrumentHandler.FindDynamicElement(_treeElements, element1 => _persistedElement.IsSimilar(element1));
                if (element != null)
                    nodeToSelect = InstrumentHandler.GetAndDrillPathToNode(element);

                if (nodeToSelect != null)
                    treeViewInstrument.DynamicSelectedNode = nodeToSelect;
            }


            // Fallback order for the node to select: the restored or passed node, then the tree's
            // current selection, then the first root. The chosen node's element becomes the new
            // persisted element.
            if (treeViewInstrument.Nodes.Count > 0)
            {
                if (nodeToSelect == null)
                {
                    if (treeViewInstrument.SelectedNode == null)
                        nodeToSelect = treeViewInstrument.Nodes[0] as DynamicTreeNode;
                    else
                        nodeToSelect = treeViewInstrument.SelectedNode as DynamicTreeNode;
                }

                treeViewInstrument.DynamicSelectedNode = nodeToSelect;
                _persistedElement = nodeToSelect != null && nodeToSelect.DynamicStoreElement != null
                                                                ? nodeToSelect.DynamicStoreElement.ShallowCopy()
                                                                : null;

                // Scrolls the grandparent and parent into view before the node itself, so the
                // context above a deep selection stays visible without scrolling sideways.
                if (treeViewInstrument.SelectedNode != null)
                {
                    if (treeViewInstrument.SelectedNode.Parent != null)
                    {
                        if (treeViewInstrument.SelectedNode.Parent.Parent != null)
                            treeViewInstrument.SelectedNode.Parent.Parent.EnsureVisible();

                        treeViewInstrument.SelectedNode.Parent.EnsureVisible();
                    }
                    UIHelper.EnsureVisibleWithoutRightScrolling(treeViewInstrument.SelectedNode);
                }
            }

            if (beginEndUpdate)
                treeViewInstrument.EndUpdate();
            // Always refreshes the Select button, because programmatic selections are ignored by
            // the AfterSelect handler.
            UpdateUI();
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Turns on description and exchange/sector matching in the settings before the first
        /// build.
        /// </summary>
        private void SetFilter()
        {
            _settings.DescriptionFilter = true;
            _settings.ExchangeSectorFilter = true;
        }

        /// <summary>
        /// Rebuilds all root nodes from Shell.Instruments using the current grouping, filter text
        /// and settings. restoreState is passed on to SetExpandLevel to reselect the persisted
        /// element.
        /// </summary>
        private void BuildTree(bool restoreState = false)
        {
            Cursor = Cursors.WaitCursor;
            treeViewInstrument.SuspendLayout();
            treeViewInstrument.BeginUpdate();
            ViewStates viewState;
            // Only one grouping button is checked at a time, and mixed mode is the fallback when
            // neither exchange nor sector grouping is checked.
            if (tsbGroupByExchanges.Checked)
                viewState = ViewStates.FirstLevelExchange;
            else if (tsbGroupBySectors.Checked)
                viewState = ViewStates.FirstLevelSector;
            else
                viewState = ViewStates.Mixed;

            _settings.DisplayType = InstrumentFilterSettings.DisplayTypes.InstrumentSelectionTree;

            treeViewInstrument.Nodes.Clear();

            long numV, numT;
            _treeElements = ClientStation.Shell.Instruments.BuildInstrumentTreeElements(viewState, txtFilter.Text, _settings, true, false, out numV, out numT);

            DynamicStoreBranchElement favoritesRootElement = null;
            // The favorites folder is built separately and inserted at index 0, so it becomes the
            // first root whenever it has children.
            ClientStation.Shell.Instruments.UpdateFavoritesFolderElement(ref favoritesRootElement, viewState, txtFilter.Text, _settings, true, 0);
            _treeElements.Insert(0, favoritesRootElement);

            var nodeList = new List<DynamicTreeNode>();
            // Roots without children are left out, so an empty favorites folder or group does not
            // appear as a node.
            foreach (var element in _treeElements)
            {
                var childBranch = element as DynamicStoreBranchElement;
                if (childBranch.Children != null && childBranch.Children.Count > 0)
                {
                    nodeList.Add(new DynamicTreeNode(element));
                }
            }

            treeViewInstrument.AddDynamicNodes(nodeList);
            nodeList.Clear();
            nodeList = null;

            // Shows the two counts returned by BuildInstrumentTreeElements in the info strip above
            // the tree.
            infoFilter1.SetInfoText(numV, numT, ClientStation.Strings.FilterShortTextInstrument2,
                                    ClientStation.Strings.FilterLongTextInstrument2);

            if (treeViewInstrument.Nodes.Count > 0)
            {
                DynamicTreeNode nodeToSelect = null;

                ExpandLevel expandState;
                // Exchange grouping starts fully collapsed, and the other groupings open down to
                // exchanges and sectors.
                if (tsbGroupByExchanges.Checked)
                    expandState = ExpandLevel.CollapsedAll;
                else
                    expandState = ExpandLevel.ExpandedToExchangeSectors;

                // With filter text, the first matching element is drilled open and preselected,
                // and the level is raised to at least ExpandedToExchangeSectors so the match is
                // reachable.
                var forceExpand = !string.IsNullOrEmpty(txtFilter.Text);
                if (forceExpand)
                {
                    DynamicStoreTreeElement element = InstrumentHandler.FindElementFromString(_treeElements, txtFilter.Text);
                    nodeToSelect = InstrumentHandler.GetAndDrillPathToNode(element);

                    if (expandState < ExpandLevel.ExpandedToExchangeSectors)
                        expandState = ExpandLevel.ExpandedToExchangeSectors;
                }

                // Counts roots whose element type is Forex and remembers the index of the last
                // one.
                var nForexes = 0;
                var forexNodeIdx = 0;
                for (int i = 0; i < treeViewInstrument.Nodes.Count; i++)
                {
                    var root = treeViewInstrument.Nodes[i] as DynamicTreeNode;
                    if (root != null)
                    {
                        var dynamicStoreTreeElement = root.DynamicStoreElement;
                        if (dynamicStoreTreeElement != null
                            && dynamicStoreTreeElement.ElementType == ElementType.Forex)
                        {
                            nForexes++;
                            forexNodeIdx = i;
                        }
                    }
                }

                // With exactly one Forex root, a collapsed tree opens to exchange/sector level. If
                // that root has at most one child it opens completely. For example, one Forex root
                // with a single child yields ExpandedAll.
                if (nForexes == 1)
                {
                    if (expandState == ExpandLevel.CollapsedAll)
                        expandState = ExpandLevel.ExpandedToExchangeSectors;

                    var b = ((DynamicTreeNode)treeViewInstrument.Nodes[forexNodeIdx]).DynamicStoreElement as DynamicStoreBranchElement;
                    if (b == null || b.Children.Count <= 1)
                        expandState = ExpandLevel.ExpandedAll;
                }

                if (nodeToSelect == null)
                    nodeToSelect = treeViewInstrument.Nodes[0] as DynamicTreeNode;
                // Passes false for beginEndUpdate because BeginUpdate is already active in this
                // method.
                SetExpandLevel(expandState, nodeToSelect, false, restoreState);
            }

            // EndUpdate comes before EnsureSelectedNodeIsVisible so scrolling works on the redrawn
            // tree.
            treeViewInstrument.ResumeLayout();
            treeViewInstrument.EndUpdate();
            treeViewInstrument.EnsureSelectedNodeIsVisible();
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Enables Select only while the selected node is an instrument, not a folder, exchange or
        /// sector.
        /// </summary>
        private void UpdateUI()
        {
            // select button
            bool enabled = false;
            var node = treeViewInstrument.DynamicSelectedNode;
            if (node != null)
            {
                if (InstrumentHandler.IsNodeAnInstrument(node))
                    enabled = true;
            }

            btnSelect.Enabled = enabled;
        }

        /// <summary>
        /// Returns the selected instrument when every bit of its type is within InstrumentTypes,
        /// checked by masking and comparing. Otherwise it asks the instrument registry for a
        /// similar instrument restricted to InstrumentTypes. Returns null for non-instrument nodes.
        /// </summary>
        private Dalneza.Mits2.Communication.Clients.InstrumentData FindSelectedInstrument()
        {
            // if the seleted element is an instrument, return it
            var node = treeViewInstrument.SelectedNode as DynamicTreeNode;
            if (node != null && InstrumentHandler.IsNodeAnInstrument(node))
            {
                var store = node.DynamicStoreElement as DynamicStoreInstrumentElement;
                if (store != null)
                {
                    // if the supported type of the instrument in tree is ok, return this
                    if ((store.Instrument.Type & InstrumentTypes) == store.Instrument.Type)
                        return store.Instrument;

                    // otherwise search the dictionary for a similar instrument that has the supported type

                    var sInstr = ClientStation.Shell.Instruments.GetInstrument(store.Instrument, InstrumentTypes, InstrumentOptions.None) ;

                    return sInstr;
                }
            }
            return null;
        }

        /// <summary>
        /// Closes the dialog with OK only when an instrument was resolved. On null the dialog stays
        /// open.
        /// </summary>
        private void SelectInstrument()
        {
            Dalneza.Mits2.Communication.Clients.InstrumentData instrument = FindSelectedInstrument();
            if (instrument != null)
            {
                _selectedInstrumentData = instrument;
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Sizes tree rows from the font height of "Mg", which spans ascender and descender, with a
        /// floor of 16 plus one pixel. For example, 13 px gives 17 and 20 px gives 21.
        /// </summary>
        private void UpdateItemHeight()
        {
            using (var gra = treeViewInstrument.CreateGraphics())
            {
                var strSize = gra.MeasureString("Mg", treeViewInstrument.Font);
                var itemHeight = (int)strSize.Height;

                itemHeight = Math.Max(itemHeight, 16) + 1;
                treeViewInstrument.ItemHeight = itemHeight;
            }
        }

        #region events
        /// <summary>
        /// Icons and toolbar theme are applied before the first build, and SetFilter runs before
        /// BuildTree so the first build uses the matching flags.
        /// </summary>
        private void InstrumentTreeSelector_Load(object sender, EventArgs e)
        {
            Icon = ClientStation.Resources.GetApplicationIcon();

            treeViewInstrument.ImageList = ClientStation.Resources.Icons;

            ThemeStyle style = ClientStation.Resources.ThemeStyle;
            UIHelper.InitializeToolStrip(toolStrip, style);

            UpdateToolbar();

            SetFilter();
            BuildTree(false);

            // When the tree has more than one root other than organization nodes, everything
            // starts collapsed. A single group or organization-only roots keep BuildTree's
            // expansion.
            int nNonOrgNodes = treeViewInstrument.Nodes.OfType<DynamicTreeNode>().Count(p =>
                                                                                        p.DynamicStoreElement.ElementType !=
                                                                                        ElementType.Organization);

            if (nNonOrgNodes > 1)
                SetExpandLevel(ExpandLevel.CollapsedAll, null, true, false);

            UpdateItemHeight();
            // From here on, changes to the type, strategy, display mode and filter properties
            // rebuild the tree immediately.
            _instrumentTreeLoaded = true;

            UpdateUI();

            // Puts keyboard focus in the filter box so the user can start typing at once.
            txtFilter.Focus();
            txtFilter.Select();
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            SelectInstrument();
        }

        private void treeViewInstrument_DoubleClick(object sender, EventArgs e)
        {
            SelectInstrument();
        }

        /// <summary>
        /// TreeViewAction.Unknown marks programmatic selection, which SetExpandLevel already
        /// follows with UpdateUI.
        /// </summary>
        private void treeViewInstrument_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Action != TreeViewAction.Unknown)
                UpdateUI();
        }

        /// <summary>
        /// Only user-driven selections update _persistedElement. Programmatic selections during
        /// rebuilds would otherwise overwrite the element to restore.
        /// </summary>
        private void treeViewInstrument_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            var curNode = e.Node as DynamicTreeNode;
            if (curNode != null)
            {
                if (e.Action == TreeViewAction.Unknown)
                    return;
                DynamicStoreTreeElement element = curNode.DynamicStoreElement;
                _persistedElement = element != null ? element.ShallowCopy() : null;
            }
        }

        /// <summary>
        /// Only stamps the time; the rebuild is deferred to timer_Tick so each keystroke does not
        /// rebuild the tree.
        /// </summary>
        private void txtFilter_TextChanged(object sender, EventArgs e)
        {
            _lastTickCount = Environment.TickCount;
        }
        #endregion

        #region context menu
        /// <summary>
        /// Rebuilds once the last keystroke is more than 500 ms old and clears the stamp so the
        /// rebuild happens once. Int subtraction wraps, so the difference stays correct when
        /// TickCount rolls over.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (_lastTickCount != 0)
            {
                if (Environment.TickCount - _lastTickCount > 500)
                {
                    _lastTickCount = 0;
                    BuildTree();
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// Builds an Expand submenu: collapse to contract types, then collapse to exchanges or to
        /// sectors, then expand all. In exchange grouping the exchange item appears only when
        /// strategy types are enabled; other groupings always get the sector item.
        /// </summary>
        private void BuildContextMenu(ContextMenuStrip menu)
        {
            ToolStripMenuItem mnu = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentTreeExpandText);

            ToolStripMenuItem mnuCol = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentTreeCollapseContractType, null,
                                                   mnuContract_Click);
            mnuCol.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.CollapseToContractTypes);

            ToolStripMenuItem mnuFul = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentTreeExpandFull, null, mnuFull_Click);
            mnuFul.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.ExpandAll);

            mnu.DropDownItems.Add(mnuCol);
            if (tsbGroupByExchanges.Checked)
            {
                var stratEnabled = ((int)_instrumentTypes & SimpleInstrumentTypesMask) != (int)_instrumentTypes;
                if (stratEnabled)
                {
                    ToolStripMenuItem mnuExch = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentTreeCollapseExchange, null, mnuExchange_Click);
                    mnuExch.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.CollapseToExchanges);
                    mnu.DropDownItems.Add(mnuExch);
                }
            }
            else
            {
                ToolStripMenuItem mnuSect = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.InstrumentTreeCollapseSector, null, mnuSector_Click);
                mnuSect.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.CollapseToSectors);
                mnu.DropDownItems.Add(mnuSect);
            }

            mnu.DropDown.ImageList = menu.ImageList; 
            mnu.DropDownItems.Add(mnuFul);
            menu.Items.Add(mnu);
        }

        /// <summary>
        /// The menu is cleared and rebuilt on every opening so its items follow the current
        /// grouping and instrument types.
        /// </summary>
        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            e.Cancel = false;
            ContextMenuHelper.ResetContextMenu(contextMenuStrip);
            BuildContextMenu(contextMenuStrip);
        }

        /// <summary>
        /// Sector and exchange collapsing both map to the same ExpandedToExchangeSectors level; the
        /// grouping decides what the first tree level holds.
        /// </summary>
        private void mnuSector_Click(object sender, EventArgs e)
        {
            SetExpandLevel(ExpandLevel.ExpandedToExchangeSectors, null, true, false);
        }

        private void mnuFull_Click(object sender, EventArgs e)
        {
            SetExpandLevel(ExpandLevel.ExpandedAll, null, true, false);
        }

        private void mnuExchange_Click(object sender, EventArgs e)
        {
            SetExpandLevel(ExpandLevel.ExpandedToExchangeSectors, null, true, false);

        }

        /// <summary>
        /// Also wired to the collapse-to-contract-types toolbar button.
        /// </summary>
        private void mnuContract_Click(object sender, EventArgs e)
        {
            SetExpandLevel(ExpandLevel.CollapsedAll, null, true, false);
        }
        #endregion

        #region toolbar events

        private void tsbGroupByMixedMode_Click(object sender, EventArgs e)
        {
            SetViewStateSelection(ViewStates.Mixed);
        }

        private void tsbGroupByExchanges_Click(object sender, EventArgs e)
        {
            SetViewStateSelection(ViewStates.FirstLevelExchange);
        }

        private void tsbGroupBySectors_Click(object sender, EventArgs e)
        {
            SetViewStateSelection(ViewStates.FirstLevelSector);
        }

        /// <summary>
        /// Checks exactly one grouping button, refreshes the toolbar, and rebuilds with
        /// restoreState true so the previously selected instrument is found again under the new
        /// grouping.
        /// </summary>
        private void SetViewStateSelection(ViewStates viewState)
        {
            switch (viewState)
            {
                case ViewStates.Mixed:
                    tsbGroupByMixedMode.Checked = true;
                    tsbGroupByExchanges.Checked = false;
                    tsbGroupBySectors.Checked = false;
                    break;
                case ViewStates.FirstLevelExchange:
                    tsbGroupByMixedMode.Checked = false;
                    tsbGroupByExchanges.Checked = true;
                    tsbGroupBySectors.Checked = false;
                    break;
                case ViewStates.FirstLevelSector:
                    tsbGroupByMixedMode.Checked = false;
                    tsbGroupByExchanges.Checked = false;
                    tsbGroupBySectors.Checked = true;
                    break;
            }

            UpdateToolbar();
            BuildTree(true);
        }

        /// <summary>
        /// Toggles between all and tradable instruments. DefaultFromMenu counts as tradable, and
        /// any other mode switches to tradable.
        /// </summary>
        private void tsbShowAllInstruments_Click(object sender, EventArgs e)
        {
            switch (_settings.DisplayMode)
            {
                case InstrumentDisplayMode.TradableInstruments:
                case InstrumentDisplayMode.DefaultFromMenu:
                    _settings.DisplayMode = InstrumentDisplayMode.AllInstruments;
                    break;

                case InstrumentDisplayMode.AllInstruments:
                    _settings.DisplayMode = InstrumentDisplayMode.TradableInstruments;
                    break;

                default:
                    _settings.DisplayMode = InstrumentDisplayMode.TradableInstruments;
                    break;
            }

            UpdateToolbar();
            BuildTree(false);
        }



        #endregion

        #region filter events
        private void treeViewInstrument_MouseDown(object sender, MouseEventArgs e)
        {
            Point pt = new Point(e.X, e.Y);
            var node = treeViewInstrument.GetNodeAt(pt) as DynamicTreeNode;
        }

        /// <summary>
        /// Expanding or collapsing can change the selected node, so the Select button is
        /// re-evaluated.
        /// </summary>
        private void treeViewInstrument_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            UpdateUI();
        }

        private void treeViewInstrument_AfterExpand(object sender, TreeViewEventArgs e)
        {
            UpdateUI();
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstrumentSelectionForm));
            this.treeViewInstrument = new Dalneza.FrontEnd.ClientStation.Controls.DynamicTreeView();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.txtFilter = new Dalneza.FrontEnd.ClientStation.Controls.SearchBox.SearchTextBox();
            this.btnSelect = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.pnlInfo = new System.Windows.Forms.Panel();
            this.infoFilter1 = new Dalneza.FrontEnd.ClientStation.Controls.InfoFilter();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.tsbGroupByMixedMode = new System.Windows.Forms.ToolStripButton();
            this.tsbGroupByExchanges = new System.Windows.Forms.ToolStripButton();
            this.tsbGroupBySectors = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbCollapsToContractTypes = new System.Windows.Forms.ToolStripButton();
            this.tsbCollapsToExchanges = new System.Windows.Forms.ToolStripButton();
            this.tsbCollapsToSectors = new System.Windows.Forms.ToolStripButton();
            this.tsbExpandAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorShowAll = new System.Windows.Forms.ToolStripSeparator();
            this.tsbShowAllInstruments = new System.Windows.Forms.ToolStripButton();
            this.pnlInfo.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeViewInstrument
            // 
            this.treeViewInstrument.ContextMenuStrip = this.contextMenuStrip;
            resources.ApplyResources(this.treeViewInstrument, "treeViewInstrument");
            this.treeViewInstrument.HideSelection = false;
            this.treeViewInstrument.ItemHeight = 17;
            this.treeViewInstrument.Name = "treeViewInstrument";
            this.treeViewInstrument.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeViewInstrument_AfterCollapse);
            this.treeViewInstrument.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeViewInstrument_AfterExpand);
            this.treeViewInstrument.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewInstrument_AfterSelect);
            this.treeViewInstrument.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewInstrument_BeforeSelect);
            this.treeViewInstrument.DoubleClick += new System.EventHandler(this.treeViewInstrument_DoubleClick);
            this.treeViewInstrument.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeViewInstrument_MouseDown);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Name = "contextMenuStrip";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // txtFilter
            // 
            resources.ApplyResources(this.txtFilter, "txtFilter");
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.TextChanged += new System.EventHandler(this.txtFilter_TextChanged);
            // 
            // btnSelect
            // 
            resources.ApplyResources(this.btnSelect, "btnSelect");
            this.btnSelect.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // pnlInfo
            // 
            resources.ApplyResources(this.pnlInfo, "pnlInfo");
            this.pnlInfo.Controls.Add(this.treeViewInstrument);
            this.pnlInfo.Controls.Add(this.infoFilter1);
            this.pnlInfo.Name = "pnlInfo";
            // 
            // infoFilter1
            // 
            resources.ApplyResources(this.infoFilter1, "infoFilter1");
            this.infoFilter1.Name = "infoFilter1";
            this.infoFilter1.TabStop = false;
            // 
            // toolStrip
            // 
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbGroupByMixedMode,
            this.tsbGroupByExchanges,
            this.tsbGroupBySectors,
            this.toolStripSeparator1,
            this.tsbCollapsToContractTypes,
            this.tsbCollapsToExchanges,
            this.tsbCollapsToSectors,
            this.tsbExpandAll,
            this.toolStripSeparatorShowAll,
            this.tsbShowAllInstruments});
            resources.ApplyResources(this.toolStrip, "toolStrip");
            this.toolStrip.Name = "toolStrip";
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
            // tsbCollapsToContractTypes
            // 
            this.tsbCollapsToContractTypes.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbCollapsToContractTypes, "tsbCollapsToContractTypes");
            this.tsbCollapsToContractTypes.Name = "tsbCollapsToContractTypes";
            this.tsbCollapsToContractTypes.Click += new System.EventHandler(this.mnuContract_Click);
            // 
            // tsbCollapsToExchanges
            // 
            this.tsbCollapsToExchanges.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbCollapsToExchanges, "tsbCollapsToExchanges");
            this.tsbCollapsToExchanges.Name = "tsbCollapsToExchanges";
            this.tsbCollapsToExchanges.Click += new System.EventHandler(this.mnuExchange_Click);
            // 
            // tsbCollapsToSectors
            // 
            this.tsbCollapsToSectors.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbCollapsToSectors, "tsbCollapsToSectors");
            this.tsbCollapsToSectors.Name = "tsbCollapsToSectors";
            this.tsbCollapsToSectors.Click += new System.EventHandler(this.mnuSector_Click);
            // 
            // tsbExpandAll
            // 
            this.tsbExpandAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbExpandAll, "tsbExpandAll");
            this.tsbExpandAll.Name = "tsbExpandAll";
            this.tsbExpandAll.Click += new System.EventHandler(this.mnuFull_Click);
            // 
            // toolStripSeparatorShowAll
            // 
            this.toolStripSeparatorShowAll.Name = "toolStripSeparatorShowAll";
            resources.ApplyResources(this.toolStripSeparatorShowAll, "toolStripSeparatorShowAll");
            // 
            // tsbShowAllInstruments
            // 
            this.tsbShowAllInstruments.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowAllInstruments, "tsbShowAllInstruments");
            this.tsbShowAllInstruments.Name = "tsbShowAllInstruments";
            this.tsbShowAllInstruments.Click += new System.EventHandler(this.tsbShowAllInstruments_Click);
            // 
            // InstrumentSelectionForm
            // 
            this.AcceptButton = this.btnSelect;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.btnSelect);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.txtFilter);
            this.Controls.Add(this.pnlInfo);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InstrumentSelectionForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.InstrumentTreeSelector_Load);
            this.pnlInfo.ResumeLayout(false);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
