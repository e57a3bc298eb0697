/*
 * Runs a modal dialog where the user picks one instrument from a filtered tree, with the chosen
 * InstrumentData handed back through SelectedInstrumentData and DialogResult.OK. Callers set the
 * type, strategy, display-mode and filter properties; each change goes into a shared
 * InstrumentFilterSettings, and the tree is rebuilt only once the Load handler has built it the
 * first time. BuildTree asks the shell's instrument store for tree elements, puts the favorites
 * folder first, and turns the non-empty branches into nodes. It then hands a computed expansion
 * level and a preferred node to SetExpandLevel, which expands, selects and records the selection.
 * Toolbar buttons, the context menu and a debounced search box all lead back to BuildTree or
 * SetExpandLevel.
 */
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Instruments;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
  public class InstrumentSelectionForm : Form
  {
    /// <summary>
    /// Bit mask for the forex-only case. When every bit of _instrumentTypes lies inside it, the
    /// exchange and sector collapse commands are hidden.
    /// </summary>
    private const InstrumentTypes FXIndexArrayTypes = InstrumentTypes.ForexAll;

    private static ResourceHandler Resources => ClientStation.Resources;
    private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;

    /// <summary>
    /// Stays false until the Load handler has built the tree. Property setters check it so they do
    /// not rebuild before the controls are ready.
    /// </summary>
    private bool _instrumentTreeLoaded;
    /// <summary>
    /// Filter state passed to every BuildInstrumentTreeElements and UpdateFavoritesFolderElement
    /// call. It is written both by the public properties and by the toolbar handlers.
    /// </summary>
    private readonly InstrumentFilterSettings _settings = new InstrumentFilterSettings();

    private ForexOptionStrategyTypes _strategyTypes;
    private InstrumentTypes _instrumentTypes;
    private InstrumentDisplayMode _displayMode;
    /// <summary>
    /// Element list behind the current tree, favorites folder at index 0. SetExpandLevel searches
    /// it when it restores a selection.
    /// </summary>
    private List<DynamicStoreTreeElement> _treeElements = new List<DynamicStoreTreeElement>();
    /// <summary>
    /// Environment.TickCount of the last filter keystroke, or 0 when no rebuild is pending.
    /// </summary>
    private int _lastTickCount;
    private InstrumentData _selectedInstrumentData;

    /// <summary>
    /// Shallow copy of the element last selected by the user or by SetExpandLevel. After a
    /// regrouping rebuild, the similar element in the new tree is selected from it.
    /// </summary>
    private DynamicStoreTreeElement _persistedElement;

    private System.ComponentModel.IContainer components;
    private DynamicTreeView treeViewInstrument;
    private Controls.SearchBox.SearchTextBox txtFilter;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Button btnSelect;
    private System.Windows.Forms.Timer timer;
    private System.Windows.Forms.Panel pnlInfo;
    private Dalneza.FrontEnd.ClientStation.Controls.InfoFilter infoFilter1;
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
    /// Expansion targets for SetExpandLevel. Only CollapsedAll and ExpandedAll map directly to
    /// TreeView calls; ExpandedToExchangeSectors uses the per-node rule there.
    /// </summary>
    private enum ExpandLevel
    {
      CollapsedAll = 0,
      ExpandedToExchangeSectors = 1,
      ExpandedAll = 2
    }


    public InstrumentSelectionForm()
    {
      InitializeComponent();

      // The toolbar and the tree share the application-wide icon list, so icons are set as indexes
      // into it rather than as images.
      toolStrip.ImageList = Resources.Icons;
      // Grouping starts in mixed mode. Exactly one of the three grouping buttons is kept checked,
      // which BuildTree relies on to pick the ViewStates.
      tsbGroupByMixedMode.Checked = true;
      tsbGroupByExchanges.Checked = false;
      tsbGroupBySectors.Checked = false;

      tsbGroupByMixedMode.ImageIndex = Resources.GetIconIndex(OtherIcon.SmartMode);
      tsbGroupByMixedMode.ToolTipText = Strings.InstrumentTreeOrganizeBySmartMode;

      tsbGroupByExchanges.ImageIndex = Resources.GetIconIndex(OtherIcon.Exchange);
      tsbGroupByExchanges.ToolTipText = Strings.InstrumentTreeOrganizeByExchange;

      tsbGroupBySectors.ImageIndex = Resources.GetIconIndex(OtherIcon.Sector);
      tsbGroupBySectors.ToolTipText = Strings.InstrumentTreeOrganizeBySector;

      tsbCollapsToContractTypes.ImageIndex = Resources.GetIconIndex(OtherIcon.CollapseToContractTypes);
      tsbCollapsToContractTypes.ToolTipText = Strings.InstrumentTreeCollapseContractType;

      tsbCollapsToExchanges.ImageIndex = Resources.GetIconIndex(OtherIcon.CollapseToExchanges);
      tsbCollapsToExchanges.ToolTipText = Strings.InstrumentTreeCollapseExchange;

      tsbCollapsToSectors.ImageIndex = Resources.GetIconIndex(OtherIcon.CollapseToSectors);
      tsbCollapsToSectors.ToolTipText = Strings.InstrumentTreeCollapseSector;

      tsbExpandAll.ImageIndex = Resources.GetIconIndex(OtherIcon.ExpandAll);
      tsbExpandAll.ToolTipText = Strings.InstrumentTreeExpandFull;

      tsbShowAllInstruments.ImageIndex = Resources.GetIconIndex(OtherIcon.ShowNonTradableInstruments);
      // Ampersands are stripped because the string carries menu mnemonics that would otherwise
      // show up literally in a tooltip.
      tsbShowAllInstruments.ToolTipText = Strings.InstrumentTreeShowNotTradableInstruments.Replace("&", "");

      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }

        if (contextMenuStrip != null)
        {
          // The Opening handler is unhooked before teardown so that no rebuild of the menu can run
          // against a disposed strip.
          contextMenuStrip.Opening -= contextMenuStrip_Opening;
          ContextMenuHelper.TearDownContextMenu(contextMenuStrip);
          contextMenuStrip = null;
        }

        // The image list is the shared Resources.Icons. Only the reference is cleared, so the
        // shared list itself is not disposed along with the tree.
        treeViewInstrument.ImageList = null;
        UIHelper.TearDownToolStrip(toolStrip);
      }
      base.Dispose(disposing);
    }

    public InstrumentData SelectedInstrumentData
    {
      get { return _selectedInstrumentData; }
      set { _selectedInstrumentData = value; }
    }

    /// <summary>
    /// Allowed instrument types. They also decide in FindSelectedInstrument whether the chosen
    /// instrument must be fetched again, and in UpdateToolbar which collapse buttons are visible.
    /// </summary>
    public InstrumentTypes InstrumentTypes
    {
      get
      {
        return _instrumentTypes;
      }
      set
      {
        // An unchanged value returns early, so assigning the same types does not cost a tree
        // rebuild.
        if (_instrumentTypes == value)
          return;

        _instrumentTypes = value;
        _settings.SetFilter(_instrumentTypes);

        // Before Load, only the settings are updated; the first BuildTree in the Load handler then
        // uses them.
        if (_instrumentTreeLoaded)
          BuildTree();
      }
    }

    public ForexOptionStrategyTypes StrategyTypes
    {
      get
      {
        return _strategyTypes;
      }
      set
      {
        if (_strategyTypes == value)
          return;

        _strategyTypes = value;
        _settings.SetStrategyFilter(_strategyTypes);

        if (_instrumentTreeLoaded)
          BuildTree();
      }
    }

    /// <summary>
    /// Passed straight to the settings without a rebuild, so a change takes effect at the next
    /// BuildTree.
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

    public InstrumentDisplayMode DisplayMode
    {
      get
      {
        return _displayMode;
      }
      set
      {
        if (_displayMode == value) return;

        _displayMode = value;

        // Setting All does not store All in the settings; it stores the shell's global
        // InstrumentDisplayMode instead. Any other value is stored as given.
        _settings.DisplayMode = _displayMode == InstrumentDisplayMode.All
          ? ClientStation.Shell.InstrumentDisplayMode
          : _displayMode;

        if (_instrumentTreeLoaded)
          BuildTree();
      }
    }

    public bool SupportNonTradableInstruments { get; set; }

    [Browsable(false),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IInstrumentFilter Filter
    {
      get
      {
        return _settings.Filter;
      }
      set
      {
        if (_settings.Filter == value)
          return;

        _settings.Filter = value;

        if (_instrumentTreeLoaded)
          BuildTree();
      }
    }

    /// <summary>
    /// Recomputes button states from the checked grouping button and the current settings. It must
    /// run after every change of grouping or display mode.
    /// </summary>
    private void UpdateToolbar()
    {
      // The checked grouping button is disabled, so clicking it again cannot trigger a pointless
      // rebuild.
      tsbGroupByMixedMode.Enabled = !tsbGroupByMixedMode.Checked;
      tsbGroupByExchanges.Enabled = !tsbGroupByExchanges.Checked;
      tsbGroupBySectors.Enabled = !tsbGroupBySectors.Checked;

      // All instruments
      toolStripSeparatorShowAll.Visible = SupportNonTradableInstruments;
      tsbShowAllInstruments.Visible = SupportNonTradableInstruments;
      // The show-all button appears pressed exactly when the settings hold
      // InstrumentDisplayMode.All.
      tsbShowAllInstruments.Checked = _settings.DisplayMode == InstrumentDisplayMode.All;

      // Sector-Exchange-Collapsers
      if ((_instrumentTypes & FXIndexArrayTypes) != _instrumentTypes)
      {
        // Example: if _instrumentTypes has a bit outside ForexAll, the exchange collapser shows
        // under mixed or exchange grouping and the sector collapser shows under sector grouping.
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
    /// Applies an expansion level, then selects a node in this order of preference: the tree
    /// element similar to _persistedElement (only when restoreState), then nodeToSelect, then the
    /// current selection, then the first root. The final choice is recorded in _persistedElement.
    /// beginEndUpdate is false when the caller, such as BuildTree, already holds BeginUpdate.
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
      else // Smart filtering
      {
        // Smart level: each root is expanded only if none of its direct children is an instrument.
        // Its children are collapsed, so only the sector or exchange level shows.
        foreach (DynamicTreeNode node in treeViewInstrument.Nodes)
        {
          bool allExpanded = true;
          foreach (TreeNode child in node.DynamicNodes)
          {
            var dynamicTreeNode = child as DynamicTreeNode;
            // With a single root, the instrument test is skipped and the root always expands, so a
            // lone group shows its children even when they are instruments.
            if (treeViewInstrument.Nodes.Count > 1 && InstrumentHandler.IsNodeAnInstrument(dynamicTreeNode))
            {
              allExpanded = false;
              // Once one instrument child is found, the root stays collapsed and the remaining
              // children are not visited.
              break;        // shortcut
            }

            child.Collapse();
          }

          if (allExpanded)
            node.Expand();
          else
            node.Collapse();
        }
      }

      if (restoreState && _persistedElement != null)
      {
        // The match is by similarity, not identity, because the rebuild creates new element
        // objects and the copy is from the old tree.
        var newNodeToBeSelected = DynamicTreeHelper.FindDynamicElement(_treeElements,
          element => _persistedElement.IsSimilar(element));

        if (newNodeToBeSelected != null)
          nodeToSelect = DynamicTreeHelper.GetAndDrillPathToNode(newNodeToBeSelected);

        if (nodeToSelect != null)
          treeViewInstrument.DynamicSelectedNode = nodeToSelect;
      }

      if (treeViewInstrument.Nodes.Count > 0)
      {
        if (nodeToSelect == null)
          nodeToSelect = treeViewInstrument.SelectedNode == null ?
            treeViewInstrument.Nodes[0] as DynamicTreeNode :
            treeViewInstrument.SelectedNode as DynamicTreeNode;

        treeViewInstrument.DynamicSelectedNode = nodeToSelect;

        // A shallow copy is stored, so the value stays usable after _treeElements is replaced by
        // the next rebuild.
        _persistedElement = nodeToSelect != null && nodeToSelect.DynamicStoreElement != null ?
          nodeToSelect.DynamicStoreElement.ShallowCopy() : null;

        if (treeViewInstrument.SelectedNode != null)
        {
          if (treeViewInstrument.SelectedNode.Parent != null)
          {
            // The parent and grandparent are scrolled into view first, so the group headings above
            // the selection stay visible.
            if (treeViewInstrument.SelectedNode.Parent.Parent != null)
              treeViewInstrument.SelectedNode.Parent.Parent.EnsureVisible();

            treeViewInstrument.SelectedNode.Parent.EnsureVisible();
          }

          // Last, the selection is scrolled into view without horizontal scrolling, so the tree
          // does not shift right for long names.
          UIHelper.EnsureVisibleWithoutRightScrolling(treeViewInstrument.SelectedNode);
        }
      }

      if (beginEndUpdate)
        treeViewInstrument.EndUpdate();

      UpdateUI();
      Cursor = Cursors.Default;
    }

    /// <summary>
    /// Turns on matching against descriptions and against exchange or sector, so the search text is
    /// checked against more than instrument names.
    /// </summary>
    private void SetFilter()
    {
      _settings.DescriptionFilter = true;
      _settings.ExchangeSectorFilter = true;
    }

    #region Helpers

    /// <summary>
    /// Rebuilds the whole tree from the current grouping, search text and settings, then picks the
    /// expansion level and the node to select. restoreState is true only after a grouping change,
    /// so that the previous selection is found again in the regrouped tree.
    /// </summary>
    private void BuildTree(bool restoreState = false)
    {
      Cursor = Cursors.WaitCursor;
      treeViewInstrument.SuspendLayout();
      treeViewInstrument.BeginUpdate();

      ViewStates viewState;
      // The grouping button that is checked decides the ViewStates passed to the instrument store;
      // mixed mode is the fallback.
      if (tsbGroupByExchanges.Checked == true)
        viewState = ViewStates.SelectOnExchanges;
      else if (tsbGroupBySectors.Checked == true)
        viewState = ViewStates.SelectOnSectors;
      else
        viewState = ViewStates.SelectExchangeForPreciousMetalsSectorForBasicMaterials;

      _settings.DisplayType = InstrumentFilterSettings.DisplayTypes.InstrumentSelectionTree;
      // Old nodes are cleared before the elements are built, so nothing from the previous grouping
      // remains.
      treeViewInstrument.Nodes.Clear();
      long visibleInstruments;
      long totalInstruments;
      _treeElements = ClientStation.Shell.Instruments.BuildInstrumentTreeElements(viewState,
                                            txtFilter.Text, _settings, true, false,
                                            out visibleInstruments, out totalInstruments);

      DynamicStoreBranchElement foldernode = null;
      ClientStation.Shell.Instruments.UpdateFavoritesFolderElement(ref foldernode, viewState,
                                            txtFilter.Text, _settings, true, 0);
      // The favorites folder is always placed first, so it appears above every other group.
      _treeElements.Insert(0, foldernode);

      List<DynamicTreeNode> addTreeNodes = new List<DynamicTreeNode>();
      foreach (DynamicStoreTreeElement element in _treeElements)
      {
        DynamicStoreBranchElement bElement = element as DynamicStoreBranchElement;
        // Branches with null or empty Children get no node, so an empty favorites folder or an
        // empty group stays hidden.
        if (bElement.Children == null || bElement.Children.Count == 0)
        {
        }
        else
          addTreeNodes.Add(new DynamicTreeNode(element));
      }

      treeViewInstrument.AddDynamicNodes(addTreeNodes);
      addTreeNodes.Clear(); addTreeNodes = null;

      // Shows how many instruments passed the filter out of the total, using the counts returned
      // by the store.
      infoFilter1.SetInfoText(visibleInstruments, totalInstruments,
        Strings.FilterShortTextInstrument2,
        Strings.FilterLongTextInstrument2);

      if (treeViewInstrument.Nodes.Count > 0)
      {
        DynamicTreeNode restoredNode = null;

        ExpandLevel expandLevel;
        // Grouping by exchange starts fully collapsed; the other groupings start at the smart
        // level.
        if (tsbGroupByExchanges.Checked == true)
          expandLevel = ExpandLevel.CollapsedAll;
        else
          expandLevel = ExpandLevel.ExpandedToExchangeSectors;

        // With search text, the first matching element is opened up to its node and preferred for
        // selection. The level is raised to at least the smart level so the match shows in
        // context.
        if (!string.IsNullOrEmpty(txtFilter.Text))
        {
          var foundElement = InstrumentHandler.FindElementFromString(_treeElements, txtFilter.Text);
          restoredNode = DynamicTreeHelper.GetAndDrillPathToNode(foundElement);

          // make sure we can see the selected instrument in context
          if (expandLevel < ExpandLevel.ExpandedToExchangeSectors)
            expandLevel = ExpandLevel.ExpandedToExchangeSectors;
        }

        //Determine the Amount of Visible Contracts
        var contractCount = 0;
        var contractIndex = 0;
        // Counts the root nodes that are contract groups and remembers the index of the last one.
        // The favorites folder and other element types are not counted.
        for (var i = 0; i < treeViewInstrument.Nodes.Count; i++)
        {
          var currentNode = treeViewInstrument.Nodes[i] as DynamicTreeNode;
          if (currentNode == null) continue;

          var nodeElement = currentNode.DynamicStoreElement;
          if (nodeElement == null || nodeElement.ElementType != ElementType.ContractGroup) continue;

          contractCount++;
          contractIndex = i;
        }

        //When there is only one Level 1 Child Visible so expand all to view instruments
        if (contractCount == 1)
        {
          if (expandLevel == ExpandLevel.CollapsedAll)
          {
            expandLevel = ExpandLevel.ExpandedToExchangeSectors;
          }

          // When that group holds at most one entry, expand all
          var currentNode = ((DynamicTreeNode)treeViewInstrument.Nodes[contractIndex]).DynamicStoreElement as DynamicStoreBranchElement;
          // If that single group has one child or none, or is not a branch element, everything is
          // expanded, so the instrument is visible without any clicks.
          if (currentNode == null || currentNode.Children.Count <= 1)
            expandLevel = ExpandLevel.ExpandedAll;
        }

        if (restoredNode == null)
          restoredNode = treeViewInstrument.Nodes[0] as DynamicTreeNode;

        // beginEndUpdate is false because this method already holds BeginUpdate on the tree.
        // restoreState is passed through so a regrouping can reselect the earlier element.
        SetExpandLevel(expandLevel, restoredNode, false, restoreState);
      }

      treeViewInstrument.ResumeLayout();
      treeViewInstrument.EndUpdate();
      // Called after EndUpdate, once the tree has its final layout.
      treeViewInstrument.EnsureSelectedNodeIsVisible();
      Cursor = Cursors.Default;
    }

    /// <summary>
    /// The Select button is enabled only while the selected node is an instrument, so group nodes
    /// cannot be accepted.
    /// </summary>
    private void UpdateUI()
    {
      bool selectEnabled = false;

      DynamicTreeNode curNode = treeViewInstrument.DynamicSelectedNode;
      if (curNode != null)
      {
        if (InstrumentHandler.IsNodeAnInstrument(curNode))
        {
          selectEnabled |= true;
        }
      }

      btnSelect.Enabled = selectEnabled;
    }

    /// <summary>
    /// Returns the instrument of the selected node, or null for a group node or no selection. If
    /// the instrument's Type has bits outside InstrumentTypes, it is fetched again from the shell
    /// with those types as a filter.
    /// </summary>
    private InstrumentData FindSelectedInstrument()
    {
      DynamicTreeNode curNode = treeViewInstrument.SelectedNode as DynamicTreeNode;
      if (curNode != null)
      {
        if (InstrumentHandler.IsNodeAnInstrument(curNode))
        {
          var instrumentNode = curNode.DynamicStoreElement as DynamicStoreInstrumentTreeElement;
          if (instrumentNode != null)
          {
            if ((instrumentNode.Instrument.Type & InstrumentTypes) != instrumentNode.Instrument.Type)
            {
              //  'In filter is not completely supported use of InstrumentTypes, will still return the
              //  entire InstrumentData and then filters the leg-object
              var newInstrumentData = ClientStation.Shell.Instruments.GetInstrument(instrumentNode.Instrument, InstrumentTypes, InstrumentOptions.None);
              return newInstrumentData;
            }

            return instrumentNode.Instrument;
          }
        }
      }

      return null;
    }

    private void SelectInstrument()
    {
      // Shared by the Select button and double-click. On a non-instrument node nothing happens and
      // the dialog stays open.
      var lastReceivedLegData = FindSelectedInstrument();
      if (lastReceivedLegData != null)
      {
        _selectedInstrumentData = lastReceivedLegData;
        DialogResult = DialogResult.OK;
        Close();
      }
    }

    /// <summary>
    /// Sizes tree rows from the font. Example: "Mg" measuring 15 px gives max(15, 16) + 1 = 17; at
    /// 20 px it gives 21. Rows are never shorter than 17 px, so 16 px icons fit.
    /// </summary>
    private void UpdateItemHeight()
    {
      using (Graphics g = treeViewInstrument.CreateGraphics())
      {
        int height = (int)g.MeasureString("Mg", treeViewInstrument.Font).Height;
        int itemHeight = Math.Max(height, 16) + 1;
        treeViewInstrument.ItemHeight = itemHeight;
      }
    }

    #endregion


    #region Events

    /// <summary>
    /// The steps run in a fixed order: icons and toolbar, then filter flags, then the first build,
    /// then the loaded flag. Property setters that run before the flag is set change only the
    /// settings.
    /// </summary>
    private void InstrumentTreeSelector_Load(object sender, EventArgs e)
    {
      Type type = typeof(ItemSelector);
      using (Stream stream = type.Assembly.GetManifestResourceStream(type, "BrowseButtonImage.png"))
      {
        if (stream != null)
        {
          Bitmap input = (Bitmap)Image.FromStream(stream);
          // Rounds the larger image side up to a multiple of 16. Example: 20x18 gives ceil(20 /
          // 16) * 16 = 32, and the image is drawn at offset (6, 7) on a square in the ControlLight
          // color.
          int size = (int)Math.Ceiling(Math.Max(input.Width, input.Height) / 16.0) * 16;
          Bitmap output = new Bitmap(size, size, PixelFormat.Format32bppArgb);
          using (Graphics g = Graphics.FromImage(output))
          {
            g.Clear(SystemColors.ControlLight);
            g.DrawImage(input, (size - input.Width) / 2, (size - input.Height) / 2, input.Width, input.Height);
          }
          Icon = Icon.FromHandle(output.GetHicon());
        }
        else
          Icon = Resources.GetApplicationIcon();
      }

      treeViewInstrument.ImageList = Resources.Icons;

      var ts = Resources.ThemeStyle;
      UIHelper.InitializeToolStrip(toolStrip, ts);
      UpdateToolbar();

      SetFilter();

      BuildTree();

      // Counts root nodes other than the favorites folder. Only when more than one is left is the
      // tree collapsed fully, so a single remaining group keeps the expansion that BuildTree
      // chose.
      int count = treeViewInstrument.Nodes.OfType<DynamicTreeNode>().Count(p => p.DynamicStoreElement.ElementType != ElementType.FavoriteTopFolder);
      if (count > 1)
        SetExpandLevel(ExpandLevel.CollapsedAll, null, true, false);

      UpdateItemHeight();

      // Set after the first build, so later property changes rebuild the tree immediately.
      _instrumentTreeLoaded = true;
      UpdateUI();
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

    private void treeViewInstrument_AfterSelect(object sender, TreeViewEventArgs e)
    {
      // Programmatic selections report TreeViewAction.Unknown and are skipped here, because
      // SetExpandLevel calls UpdateUI itself after it selects.
      if (e.Action != TreeViewAction.Unknown)
      {
        UpdateUI();
      }
    }

    private void treeViewInstrument_BeforeSelect(object sender, TreeViewCancelEventArgs e)
    {
      var dTVNode = e.Node as DynamicTreeNode;
      if (dTVNode != null)
      {
        // Only a selection made by the user updates _persistedElement. Selections made by code,
        // during rebuilds, do not overwrite the element to restore.
        if (e.Action == TreeViewAction.Unknown)
          return;

        DynamicStoreTreeElement dsTElement = dTVNode.DynamicStoreElement;
        _persistedElement = dsTElement != null ? dsTElement.ShallowCopy() : null;
      }
    }

    private void txtFilter_TextChanged(object sender, EventArgs e)
    {
      // Only the time of the keystroke is recorded. The rebuild itself is left to timer_Tick, so
      // fast typing does not rebuild on every key.
      _lastTickCount = Environment.TickCount;
    }

    private void timer_Tick(object sender, EventArgs e)
    {
      if (_lastTickCount != 0)
      {
        // 500ms after the last key press, rebuild the tree.
        if (Environment.TickCount - _lastTickCount > 500)
        {
          // The timestamp is reset before the rebuild, so one pause in typing causes exactly one
          // rebuild.
          _lastTickCount = 0;
          BuildTree();
          UpdateUI();
        }
      }
    }

    #region ContextMenu

    /// <summary>
    /// Builds one Expand submenu: collapse to contract types, then either the exchange item or the
    /// sector item, then full expansion.
    /// </summary>
    private void BuildContextMenu(ContextMenuStrip menu)
    {
      var expandMenuItem = new ToolStripMenuItem_WithClickCleanup(Strings.InstrumentTreeExpandText);
      var contractMenuItem = new ToolStripMenuItem_WithClickCleanup(Strings.InstrumentTreeCollapseContractType, null, mnuContract_Click);
      contractMenuItem.ImageIndex = Resources.GetIconIndex(OtherIcon.CollapseToContractTypes);

      var cmiFull_Click = new ToolStripMenuItem_WithClickCleanup(Strings.InstrumentTreeExpandFull, null,
        mnuFull_Click);
      cmiFull_Click.ImageIndex = Resources.GetIconIndex(OtherIcon.ExpandAll);

      expandMenuItem.DropDownItems.Add(contractMenuItem);

      if (tsbGroupByExchanges.Checked == true)
      {
        // The exchange item appears only with exchange grouping and instrument types beyond the
        // forex set, which matches the rule UpdateToolbar uses for its collapse button.
        if ((_instrumentTypes & FXIndexArrayTypes) != _instrumentTypes)
        {
          var cmiExchange = new ToolStripMenuItem_WithClickCleanup(
            Strings.InstrumentTreeCollapseExchange,
            null, mnuExchange_Click);
          cmiExchange.ImageIndex = Resources.GetIconIndex(OtherIcon.CollapseToExchanges);
          expandMenuItem.DropDownItems.Add(cmiExchange);
        }
      }
      else
      {
        var cmiSector = new ToolStripMenuItem_WithClickCleanup(
          Strings.InstrumentTreeCollapseSector,
          null, mnuSector_Click);
        cmiSector.ImageIndex = Resources.GetIconIndex(OtherIcon.CollapseToSectors);
        expandMenuItem.DropDownItems.Add(cmiSector);
      }


      // The submenu gets the parent menu's image list, so the ImageIndex values set above resolve
      // to icons.
      expandMenuItem.DropDown.ImageList = menu.ImageList;
      expandMenuItem.DropDownItems.Add(cmiFull_Click);
      menu.Items.Add(expandMenuItem);
    }

    private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
    {
      // The menu is emptied and built again on every opening, so its items follow the current
      // grouping and instrument types.
      e.Cancel = false;
      ContextMenuHelper.ResetContextMenu(contextMenuStrip);
      BuildContextMenu(contextMenuStrip);
    }

    /// <summary>
    /// The sector and exchange commands both apply the smart level; the grouping in force decides
    /// which level that shows.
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

    private void mnuContract_Click(object sender, EventArgs e)
    {
      SetExpandLevel(ExpandLevel.CollapsedAll, null, true, false);
    }

    #endregion ContextMenu

    private void tsbGroupByMixedMode_Click(object sender, EventArgs e)
    {
      SetViewStateSelection(ViewStates.SelectExchangeForPreciousMetalsSectorForBasicMaterials);
    }

    private void tsbGroupByExchanges_Click(object sender, EventArgs e)
    {
      SetViewStateSelection(ViewStates.SelectOnExchanges);
    }

    private void tsbGroupBySectors_Click(object sender, EventArgs e)
    {
      SetViewStateSelection(ViewStates.SelectOnSectors);
    }

    /// <summary>
    /// Checks exactly one grouping button, refreshes the toolbar, and rebuilds with restoreState so
    /// that the previously selected element is selected again in the new grouping.
    /// </summary>
    private void SetViewStateSelection(ViewStates viewState)
    {
      switch (viewState)
      {
        case ViewStates.SelectExchangeForPreciousMetalsSectorForBasicMaterials:
          tsbGroupByMixedMode.Checked = true;
          tsbGroupByExchanges.Checked = false;
          tsbGroupBySectors.Checked = false;
          break;

        case ViewStates.SelectOnExchanges:
          tsbGroupByMixedMode.Checked = false;
          tsbGroupByExchanges.Checked = true;
          tsbGroupBySectors.Checked = false;
          break;

        case ViewStates.SelectOnSectors:
          tsbGroupByMixedMode.Checked = false;
          tsbGroupByExchanges.Checked = false;
          tsbGroupBySectors.Checked = true;
          break;
      }

      UpdateToolbar();
      BuildTree(true);
    }

    /// <summary>
    /// Toggles between showing everything and showing used instruments only. Use_AppSettings and
    /// Used_Only switch to All; All and any other value switch to Used_Only.
    /// </summary>
    private void tsbShowAllInstruments_Click(object sender, EventArgs e)
    {
      // change the display mode - only - is the toolbar button is pressed
      switch (_settings.DisplayMode)
      {
        case InstrumentDisplayMode.Use_AppSettings: _settings.DisplayMode = InstrumentDisplayMode.All; break;
        case InstrumentDisplayMode.Used_Only: _settings.DisplayMode = InstrumentDisplayMode.All; break;
        case InstrumentDisplayMode.All: _settings.DisplayMode = InstrumentDisplayMode.Used_Only; break;
        default: _settings.DisplayMode = InstrumentDisplayMode.Used_Only; break;
      }

      UpdateToolbar();
      // UpdateToolbar runs first so that the button's pressed state already shows the new mode
      // while the tree is rebuilt.
      BuildTree();
    }

    private void treeViewInstrument_MouseDown(object sender, MouseEventArgs e)
    {
      Point clickPoint = new Point(e.X, e.Y);
      var node = treeViewInstrument.GetNodeAt(clickPoint) as DynamicTreeNode;
    }

    /// <summary>
    /// Expanding or collapsing can change the selected node, so the Select button is reevaluated.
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

    #region Windows Form Designer generated code (hic svnt dracones)

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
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
      this.btnSelect.DialogResult = System.Windows.Forms.DialogResult.OK;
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
