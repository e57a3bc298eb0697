using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// The columns of a GridView. Adding a column adds its inner column to the DataGridView (the
    /// padding column then moves back to the end); removing it takes the inner column out again.
    /// </summary>
    public class GridViewColumnCollection : BindingList<GridViewColumn>
    {
        private readonly DataGridView _dataGridView;
        private readonly GridView _gridView;

        protected internal GridViewColumnCollection(DataGridView dataGridView, GridView gridView)
        {
            _dataGridView = dataGridView;
            _gridView = gridView;
        }

        public GridView GridView
        {
            get { return _gridView; }
        }

        /// <summary>
        /// The column with the given name, or null.
        /// </summary>
        public GridViewColumn this[string name]
        {
            get { return GetByName(name); }
        }

        public GridViewColumn GetByName(string name)
        {
            return this.FirstOrDefault(column => column.Name == name);
        }

        /// <summary>
        /// Looks in the columns of grouped columns too.
        /// </summary>
        public GridViewColumn GetByNameIncludingGroupedColumns(string name)
        {
            foreach (GridViewColumn column in this)
            {
                if (column.Name == name)
                {
                    return column;
                }
                GridViewGroupedColumn grouped = column as GridViewGroupedColumn;
                if (grouped != null)
                {
                    GridViewColumn nested = grouped.Columns.GetByNameIncludingGroupedColumns(name);
                    if (nested != null)
                    {
                        return nested;
                    }
                }
            }
            return null;
        }

        public GridViewColumn GetByDataPropertyName(string dataPropertyName)
        {
            return this.FirstOrDefault(column => column.DataPropertyName == dataPropertyName);
        }

        /// <summary>
        /// The columns ordered by the text the column selector shows.
        /// </summary>
        public IEnumerable<GridViewColumn> OrderedByDisplayText
        {
            get
            {
                return this.OrderBy(column => String.IsNullOrEmpty(column.DisplayTextForColumnSelector) ? column.HeaderText : column.DisplayTextForColumnSelector,
                    StringComparer.CurrentCulture).ToList();
            }
        }

        public void AddRange(IEnumerable<GridViewColumn> columns)
        {
            foreach (GridViewColumn column in columns)
            {
                Add(column);
            }
        }

        protected override void InsertItem(int index, GridViewColumn item)
        {
            _dataGridView.Columns.Add(item.DataGridViewColumn);
            base.InsertItem(index, item);
            item.AddedToCollection(this);
        }

        protected override void RemoveItem(int index)
        {
            DataGridViewColumn dgvColumn = this[index].DataGridViewColumn;
            base.RemoveItem(index);
            _dataGridView.Columns.Remove(dgvColumn);
        }

        protected override void ClearItems()
        {
            foreach (GridViewColumn column in this)
            {
                _dataGridView.Columns.Remove(column.DataGridViewColumn);
            }
            base.ClearItems();
        }
    }
}
