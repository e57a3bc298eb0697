/*
 * Feeds a DataTable's DefaultView into the object grid view model and keeps the model in step with
 * the table's events. Setting DataTable moves the handlers from the old table to the new one: a
 * DataRowView's PropertyChanged is forwarded to ItemPropertyChanged, an added row to ItemAdded,
 * and a deleted row to ItemRemoved. Model items wrap DataRowViews located by FindViewForRow rather
 * than bare rows, while row keys default to the DataRow itself. DataSource cannot be set directly,
 * so the current table's DefaultView stays the only source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Base;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.DataTableModel
{
    /// <summary>
    /// a view model that takes a DataTable of objects
    /// </summary>
    public class DataTableViewModel : ObjectViewModel<DataRow>
    {
        /// <summary>
        /// Holds the view found for the row being deleted; table_RowDeleting is the only member
        /// that assigns or reads it.
        /// </summary>
        DataRowView _dataRowViewDeleting;

        public DataTableViewModel()
            : base(new DataRowPropertyAccessor())
        {
        }
        public DataTableViewModel(IObjectPropertyAccessor<DataRow> propertyAccessor)
            : base(propertyAccessor)
        {
        }

        DataTable _dataTable;
        public DataTable DataTable
        {
            get { return _dataTable; }
            // Handlers leave the old table before the field changes and join the new one after, so
            // only the current table drives updates; assigning base.DataSource last calls the base
            // setter, which rebuilds the view and raises a Refresh change.
            set
            {
                if (_dataTable != null)
                {
                    UnSubscribeToPropertyChangedEvents(_dataTable);
                }
                _dataTable = value;
                SubscribeToPropertyChangedEvents(_dataTable);
                base.DataSource = _dataTable.DefaultView;
            }
        }


        public override IEnumerable DataSource
        {
            get { return base.DataSource; }
            // Any assignment throws; the DataTable setter reaches the base property directly,
            // bypassing this override.
            set { throw new System.ArgumentException("You must use the DataTable property on this view model"); }
        }

        void UnSubscribeToPropertyChangedEvents(DataTable table)
        {
            var rows = table.DefaultView;
            foreach (DataRowView row in rows)
            {
                row.PropertyChanged -= DataTableRow_PropertyChanged;
            }
            table.RowDeleting -= table_RowDeleting;
            table.RowDeleted -= table_RowDeleted;
            table.RowChanged -= table_RowChanged;
        }
        void SubscribeToPropertyChangedEvents(DataTable table)
        {
            var rows = table.DefaultView;
            foreach (DataRowView row in rows)
            {
                row.PropertyChanged += DataTableRow_PropertyChanged;
            }
            table.RowDeleting += table_RowDeleting;
            table.RowDeleted += table_RowDeleted;
            table.RowChanged += table_RowChanged;
        }


        /// <summary>
        /// Only added rows are handled here; edits arrive through each view's PropertyChanged, so
        /// the new row's view is subscribed once it is in the model.
        /// </summary>
        void table_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (e.Action == DataRowAction.Add)
            {
                var view = FindViewForRow(e.Row);
                ItemAdded(e.Row);
                view.PropertyChanged += DataTableRow_PropertyChanged;
            }
        }

        /// <summary>
        /// Scans DefaultView for the view that wraps the row. Only if the row is not in the view
        /// (for example filtered out) does it fall back to the row's index in Rows.
        /// </summary>
        DataRowView FindViewForRow(DataRow row)
        {
            foreach (DataRowView view in _dataTable.DefaultView)
            {
                if (view.Row == row)
                    return view;
            }
            int index = _dataTable.Rows.IndexOf(row);
            return _dataTable.DefaultView[index];
        }

        void table_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
            ItemRemoved(e.Row);
        }

        void table_RowDeleting(object sender, DataRowChangeEventArgs e)
        {
            // RowDeleting fires before the row is marked deleted, so its view can still be looked
            // up and unhooked; the model removal waits for RowDeleted.
            _dataRowViewDeleting = FindViewForRow(e.Row);
            _dataRowViewDeleting.PropertyChanged -= DataTableRow_PropertyChanged;
        }

        void DataTableRow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DataRowView view = sender as DataRowView;
            ItemPropertyChanged(view.Row, e.PropertyName);
        }

        #region DataTable-specific overrides
        // these overrides are required to provide a datarowview to the tree model, instead of the datarow itself

        protected override IEnumerable<IModelItem<DataRow>> GetModelEnumerator()
        {
            if (_dataTable == null)
                yield break;

            // DefaultView's sort and filter decide which rows enter the model and in what order.
            foreach (DataRowView rowView in _dataTable.DefaultView)
            {
                yield return new DataRowModelItem(rowView);
            }
        }

        protected class DataRowModelItem : IModelItem<DataRow>
        {
            DataRowView row;

            internal DataRowView Row { get { return row; } }

            internal DataRowModelItem(DataRowView row)
            {
                this.row = row;
            }

            #region IModelItem<DataRow> Members

            public object this[string propertyName]
            {
                get
                {
                    // Unlike DataRowPropertyAccessor, this returns DBNull.Value for an empty cell
                    // rather than null.
                    return row[propertyName];
                }
                set
                {
                    row[propertyName] = value;
                }
            }

            public DataRow WrappedObject
            {
                get
                {
                    return row.Row;
                }
            }
            #endregion
        }


        /// <summary>
        /// The key column is read from the DataRow indexer, not PropertyAccessor, so DBNull keys
        /// stay DBNull; ItemPropertyChanged and ItemRemoved find rows in ObjectDictionary by this
        /// key.
        /// </summary>
        internal override object GetKeyForModelItem(DataRow item)
        {
            // keys are the datarows themselves, if there's no keyPropertyName specified
            if (RowKeyPropertyName == null)
                return item;

            // otherwise, key is the property value of the type at the specified KeyPropertyName
            return item[RowKeyPropertyName];
        }

        /// <summary>
        /// Uses the same row-to-view lookup as FindViewForRow.
        /// </summary>
        protected override IModelItem<DataRow> CreateModelItem(DataRow item)
        {
            DataRow row = item;
            DataRowView rowView = FindViewForRow(row);
            return new DataRowModelItem(rowView);
        }
        #endregion
    }
}
