/*
 * Provides a base UserControl for one pane of a two-pane multi-selection, with a filter text box
 * above a panel that holds a tree supplied by a subclass. The subclass sets TreeView to a control
 * implementing IMultiSelectionTreeView and overrides BuildTree, ApplyExpandLevel and the item
 * methods. On Load the base wires the tree's events, sets both force flags and calls BuildTree.
 * Filter edits are debounced through a timer that calls BuildTree again. Double-click, keys and
 * drag-drop either raise MoveItems or move items between two panes. The context menu is rebuilt on
 * every opening, and its clicks set ExpandLevel before calling ApplyExpandLevel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection {

    /// <summary>
    /// Base for tree panes; the four item methods throw InvalidOperationException unless
    /// overridden, and Load, drag and selection handling all call GetSelectedItems.
    /// </summary>
    public class TreeSelectionBase : UserControl, ISelectable
    {
        /// <summary>
        /// Expansion state chosen by the context menu handlers and read by ApplyExpandLevel
        /// overrides; a new control starts at CollapseAll.
        /// </summary>
        protected enum EExpandLevel
        {
            CollapseAll,
            ExpandedOneLevel,
            ExpandAll
        }

        #region Private managed objects

        /// <summary>
        /// Environment.TickCount of the latest filter edit; 0 means no rebuild is pending.
        /// </summary>
        private int _lastTickCount;
        /// <summary>
        /// Set by Initialize; it selects which Ctrl+arrow moves items and whether Delete and
        /// Backspace also move them.
        /// </summary>
        private bool _isSelector;

        private System.ComponentModel.IContainer components;
        private TextBox _txtFilter;
        /// <summary>
        /// Enabled in InitializeComponent, so it polls the filter debounce from construction
        /// onward.
        /// </summary>
        private Timer _timer;
        private ContextMenuStrip _contextMenuStrip;
        private Panel _pnlTreeView;
        private Panel _pnlFilter;

        #endregion

        #region Public Properties

        /// <summary>
        /// Current filter box text, for BuildTree overrides to read when they rebuild.
        /// </summary>
        [Browsable(false)]
        public string TextFilter { get { return _txtFilter.Text; } }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Must be assigned before Load so its events get wired, and Load casts it to
        /// IMultiSelectionTreeView, so any other tree type throws there.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected TreeView TreeView { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected bool Initialized { get; set; }

        /// <summary>
        /// IsFilterApplied
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected bool FilterApplied { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected EExpandLevel ExpandLevel { get; set; }

        /// <summary>
        /// The Mnu items are recreated by BuildContextMenu each time the menu opens, so references
        /// held from an earlier opening point to discarded items.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected ToolStripMenuItem MnuRoot { get; private set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected ToolStripMenuItem MnuCollapseAll { get; private set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected ToolStripMenuItem MnuExpandOneLevel { get; private set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected ToolStripMenuItem MnuSector { get; private set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected ToolStripMenuItem MnuFull { get; private set; }

        /// <summary>
        /// Set to true on Load and by every menu click just before the tree is built or expanded;
        /// nothing here sets it back to false.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected bool ForceApplyExpandLevel { get; set; }

        /// <summary>
        /// Gets or sets the force reset focus.
        /// </summary>
        /// <value>
        /// The force reset focus.
        /// </value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected bool ForceResetFocus { get; set; }

        #endregion

        #region Public Propeties

        /// <summary>
        /// Gets or sets a value indicating whether [elements removable].
        /// </summary>
        /// <value>
        /// <c>true</c> if [elements removable]; otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ElementsRemovable { get; set; }

        /// <summary>
        /// Forwards to TreeView, so it needs the tree to be assigned; Load later overwrites it with
        /// ClientStation.Resources.Icons.
        /// </summary>
        public ImageList ImageList
        {
            get { return TreeView.ImageList; }
            set { TreeView.ImageList = value; }
        }

        public int DefaultImageIndex
        {
            get { return TreeView.ImageIndex; }
            // Sets the selected index too, so a node keeps the same icon when selected; the getter
            // reports only ImageIndex.
            set { TreeView.SelectedImageIndex = TreeView.ImageIndex = value; }
        }

        /// <summary>Read by the list side only.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string NoItemsSelectedItemText { get; set; }

        #endregion 

        #region Constructors

        protected TreeSelectionBase()
        {
            InitializeComponent();

            ExpandLevel = EExpandLevel.CollapseAll;
        }

        #endregion

        #region TO CUSTOM EDIT IN FUTURE CLASSES

        /// <summary>
        /// Override to apply EXPAND or COLLAPSE over the tree nodes
        /// </summary>
        /// <param name="beginEndUpdate">Should be TRUE when not within previously to make the job itself or FALSE otherwise</param>
        protected virtual void ApplyExpandLevel(bool beginEndUpdate)
        {}

        /// <summary>
        /// Override to build the tree
        /// </summary>
        protected virtual void BuildTree()
        {}

        /// <summary>
        /// Override to edit the context menu
        /// </summary>
        protected virtual void BuildContextMenu(ToolStrip menu)
        {
            // The base creates the menu items with their click handlers and empty text; adding
            // them to the strip is left to overrides that call this base.
            this.MnuRoot = new ToolStripMenuItem_WithClickCleanup();
            this.MnuCollapseAll = new ToolStripMenuItem_WithClickCleanup(string.Empty, null, mnuCollapseAll_Click);
            this.MnuExpandOneLevel = new ToolStripMenuItem_WithClickCleanup(string.Empty, null, mnuExpandOneLevel_Click);
            this.MnuSector = new ToolStripMenuItem_WithClickCleanup(string.Empty, null, mnuSector_Click);
            this.MnuFull = new ToolStripMenuItem_WithClickCleanup(string.Empty, null, mnuFull_Click); 
        }

        /// <summary>
        /// Adds a control to the tree view panel
        /// </summary>
        protected void AddToTreeViewPanel(Control control)
        {
            // Lets a subclass place its tree or other controls into the panel below the filter
            // box.
            _pnlTreeView.Controls.Add(control);
        }

        #endregion

        #region Private events handler

        private void BaseSelection_Load(object sender, EventArgs e)
        {
            if (TreeView != null)
            {
                TreeView.ImageList = ClientStation.Resources.Icons;

                // The shared context menu strip is attached here, so it only appears on a tree
                // that existed at Load.
                TreeView.ContextMenuStrip = _contextMenuStrip;
                TreeView.AllowDrop = true;

                TreeView.DoubleClick += treeView_DoubleClick;
                TreeView.KeyDown += treeView_KeyDown;
                TreeView.GotFocus += treeView_GotFocus;
                TreeView.LostFocus += treeView_LostFocus;
                TreeView.ItemDrag += treeView_ItemDrag;
                TreeView.DragEnter += treeView_DragEnter;
                TreeView.DragDrop += treeView_DragDrop;
                ((IMultiSelectionTreeView)TreeView).SelectionChanged += treeView_SelectionChanged;
            }

            // Both flags are raised before the first BuildTree so the first build applies the
            // expand level and resets focus.
            ForceApplyExpandLevel = true;
            ForceResetFocus = true;
            BuildTree();
        }

        private void treeView_DoubleClick(object sender, EventArgs e)
        {
            OnMoveItems();

        }

        private void treeView_KeyDown(object sender, KeyEventArgs e)
        {
            // Return always moves items; on the selector pane Ctrl+Right moves them, while on the
            // other pane Ctrl+Left, Delete or Backspace do.
            if (e.KeyCode == Keys.Return ||
                ((e.Modifiers & Keys.Control) > 0 && e.KeyCode == (_isSelector ? Keys.Right : Keys.Left)) ||
                (!_isSelector && (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)))
            {
                OnMoveItems();
            }
        }

        private void txtFilter_TextChanged(object sender, EventArgs e)
        {
            // Each keystroke moves the stamp forward, so a burst of typing causes one rebuild
            // after it ends rather than one per key.
            _lastTickCount = Environment.TickCount;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Example: with an edit at tick 10000, a tick at 10400 gives 400 and waits, while one
            // at 10600 gives 600, so the stamp is cleared and the tree is rebuilt once; int
            // subtraction keeps the difference right when TickCount wraps.
            if (_lastTickCount != 0)
            {
                int lpSleepTickCount = Environment.TickCount - this._lastTickCount;
                if (lpSleepTickCount > 500)
                {
                    _lastTickCount = 0;
                    BuildTree();
                }
            }
        }

        private void treeView_GotFocus(object sender, EventArgs e)
        {
            OnFocusChanged(true);
        }

        private void treeView_LostFocus(object sender, EventArgs e)
        {
            OnFocusChanged(false);
        }

        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // The strip is torn down, reinitialised and rebuilt on every opening, so the items
            // always reflect the current state and overrides.
            e.Cancel = false;

            ContextMenuHelper.TearDownContextMenu(_contextMenuStrip);
            ContextMenuHelper.InitializeContextMenu(_contextMenuStrip);
            BuildContextMenu(_contextMenuStrip);
        }

        private void mnuFull_Click(object sender, EventArgs e)
        {
            ExpandLevel = EExpandLevel.ExpandAll;
            ForceApplyExpandLevel = true;
            ForceResetFocus = true;
            ApplyExpandLevel(true);
        }

        private void mnuExpandOneLevel_Click(object sender, EventArgs e)
        {
            ExpandLevel = EExpandLevel.ExpandedOneLevel;
            ForceApplyExpandLevel = true;
            ForceResetFocus = true;
            ApplyExpandLevel(true);
        }

        private void mnuCollapseAll_Click(object sender, EventArgs e)
        {
            ExpandLevel = EExpandLevel.CollapseAll;
            ForceApplyExpandLevel = true;
            ForceResetFocus = true;
            ApplyExpandLevel(true);
        }

        private void mnuSector_Click(object sender, EventArgs e)
        {
            // Same as expanding one level, except focus is not forcibly reset.
            ExpandLevel = EExpandLevel.ExpandedOneLevel;
            ForceApplyExpandLevel = true;
            ApplyExpandLevel(true);
        }

        private void treeView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // A node dragged without being selected is added to the selection first, so the
            // payload includes the node under the cursor.
            var multiSelectionTree = (IMultiSelectionTreeView)TreeView;
            if (!multiSelectionTree.GetSelectedNodes().Contains((TreeNode)e.Item))
            {
                multiSelectionTree.AddSelectedNode((TreeNode)e.Item, true);
            }
            DoDragDrop(new SelectionDragData
            {
                Source = this,
                SelectedItems = GetSelectedItems()
            }, DragDropEffects.Move);
        }

        private void treeView_DragEnter(object sender, DragEventArgs e)
        {
            var data = e.Data.GetData(typeof(SelectionDragData)) as SelectionDragData;
            // Only payloads from a different pane with at least one item are accepted, so dropping
            // onto the source pane shows no drop effect.
            if (data != null && !ReferenceEquals(this, data.Source) && data.SelectedItems != null && data.SelectedItems.Count > 0)
            {
                e.Effect = DragDropEffects.Move;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void treeView_DragDrop(object sender, DragEventArgs e)
        {
            var data = e.Data.GetData(typeof(SelectionDragData)) as SelectionDragData;
            // The check is repeated at drop time; the items are removed from the source before
            // being added here, and both calls need overrides.
            if (data != null && !ReferenceEquals(this, data.Source) && data.SelectedItems != null && data.SelectedItems.Count > 0)
            {
                data.Source.RemoveItems(data.SelectedItems);
                AddItems(data.SelectedItems);
            }
        }

        private void treeView_SelectionChanged(object sender, EventArgs e)
        {
            OnSelectionChanged();
        }

        #endregion

        #region Public service

        /// <summary>
        /// To initialize the control
        /// <param name="items"> items to handle</param>
        /// </summary>
        public virtual void Initialize(List<IMultiSelectionItem> items, bool isSelector)
        {
            // The item list is not used here; overrides that call this base take care of it.
            _isSelector = isSelector;
        }

        /// <summary>
        /// Each of these four methods must be overridden by any subclass that gets loaded, since
        /// selection changes and drags call GetSelectedItems.
        /// </summary>
        public virtual List<IMultiSelectionItem> GetItems()
        {
            throw new InvalidOperationException("The method should be overridden");
        }

        public virtual List<IMultiSelectionItem> GetSelectedItems()
        {
            throw new InvalidOperationException("The method should be overridden");
        }

        public virtual void AddItems(List<IMultiSelectionItem> items)
        {
            throw new InvalidOperationException("The method should be overridden");
        }

        public virtual void RemoveItems(List<IMultiSelectionItem> items)
        {
            throw new InvalidOperationException("The method should be overridden");
        }

        public void SetFilter(string filter)
        {
            // Setting a different text raises TextChanged, so the rebuild follows through the
            // debounce about half a second later rather than at once.
            _txtFilter.Text = filter;
        }

        public event EventHandler<EventArgs> MoveItems;
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<FocusChangedEventArgs> FocusChanged;

        private void OnMoveItems()
        {
            // Copying the delegate first means a handler removed after the null check cannot cause
            // a null call; listeners receive null event args.
            EventHandler<EventArgs> move = MoveItems;
            if (move != null)
            {
                move(this, null);
            }
        }

        private void OnSelectionChanged()
        {
            // Subscribers learn only whether anything is selected, worked out from the Count of
            // GetSelectedItems.
            SelectionChanged.SafeInvoke(this, new SelectionChangedEventArgs(GetSelectedItems().Count > 0));
        }

        private void OnFocusChanged(bool gotFocus)
        {
            FocusChanged.SafeInvoke(this, new FocusChangedEventArgs(gotFocus));
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TreeSelectionBase));
            this._txtFilter = new System.Windows.Forms.TextBox();
            this._timer = new System.Windows.Forms.Timer(this.components);
            this._contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._pnlTreeView = new System.Windows.Forms.Panel();
            this._pnlFilter = new System.Windows.Forms.Panel();
            this._pnlFilter.SuspendLayout();
            this.SuspendLayout();
            // 
            // _txtFilter
            // 
            resources.ApplyResources(this._txtFilter, "_txtFilter");
            this._txtFilter.Name = "_txtFilter";
            this._txtFilter.TextChanged += new System.EventHandler(this.txtFilter_TextChanged);
            // 
            // _timer
            // 
            this._timer.Enabled = true;
            this._timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // _contextMenuStrip
            // 
            this._contextMenuStrip.Name = "_contextMenuStrip";
            resources.ApplyResources(this._contextMenuStrip, "_contextMenuStrip");
            this._contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // _pnlTreeView
            // 
            resources.ApplyResources(this._pnlTreeView, "_pnlTreeView");
            this._pnlTreeView.Name = "_pnlTreeView";
            // 
            // _pnlFilter
            // 
            this._pnlFilter.Controls.Add(this._txtFilter);
            resources.ApplyResources(this._pnlFilter, "_pnlFilter");
            this._pnlFilter.Name = "_pnlFilter";
            // 
            // TreeSelectionBase
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._pnlTreeView);
            this.Controls.Add(this._pnlFilter);
            this.Name = "TreeSelectionBase";
            this.Load += new System.EventHandler(this.BaseSelection_Load);
            this._pnlFilter.ResumeLayout(false);
            this._pnlFilter.PerformLayout();
            this.ResumeLayout(false);

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The menu items built in BuildContextMenu are torn down before the container
                // disposes the strip and the timer.
                if (_contextMenuStrip != null)
                {
                    ContextMenuHelper.TearDownContextMenu(_contextMenuStrip);
                }

                if(components != null)
                    components.Dispose();

                TreeView.ImageList = null;  // We wont use it anymore. This is done to avoid resourse leak warning
            }

            base.Dispose(disposing);
        }

        #endregion

    }
}
