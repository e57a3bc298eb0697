/*
 * A combo box grid column whose cell draws its own drop-down look when visual styles are on. The
 * cell hands painting to GridUtils.CellPaint, passing itself as the IPaintableCell, and
 * PaintInternal is its entry point for that painting. PaintInternal fills the background, lets the
 * stock cell draw only the border, draws a themed push button over the cell (hot while the cursor
 * is over it) and then a small black arrow near its right edge. Without visual styles it falls
 * back to the stock combo box painting. Clipboard text and preferred size are exposed through
 * public wrappers, and clipboard text is built by ExportUtils from the edited formatted value.
 */
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class GridViewComboBoxColumn : GridViewColumn
    {
        /// <summary>
        /// Passing a DataGridViewComboBoxColumnEx to the base makes the underlying WinForms column
        /// create DataGridViewComboBoxCellEx cells.
        /// </summary>
        public GridViewComboBoxColumn() : base(new DataGridViewComboBoxColumnEx())
        {
        }

        /// <summary>
        /// The cast uses "as", so it gives null if DataGridColumn holds some other column type, and
        /// Items would then throw.
        /// </summary>
        protected DataGridViewComboBoxColumnEx DGVComboColumn
        {
            get { return DataGridColumn as DataGridViewComboBoxColumnEx; }
        }

        /// <summary>
        /// The choices offered by every cell of this column live in the underlying WinForms combo
        /// column's collection.
        /// </summary>
        public DataGridViewComboBoxCell.ObjectCollection Items
        {
            get { return DGVComboColumn.Items; }
        }

        /// <summary>
        /// Combo cells never take part in cell dragging, unlike the command column, which always
        /// does.
        /// </summary>
        public override CellDragMode GetCellDragMode(int rowIndex)
        {
            return CellDragMode.Never;
        }

        protected class DataGridViewComboBoxColumnEx : DataGridViewComboBoxColumn
        {
            public DataGridViewComboBoxColumnEx()
            {
                // Every cell the column creates is cloned from this template, so each one paints
                // through the custom code below.
                CellTemplate = new DataGridViewComboBoxCellEx();
            }
        }

        protected class DataGridViewComboBoxCellEx : DataGridViewComboBoxCell, IPaintableCell
        {
            /// <summary>
            /// Size and placement of the drop-down arrow in pixels; the arrow is 8 wide and 4 high,
            /// with 5 pixels between it and the button's right edge.
            /// </summary>
            private const int ArrowWidth = 8;
            private const int ArrowRightMargin = 5;
            private const int ArrowHeight = 4;

            /// <summary>
            /// The renderer switches between this Normal element and the Hot one below, depending
            /// on whether the cursor is over the button.
            /// </summary>
            private static readonly System.Windows.Forms.VisualStyles.VisualStyleElement s_comboBoxButton =
                System.Windows.Forms.VisualStyles.VisualStyleElement.Button.PushButton.Normal;

            private static readonly System.Windows.Forms.VisualStyles.VisualStyleElement s_comboBoxHotButton =
                System.Windows.Forms.VisualStyles.VisualStyleElement.Button.PushButton.Hot;

            private System.Windows.Forms.VisualStyles.VisualStyleRenderer _visualStylesRenderer;

            /// <summary>
            /// Created lazily, once per cell, and reused. It is only reached from PaintInternal
            /// after Application.RenderWithVisualStyles was checked, which matters because the
            /// VisualStyleRenderer constructor throws when visual styles are unavailable.
            /// </summary>
            private System.Windows.Forms.VisualStyles.VisualStyleRenderer VisualStyleRenderer
            {
                get
                {
                    if (_visualStylesRenderer == null)
                    {
                        _visualStylesRenderer = new System.Windows.Forms.VisualStyles.VisualStyleRenderer(s_comboBoxButton);
                    }

                    return _visualStylesRenderer;
                }
            }

            /// <summary>
            /// Public pass-through to the protected GetClipboardContent override below, so code
            /// outside the cell can ask for its clipboard text.
            /// </summary>
            public object GetClipboardContentForCellInternal(
                int rowIndex,
                bool firstCell,
                bool lastCell,
                bool inFirstRow,
                bool inLastRow,
                string format)
            {
                return GetClipboardContent(rowIndex, firstCell, lastCell, inFirstRow, inLastRow, format);
            }

            protected override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds,
                System.Drawing.Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value,
                object formattedValue, string errorText, DataGridViewCellStyle dgvCellStyle,
                DataGridViewAdvancedBorderStyle dgvAdvancedBorderStyle, DataGridViewPaintParts paintParts)
            {
                GridUtils.CellPaint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue,
                    errorText, dgvCellStyle, dgvAdvancedBorderStyle, paintParts, this, this, true);
            }

            /// <summary>
            /// Public pass-through to the protected GetPreferredSize, for code outside the cell.
            /// </summary>
            public System.Drawing.Size GetPreferredSizeInternal(
                System.Drawing.Graphics graphics,
                DataGridViewCellStyle cellStyle,
                int rowIndex,
                System.Drawing.Size constraintSize)
            {
                return GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
            }

            public void PaintInternal(CellPaintMethodArgs args)
            {
                // The GridViewCellStyle is expected in the Tag of the WinForms style; its
                // BackColor is read when the background is filled.
                GridViewCellStyle style = args.DgvCellStyle.Tag as GridViewCellStyle;

                // The border style is replaced before either branch, so the stock painting and the
                // themed painting both use the grid's own borders.
                args.DgvAdvancedBorderStyle = GridUtils.GetDGVBorderStyle(style, args.DgvAdvancedBorderStyle);

                if (!Application.RenderWithVisualStyles)
                {
                    base.Paint(args.Graphics, args.ClipBounds, args.CellBounds, args.RowIndex, args.CellState, args.Value,
                        args.FormattedValue, args.ErrorText, args.DgvCellStyle, args.DgvAdvancedBorderStyle,
                        args.PaintParts);
                    return;
                }

                // The background is filled only when the caller asked for that paint part.
                if ((args.PaintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
                {
                    using (System.Drawing.Brush br = new System.Drawing.SolidBrush(style.BackColor))
                    {
                        args.Graphics.FillRectangle(br, args.CellBounds);
                    }
                }

                // Only the Border part is taken from the stock painting here. Its content,
                // selection and focus parts are not drawn in this branch, because the themed
                // button and arrow replace them.
                base.Paint(args.Graphics, args.ClipBounds, args.CellBounds, args.RowIndex, args.CellState, args.Value,
                    args.FormattedValue, args.ErrorText, args.DgvCellStyle, args.DgvAdvancedBorderStyle,
                    DataGridViewPaintParts.Border);

                // Worked example for a cell at (0,0,100,20): Inflate(-1,-1) gives (1,1,98,18).
                // Moving up gives (1,0,98,18), and the taller height gives (1,0,98,19). The button
                // is therefore inset 1 pixel at the sides and the bottom, but it touches the top
                // edge.
                System.Drawing.Rectangle buttonRect = args.CellBounds;

                buttonRect.Inflate(-1, -1);
                buttonRect.Y -= 1;
                buttonRect.Height += 1;


                // The cursor is converted to grid client coordinates, the same space as
                // cellBounds. The hot look only changes when the cell is repainted.
                System.Drawing.Point currentPosition = System.Windows.Forms.Cursor.Position;
                currentPosition = DataGridView.PointToClient(currentPosition);

                bool isContains = buttonRect.Contains(currentPosition);

                if (isContains)
                {
                    VisualStyleRenderer.SetParameters(s_comboBoxHotButton);
                }
                else
                {
                    VisualStyleRenderer.SetParameters(s_comboBoxButton);
                }

                // The button rectangle is also used as the clip, so the themed button cannot draw
                // outside it.
                VisualStyleRenderer.DrawBackground(args.Graphics, buttonRect, buttonRect);

                ///                    -       /* Arrow location */
                ///              /* 5px margin*-->|   * Width=8,Height=4  */
                ///                                     
                ///          +________________________________+
                ///          |. . . . . . . . . . . . . . . .-v- <- ButtonBounds.Top+ButtonBounds.Height/2-2 
                ///          |. . . . . . . . . . . . . . . .^.|
                ///          |. . . . . . . . . . . . . . .<-V1->.|  <- Define nice 4px height arrow shape
                ///          |. . . . .p0  -   . . . . . . . . <- | ButtonBounds.Left + ButtonBounds.Width/2                   
                ///          |. . . . .-p0 R*<p1,p2-->. . . . . .|
                ///          |. . . . . . . . . . . . . . . . . .|  <- ButtonBounds.Bottom
                ///          +-------------------------------^^--+  <- ButtonBounds.Right = Right border of button
                ///                                          ||
                ///                                   *<-8-->|| <- Distance between right border and arrow-line
                ///
                System.Drawing.Rectangle arrowRect = new System.Drawing.Rectangle(
                    new System.Drawing.Point(
                        buttonRect.Right - ArrowWidth - ArrowRightMargin, 
                        buttonRect.Top + buttonRect.Height / 2 - ArrowHeight / 2),
                        new System.Drawing.Size(ArrowWidth, ArrowHeight));

                // Continuing the example, buttonRect (1,0,98,19) gives arrowRect X = 99-8-5 = 86
                // and Y = 0+19/2-2 = 7, so the rectangle is (86,7,8,4). The path runs from (86,7)
                // to (94,7), then down to (90,11), and closes back to (86,7), making a downward
                // triangle.
                System.Drawing.Drawing2D.GraphicsPath p = new System.Drawing.Drawing2D.GraphicsPath();
                p.AddLine(arrowRect.Left, arrowRect.Top, arrowRect.Right, arrowRect.Top);
                p.AddLine(arrowRect.Right, arrowRect.Top, (arrowRect.Left + arrowRect.Width / 2), arrowRect.Bottom);
                p.CloseFigure();
                args.Graphics.FillPath(System.Drawing.Brushes.Black, p);
            }

            /// <summary>
            /// The stock inherited style is computed first and then handed to
            /// GridUtils.GetInheritedStyle, which gives the style actually used for this row and
            /// column.
            /// </summary>
            public override DataGridViewCellStyle GetInheritedStyle(DataGridViewCellStyle inheritedCellStyle,
                int rowIndex, bool includeColors)
            {
                DataGridViewCellStyle baseStyle = base.GetInheritedStyle(inheritedCellStyle, rowIndex, includeColors);
                return GridUtils.GetInheritedStyle(baseStyle, rowIndex, DataGridView, ColumnIndex);
            }

            /// <summary>
            /// The edited formatted value is used, so the copied text is the displayed choice,
            /// including an edit not yet committed, rather than the raw cell value. The GridView is
            /// recovered from the grid's Tag.
            /// </summary>
            protected override object GetClipboardContent(int rowIndex, bool firstCell, bool lastCell, bool inFirstRow,
                bool inLastRow, string format)
            {
                GridView gridView = DataGridView.Tag as GridView;
                object value = GetEditedFormattedValue(rowIndex, DataGridViewDataErrorContexts.Formatting | DataGridViewDataErrorContexts.ClipboardContent);
                return ExportUtils.GetClipboardContentForCell(gridView, this, value, rowIndex, firstCell, lastCell, inFirstRow, inLastRow, format);
            }
        }
    }
}
