using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Raised while a row cell's edited value is validated; Cancel keeps the cell in edit mode.
    /// </summary>
    public class CellValidatingEventArgs : CancelEventArgs
    {
        public CellValidatingEventArgs(IGridRowItem rowItem, string propertyName, object formattedValue)
        {
            RowItem = rowItem;
            PropertyName = propertyName;
            FormattedValue = formattedValue;
        }

        public IGridRowItem RowItem { get; private set; }

        public string PropertyName { get; private set; }

        public object FormattedValue { get; private set; }
    }
}
