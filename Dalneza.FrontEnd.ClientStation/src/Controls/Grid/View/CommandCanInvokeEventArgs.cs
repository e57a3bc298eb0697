using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Asks whether a command may be invoked on a row. CanInvoke starts true; a handler clears it
    /// to show the command disabled.
    /// </summary>
    public class CommandCanInvokeEventArgs : CellEventArgs
    {
        public CommandCanInvokeEventArgs(string columnName, GridViewCommand command, IGridItem gridItem, int rowIndex)
        {
            ColumnName = columnName;
            Command = command;
            GridItem = gridItem;
            RowIndex = rowIndex;
            CanInvoke = true;
        }

        public GridViewCommand Command { get; private set; }

        public bool CanInvoke { get; set; }
    }
}
