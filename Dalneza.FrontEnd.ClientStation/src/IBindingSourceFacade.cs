using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Facade wrapping a BindingSource implementing most relevant functionality for DALNEZA.
    /// The suitable implementation is automatically plugged into appropriate controls.
    /// </summary>
    public interface IBindingSourceFacade
    {
        /// <summary>
        /// Raised when current item in the binding source changes.
        /// </summary>
        event EventHandler CurrentItemChanged;

        /// <summary>
        /// Raised when the list contents change.
        /// </summary>
        event ListChangedEventHandler ListChanged;

        /// <summary>
        /// Raised when the current item changes to a different item.
        /// </summary>
        event EventHandler CurrentChanged;

        /// <summary>
        /// Gets the underlying data source.
        /// </summary>
        /// <value>The underlying data source.</value>
        object DataSource { get; }

        /// <summary>
        /// Gets the name of the list in data source.
        /// </summary>
        /// <value>The name of the data member.</value>
        string DataMember { get; }

        /// <summary>
        /// Gets or sets the position (index).
        /// </summary>
        /// <value>The position.</value>
        int Position { get; set; }

        /// <summary>
        /// Finds the index of the row(s) in the current data source, for which a specified property has a specified value.
        /// </summary>
        /// <param name="propertyName">A specified property name.</param>
        /// <param name="key">A specified value.</param>
        /// <returns>Index of the row found or -1 when no row is found.</returns>
        int Find(string propertyName, object key);

        /// <summary>
        /// Gets the number of items in the wrapped BindingSource.
        /// </summary>
        /// <value>The number of items.</value>
        int Count { get; }

        /// <summary>
        /// Returns a bindable (that is IList) version of the data source.
        /// </summary>
        /// <returns>Bindable object</returns>
        object AsDataSource();

        /// <summary>
        /// Reads a named value from the current row and returns it as T.
        /// </summary>
        T GetRowValue<T>(string rowName);
    }
}
