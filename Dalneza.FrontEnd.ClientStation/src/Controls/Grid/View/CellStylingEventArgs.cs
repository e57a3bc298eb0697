using System;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Raised when a cell's style has been computed. CellStyle gives a copy that belongs to this
    /// cell alone, so a handler may change it without touching the styles other cells share.
    /// </summary>
    public class CellStylingEventArgs : EventArgs
    {
        private readonly GridView.CloningCellStyleHolder _styleHolder;

        internal CellStylingEventArgs(GridView.CloningCellStyleHolder styleHolder, IGridItem gridItem, string columnName, int rowIndex)
        {
            _styleHolder = styleHolder;
            GridItem = gridItem;
            ColumnName = columnName;
            RowIndex = rowIndex;
        }

        public GridViewCellStyle CellStyle
        {
            get { return _styleHolder.GetUpdatableCellStyle(); }
        }

        public IGridItem GridItem { get; private set; }

        public string ColumnName { get; private set; }

        public int RowIndex { get; private set; }
    }
}
