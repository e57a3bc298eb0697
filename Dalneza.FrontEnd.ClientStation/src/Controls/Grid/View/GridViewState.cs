/*
 * Captures, saves and restores how a grid is laid out and presented: column order, visibility,
 * width and auto-size flags, plus sort, group and collapsed-group settings. FromGridView and
 * FromViewModel read a live grid into a state object. ToGridView writes the column settings back
 * and then calls ToViewModel, which applies sorts, then groups, then collapsed keys, in that
 * order. Save and Load flatten the state into counted key/value entries under an optional key
 * prefix, so a state only round-trips when it is saved and loaded with the same prefix.
 * FromLegacyPersistence and FromLegacyFields build a state from older integer-keyed settings by
 * turning enum values into column names, and they return null when nothing usable was stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// GridViewState is a simple data class used to maintain various state settings controlling 
    /// the appearance/behavior of the grid view and the underlying view model. For example it 
    /// maintains such things as the visible column definitions and current view model sort/group 
    /// settings. GridViewState provides methods for persisting and restoring application settings 
    /// for the grid view (eg sort and group settings across application sessions). GridViewState 
    /// also manages several legacy-related tasks such as backwards-compatibility issues and the 
    /// creation of grid settings from the deprecated grid options mechanism (ie DataGridView.xml).
    /// </summary>
    public class GridViewState : IControlState
    {
        /// <summary>
        /// Maps a stored column name to the name used on load; null means names are taken as
        /// stored. Only Load reads it, and Save writes names unchanged, so a state loaded with
        /// aliases is saved back under the mapped names.
        /// </summary>
        private readonly IDictionary<string, string> _columnAliases = null;

        #region Persisted Data Constants
        // High-level settings keys & state:
        public const string HasResizedColumns = "UserHasResizedColumns";

        // Sorting keys & state:
        public const string SortCount = "SortCount";
        /// <summary>
        /// Per-entry keys are built as key prefix + entry prefix + index + suffix. For example,
        /// sort entry 0 is stored under Sort_0_Property and Sort_0_Order, and SortCount holds how
        /// many indices to read.
        /// </summary>
        public const string SortPrefix = "Sort_";
        public const string SortSuffixProperty = "_Property";
        public const string SortSuffixOrder = "_Order";

        // Grouping keys & state:
        public const string GroupCount = "GroupCount";
        /// <summary>
        /// Group entries use the same suffix strings as sort entries, so only the Group_ prefix
        /// keeps the two sets of keys apart.
        /// </summary>
        public const string GroupPrefix = "Group_";
        public const string GroupSuffixProperty = "_Property";
        public const string GroupSuffixOrder = "_Order";
        /// <summary>
        /// Stored flag for SaveCollapsedStates; Load falls back to true when it is missing.
        /// </summary>
        public const string CollapsedStateIsSaved = "CollapsedStateIsSaved";
        /// <summary>
        /// CollapsedGroups holds the keys whose CollapsedStateKeys value is true, and ExpandedItems
        /// holds those whose value is false; Load merges both lists back into one dictionary.
        /// </summary>
        public const string CollapsedGroups = "CollapsedGroups";
        public const string ExpandedItems = "ExpandedItems";

        // Column info keys & state:
        public const string ColumnCount = "ColumnCount";
        /// <summary>
        /// Column entries are indexed by their position in ColumnDefinitions, not by display index,
        /// which is stored separately under the _DisplayIndex suffix.
        /// </summary>
        public const string ColumnPrefix = "Column_";
        public const string ColumnSuffixName = "_Name";
        public const string ColumnSuffixVisible = "_Visible";
        public const string ColumnSuffixIsAutoSized = "_IsAutoSized";
        public const string ColumnSuffixDisplayIndex = "_DisplayIndex";
        public const string ColumnSuffixWidth = "_Width";
        #endregion


        /// <summary>
        /// Gets or sets the sort state (specified as column names and their sort orders).
        /// </summary>
        [Browsable(false)]
        public GridSortDescriptions SortDescriptions { get; set; }

        /// <summary>
        /// Gets or sets the group state (specified as column names and their GroupDescriptions).
        /// </summary>
        [Browsable(false)]
        public GridGroupDescriptions GroupDescriptions { get; set; }

        /// <summary>
        /// Gets or sets true/false flag indicating whether the grid should save its collapsed 
        /// state when loading and shutting down.
        /// </summary>
        [Browsable(false)]
        public bool SaveCollapsedStates { get; set; }

        /// <summary>
        /// Gets or sets the dictionary of keys corresponding to collapsed state. Each entry in 
        /// the dictionary maps a key to an expanded (true) or collapsed (false) state. Keys are 
        /// view model-specific, but generally correspond to group/item identifiers.
        /// </summary>
        [Browsable(false)]
        public Dictionary<string, bool> CollapsedStateKeys { get; set; }

        /// <summary>
        /// Gets or sets the save list of column definitions to be restored upon application 
        /// startup.
        /// </summary>
        [Browsable(false)]
        public List<GridViewColumnDefinition> ColumnDefinitions { get; set; }

        /// <summary>
        /// Gets or sets the auto size columns mode the user selected.
        /// </summary>
        [Browsable(false)]
        public GridViewAutoSizeColumnsMode AutoSizeColumnsMode { get; set; }

        /// <summary>
        /// Instantiates a new GridViewState instance.
        /// </summary>
        public GridViewState() : this(null)
        { }

        /// <summary>
        /// Instantiates a new GridViewState instance. The view state will use the specified column 
        /// aliases when persisting/restoring state settings.
        /// </summary>
        /// <param name="columnAliases">Column alias mappings.</param>
        public GridViewState(IDictionary<string, string> columnAliases)
        {
            // Sort, group and collapsed state start null, which ToViewModel and Save treat as
            // nothing recorded and skip. The column list starts empty rather than null so callers
            // can add to it directly.
            _columnAliases = columnAliases;
            SortDescriptions = null;
            GroupDescriptions = null;
            CollapsedStateKeys = null;
            ColumnDefinitions = new List<GridViewColumnDefinition>();
        }

        /// <summary>
        /// Creates a new GridViewState instance from a GridView; this function constructs a view 
        /// state object reflecting the various settings of a GridView and its IGridViewModel.
        /// </summary>
        /// <param name="gridView">GridView to be evaluated.</param>
        /// <returns>New GridViewState instance.</returns>
        public static GridViewState FromGridView(GridView gridView)
        {
            GridViewState state = new GridViewState();
            state.ColumnDefinitions.Clear();
            // Every grid column is recorded, hidden ones included, so a later ToGridView can
            // restore visibility as well as order and width.
            foreach (GridViewColumn col in gridView.Columns)
            {
                GridViewColumnDefinition defn = new GridViewColumnDefinition()
                {
                    Name = col.Name,
                    DisplayIndex = col.DisplayIndex,
                    Visible = col.Visible,
                    Width = col.Width,
                    IsAutoSized = col.IsAutoSized
                };
                state.ColumnDefinitions.Add(defn);
            }

            // Let the ViewModel value override the Grid value unless the ViewModel returns null:
            FromViewModel(gridView.ViewModel, state);

            // Column entries come from the grid, and sort, group and collapsed settings come from
            // its view model; with a null view model only the columns are filled.
            return state;
        }

        /// <summary>
        /// Populates a GridViewState instance with various settings held by an IGridViewModel.
        /// </summary>
        /// <param name="viewModel">IGridViewModel to be referenced.</param>
        /// <param name="state">GridViewState to be populated with values from the view model.</param>
        public static void FromViewModel(IGridViewModel viewModel, GridViewState state)
        {
            // A null view model leaves the state untouched. Sort and group descriptions are only
            // replaced when the view model has them, so existing values in the state survive
            // otherwise. The collapsed flag and keys are always copied, even when the keys are
            // null.
            if (viewModel != null)
            {
                if (viewModel.SortDescriptions != null)
                {
                    state.SortDescriptions = new GridSortDescriptions();
                    state.SortDescriptions = viewModel.SortDescriptions;
                }
                if (viewModel.GroupDescriptions != null)
                {
                    state.GroupDescriptions = new GridGroupDescriptions();
                    state.GroupDescriptions = viewModel.GroupDescriptions;
                }
                state.SaveCollapsedStates = viewModel.SaveCollapsedStates;
                state.CollapsedStateKeys = viewModel.CollapsedStateKeys;
            }
        }

        /// <summary>
        /// Sets the saved state of the GridView, in terms of column mapping/placement.
        /// </summary>
        /// <param name="gridView">GridView to be updated.</param>
        public void ToGridView(GridView gridView)
        {
            // Maintain column widths; Preserve ordering:
            if (ColumnDefinitions != null && ColumnDefinitions.Count > 0)
            {
                // Sorts the state's own list in place by DisplayIndex (see CompareTo), so columns
                // are positioned from the lowest display index upward; entries with equal indices
                // may come out in any order.
                ColumnDefinitions.Sort();
                foreach (GridViewColumnDefinition defn in ColumnDefinitions)
                {
                    // Definitions for which the grid returns no column are skipped, so a saved
                    // column that no longer exists does not stop the rest from being applied.
                    GridViewColumn col = gridView.Columns[defn.Name];
                    if (col != null)
                    {
                        try
                        {
                            // A saved index past the end is pinned to the last position; for
                            // example, a saved index of 9 on a grid with 6 columns becomes 5. Any
                            // exception from setting the index is swallowed, so visibility and
                            // width are still applied.
                            if (defn.DisplayIndex >= gridView.DataGridView.Columns.Count)
                                col.DisplayIndex = (gridView.DataGridView.Columns.Count - 1);
                            else
                                col.DisplayIndex = defn.DisplayIndex;
                        }
                        catch (Exception)
                        { }

                        col.Visible = defn.Visible;
                        // A column stays auto-sized only if both the column and the saved
                        // definition say so; saved state can turn auto-sizing off but never turn
                        // it on.
                        col.IsAutoSized = col.IsAutoSized && defn.IsAutoSized;
                        // Widths of zero or below, such as the -1 that Load uses when no width was
                        // stored, are ignored, and a saved width applies only when the column is
                        // not auto-sized after the step above.
                        if (defn.Width > 0 && col.IsAutoSized == false)
                        {
                            // No point in fixed-sizing container columns:
                            col.Width = defn.Width;
                        }
                    }
                }
            }

            // Sort, group and collapsed state are applied through the view model only after the
            // columns are laid out.
            ToViewModel(gridView.ViewModel);
        }

        /// <summary>
        /// Sets the sort/group state of the GridView (as recorded in the GridViewState).
        /// </summary>
        /// <param name="viewModel">ViewModel to be updated.</param>
        /// <returns>
        /// True if sort/group (aka presentation related) state was found and applied to the 
        /// IGridViewModel passed in; false if no sort/group state was applied.
        /// </returns>
        public bool ToViewModel(IGridViewModel viewModel)
        {
            // Reordered per logical dependencies (ie do not reposition w/o understanding 
            // implications). Many settings depend upon the correct application of previously-
            // applied state, like SaveCollapsedStates relies upon grouping and patterns! :)
            bool returnValue = false;
            if (viewModel != null)
            {
                // Null means nothing was recorded and leaves the view model's sorts alone. An
                // empty collection passes null, which is how a recorded "no sorting" gets applied,
                // and both non-null cases count as applied state.
                if (SortDescriptions != null)
                {
                    if (SortDescriptions.Count > 0)
                        viewModel.ApplySorts(SortDescriptions);
                    else
                        viewModel.ApplySorts(null);
                    returnValue = true;
                }
                // Groups follow the same rule as sorts: null skips the step, and an empty
                // collection applies null.
                if (GroupDescriptions != null)
                {
                    if (GroupDescriptions.Count > 0)
                        viewModel.ApplyGroups(GroupDescriptions);
                    else
                        viewModel.ApplyGroups(null);
                    returnValue = true;
                }
                // The flag is always copied, even when no keys are stored; keys are only pushed
                // when saving is on and a dictionary was loaded or captured.
                viewModel.SaveCollapsedStates = SaveCollapsedStates;
                if (SaveCollapsedStates && CollapsedStateKeys != null)
                {
                    // No reason to expand/collapse all groups/items if there are no alternatives:
                    viewModel.ApplyCollapsedStateKeys(CollapsedStateKeys);
                    returnValue = true;
                }
            }
            return returnValue;
        }

        #region Persistence Methods

        /// <summary>
        /// Loads settings from key/value persistence; reconstructs all object state.
        /// </summary>
        /// <param name="persistence">IPersistedDataGetter object to read the state from.</param>
        /// <returns>True if object state/member data was loaded and applied; false otherwise.</returns>
        public bool Load(IPersistedDataGetter persistence)
        {
            // Reads keys with no prefix in front of them.
            return Load(persistence, "");
        }

        /// <summary>
        /// Loads settings from key/value persistence; reconstructs all object state.
        /// </summary>
        /// <param name="persistence">IPersistedDataGetter object to read the state from.</param>
        /// <param name="keyPrefix">Prefix to apply to all keys read from IPersistedDataGetter.</param>
        /// <returns>True if object state/member data was loaded and applied; false otherwise.</returns>
        public bool Load(IPersistedDataGetter persistence, string keyPrefix)
        {
            bool returnValue = false;

            // Persisted sort settings:
            int sortCount = persistence.GetValue(KeyFor(keyPrefix, SortCount), -1);
            // The -1 default marks a missing SortCount key; SortDescriptions then keeps whatever
            // it held and does not count toward the return value. A stored count of 0 yields an
            // empty collection, which ToViewModel later applies as clearing all sorts.
            if (sortCount >= 0)
            {
                SortDescriptions = new GridSortDescriptions();
                for (int i = 0; i < sortCount; i++)
                {
                    string prefix = KeyFor(keyPrefix, SortPrefix);
                    // With no key prefix, the key for index 2 is Sort_2_Property. Missing entries
                    // read as empty strings, and an entry with no property name is dropped, so the
                    // collection may hold fewer items than sortCount.
                    string propName = persistence.GetValue(prefix + i + SortSuffixProperty, string.Empty);
                    string sortOrder = persistence.GetValue(prefix + i + SortSuffixOrder, string.Empty);

                    if (!string.IsNullOrEmpty(propName))
                    {
                        GridSortDescription desc = new GridSortDescription()
                        {
                            PropertyName = propName,
                            SortOrder = MapSortOrderToEnum(sortOrder)
                        };
                        SortDescriptions.Add(desc);
                    }
                }
                returnValue = true;
            }

            // Persisted group settings:
            int groupCount = persistence.GetValue(KeyFor(keyPrefix, GroupCount), -1);
            // Uses the same scheme as sorts: a missing GroupCount leaves GroupDescriptions as it
            // was, and an order string that is neither Ascending nor Descending maps to
            // SortOrder.None.
            if (groupCount >= 0)
            {
                GroupDescriptions = new GridGroupDescriptions();
                for (int i = 0; i < groupCount; i++)
                {
                    string prefix = KeyFor(keyPrefix, GroupPrefix);
                    string propName = persistence.GetValue(prefix + i + GroupSuffixProperty, string.Empty);
                    string sortOrder = persistence.GetValue(prefix + i + GroupSuffixOrder, string.Empty);

                    if (!string.IsNullOrEmpty(propName))
                    {
                        GridGroupDescription desc = new GridGroupDescription()
                        {
                            PropertyName = propName,
                            SortOrder = MapSortOrderToEnum(sortOrder)
                        };
                        GroupDescriptions.Add(desc);
                    }
                }
                returnValue = true;
            }

            // Persisted collapsed state keys:
            SaveCollapsedStates = persistence.GetValue(KeyFor(keyPrefix, CollapsedStateIsSaved), true);

            // Maintain cross-version backwards compatibility; Handle old/new mode keys:
            Dictionary<string, bool> collapsedState = null;
            // Keys listed as collapsed groups become true entries. CollapsedStateKeys stays null
            // when neither list is stored, which Save and ToViewModel treat as having no collapsed
            // state.
            string[] collapsedGroups = persistence.GetValue(KeyFor(keyPrefix, CollapsedGroups), (string[])null);
            if (collapsedGroups != null)
                collapsedState = collapsedGroups.ToDictionary(k => k, k => true);
            // Expanded items are added as false entries, so with only this list stored the
            // dictionary holds just false values. Union merges both sets of pairs before they are
            // rebuilt into a dictionary.
            string[] expandedItems = persistence.GetValue(KeyFor(keyPrefix, ExpandedItems), (string[])null);
            if (expandedItems != null)
                collapsedState = (collapsedState ?? new Dictionary<string, bool>()).Union(
                    expandedItems.ToDictionary(k => k, k => false)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            CollapsedStateKeys = collapsedState;

            // Collapsed state counts as loaded when saving was switched off or at least one key
            // list was found. A missing CollapsedStateIsSaved key reads as true, so it only counts
            // when a list exists.
            if (!SaveCollapsedStates || CollapsedStateKeys != null)
            {
                returnValue = true;
            }

            // Persisted column info:
            ColumnDefinitions = new List<GridViewColumnDefinition>();
            // Unlike sorts and groups, the column list is always replaced. A missing or zero
            // ColumnCount therefore leaves the state with no column definitions, and ToGridView
            // then repositions no columns.
            int colCount = persistence.GetValue(KeyFor(keyPrefix, ColumnCount), 0);
            if (colCount > 0)
            {
                for (int i = 0; i < colCount; i++)
                {
                    string prefix = KeyFor(keyPrefix, ColumnPrefix);
                    string colName = persistence.GetValue(prefix + i + ColumnSuffixName, string.Empty);
                    bool colVis = persistence.GetValue(prefix + i + ColumnSuffixVisible, false);
                    int colWidth = persistence.GetValue(prefix + i + ColumnSuffixWidth, -1);
                    int colOrdinal = persistence.GetValue(prefix + i + ColumnSuffixDisplayIndex, 0);
                    // Defaults for a missing entry are: hidden, width -1 (which ToGridView
                    // ignores), display index 0 and auto-sized.
                    bool colAutoSize = persistence.GetValue(prefix + i + ColumnSuffixIsAutoSized, true);

                    // Some DataGridView.xml files contain logic which determines Grid column 
                    // names, for example mangling them to include a preceding number (ie 
                    // "01.Date", "09.Title Proper", etc). To resolve this issue, we allow 
                    // GridView state save/persist processes to map their names and state to 
                    // preferred forms:
                    string mapName = (_columnAliases != null && _columnAliases.ContainsKey(colName)) ?
                        _columnAliases[colName] : colName;

                    // Names that are empty after aliasing are dropped; the surviving definitions
                    // keep their stored display indices, so the indices need not be contiguous.
                    if (!string.IsNullOrEmpty(mapName))
                    {
                        GridViewColumnDefinition defn = new GridViewColumnDefinition(
                            mapName, colVis, colOrdinal, colWidth, colAutoSize);
                        ColumnDefinitions.Add(defn);
                    }
                }
                // Any stored ColumnCount above zero counts as loaded, even if every entry was
                // dropped.
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// Reads persisted state that was saved with the legacy GridView state persistence 
        /// mechanism and coverts that to a new GridViewState instance.
        /// </summary>
        /// <param name="persistence">IPersistedDataGetter object to read from.</param>
        /// <param name="mapping">Mapping of legacy persistence state to use.</param>
        /// <param name="columnCount">Number of columns to create.</param>
        /// <returns>New GridViewState instance.</returns>
        public static GridViewState FromLegacyPersistence(
            IPersistedDataGetter persistence, GridViewLegacyPersistenceMapping mapping, int columnCount)
        {
            // A missing sort key reads as -1, which MapColumnIntToString turns into null, and
            // FromLegacyFields then records no sort. A missing ascending flag reads as false, so a
            // found sort column defaults to descending.
            int sortedColType = persistence.GetValue(GridViewLegacyPersistenceMapping.SortColumnNameKey, -1);
            string sortedColName = MapColumnIntToString(mapping.ColumnNameEnumType, sortedColType);
            bool sortAscending = persistence.GetValue(
                GridViewLegacyPersistenceMapping.SortIsAscendingKey, false);

            /*
             * Some views will not persist data from legacy sources but still customize their column 
             * definitions and views (with a swapped-out adaptor, for example); The columnCount flag 
             * is available to preserve those customizations.
             */
            List<GridViewColumnDefinition> defs = new List<GridViewColumnDefinition>();
            // A columnCount of -1 means the count is read from storage, or 0 when absent. Any
            // other value overrides the stored count, so a caller can force column entries to be
            // read even when no count was stored.
            int colCount = (columnCount != -1) ? columnCount : persistence.GetValue(ColumnCount, 0);
            for (int i = 0; i < colCount; i++) // "i" equates to the IGridViewModelAdaptor's column indices
            {
                GridViewColumnDefinition defn = new GridViewColumnDefinition();
                // Legacy entries store the column as an enum value under a key such as
                // Col_0_Content; a value with no matching enum member gives a null Name.
                int colType = persistence.GetValue(
                    GridViewLegacyPersistenceMapping.ColumnPrefix + i + 
                    GridViewLegacyPersistenceMapping.ColumnNameSuffix, -1);
                defn.Name = MapColumnIntToString(mapping.ColumnNameEnumType, colType);
                defn.Width = persistence.GetValue(
                    GridViewLegacyPersistenceMapping.ColumnPrefix + 
                    i + ColumnSuffixWidth, -1);
                defn.DisplayIndex = persistence.GetValue(
                    GridViewLegacyPersistenceMapping.ColumnPrefix + 
                    i + GridViewLegacyPersistenceMapping.ColumnDisplayIndexSuffix, 0);
                // Legacy settings carry no visibility, so every column read here is shown.
                defn.Visible = true;
                // A width missing from storage also reads as -1, so such a column comes back
                // auto-sized and ToGridView will not apply a fixed width to it.
                defn.IsAutoSized = (defn.Width == -2 || defn.Width == -1); // AutoSized Fill/None
                defs.Add(defn);
            }

            // The boolean flag can only express Ascending or Descending, never SortOrder.None.
            return FromLegacyFields(sortedColName, (sortAscending ? SortOrder.Ascending : SortOrder.Descending), defs);
        }

        /// <summary>
        /// Reads persisted state that was saved with the legacy GridView state persistence 
        /// mechanism and coverts that to a new GridViewState instance.
        /// </summary>
        /// <param name="persistence">IPersistedDataGetter object to read from.</param>
        /// <param name="mapping">Mapping of legacy persistence state to use.</param>
        /// <returns>New GridViewState instance.</returns>
        public static GridViewState FromLegacyPersistence(
            IPersistedDataGetter persistence, GridViewLegacyPersistenceMapping mapping)
        { return FromLegacyPersistence(persistence, mapping, -1); }

        /// <summary>
        /// Converts the legacy discrete field values for GridView state into a structured set of 
        /// settings the new GridView can digest and use.
        /// </summary>
        /// <param name="sortColumnName">Sort column name.</param>
        /// <param name="sortOrder">Sort order (enum type).</param>
        /// <param name="columns">List of column definitions (may be null or empty).</param>
        /// <returns>New GridViewState instance.</returns>
        public static GridViewState FromLegacyFields(
            string sortColumnName, SortOrder sortOrder, List<GridViewColumnDefinition> columns)
        {
            GridViewState state = new GridViewState();

            bool hasSortOrColState = false;
            // A null or empty sort name records no sort, which leaves SortDescriptions null so
            // that ToViewModel leaves the view model's sorts alone.
            if (!string.IsNullOrEmpty(sortColumnName))
            {
                state.SortDescriptions = new GridSortDescriptions()
                {
                    new GridSortDescription { PropertyName = sortColumnName, SortOrder = sortOrder }
                };
                hasSortOrColState = true;
            }

            if (columns != null && columns.Count > 0)
            {
                // The caller's list is kept as is rather than copied, so ToGridView's in-place
                // sort also reorders the caller's list.
                state.ColumnDefinitions = columns;
                hasSortOrColState = true;
            }

            // Null tells the caller there was nothing worth restoring, rather than handing back an
            // empty state.
            return hasSortOrColState ? state : null;
        }

        /// <summary>
        /// Writes settings to key/value persistence; stores all object state.
        /// </summary>
        /// <param name="persistence">IPersistedDataSetter object to store the state in.</param>
        public void Save(IPersistedDataSetter persistence)
        {
            // A null prefix makes KeyFor use the bare key names.
            Save(persistence, null);
        }

        /// <summary>
        /// Writes settings to key/value persistence; stores all object state.
        /// </summary>
        /// <param name="persistence">IPersistedDataSetter object to store the state in.</param>
        /// <param name="keyPrefix">Prefix to apply to all keys written to key/value persistence.</param>
        public void Save(IPersistedDataSetter persistence, string keyPrefix)
        {
            // Persist sort settings:
            if (SortDescriptions != null)
            {
                // The count is written before the entries so Load knows how many indices to read.
                // A null collection writes nothing at all, so Load finds no count and keeps its
                // own value.
                int sortCount = SortDescriptions.Count;
                persistence.SetValue(KeyFor(keyPrefix, SortCount), sortCount);
                for (int i = 0; i < sortCount; i++)
                {
                    GridSortDescription item = SortDescriptions[i];
                    string prefix = KeyFor(keyPrefix, SortPrefix);
                    persistence.SetValue(prefix + i + SortSuffixProperty, item.PropertyName);
                    // The order is saved by enum name, which MapSortOrderToEnum matches on load.
                    persistence.SetValue(prefix + i + SortSuffixOrder, item.SortOrder.ToString());
                }
            }

            // Persist group settings:
            if (GroupDescriptions != null)
            {
                int groupCount = GroupDescriptions.Count;
                persistence.SetValue(KeyFor(keyPrefix, GroupCount), groupCount);
                for (int i = 0; i < groupCount; i++)
                {
                    GridGroupDescription item = GroupDescriptions[i];
                    string prefix = KeyFor(keyPrefix, GroupPrefix);
                    persistence.SetValue(prefix + i + GroupSuffixProperty, item.PropertyName);
                    persistence.SetValue(prefix + i + GroupSuffixOrder, item.SortOrder.ToString());
                }
            }

            // Persist collapsed state:
            persistence.SetValue(KeyFor(keyPrefix, CollapsedStateIsSaved), SaveCollapsedStates);
            // Keys with a true value go to the collapsed list and keys with a false value go to
            // the expanded list, which is the split Load reverses.
            if (SaveCollapsedStates && CollapsedStateKeys != null)
            {
                persistence.SetValue(KeyFor(keyPrefix, CollapsedGroups), CollapsedStateKeys
                    .Where(kvp => kvp.Value == true).Select(kvp => kvp.Key).ToArray());
                persistence.SetValue(KeyFor(keyPrefix, ExpandedItems), CollapsedStateKeys
                    .Where(kvp => kvp.Value == false).Select(kvp => kvp.Key).ToArray());
            }

            // Persist column info:
            if (ColumnDefinitions != null)
            {
                int colCount = ColumnDefinitions.Count;
                persistence.SetValue(KeyFor(keyPrefix, ColumnCount), colCount);
                // Entries are written in list order with a running index. After ToGridView has
                // run, this is display-index order; otherwise it is the order in which the list
                // was built.
                for (int i = 0; i < colCount; i++)
                {
                    GridViewColumnDefinition defn = ColumnDefinitions[i];
                    string prefix = KeyFor(keyPrefix, ColumnPrefix);
                    persistence.SetValue(prefix + i + ColumnSuffixName, defn.Name);
                    persistence.SetValue(prefix + i + ColumnSuffixVisible, defn.Visible);
                    persistence.SetValue(
                        prefix + i + ColumnSuffixDisplayIndex, defn.DisplayIndex);
                    persistence.SetValue(
                        prefix + i + ColumnSuffixIsAutoSized, defn.IsAutoSized);
                    persistence.SetValue(prefix + i + ColumnSuffixWidth, defn.Width);
                }
            }
        }

        private static string KeyFor(string keyPrefix, string key)
        {
            // A null prefix leaves the key unchanged; otherwise the prefix is prepended with no
            // separator, so prefix Main and key SortCount give MainSortCount.
            return keyPrefix == null ? key : keyPrefix + key;
        }

        #endregion


        #region Persistence Helpers

        private static SortOrder MapSortOrderToEnum(string sortOrder)
        {
            // Helper function to map a string value to a SortOrder enum value:
            SortOrder returnValue = SortOrder.None;
            // The comparison is exact and case-sensitive against the enum names, so any other
            // text, or null, gives SortOrder.None.
            if (sortOrder != null)
            {
                if (sortOrder == SortOrder.Ascending.ToString())
                    returnValue = SortOrder.Ascending;
                else if (sortOrder == SortOrder.Descending.ToString())
                    returnValue = SortOrder.Descending;
            }
            return returnValue;
        }

        private static string MapColumnIntToString(Type enumType, int columnInt)
        {
            // Helper function to map an int value to a field from a legacy GridViewColumnType;
            // This function should only ever be called from legacy code:
            string columnName = null;
            try
            {
                // Enum.GetName returns null for a value with no matching member, and an exception
                // from a null or non-enum type is swallowed, so the caller gets null in every
                // failing case.
                if (columnInt != -1) // Int wasn't set
                    columnName = Enum.GetName(enumType, columnInt);
            }
            catch (Exception)
            { }
            return columnName;
        }

        private static int MapColumnStringToInt(Type enumType, string columnName)
        {
            // Helper function to map a string value to an int mapping to an enum/column 
            // field from a legacy GridViewColumnType; This function will likely never be 
            // called from new or modern code, but is here for cleanliness' sake:
            object columnInt = null;
            try
            {
                // Parse failures are swallowed and reported as -1, the same marker
                // MapColumnIntToString treats as unset.
                if (!string.IsNullOrEmpty(columnName)) // Strings are usually set
                    columnInt = Enum.Parse(enumType, columnName);
            }
            catch (Exception)
            { }
            return (columnInt != null) ? (int)columnInt : -1;
        }

        #endregion
    }

    /// <summary>
    /// Provides a simple data object representing the visual characteristics of a grid column.
    /// </summary>
    public class GridViewColumnDefinition : IComparable<GridViewColumnDefinition>
    {
        /// <summary>
        /// Used by ToGridView as the lookup key into the grid's columns.
        /// </summary>
        public string Name { get; set; }
        public bool Visible { get; set; }
        public int DisplayIndex { get; set; }
        /// <summary>
        /// ToGridView does not apply values of zero or below; legacy loading treats -1 and -2 as
        /// auto-sized.
        /// </summary>
        public int Width { get; set; }
        public bool IsAutoSized { get; set; }

        public GridViewColumnDefinition()
        { }

        public GridViewColumnDefinition(string name, bool visible, int displayIndex, int width, bool isAutoSized)
        {
            Name = name;
            Visible = visible;
            DisplayIndex = displayIndex;
            Width = width;
            IsAutoSized = isAutoSized;
        }

        /// <summary>
        /// Only DisplayIndex is compared, so definitions with equal indices rank as equal whatever
        /// their names.
        /// </summary>
        public int CompareTo(GridViewColumnDefinition other)
        {
            // Sort and compare GridViewColumnDefinitions by their DisplayIndex:
            return this.DisplayIndex.CompareTo(other.DisplayIndex);
        }
    }

    /// <summary>
    /// GridViewLegacyPersistenceMapping is a simple data class that holds contextual mapping 
    /// mappings for converting legacy settings to modern grid view settings.
    /// </summary>
    public class GridViewLegacyPersistenceMapping
    {
        public const string SortColumnNameKey = "SortedColumnType";
        public const string SortIsAscendingKey = "SortAscending";
        /// <summary>
        /// Enum whose member names are the column names; FromLegacyPersistence converts legacy
        /// integer column values through it.
        /// </summary>
        public Type ColumnNameEnumType { get; set; }

        /// <summary>
        /// ColumnCountKey and ColumnWidthSuffix hold the same text as GridViewState.ColumnCount and
        /// ColumnSuffixWidth, which are the constants FromLegacyPersistence actually reads with.
        /// </summary>
        public const string ColumnCountKey = "ColumnCount";
        /// <summary>
        /// Legacy column keys are built as Col_ + index + suffix, for example Col_3_DefaultIndex.
        /// </summary>
        public const string ColumnPrefix = "Col_";
        public const string ColumnNameSuffix = "_Content";
        public const string ColumnDisplayIndexSuffix = "_DefaultIndex";
        public const string ColumnWidthSuffix = "_Width";

        public GridViewLegacyPersistenceMapping()
        { }

        public GridViewLegacyPersistenceMapping(Type columnNameEnumType)
        {
            ColumnNameEnumType = columnNameEnumType;
        }
    }
}
