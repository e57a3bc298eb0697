/*
 * Wraps a Windows Forms BindingSource behind IBindingSourceFacade. The constructor binds one inner
 * instance to a data source and member, and the events, position, count and find operations all
 * delegate to that instance.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
    internal class BindingSourceFacade:IBindingSourceFacade
    {
        private readonly BindingSource _bindingSource;

        public event EventHandler CurrentItemChanged
        {
            // Handlers are attached to the inner BindingSource, so the sender that subscribers
            // receive is that BindingSource, not this facade.
            add { _bindingSource.CurrentItemChanged += value; }
            remove { _bindingSource.CurrentItemChanged -= value; }
        }

        public event ListChangedEventHandler ListChanged
        {
            add { _bindingSource.ListChanged += value; }
            remove { _bindingSource.ListChanged -= value; }
        }

        public event EventHandler CurrentChanged
        {
            add { _bindingSource.CurrentChanged += value; }
            remove { _bindingSource.CurrentChanged -= value; }
        }

        public BindingSourceFacade(object dataSource, string dataMember)
        {
            _bindingSource = new BindingSource();
            _bindingSource.DataSource = dataSource;
            _bindingSource.DataMember = dataMember;
        }

        public object DataSource
        {
            get { return _bindingSource.DataSource; }
        }

        public string DataMember
        {
            get { return _bindingSource.DataMember; }
        }

        public int Position
        {
            get { return _bindingSource.Position; }
            set { _bindingSource.Position = value; }
        }
        public int Find(string propertyName, object key)
        {
            return _bindingSource.Find(propertyName, key);
        }

        public int Count
        {
            get { return _bindingSource.Count; }
        }

        /// <summary>
        /// Returns the inner BindingSource, so controls bound to it share its current position with
        /// this facade.
        /// </summary>
        public object AsDataSource()
        {
            return _bindingSource;
        }

        /// <summary>
        /// Reads a column of the current row only when the current item is a DataRowView, and
        /// returns default(T) otherwise. For value types the cast unboxes, so T must match the
        /// column's stored type exactly.
        /// </summary>
        public T GetRowValue<T>(string rowName)
        {
            System.Data.DataRowView currency = _bindingSource.Current as System.Data.DataRowView;
            if (currency == null)
            {
                return default(T);
            }

            return (T)(currency.Row[rowName]);
        }
    }
}
