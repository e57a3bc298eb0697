namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Information about the drop position inside the grid
    /// </summary>
    public class DragOverGridTargetPosition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DragOverGridTargetPosition"/> class. 
        /// </summary>
        /// <param name="rowIndex">The row index</param>
        /// <param name="afterThisRow">When true the drop position is after the specified row index, otherwise before it</param>
        public DragOverGridTargetPosition(int rowIndex, bool afterThisRow)
        {
            // The index is stored as given; no range check is made here.
            RowIndex = rowIndex;
            AfterThisRow = afterThisRow;
        }

        /// <summary>
        /// Gets the row index
        /// </summary>
        public int RowIndex { get; }

        /// <summary>
        /// Gets a value indicating when the drop position is after the specified row index 
        /// Otherwise before
        /// </summary>
        public bool AfterThisRow { get; }
    }
}
