using System;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Used to indicate the type of editing control that shall be used
    /// </summary>
    public class EditingControlTypeNeededEventArgs : HandledEventArgs
    {
        private String _columnName;
        private Type _editingControlType;

        /// <summary>
        /// Gets or sets the type of the editing control that is optim to edit the value
        /// of this cell. Make sure that this type is subclass of BaseEditingControl.
        /// </summary>
        public Type EditingControlType
        {
            get { return _editingControlType; }
            set 
            {
                // IsAssignableFrom returns false for null, so a null value throws here as well.
                // BaseEditingControl itself and any type derived from it are accepted.
                if (!typeof(BaseEditingControl).IsAssignableFrom(value))
                {
                    throw new ArgumentException("EditingControlType must be a subclass of BaseEditingControl");
                }

                _editingControlType = value; 
            }
        }

        /// <summary>
        /// Gets or sets the column name for which the eding control type is needed.
        /// </summary>
        public String ColumnName
        {
            get { return _columnName; }
            set { _columnName = value; }
        }

        
    }
}
