/*
 * Shows one side of a two-list picker: a master list of items, a filter box, and a list view that
 * shows the items whose text matches the filter. Callers pass items in and out as
 * IMultiSelectionItem values. AddItems and RemoveItems convert them to list view rows, update the
 * master list, then rebuild the view through BuildList and ApplyFilter. Typing in the filter box
 * only records a tick count, and a timer rebuilds the view once the text has been still for half a
 * second. Double-click, keys and drag and drop raise MoveItems or move items between two
 * instances, and selection and focus changes are reported through events.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection
{
    public class ListSelectionBase : UserControl, ISelectable
    {
        /// <summary>
        /// Environment.TickCount at the last filter edit, or 0 when no rebuild is pending;
        /// timer_Tick resets it to 0 once it rebuilds.
        /// </summary>
        private int _lastTickCount;
        /// <summary>
        /// Master list of every item held, whether filtered or not. ListView.Items holds only the
        /// visible subset, plus a plain placeholder row while this list is empty; that row is never
        /// added here.
        /// </summary>
        private readonly List<ListViewItem> _items;
        /// <summary>
        /// Set by Initialize; decides which arrow key moves items in listView_KeyDown, and whether
        /// Delete and Backspace do too.
        /// </summary>
        private bool _isSelector;

        #region Properties

        public ImageList ImageList
        {
            get { return ListView.SmallImageList; }
            set { ListView.SmallImageList = value; }
        }

        /// <summary>
        /// Image index for the placeholder row and for items that are not instrument items;
        /// GetImageIndex also falls back to it.
        /// </summary>
        public int DefaultImageIndex { get; set; }

        /// <summary>Read by the tree side only: items moved out of a list always leave it.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ElementsRemovable { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected ListView ListView { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected bool Initialized { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected bool FilterApplied { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected bool ForceResetFocus { get; set; }

        /// <summary>
        /// DefaultValue only guides the designer; the property itself starts at the enum's zero
        /// value until it is assigned. CreateMultiSelectionListViewItem drops instruments and
        /// groups whose types share no flag with this mask.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(InstrumentTypes.All)]
        public InstrumentTypes LegalInstrumentTypes { get; set; }

        /// <summary>
        /// When set, this text is shown as a single plain row while the master list is empty;
        /// BuildList adds and removes that row.
        /// </summary>
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(null)]
        public string NoItemsSelectedItemText { get; set; }

        #endregion

        public ListSelectionBase()
        {
            InitializeComponent();

            // Built in code rather than by the designer, so its event handlers are attached in
            // ListSelectionBase_Load.
            ListView = new MultiSelectionListView
            {
                Dock = DockStyle.Fill,
                Name = "listView",
                View = View.Details,
                HeaderStyle = ColumnHeaderStyle.None,
                MultiSelect = true,
                HideSelection = false
            };
            ListView.Columns.Add("");
            // Uses the list view's width before docking; BuildList later resizes the column to fit
            // its content.
            ListView.Columns[0].Width = ListView.Width - 4;
            ListView.Columns[0].TextAlign = HorizontalAlignment.Left;

            pnlListView.Controls.Add(ListView);

            _items = new List<ListViewItem>();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // Releases the list view's reference to the image list the caller supplied through
                // ImageList.
                ListView.SmallImageList = null;
            }
            base.Dispose(disposing);
        }

        #region ISelectorItems Members

        public event EventHandler<EventArgs> MoveItems;
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<FocusChangedEventArgs> FocusChanged;

        /// <summary>
        /// Only the role flag is stored here; the master list is filled through AddItems.
        /// </summary>
        public void Initialize(List<IMultiSelectionItem> items, bool isSelector)
        {
            _isSelector = isSelector;
        }

        /// <summary>
        /// Reads the master list, not the view, so items hidden by the filter are included. A row
        /// with a non-empty Id becomes string data; otherwise a row with persisted instrument data
        /// becomes instrument data; rows with neither are skipped.
        /// </summary>
        public List<IMultiSelectionItem> GetItems()
        {
            List<IMultiSelectionItem> itemsData = new List<IMultiSelectionItem>();

            foreach (var item in _items)
            {
                var listViewItem = item as MultiSelectionListViewItem;
                if (listViewItem != null)
                {
                    if (!string.IsNullOrEmpty(listViewItem.Id))
                    {
                        itemsData.Add(new StringItemData(listViewItem.Id, listViewItem.Text, listViewItem.Enabled));  
                    }
                    else if (listViewItem.InstrumentPersistData != null)
                    {
                        itemsData.Add(new InstrumentItemData(listViewItem.InstrumentPersistData, listViewItem.Enabled));
                    }
                }
            }

            return itemsData;
        }

        /// <summary>
        /// Only rows selected in the view count. The placeholder row is a plain ListViewItem and
        /// fails the cast, so it never appears in the result.
        /// </summary>
        public List<IMultiSelectionItem> GetSelectedItems()
        {
            List<IMultiSelectionItem> items = new List<IMultiSelectionItem>();

            foreach (var item in ListView.SelectedItems)
            {
                var listViewItem = item as MultiSelectionListViewItem;
                if (listViewItem != null)
                {
                    if (!string.IsNullOrEmpty(listViewItem.Id))
                    {
                        items.Add(new StringItemData(listViewItem.Id, listViewItem.Text, listViewItem.Enabled));
                    }
                    else if (listViewItem.InstrumentPersistData != null)
                    {
                        items.Add(new InstrumentItemData(listViewItem.InstrumentPersistData, listViewItem.Enabled));
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Items that convert to null or match one already held are ignored, so adding the same
        /// items twice leaves the list unchanged. The rebuild afterwards lets the filter decide
        /// which new rows appear.
        /// </summary>
        public void AddItems(List<IMultiSelectionItem> items)
        {
            // Add all selected items to the items list item list.
            foreach (var item in items)
            {
                var listViewItem = CreateMultiSelectionListViewItem(item);
                var existentItem = FindItem(listViewItem);
                if(listViewItem != null && existentItem == null)
                {
                    listViewItem.ImageIndex = GetImageIndex(item);
                    _items.Add(listViewItem);
                }
            }

            // Apply filter.
            BuildList();
        }

        /// <summary>
        /// Each incoming item is converted again only to find its held counterpart. That row is
        /// removed from both the master list and the view; unknown items are ignored.
        /// </summary>
        public void RemoveItems(List<IMultiSelectionItem> items)
        {
            // Remove items from the items list item list.
            foreach (var item in items)
            {
                var listViewItem = CreateMultiSelectionListViewItem(item);
                var existentItem = FindItem(listViewItem);
                if (listViewItem != null && existentItem != null)
                {
                    _items.Remove(existentItem);
                    // Removed from the view directly because ApplyFilter returns early on an empty
                    // master list and would otherwise leave the last row showing.
                    ListView.Items.Remove(existentItem);
                }
            }

            // Apply filter.
            BuildList();
        }

        /// <summary>
        /// Setting the text raises TextChanged, so the view is rebuilt on a later timer tick rather
        /// than at once.
        /// </summary>
        public void SetFilter(string filter)
        {
            txtFilter.Text = filter;
        }
        #endregion ISelectorItems Members

        #region Control Events

        /// <summary>
        /// The initial rebuild and the SelectionChanged call report the starting contents and
        /// selection to listeners.
        /// </summary>
        private void ListSelectionBase_Load(object sender, EventArgs e)
        {
            if (ListView != null)
            {
                ListView.ContextMenuStrip = contextMenuStrip;
                ListView.AllowDrop = true;
                ListView.DoubleClick += listView_DoubleClick;
                ListView.KeyDown += listView_KeyDown;
                ListView.GotFocus += listView_GotFocus;
                ListView.LostFocus += listView_LostFocus;
                ListView.ItemDrag += listView_ItemDrag;
                ListView.DragEnter += listView_DragEnter;
                ListView.DragDrop += listView_DragDrop;
                ListView.ItemSelectionChanged += listView_SelectionChanged;
            }

            BuildList();
            OnSelectionChanged();
        }

        private void listView_DoubleClick(object sender, EventArgs e)
        {
            OnMoveItems();
        }

        /// <summary>
        /// Return always moves items. Because &amp;&amp; binds tighter than ||, Ctrl plus Right
        /// moves items only in the selector, while Ctrl plus Left, Delete and Backspace move them
        /// only in the other list.
        /// </summary>
        private void listView_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl + -> for selector and Ctrl + <- for selected.
            if (e.KeyCode == Keys.Return || 
                (e.Modifiers & Keys.Control) > 0 && (int) e.KeyCode == (_isSelector ? (int) Keys.Right : (int) Keys.Left) ||
                (!_isSelector && (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)))
            {
                OnMoveItems();
            }
        }

        private void txtFilter_TextChanged(object sender, EventArgs e)
        {
            _lastTickCount = Environment.TickCount;
        }

        /// <summary>
        /// With the timer's default 100 ms interval, an edit at tick 1000 is acted on at the first
        /// tick after 1500. Each further keystroke pushes that point back.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (_lastTickCount != 0 && Environment.TickCount - _lastTickCount > 500)
            {
                _lastTickCount = 0;
                BuildList();
            }
        }

        private void listView_GotFocus(object sender, EventArgs e)
        {
            OnFocusChanged(true);
        }

        private void listView_LostFocus(object sender, EventArgs e)
        {
            OnFocusChanged(false);
        }

        private void listView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // Packages this control and its current selection; the drop target uses both to move
            // the items.
            DoDragDrop(new SelectionDragData { Source = this, SelectedItems = GetSelectedItems() }, DragDropEffects.Move);
        }

        /// <summary>
        /// Accepts only a non-empty selection from another instance, so dropping onto the same list
        /// does nothing.
        /// </summary>
        private void listView_DragEnter(object sender, DragEventArgs e)
        {
            var selectedData = e.Data.GetData(typeof(SelectionDragData)) as SelectionDragData;
            if (selectedData != null && ReferenceEquals(this, selectedData.Source) == false && 
                selectedData.SelectedItems != null && selectedData.SelectedItems.Count > 0)
            {
                e.Effect = DragDropEffects.Move;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void listView_DragDrop(object sender, DragEventArgs e)
        {
            var selectedData = e.Data.GetData(typeof(SelectionDragData)) as SelectionDragData;
            if (selectedData != null && ReferenceEquals(this, selectedData.Source) == false && 
                selectedData.SelectedItems != null && selectedData.SelectedItems.Count > 0)
            {
                // The source drops the items before this list adds them, so they are moved rather
                // than copied.
                selectedData.Source.RemoveItems(selectedData.SelectedItems);
                ((ISelectable)this).AddItems(selectedData.SelectedItems);
            }
        }

        private void listView_SelectionChanged(object sender, EventArgs e)
        {
            OnSelectionChanged();
        }

        #endregion Control Events

        #region Support Methods

        /// <summary>
        /// Order matters here. The placeholder row is removed first, so ApplyFilter sees only real
        /// rows; it is added back only if the master list is still empty. For example, with
        /// NoItemsSelectedItemText set and every item removed, the view ends with just the
        /// placeholder.
        /// </summary>
        private void BuildList()
        {
            if(ListView.Items.Count == 1 && ListView.Items[0] is MultiSelectionListViewItem == false)
            {
                // Clear text if it was 'No Items Selected'.
                ListView.Items.RemoveAt(0);
            }

            ApplyFilter(txtFilter.Text);

            if (string.IsNullOrEmpty(NoItemsSelectedItemText) == false && _items.Count == 0)
            {
                ListView.Items.Add(new ListViewItem(NoItemsSelectedItemText) { ImageIndex = DefaultImageIndex });
            }

            // Sizes the single, headerless column to its widest visible text.
            ListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        /// <summary>
        /// Returns null when the item is neither kind or yields no display text. For instrument
        /// items, the text comes from the collection name first, then from a group whose types
        /// overlap LegalInstrumentTypes, then from valid instrument data that overlaps; collections
        /// skip the type check.
        /// </summary>
        private MultiSelectionListViewItem CreateMultiSelectionListViewItem(IMultiSelectionItem item)
        {
            MultiSelectionListViewItem listViewItem = null;

            var stringItemData = item as IMultiSelectionStringItem;
            if (stringItemData != null)
            {
                listViewItem = new MultiSelectionListViewItem(stringItemData.Id, stringItemData.Text,
                    stringItemData.Enabled);
            }
            else
            {
                var instrumentItemData = item as IMultiSelectionInstrumentItem;
                if (instrumentItemData != null && instrumentItemData.InstrumentPersistData != null)
                {
                    string text = null;
                    InstrumentData instrumentData;
                    InstrumentGroup instrumentGroup;
                    InstrumentGroupCollection instrumentGroupCollection;
                    Helper.ParseInstrumentPersistData(instrumentItemData.InstrumentPersistData, out instrumentData, out instrumentGroup, out instrumentGroupCollection);

                    if (instrumentGroupCollection != null)
                    {
                        text = instrumentGroupCollection.Name;
                    }
                    else if(instrumentGroup != null && (instrumentGroup.InstrumentTypes & LegalInstrumentTypes) > 0)
                    {
                        text = StringHelper.GetShortInstrumentGroupName(instrumentGroup);
                    }
                    else if(instrumentData != null && instrumentData.IsValid && (instrumentData.InstrumentTypes & LegalInstrumentTypes) > 0)
                    {
                        text = Instruments.InstrumentHelper.GetInstrumentText(instrumentData);
                    }

                    if (string.IsNullOrEmpty(text) == false)
                    {
                        listViewItem = new MultiSelectionListViewItem(instrumentItemData.InstrumentPersistData, text, instrumentItemData.Enabled);
                    }
                }
            }

            return listViewItem;
        }

        /// <summary>
        /// Compares each held row with the == operator and returns the first match, or null if none
        /// matches.
        /// </summary>
        private MultiSelectionListViewItem FindItem(MultiSelectionListViewItem item)
        {
            foreach (MultiSelectionListViewItem existentItem in _items)
            {
                if (item == existentItem)
                {
                    return existentItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Items that are not instrument items keep DefaultImageIndex. For groups the first
        /// matching case wins: collection group types get a folder icon, then a SectorId other than
        /// int.MinValue gets a sector icon, then an ExchangeId other than int.MinValue gets an
        /// exchange icon, and otherwise the icon comes from the types and subtype.
        /// </summary>
        private int GetImageIndex(IMultiSelectionItem item)
        {
            int imageIndex = DefaultImageIndex;

            if (item is IMultiSelectionInstrumentItem)
            {
                InstrumentData instrumentData;
                InstrumentGroup instrumentGroup;
                InstrumentGroupCollection instrumentGroupCollection;
                Helper.ParseInstrumentPersistData(((IMultiSelectionInstrumentItem)item).InstrumentPersistData, out instrumentData, out instrumentGroup, out instrumentGroupCollection);

                if (instrumentData != null)
                {
                    imageIndex = UIHelper.GetInstrumentIconIndex(instrumentData);
                }
                else if(instrumentGroup != null)
                {
                    if (instrumentGroup.GroupType == InstrumentGroupType.InstrumentsCollection ||
                        instrumentGroup.GroupType == InstrumentGroupType.InstrumentPairsCollection)
                    {
                        imageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FolderClosed);
                    }
                    else if (instrumentGroup.SectorId != int.MinValue)
                    {
                        imageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.Sector);
                    }
                    else if (instrumentGroup.ExchangeId != int.MinValue)
                    {
                        imageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.Exchange);
                    }
                    else
                    {
                        var iconId = UIHelper.GetInstrumentIconId(instrumentGroup.InstrumentTypes, instrumentGroup.SubType, ContractIconType.Symbol);
                        imageIndex = ClientStation.Resources.GetIconIndex(iconId);

                        // An index of 0 from the type-based lookup is treated as no match and
                        // replaced by the icon for the group's category.
                        if (imageIndex == 0)
                        {
                            InstrumentCategory groupCategory = InstrumentData.GetInstrumentCategory(instrumentGroup.Type);

                            imageIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(groupCategory));
                        }
                    }
                }
            }

            return imageIndex;
        }

        private void OnMoveItems()
        {
            var handler = MoveItems;
            if (handler != null)
            {
                // Raised with null event data, so handlers must not read the second argument.
                handler(this, null);
            }
        }

        private void OnSelectionChanged()
        {
            // Reports only whether any real item is selected.
            SelectionChanged.SafeInvoke(this, new SelectionChangedEventArgs(GetSelectedItems().Count > 0));
        }

        private void OnFocusChanged(bool gotFocus)
        {
            FocusChanged.SafeInvoke(this, new FocusChangedEventArgs(gotFocus));
        }

        /// <summary>
        /// Adds matching held rows that are missing from the view and removes rows that no longer
        /// match, leaving rows already shown in place. Because new rows are appended, order can
        /// change: with A, B, C and filter "b", only B shows, and clearing the filter then gives B,
        /// A, C.
        /// </summary>
        private void ApplyFilter(string filter)
        {
            if(_items.Count == 0 || filter == null)
            {
                return;
            }
            
            foreach (var item in _items)
            {
                // An empty filter matches everything; otherwise the match is a case-insensitive
                // substring test on the row text under the invariant culture.
                if (filter == string.Empty || item.Text.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    if(ListView.Items.Contains(item) == false)
                    {
                        ListView.Items.Add(item);    
                    }
                }
                else if (ListView.Items.Contains(item))
                {
                    ListView.Items.Remove(item);
                }
            }

            // Selects the first visible row whenever nothing is selected; after Load this raises
            // ItemSelectionChanged and so SelectionChanged.
            if (ListView.Items.Count > 0 && ListView.SelectedItems.Count == 0)
            {
                ListView.Items[0].Selected = true;
            }
        }

        #endregion Support Methods

        #region Designer

        /// <summary>
        /// The timer is enabled from construction with its default interval and drives the filter
        /// delay in timer_Tick.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ListSelectionBase));
            this.txtFilter = new System.Windows.Forms.TextBox();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.pnlListView = new System.Windows.Forms.Panel();
            this.pnlFilter = new System.Windows.Forms.Panel();
            this.pnlFilter.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtFilter
            // 
            resources.ApplyResources(this.txtFilter, "txtFilter");
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.TextChanged += new System.EventHandler(this.txtFilter_TextChanged);
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Name = "contextMenuStrip";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            // 
            // pnlListView
            // 
            resources.ApplyResources(this.pnlListView, "pnlListView");
            this.pnlListView.Name = "pnlListView";
            // 
            // pnlFilter
            // 
            this.pnlFilter.Controls.Add(this.txtFilter);
            resources.ApplyResources(this.pnlFilter, "pnlFilter");
            this.pnlFilter.Name = "pnlFilter";
            // 
            // ListSelectionBase
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlListView);
            this.Controls.Add(this.pnlFilter);
            this.Name = "ListSelectionBase";
            this.Load += new System.EventHandler(this.ListSelectionBase_Load);
            this.pnlFilter.ResumeLayout(false);
            this.pnlFilter.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox txtFilter;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.Panel pnlListView;
        private System.Windows.Forms.Panel pnlFilter;

        #endregion Designer
    }
}
