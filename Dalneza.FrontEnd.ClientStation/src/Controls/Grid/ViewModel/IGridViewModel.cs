/*
 * Describes the view model behind a grid: a tree of top-level items, a flat display list, and the
 * group, sort, filter and highlight settings applied to them. It also keeps user groups, collapsed
 * states, selection and the edit location, and reports changes through events. StateHelper exposes
 * switches that turn off raised events, display list building, and automatic resorting, regrouping
 * and refiltering.
 */
using System;
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel
{
    public interface IGridViewModel
    {
        /// <summary>
        /// Roots of the item tree; a group item keeps its children in ChildItems.
        /// </summary>
        List<IGridItem> TopLevelItems { get; }

        List<IGridItem> DisplayList { get; }

        IItemLinkageProvider ItemLinkageProvider { get; set; }

        string UserGroupPropertyName { get; }

        void ApplyGroups(GridGroupDescriptions groupDescriptions);

        /// <summary>
        /// Takes the same string-to-bool dictionary shape that CollapsedStateKeys returns, so saved
        /// collapsed states can be passed back in.
        /// </summary>
        void ApplyCollapsedStateKeys( Dictionary<string, bool> collapsedStateKeys );

        void ApplySorts(GridSortDescriptions sortDescriptions);

        /// <summary>
        /// Filter and highlight each take a row matcher; the matcher in use is read back through
        /// FilterMatcher or HighlightMatcher.
        /// </summary>
        void ApplyFilter(IGridRowMatcher rowMatcher);

        void ApplyHighlight(IGridRowMatcher rowMatcher);

        GridGroupDescriptions GroupDescriptions { get; }

        bool SaveCollapsedStates { get; set; }

        Dictionary<string, bool> CollapsedStateKeys { get; }

        IObjectPropertyAccessor PropertyAccessor { get; set; }

        GridSortDescriptions SortDescriptions { get; }

        IGridRowMatcher FilterMatcher { get; }

        IGridRowMatcher HighlightMatcher { get; }

        event EventHandler<ViewModelChangedEventArgs> ViewModelChanged;
        event EventHandler<FilterOrHighlightChangedEventArgs> FilterOrHighlightChanged;
        event EventHandler<ViewModelChangedEventArgs> PreviewViewModelChanged;
        event EventHandler SelectionChanged;

        bool Resort();

        bool RegroupAndResort();

        int MoveItemToBefore(int fromIndex, int toIndex);

        int MoveItemToAfter(int fromIndex, int toIndex);

        string ToTreeString();

        void AddItemsToUserGroup(System.Collections.IEnumerable modelItems, string groupName);

        /// <summary>
        /// Unlike AddItemsToUserGroup, this takes item ids and can skip change notification by
        /// passing notifyChanges as false.
        /// </summary>
        void AddItemIdsToUserGroup(System.Collections.IEnumerable modelItemIds, string groupName, bool notifyChanges = true);

        void ClearAllUserGroups();

        List<string> GetAllUserGroupNames();

        List<object> GetAllItemsInGroup(string groupName);

        void RetainCurrentOrderAsManualOrder(bool clearSortDescriptions);

        IGridItem FindItemForKey(object key);

        IGridRowItem FindRowItemForModelItem(object modelItem);

        string RowKeyPropertyName { get; set; }

        RowCountMethod RowCountMethod { get; set; }

        List<GridLocationKey> SelectedLocations { get; set; }

        List<IGridRowItem> SelectedRowItems { get; }

        List<object> SelectedModelObjects { get; }

        GridLocationKey EditLocation { get; set; }


        /// <summary>
        /// The same group instance values can be looked up from a row item, a group item or a plain
        /// model object.
        /// </summary>
        List<GroupInstanceValue> GetGroupInstanceValuesForRowItem(IGridRowItem rowItem);

        List<GroupInstanceValue> GetGroupInstanceValuesForGroupItem(IGridGroupItem groupItem);

        List<GroupInstanceValue> GetGroupInstanceValuesForModelItem(object modelItem);

        IGridViewModelStateHelper StateHelper { get; }

        void RegisterPropertyConfig(string propertyName, PropertyConfig config);

        PropertyConfig GetPropertyConfig(string propertyName);

        IEnumerable<IGridItem> GetDisplayListForSelectedRowItems( Predicate<IGridItem> itemSelectorPredicate );

        void FireGroupStateChanged();
    }

    /// <summary>
    /// Each switch takes a bool: true turns its suppression on and false turns it off again.
    /// </summary>
    public interface IGridViewModelStateHelper
    {
        void SuppressRaisedEvents(bool suppress);
        void SuppressDisplayListConstruction(bool suppress);
        void SuppressAutoResortRegroupAndRefilter(bool suppress);
    }
}
