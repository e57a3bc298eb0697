/*
 * Defines an image column whose cells draw a single image. The image comes from the grid's
 * style-driven lookup when that yields one, and otherwise from the cell's formatted value when
 * that value is an Image. The inner column class fixes the value type to Image and clears the null
 * defaults. The inner cell class routes painting through GridUtils.CellPaint, returns content
 * bounds relative to the cell, sizes itself from the found image and the row height, and builds
 * clipboard content through ExportUtils. Each cell method finds its GridView through the
 * DataGridView's Tag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class GridViewImageColumn : GridViewColumn
    {
        public GridViewImageColumn()
            : base(new DGVImageColumnEx())
        {
        }
        protected GridViewImageColumn(DGVImageColumnEx dgvColumn)
            : base(dgvColumn)
        {
        }

        /// <summary>
        /// Every row reports CellDragMode.Always, whatever its value.
        /// </summary>
        public override CellDragMode GetCellDragMode(int rowIndex)
        {
            return CellDragMode.Always;
        }


        protected class DGVImageColumnEx : DataGridViewColumn
        {
            /// <summary>
            /// Cells for new rows are cloned from this DGVImageCellEx template.
            /// </summary>
            internal DGVImageColumnEx()
                : this(new DGVImageCellEx())
            {
            }

            protected DGVImageColumnEx(DGVImageCellEx dgvCellTemplate)
                : base(dgvCellTemplate)
            {
                //Don't allow null values -> else the Clipboard_CopyMode can lead to errrors.
                //This cell class does not provide a non null cell style itself.
                DefaultCellStyle.NullValue = null;
                DefaultCellStyle.DataSourceNullValue = null;
                ValueType = typeof(Image);
            }
        }
        protected class DGVImageCellEx : DataGridViewImageCell, IPaintableCell
        {
            private const int ImageMargin = 2;

            #region IPaintableCell implementation
            public object GetClipboardContentForCellInternal(int rowIndex, bool firstCell, bool lastCell, bool inFirstRow, bool inLastRow, string format)
            {
                return GetClipboardContent(rowIndex, firstCell, lastCell, inFirstRow, inLastRow, format);
            }
            #endregion

            protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
            {
                // Clears the passed style's null value on each format call, so a null cell value
                // formats to null instead of the style's null value. FindCellImage then finds no
                // image for it.
                cellStyle.NullValue = null;
                return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
            }
            public Size GetPreferredSizeInternal(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
            {
                // Measures from the same image the painter would draw. The formatted value is
                // computed here because FindCellImage falls back to it when the grid supplies no
                // image.
                GridView gridView = this.DataGridView.Tag as GridView;
                GridViewCellStyle gvStyle = cellStyle.Tag as GridViewCellStyle;

                object cellValue = GetValue(rowIndex);
                object formattedValue = GetFormattedValue(cellValue, rowIndex, ref cellStyle, null, null, DataGridViewDataErrorContexts.Formatting);
                Image image = FindCellImage(rowIndex, this.ColumnIndex, gridView, gvStyle, formattedValue);

                Size preferredSize;
                if (image == null)
                    // Mono's image cell sizes its raw value as an image: a value the style maps to images is measured as no image.
                    preferredSize = cellValue == null || cellValue is Image ? GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize) : Size.Empty;
                else
                {
                    // With an image, the width follows from the row height and the style's scaling
                    // mode. GridUtils receives the image size, the row height and the 2-pixel
                    // margin.
                    int h = gridView.GetRowHeight(rowIndex);
                    preferredSize = GridUtils.GetPreferredSizeForHeight(gvStyle.ImageScalingMode, new Size(image.Width, image.Height), h, ImageMargin);
                }
                return preferredSize;
            }
            protected override Rectangle GetContentBounds(Graphics graphics, DataGridViewCellStyle dgvCellStyle, int rowIndex)
            {
                GridView gridView = this.DataGridView.Tag as GridView;
                GridViewCellStyle cellStyle = dgvCellStyle.Tag as GridViewCellStyle;
                Image image = null;
                // If the image lookup throws, the error is logged and the bounds are measured with
                // no image.
                try
                {
                    image = FindCellImage(rowIndex, this.ColumnIndex, gridView, cellStyle, this.FormattedValue);
                }
                catch (Exception ex)
                {
                    //I have not been able to sort out what happens that this sometimes crashes. Doesn't really matter.
                    //It causes the tooltip to not being shown.
                    ClientStation.Log.ErrorFormat("Exception while retrieving formatted value for image cell: {0}", ex);
                }
                return GetContentBounds(graphics, dgvCellStyle, rowIndex, gridView, cellStyle, image);
            }

            protected Rectangle GetContentBounds(Graphics graphics, DataGridViewCellStyle dgvCellStyle, int rowIndex, GridView gridView, GridViewCellStyle cellStyle, Image image)
            {
                // Measurement runs in client coordinates, using the grid's bounds for this cell.
                Rectangle cellBounds = gridView.GetCellBounds(rowIndex, DataGridView.Columns.IndexOf(OwningColumn));
                Rectangle contentBounds = GridUtils.TextAndImageRenderAndMeasure(
                    graphics, null, dgvCellStyle.Font, cellBounds, cellStyle, ImageMargin, image, false, false, false, true);
                // Subtracting the cell origin makes the bounds cell-relative, as
                // DataGridViewCell.GetContentBounds returns them. Example: content at (105, 42) in
                // a cell at (100, 40) gives (5, 2).
                return new Rectangle(contentBounds.X - cellBounds.X, contentBounds.Y - cellBounds.Y, contentBounds.Width, contentBounds.Height);
            }

            protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle dgvCellStyle, DataGridViewAdvancedBorderStyle dgvAdvancedBorderStyle, DataGridViewPaintParts paintParts)
            {
                // Painting is handed to GridUtils.CellPaint, with this cell passed for both of its
                // cell arguments. PaintInternal holds the drawing this cell does itself.
                GridUtils.CellPaint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText,
                    dgvCellStyle, dgvAdvancedBorderStyle, paintParts, this, this, true);
            }

            public virtual void PaintInternal(CellPaintMethodArgs args)
            {
                GridView gridView = this.DataGridView.Tag as GridView;
                GridViewCellStyle cs = args.DgvCellStyle.Tag as GridViewCellStyle;
                Point currentCell = this.DataGridView.CurrentCellAddress;
                // Edit mode applies only when the current cell is this cell in this row and the
                // grid has an editing control. In that case the image is left unpainted.
                var isCurrentCell = currentCell.X == this.ColumnIndex && currentCell.Y == args.RowIndex;
                var isInEditMode = isCurrentCell && this.DataGridView.EditingControl != null;
                // Borders come from the GridViewCellStyle. base.Paint is limited to background and
                // borders by removing the content and selection parts, so the image drawn
                // afterwards is the only content.
                args.DgvAdvancedBorderStyle = GridUtils.GetDGVBorderStyle(cs,
                                    args.DgvAdvancedBorderStyle);
                base.Paint(args.Graphics, args.ClipBounds,
                      args.CellBounds, args.RowIndex, args.CellState, args.Value,
                      args.FormattedValue, args.ErrorText, args.DgvCellStyle,
                      args.DgvAdvancedBorderStyle,
                      GridUtils.RemoveContentAndSelectionPaintParts(args.PaintParts));

                if (!isInEditMode)
                {
                    if (GridUtils.IsRenderingContent(args.PaintParts))
                    {
                        var image = FindCellImage(args.RowIndex, this.ColumnIndex, gridView, cs, args.FormattedValue);
                        GridUtils.TextAndImageRender(args.Graphics, null, args.DgvCellStyle.Font, args.CellBounds, cs,
                                                     ImageMargin, image);
                    }
                }
            }

            public override DataGridViewCellStyle GetInheritedStyle(DataGridViewCellStyle inheritedCellStyle, int rowIndex, bool includeColors)
            {
                // Row -1 yields null instead of a style. Other rows take the base style and let
                // GridUtils combine it with the grid's style for this cell.
                if (rowIndex == -1)
                    return null;
                DataGridViewCellStyle dgvStyle = base.GetInheritedStyle(inheritedCellStyle, rowIndex, includeColors);
                return GridUtils.GetInheritedStyle(dgvStyle, rowIndex, this.DataGridView, this.ColumnIndex);
            }

            protected override object GetClipboardContent(int rowIndex, bool firstCell, bool lastCell, bool inFirstRow, bool inLastRow, string format)
            {
                GridView gridView = this.DataGridView.Tag as GridView;
                // Clipboard export reads the edited formatted value with the formatting and
                // clipboard contexts and leaves the output format to ExportUtils.
                // GetClipboardContentForCellInternal exposes this protected method to callers
                // outside the cell.
                const DataGridViewDataErrorContexts errorContext = DataGridViewDataErrorContexts.Formatting | DataGridViewDataErrorContexts.ClipboardContent;
                object value = this.GetEditedFormattedValue(rowIndex, errorContext);
                return ExportUtils.GetClipboardContentForCell(gridView, this, value, rowIndex, firstCell, lastCell, inFirstRow, inLastRow, format);
            }

            private Image FindCellImage(int rowIndex, int columnIndex, GridView gridView, GridViewCellStyle gridViewCellStyle, object formattedValue)
            {
                // The grid's image for this cell, looked up with the None button state, takes
                // precedence. The formatted value is used only when no such image exists and the
                // row index lies inside the grid's rows.
                Image image = gridView.GetImageForCell(rowIndex, columnIndex, gridViewCellStyle, GridViewButtonColumn.ButtonCellState.None);
                if (image == null && rowIndex > -1 && rowIndex < this.DataGridView.RowCount)
                {
                    image = formattedValue as Image;
                }
                return image;
            }
        }
    }
}
