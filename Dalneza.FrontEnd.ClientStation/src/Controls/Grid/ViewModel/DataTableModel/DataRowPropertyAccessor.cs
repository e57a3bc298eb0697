/*
 * Reads and writes DataRow cells by column name for the grid's object model, turning DBNull into
 * null on reads and null into DBNull on writes. The untyped GetValue and SetValue cast to DataRow
 * and forward to the typed methods.
 */
using System;
using System.Data;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.DataTableModel
{
    public class DataRowPropertyAccessor : IObjectPropertyAccessor<DataRow>
    {
        #region IObjectPropertyAccessor

        /// <summary>
        /// Rows whose data can no longer be read, detached or deleted, return null instead of
        /// throwing; other failures, such as an unknown column name, still propagate.
        /// </summary>
        public object GetValueTyped(DataRow obj, string PropertyName)
        {
	        try
	        {
		        object value = obj[PropertyName];
		        if (value == System.DBNull.Value)
			        value = null;
		        return value;
	        }
	        catch (System.Data.RowNotInTableException)
	        {
		        return null;
	        }
	        catch (System.Data.DeletedRowInaccessibleException)
	        {
		        return null;
	        }
        }

        public void SetValueTyped(DataRow obj, string PropertyName, object value)
        {
            // Null becomes DBNull, the inverse of GetValueTyped, as a DataRow refuses null.
            obj[PropertyName] = value ?? System.DBNull.Value;
        }

        public object GetValue(object obj, string PropertyName)
        {
            return GetValueTyped((DataRow)obj, PropertyName);
        }

        public void SetValue(object obj, string PropertyName, object value)
        {
            SetValueTyped((DataRow)obj, PropertyName, value);
        }

        #endregion
    }
}
