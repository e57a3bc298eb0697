/*
 * Carries the details of a change to the grid view model to event handlers. Each constructor fills
 * the change type plus only the data that kind of change needs: new sort rules, new group rules,
 * or affected rows and an optional property name. Members that a constructor does not set stay
 * null.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel
{
    using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
    using System;
    using System.Collections.Generic;

    public class ViewModelChangedEventArgs : EventArgs
    {
        private ViewModelChangeType _changeType;
        private List<IGridRowItem> _viewModelRows;
        private string _propertyName;
        private GridSortDescriptions _sortDescriptions;
        private GridGroupDescriptions _groupDescriptions;

        public GridGroupDescriptions GroupDescriptions
        {
            get { return _groupDescriptions; }
        }

        public GridSortDescriptions SortDescriptions
        {
            get { return _sortDescriptions; }
        }

        public ViewModelChangeType ChangeType
        {
            get { return _changeType; }
        }

        public List<IGridRowItem> ViewModelRows
        {
            get { return _viewModelRows; }
        }

        public string PropertyName
        {
            get { return _propertyName; }
        }

        /// <summary>
        /// Only the change type is set; rows, property name and both description collections remain
        /// null.
        /// </summary>
        public ViewModelChangedEventArgs(ViewModelChangeType changeType)
        {
            _changeType = changeType;
        }

        public ViewModelChangedEventArgs(GridSortDescriptions sortDescriptions)
        {
            // Passing sort rules always marks the change as Sort, and passing group rules always
            // marks it as Group.
            _changeType = ViewModelChangeType.Sort;
            _sortDescriptions = sortDescriptions;
        }
        public ViewModelChangedEventArgs(GridGroupDescriptions groupDescriptions)
        {
            _changeType = ViewModelChangeType.Group;
            _groupDescriptions = groupDescriptions;
        }


        public ViewModelChangedEventArgs(ViewModelChangeType changeType, IGridRowItem row, string propertyName)
        {
            _changeType = changeType;
            // A single row is wrapped in a new one-element list so that handlers can always read
            // ViewModelRows as a list.
            _viewModelRows = new List<IGridRowItem>();
            _viewModelRows.Add(row);
            _propertyName = propertyName;
        }

        public ViewModelChangedEventArgs(ViewModelChangeType changeType, List<IGridRowItem> rows, string propertyName)
        {
            _changeType = changeType;
            // The caller's list is kept as it is, so later changes to that list are visible
            // through these arguments.
            _viewModelRows = rows;
            _propertyName = propertyName;
        }

        public ViewModelChangedEventArgs(ViewModelChangeType changeType, IGridRowItem row)
        {
            _changeType = changeType;
            _viewModelRows = new List<IGridRowItem>();
            _viewModelRows.Add(row);
        }

        public ViewModelChangedEventArgs(ViewModelChangeType changeType, List<IGridRowItem> rows)
        {
            _changeType = changeType;
            _viewModelRows = rows;
        }
    }
}
