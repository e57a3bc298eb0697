/*
 * Puts text cells in the grid that are drawn with the grid's own cell styles. The public column
 * wraps a DataGridView column whose cell template is a DGVTextBoxCell, so each row's cells are of
 * that type. The cell hands painting to GridUtils.CellPaint, passing itself. Its PaintInternal
 * lets the base cell draw background and borders, then draws the text and image from the
 * GridViewCellStyle kept in the style's Tag. Edit type, preferred size, inherited style and
 * clipboard content are likewise worked out by GridUtils or ExportUtils, with the owning GridView
 * read from the DataGridView's Tag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Column of text cells: the formatted value is drawn with the cell's grid style, beside the
    /// image the grid finds for the cell. Editable unless ReadOnly; the editing control type can be
    /// supplied through GridView.EditingControlTypeNeeded.
    /// </summary>
    public class GridViewTextBoxColumn : GridViewColumn
    {
        /// <summary>
        /// Each column gets its own new DataGridView column and cell template, so no template is
        /// shared between grid columns.
        /// </summary>
        public GridViewTextBoxColumn()
            : this(new DGVTextBoxColumn())
        {
        }

        /// <summary>
        /// Lets a derived column supply its own DataGridView column, for instance one built on a
        /// derived cell template.
        /// </summary>
        protected GridViewTextBoxColumn(DGVTextBoxColumn dgvColumn)
            : base(dgvColumn)
        {
        }

        public override CellDragMode GetCellDragMode(int rowIndex)
        {
            // A read-only text cell can start a drag anywhere; an editable one only outside its
            // text, so a press on the text still starts editing.
            return ReadOnly ? CellDragMode.Always : CellDragMode.NotInContentBounds;
        }

        /// <summary>
        /// The DataGridView-side column; rows added to the grid copy its template, so their cells
        /// are DGVTextBoxCells.
        /// </summary>
        public class DGVTextBoxColumn : DataGridViewColumn
        {
            public DGVTextBoxColumn()
                : this(new DGVTextBoxCell())
            {
            }

            /// <summary>
            /// The template may be any DGVTextBoxCell subclass; its overrides then apply to every
            /// cell of the column.
            /// </summary>
            public DGVTextBoxColumn(DGVTextBoxCell dgvCellTemplate)
                : base(dgvCellTemplate)
            {
            }
        }

        public class DGVTextBoxCell : DataGridViewTextBoxCell, IPaintableCell
        {
            /// <summary>
            /// Gap in pixels between image and text, used both when measuring and when drawing so
            /// the measured size fits the painted layout.
            /// </summary>
            private const int ImageMargin = 2;

            public override Type EditType
            {
                // The base text-box edit type is passed along so GridUtils has it to choose from
                // or return.
                get { return GridUtils.GetCellEditType(DataGridView, OwningColumn, base.EditType); }
            }

            public object GetClipboardContentForCellInternal(int rowIndex, bool firstCell, bool lastCell, bool inFirstRow, bool inLastRow, string format)
            {
                // Public entry to the protected override below, so code outside the cell gets the
                // same export result.
                return GetClipboardContent(rowIndex, firstCell, lastCell, inFirstRow, inLastRow, format);
            }

            public Size GetPreferredSizeInternal(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
            {
                // Public entry to the protected override, so outside callers get the size that
                // includes the image room.
                return GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
            }

            /// <summary>
            /// Leaves room for the cell's image beside the text.
            /// </summary>
            protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
            {
                Size preferredSize = base.GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
                // With a negative row index there is no row to find an image for, so the base text
                // size is returned unchanged.
                if (rowIndex < 0)
                {
                    return preferredSize;
                }
                // The GridViewCellStyle is taken from the style's Tag; a plain style gives null
                // here.
                return GridUtils.AdjustPreferredSize(preferredSize, DataGridView, rowIndex, ColumnIndex, ImageMargin, cellStyle.Tag as GridViewCellStyle);
            }

            protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle dgvCellStyle, DataGridViewAdvancedBorderStyle dgvAdvancedBorderStyle, DataGridViewPaintParts paintParts)
            {
                // The cell is passed both as the cell being painted and as the IPaintableCell to
                // draw it.
                GridUtils.CellPaint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText,
                    dgvCellStyle, dgvAdvancedBorderStyle, paintParts, this, this, true);
            }

            /// <summary>
            /// The base paints background and borders; the text and image are drawn through the
            /// grid style, so theme and highlight changes to the style show. A cell being edited
            /// leaves its content to the editing control.
            /// </summary>
            public virtual void PaintInternal(CellPaintMethodArgs args)
            {
                GridView gridView = DataGridView.Tag as GridView;
                GridViewCellStyle cs = args.DgvCellStyle.Tag as GridViewCellStyle;
                // Border style is chosen before the branch, so cells without a grid style also get
                // GridUtils' borders.
                args.DgvAdvancedBorderStyle = GridUtils.GetDGVBorderStyle(cs, args.DgvAdvancedBorderStyle);

                // Without a grid style the base cell draws everything itself, text and selection
                // included.
                if (cs == null)
                {
                    base.Paint(args.Graphics, args.ClipBounds, args.CellBounds, args.RowIndex, args.CellState, args.Value,
                        args.FormattedValue, args.ErrorText, args.DgvCellStyle, args.DgvAdvancedBorderStyle, args.PaintParts);
                    return;
                }

                // Content and selection parts are removed so the base draws only the rest, and the
                // text is not drawn twice.
                base.Paint(args.Graphics, args.ClipBounds, args.CellBounds, args.RowIndex, args.CellState, args.Value,
                    args.FormattedValue, args.ErrorText, args.DgvCellStyle, args.DgvAdvancedBorderStyle,
                    GridUtils.RemoveContentAndSelectionPaintParts(args.PaintParts));

                Point currentCell = DataGridView.CurrentCellAddress;
                // Both tests are needed: the current cell may be merely selected, with no editing
                // control present.
                bool isInEditMode = currentCell.X == ColumnIndex && currentCell.Y == args.RowIndex && DataGridView.EditingControl != null;
                // A paint that asks only for background or borders draws no text.
                if (!isInEditMode && GridUtils.IsRenderingContent(args.PaintParts))
                {
                    // Text cells have no pressed or hot state, so the image is looked up for the
                    // None button state.
                    Image image = gridView.GetImageForCell(args.RowIndex, ColumnIndex, cs, GridViewButtonColumn.ButtonCellState.None);
                    // A formatted value that is not a string is passed as null text.
                    GridUtils.TextAndImageRender(args.Graphics, args.FormattedValue as string, args.DgvCellStyle.Font,
                        args.CellBounds, cs, ImageMargin, image);
                }
            }

            public override DataGridViewCellStyle GetInheritedStyle(DataGridViewCellStyle inheritedCellStyle, int rowIndex, bool includeColors)
            {
                // The base inheritance runs first; GridUtils then adjusts the result for this row
                // and column.
                DataGridViewCellStyle style = base.GetInheritedStyle(inheritedCellStyle, rowIndex, includeColors);
                return GridUtils.GetInheritedStyle(style, rowIndex, DataGridView, ColumnIndex);
            }

            protected override object GetClipboardContent(int rowIndex, bool firstCell, bool lastCell, bool inFirstRow, bool inLastRow, string format)
            {
                GridView gridView = DataGridView.Tag as GridView;
                // The edited formatted value is used, so a cell being edited exports the text
                // currently typed rather than the stored value.
                object value = GetEditedFormattedValue(rowIndex, DataGridViewDataErrorContexts.Formatting | DataGridViewDataErrorContexts.ClipboardContent);
                return ExportUtils.GetClipboardContentForCell(gridView, this, value, rowIndex, firstCell, lastCell, inFirstRow, inLastRow, format);
            }
        }
    }
}
