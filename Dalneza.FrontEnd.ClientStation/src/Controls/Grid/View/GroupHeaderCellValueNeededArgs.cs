/*
 * Event data that asks a handler for a group header cell's value. The group item, column name and
 * property name are fixed at construction, and Value is the only settable member; it stays null
 * until a handler assigns it.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using System;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class GroupHeaderCellValueNeededArgs : EventArgs
    {
        private IGridGroupItem _groupItem;
        private String _propertyName;
        private String _columnName;
        private object _value;

        /// <summary>
        /// columnName comes before propertyName here, the reverse of the property order below; both
        /// are strings, so swapped arguments still compile.
        /// </summary>
        public GroupHeaderCellValueNeededArgs(IGridGroupItem groupItem, String columnName, String propertyName)
        {
            _groupItem = groupItem;
            _columnName = columnName;
            _propertyName = propertyName;
        }

        public IGridGroupItem GroupItem
        {
            get { return _groupItem; }
        }

        public String PropertyName
        {
            get { return _propertyName; }
        }

        public String ColumnName
        {
            get { return _columnName; }
        }

        public Object Value
        {
            get { return _value; }
            set { _value = value; }
        }

    }
}
