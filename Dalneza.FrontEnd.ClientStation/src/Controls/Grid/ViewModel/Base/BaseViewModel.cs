/*
 * Builds and maintains a grid view: model items supplied by a subclass become row items in a tree
 * of group items, and the tree is flattened into the display list the grid draws. ConstructView is
 * the central rebuild. It refreshes the linkage cache, places each non-linked model item under its
 * group path with linked items nested beneath their parent row, reapplies collapse states, sorts,
 * updates visibility and highlighting, flattens the tree, and revalidates the selection.
 * _itemKeyMap is the shared lookup from item key to tree item, used by selection, collapse-state,
 * linkage and user-group code. Sort, visibility and display-list refreshes each need the tree to
 * exist and must run in that order. Property changes on single rows trigger only the regroup,
 * refilter, resort and rehighlight steps they affect, and report the result as one event.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Base
{
	/// <summary>
	/// Generic over the model object type; subclasses provide the model enumeration, the row
	/// construction and the key for each model object.
	/// </summary>
	public abstract class BaseViewModel<TModelType> : IGridViewModel
	{
		#region Fields
		/// <summary>
		/// Root of the item tree. ConstructTree disposes it and replaces it on every rebuild, so
		/// references to the old root or its children do not follow later changes.
		/// </summary>
		private BaseGroupItem<TModelType> _rootItem;
		private GridGroupDescriptions _groupDescriptions;
		private GridSortDescriptions _sortDescriptions;
		private IItemLinkageProvider _itemLinkageProvider;

        /// <summary>
        /// User group name per row key. Keys are held weakly, and UpdateUserGroupDictionary drops
        /// entries whose key is gone on every ConstructView.
        /// </summary>
        private readonly Dictionary<WeakReferenceWithEquality, string> _modelItemUserGroup = new Dictionary<WeakReferenceWithEquality, string>();

		/// <summary>
		/// False from the start of ConstructTree until RefreshDisplayList completes. It stays false
		/// while display-list construction is suppressed.
		/// </summary>
		private bool _displayListAndTreeSynchronized = true;

		/// <summary>
		/// Collapse overrides keyed by item key. Groups are stored only when collapsed (true) and
		/// rows only when expanded (false); a missing entry leaves the item in its constructed
		/// state.
		/// </summary>
		private readonly Dictionary<object, bool> _itemCollapseStatesByKey = new Dictionary<object, bool>();
    	private const string UserGroupPropertyNameInternal = "__USER_GROUP___";

		/// <summary>
		/// String-keyed collapse states passed to ApplyCollapsedStateKeys that have not yet matched
		/// an item. Each entry is removed once it has been moved into _itemCollapseStatesByKey.
		/// </summary>
		private Dictionary<string, bool> _savedCollapsedStateKeys;

		/// <summary>
		/// Types for which XmlSerializer has thrown. ValueToString uses ToString for these from
		/// then on, so each failing type is attempted only once.
		/// </summary>
		private readonly HashSet<Type> _doNotSerializeTypes = new HashSet<Type>();

		/// <summary>
		/// Flattened, ordered view of the tree. RefreshDisplayList replaces it with a new list
		/// rather than editing it, so callers that kept the old list can compare it against the new
		/// one.
		/// </summary>
		private List<IGridItem> _currentFlattenedView = new List<IGridItem>();

        // manual sorting
		private List<object> _manualSortOrder;

        // auto re-sort, re-group and re-filter
		private bool _autoResortRegroupRefilter = true;

		/// <summary>
		/// When true, all ViewModelChanged, preview and filter/highlight events are dropped;
		/// SelectionChanged is not affected.
		/// </summary>
		private bool _suppressRaisedEvents;
		/// <summary>
		/// When true, sort, visibility and display-list refreshes return without doing anything.
		/// The tree itself is still rebuilt.
		/// </summary>
		private bool _suppressDisplayListConstruction;

        // selected rows
		private List<GridLocationKey> _selectedLocations = new List<GridLocationKey>();
		/// <summary>
		/// Selected rows, kept sorted by DisplayListIndex; rebuilt only by the SelectedLocations
		/// setter.
		/// </summary>
		private List<IGridRowItem> _selectedRowItems = new List<IGridRowItem>();

        // filtering and highlighting
		private IGridRowMatcher _filterMatcher;
		private IGridRowMatcher _highlightMatcher;

        // item lookup map and editing
		private readonly Dictionary<object, IGridItem> _itemKeyMap = new Dictionary<object, IGridItem>();
		public GridLocationKey EditLocation { get; set; }

		/// <summary>
		/// Maps a parent model object to the model objects shown as linked rows beneath it.
		/// </summary>
		private Dictionary<object, List<object>> _linkageCache = new Dictionary<object, List<object>>();
		/// <summary>
		/// Used as a set of model objects that appear as linked children. ConstructTree does not
		/// add these as top-level rows.
		/// </summary>
		private Dictionary<object, bool> _linkedToObjects = new Dictionary<object, bool>();
		private readonly BaseViewModelStateHelper<TModelType> _stateHelper;

		/// <summary>
		/// Used as a set of the keys of the selected rows. It gives constant-time IsItemKeySelected
		/// and prevents a row from being listed twice when several locations share a row.
		/// </summary>
		private Dictionary<object, bool> _selectedItemKeys = new Dictionary<object, bool>();

		/// <summary>
		/// Per-property configuration, keyed by property name. It holds only configurations that
		/// are non-null and not empty.
		/// </summary>
		private readonly Dictionary<string, PropertyConfig> _propertyConfigs = new Dictionary<string, PropertyConfig>();
		#endregion Fields

		/// <summary>
		/// Builds the initial view at once. The abstract members therefore run before any subclass
		/// constructor body, and may see only the subclass's field initializers. No linkage
		/// provider is set yet, so no linked rows are created here.
		/// </summary>
		protected BaseViewModel()
		{
			_stateHelper = new BaseViewModelStateHelper<TModelType>(this);
			SaveCollapsedStates = true;

			ConstructView();
			OnViewModelChanged(new ViewModelChangedEventArgs(ViewModelChangeType.Refresh));
		}

        #region Properties

        /// <summary>
		/// property accessor of the object in the model, so with stop using PropertyDescriptors
		/// </summary>
		public abstract IObjectPropertyAccessor PropertyAccessor { get; set; }

		/// <summary>
		/// Subclass hooks: the model items to show, how to wrap them into rows, and the key that
		/// identifies each model object in _itemKeyMap and in user groups.
		/// </summary>
		protected abstract IEnumerable<IModelItem<TModelType>> GetModelEnumerator();
		protected abstract BaseRowItem<TModelType> ConstructLeafItem(IModelItem<TModelType> item);
		protected abstract IModelItem<TModelType> CreateModelItem(TModelType item);
		internal abstract object GetKeyForModelItem(TModelType item);
		protected abstract object GetValueForModelProperty(TModelType item, string propertyName);

		public string UserGroupPropertyName
		{
			get { return UserGroupPropertyNameInternal; }
		}

		/// <summary>
		/// Changing the provider rebuilds the whole view, because linkage decides which model
		/// objects become top-level rows and which are nested.
		/// </summary>
		public IItemLinkageProvider ItemLinkageProvider
		{
			get { return _itemLinkageProvider; }
			set
			{
				_itemLinkageProvider = value;
				ConstructView();
				OnViewModelChanged(new ViewModelChangedEventArgs(ViewModelChangeType.Refresh));
			}
		}

		public IGridViewModelStateHelper StateHelper
		{
			get { return _stateHelper; }
		}

		/// <summary>
		/// Turning suppression off replays the sort, visibility and display-list steps that
		/// returned early while it was on. The tree built in the meantime is not rebuilt.
		/// </summary>
		protected internal bool SuppressDisplayListConstruction
		{
			get { return _suppressDisplayListConstruction; }
			set
			{
				_suppressDisplayListConstruction = value;
				if (!_suppressDisplayListConstruction)
				{
					RefreshSort();
					RefreshVisibilityAndHighlight();
					RefreshDisplayList();
					OnViewModelChanged(new ViewModelChangedEventArgs(ViewModelChangeType.Refresh));
				}
			}
		}

		/// <summary>
		/// _suppressRaisedEvents: Setting this to true will NOT cause ViewModelChanged events to be fired
		/// when PropertyChanged notifications are received from the ModelList, or when GroupDescriptions,
		/// FilterMatcher, HighlightMatcher, or SortDescriptions are changed. This is intended to improve
		/// performance of the MapGrid, as ViewModelChanged causes the GridTreeView to repaint its entire
		/// visible area. Setting this to false should be accompanied by a call to DataContext.FireViewModelChanged(true)
		/// in the GridTreeView, else the GridTreeView won't know it needs to repaint when using this mode of
		/// interaction.
		/// </summary>
		protected internal bool SuppressRaisedEvents
		{
			get { return _suppressRaisedEvents; }
			set
			{
				_suppressRaisedEvents = value;
				if (!_suppressRaisedEvents)
				{
					OnViewModelChanged(new ViewModelChangedEventArgs(ViewModelChangeType.Refresh));
				}
			}
		}

		/// <summary>
		/// Turning this on runs a full rebuild at once; RegroupAndResort raises Refresh only if the
		/// display order actually changed.
		/// </summary>
		protected internal bool AutoResortRegroupAndRefilter
		{
			get { return _autoResortRegroupRefilter; }
			set
			{
				_autoResortRegroupRefilter = value;
				if (_autoResortRegroupRefilter)
				{
					RegroupAndResort();
				}
			}
		}

		/// <summary>
		/// This row key will be used for user group tracking and selection state tracking - null means
		/// the main ReferenceEquals object will be used for comparison. Note selection state tracking
		/// is only needed because you can change your grouping (which recreates new row items) and also
		/// when you click on a non-editable cell, the cell will call the grid &quot;RegisterSelectedObject&quot;
		/// callback to maintain row selection.
		/// </summary>
		public string RowKeyPropertyName { get; set; }

		public RowCountMethod RowCountMethod { get; set; }

		/// <summary>
		/// Lets subclasses tell whether DisplayList indices can be trusted against the current
		/// tree.
		/// </summary>
		protected bool DisplayListAndTreeSynchronized
		{
			get { return _displayListAndTreeSynchronized; }
		}

		public bool AreRowsCollapsed { get; set; }

		#endregion Properties

		#region Model item -> ItemKeyMap handling

		/// <summary>
		/// Registers the row key before insertion. Dictionary.Add throws on a key that is already
		/// present, so every row key must be unique within one build.
		/// </summary>
		protected BaseGroupItem<TModelType> AddLeafToTree(
			List<GroupInstanceValue> groupKeys,
			BaseRowItem<TModelType> rowItem,
			bool doSort)
		{
			_itemKeyMap.Add(rowItem.ItemKey, rowItem);
			return _rootItem.AddLeafToTree(groupKeys, rowItem, doSort);
		}

		/// <summary>
		/// Registers a newly created group and reapplies collapse states, so a saved state for that
		/// group takes effect as soon as the group exists.
		/// </summary>
		internal void GroupAdded(BaseGroupItem<TModelType> item)
		{
			_itemKeyMap.Add(item.ItemKey, item);
			ReApplyCollapsedStates();
		}

		#endregion Model item -> ItemKeyMap handling

		/// <summary>
		/// Full rebuild in a fixed order. Collapse states must be applied before visibility and
		/// flattening so that collapsed groups hide their children. Selection is revalidated last,
		/// against the new display indices.
		/// </summary>
		protected virtual void ConstructView(Action<TModelType, IGridRowItem> preAddAction = null)
		{
			ConstructTree(preAddAction);
			ReApplyCollapsedStates();

			RefreshSort();
			RefreshVisibilityAndHighlight();

			RefreshDisplayList();

			// Assigning the property to itself runs its setter. The setter drops locations whose
			// keys no longer exist, rebuilds the row list from the new items, and raises
			// SelectionChanged.
			SelectedLocations = SelectedLocations; // causes _selectedRowItems and _selectedItemKeys to recalculate

			UpdateUserGroupDictionary();
		}

		protected void ConstructTree(Action<TModelType, IGridRowItem> preAddAction)
		{
			// Cleared before rebuilding, because AddLeafToTree and the linkage code use Add and
			// would throw on keys left over from the previous tree.
			_itemKeyMap.Clear();

			_displayListAndTreeSynchronized = false;

			if (_rootItem != null)
			{
				_rootItem.Dispose();
			}

			// The cache must be filled before the loop, because IsLinkedChild and
			// CreateLinkedChildren both read it.
			RefreshLinkageCache();

			// Without group descriptions, the root is created with a null group comparer.
			IGridItemComparer groupSortComparer = null;
			if (_groupDescriptions != null)
			{
				groupSortComparer = _groupDescriptions.GetComparer(this);
			}

			_rootItem = new BaseGroupItem<TModelType>(
				new List<GroupInstanceValue> { GroupInstanceValue.RootGroupInstanceValue },
				null,
				this,
				groupSortComparer);

			foreach (IModelItem<TModelType> item in GetModelEnumerator())
			{
				// Linked children are skipped here; CreateLinkedChildren adds them beneath their
				// parent row instead.
				if (!IsLinkedChild(item.WrappedObject))
				{
					BaseRowItem<TModelType> newItem = ConstructLeafItem(item);

					if (preAddAction != null)
					{
						preAddAction(item.WrappedObject, newItem);
					}

					// The group path is computed after preAddAction has run on the row.
					List<GroupInstanceValue> groupKeys = GetGroupInstanceValuesForRowItem(newItem);

					// Linked rows are attached to the parent row before the parent is inserted
					// into the tree.
					CreateLinkedChildren(item.WrappedObject, newItem, preAddAction);

					AddLeafToTree(groupKeys, newItem, false);
				}
			}
		}

		/// <summary>
		/// For each cached linked object, this reuses an existing row when its key is already in
		/// _itemKeyMap, detaching it from its current group or parent row first. Otherwise it
		/// builds and registers a new row. Each linked object must be a TModelType, or the foreach
		/// cast throws.
		/// </summary>
		protected void CreateLinkedChildren(TModelType modelItem, BaseRowItem<TModelType> newItem, Action<TModelType, IGridRowItem> preAddAction)
		{
			List<object> linkedItems;
			_linkageCache.TryGetValue(modelItem, out linkedItems);

			if (linkedItems != null)
			{
				foreach (TModelType linkedItem in linkedItems)
				{
					BaseRowItem<TModelType> linkedRowItem;

					IGridItem item;
					_itemKeyMap.TryGetValue(GetKeyForModelItem(linkedItem), out item);
					if (item == null)
					{
						IModelItem<TModelType> linkedModelItem = CreateModelItem(linkedItem);
						linkedRowItem = ConstructLeafItem(linkedModelItem);
						if (preAddAction != null)
						{
							preAddAction(linkedItem, linkedRowItem);
						}

						_itemKeyMap.Add(linkedRowItem.ItemKey, linkedRowItem);
					}
					else
					{
						linkedRowItem = (BaseRowItem<TModelType>)item;

						if (item.ParentItem != null)
						{
							if (item.ParentItem is BaseGroupItem<TModelType>)
							{
								BaseGroupItem<TModelType> oldParent = (BaseGroupItem<TModelType>)item.ParentItem;
								oldParent.RemoveChildItem(linkedRowItem);
							}
							else if (item.ParentItem is BaseRowItem<TModelType>)
							{
								BaseRowItem<TModelType> oldParent = (BaseRowItem<TModelType>)item.ParentItem;
								oldParent.LinkedItems.Remove(linkedRowItem);
							}
						}
					}

					newItem.AddLinkedItem(linkedRowItem);
				}
			}
		}

		/// <summary>
		/// Adds a single linked row beneath its parent's row. It needs a linkage provider and a
		/// parent that already has a row in _itemKeyMap. It returns null when the provider reports
		/// no parent. Only the key map and the parent's linked items are changed.
		/// </summary>
		protected BaseRowItem<TModelType> AddLinkedChild(TModelType linkedItem)
		{
			BaseRowItem<TModelType> childRow = null;

			object parent = _itemLinkageProvider.GetParentItem(linkedItem);
			if (parent != null)
			{
				BaseRowItem<TModelType> parentRow = (BaseRowItem<TModelType>)FindRowItemForModelItem(parent);

				IModelItem<TModelType> linkedModelItem = CreateModelItem(linkedItem);
				childRow = ConstructLeafItem(linkedModelItem);

				_itemKeyMap.Add(childRow.ItemKey, childRow);

				parentRow.AddLinkedItem(childRow);
			}

			return childRow;
		}

		/// <summary>
		/// Replaces both linkage structures with new dictionaries and refills them from the full
		/// model enumeration.
		/// </summary>
		private void RefreshLinkageCache()
		{
			_linkedToObjects = new Dictionary<object, bool>();
			_linkageCache = new Dictionary<object, List<object>>();
			AddItemsToLinkageCache(GetModelEnumerator());
		}

		/// <summary>
		/// Two passes over the same sequence, so the enumerable must yield the same items twice.
		/// Pass one accepts a row's linked list only if neither the row nor any of its items is
		/// already a linked child, and no item is already a parent. This keeps nesting to one
		/// level. Example: A links [B], then B links [C]; B is already marked, so B's list is
		/// rejected. Pass two adds each row under the parent the provider reports, unless that
		/// parent is itself a linked child, and marks the row.
		/// </summary>
		protected void AddItemsToLinkageCache(IEnumerable<IModelItem<TModelType>> enumerator)
		{
			if (_itemLinkageProvider != null)
			{
				foreach (IModelItem<TModelType> row in enumerator)
				{
					List<object> linkedItems =
						_itemLinkageProvider.GetLinkedItems(row.WrappedObject);

					if (linkedItems != null && linkedItems.Count > 0)
					{
						bool addToCache = true;
						if (_linkedToObjects.ContainsKey(row.WrappedObject))
						{
							addToCache = false;
						}

						foreach (object item in linkedItems)
						{
							if (_linkedToObjects.ContainsKey(item))
							{
								addToCache = false;
							}
							else if (_linkageCache.ContainsKey(item))
							{
								addToCache = false;
							}
						}

						if (addToCache)
						{
							foreach (object item in linkedItems)
							{
								_linkedToObjects.Add(item, true);
							}

							_linkageCache.Add(row.WrappedObject, linkedItems);
						}
					}
				}

				foreach (IModelItem<TModelType> row in enumerator)
				{
					object parent = _itemLinkageProvider.GetParentItem(row.WrappedObject);
					if (parent != null && !_linkedToObjects.ContainsKey(parent))
					{
						if (!_linkageCache.ContainsKey(parent))
						{
							_linkageCache.Add(parent, new List<object> {row.WrappedObject});
						}
						else if (!_linkageCache[parent].Contains(row.WrappedObject))
						{
							_linkageCache[parent].Add(row.WrappedObject);
						}

						if (!_linkedToObjects.ContainsKey(row.WrappedObject))
						{
							_linkedToObjects.Add(row.WrappedObject, true);
						}
					}
				}
			}
		}

		protected bool IsLinkedChild(TModelType modelItem)
		{
			return _linkedToObjects.ContainsKey(modelItem);
		}

		/// <summary>
		/// Removes each object as a linked child, stopping at the first parent list that held it,
		/// and also drops the list it owned as a parent.
		/// </summary>
		protected void RemoveFromLinkageCache(IList<TModelType> items)
		{
			foreach (TModelType oldItem in items)
			{
				if (_linkedToObjects.Remove(oldItem))
				{
					foreach (List<object> itemList in _linkageCache.Values)
					{
						if (itemList.Remove(oldItem))
						{
							break;
						}
					}
				}

				_linkageCache.Remove(oldItem);
			}
		}

		public void RemoveFromItemKeyMap(object itemKey)
		{
			_itemKeyMap.Remove(itemKey);
		}

		/// <summary>
		/// Remove dead references in the user group dict
		/// </summary>
		protected void UpdateUserGroupDictionary()
		{
			List<WeakReferenceWithEquality> deadKeys = new List<WeakReferenceWithEquality>(_modelItemUserGroup.Keys);
			foreach (WeakReferenceWithEquality key in deadKeys)
			{
				if (!key.IsAlive)
				{
					_modelItemUserGroup.Remove(key);
				}
			}
		}

		/// <summary>
		/// Saved string states are first turned into object-key entries, so the loop below applies
		/// both kinds. The loop iterates a copy of the keys so the dictionary can change while
		/// states are applied. Keys with no matching item are kept for later.
		/// </summary>
		protected void ReApplyCollapsedStates()
		{
			//NOTE: we need to suppress events to keep the collapse state from being regiestered as "changed" when we change it from the constructor below
			bool oldSuppress = _suppressRaisedEvents;

			_suppressRaisedEvents = true;
			try
			{
				// if we have any saved states by key string, look these up first
				ApplySavedCollapsedStates();

				if (_itemCollapseStatesByKey.Count > 0)
				{
					IEnumerable<object> collapsedKeys =
						new List<object>(_itemCollapseStatesByKey.Keys);
					foreach (object key in collapsedKeys)
					{
						IGridItem matchingItem = FindItemForKey(key);
						if (matchingItem != null)
						{
							matchingItem.Collapsed = _itemCollapseStatesByKey[key];
						}
					}
				}
			}
			finally
			{
				_suppressRaisedEvents = oldSuppress;
			}
		}

		/// <summary>
		/// Builds a string-to-key index of the current items; on a string collision the first key
		/// wins. It then moves each matching saved state into _itemCollapseStatesByKey. Unmatched
		/// saved keys stay for groups created later. If an exception interrupts the work, keys
		/// matched before it are still removed.
		/// </summary>
		private void ApplySavedCollapsedStates()
		{
			if (_itemKeyMap != null && _itemKeyMap.Count > 0 && _savedCollapsedStateKeys != null && _savedCollapsedStateKeys.Count > 0)
			{
				List<string> processedKeys = new List<string>();

				try
				{
					Dictionary<string, object> keysByString = new Dictionary<string, object>();
					foreach (object key in _itemKeyMap.Keys)
					{
						string keyString = GetKeyString(key);
						if (!keysByString.ContainsKey(keyString))
						{
							keysByString.Add(keyString, key);
						}
					}

					foreach (string key in _savedCollapsedStateKeys.Keys)
					{
						object itemKey;
						if (keysByString.TryGetValue(key, out itemKey))
						{
							_itemCollapseStatesByKey[itemKey] = _savedCollapsedStateKeys[key];
							processedKeys.Add(key);
						}
					}
				}
				catch (Exception)
				{
					// Invalid cast exception - the faster thing to do is just blow out all the saved states
				}

				foreach (string key in processedKeys)
				{
					_savedCollapsedStateKeys.Remove(key);
				}
			}
		}

		/// <summary>
		/// Updates visibility from the root downward, then visits every row to recompute its
		/// highlight.
		/// </summary>
		protected void RefreshVisibilityAndHighlight()
		{
			if (_suppressDisplayListConstruction)
			{
				return;
			}

			_rootItem.UpdateVisibility(true);

			// update highlighting on rows only - groups will be updated when rendered
			RowItemHighlightVisitor visitor = new RowItemHighlightVisitor();
			ViewModelHelper.VisitViewModel(this, visitor);
		}

		/// <summary>
		/// Single-row version. It does nothing when any ancestor is collapsed, because the row is
		/// then hidden whatever its own state.
		/// </summary>
		private void RefreshVisibilityAndHighlight(BaseRowItem<TModelType> rowItem)
		{
			if (_suppressDisplayListConstruction)
			{
				return;
			}

			IGridItem parent = rowItem.ParentItem;
			while (parent != null)
			{
				// if item has a parent that is collapsed, don't need to update this item's status
				if (parent.Collapsed)
				{
					return;
				}

				parent = parent.ParentItem;
			}

			rowItem.UpdateVisibility(true);
			rowItem.UpdateHighlighting();
		}

		/// <summary>
		/// to be called when sort descriptions change
		/// </summary>
		protected void RefreshSort()
		{
			RefreshSort(new List<GroupInstanceValue>(), _rootItem);
		}

		/// <summary>
		/// Works on a clone, so _sortDescriptions itself is never edited here. With no
		/// descriptions, the whole tree is ordered by the stored manual key order, or by the
		/// comparer of an empty description set. That result is then stored as the new manual order
		/// without clearing sort descriptions, so later rebuilds keep it.
		/// </summary>
		private void RefreshSort(List<GroupInstanceValue> groupInstanceValues, BaseGroupItem<TModelType> groupItem)
		{
			if (_suppressDisplayListConstruction)
			{
				return;
			}

			GridSortDescriptions sortDescriptions = _sortDescriptions != null ? (GridSortDescriptions)_sortDescriptions.Clone() : null;
			if (sortDescriptions != null && sortDescriptions.Count > 0)
			{
				// remove all sort descriptions that match the grouping levels
				foreach (GroupInstanceValue instanceValue in groupInstanceValues)
				{
					foreach (GridSortDescription sortDescription in sortDescriptions)
					{
						if (sortDescription.PropertyName == instanceValue.GroupDescription.PropertyName)
						{
							sortDescriptions.Remove(sortDescription);
						}
					}
				}

				if (sortDescriptions.Count > 0)
				{
					groupItem.SortTree(sortDescriptions.GetComparer(this));
				}
			}
			else
			{
				if (_manualSortOrder != null && _manualSortOrder.Count > 0)
				{
					_rootItem.SortTree(new RowKeyListOrderItemComparer(_manualSortOrder));
					RetainCurrentOrderAsManualOrder(false);
				}
				else
				{
					_rootItem.SortTree((new GridSortDescriptions()).GetComparer(this));
					RetainCurrentOrderAsManualOrder(false);
				}
			}
		}

		/// <summary>
		/// note this should be called whenever the tree is re-ordered
		/// </summary>
		protected void RefreshDisplayList()
		{
			if (_suppressDisplayListConstruction)
			{
				return;
			}

			_currentFlattenedView = new List<IGridItem>();
			_rootItem.PopulateDisplayListWithChildren(_currentFlattenedView);

			// update DisplayListIndex properties for all items in the display list, and also the alt row index
			// on row items
			int alternationIndex = 1;
			for (int i = 0; i < _currentFlattenedView.Count; ++i)
			{
				BaseItem item = (BaseItem)_currentFlattenedView[i];
				item.DisplayListIndex = i;

				IGridGroupItem groupItem = item as IGridGroupItem;
				if (groupItem != null)
				{
					alternationIndex = 1;
				}

				BaseRowItem<TModelType> rowItem = item as BaseRowItem<TModelType>;
				if (rowItem != null)
				{
					if (rowItem.ParentItem is IGridRowItem)
					{
						// linked child rows are an exception to ensure alternation in parent and child
						rowItem.AlternationIndex = alternationIndex;
					}
					else
					{
						alternationIndex = NextAlternationIndex(alternationIndex);
						rowItem.AlternationIndex = alternationIndex;
					}
				}
			}

			_displayListAndTreeSynchronized = true;
		}

		/// <summary>
		/// Toggles between 0 and 1; any input other than 0 returns 0.
		/// </summary>
		private int NextAlternationIndex(int currentAlternationIndex)
		{
			//HACK: only handling 0 and 1 for alternating index right now
			return currentAlternationIndex == 0 ? 1 : 0;
		}

		/// <summary>
		/// Live child list of the root; it is replaced along with the root on each rebuild.
		/// </summary>
		public List<IGridItem> TopLevelItems
		{
			get { return _rootItem.ChildItems; }
		}

		/// <summary>
		/// Returns the current list instance. Because it is replaced on each refresh, a reference
		/// kept by a caller becomes a snapshot.
		/// </summary>
		public List<IGridItem> DisplayList
		{
			get { return _currentFlattenedView; }
		}

		/// <summary>
		/// Returns a clone, so grouping can change only through ApplyGroups.
		/// </summary>
		public GridGroupDescriptions GroupDescriptions
		{
			get
			{
				if (_groupDescriptions == null)
				{
					return null;
				}
				return (GridGroupDescriptions)_groupDescriptions.Clone();
			}
		}

		public bool SaveCollapsedStates { get; set; }

		/// <summary>
		/// Converts each object key to a string via GetKeyString; on a string collision the first
		/// entry wins. The result can be fed back to ApplyCollapsedStateKeys. Saved keys that have
		/// not yet matched an item are not included.
		/// </summary>
		public Dictionary<string, bool> CollapsedStateKeys
		{
			get
			{
				if (_itemCollapseStatesByKey == null)
				{
					return null;
				}

				Dictionary<string, bool> keys = new Dictionary<string, bool>();
				foreach (KeyValuePair<object, bool> pair in _itemCollapseStatesByKey)
				{
					string keyString = GetKeyString(pair.Key);
					if (!keys.ContainsKey(keyString))
					{
						keys.Add(keyString, pair.Value);
					}
				}
				return keys;
			}
		}

		public void FireGroupStateChanged()
		{
			OnViewModelChanged(new ViewModelChangedEventArgs(ViewModelChangeType.GroupStateChanged));
		}

		/// <summary>
		/// Group paths become "Property: value" pairs joined by "; ". For example, levels Region
		/// with a null value and Desk with value v give "Region: null; Desk: " followed by
		/// ValueToString(v). Any other key uses ToString.
		/// </summary>
		private string GetKeyString(object key)
		{
			string keyString;

			if (key is GroupInstanceValuePath)
			{
				GroupInstanceValuePath path = key as GroupInstanceValuePath;
				keyString = string.Join("; ", path.Select(p => string.Format("{0}: {1}", p.GroupDescription.PropertyName, p.IsGroupValueNull() ? "null" : ValueToString(p.Value))));
			}
			else if (key is string)
			{
				keyString = key as string;
			}
			else if (key is Int32)
			{
				keyString = key.ToString();
			}
			else
			{
				keyString = key.ToString();
			}

			return keyString;
		}

		/// <summary>
		/// Requires a non-null value, which is why the caller checks IsGroupValueNull first. A new
		/// XmlSerializer is built for each call; the well-known InvalidOperationException thrown
		/// for unsupported types adds the type to the skip set.
		/// </summary>
		private string ValueToString(object value)
		{
			string valueString;

			Type valueType = value.GetType();
			if (valueType == typeof(InstrumentColumnInfo))
			{
				// Instrument column values use the symbol and the type of their instrument data,
				// joined by a colon.
				InstrumentData instrumentData = ((InstrumentColumnInfo)value).InstrumentData;
				valueString = String.Format("{0}:{1}", instrumentData.Symbol, instrumentData.Type);
			}
			else if (_doNotSerializeTypes.Contains(valueType))
			{
				valueString = value.ToString();
			}
			else
			{
				try
				{
					XmlSerializer serializer = new XmlSerializer(valueType);
					using (System.IO.StringWriter writer = new System.IO.StringWriter())
					{
						serializer.Serialize(writer, value);
						valueString = writer.ToString();
					}
				}
				catch (System.Runtime.Serialization.SerializationException)
				{
					// don't serialize this value anymore since it's a known failure, make its ToString() result the key
					_doNotSerializeTypes.Add(valueType);
					valueString = value.ToString();
				}
				catch (InvalidOperationException)
				{
					// don't serialize this value anymore since it's a known failure, make its ToString() result the key
					_doNotSerializeTypes.Add(valueType);
					valueString = value.ToString();
				}
			}

			return valueString;
		}

		public GridSortDescriptions SortDescriptions
		{
			get
			{
				if (_sortDescriptions == null)
				{
					return null;
				}
				return (GridSortDescriptions)_sortDescriptions.Clone();
			}
		}

		public IGridRowMatcher FilterMatcher
		{
			get { return _filterMatcher; }
		}

		public IGridRowMatcher HighlightMatcher
		{
			get { return _highlightMatcher; }
		}

		#region Item selection

		/// <summary>
		/// Keeps only locations whose item key resolves to a row, and adds each row only once.
		/// Example: locations k1/colA, k1/colB and k9, with k9 unknown, keep both k1 locations and
		/// give one row. The rows are then sorted by display index, and SelectionChanged is raised
		/// on every assignment.
		/// </summary>
		public List<GridLocationKey> SelectedLocations
		{
			get { return _selectedLocations; }
			set
			{
				List<GridLocationKey> validLocations = new List<GridLocationKey>();

				_selectedRowItems = new List<IGridRowItem>();
				_selectedItemKeys = new Dictionary<object, bool>();
				foreach (GridLocationKey location in value)
				{
					IGridRowItem rowItem = FindItemForKey(location.ItemKey) as IGridRowItem;
					if (rowItem != null)
					{
						if (!_selectedItemKeys.ContainsKey(rowItem.ItemKey))
						{
							_selectedRowItems.Add(rowItem);
							_selectedItemKeys.Add(rowItem.ItemKey, true);
						}

						validLocations.Add(location);
					}
				}

				_selectedLocations = validLocations;
				_selectedRowItems.Sort(new RowDisplayIndexComparer());

				OnSelectionChanged();
			}
		}

		public List<IGridRowItem> SelectedRowItems
		{
			get { return _selectedRowItems; }
		}

		public bool IsItemKeySelected(object itemKey)
		{
			return _selectedItemKeys.ContainsKey(itemKey);
		}

		/// <summary>
		/// A selected row that is collapsed also contributes the objects of its linked rows.
		/// </summary>
		public List<object> SelectedModelObjects
		{
			get
			{
				List<object> modelObjects = new List<object>();
				foreach (IGridRowItem selectedRowItem in SelectedRowItems)
				{
					modelObjects.Add(selectedRowItem.WrappedObject);
					if (selectedRowItem.LinkedItems != null && selectedRowItem.Collapsed)
					{
						foreach (IGridRowItem linkedItem in selectedRowItem.LinkedItems)
						{
							modelObjects.Add(linkedItem.WrappedObject);
						}
					}
				}
				return modelObjects;
			}
		}

		/// <summary>
		/// Only the selected rows' own objects, without linked rows.
		/// </summary>
		public List<object> SelectedModelObjectsHighlightedOnly
		{
			get
			{
				List<object> modelObjects = new List<object>();
				foreach (IGridRowItem selectedRowItem in SelectedRowItems)
				{
					modelObjects.Add(selectedRowItem.WrappedObject);
				}
				return modelObjects;
			}
		}

		#endregion Item selection

		#region Grouping, sorting, filtering, highlighting

		/// <summary>
		/// Raises the preview event before the state changes. Grouping changes the tree's shape, so
		/// a full rebuild follows; passing the same non-null descriptions again still rebuilds.
		/// </summary>
		public void ApplyGroups(GridGroupDescriptions groupDescriptions)
		{
			// ignore the call if both are null
			if (_groupDescriptions == null && groupDescriptions == null)
			{
				return;
			}

			OnPreviewViewModelChanged(new ViewModelChangedEventArgs(groupDescriptions));

			_groupDescriptions = groupDescriptions;
			ConstructView();

			OnViewModelChanged(new ViewModelChangedEventArgs(groupDescriptions));
		}

		/// <summary>
		/// Copies the dictionary, so a null argument throws ArgumentNullException. States are
		/// applied now only if the tree already has items; otherwise they wait for GroupAdded or
		/// the next rebuild. GroupStateChanged is raised even if no key matched.
		/// </summary>
		public void ApplyCollapsedStateKeys(Dictionary<string, bool> collapsedStateKeys)
		{
			_savedCollapsedStateKeys = new Dictionary<string, bool>(collapsedStateKeys);
			if (_itemKeyMap.Any())
			{
				ReApplyCollapsedStates();
			}

			OnViewModelChanged(new ViewModelChangedEventArgs(ViewModelChangeType.GroupStateChanged));
		}

		/// <summary>
		/// Sorting does not change the tree's shape, so only the sort and the flat list are
		/// refreshed.
		/// </summary>
		public void ApplySorts(GridSortDescriptions sortDescriptions)
		{
			// ignore the call if both are null
			if (_sortDescriptions == null && sortDescriptions == null)
			{
				return;
			}

			OnPreviewViewModelChanged(new ViewModelChangedEventArgs(sortDescriptions));

			_sortDescriptions = sortDescriptions;
			RefreshSort();
			RefreshDisplayList();

			OnViewModelChanged(new ViewModelChangedEventArgs(sortDescriptions));
		}

		/// <summary>
		/// ViewModelChanged is raised only if rows or highlights changed; FilterOrHighlightChanged
		/// is raised on every call.
		/// </summary>
		public void ApplyFilter(IGridRowMatcher rowMatcher)
		{
			_filterMatcher = rowMatcher;
			ViewModelChangedEventArgs changeArgs = RefilterHighlightAndCheckChanges();
			if (changeArgs != null)
			{
				OnViewModelChanged(changeArgs);
			}
			OnFilterOrHighlightChanged(new FilterOrHighlightChangedEventArgs());
		}

		public void ApplyHighlight(IGridRowMatcher rowMatcher)
		{
			_highlightMatcher = rowMatcher;
			ViewModelChangedEventArgs changeArgs = RefilterHighlightAndCheckChanges();
			if (changeArgs != null)
			{
				OnViewModelChanged(changeArgs);
			}
			OnFilterOrHighlightChanged(new FilterOrHighlightChangedEventArgs());
		}

		/// <summary>
		/// Returns whether a change event was raised.
		/// </summary>
		public bool RegroupAndResort()
		{
			ViewModelChangedEventArgs changeArgs = RegroupAndResortAndCheckChanges();
			if (changeArgs == null)
			{
				return false;
			}
			OnViewModelChanged(changeArgs);
			return true;
		}

		/// <summary>
		/// Rebuilds the view and reports Refresh only when the new list differs in length or in any
		/// position under Equals.
		/// </summary>
		private ViewModelChangedEventArgs RegroupAndResortAndCheckChanges()
		{
			List<IGridItem> oldView = _currentFlattenedView;

			ConstructView();

			List<IGridItem> newView = _currentFlattenedView;
			bool rowOrderChanged = false;
			if (newView.Count != oldView.Count)
			{
				rowOrderChanged = true;
			}
			else
			{
				for (int i = 0; i < oldView.Count; ++i)
				{
					if (!oldView[i].Equals(newView[i]))
					{
						rowOrderChanged = true;
						break;
					}
				}
			}

			if (!rowOrderChanged)
			{
				return null;
			}

			return new ViewModelChangedEventArgs(ViewModelChangeType.Refresh);
		}

		public bool Resort()
		{
			ViewModelChangedEventArgs changeArgs = ResortAndCheckChanges();
			if (changeArgs == null)
			{
				return false;
			}
			OnViewModelChanged(changeArgs);
			return true;
		}

		/// <summary>
		/// Uses the DisplayListIndex values that the refresh wrote onto the old items. Each visible
		/// item whose index moved is collected. Example: old order R1,R2,R3 becomes R3,R1,R2; R1
		/// (now 1), R2 (now 2) and R3 (now 0) all moved.
		/// </summary>
		private ViewModelChangedEventArgs ResortAndCheckChanges()
		{
			List<IGridItem> oldView = _currentFlattenedView;

			RefreshSort();
			RefreshDisplayList();

			List<IGridRowItem> newRows = new List<IGridRowItem>();
			for (int i = 0; i < oldView.Count; ++i)
			{
				int newIndex = ((BaseItem)oldView[i]).DisplayListIndex;
				if (newIndex != i && oldView[i].Visible)
				{
					newRows.Add((IGridRowItem)oldView[i]);
				}
			}

			if (newRows.Count <= 0)
			{
				return null;
			}

			return new ViewModelChangedEventArgs(ViewModelChangeType.RowOrderChanged, newRows);
		}

		/// <summary>
		/// Snapshots each position's highlight flag (false for groups), refreshes all rows or just
		/// the given row, and rebuilds the list. It reports FilterOrHighlight if the length
		/// changed, any position now holds a different instance, or any row's highlight flipped.
		/// </summary>
		private ViewModelChangedEventArgs RefilterHighlightAndCheckChanges(BaseRowItem<TModelType> rowItem = null)
		{
			List<IGridItem> oldView = _currentFlattenedView;

			bool[] oldHighlights = new bool[_currentFlattenedView.Count];
			for (int i = 0; i < _currentFlattenedView.Count; ++i)
			{
				IGridRowItem row = _currentFlattenedView[i] as IGridRowItem;
				oldHighlights[i] = false;
				if (row != null)
				{
					oldHighlights[i] = row.IsHighlighted;
				}
			}

			if (rowItem == null)
			{
				RefreshVisibilityAndHighlight();
			}
			else
			{
				RefreshVisibilityAndHighlight(rowItem);
			}

			RefreshDisplayList();

			bool rowOrderOrHighlightsChanged = false;
			if (_currentFlattenedView.Count != oldView.Count)
			{
				rowOrderOrHighlightsChanged = true;
			}
			else
			{
				for (int i = 0; i < _currentFlattenedView.Count; ++i)
				{
					object oldItem = oldView[i];
					if (oldItem != _currentFlattenedView[i])
					{
						rowOrderOrHighlightsChanged = true;
						break;
					}

					IGridRowItem oldRowItem = _currentFlattenedView[i] as IGridRowItem;
					if (oldRowItem == null && oldHighlights[i])
					{
						rowOrderOrHighlightsChanged = true;
						break;
					}

					if (oldRowItem != null)
					{
						if (oldHighlights[i] != oldRowItem.IsHighlighted)
						{
							rowOrderOrHighlightsChanged = true;
							break;
						}
					}
				}
			}

			if (!rowOrderOrHighlightsChanged)
			{
				return null;
			}

			return new ViewModelChangedEventArgs(ViewModelChangeType.FilterOrHighlight);
		}

		#endregion Grouping, sorting, filtering, highlighting

		#region Manual sort order support

		/// <summary>
		/// Records every row key in current tree order and tells the tree to keep that order as its
		/// default. Clearing sort descriptions keeps RefreshSort from reordering the manual order
		/// later.
		/// </summary>
		public void RetainCurrentOrderAsManualOrder(bool clearSortDescriptions)
		{
			_manualSortOrder = new List<object>();
			foreach (IGridRowItem item in ViewModelHelper.GetAllRowItems(_rootItem))
			{
				_manualSortOrder.Add(item.ItemKey);
			}

			_rootItem.RetainCurrentOrderAsDefault();

			if (clearSortDescriptions)
			{
				_sortDescriptions = null;
			}
		}

		/// <summary>
		/// Without a stored manual order, the rows are returned in tree order.
		/// </summary>
		public List<IGridRowItem> GetAllItemsInManualSortOrder()
		{
			List<IGridRowItem> allRowItems = ViewModelHelper.GetAllRowItems(_rootItem);
			if (_manualSortOrder != null && _manualSortOrder.Count > 0)
			{
				RowKeyListOrderItemComparer comparer = new RowKeyListOrderItemComparer(_manualSortOrder);
				allRowItems.Sort(comparer);
			}

			return allRowItems;
		}

		#endregion Manual sort order support

		#region User groups

		/// <summary>
		/// The lookup builds a new wrapper, so matching depends on WeakReferenceWithEquality's
		/// equality and not on the wrapper instance. It returns null when no group is recorded.
		/// </summary>
		public string GetUserGroupFromRowKey(object key)
		{
			WeakReferenceWithEquality userGroupKey = new WeakReferenceWithEquality(key);

			string userGroup;
			_modelItemUserGroup.TryGetValue(userGroupKey, out userGroup);
			return userGroup;
		}

		/// <summary>
		/// Items are converted to keys via GetKeyForModelItem, so each must be a TModelType. A null
		/// group name removes the items from their group. The view is rebuilt afterwards.
		/// </summary>
		public void AddItemsToUserGroup(IEnumerable modelItems, string groupName)
		{
			ProcessAddItemsToUserGroup(modelItems, groupName, o => GetKeyForModelItem((TModelType)o));

			ConstructView();
			OnViewModelChanged(new ViewModelChangedEventArgs(ViewModelChangeType.Refresh));
		}

		/// <summary>
		/// The items passed are already keys. With notifyChanges false the view is still rebuilt,
		/// but no event is raised.
		/// </summary>
		public void AddItemIdsToUserGroup(IEnumerable modelItemIds, string groupName, bool notifyChanges = true)
		{
			ProcessAddItemsToUserGroup(modelItemIds, groupName, o => o);

			ConstructView();
			if (notifyChanges)
			{
				OnViewModelChanged(new ViewModelChangedEventArgs(ViewModelChangeType.Refresh));
			}
		}

		#endregion User groups

		#region Editing

		/// <summary>
		/// This method will move a given row after another row.  Note that this movement
		/// only affects the grid row ordering, it has nothing to do with the underlying
		/// data model.
		///
		/// If the rowToMove and rowToMoveAfter are not in the group, this method does nothing.
		/// </summary>
		/// <param name="fromIndex"></param>
		/// <param name="toIndex"></param>
		public int MoveItemToAfter(int fromIndex, int toIndex)
		{
			IGridRowItem rowItem = (toIndex > -1 && toIndex < DisplayList.Count) ? DisplayList[toIndex] as IGridRowItem : null;
			if (rowItem != null && rowItem.IsLinkedChildItem)
				toIndex = rowItem.ParentItem.DisplayListIndex;
			return MoveItem(fromIndex, toIndex, moveToAfter: true);
		}

		/// <summary>
		/// This method will move a given row before another row.  Note that this movement
		/// only affects the grid row ordering, it has nothing to do with the underlying
		/// data model.
		///
		/// If the rowToMove and rowToMoveBefore are not in the group, this method does nothing.
		/// </summary>
		public int MoveItemToBefore(int fromIndex, int toIndex)
		{
			return MoveItem(fromIndex, toIndex, moveToAfter: false);
		}

		/// <summary>
		/// Moves a row only when both indices fall inside DisplayList and both items sit directly
		/// in the same group; linked rows have a row as parent and are never moved. Returns the
		/// item's index after the move. Example: Group, A, B, C at 0..3; moving A after C gives
		/// Group, B, C, A and returns 3. It returns fromIndex when either index is out of range.
		/// </summary>
		private int MoveItem(int fromIndex, int toIndex, bool moveToAfter)
		{
			BaseItem rowToMove = null;
			if (fromIndex > -1 && fromIndex < DisplayList.Count)
			{
				rowToMove = DisplayList[fromIndex] as BaseItem;
			}

			BaseItem targetRow = null;
			if (toIndex > -1 && toIndex < DisplayList.Count)
			{
				targetRow = DisplayList[toIndex] as BaseItem;
			}

			if (rowToMove != null && targetRow != null)
			{
				BaseGroupItem<TModelType> targetGroup = targetRow.ParentItem as BaseGroupItem<TModelType>;
				BaseGroupItem<TModelType> sourceGroup = rowToMove.ParentItem as BaseGroupItem<TModelType>;

				// rows can only be moved within the same group
				if (sourceGroup != null && targetGroup != null && sourceGroup == targetGroup)
				{
					if (moveToAfter)
					{
						sourceGroup.MoveRowToAfter(rowToMove, targetRow);
					}
					else
					{
						sourceGroup.MoveRowToBefore(rowToMove, targetRow);
					}

					RefreshDisplayList();
					// Captures the moved order and drops sort descriptions, so the next sort does
					// not undo the move.
					RetainCurrentOrderAsManualOrder(true);
					OnViewModelChanged(new ViewModelChangedEventArgs(ViewModelChangeType.Refresh));
				}

				return rowToMove.DisplayListIndex;
			}

			return fromIndex;
		}

		#endregion Editing

		#region Helpers

		/// <summary>
		/// Returns null for a null key, because Dictionary lookups throw ArgumentNullException on
		/// null.
		/// </summary>
		public IGridItem FindItemForKey(object key)
		{
			if (key == null)
			{
				return null;
			}

			IGridItem item;
			_itemKeyMap.TryGetValue(key, out item);
			return item;
		}

		/// <summary>
		/// The argument must be a TModelType, or the cast throws. Returns null when the key belongs
		/// to a group or to nothing.
		/// </summary>
		public IGridRowItem FindRowItemForModelItem(object modelItem)
		{
			object key = GetKeyForModelItem((TModelType)modelItem);
			return FindItemForKey(key) as IGridRowItem;
		}

		/// <summary>
		/// Clears every user group assignment and rebuilds the view.
		/// </summary>
		public void ClearAllUserGroups()
		{
			_modelItemUserGroup.Clear();

			ConstructView();
			OnViewModelChanged(new ViewModelChangedEventArgs(ViewModelChangeType.Refresh));
		}

		/// <summary>
		/// Distinct non-null user group names, in the order they are first met while walking the
		/// rows.
		/// </summary>
		public List<string> GetAllUserGroupNames()
		{
			List<string> userGroupNames = new List<string>();
			foreach (IGridRowItem rowItem in ViewModelHelper.GetAllRowItems(this))
			{
				string userGroup = rowItem.UserGroup;

				if (userGroup == null)
				{
					continue;
				}

				if (!userGroupNames.Contains(userGroup))
				{
					userGroupNames.Add(userGroup);
				}
			}
			return userGroupNames;
		}

		/// <summary>
		/// Matches names with string.Equals, which is ordinal and case-sensitive.
		/// </summary>
		public List<object> GetAllItemsInGroup(string groupName)
		{
			List<object> groupMembers = new List<object>();
			foreach (IGridRowItem rowItem in ViewModelHelper.GetAllRowItems(this))
			{
				string userGroup = rowItem.UserGroup;

				if (userGroup == null)
				{
					continue;
				}

				if (userGroup.Equals(groupName))
				{
					groupMembers.Add(rowItem.WrappedObject);
				}
			}
			return groupMembers;
		}

		/// <summary>
		/// A null or empty name is ignored. A null or empty config unregisters the property instead
		/// of storing it.
		/// </summary>
		public void RegisterPropertyConfig(string propertyName, PropertyConfig config)
		{
			if (!string.IsNullOrEmpty(propertyName))
			{
				if ((config == null) || config.IsEmpty)
				{
					_propertyConfigs.Remove(propertyName);
					return;
				}

				_propertyConfigs[propertyName] = config;
			}
		}

		/// <summary>
		/// Returns null for an unregistered name; a null name throws, as Dictionary lookups do.
		/// </summary>
		public PropertyConfig GetPropertyConfig(string propertyName)
		{
			PropertyConfig result;
			_propertyConfigs.TryGetValue(propertyName, out result);

			return result;
		}

		#endregion Helpers

		/// <summary>
		/// Generates a new row and group display list for all the selected rows and their ancestors.
		///
		/// Example:  GroupA contains RowItems B, C, D, and GroupE; GroupE contains RowItem F; and RowItem D is selected.
		///
		/// Result:  The returned display list will be
		/// 1. GroupA
		/// 2. D
		/// </summary>
		/// <returns>A display list that only contains rows and groups that are selected, and includes the group
		/// level above the top-most selected group.</returns>
		public IEnumerable<IGridItem> GetDisplayListForSelectedRowItems(Predicate<IGridItem> itemSelectorPredicate)
		{
			List<IGridItem> newDisplayList = new List<IGridItem>();
			// For each selected row that passes the predicate, the nearest ancestor group that passes
			// the predicate is added if not yet listed, then the row itself. Groups follow the order
			// of the selection.
			foreach (IGridRowItem row in _selectedRowItems)
			{
				if (itemSelectorPredicate(row))
				{
					// Include the top-most group in the display list
					IGridItem parentItem = row.ParentItem;
					// The walk passes over parent rows of linked children and over groups that
					// fail the predicate. For example, linked row D under row P in group G adds G
					// and then D.
					while (parentItem != null)
					{
						if ((parentItem is IGridGroupItem) && itemSelectorPredicate(parentItem))
						{
							if (!newDisplayList.Contains(parentItem))
							{
								newDisplayList.Add(parentItem);
							}
							break;
						}
						parentItem = parentItem.ParentItem;
					}

					newDisplayList.Add(row);
				}
			}

			return newDisplayList;
		}

		/// <summary>
		/// A null property name means any property may have changed. Hidden rows are handled only
		/// if the change could regroup or refilter them. Several resulting events are merged into
		/// one Refresh; with no events, a visible row gets ItemUpdated.
		/// </summary>
		internal void RowItemPropertyChanged(BaseRowItem<TModelType> rowItem, string propertyName)
		{
		    List<ViewModelChangedEventArgs> defaultChangeEvents = null;

			// True only when grouping is active and the changed property is one of the grouping
			// properties, or when no property name is given.
			bool groupingByChangedProperty = (_groupDescriptions != null && _groupDescriptions.Count > 0 && (propertyName == null || _groupDescriptions.IsGroupingByPropertyName(propertyName)));
			bool filertingByChangedProperty = _filterMatcher != null && (propertyName == null || _filterMatcher.IsMatchingBasedOnProperty(propertyName));

			if (rowItem.Visible || groupingByChangedProperty || filertingByChangedProperty)
			{
				if (_autoResortRegroupRefilter)
				{
					bool sortingByChangedProperty = (_sortDescriptions != null && _sortDescriptions.Count > 0 && (propertyName == null || _sortDescriptions.IsSortingByPropertyName(propertyName)));
					bool highlightingByChangedProperty = _highlightMatcher != null && (propertyName == null || _highlightMatcher.IsMatchingBasedOnProperty(propertyName));

					defaultChangeEvents = AutoResortRegroupAndRefilterOnPropertyChange(rowItem, propertyName,
						groupingByChangedProperty, sortingByChangedProperty,
						filertingByChangedProperty, highlightingByChangedProperty);
				}

				if (defaultChangeEvents == null || defaultChangeEvents.Count == 0)
				{
					if (rowItem.Visible)
					{
						OnViewModelChanged(new ViewModelChangedEventArgs(ViewModelChangeType.ItemUpdated, rowItem, propertyName));
					}
				}
				else if (defaultChangeEvents.Count == 1)
				{
					OnViewModelChanged(defaultChangeEvents[0]);
				}
				else
				{
					OnViewModelChanged(new ViewModelChangedEventArgs(ViewModelChangeType.Refresh));
				}
			}
		}

		/// <summary>
		/// Regroups first. The resort is skipped after a regroup, because
		/// RegroupRowItemAndCheckChanges already sorts the whole tree. The refilter refreshes only
		/// this row's visibility and highlight before rebuilding the list.
		/// </summary>
		private List<ViewModelChangedEventArgs> AutoResortRegroupAndRefilterOnPropertyChange(BaseRowItem<TModelType> rowItem, string propertyName,
			bool groupingByChangedProperty, bool sortingByChangedProperty, bool filertingByChangedProperty, bool highlightingByChangedProperty)
		{
			List<ViewModelChangedEventArgs> changeEvents = new List<ViewModelChangedEventArgs>();
			bool regrouped = false;

			if (groupingByChangedProperty)
			{
				BaseGroupItem<TModelType> parentGroup = rowItem.ParentItem as BaseGroupItem<TModelType>;
				if (parentGroup != null)
				{
					ViewModelChangedEventArgs regroupChangeEvent =
						RegroupRowItemAndCheckChanges(rowItem, parentGroup);
					if (regroupChangeEvent != null)
					{
						changeEvents.Add(regroupChangeEvent);
						regrouped = true;
					}
				}
			}

			if (filertingByChangedProperty)
			{
				ViewModelChangedEventArgs refilterChangeEvent = RefilterHighlightAndCheckChanges(rowItem);
				if (refilterChangeEvent != null)
				{
					changeEvents.Add(refilterChangeEvent);
				}
			}

			if (sortingByChangedProperty && !regrouped)
			{
				ViewModelChangedEventArgs resortChangeEvent = ResortAndCheckChanges();
				if (resortChangeEvent != null)
				{
					changeEvents.Add(resortChangeEvent);
				}
			}

			if (highlightingByChangedProperty)
			{
				ViewModelChangedEventArgs rehighlightChangeEvent = RehighlightRowItemAndCheckChanges(rowItem);
				if (rehighlightChangeEvent != null)
				{
					changeEvents.Add(rehighlightChangeEvent);
				}
			}

			return changeEvents;
		}

		/// <summary>
		/// Reports ItemUpdated only when the row's highlight flag flips.
		/// </summary>
		private ViewModelChangedEventArgs RehighlightRowItemAndCheckChanges(BaseRowItem<TModelType> rowItem)
		{
			bool initialHighlighting = rowItem.IsHighlighted;

			rowItem.UpdateHighlighting();

			bool updatedHighlighting = rowItem.IsHighlighted;

			if (initialHighlighting == updatedHighlighting)
			{
				return null;
			}

			return new ViewModelChangedEventArgs(ViewModelChangeType.ItemUpdated, rowItem, null);
		}

		/// <summary>
		/// Compares the row's current group path with the path its values now give; equal lengths
		/// with all values equal means nothing moves. Otherwise the row is removed, and groups left
		/// empty are removed up to the root, along with their keys. Example: a row leaves Desk=X
		/// for Desk=Y; X becomes empty and is removed; the row goes under Y.
		/// </summary>
		private ViewModelChangedEventArgs RegroupRowItemAndCheckChanges(IGridRowItem rowItem, BaseGroupItem<TModelType> parentGroup)
		{
			List<GroupInstanceValue> parentValues = GetGroupInstanceValuesForGroupItem(parentGroup);
			List<GroupInstanceValue> rowGroupValues = GetGroupInstanceValuesForRowItem(rowItem);

			if (parentValues.Count == rowGroupValues.Count)
			{
				bool rowValuesChanged = false;
				for (int i = 0; i < rowGroupValues.Count; ++i)
				{
					if (!parentValues[i].Equals(rowGroupValues[i]))
					{
						rowValuesChanged = true;
					}
				}

				if (!rowValuesChanged)
				{
					// no need to fire the change event, since regrouping the row will not result
					// in any row moving, no groups being removed, and no new groups being added
					return null;
				}
			}

			parentGroup.RemoveChildItem(rowItem);

			// if an empty group is created, it is stuck - need to remove these, and then loop up the tree and fix
			// empty parents
			BaseGroupItem<TModelType> item = parentGroup;
			while (item.ChildItems.Count == 0)
			{
				BaseGroupItem<TModelType> parentOfItem = item.ParentItem as BaseGroupItem<TModelType>;
				if (parentOfItem == null)
				{
					break;
				}

				parentOfItem.RemoveChildItem(item);
				RemoveFromItemKeyMap(item.ItemKey);
				item = parentOfItem;
			}

			List<GroupInstanceValue> groupValues = GetGroupInstanceValuesForRowItem(rowItem);
			// Calls the root directly instead of AddLeafToTree, because the row's key is still in
			// _itemKeyMap and Add would throw on it.
			_rootItem.AddLeafToTree(groupValues, (BaseItem)rowItem, false);

			RefreshSort();
			RefreshVisibilityAndHighlight();
			RefreshDisplayList();

			return new ViewModelChangedEventArgs(ViewModelChangeType.Refresh);
		}

		/// <summary>
		/// A collapsed group records true; expanding removes the entry and resorts before the list
		/// is rebuilt.
		/// </summary>
		internal void GroupStateChanged(BaseGroupItem<TModelType> groupItem)
		{
			if (groupItem.Collapsed)
			{
				_itemCollapseStatesByKey[groupItem.ItemKey] = true;
			}
			else
			{
				_itemCollapseStatesByKey.Remove(groupItem.ItemKey);
				RefreshSort();
			}

			RefreshDisplayList();

			OnViewModelChanged(new ViewModelChangedEventArgs(ViewModelChangeType.GroupStateChanged));
		}

		/// <summary>
		/// The inverse of groups: only an expanded row records an entry (false), and collapsing
		/// removes it.
		/// </summary>
		internal void RowStateChanged(BaseRowItem<TModelType> rowItem)
		{
			if (rowItem.Collapsed)
			{
				_itemCollapseStatesByKey.Remove(rowItem.ItemKey);
			}
			else
			{
				_itemCollapseStatesByKey[rowItem.ItemKey] = false;
			}

			RefreshDisplayList();

			OnViewModelChanged(new ViewModelChangedEventArgs(ViewModelChangeType.GroupStateChanged));
		}

		internal void RowSelectionChanged(BaseRowItem<TModelType> rowItem)
		{
			if (rowItem.Visible)
			{
				OnViewModelChanged(new ViewModelChangedEventArgs(ViewModelChangeType.Refresh));
			}
		}

		/// <summary>
		/// Virtual factory, so subclasses can supply derived group types.
		/// </summary>
		public virtual BaseGroupItem<TModelType> CreateGroup(IList<GroupInstanceValue> instanceValuePath, BaseGroupItem<TModelType> parentGroup, BaseViewModel<TModelType> parentViewModel, IGridItemComparer defaultGroupComparer)
		{
			return new BaseGroupItem<TModelType>(instanceValuePath, parentGroup, parentViewModel, defaultGroupComparer);
		}

		/// <summary>
		/// Builds one value per grouping level from the row's property values, each chained to the
		/// previous level and the first to the root sentinel. Example: levels Region and Desk give
		/// [Region value ← root, Desk value ← Region value].
		/// </summary>
		public List<GroupInstanceValue> GetGroupInstanceValuesForRowItem(IGridRowItem rowItem)
		{
			List<GroupInstanceValue> groupValues = new List<GroupInstanceValue>();
			if (_groupDescriptions != null)
			{
				foreach (GridGroupDescription groupDescription in _groupDescriptions)
				{
					object val = rowItem[groupDescription.PropertyName];
					GroupInstanceValue lastGroup;
					if (groupValues.Count > 0)
					{
						lastGroup = groupValues[groupValues.Count - 1];
					}
					else
					{
						lastGroup = GroupInstanceValue.RootGroupInstanceValue;
					}

					groupValues.Add(new GroupInstanceValue(groupDescription, val, lastGroup));
				}
			}

			return groupValues;
		}

		/// <summary>
		/// Walks up to, but not including, the root, then reverses the result into top-down order
		/// to match GetGroupInstanceValuesForRowItem. Every ancestor must be an IGridGroupItem.
		/// </summary>
		public List<GroupInstanceValue> GetGroupInstanceValuesForGroupItem(IGridGroupItem groupItem)
		{
			List<GroupInstanceValue> groupInstanceValues = new List<GroupInstanceValue>();
			while (groupItem.ParentItem != null)
			{
				groupInstanceValues.Add(groupItem.GroupInstanceValue);
				groupItem = (IGridGroupItem)groupItem.ParentItem;
			}
			groupInstanceValues.Reverse();
			return groupInstanceValues;
		}

		/// <summary>
		/// Like the row version, but reads values from the model object through the subclass. A
		/// null argument fails the is check and throws ArgumentException. The user-group level
		/// needs an existing row; without one its value is null.
		/// </summary>
		public List<GroupInstanceValue> GetGroupInstanceValuesForModelItem(object modelItem)
		{
			if (!(modelItem is TModelType))
			{
				throw new ArgumentException("Model item is not of the correct type for this view model: " + modelItem);
			}

			TModelType model = (TModelType)modelItem;

			List<GroupInstanceValue> groupValues = new List<GroupInstanceValue>();
			if (_groupDescriptions != null && model != null)
			{
				foreach (GridGroupDescription groupDescription in _groupDescriptions)
				{
					object val = null;
					if (groupDescription.PropertyName != UserGroupPropertyName)
					{
						val = GetValueForModelProperty(model, groupDescription.PropertyName);
					}
					else
					{
						IGridRowItem rowItem = FindRowItemForModelItem(modelItem);
						if (rowItem != null)
						{
							val = rowItem[UserGroupPropertyName];
						}
					}

					GroupInstanceValue lastGroup;
					if (groupValues.Count > 0)
					{
						lastGroup = groupValues[groupValues.Count - 1];
					}
					else
					{
						lastGroup = GroupInstanceValue.RootGroupInstanceValue;
					}

					groupValues.Add(new GroupInstanceValue(groupDescription, val, lastGroup));
				}
			}

			return groupValues;
		}

		/// <summary>
		/// Text dump of the item tree for diagnostics; linked rows are not listed.
		/// </summary>
		public string ToTreeString()
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine("ViewModel item tree:");
			AppendChildrenToString(TopLevelItems, builder, "  ");

			return builder.ToString();
		}

		#region Events

		public event EventHandler<ViewModelChangedEventArgs> ViewModelChanged;
		public event EventHandler<FilterOrHighlightChangedEventArgs> FilterOrHighlightChanged;
		public event EventHandler<ViewModelChangedEventArgs> PreviewViewModelChanged;
		public event EventHandler SelectionChanged;

		/// <summary>
		/// Not affected by SuppressRaisedEvents.
		/// </summary>
		protected void OnSelectionChanged()
		{
			SelectionChanged.SafeInvoke(this, EventArgs.Empty);
		}

		protected void OnViewModelChanged(ViewModelChangedEventArgs args)
		{
			if (_suppressRaisedEvents)
			{
				return;
			}

			ViewModelChanged.SafeInvoke(this, args);
		}

		protected void OnFilterOrHighlightChanged(FilterOrHighlightChangedEventArgs args)
		{
			if (_suppressRaisedEvents)
			{
				return;
			}

			FilterOrHighlightChanged.SafeInvoke(this, args);
		}

		protected void OnPreviewViewModelChanged(ViewModelChangedEventArgs args)
		{
			if (_suppressRaisedEvents)
			{
				return;
			}

			PreviewViewModelChanged.SafeInvoke(this, args);
		}

		#endregion Events

		#region Private methods

		/// <summary>
		/// Recurses into groups only; rows' linked items are not walked. Throws for any item that
		/// is neither a group nor a row.
		/// </summary>
		private void AppendChildrenToString(IEnumerable<IGridItem> children, StringBuilder output, string indent)
		{
			foreach (IGridItem item in children)
			{
				IGridGroupItem groupItem = item as IGridGroupItem;
				if (groupItem != null)
				{
					output.AppendLine(indent + "Group: " + groupItem + (groupItem.Collapsed ? " (collapsed)" : " (open)"));
					AppendChildrenToString(groupItem.ChildItems, output, indent + "  ");
				}
				else
				{
					IGridRowItem rowItem = item as IGridRowItem;
					if (rowItem == null)
					{
						throw new ArgumentException("Unknown item type: " + item.GetType());
					}

					output.AppendLine(indent + "Row: " + rowItem + (rowItem.Visible ? " (visible)" : " (hidden)"));
				}
			}
		}

		/// <summary>
		/// Stateless visitor; Reset returns null because there is nothing to carry between visits.
		/// </summary>
		private class RowItemHighlightVisitor : IGridItemVisitor
		{
			public void Visit(IGridItem item)
			{
				BaseRowItem<TModelType> rowItem = item as BaseRowItem<TModelType>;
				if (rowItem != null)
				{
					rowItem.UpdateHighlighting();
				}
			}

			public object Reset(object state)
			{
				return null;
			}
		}

		/// <summary>
		/// Orders rows by their current DisplayListIndex.
		/// </summary>
		private class RowDisplayIndexComparer : IComparer<IGridRowItem>
		{
			public int Compare(IGridRowItem x, IGridRowItem y)
			{
				return x.DisplayListIndex.CompareTo(y.DisplayListIndex);
			}
		}

		/// <summary>
		/// A non-null name assigns or overwrites the group for each key; a null name removes an
		/// existing assignment and ignores keys that have none.
		/// </summary>
		private void ProcessAddItemsToUserGroup(IEnumerable modelItemsOrKeys, string groupName, Func<object, object> getKeyFromItemCallback)
		{
			foreach (object modelItemOrKey in modelItemsOrKeys)
			{
				object key = getKeyFromItemCallback(modelItemOrKey);

				WeakReferenceWithEquality userGroupKey = new WeakReferenceWithEquality(key);

				if (_modelItemUserGroup.ContainsKey(userGroupKey))
				{
					if (groupName != null)
					{
						_modelItemUserGroup[userGroupKey] = groupName;
					}
					else
					{
						_modelItemUserGroup.Remove(userGroupKey);
					}
				}
				else
				{
					if (groupName != null)
					{
						_modelItemUserGroup.Add(userGroupKey, groupName);
					}
				}
			}
		}

		#endregion Private methods
	}
}
