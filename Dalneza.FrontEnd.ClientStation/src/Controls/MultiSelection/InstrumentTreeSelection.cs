/*
 * Hosts an instrument tree view with multi-selection, and shows the full instrument tree minus the
 * elements held in three per-category exclusion sets. Initialize prepares the filter settings.
 * BuildTree then gets the tree, strips excluded elements and empty group branches, adds the
 * remaining roots as nodes, and reapplies the text filter, expand level and focus. AddItems takes
 * items out of the exclusion sets and RemoveItems puts them in, and both rebuild the tree.
 * GetItems and GetSelectedItems turn the shown or selected elements back into persisted item data.
 * SetFocusElement keeps a focus target only once Initialized is true, which GetSelectedItems,
 * AddItems and RemoveItems set.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items;
using Dalneza.FrontEnd.ClientStation.Instruments;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection
{
    // Tree view with custom multi-selection ability
    public class InstrumentTreeSelection : TreeSelectionBase
    {
        private static IShell Shell => ClientStation.Shell;
        private static ResourceHandler Resources => ClientStation.Resources;
        private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
        /// <summary>
        /// Bit mask tested against the supported instrument types in BuildContextMenu to decide
        /// whether the exchange-level menu entry is offered.
        /// </summary>
        private const int InstrumentTypesWithoutExchangeLevel = 253959;

        /// <summary>
        /// Tree built once with an empty text filter on first use, and reused from then on for
        /// unfiltered rebuilds; nothing in this class resets it, so later settings changes reach
        /// only text-filtered builds.
        /// </summary>
        private List<DynamicStoreTreeElement> _cachedTree;
        private InstrumentTypes _instrumentTypes;
        /// <summary>
        /// When set, the next BuildTree marks every instrument as excluded before showing the tree,
        /// and then clears the flag so this happens only once.
        /// </summary>
        private bool _needCleanupOnInitialization;

        public InstrumentTreeSelection()
        {
            // The view is created here rather than by a designer, and the casts to
            // MultiSelectionInstrumentTreeView elsewhere in this class rely on this concrete type.
            TreeView = new MultiSelectionInstrumentTreeView
            {
                Dock = DockStyle.Fill,
                HideSelection = true,
                Name = "treeView"
            };
            AddToTreeViewPanel(TreeView);

            // Casting ~0 sets every flag, so all instrument types are supported until
            // SupportedInstrumentTypes is assigned. The filter is pushed into _settings later by
            // Initialize.
            _instrumentTypes = (InstrumentTypes) ~0;
            SupportNonTradableInstruments = true;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SupportNonTradableInstruments { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SupportPositionGroups
        {
            // Forwards straight to the filter settings, so the value takes effect only on tree
            // builds that are not served from an already filled cache.
            get { return _settings.ShowPositionsInstrumentGroups; }
            set { _settings.ShowPositionsInstrumentGroups = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SupportEmptyPositionGroups { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public InstrumentTypes SupportedInstrumentTypes
        {
            get { return _instrumentTypes; }
            set
            {
                _instrumentTypes = value;
                // The setter also pushes the new types into the filter settings, while the
                // constructor only assigns the field and leaves it to Initialize.
                _settings.SetFilter(_instrumentTypes);
            }
        }

        public override void Initialize(List<IMultiSelectionItem> items, bool isSelector)
        {
            // The base call runs first, and the filter settings below are then overwritten for the
            // instrument-selection view. The cached tree is not rebuilt here.
            base.Initialize(items, isSelector);
            _settings.DescriptionFilter = true;
            _settings.ExchangeSectorFilter = true;
            _settings.DisplayType = InstrumentFilterSettings.DisplayTypes.InstrumentSelectionTree;
            _settings.DisplayMode = ClientStation.Shell.InstrumentDisplayMode;
            _settings.SetFilter(_instrumentTypes);
            _settings.ShowInstrumentGroups = false;
            _settings.ShowGeneralInstrumentGroups = true;

            // A non-selector instance starts with every instrument excluded on its first build, so
            // its list begins empty and is filled through AddItems.
            _needCleanupOnInitialization = !isSelector;
            // Makes the next ApplyExpandLevel apply ExpandLevel once. That method clears the flag
            // again.
            ForceApplyExpandLevel = true;

            // Clears any pending focus target. While Initialized is false this always stores null.
            SetFocusElement(null);
        }

        /// <summary>
        /// Collects every element currently in the tree, root nodes included, and converts
        /// instrument leaves, group branches and group-collection branches into item data. Other
        /// branch kinds contribute nothing.
        /// </summary>
        public override List<IMultiSelectionItem> GetItems()
        {
            var tree = new List<IMultiSelectionItem>();
            foreach (DynamicTreeNode rootNode in TreeView.Nodes)
            {
                DynamicStoreTreeElement el = rootNode.DynamicStoreElement;
                // Passing false makes the iterator yield the root element itself before its
                // descendants, in depth-first pre-order.
                foreach (var child in ChildrenIterator(el, false))
                {
                    var item = child as DynamicStoreInstrumentTreeElement;
                    if (item != null)
                        tree.Add(new InstrumentItemData(item.Instrument.GetPersistData(), true));
                    else
                    {
                        // Group and group-collection checks are separate ifs, and elements whose
                        // group object is null are skipped.
                        var groupItem = child as DynamicStoreInstrumentGroupBranchElement;
                        if (groupItem != null && groupItem.InstrumentGroup != null)
                            tree.Add(new InstrumentItemData(groupItem.InstrumentGroup.GetPersistData(
                                    default(InstrumentOptions)), true));

                        var groupItemCollection = child as DynamicStoreInstrumentGroupCollectionBranchElement;
                        if (groupItemCollection != null && groupItemCollection.InstrumentGroupCollection != null)
                            tree.Add(new InstrumentItemData(groupItemCollection.InstrumentGroupCollection.GetPersistData(
                                    default(InstrumentOptions)), true));
                    }
                }
            }
            return tree;
        }

        /// <summary>
        /// Like GetItems, but only for the nodes the multi-selection view reports as selected.
        /// Their descendants are not expanded into the result.
        /// </summary>
        public override List<IMultiSelectionItem> GetSelectedItems()
        {
            List<IMultiSelectionItem> nodes = new List<IMultiSelectionItem>();
            foreach (DynamicTreeNode selectedNode in ((MultiSelectionInstrumentTreeView)this.TreeView).GetSelectedNodes())
            {
                var treeBranch = (DynamicStoreTreeElement)selectedNode.DynamicStoreElement;
                var item = treeBranch as DynamicStoreInstrumentTreeElement;
                if (item != null)
                    nodes.Add(new InstrumentItemData(item.Instrument.GetPersistData(), true));
                else
                {
                    var groupItem = treeBranch as DynamicStoreInstrumentGroupBranchElement;
                    if (groupItem != null && groupItem.InstrumentGroup != null)
                        nodes.Add(new InstrumentItemData(groupItem.InstrumentGroup.GetPersistData(
                                    default(InstrumentOptions)), true));

                    var groupItemCollection = treeBranch as DynamicStoreInstrumentGroupCollectionBranchElement;
                    if (groupItemCollection != null && groupItemCollection.InstrumentGroupCollection != null)
                        nodes.Add(new InstrumentItemData(groupItemCollection.InstrumentGroupCollection.GetPersistData(
                                    default(InstrumentOptions)), true));
                }
            }
            // After the first read of the selection, SetFocusElement and HandleFocusOnNodeRemove
            // start tracking focus.
            Initialized = true;
            return nodes;
        }

        // cfd and other have to be removed from different collections.
        private readonly HashSet<DynamicStoreTreeElement> _excludedCfdElements = new HashSet<DynamicStoreTreeElement>();
        private readonly HashSet<DynamicStoreTreeElement> _excludedStockElements = new HashSet<DynamicStoreTreeElement>();
        /// <summary>
        /// Elements that are not instruments, such as group and group-collection branches, keep the
        /// category enum's default value, so they land in whichever set the switch picks for that
        /// value. AddItems, RemoveItems and RemoveExcludedItems all apply this same rule, so
        /// lookups stay consistent.
        /// </summary>
        private readonly HashSet<DynamicStoreTreeElement> _excludedOtherElements = new HashSet<DynamicStoreTreeElement>();

        /// <summary>
        /// Element to select after the next rebuild. RemoveExcludedItems and RemoveEmptyBranches
        /// move it to a neighbour when they prune it.
        /// </summary>
        private DynamicStoreTreeElement _focusElement;
        private readonly InstrumentFilterSettings _settings = new InstrumentFilterSettings();

        /// <summary>
        /// Takes the given items out of the exclusion sets so they reappear, then rebuilds. The
        /// elements are built fresh from persisted data, so HashSet membership depends on how these
        /// element types define equality.
        /// </summary>
        public override void AddItems(List<IMultiSelectionItem> items)
        {
            if (!ElementsRemovable)
                return;

            SetFocusElement(null);
            DynamicStoreTreeElement removedItem = null;
            // Each item is cast to IMultiSelectionInstrumentItem, so any other item type in the
            // list throws an InvalidCastException.
            foreach (IMultiSelectionInstrumentItem data in items)
            {
                InstrumentData instrument;
                InstrumentGroup instrumentGroup;
                InstrumentGroupCollection instrumentGroupCollection;
                Helper.ParseInstrumentPersistData(data.InstrumentPersistData, out instrument, out instrumentGroup,
                                                  out instrumentGroupCollection);

                // Only instruments carry a category, so groups and collections fall into the set
                // chosen for the enum's default value.
                InstrumentCategory category = default(InstrumentCategory);
                if (instrument != null)
                {
                    category = instrument.InstrumentCategory;
                    removedItem = new DynamicStoreInstrumentTreeElement(instrument);
                }
                else if (instrumentGroup != null)
                    removedItem = new DynamicStoreInstrumentGroupBranchElement(instrumentGroup);
                else if (instrumentGroupCollection != null)
                    removedItem = new DynamicStoreInstrumentGroupCollectionBranchElement(instrumentGroupCollection);

                // If parsing yields nothing, removedItem still holds the previous item's element,
                // so that element is removed again, which is harmless for a set.
                if (removedItem != null)
                {
                    switch (category)
                    {
                        case InstrumentCategory.Cfd:
                            _excludedCfdElements.Remove(removedItem);
                            break;
                        case InstrumentCategory.Stock:
                            _excludedStockElements.Remove(removedItem);
                            break;
                        default:
                            _excludedOtherElements.Remove(removedItem);
                            break;
                    }
                }
            }
            // Focus goes to the last parsed element, so after adding several items the final one
            // is selected. Before Initialized this stores null.
            SetFocusElement(removedItem);
            BuildTree();
            Initialized = true;
        }

        /// <summary>
        /// Mirror of AddItems: the parsed elements are added to the exclusion sets, so the next
        /// BuildTree prunes them from the shown tree.
        /// </summary>
        public override void RemoveItems(List<IMultiSelectionItem> items)
        {
            if (!ElementsRemovable)
                return;

            DynamicStoreTreeElement removedItem = null;
            foreach (IMultiSelectionInstrumentItem data in items)
            {
                InstrumentData instrument;
                InstrumentGroup instrumentGroup;
                InstrumentGroupCollection instrumentGroupCollection;
                Helper.ParseInstrumentPersistData(data.InstrumentPersistData, out instrument, out instrumentGroup,
                                                  out instrumentGroupCollection);

                InstrumentCategory category = default(InstrumentCategory);
                if (instrument != null)
                {
                    category = instrument.InstrumentCategory;
                    removedItem = new DynamicStoreInstrumentTreeElement(instrument);
                }
                else if (instrumentGroup != null)
                    removedItem = new DynamicStoreInstrumentGroupBranchElement(instrumentGroup);
                else if (instrumentGroupCollection != null)
                    removedItem = new DynamicStoreInstrumentGroupCollectionBranchElement(instrumentGroupCollection);

                if (removedItem != null)
                {
                    switch (category)
                    {
                        case InstrumentCategory.Cfd:
                            _excludedCfdElements.Add(removedItem);
                            break;
                        case InstrumentCategory.Stock:
                            _excludedStockElements.Add(removedItem);
                            break;
                        default:
                            _excludedOtherElements.Add(removedItem);
                            break;
                    }
                }
            }
            // Assigned directly, unlike AddItems, so the last removed element becomes the focus
            // target even before Initialized. When it is pruned, HandleFocusOnNodeRemove moves
            // focus to a neighbour.
            _focusElement = removedItem;
            BuildTree();
            Initialized = true;
        }

        /// <summary>
        /// beginEndUpdate is false when BuildTree calls this, because BuildTree already wraps the
        /// whole rebuild in BeginUpdate and EndUpdate.
        /// </summary>
        protected override void ApplyExpandLevel(bool beginEndUpdate)
        {
            this.Cursor = Cursors.WaitCursor;
            if (beginEndUpdate)
            {
                TreeView.BeginUpdate();
            }

            // The expand level is applied only while ForceApplyExpandLevel is set (by Initialize),
            // and the flag is cleared at the end. Later rebuilds therefore keep the view's default
            // expansion instead of re-applying the level.
            if (ForceApplyExpandLevel)
            {
                switch (ExpandLevel)
                {
                    case EExpandLevel.CollapseAll:
                        TreeView.CollapseAll();
                        break;
                    case EExpandLevel.ExpandAll:
                        TreeView.ExpandAll();
                        break;
                    default:
                        // Any other level collapses everything and then expands just the root
                        // nodes, leaving one level of children visible.
                        TreeView.CollapseAll();
                        foreach (TreeNode node in TreeView.Nodes)
                        {
                            node.Expand();
                        }
                        break;
                }
            }
            // Selection is settled before EndUpdate, so the node is already chosen when the view
            // repaints and EnsureSelectedNodeIsVisible scrolls to it.
            HandleFocus();

            if (beginEndUpdate)
            {
                TreeView.EndUpdate();
            }
            EnsureSelectedNodeIsVisible();
            ForceApplyExpandLevel = false;
            this.Cursor = Cursors.Default;
        }

        protected override void BuildTree()
        {
            this.Cursor = Cursors.WaitCursor;
            TreeView.SuspendLayout();
            TreeView.BeginUpdate();
            // Nodes are cleared and rebuilt from scratch on every call. The exclusion sets and
            // focus target are the only state kept between builds.
            TreeView.Nodes.Clear();

            List<DynamicStoreTreeElement> tree = GetInstrumentTree();
            // First build of a non-selector instance: every instrument leaf goes into the
            // exclusion sets, so only branches survive the pruning below.
            if (_needCleanupOnInitialization)
            {
                _needCleanupOnInitialization = false;
                SetAllElementsExcluded(tree);
            }

            List<DynamicTreeNode> nodes = new List<DynamicTreeNode>();
            for (int index = 0; index < tree.Count; index++)
            {
                DynamicStoreTreeElement el = tree[index];
                // Top-level branches with null or empty Children are skipped without creating a
                // node, but they stay in the tree list passed to ApplyFilter.
                bool isNotEmptyBranch = !(el is DynamicStoreBranchElement) ||
                ( (el as DynamicStoreBranchElement).Children != null && (el as DynamicStoreBranchElement).Children.Count != 0);
                if (!isNotEmptyBranch)
                    continue;

                // Both passes mutate the element's subtree. Each returns true only when the
                // top-level element itself must go, because it has no parent branch to be removed
                // from.
                var excludedNullParent = RemoveExcludedItems(el);
                bool emptyParentBranch = RemoveEmptyBranches(el);
                if (excludedNullParent || emptyParentBranch)
                {
                    // remove top-level leafs
                    tree.RemoveAt(index);
                    // After RemoveAt, the next element has shifted into this index, so stepping
                    // back keeps it from being skipped.
                    index--;
                    continue;
                }
                nodes.Add(new DynamicTreeNode(el));
            }
            ((DynamicTreeView)TreeView).AddDynamicNodes(nodes);
            nodes.Clear();
            // Uses the pruned tree list, so the text search only finds elements that are still
            // shown.
            ApplyFilter(TextFilter, tree);

            // Called with false because BeginUpdate is already active. It also runs HandleFocus
            // and scrolls the selection into view.
            ApplyExpandLevel(false);

            TreeView.EndUpdate();
            TreeView.ResumeLayout();
            this.Cursor = Cursors.Default;
        }

        #region Tree Helper Methods

        /// <summary>
        /// With no text filter, returns a new list of Clone results of the cached elements rather
        /// than _cachedTree itself. With a text filter, it asks the instrument store for a fresh
        /// filtered tree each time.
        /// </summary>
        private List<DynamicStoreTreeElement> GetInstrumentTree()
        {
            long count;
            long filteredCount;
            if (_cachedTree == null)
                _cachedTree = Shell.Instruments.BuildInstrumentTreeElements(ViewStates.All, "", _settings, true, false,
                                                                          out count, out filteredCount);
            // The filtered path bypasses the cache, so text searches always reflect the current
            // _settings.
            if (string.IsNullOrEmpty(TextFilter))
            {
                var newTree = new List<DynamicStoreTreeElement>();
                foreach (DynamicStoreTreeElement element in _cachedTree)
                    newTree.Add(element.Clone());
                return newTree;
            }
            return Shell.Instruments.BuildInstrumentTreeElements(ViewStates.All, TextFilter, _settings, true, false,
                                                                          out count, out filteredCount);
        }

        #endregion

        /// <summary>
        /// Adds the expand submenu with collapse-all and full-expand entries. The
        /// collapse-to-exchanges entry is added only when the supported types need an exchange
        /// level.
        /// </summary>
        protected override void BuildContextMenu(ToolStrip menu)
        {
            base.BuildContextMenu(menu);

            this.MnuRoot.DropDown.ImageList = menu.ImageList;
            this.MnuRoot.Text = Strings.InstrumentTreeExpandText;
            this.MnuCollapseAll.Text = Strings.InstrumentTreeCollapseContractType;
            this.MnuExpandOneLevel.Text = Strings.InstrumentTreeCollapseExchange;
            this.MnuFull.Text = Strings.InstrumentTreeExpandFull;

            this.MnuCollapseAll.ImageIndex = Resources.GetIconIndex(OtherIcon.CollapseToContractTypes);
            this.MnuExpandOneLevel.ImageIndex = Resources.GetIconIndex(OtherIcon.CollapseToExchanges);
            this.MnuFull.ImageIndex = Resources.GetIconIndex(OtherIcon.ExpandAll);

            MnuRoot.DropDownItems.Add(this.MnuCollapseAll);
            // The AND keeps only the bits inside the mask. With the constructor default of all
            // bits set, the result differs from the value, so the entry is added. If every
            // supported bit lies inside the mask, the two are equal and the entry is left out.
            if (((int)_instrumentTypes & InstrumentTypesWithoutExchangeLevel) != (int)_instrumentTypes)
            {
                MnuRoot.DropDownItems.Add(this.MnuExpandOneLevel);
            }
            MnuRoot.DropDownItems.Add(this.MnuFull);
            menu.Items.Add(this.MnuRoot);
        }

        #region remove-logic: remove excluded items, make focus, apply filter, remove empty branches

        /// <summary>
        /// Removes excluded items from the element and its descendants
        /// </summary>
        private bool RemoveExcludedItems(DynamicStoreTreeElement element)
        {
            // Set only when the element passed in is itself excluded and has no parent branch.
            // Results from the recursive calls are ignored.
            bool nullParentExcludedProblems = false;
            bool isExcluded;
            InstrumentCategory itemCategory = default(InstrumentCategory);
            var asChild = element as DynamicStoreInstrumentTreeElement;
            if (asChild != null)
            {
                itemCategory = asChild.Instrument.InstrumentCategory;
            }
            // Category selection matches AddItems and RemoveItems, so an element is looked up in
            // the same set it was stored in.
            switch (itemCategory)
            {
                case InstrumentCategory.Cfd:
                    isExcluded = _excludedCfdElements.Contains(element);
                    break;
                case InstrumentCategory.Stock:
                    isExcluded = _excludedStockElements.Contains(element);
                    break;
                default:
                    isExcluded = _excludedOtherElements.Contains(element);
                    break;
            }

            if (isExcluded)
            {
                var parentBranch = element.Parent as DynamicStoreBranchElement;
                // Focus is moved before the element leaves its parent, because
                // HandleFocusOnNodeRemove needs the element's index among its siblings.
                if (element.Equals(_focusElement))
                {
                    HandleFocusOnNodeRemove(element);
                }
                if (parentBranch != null)
                    parentBranch.Children.Remove(element);
                else
                    nullParentExcludedProblems = true;
            }

            var item = element as DynamicStoreBranchElement;
            if (item != null && item.Children != null)
            {
                // Walks the children backwards because a recursive call can remove the current
                // child from this list. Going from the end keeps the indices of the children still
                // to visit valid.
                for (int index = item.Children.Count - 1; index >= 0; index--)
                {
                    DynamicStoreTreeElement child = item.Children[index];
                    RemoveExcludedItems(child);
                }
            }

            return nullParentExcludedProblems;
        }

        /// <summary>
        /// An empty filter after a filtered view clears the focus target and forces HandleFocus to
        /// select the first root node. A non-empty filter focuses whatever element the search
        /// finds.
        /// </summary>
        private void ApplyFilter(string filter, List<DynamicStoreTreeElement> filteredTree)
        {
            if (string.IsNullOrEmpty(filter))
            {
                if (FilterApplied)
                {
                    SetFocusElement(null);
                    ForceResetFocus = true;
                    FilterApplied = false;
                }
                return;
            }
            FilterApplied = true;

            // With no nodes there is nothing to focus, but FilterApplied stays true so clearing
            // the filter later still resets focus.
            if (TreeView.Nodes.Count == 0)
                return;

            SetFocusElement(InstrumentHandler.FindElementFromString(filteredTree, TextFilter));
        }

        /// <summary>
        /// Chooses the node to select, in this order: the first root when a reset is forced, then
        /// the stored focus target, then the first currently selected node, then the first root.
        /// The choice is pushed into both the single and multi-selection of the view.
        /// </summary>
        private void HandleFocus()
        {
            // An empty tree clears the multi-selection and drops any pending reset, since there is
            // no node to fall back to.
            if (TreeView.Nodes.Count <= 0)
            {
                ((MultiSelectionInstrumentTreeView)this.TreeView).ClearSelectedNodes();
                ForceResetFocus = false;
                return;
            }
            if (ForceResetFocus)
            {
                _focusElement = ((DynamicTreeNode)TreeView.Nodes[0]).DynamicStoreElement;
            }
            else if (_focusElement != null)
            {
                NavigateToElement();
            }
            if (_focusElement == null)
            {
                if (((MultiSelectionInstrumentTreeView)this.TreeView).GetSelectedNodes().Count > 0)
                {
                    _focusElement = ((DynamicTreeNode)((MultiSelectionInstrumentTreeView)this.TreeView).GetSelectedNodes()[0]).DynamicStoreElement;
                    if (_focusElement != null)
                    {
                        NavigateToElement();
                    }
                }
                else
                {
                    _focusElement = ((DynamicTreeNode)TreeView.Nodes[0]).DynamicStoreElement;
                }
            }
            if (_focusElement != null)
            {
                // The helper returns the tree node for the element, which is then made the view's
                // selected node and added to its multi-selection.
                TreeNode node = DynamicTreeHelper.GetAndDrillPathToNode(_focusElement);
                ((MultiSelectionInstrumentTreeView) this.TreeView).DynamicSelectedNode = (DynamicTreeNode) node;
                ((MultiSelectionInstrumentTreeView) this.TreeView).AddSelectedNode(((MultiSelectionInstrumentTreeView) this.TreeView).DynamicSelectedNode,
                                                                                   true);
            }
            ForceResetFocus = false;
        }

        /// <summary>
        /// Picks a sibling to focus before an element is pruned. In a parent with children [A, B,
        /// C], removing A or B focuses the next one, while removing C (index 2, next index 3 &gt;
        /// 2) falls back to Count - 2 = 1, so B.
        /// </summary>
        private void HandleFocusOnNodeRemove(DynamicStoreTreeElement element)
        {
            if (!Initialized || element == null) 
                return;

            DynamicStoreBranchElement parent = element.Parent as DynamicStoreBranchElement;
            bool isFocused = false;
            // Climbs to the parent whenever the element is its only child, so focus can land on an
            // uncle. The climb stops at a parent that is itself excluded, since that whole subtree
            // is going away.
            while (parent != null && !(
                _excludedOtherElements.Contains(parent) || 
                _excludedCfdElements.Contains(parent) || 
                _excludedStockElements.Contains(parent)))
            {
                int indexOfItem = parent.Children.IndexOf(element);
                if (parent.Children.Count > 1)
                {
                    int newIndexOfFocusElement = indexOfItem + 1;
                    if (newIndexOfFocusElement > parent.Children.Count - 1)
                    {
                        newIndexOfFocusElement = parent.Children.Count - 2;
                    }
                    SetFocusElement(parent.Children[newIndexOfFocusElement]);
                    isFocused = true;
                    break;
                }
                element = parent;
                parent = parent.Parent as DynamicStoreBranchElement;
            }
            // No sibling was found, so the focus target is cleared and HandleFocus later falls
            // back to the current selection or the first root.
            if (!isFocused)
            {
                SetFocusElement(null);
            }
        }

        /// <summary>
        /// RemoveEmptyBranches removes all instrument group branches with no children
        /// </summary>
        private bool RemoveEmptyBranches(DynamicStoreTreeElement element)
        {
            bool nullParentEmptyProblems = false;
            var asBranch = element as DynamicStoreBranchElement;
            if (asBranch != null)
            {
                if (asBranch.Children != null && asBranch.Children.Count > 0)
                {
                    for (int index = asBranch.Children.Count - 1; index >= 0; index--)
                    {
                        DynamicStoreTreeElement child = asBranch.Children[index];
                        RemoveEmptyBranches(child);
                    }
                }
                var item = element as DynamicStoreInstrumentGroupBranchElement;
                if (item != null)
                {
                    if (asBranch.Children == null || asBranch.Children.Count == 0)
                    {
                        // Empty position groups survive only when SupportEmptyPositionGroups is
                        // set and the group object is present.
                        bool isPosGroup = 
                            (SupportEmptyPositionGroups && item.InstrumentGroup != null && item.InstrumentGroup.GroupType == InstrumentGroupType.Positions);
                        if (!isPosGroup)
                        {
                            var parent = asBranch.Parent as DynamicStoreBranchElement;
                            if (parent != null)
                            {
                                if (asBranch.Equals(_focusElement))
                                {
                                    HandleFocusOnNodeRemove(asBranch);
                                }
                                parent.Children.Remove(asBranch);
                            }
                            else
                                nullParentEmptyProblems = true;
                        }
                    }
                }
            }
            return nullParentEmptyProblems;
        }

        /// <summary>
        /// Puts every instrument leaf of the whole tree into the set for its category. Branches are
        /// never added, so they stay until RemoveEmptyBranches prunes those left without children.
        /// </summary>
        private void SetAllElementsExcluded(IEnumerable<DynamicStoreTreeElement> tree)
        {
            foreach (DynamicStoreTreeElement child in ChildrenIterator(tree))
            {
                if (child is DynamicStoreInstrumentTreeElement)
                {
                    switch (((DynamicStoreInstrumentTreeElement) child).Instrument.InstrumentCategory)
                    {
                        case InstrumentCategory.Cfd:
                            _excludedCfdElements.Add(child);
                            break;
                        case InstrumentCategory.Stock:
                            _excludedStockElements.Add(child);
                            break;
                        default:
                            _excludedOtherElements.Add(child);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Yields elements depth-first in pre-order, starting with the element itself unless
        /// onlyChildren is true. It recurses through the list overload for the children.
        /// </summary>
        private static IEnumerable<DynamicStoreTreeElement> ChildrenIterator(DynamicStoreTreeElement element, bool onlyChildren)
        {
            if (!onlyChildren)
                yield return element;
            var elBranch = element as DynamicStoreBranchElement;
            if (elBranch != null && elBranch.Children != null)
                foreach (var child in ChildrenIterator(elBranch.Children))
                    yield return child;
        }

        /// <summary>
        /// Pre-order walk over a list of elements, each followed by all of its descendants.
        /// Branches with null Children are yielded but not descended into.
        /// </summary>
        private static IEnumerable<DynamicStoreTreeElement> ChildrenIterator(IEnumerable<DynamicStoreTreeElement> elements)
        {
            foreach (DynamicStoreTreeElement element in elements)
            {
                yield return element;
                var elBranch = element as DynamicStoreBranchElement;
                if (elBranch != null && elBranch.Children != null)
                    foreach (var child in ChildrenIterator(elBranch.Children))
                        yield return child;
            }
        }
        #endregion

        /// <summary>
        /// Copies the first multi-selected node into the view's own SelectedNode and scrolls it
        /// into view. The extra helper call runs only while the node is still attached to a view.
        /// </summary>
        private void EnsureSelectedNodeIsVisible()
        {
            if (((MultiSelectionInstrumentTreeView)this.TreeView).GetSelectedNodes().Count == 0)
                return;

            var selectedNode = ((MultiSelectionInstrumentTreeView)this.TreeView).GetSelectedNodes()[0];
            if (selectedNode != null)
            {
                TreeView.SelectedNode = selectedNode;
                if (TreeView.SelectedNode != null)
                {
                    TreeView.SelectedNode.EnsureVisible();
                }
                if (selectedNode.TreeView != null)
                {
                    UIHelper.EnsureVisibleWithoutRightScrolling(selectedNode);
                }
            }
        }

        /// <summary>
        /// Before Initialized is set, any focus target is discarded, so early builds fall back to
        /// the first root node in HandleFocus.
        /// </summary>
        private void SetFocusElement(DynamicStoreTreeElement focusElement)
        {
            if (Initialized)
                _focusElement = focusElement;
            else
                _focusElement = null;
        }

        /// <summary>
        /// Searches each root node's subtree in pre-order for an element that is reference-equal to
        /// the focus target, and stops at the first match.
        /// </summary>
        private void NavigateToElement()
        {
            bool ready = false;
            foreach (TreeNode node in TreeView.Nodes)
            {
                DynamicTreeNode asDynamic = node as DynamicTreeNode;
                if (asDynamic != null)
                {
                    DynamicStoreTreeElement el = asDynamic.DynamicStoreElement;
                    if (el != null)
                    {
                        foreach (var child in ChildrenIterator(el, false))
                        {
                            if (_focusElement == child)
                            {
                                _focusElement = child;
                                ready = true;
                                break;
                            }
                        }
                        if (ready)
                            break;
                    }
                }
            }
        }
    }
}
