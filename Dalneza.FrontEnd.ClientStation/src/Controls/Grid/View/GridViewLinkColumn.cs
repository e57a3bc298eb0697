/*
 * Defines a link-style column whose cells draw underlined text with an optional image, in the
 * column's LinkColor unless the row is selected. When their content is clicked, the cells raise
 * LinkClicked with the row's view-model item. The GridViewLinkColumn holds its DataGridViewColumn
 * as DataGridColumn, and the constructors store the GridViewLinkColumn in that column's Tag. The
 * cells read this Tag back to find LinkColor and to raise the event. Sizing, content bounds, style
 * inheritance and clipboard export go through GridUtils, ExportUtils and the GridView found in the
 * DataGridView's Tag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class GridViewLinkColumn : GridViewColumn
    {
        private Color _linkColor = Color.Blue;

        public GridViewLinkColumn()
            : base(new DGVLinkColumn())
        {
            // Cells reach this object through OwningColumn.Tag. Without it, OnContentClick and
            // PaintInternal cannot find the column.
            DataGridColumn.Tag = this;
        }
        protected GridViewLinkColumn(DataGridViewColumn columnType)
            : base(columnType)
        {
            // Subclasses that supply their own DataGridViewColumn get the same Tag link.
            DataGridColumn.Tag = this;
        }

        [Category("Appearance")]
        [DefaultValue(typeof(Color), "Blue")]
        public Color LinkColor
        {
            get { return _linkColor; }
            // Color.Empty turns the link color off, so the text keeps the cell style's fore color.
            set { _linkColor = value; }
        }

        public event EventHandler<CellEventArgs> LinkClicked;
        protected void OnLinkClicked(CellEventArgs args)
        {
            LinkClicked.SafeInvoke(this, args);
        }
        /// <summary>
        /// Every row reports CellDragMode.Always.
        /// </summary>
        public override CellDragMode GetCellDragMode(int rowIndex)
        {
            return CellDragMode.Always;
        }

        protected class DGVLinkColumn : DataGridViewColumn
        {
            internal DGVLinkColumn()
                : base(new DGVLinkCell())
            {
            }
        }
        protected class DGVLinkCell : DataGridViewLinkCell, IPaintableCell
        {
            private const int ImageMargin = 2;
            /// <summary>
            /// Exposes the protected preferred size, which is adjusted by GridUtils below.
            /// </summary>
            public Size GetPreferredSizeInternal(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
            {
                return GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
            }

            #region IPaintableCell implementation
            public object GetClipboardContentForCellInternal(int rowIndex, bool firstCell, bool lastCell, bool inFirstRow, bool inLastRow, string format)
            {
                return GetClipboardContent(rowIndex, firstCell, lastCell, inFirstRow, inLastRow, format);
            }
            #endregion

            protected override Rectangle GetContentBounds(Graphics graphics, DataGridViewCellStyle dgvCellStyle, int rowIndex)
            {
                object value = GetValue(rowIndex);
                object formattedValue = GetFormattedValue(value, rowIndex, ref dgvCellStyle, null, null, DataGridViewDataErrorContexts.Formatting);
                // The text comes from the formatted value, so a non-string value is measured as no
                // text.
                string text = formattedValue as string;

                GridViewCellStyle cellStyle = dgvCellStyle.Tag as GridViewCellStyle;
                GridView gridView = this.DataGridView.Tag as GridView;
                Rectangle cellBounds = DataGridView.GetCellDisplayRectangle(ColumnIndex, rowIndex, false);
                // Moving the cell rectangle to the origin makes the measured bounds cell-relative
                // directly. Example: a cell displayed at (100, 40, 80, 20) is measured as (0, 0,
                // 80, 20).
                cellBounds.X = 0;
                cellBounds.Y = 0;
                // Uses the two-argument image lookup, unlike painting, which passes the style and
                // the None button state.
                Image image = gridView.GetImageForCell(rowIndex, ColumnIndex);
                Rectangle borderAndPaddingBounds = GridUtils.TextAndImageRenderAndMeasure(
                    graphics, text, dgvCellStyle.Font, cellBounds, cellStyle, ImageMargin, image, false, false, true, false);
                return borderAndPaddingBounds;
            }
            protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
            {
                Size defaultPreferredSize = base.GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
                // The base link-cell size goes to GridUtils.AdjustPreferredSize, together with the
                // grid, row, column, the 2-pixel margin and the GridViewCellStyle.
                return GridUtils.AdjustPreferredSize(defaultPreferredSize, DataGridView, rowIndex, ColumnIndex,
                    ImageMargin, cellStyle.Tag as GridViewCellStyle);
            }

            protected override void OnContentClick(DataGridViewCellEventArgs e)
            {
                GridViewLinkColumn.DGVLinkColumn dgvColumn = this.OwningColumn as GridViewLinkColumn.DGVLinkColumn;
                GridViewLinkColumn column = dgvColumn.Tag as GridViewLinkColumn;
                GridView gridView = this.DataGridView.Tag as GridView;
                IGridItem gridItem = gridView.ViewModel.DisplayList[this.RowIndex] as IGridItem;
                // The event carries the column's name, the view-model item at this row and the row
                // index. It is raised before the base link-cell click handling runs.
                column.OnLinkClicked(new CellEventArgs {ColumnName = column.Name, GridItem = gridItem, RowIndex = this.RowIndex});
                base.OnContentClick(e);
            }

            protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle dgvCellStyle, DataGridViewAdvancedBorderStyle dgvAdvancedBorderStyle, DataGridViewPaintParts paintParts)
            {
                // Painting goes through GridUtils.CellPaint, with this cell passed for both of its
                // cell arguments.
                GridUtils.CellPaint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText,
                    dgvCellStyle, dgvAdvancedBorderStyle, paintParts, this, this, true);
            }

            public void PaintInternal(CellPaintMethodArgs args)
            {
                GridView gridView = this.DataGridView.Tag as GridView;
                GridViewCellStyle cs = args.DgvCellStyle.Tag as GridViewCellStyle;
                GridViewLinkColumn column = OwningColumn.Tag as GridViewLinkColumn;
                // Borders come from the GridViewCellStyle. base.Paint draws background and borders
                // only, with content and selection removed, so the link text and image are drawn
                // here.
                args.DgvAdvancedBorderStyle = GridUtils.GetDGVBorderStyle(cs, args.DgvAdvancedBorderStyle);
                base.Paint(args.Graphics, args.ClipBounds,
                      args.CellBounds, args.RowIndex, args.CellState, args.Value,
                      args.FormattedValue, args.ErrorText, args.DgvCellStyle,
                      args.DgvAdvancedBorderStyle, GridUtils.RemoveContentAndSelectionPaintParts(args.PaintParts));
                args.CellBounds.Inflate(-ImageMargin, -ImageMargin);
                if (GridUtils.IsRenderingContent(args.PaintParts))
                {
                    var text = args.FormattedValue as string;
                    Image image = gridView.GetImageForCell(args.RowIndex, this.ColumnIndex, cs, GridViewButtonColumn.ButtonCellState.None);

                    // The underlined font is derived from the cell font and is disposed once the
                    // text is drawn.
                    using (Font cellFont = new Font(args.DgvCellStyle.Font, FontStyle.Underline))
                    {
                        // Selected rows keep the style's fore color. Otherwise a non-empty
                        // LinkColor is written into the GridViewCellStyle before rendering.
                        if (column.LinkColor != Color.Empty && !gridView.IsRowSelected(args.RowIndex))
                            cs.ForeColor = column.LinkColor;
                        GridUtils.TextAndImageRender(args.Graphics, text, cellFont, args.CellBounds, cs,
                            ImageMargin, image);
                    }
                }
            }
            public override DataGridViewCellStyle GetInheritedStyle(DataGridViewCellStyle inheritedCellStyle, int rowIndex, bool includeColors)
            {
                DataGridViewCellStyle dgvStyle = base.GetInheritedStyle(inheritedCellStyle, rowIndex, includeColors);
                GridView gridView = this.DataGridView.Tag as GridView;
                // A base style that already carries a style in its Tag is returned unchanged.
                // Otherwise the view model computes the style for this cell, and it is turned into
                // a DataGridViewCellStyle built on the base one.
                if (dgvStyle.Tag == null && gridView != null)
                {
                    //get style from ViewModel 
                    var gvStyle = gridView.ComputeCellStyle(ColumnIndex, rowIndex);
                    dgvStyle = gvStyle.CreateDGVCellStyle(dgvStyle);
                }
                return dgvStyle;
            }
            protected override object GetClipboardContent(int rowIndex, bool firstCell, bool lastCell, bool inFirstRow, bool inLastRow, string format)
            {
                GridView gridView = this.DataGridView.Tag as GridView;
                const DataGridViewDataErrorContexts errorContext = DataGridViewDataErrorContexts.Formatting | DataGridViewDataErrorContexts.ClipboardContent;
                // Clipboard content uses the edited formatted value, read with the formatting and
                // clipboard contexts, and ExportUtils builds the output.
                object value = this.GetEditedFormattedValue(rowIndex, errorContext);
                return ExportUtils.GetClipboardContentForCell(gridView, this, value, rowIndex, firstCell, lastCell, inFirstRow, inLastRow, format);
            }
        }
    }
}
