/*
 * Bundles the arguments of a cell paint call into one object of public fields, so a cell can
 * adjust values such as the bounds before continuing to paint. Clone makes a shallow copy.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// The arguments of DataGridViewCell.Paint bundled for IPaintableCell.PaintInternal. They are
    /// fields, so a cell may adjust them (for example shrink CellBounds) before painting on.
    /// </summary>
    public class CellPaintMethodArgs : ICloneable
    {
        /// <summary>
        /// The Graphics belongs to the paint call and is shared, not owned, by this object.
        /// </summary>
        public Graphics Graphics;
        public Rectangle ClipBounds;
        public Rectangle CellBounds;
        public int RowIndex;
        public DataGridViewElementStates CellState;
        public object Value;
        public object FormattedValue;
        public string ErrorText;
        public DataGridViewCellStyle DgvCellStyle;
        public DataGridViewAdvancedBorderStyle DgvAdvancedBorderStyle;
        public DataGridViewPaintParts PaintParts;

        public CellPaintMethodArgs(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle dgvCellStyle, DataGridViewAdvancedBorderStyle dgvAdvancedBorderStyle,
            DataGridViewPaintParts paintParts)
        {
            Graphics = graphics;
            ClipBounds = clipBounds;
            CellBounds = cellBounds;
            RowIndex = rowIndex;
            CellState = cellState;
            Value = value;
            FormattedValue = formattedValue;
            ErrorText = errorText;
            DgvCellStyle = dgvCellStyle;
            DgvAdvancedBorderStyle = dgvAdvancedBorderStyle;
            PaintParts = paintParts;
        }

        public object Clone()
        {
            // MemberwiseClone copies struct fields such as the Rectangles, so changing CellBounds
            // on a clone leaves the original alone; reference fields like Graphics, DgvCellStyle
            // and DgvAdvancedBorderStyle stay shared between both objects.
            return MemberwiseClone();
        }
    }
}
