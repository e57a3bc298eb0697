using System.Collections;
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Base;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel
{
    /// <summary>
    /// Grid view model over a plain enumerable of objects. Rows are tracked in ObjectDictionary by
    /// key, so each key must map to one item; two items with the same key would share one row
    /// entry.
    /// </summary>
    public class ObjectViewModel<TModelType> : BaseViewModel<TModelType>
    {
		private readonly Dictionary<object, ObjectRowItem<TModelType>> _objectDictionary = new Dictionary<object, ObjectRowItem<TModelType>>();
        internal Dictionary<object, ObjectRowItem<TModelType>> ObjectDictionary
        {
            get { return _objectDictionary; }
        }
            
        IEnumerable _dataSource;
        public virtual IEnumerable DataSource
        {
			
            get {return _dataSource;}
            set
			{
                SetDatasource(value, null);
            }
        }
        /// <summary>
        /// Replaces the whole source and rebuilds the tree, then raises a Refresh. The pre-add
        /// action runs for each row as the view is built, so callers can decorate rows before they
        /// show.
        /// </summary>
        public void SetDatasource(IEnumerable dataSource, System.Action<TModelType, IGridRowItem> preAddAction = null)
        {
            _dataSource = dataSource;
            ConstructView(preAddAction);
            OnViewModelChanged(new ViewModelChangedEventArgs(ViewModelChangeType.Refresh));
        }

        public ObjectViewModel(IObjectPropertyAccessor<TModelType> propertyAccessor)
        {
            PropertyAccessor = propertyAccessor;
        }

        public ObjectViewModel()
        {
            PropertyAccessor = new PropertyDescriptorAccessor<TModelType>();
        }

        public override IObjectPropertyAccessor PropertyAccessor { get; set; }

        /// <summary>
        /// With no RowKeyPropertyName the object itself is the key, so lookups rely on its Equals
        /// and GetHashCode. With a key property, changing that property's value leaves the row
        /// unfindable.
        /// </summary>
        internal override object GetKeyForModelItem(TModelType item)
        {
            // keys are the objects themselves, if there's no keyPropertyName specified
            if (RowKeyPropertyName == null)
                return item;

            // otherwise, key is the property value of the type at the specified KeyPropertyName
            return PropertyAccessor.GetValue(item, RowKeyPropertyName);
        }

        protected override object GetValueForModelProperty(TModelType item, string propertyName)
        {
			return PropertyAccessor.GetValue(item, propertyName);
        }

        protected override IEnumerable<IModelItem<TModelType>> GetModelEnumerator()
        {
            if (_dataSource == null)
                yield break;

            foreach (TModelType item in _dataSource)
            {
                yield return new ObjectModelItem<TModelType>(item, PropertyAccessor);
            }
        }

        /// <summary>
        /// Wraps a given list instead of the data source, so the linkage cache can be fed just the
        /// new items. A null list yields nothing.
        /// </summary>
        IEnumerable<IModelItem<TModelType>> GetEnumerator(IList<TModelType> items)
        {
            if (items == null)
                yield break;

            foreach (TModelType item in items)
            {
                yield return new ObjectModelItem<TModelType>(item, PropertyAccessor);
            }
        }

        protected override IModelItem<TModelType> CreateModelItem(TModelType item)
        {
            return new ObjectModelItem<TModelType>(item, PropertyAccessor);
        }

        protected override BaseRowItem<TModelType> ConstructLeafItem(IModelItem<TModelType> item)
        {
            return new ObjectRowItem<TModelType>(item.WrappedObject, this);
        }

        /// <summary>
        /// for updating the view after the dataSource has changed/been updated
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propertyName"></param>
        public void ItemPropertyChanged(TModelType obj, string propertyName = null)
        {
            // An item that was never added, or is already removed, is logged and ignored rather
            // than thrown on.
            object key = GetKeyForModelItem(obj);
            ObjectRowItem<TModelType> objectItem;
            ObjectDictionary.TryGetValue(key, out objectItem);
            if (objectItem == null)
            {
                ClientStation.Log.DebugFormat("Item with key {0} not found in view model object dictionary", key);
                return;
            }

			// Before the display list has been built once there is nothing on screen to update.
			if (DisplayListAndTreeSynchronized) // being called before first DisplayList refresh should be a no-op
			{
				RowItemPropertyChanged(objectItem, propertyName);
			}
        }

        /// <summary>
        /// for updating the view after the dataSource has changed/been updated
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propertyNames"></param>
        public void ItemPropertiesChanged(TModelType obj, List<string> propertyNames)
        {
            // A null list is rejected, but an empty list does nothing.
            if (propertyNames == null)
                throw new System.ArgumentException("Argument propertyNames should not be null");

            foreach (string propertyName in propertyNames)
            {
                ItemPropertyChanged(obj, propertyName);
            }
        }

        /// <summary>
        /// to be called when an item has been removed from the dataSource
        /// </summary>
        /// <param name="obj"></param>
        public void ItemRemoved(TModelType obj)
        {
            ItemsRemoved(new List<TModelType>{obj}, true);
        }

        void ItemRemovedInternal(TModelType obj)
        {
            object key = GetKeyForModelItem(obj);
            ObjectRowItem<TModelType> objectItem;
            ObjectDictionary.TryGetValue(key, out objectItem);
            if (objectItem == null)
            {
                return;
            }

            // Clears the edit location if it points at the row being removed, so the editor is not
            // left on a disposed row.
            if (EditLocation != null && EditLocation.ItemKey.Equals(objectItem.ItemKey))
                EditLocation = null;

	        // A row sits either under a group node or under the row it is linked to, and must be
	        // detached from whichever parent holds it before it is disposed.
	        if (objectItem.ParentItem != null && objectItem.ParentItem is BaseGroupItem<TModelType>)
	        {
		        var parentItem = (BaseGroupItem<TModelType>)objectItem.ParentItem;
		        parentItem.RemoveChildItem(objectItem);
	        }
	        else if (objectItem.ParentItem != null && objectItem.ParentItem is BaseRowItem<TModelType>)
	        {
		        var parentItem = objectItem.ParentItem as BaseRowItem<TModelType>;
		        parentItem.RemoveLinkedItem(objectItem);
	        }

	        // The dictionary, the key map and the row must all be dropped together; a key left
	        // behind would resolve to a disposed row.
	        ObjectDictionary.Remove(objectItem.ItemKey);
            RemoveFromItemKeyMap(objectItem.ItemKey);
            objectItem.Dispose();
        }


        public void ItemsRemoved(IList<TModelType> objects)
        {
            ItemsRemoved(objects, true);
        }

        /// <summary>
        /// Linked children are removed first so that their parents are still in place to detach
        /// them from; only then are the remaining items removed.
        /// </summary>
        public void ItemsRemoved(IList<TModelType> objects, bool notifyOnViewModelChanged)
        {
            bool hadLinkedItems = ItemLinkageProvider != null && ItemLinkageProvider.HasLinkedItems;
            List<TModelType> linkedItems = new List<TModelType>();
            foreach (var item in objects)
            {
                if(IsLinkedChild(item))
                {
                    ItemRemovedInternal(item);
                    linkedItems.Add(item);
                }
            }
            foreach (var item in objects)
            {
                if(!linkedItems.Contains(item))
                {
                    ItemRemovedInternal(item);
                }
            }

            // The linkage cache is trimmed after the rows are gone, so IsLinkedChild still
            // answered correctly in the loops above.
            RemoveFromLinkageCache(objects);

            if(notifyOnViewModelChanged)
                RefreshDisplayList();

			// Assigning the property to itself makes its setter re-check the selection against the
			// rows that remain.
			SelectedLocations = SelectedLocations;	// will remove any selected locations that now point to a removed object

			UpdateUserGroupDictionary();

			// if the linkage cache was removed make a note of it
			if (ItemLinkageProvider != null && hadLinkedItems != ItemLinkageProvider.HasLinkedItems)
			{
				// force a redraw so that linked item related vis-toggle button is removed
				OnViewModelChanged(new ViewModelChangedEventArgs(ViewModelChangeType.Refresh));
			}
			else
			{
				// When notifyOnViewModelChanged is false the display list is neither rebuilt nor
				// announced, and the caller must refresh. A change in linkage state still forces a
				// Refresh.
				if(notifyOnViewModelChanged)
					OnViewModelChanged(new ViewModelChangedEventArgs(ViewModelChangeType.ItemsRemoved));
			}
        }

        /// <summary>
        /// to be called when an item has been added to the dataSource
        /// </summary>
        /// <param name="obj"></param>
        protected void ItemAdded(TModelType obj)
        {
            ItemsAdded(new List<TModelType> { obj });
        }

        public void ItemsAdded(IList<TModelType> obj)
        {
            ItemsAdded(obj, null);
        }

		public void ItemsAdded(IList<TModelType> obj, System.Action<TModelType, IGridRowItem> preAddAction)
		{
			// An empty or unbuilt tree is rebuilt in full from the data source instead of being
			// added to item by item.
			bool tableIsConstructed = TopLevelItems != null && TopLevelItems.Count > 0;

			List<IGridRowItem> rowItems = new List<IGridRowItem>();

			if (tableIsConstructed)
			{
				AddItemsToLinkageCache(GetEnumerator(obj));
			    // Small batches, under 30 items, are inserted in sorted position one by one.
			    // Larger batches are appended and then sorted once with RefreshSort.
			    bool doSorting = obj.Count < 30;
                List<TModelType> linkedChildren = new List<TModelType>();
				foreach (TModelType item in obj)
				{
				    if(!IsLinkedChild(item))
					{
						IModelItem<TModelType> modelItem = CreateModelItem(item);
						BaseRowItem<TModelType> newItem = ConstructLeafItem(modelItem);

						// get the group instance values set up
						// this should be done, before any groupDestyle is applied

					    var groupinstValues = GetGroupInstanceValuesForRowItem(newItem); // needed for AddLeafToTree
						// Linked children of the new row are created before it goes into the tree,
						// so it is placed with them already attached.
						CreateLinkedChildren(item, newItem, preAddAction);

						// add this row item to the tree heirarchy, adding group nodes as necessary
						AddLeafToTree(groupinstValues, newItem, doSorting);

						rowItems.Add(newItem);
						if (preAddAction != null)
							preAddAction(item, newItem);
					}
				    else
				    {
				        linkedChildren.Add(item);
				    }
				}

		        // Linked children are handled after every parent in the batch has been added, so a
		        // child arriving with its parent can find it. One already placed by
		        // CreateLinkedChildren is reused rather than added twice.
		        foreach (var item in linkedChildren)
		        {
                    IGridRowItem rowItem = FindRowItemForModelItem(item);
                    if(rowItem == null)
                        rowItem = AddLinkedChild(item);
                    rowItems.Add(rowItem);
		        }

			    if (!doSorting)
				{
					RefreshSort();	// sorts again as well as adds an entry to the displayOrder dictionary
				}
				else
				{
					// Without a sort the new order becomes the manual order; with one,
					// AddLeafToTree has already placed the rows.
					if (SortDescriptions == null || SortDescriptions.Count == 0)	// if sorting.count > 0 then the sort has already added this entry to the displayList
						RetainCurrentOrderAsManualOrder(false);
				}
				RefreshVisibilityAndHighlight();
				RefreshDisplayList();
			}
			else
			{
				ConstructView(preAddAction);

				foreach (TModelType item in obj)
				{
					// The items must already be in the data source, or the lookup returns null and
					// a null is sent in the ItemsAdded event.
					rowItems.Add(FindRowItemForModelItem(item));	// no need to repeat the linked child loop, because it was already processed in ConstructView
				}
			}

			var changedArgs = new ViewModelChangedEventArgs(ViewModelChangeType.ItemsAdded, rowItems);
			OnViewModelChanged(changedArgs);
		}



		/// <summary>
		/// Lightweight wrapper that reads and writes named properties through the view model's
		/// accessor.
		/// </summary>
		private class ObjectModelItem<TModelItemType> : IModelItem<TModelItemType>
        {
            readonly TModelItemType obj;
            readonly IObjectPropertyAccessor accessor;

            internal ObjectModelItem(TModelItemType obj, IObjectPropertyAccessor accessor)
            {
                this.obj = obj;
                this.accessor = accessor;
            }

            public object this[string propertyName]
            {
                get { return accessor.GetValue(obj, propertyName); }
                set { accessor.SetValue(obj, propertyName, value); }
            }

            public TModelItemType WrappedObject
            {
                get { return obj; }
            }
        }
    }
}
