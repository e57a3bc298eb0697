/*
 * Header cell for GridView columns that takes its look from a GridViewColumnHeaderStyle, computed
 * through the owning GridView when the cell style's Tag does not carry one. GetPreferredSize
 * measures the header text and adds room for a sort glyph and for padding. Paint either hands the
 * whole cell to GridUtils.CellPaint or, for a GridViewGroupedColumn when the view model has no
 * grouping, paints one sub-header for each visible nested column. PaintInternal draws the
 * background and borders through the base class, then the text, and a triangular sort glyph in a
 * strip kept free at the right.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class GridViewColumnHeaderCell : DataGridViewColumnHeaderCell, IPaintableCell
    {
        /// <summary>
        /// The wrapper column this header belongs to, set once in the constructor.
        /// </summary>
        readonly private GridViewColumn _column;

        internal GridViewColumnHeaderCell(GridViewColumn column)
        {
            _column = column;
        }

        public GridViewColumn Column
        {
            get
            {
                return _column;
            }
        }

        /// <summary>
        /// Public pass-through so other grid code can reach the protected GetPreferredSize.
        /// </summary>
        public Size GetPreferredSizeInternal(System.Drawing.Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
        {
            return GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
        }

        private static readonly Size s_glyphPadding = new Size(4, 4);
        private static readonly Size s_glyphSize = new Size(7, 5);
        /// <summary>
        /// Room a sort glyph takes: 7 + 4 = 11 pixels wide and 5 + 4 = 9 tall.
        /// </summary>
        private static readonly Size s_glyphRequiredSize = s_glyphPadding + s_glyphSize;

        /// <summary>
        /// Added twice to the measured size, so 6 pixels in each direction.
        /// </summary>
        private static readonly Size s_padding = new Size(3, 3);

        protected override System.Drawing.Size GetPreferredSize(System.Drawing.Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, System.Drawing.Size constraintSize)
        {
            GridView gridView = this.DataGridView.Tag as GridView;

            // A style already built from a GridViewStyle is used as it is. Otherwise the computed
            // header style is folded into the given cell style, so the measurement uses the
            // header's font.
            GridViewStyle columnStyle = cellStyle.Tag as GridViewStyle;
            if (columnStyle == null && gridView != null)
            {
                GridViewColumnHeaderStyle gvStyle = gridView.ComputeHeaderCellStyle(this.OwningColumn.Index);
                if (gvStyle != null)
                {
                    cellStyle = gvStyle.CreateDGVCellStyle(cellStyle);
                }
            }

            // Measures on a single line, counting trailing spaces and without clipping, so the
            // width covers the whole header text.
            StringFormatFlags stringFormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
            StringFormat stringFormat = new StringFormat(stringFormatFlags, System.Globalization.CultureInfo.CurrentCulture.LCID);
            stringFormat.SetDigitSubstitution(System.Globalization.CultureInfo.CurrentCulture.LCID, StringDigitSubstitute.None);

            stringFormat.Trimming = StringTrimming.None;
            stringFormat.Alignment = StringAlignment.Near;
            stringFormat.LineAlignment = StringAlignment.Near;

            CharacterRange[] ranges = new CharacterRange[] { new CharacterRange(0, OwningColumn.HeaderText.Length) };
            stringFormat.SetMeasurableCharacterRanges(ranges);
            Region[] regions = graphics.MeasureCharacterRanges(OwningColumn.HeaderText, cellStyle.Font, Rectangle.Empty, stringFormat);
            RectangleF bounds = (regions.Length > 0) ? regions[0].GetBounds(graphics) : RectangleF.Empty;

            // Right and bottom edges of the measured region, cut to whole pixels: bounds at X=1.5
            // with width 48.7 give a width of 50.
            Size size = new Size((int)(bounds.X + bounds.Width), (int)(bounds.Y + bounds.Height));

            // Example: a sortable header measured at 50 by 13 grows to 61 by 13, and the padding
            // then makes it 67 by 19.
            if (OwningColumn.SortMode != DataGridViewColumnSortMode.NotSortable)
            {
                // s_glyphRequiredSize.Width is a horizontal aggregate of s_glyphSize.Width and the default DataGridViewCellStyle.Padding.
                size.Width += s_glyphRequiredSize.Width;
                if (size.Height < s_glyphRequiredSize.Height)
                {
                    size.Height = s_glyphRequiredSize.Height;
                }
            }

            size += GridViewColumnHeaderCell.s_padding;
            size += GridViewColumnHeaderCell.s_padding;

            return size;
        }

        #region BASE Methods to Override
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            GridView gridView = this.DataGridView.Tag as GridView;

            GridViewColumnHeaderStyle thisColumnHeaderStyle = cellStyle.Tag as GridViewColumnHeaderStyle;
            if (thisColumnHeaderStyle == null)
            {
                // This path needs the DataGridView's Tag to be its GridView.
                thisColumnHeaderStyle = gridView.ComputeHeaderCellStyle(this.ColumnIndex);
                cellStyle = thisColumnHeaderStyle.CreateDGVCellStyle(cellStyle);

            }
            GridViewGroupedColumn groupedColumn = this.Column as GridViewGroupedColumn;

            // With no view model, noGrouping is false and the cell paints in the ordinary way.
            bool noGrouping = gridView.ViewModel != null && (gridView.ViewModel.GroupDescriptions == null || gridView.ViewModel.GroupDescriptions.Count == 0);
            if (groupedColumn != null && noGrouping) // (band headers at levels that have been grouped on are redundant)
            {
                GridViewColumnHeaderStyle groupColumnContainerStyle = gridView.ComputeHeaderCellStyle(groupedColumn.DataGridViewColumn.Index);

                foreach (GridViewColumn column in groupedColumn.VisibleColumns)
                {
                    // Each nested header is painted in its own display rectangle, cut down to this
                    // cell, so nothing is painted outside the cell's bounds.
                    Rectangle nestedColumnCellBounds = groupedColumn.GetNestedColumnDisplayRectangle(column);
                    Rectangle clipBoundsForNestedColumnCell = cellBounds;
                    clipBoundsForNestedColumnCell.Intersect(nestedColumnCellBounds);

                    // The container's style is cloned, so merging the nested column's header style
                    // leaves the container's style unchanged.
                    GridViewColumnHeaderStyle nestedColumnCellCellStyle = (groupColumnContainerStyle.Clone() as GridViewColumnHeaderStyle);
                    nestedColumnCellCellStyle.Merge(column.HeaderStyle);

                    DataGridView dgv = gridView.DataGridView;
                    // Built from a copy of the grid's default cell style, not this cell's style,
                    // so the nested header does not inherit this cell's settings.
                    DataGridViewCellStyle dgvCellStyle = new DataGridViewCellStyle(dgv.DefaultCellStyle);
                    dgvCellStyle = nestedColumnCellCellStyle.CreateDGVCellStyle(dgvCellStyle);
                    // The clipped rectangle serves as both clip and cell bounds, and the nested
                    // column's header text serves as both value and formatted value.
                    GridUtils.CellPaint(graphics, clipBoundsForNestedColumnCell, clipBoundsForNestedColumnCell, rowIndex, cellState,
                        column.HeaderText, column.HeaderText, errorText, dgvCellStyle, advancedBorderStyle,
                        paintParts, this, this, true);
                }
            }
            else
            {
                GridUtils.CellPaint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts, this, this, true);
            }
        }

        public void PaintInternal(CellPaintMethodArgs args)
        {
            // A nested heading in a group row comes with that row's cell style: its text takes the header's own.
            GridViewColumnHeaderStyle thisColumnHeaderStyle = args.DgvCellStyle.Tag as GridViewColumnHeaderStyle ?? ((GridView)DataGridView.Tag).ComputeHeaderCellStyle(ColumnIndex);

            Rectangle cellBounds = args.CellBounds;

            // When a glyph shows, the text gets 11 pixels less width, which keeps it out of the
            // glyph's strip.
            if (this.SortGlyphDirection != SortOrder.None)
            {
                // s_glyphRequiredSize.Width is a horizontal aggregate of s_glyphSize.Width and the default DataGridViewCellStyle.Padding.
                cellBounds.Width -= GridViewColumnHeaderCell.s_glyphRequiredSize.Width;
            }

            // Any left or right border that is not None becomes Outset; the top and bottom borders
            // pass through as given.
            DataGridViewAdvancedBorderStyle advancedBorderStyle = new DataGridViewAdvancedBorderStyle();
            if (args.DgvAdvancedBorderStyle.Left != DataGridViewAdvancedCellBorderStyle.None)
            {
                advancedBorderStyle.Left = DataGridViewAdvancedCellBorderStyle.Outset;
            }
            if (args.DgvAdvancedBorderStyle.Right != DataGridViewAdvancedCellBorderStyle.None)
            {
                advancedBorderStyle.Right = DataGridViewAdvancedCellBorderStyle.Outset;

            }

            advancedBorderStyle.Top = args.DgvAdvancedBorderStyle.Top;
            advancedBorderStyle.Bottom = args.DgvAdvancedBorderStyle.Bottom;

            // The base class paints with no value and without the content and selection parts, so
            // it draws only background and borders, across the full args.CellBounds rather than
            // the narrowed rectangle.
            base.Paint(args.Graphics, args.ClipBounds, args.CellBounds, args.RowIndex, args.CellState, null, null,
                args.ErrorText, args.DgvCellStyle, advancedBorderStyle, GridUtils.RemoveContentAndSelectionPaintParts(args.PaintParts));

            if (GridUtils.IsRenderingContent(args.PaintParts))
            {
                // The text is placed in the narrowed bounds computed above.
                GridUtils.TextAndImageRender(args.Graphics, args.FormattedValue as string, args.DgvCellStyle.Font, cellBounds, thisColumnHeaderStyle, 2, null);

                if (this.SortGlyphDirection != SortOrder.None)
                {
                    Graphics g = args.Graphics;

                    // The glyph is centered on the full cell height: for Y=0 and Height=24, y1 =
                    // 12 - 2 = 10 and y2 = 14. x lies 11 pixels left of the right edge, inside the
                    // strip taken from the text.
                    int y1 = args.CellBounds.Y + args.CellBounds.Height / 2 - GridViewColumnHeaderCell.s_glyphSize.Height / 2;
                    int y2 = args.CellBounds.Y + args.CellBounds.Height / 2 + GridViewColumnHeaderCell.s_glyphSize.Height / 2;
                    int x = args.CellBounds.Right - GridViewColumnHeaderCell.s_glyphSize.Width - s_glyphPadding.Width;

                    Point[] points;
                    // Descending draws a downward triangle with its flat side at y1 + 2 and its
                    // point at y2 + 2. Otherwise an upward triangle sits on y2 + 1 with its point
                    // at y1, and its left corner reaches one pixel further left.
                    if (this.SortGlyphDirection == SortOrder.Descending)
                    {
                        points = new Point[]{
                                new Point(x, y1 + 2),
                                new Point(x + GridViewColumnHeaderCell.s_glyphSize.Width, y1 + 2),
                                new Point(x + GridViewColumnHeaderCell.s_glyphSize.Width / 2, y2 + 2)
                                };

                    }
                    else
                    {
                        points = new Point[]{
                                new Point(x - 1, y2 + 1),
                                new Point(x + GridViewColumnHeaderCell.s_glyphSize.Width, y2 + 1),
                                new Point(x + GridViewColumnHeaderCell.s_glyphSize.Width / 2, y1)
                                };
                    }

                    using (Brush b = new SolidBrush(SystemColors.ControlDark))
                    {
                        args.Graphics.FillPolygon(b, points);

                    }
                }
            }

        }

        public object GetClipboardContentForCellInternal(int rowIndex, bool firstCell, bool lastCell, bool inFirstRow, bool inLastRow, string format)
        {
            // Public pass-through to the protected GetClipboardContent.
            return GetClipboardContent(rowIndex, firstCell, lastCell, inFirstRow, inLastRow, format);
        }

        protected override object GetClipboardContent(int rowIndex, bool firstCell, bool lastCell, bool inFirstRow, bool inLastRow, string format)
        {
            GridView gridView = this.DataGridView.Tag as GridView;
            // The header text is the value whatever row index is passed in; ExportUtils shapes it
            // for the requested format.
            object value = this.OwningColumn.HeaderText;
            return Dalneza.FrontEnd.ClientStation.Controls.Grid.View.ExportUtils.GetClipboardContentForCell(gridView, this, value, rowIndex, firstCell, lastCell, inFirstRow, inLastRow, format);
        }


        #endregion
    }
}
