/*
 * Edits a grid's grouping as an ordered list of levels chosen from the columns that can be grouped
 * on. ConfigureFromGridView or ConfigureFromViewModel load the candidates and the view model's
 * current grouping. Adding, removing or moving a level changes _groupedColumns, whose ListChanged
 * handler rebuilds both list boxes and raises GroupingChanged. ConfigureToViewModel turns the
 * levels back into group descriptions and applies them. The grouping read at load time is kept
 * both as definitions, which HasChanges compares against, and as descriptions, whose settings are
 * reused for levels that stay.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Lets the user pick the columns a grid groups by, and their order: the columns that can be
    /// grouped on are listed on the left, the grouping levels on the right.
    /// </summary>
    public class GroupSelector : UserControl
    {
        /// <summary>
        /// A column that can be grouped on: the column's name, the text shown, and the property and
        /// first sort order of the grouping.
        /// </summary>
        public class ColumnDefinition
        {
            public ColumnDefinition(string name, string displayName, string propertyName, SortOrder sortOrder)
            {
                Name = name;
                DisplayName = displayName;
                PropertyName = propertyName;
                SortOrder = sortOrder;
            }

            public string Name { get; private set; }

            public string DisplayName { get; private set; }

            public string PropertyName { get; private set; }

            public SortOrder SortOrder { get; private set; }

            /// <summary>
            /// List boxes hold the definitions themselves and show this text.
            /// </summary>
            public override string ToString()
            {
                return DisplayName;
            }
        }

        public class ColumnDefinitionCollection : BindingList<ColumnDefinition>
        {
            /// <summary>
            /// Returns null when no column has the name.
            /// </summary>
            public ColumnDefinition FindByName(string name)
            {
                // Names are compared ordinally; with duplicate names the first one in the list is
                // returned.
                return this.FirstOrDefault(definition => definition.Name == name);
            }
        }

        /// <summary>
        /// Every candidate column, in the order it was configured; it drives the order of the left
        /// list.
        /// </summary>
        private readonly ColumnDefinitionCollection _allColumns = new ColumnDefinitionCollection();
        /// <summary>
        /// The grouping levels; its ListChanged event drives every UI refresh and GroupingChanged.
        /// </summary>
        private readonly ColumnDefinitionCollection _groupedColumns = new ColumnDefinitionCollection();
        /// <summary>
        /// The same definition instances as loaded, so HasChanges compares by reference, as
        /// ColumnDefinition does not override Equals.
        /// </summary>
        private readonly List<ColumnDefinition> _originalGrouping = new List<ColumnDefinition>();
        /// <summary>
        /// The descriptions read at load; consulted when applying, to keep the settings of levels
        /// that remain.
        /// </summary>
        private GridGroupDescriptions _originalDescriptions;

        private ListBox _availableList;
        private ListBox _groupedList;
        private Button _addButton;
        private Button _removeButton;
        private Button _upButton;
        private Button _downButton;

        /// <summary>
        /// Raised after each add, remove or move of a level, but not while loading a configuration.
        /// </summary>
        public event EventHandler<EventArgs> GroupingChanged;

        public GroupSelector()
        {
            InitializeComponent();
            _groupedColumns.ListChanged += GroupedColumns_ListChanged;
        }

        public ColumnDefinitionCollection AllColumns
        {
            get { return _allColumns; }
        }

        /// <summary>
        /// The grouping levels, outermost first.
        /// </summary>
        public ColumnDefinitionCollection GroupedColumns
        {
            get { return _groupedColumns; }
        }

        /// <summary>
        /// Offers the grid's columns that appear in the group selector (or group through an
        /// associated column), and shows the view model's current grouping.
        /// </summary>
        public void ConfigureFromGridView(GridView gridView)
        {
            List<ColumnDefinition> definitions = new List<ColumnDefinition>();
            // The order of this enumeration becomes the order of the left-hand list.
            foreach (GridViewColumn column in gridView.Columns.OrderedByDisplayText)
            {
                // A column with an associated grouping column keeps its own name and text but
                // groups on the associated column's property and first sort order.
                GridViewColumn groupingColumn = column.AssociatedGroupingColumn ?? column;
                if (column.AppearsInGroupSelector || column.AssociatedGroupingColumn != null)
                {
                    // Falls back to the header text when the selector text is null or empty.
                    string displayText = String.IsNullOrEmpty(column.DisplayTextForColumnSelector) ? column.HeaderText : column.DisplayTextForColumnSelector;
                    definitions.Add(new ColumnDefinition(column.Name, displayText, groupingColumn.DataPropertyName, groupingColumn.InitialSortOrder));
                }
            }
            ConfigureFromViewModel(gridView.ViewModel, definitions);
        }

        public void ConfigureFromViewModel(IGridViewModel viewModel, List<ColumnDefinition> columnDefinitions)
        {
            _allColumns.Clear();
            // Events are off during the reload so the lists are rebuilt once at the end and
            // loading does not raise GroupingChanged.
            _groupedColumns.RaiseListChangedEvents = false;
            _groupedColumns.Clear();
            _originalGrouping.Clear();

            foreach (ColumnDefinition definition in columnDefinitions)
            {
                _allColumns.Add(definition);
            }

            _originalDescriptions = viewModel == null ? null : viewModel.GroupDescriptions;
            if (_originalDescriptions != null)
            {
                foreach (GridGroupDescription description in _originalDescriptions)
                {
                    // Matched by property name, not column name; when two definitions share a
                    // property, as with a column and its associated grouping column, the first one
                    // is shown. A description with no matching definition is left out.
                    ColumnDefinition definition = columnDefinitions.FirstOrDefault(d => d.PropertyName == description.PropertyName);
                    if (definition != null)
                    {
                        _groupedColumns.Add(definition);
                        _originalGrouping.Add(definition);
                    }
                }
            }
            _groupedColumns.RaiseListChangedEvents = true;
            UpdateView();
        }

        public void ConfigureToGridView(GridView gridView)
        {
            ConfigureToViewModel(gridView.ViewModel);
        }

        /// <summary>
        /// Applies the chosen grouping. A level the view model already groups on keeps its sort
        /// order and null text; a new level sorts in its column's first sort order.
        /// </summary>
        public void ConfigureToViewModel(IGridViewModel viewModel)
        {
            // Without a view model nothing is applied.
            if (viewModel == null)
            {
                return;
            }

            GridGroupDescriptions descriptions = new GridGroupDescriptions();
            foreach (ColumnDefinition definition in _groupedColumns.Where(d => d != null))
            {
                GridGroupDescription existing = _originalDescriptions == null ? null
                    : _originalDescriptions.GetGroupDescriptionByPropertyName(definition.PropertyName);
                // A retained level is cloned, so the loaded descriptions are not changed. Example:
                // loaded grouping X descending; the user adds Y; X keeps descending and Y gets Y's
                // first sort order.
                descriptions.Add(existing != null
                    ? (GridGroupDescription)existing.Clone()
                    : new GridGroupDescription(definition.PropertyName, definition.SortOrder));
            }
            // An empty selection is passed as null rather than as an empty collection.
            viewModel.ApplyGroups(descriptions.Count > 0 ? descriptions : null);
        }

        public bool HasChanges()
        {
            // Order-sensitive: swapping two levels counts as a change, while removing a level and
            // adding it back in the same place does not.
            return !_groupedColumns.SequenceEqual(_originalGrouping);
        }

        private void GroupedColumns_ListChanged(object sender, ListChangedEventArgs e)
        {
            UpdateView();
            GroupingChanged.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A column already grouped on is listed only on the right.
        /// </summary>
        private void UpdateView()
        {
            // Clearing the items drops the selection, so it is remembered here and restored below
            // if that item is still in the same list.
            object selectedAvailable = _availableList.SelectedItem;
            object selectedGrouped = _groupedList.SelectedItem;

            _availableList.BeginUpdate();
            _availableList.Items.Clear();
            foreach (ColumnDefinition definition in _allColumns)
            {
                // A grouped column is left out of the left-hand list; the test is by reference.
                if (!_groupedColumns.Contains(definition))
                {
                    _availableList.Items.Add(definition);
                }
            }
            _availableList.EndUpdate();

            _groupedList.BeginUpdate();
            _groupedList.Items.Clear();
            foreach (ColumnDefinition definition in _groupedColumns.Where(d => d != null))
            {
                _groupedList.Items.Add(definition);
            }
            _groupedList.EndUpdate();

            if (selectedAvailable != null && _availableList.Items.Contains(selectedAvailable))
            {
                _availableList.SelectedItem = selectedAvailable;
            }
            if (selectedGrouped != null && _groupedList.Items.Contains(selectedGrouped))
            {
                _groupedList.SelectedItem = selectedGrouped;
            }
            // Button states are set last, after the selections are restored.
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            int index = _groupedList.SelectedIndex;
            _addButton.Enabled = _availableList.SelectedItem != null;
            _removeButton.Enabled = index >= 0;
            _upButton.Enabled = index > 0;
            // Example with three levels: index 0 enables only down, index 2 enables only up, and
            // no selection disables remove, up and down.
            _downButton.Enabled = index >= 0 && index < _groupedList.Items.Count - 1;
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            // A double-click with nothing selected does nothing.
            ColumnDefinition definition = _availableList.SelectedItem as ColumnDefinition;
            if (definition != null)
            {
                // Adding raises ListChanged, which rebuilds both lists; the new level is then
                // selected.
                _groupedColumns.Add(definition);
                _groupedList.SelectedItem = definition;
            }
        }

        private void RemoveButton_Click(object sender, EventArgs e)
        {
            ColumnDefinition definition = _groupedList.SelectedItem as ColumnDefinition;
            if (definition != null)
            {
                // The removed column goes back to the left-hand list at its place in the full
                // column order.
                _groupedColumns.Remove(definition);
            }
        }

        private void UpButton_Click(object sender, EventArgs e)
        {
            MoveSelected(-1);
        }

        private void DownButton_Click(object sender, EventArgs e)
        {
            MoveSelected(1);
        }

        private void MoveSelected(int offset)
        {
            ColumnDefinition definition = _groupedList.SelectedItem as ColumnDefinition;
            if (definition != null)
            {
                int index = _groupedColumns.IndexOf(definition);
                // Removal runs with events off, so only the insert raises ListChanged and the
                // lists are rebuilt once, in the final order.
                _groupedColumns.RaiseListChangedEvents = false;
                _groupedColumns.RemoveAt(index);
                _groupedColumns.RaiseListChangedEvents = true;
                // Example: levels A, B, C with B selected and offset -1 give A, C after the
                // removal and B, A, C after the insert at index 0.
                _groupedColumns.Insert(index + offset, definition);
                // Reselects the moved level, as the rebuild cleared the selection.
                _groupedList.SelectedItem = definition;
            }
        }

        /// <summary>
        /// Lays out a three-column table: the two lists share the width equally, with the stacked
        /// buttons auto-sized between them. A double-click adds from the left list or removes from
        /// the right.
        /// </summary>
        private void InitializeComponent()
        {
            _availableList = new ListBox();
            _groupedList = new ListBox();
            _addButton = new Button();
            _removeButton = new Button();
            _upButton = new Button();
            _downButton = new Button();
            TableLayoutPanel layout = new TableLayoutPanel();
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            SuspendLayout();

            _availableList.Dock = DockStyle.Fill;
            _availableList.IntegralHeight = false;
            _availableList.Name = "_availableList";
            _availableList.SelectedIndexChanged += (sender, e) => UpdateButtons();
            _availableList.DoubleClick += AddButton_Click;

            _groupedList.Dock = DockStyle.Fill;
            _groupedList.IntegralHeight = false;
            _groupedList.Name = "_groupedList";
            _groupedList.SelectedIndexChanged += (sender, e) => UpdateButtons();
            _groupedList.DoubleClick += RemoveButton_Click;

            _addButton.Text = ">";
            _addButton.Click += AddButton_Click;
            _removeButton.Text = "<";
            _removeButton.Click += RemoveButton_Click;
            _upButton.Text = "\u2191";
            _upButton.Click += UpButton_Click;
            _downButton.Text = "\u2193";
            _downButton.Click += DownButton_Click;
            foreach (Button button in new[] { _addButton, _removeButton, _upButton, _downButton })
            {
                button.Size = new Size(32, 24);
                buttons.Controls.Add(button);
            }
            buttons.FlowDirection = FlowDirection.TopDown;
            buttons.AutoSize = true;
            buttons.Anchor = AnchorStyles.None;

            layout.ColumnCount = 3;
            layout.RowCount = 1;
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            layout.Controls.Add(_availableList, 0, 0);
            layout.Controls.Add(buttons, 1, 0);
            layout.Controls.Add(_groupedList, 2, 0);
            layout.Dock = DockStyle.Fill;

            Controls.Add(layout);
            Name = "GroupSelector";
            Padding = new Padding(3);
            Size = new Size(557, 270);
            ResumeLayout(false);
        }
    }
}
