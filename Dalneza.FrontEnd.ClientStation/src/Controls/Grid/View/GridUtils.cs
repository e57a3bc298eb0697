using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public static class GridUtils
    {
        /// <summary>
        /// Steps down through s_fontSizes. Above the largest table size it first drops 2 points per
        /// step: 30 with 2 steps gives 28, then 26, and since 26 is still above 21.75 the method
        /// returns 21.75.
        /// </summary>
        public static float GetSmallerFontSize(float currentSize, int numSteps)
        {
            // When the steps run out above the table, line 26 returns the table maximum. When it
            // drops below the maximum with steps left, the table walk below uses the rest: 24 with
            // 3 steps goes 22, 20, then 18.
            while (numSteps > 0 && currentSize > s_fontSizes[s_fontSizes.Length - 1])
            {
                --numSteps;
                currentSize -= 2;
            }

            if (numSteps == 0 && currentSize > s_fontSizes[s_fontSizes.Length - 1])
            {
                return s_fontSizes[s_fontSizes.Length - 1];
            }

            // Walks the table from largest to smallest and counts only entries strictly below
            // currentSize, so 12 with 1 step gives 11.25. With numSteps of 0 or less the countdown
            // never reaches 0, and the method falls through to the smallest size, 7.
            for (var i = s_fontSizes.Length - 1; i >= 0; --i)
            {
                var sz = s_fontSizes[i];
                if (sz < currentSize)
                {
                    if (--numSteps == 0)
                    {
                        return sz;
                    }
                }
            }

            // Reached when there are more steps than smaller table entries, so the result never
            // goes below the smallest size.
            return s_fontSizes[0];
        }

        /// <summary>
        /// Counts only table entries strictly above currentSize: 12 with 1 step gives 14.25, and 12
        /// with 2 steps gives 15.75. More steps than larger entries, or numSteps of 0 or less,
        /// returns the largest size, 21.75.
        /// </summary>
        public static float GetLargerFontSize(float currentSize, int numSteps)
        {
            for (var i = 0; i < s_fontSizes.Length; i++)
            {
                var sz = s_fontSizes[i];
                if (sz > currentSize)
                {
                    if (--numSteps == 0)
                    {
                        return sz;
                    }
                }
            }

            return s_fontSizes[s_fontSizes.Length - 1];
        }

        /// <summary>
        /// Returns the display rectangle of a column, whether or not
        /// it is in the current scrolled display area.
        /// </summary>
        private static Rectangle GetColumnOffscreenDisplayRectangle(DataGridView dgv, int columnIndex)
        {
            // Now I need to get the coordinates of the columns that I am spanning.
            int colMinDisplayIndex = dgv.Columns[columnIndex].DisplayIndex;
            // The rectangle of the first scrolled-in column is shifted left by its hidden width.
            // That gives the x of its true left edge, and other columns are measured from there.
            var firstcolRect = dgv.GetColumnDisplayRectangle(dgv.FirstDisplayedScrollingColumnIndex, false);
            firstcolRect.X -= dgv.FirstDisplayedScrollingColumnHiddenWidth;
            int firstcolMinDisplayIndex = dgv.Columns[dgv.FirstDisplayedScrollingColumnIndex].DisplayIndex;
            int colLeft = firstcolRect.X;
            // For a column scrolled off to the left, colLeft starts at the first column's right
            // edge and takes off the widths of it and of each visible column before it, down to
            // the target. The result is left of the first column's true left edge.
            if (colMinDisplayIndex < firstcolMinDisplayIndex)
            {
                var cursorCol = dgv.Columns[dgv.FirstDisplayedScrollingColumnIndex];
                colLeft = firstcolRect.X + cursorCol.Width;
                // This walks by GetPreviousColumn, which only returns visible columns. Each width
                // taken off moves the left edge one column further left.
                while (cursorCol.Index >= columnIndex)
                {
                    colLeft -= cursorCol.Width;
                    cursorCol = dgv.Columns.GetPreviousColumn(cursorCol, DataGridViewElementStates.Visible,
                        DataGridViewElementStates.None);
                }
            }
            else if (colMinDisplayIndex > firstcolMinDisplayIndex)
            {
                // For a column to the right, the widths of the visible columns from the first
                // displayed one up to the target are added.
                var orderedCol = dgv.Columns[dgv.FirstDisplayedScrollingColumnIndex];
                while (orderedCol.Index != columnIndex)
                {
                    colLeft += orderedCol.Width;
                    orderedCol = dgv.Columns.GetNextColumn(orderedCol, DataGridViewElementStates.Visible,
                        DataGridViewElementStates.None);
                }
            }

            // Only Y and Height are kept from the framework rectangle. X and Width are replaced
            // because the framework gives an empty rectangle for columns that are not displayed.
            var rect = dgv.GetColumnDisplayRectangle(columnIndex, false);
            rect.X = colLeft;
            rect.Width = dgv.Columns[columnIndex].Width;
            return rect;
        }

        /// <summary>
        /// Finds the visible column to the left whose span reaches over this cell. The cell itself
        /// counts as span 1, so the previous column needs a span of at least 2, the one before it
        /// at least 3, and so on. Returns columnIndex when no provider is set or no column covers
        /// it.
        /// </summary>
        internal static int GetCoveringCellIndex(int rowIndex, int columnIndex, DataGridView dgv, GridView gridView)
        {
            int i = columnIndex;
            int column_span = 1;
            var spanProvider = gridView.ColSpanProvider;
            DataGridViewColumn col = dgv.Columns[columnIndex];
            if (spanProvider != null)
            {
                // The walk goes on until GetPreviousColumn returns null, so it checks every
                // visible column to the left. The first one that reaches far enough wins.
                while (col != null)
                {
                    ++column_span;
                    col = dgv.Columns.GetPreviousColumn(col, DataGridViewElementStates.Visible, DataGridViewElementStates.None);
                    int dummyColSpan;
                    if (col != null && spanProvider.GetCellColumnSpan(rowIndex, col.Index, out dummyColSpan) >= column_span)
                    {
                        return col.Index;
                    }
                }
            }

            return i;
        }

        /// <summary>
        /// Renders things ourselves.
        /// </summary>
        /// <param name="graphics">The canvas</param>
        /// <param name="clipBounds">The clip bounds as passed by the DataGridView to the Cell Paint method</param>
        /// <param name="cellBounds">Either the cell's bounds as passed by the DataGridView to the Cell Paint method, or a span over many columns</param>
        /// <param name="rowIndex">The row index of the cell</param>
        /// <param name="cellState">Cell state as passed by the DataGridView to the Cell Paint method</param>
        /// <param name="value">Value as passed by the DataGridView to the Cell Paint method</param>
        /// <param name="formattedValue"></param>
        /// <param name="errorText"></param>
        /// <param name="dgvCellStyle">Cell style as passed by the DataGridView to the Cell Paint method</param>
        /// <param name="dgvAdvancedBorderStyle">Advanced border style as passed by the DataGridView to the Cell Paint method</param>
        /// <param name="paintParts">paintParts passed to the Cell Paint method</param>
        /// <param name="cell">The cell that the Cell Paint method was called on, so that we can get back to the cell's properties</param>
        /// <param name="paintableCell">The cell that the paint values should be taken from.  This can differ from <paramref name="cell"/> when we are spanning columns.</param>
        /// <param name="checkSpanning"></param>
        public static void CellPaint(Graphics graphics,
            Rectangle clipBounds,
            Rectangle cellBounds,
            int rowIndex,
            DataGridViewElementStates cellState,
            object value,
            object formattedValue,
            string errorText,
            DataGridViewCellStyle dgvCellStyle,
            DataGridViewAdvancedBorderStyle dgvAdvancedBorderStyle,
            DataGridViewPaintParts paintParts,
            DataGridViewCell cell,
            IPaintableCell paintableCell,
            bool checkSpanning)
        {
            // Expects the DataGridView's Tag to hold the owning GridView. A header row (-1) has no
            // display list item, so item stays null.
            var gridView = cell.DataGridView.Tag as GridView;
            // Mono can paint a row the view model has just dropped, before the grid's row count
            // follows; such a row paints nothing, as in GridView.ContentCellPainting.
            if (rowIndex >= gridView.ViewModel.DisplayList.Count)
                return;
            IGridItem item = (rowIndex == -1) ? null : gridView.ViewModel.DisplayList[rowIndex];

            // Only data rows take part in spanning. A recursive call passes false here so that it
            // paints the lead cell directly and cannot bounce back into span handling.
            if (checkSpanning && rowIndex > -1 && gridView.IsSpanningEnabled)
            {
                int dummyColSpan;
                int currentSpan = gridView.ColSpanProvider.GetCellColumnSpan(rowIndex, cell.ColumnIndex,
                    out dummyColSpan);
                int spanningCellColIndex = GetCoveringCellIndex(rowIndex, cell.ColumnIndex, cell.DataGridView, gridView);
                bool isCoveredCell = spanningCellColIndex != cell.ColumnIndex;
                if (currentSpan != 1)
                {
                    // The cell that they are asking about is the start of a span set, or it is overlapping existing cells.
                    // The DataGridView control passes us the width of the left-most cell and assumes that they'll deal with
                    // the rest, so we need to compute the cellBounds ourselves to cover the spanning column set.
                    cellBounds = ComputeSpannedCellBounds(rowIndex, cell.ColumnIndex, currentSpan, cell.DataGridView);
                }
                else if (isCoveredCell)
                {
                    // It's part of a span, but is not the lead cell so we never get a chance to paint the cell that
                    // is covering it!  When we come to it in the paint loop we will draw it, but we haven't yet,
                    // so we need to pre-empt painting on this cell.
                    currentSpan = gridView.ColSpanProvider.GetCellColumnSpan(rowIndex, spanningCellColIndex, out dummyColSpan);
                    // The lead cell is painted from here only when the framework will not paint it
                    // in this pass. That is the case when its rectangle is outside the clip, or
                    // when it is scrolled out of view (zero x and width). Otherwise its own paint
                    // call draws the whole span.
                    var rect = cell.DataGridView.GetCellDisplayRectangle(spanningCellColIndex, rowIndex, false);
                    if (!clipBounds.Contains(rect) || (rect.X == 0 && rect.Width == 0))
                    {
                        var realCellBounds = ComputeSpannedCellBounds(rowIndex, spanningCellColIndex, currentSpan, cell.DataGridView);
                        var realCell = cell.DataGridView.Rows[rowIndex].Cells[spanningCellColIndex];
                        var realPC = realCell as IPaintableCell;
                        // The value is read from the object model for the lead column, because
                        // value and formattedValue belong to the covered cell.
                        object realVal = gridView.GetCellValueFromObjectModel(item, rowIndex, realCell.ColumnIndex);

                        CellPaint(graphics, clipBounds, realCellBounds, rowIndex, cellState,
                            realVal, realCell.FormattedValue, errorText,
                            dgvCellStyle, dgvAdvancedBorderStyle, paintParts, realCell, realPC,
                            false);
                    }
                    // A covered cell never paints itself. Painting it would draw over the spanned
                    // content.
                    return;
                }
            }

            var args = new CellPaintMethodArgs(graphics, clipBounds, cellBounds, rowIndex, cellState, value,
                formattedValue, errorText,
                dgvCellStyle, dgvAdvancedBorderStyle, paintParts);

            var gst = dgvCellStyle.Tag as GridViewStyle;

            // Handlers of the internal painting event can take over drawing. Setting Handled skips
            // the cell's own PaintInternal.
            var eventArgs = new CellPaintingInternalEventArgs(args, cell.ColumnIndex, paintableCell, gst, item);
            gridView.OnCellPaintingInternal(eventArgs);
            if (!eventArgs.Handled)
            {
                paintableCell.PaintInternal(args);
            }
        }

        /// <summary>
        /// A style whose Tag is already set is returned unchanged, so only plain framework styles
        /// are run through the GridView's computed style. Without a GridView in dgv.Tag the style
        /// is passed back as given.
        /// </summary>
        public static DataGridViewCellStyle GetInheritedStyle(DataGridViewCellStyle dgvCellStyle, int rowIndex,
            DataGridView dgv, int columnIndex)
        {
            var gridView = dgv.Tag as GridView;
            if (dgvCellStyle.Tag == null && gridView != null)
            {
                var gcellStyle = gridView.ComputeCellStyle(columnIndex, rowIndex);
                if (gcellStyle != null)
                {
                    dgvCellStyle = gcellStyle.CreateDGVCellStyle(dgvCellStyle);
                }
            }

            return dgvCellStyle;
        }

        /// <summary>
        /// The GridView decides the editing control type per column name. When no handler marks the
        /// event as handled, baseType is kept.
        /// </summary>
        internal static Type GetCellEditType(DataGridView dgv, DataGridViewColumn col, Type baseType)
        {
            var g = dgv.Tag as GridView;
            var ctne = new EditingControlTypeNeededEventArgs { ColumnName = col.Name };
            
            g.OnEditingControlTypeNeeded(ctne);

            if (ctne.Handled)
                return ctne.EditingControlType;
            
            return baseType;
        }

        /// <summary>
        /// The width grows by the image plus a margin on each side, because the image sits beside
        /// the text. The height only grows when image plus margins is taller than the text: a 16 by
        /// 16 image with margin 2 adds 20 to the width and raises the height to at least 20.
        /// </summary>
        internal static Size AdjustPreferredSize(Size preferredSize, DataGridView dgv, int rowIndex, int columnIndex, int imageMargin, GridViewCellStyle cellStyle)
        {
            if (dgv == null)
            {
                throw new ArgumentNullException("dgv");
            }
            var g = dgv.Tag as GridView;
            Image i = g.GetImageForCell(rowIndex, columnIndex, cellStyle, GridViewButtonColumn.ButtonCellState.None);

            if (i != null)
            {
                preferredSize.Width += imageMargin * 2 + i.Width;
                var height = imageMargin * 2 + i.Height;
                if (preferredSize.Height < height)
                {
                    preferredSize.Height = height;
                }
            }
            return preferredSize;
        }

        public static DataGridViewAdvancedBorderStyle GetDGVBorderStyle(GridViewStyle style, DataGridViewAdvancedBorderStyle dgvAdvancedBorderStyle)
        {
            // An explicit border style on a cell style wins over the border style the framework
            // passed in.
            var gvc = style as GridViewCellStyle;
            if (gvc != null && gvc.BorderStyle != null)
            {
                return gvc.BorderStyle.CreateDGVBorderStyle();
            }
            return dgvAdvancedBorderStyle;
        }

        /// <summary>
        /// Builds one rectangle from the left edge of the first column to the right edge of the
        /// colSpan-th visible column. Hidden columns inside the span are skipped and do not count
        /// towards colSpan.
        /// </summary>
        private static Rectangle ComputeSpannedCellBounds(int rowIndex, int columnIndex, int colSpan, DataGridView dgv)
        {
            DataGridViewColumn firstCol = dgv.Columns[columnIndex];
            DataGridViewColumn lastCol = firstCol;
            for (int i = 1; i < colSpan; ++i)
            {
                lastCol = dgv.Columns.GetNextColumn(lastCol, DataGridViewElementStates.Visible, DataGridViewElementStates.None);
            }

            // Now I need to get the coordinates of the columns that I am spanning.
            Rectangle firstColRect = GetColumnOffscreenDisplayRectangle(dgv, columnIndex);
            // Both ends use the offscreen measure, so a span that is partly scrolled out still
            // gets its full width and position.
            Rectangle lastColRect = GetColumnOffscreenDisplayRectangle(dgv, lastCol.Index);
            Rectangle actualRowRect = dgv.GetRowDisplayRectangle(rowIndex, false);

            Rectangle rect = new Rectangle(firstColRect.Left, actualRowRect.Y,
                lastColRect.Right - firstColRect.Left, actualRowRect.Height);
            if (firstCol == dgv.Columns.GetFirstColumn(DataGridViewElementStates.Visible))
            {
                // Hack for a bug that the DataGridView hasn't fixed yet.
                --rect.X;
                // Widening by one keeps the right edge where it was while the left edge moves out
                // by a pixel.
                ++rect.Width;
            }

            return rect;
        }

        /// <summary>
        /// Two nulls are equal. Exactly one null is unequal. Otherwise the first object's Equals
        /// decides.
        /// </summary>
        internal static bool AreClassesEqual(object classOne, object classTwo)
        {
            bool areEqual = true;

            if (classOne == null || classTwo == null)
            {
                if (classOne != null || classTwo != null)
                    areEqual = false;
            }
            else
            {
                areEqual = (classOne.Equals(classTwo));
            }

            return areEqual;
        }

        public static ImageList LoadImageList(string resourceFileName, Size imageSize)
        {
            // The resource name is the GridUtils namespace followed by the file name, so the file
            // has to be embedded under that namespace.
            Stream imgStream = typeof(GridUtils).Assembly.GetManifestResourceStream(typeof(GridUtils).Namespace + "." + resourceFileName);
            Image img = Image.FromStream(imgStream);
            var imgList = new ImageList();
            imgList.ImageSize = imageSize;
            imgList.ColorDepth = ColorDepth.Depth32Bit;
            // Magenta pixels in the strip become transparent. The strip is cut into images of
            // imageSize width.
            imgList.TransparentColor = Color.Magenta;
            imgList.Images.AddStrip(img);
            return imgList;
        }

        public static TextFormatFlags MapToTextAlignment(DataGridViewContentAlignment dgvAlignment)
        {
            // NotSet and any value not listed fall back to middle-left. TopLeft maps to Default
            // because TextFormatFlags treats top-left as zero.
            switch (dgvAlignment)
            {
                case DataGridViewContentAlignment.NotSet: return TextFormatFlags.VerticalCenter;
                case DataGridViewContentAlignment.TopLeft: return TextFormatFlags.Default;
                case DataGridViewContentAlignment.TopCenter: return TextFormatFlags.HorizontalCenter;
                case DataGridViewContentAlignment.TopRight: return TextFormatFlags.Right;
                case DataGridViewContentAlignment.MiddleLeft: return TextFormatFlags.VerticalCenter;
                case DataGridViewContentAlignment.MiddleCenter:
                    return TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                case DataGridViewContentAlignment.MiddleRight: return TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
                case DataGridViewContentAlignment.BottomLeft: return TextFormatFlags.Bottom;
                case DataGridViewContentAlignment.BottomCenter: return TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
                case DataGridViewContentAlignment.BottomRight: return TextFormatFlags.Bottom | TextFormatFlags.Right;
                default: return TextFormatFlags.VerticalCenter;
            }
        }

        /// <summary>
        /// Renders text, and accompaning image to an entire DataGridView cell.
        /// </summary>
        /// <param name="graphics">The canvas</param>
        /// <param name="textToRender">Text to be rendered</param>
        /// <param name="font">Font passed by DataGridView to the PaintCell method</param>
        /// <param name="bounds">Rectangle structure passed by DataGridView to the PaintCell method</param>
        /// <param name="style">Style to use for rending, this is usually the cellStyle passd by DataGridView</param>
        /// <param name="imageMargin">Margin to place around the image.</param>
        /// <param name="imageToRender">The image to be displayed.</param>
        // ReSharper disable once UnusedMember.Global
        // ReSharper disable once MemberCanBePrivate.Global
        public static void TextAndImageRender(Graphics graphics, string textToRender, Font font,
            Rectangle bounds, GridViewStyle style, int imageMargin, Image imageToRender)
        {
            TextAndImageRenderAndMeasure(graphics, textToRender, font, bounds, style, imageMargin, imageToRender, true,
                true, false,
                false);
        }

        /// <summary>
        /// True when either content part is requested, even if the other is not.
        /// </summary>
        public static bool IsRenderingContent(DataGridViewPaintParts paintParts)
        {
            bool paintFG = ((paintParts & DataGridViewPaintParts.ContentForeground) == DataGridViewPaintParts.ContentForeground);
            bool paintBG = ((paintParts & DataGridViewPaintParts.ContentBackground) == DataGridViewPaintParts.ContentBackground);

            return paintFG || paintBG;
        }

        /// <summary>
        /// Keeps borders, background and error icon, so that a caller can let the framework paint
        /// those and draw the content itself.
        /// </summary>
        public static DataGridViewPaintParts RemoveContentAndSelectionPaintParts(DataGridViewPaintParts paintParts)
        {
            DataGridViewPaintParts newPaintParts = paintParts;
            newPaintParts &= ~DataGridViewPaintParts.ContentForeground;
            newPaintParts &= ~DataGridViewPaintParts.ContentBackground;
            newPaintParts &= ~DataGridViewPaintParts.SelectionBackground;
            return newPaintParts;
        }

        /// <summary>
        /// Returns snapshots of the focus row and of up to two rows on each side of it, for drawing
        /// beside the mouse while dragging. An empty list, a null focus row, or a focus row not
        /// found in rowItems gives an empty list.
        /// </summary>
        public static List<FloatingRowImageDetails> RenderRowsToFloatingImages(GridView gridView,
            List<Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.IGridRowItem> rowItems,
            Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.IGridRowItem focusRowItem)
        {
            const int numRowsBeforeFocusRow = 2;
            const int numRowsAfterFocusRow = 2;

            if (rowItems.Count == 0)
            {
                return new List<FloatingRowImageDetails>();
            }

            if (focusRowItem == null)
            {
                return new List<FloatingRowImageDetails>();
            }

            var dgv = gridView.DataGridView;
            using (Graphics g = dgv.CreateGraphics())
            {
                var rc = dgv.ClientRectangle;
                using (var img = new Bitmap(rc.Width, rc.Height, g))
                {
                    // The whole client area is captured once, and each row is cut out of this one
                    // snapshot.
                    dgv.DrawToBitmap(img, rc);
                    int centreFocusIndex = -1;
                    // Rows are matched by ItemKey. If the key occurs more than once, the last
                    // match becomes the centre.
                    for (int i = 0; i < rowItems.Count; ++i)
                    {
                        if (rowItems[i].ItemKey.Equals(focusRowItem.ItemKey))
                        {
                            centreFocusIndex = i;
                        }
                    }

                    var indexOffsets = new int[rowItems.Count];

                    if (centreFocusIndex == -1)
                    {
                        return new List<FloatingRowImageDetails>();
                    }

                    for (int i = 0; i < rowItems.Count; ++i)
                    {
                        // The offset is a position within rowItems, not within the grid: -1 is the
                        // item just before the focus item in the list.
                        indexOffsets[i] = i - centreFocusIndex;
                    }

                    var frids = new List<FloatingRowImageDetails>();

                    for (int i = 0; i < rowItems.Count; ++i)
                    {
                        // This keeps offsets -2 to 2, that is, five rows at most.
                        if (indexOffsets[i] > -(numRowsBeforeFocusRow + 1) &&
                            indexOffsets[i] < numRowsAfterFocusRow + 1)
                        {
                            var rp = gridView.ComputeRowBoundsNotIncHeader(rowItems[i].DisplayListIndex);
                            // One pixel of grid line is added on each side. Clipping to the client
                            // area keeps Clone inside the bitmap, and rows scrolled fully out end
                            // up empty and are skipped.
                            rp.Inflate(1, 1);
                            rp.Intersect(rc);
                            if (rp.Size != Size.Empty)
                            {
                                // The clones must outlive img, which is disposed when the using
                                // block ends.
                                var b = img.Clone(rp, img.PixelFormat);
                                // RowHeight takes off the 2 pixels added by Inflate, so that rows
                                // stack at their real pitch when drawn.
                                frids.Add(new FloatingRowImageDetails()
                                {
                                    RowImage = b,
                                    RowHeight = b.Height - 2,
                                    RowsDistanceFromFocusRow = indexOffsets[i]
                                });
                            }
                        }
                    }

                    return frids;
                }
            }
        }

        /// <summary>
        /// Draws each snapshot at its row distance from the cursor, so the focus row is centred
        /// vertically on the mouse. A row 20 pixels high at distance 1 is drawn 10 pixels below the
        /// cursor.
        /// </summary>
        public static Rectangle DrawFloatingRowImages(Graphics graphics,
            List<FloatingRowImageDetails> floatingRows, Point mouseLocation)
        {
            if (floatingRows.Count > 0)
            {
                var drawRect = Rectangle.Empty;
                foreach (var frid in floatingRows)
                {
                    int yDistFromMouse = frid.RowsDistanceFromFocusRow * frid.RowHeight;
                    yDistFromMouse -= frid.RowHeight / 2;
                    var drawLocation = new Point(1, mouseLocation.Y + yDistFromMouse);
                    var drawRectPt = new Rectangle(drawLocation,
                        new Size(frid.RowImage.Width, frid.RowImage.Height));

                    // Opacity falls with distance: 0.3 for the focus row, 0.18 at distance 1 and
                    // 0.06 at distance 2. From distance 3 on it would be negative, and the row is
                    // not drawn.
                    float fade = 0.3f - (Math.Abs(frid.RowsDistanceFromFocusRow) * 0.12f);
                    if (fade > 0.0)
                    {
                        // This identity matrix has alpha scaled by fade, so colours stay the same
                        // and only opacity changes.
                        var cm = new ColorMatrix(new[]
                        {
                            new[] {1.0f, 0, 0, 0, 0},
                            new[] {0, 1.0f, 0, 0, 0},
                            new[] {0, 0, 1.0f, 0, 0},
                            new[] {0, 0, 0, fade, 0},
                            new float[] {0, 0, 0, 0, 1}
                        });
                        ImageAttributes ia = new ImageAttributes();
                        ia.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);


                        graphics.DrawImage(frid.RowImage, drawRectPt, 0, 0, frid.RowImage.Width, frid.RowImage.Height,
                            GraphicsUnit.Pixel, ia);
                        if (!drawRect.Contains(drawRectPt))
                        {
                            drawRect = drawRect.IsEmpty ? drawRectPt : Rectangle.Union(drawRect, drawRectPt);
                        }
                    }
                }

                return drawRect;
            }
            else
            {
                return Rectangle.Empty;
            }
        }

        /// <summary>
        /// Uses the smaller of the two axis scales, so the image fits both ways inside the margins.
        /// For a 16 by 16 image in 40 by 30 with margin 2, 36/16 is 2.25 and 26/16 is 1.625. The
        /// scale is 1.625, giving 26 by 26 in Proportional mode and 16 by 16 in integer mode.
        /// </summary>
        public static Size GetPreferredSizeForSpace(ImageScalingMode imageScaleMode, Size originalSize, Size availableSize,
            int margin)
        {
            // An empty original size, or a mode that is not proportional, returns the original
            // size unscaled.
            if (!originalSize.IsEmpty)
            {
                if (imageScaleMode == ImageScalingMode.Proportional ||
                    imageScaleMode == ImageScalingMode.ProportionalIntegerScale)
                {
                    double scaleH = (double)(availableSize.Width - (2 * margin)) / originalSize.Width;
                    double scaleV = (double)(availableSize.Height - (2 * margin)) / originalSize.Height;
                    double scale = scaleV < scaleH ? scaleV : scaleH;
                    scale = GetAdjustedScaleForScalingMode(imageScaleMode, scale);

                    var w = (int)(originalSize.Width * scale);
                    var h = (int)(originalSize.Height * scale);
                    return new Size(w, h);
                }
            }

            return originalSize;
        }

        /// <summary>
        /// In proportional modes the height is the available height and the width includes both
        /// margins. Otherwise the margins are added to the width only, and the height stays as the
        /// original.
        /// </summary>
        public static Size GetPreferredSizeForHeight(ImageScalingMode imageScaleMode, Size originalSize,
            int availableHeight, int margin)
        {
            if (!originalSize.IsEmpty)
            {
                if (imageScaleMode == ImageScalingMode.Proportional ||
                    imageScaleMode == ImageScalingMode.ProportionalIntegerScale)
                {
                    double scale = (double)(availableHeight - (2 * margin)) / originalSize.Height;
                    scale = GetAdjustedScaleForScalingMode(imageScaleMode, scale);

                    int w = (int)(originalSize.Width * scale) + 2 * margin;
                    return new Size(w, availableHeight);
                }
            }

            return new Size(originalSize.Width + (2 * margin), originalSize.Height);
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public static double GetAdjustedScaleForScalingMode(ImageScalingMode imageScaleMode, double scale)
        {
            if (imageScaleMode == ImageScalingMode.ProportionalIntegerScale)
            {
                scale = Math.Floor(scale);
                if (scale < 1.0)
                {
                    scale = 1.0;
                }
            }
            else if (imageScaleMode == ImageScalingMode.Proportional && scale < 1.5)
            {
                // ReSharper disable once RedundantCast
                scale = (double)1.0;
            }

            return scale;
        }

        /// <summary>
        /// The style's fore colour for drawing text; an unset (Empty) one draws black, as the Windows
        /// text renderer takes it (Mono would draw it fully transparent).
        /// </summary>
        public static Color TextColor(GridViewStyle style)
        {
            return style.ForeColor.IsEmpty ? Color.Black : style.ForeColor;
        }

        /// <summary>
        /// Draws the text and image on the Graphics canvas for the given bounds and GridViewStyle.
        /// Optional text and image measurements can also be returned.
        /// </summary>
        /// <param name="graphics">The graphics canvas</param>
        /// <param name="textToRender">The text to display in the cell</param>
        /// <param name="font">The font to draw in</param>
        /// <param name="bounds">The cell bounds</param>
        /// <param name="style">The cell style</param>
        /// <param name="imageMargin">The margin that we are using</param>
        /// <param name="imageToRender">The image to draw</param>
        /// <param name="drawText">True to draw the text</param>
        /// <param name="drawImage">True to draw the image</param>
        /// <param name="measureText">True if the resulting rectangle should be for the text only</param>
        /// <param name="measureImage">True if the resulting rectangle should be for the image only</param>
        /// <returns>The rectangle that corresponds to the measurements requested.  If both measureText and measureImage
        /// are false, then the rect returned is always at the top left of the dgv, with zero width/height</returns>
        public static Rectangle TextAndImageRenderAndMeasure(Graphics graphics,
            string textToRender, Font font,
            Rectangle bounds, GridViewStyle style, int imageMargin, Image imageToRender,
            bool drawText, bool drawImage, bool measureText, bool measureImage)
        {
            Color foreColor = TextColor(style);
            var imageAlignment = (DataGridViewContentAlignment)style.GetProperty(GridViewStyle.StyleProperty.ImageAlignment);
            DataGridViewContentAlignment alignment = style.Alignment;

            var imageScaleMode = (ImageScalingMode)style.GetProperty(GridViewStyle.StyleProperty.ImageScalingMode);
            if (imageScaleMode == ImageScalingMode.NotSet)
                imageScaleMode = ImageScalingMode.None;

            TextFormatFlags textAlignment = MapToTextAlignment(alignment) | TextFormatFlags.NoPrefix;
            Size measuredTextSize = Size.Empty;
            // Text is measured only when the image needs the space left beside it, or when the
            // caller asked for the text rectangle.
            if (imageToRender != null || measureText)
                measuredTextSize = TextRenderer.MeasureText(graphics, textToRender, font, bounds.Size, textAlignment);

            Point imageDrawPoint = default(Point);
            Size desiredImageSize = default(Size);
            if (imageToRender != null)
            {
                desiredImageSize = imageToRender.Size;
                // The image is given the width that the text does not take, and the full height.
                var spaceForImage = new Size(bounds.Width - measuredTextSize.Width, (bounds.Height));
                if (imageScaleMode != ImageScalingMode.None)
                {
                    desiredImageSize = GetPreferredSizeForSpace(imageScaleMode, desiredImageSize, spaceForImage, imageMargin);
                }

                if (imageAlignment == DataGridViewContentAlignment.NotSet)
                    imageAlignment = DataGridViewContentAlignment.MiddleLeft;

                // With text present, centre image alignments are moved to the left of the same
                // row, so image and text do not overlap.
                if (!String.IsNullOrEmpty(textToRender))
                {
                    switch (imageAlignment)
                    {
                        case DataGridViewContentAlignment.MiddleCenter:
                            imageAlignment = DataGridViewContentAlignment.MiddleLeft;
                            break;
                        case DataGridViewContentAlignment.TopCenter:
                            imageAlignment = DataGridViewContentAlignment.TopLeft;
                            break;
                        case DataGridViewContentAlignment.BottomCenter:
                            imageAlignment = DataGridViewContentAlignment.BottomLeft;
                            break;
                    }
                }

                // The image position is worked out before bounds are narrowed, and the narrowed
                // bounds are then used for the text and for the text measurement.
                var leftPoint = 0;
                    // When putting the text to the left or suppressing the text - we need the left point to offset the text.
                switch (imageAlignment)
                {
                    case DataGridViewContentAlignment.TopLeft:
                    case DataGridViewContentAlignment.MiddleLeft:
                    case DataGridViewContentAlignment.BottomLeft:
                        leftPoint = bounds.X + imageMargin;
                        bounds.X += imageMargin * 2 + desiredImageSize.Width;
                        bounds.Width -= imageMargin + desiredImageSize.Width;
                        break;
                    case DataGridViewContentAlignment.TopRight:
                    case DataGridViewContentAlignment.MiddleRight:
                    case DataGridViewContentAlignment.BottomRight:
                        leftPoint = bounds.X + bounds.Width - imageMargin - desiredImageSize.Width;
                        bounds.Width -= imageMargin + desiredImageSize.Width;
                        break;
                    default:
                        leftPoint = bounds.X + (bounds.Width / 2) - (desiredImageSize.Width / 2);
                        break;
                }

                // Vertical placement uses the bounds after any horizontal change. Y and Height are
                // never changed above.
                switch (imageAlignment)
                {
                    case DataGridViewContentAlignment.TopLeft:
                    case DataGridViewContentAlignment.TopCenter:
                    case DataGridViewContentAlignment.TopRight:
                        imageDrawPoint = new Point(leftPoint, bounds.Y);
                        break;
                    case DataGridViewContentAlignment.BottomLeft:
                    case DataGridViewContentAlignment.BottomCenter:
                    case DataGridViewContentAlignment.BottomRight:
                        imageDrawPoint = new Point(leftPoint, bounds.Y + bounds.Height - desiredImageSize.Height);
                        break;
                    default:
                        imageDrawPoint = new Point(leftPoint, bounds.Y + ((bounds.Height - desiredImageSize.Height) / 2));
                        break;
                }

                if (drawImage)
                    graphics.DrawImage(imageToRender, imageDrawPoint.X, imageDrawPoint.Y,
                        desiredImageSize.Width, desiredImageSize.Height);
            }

            if (drawText && !String.IsNullOrEmpty(textToRender))
            {
                // Ellipsis and clip preservation are added only for drawing, after the
                // measurement, so they do not change the measured size.
                textAlignment |= TextFormatFlags.EndEllipsis | TextFormatFlags.PreserveGraphicsClipping;

                TextRenderer.DrawText(graphics, textToRender, font, bounds, foreColor, textAlignment);
            }

            // The measured rectangle is placed inside the narrowed bounds by the same alignment
            // flags used for drawing.
            var renderedTextRect = Rectangle.Empty;
            if (measureText)
            {
                renderedTextRect = new Rectangle(bounds.Location, measuredTextSize);
                if ((textAlignment & TextFormatFlags.HorizontalCenter) == TextFormatFlags.HorizontalCenter)
                    renderedTextRect.X += (bounds.Width - measuredTextSize.Width) / 2;

                if ((textAlignment & TextFormatFlags.Right) == TextFormatFlags.Right)
                    renderedTextRect.X += bounds.Width - measuredTextSize.Width;

                if ((textAlignment & TextFormatFlags.VerticalCenter) == TextFormatFlags.VerticalCenter)
                    renderedTextRect.Y += (bounds.Height - measuredTextSize.Height) / 2;

                if ((textAlignment & TextFormatFlags.Bottom) == TextFormatFlags.Bottom)
                    renderedTextRect.Y += bounds.Height - measuredTextSize.Height;
            }

            var renderedImageRect = Rectangle.Empty;
            if (measureImage)
            {
                renderedImageRect = new Rectangle(imageDrawPoint.X, imageDrawPoint.Y,
                    desiredImageSize.Width, desiredImageSize.Height);
            }

            // An empty rectangle is treated as missing, so the union is made from whichever part
            // was measured.
            if (measureText && measureImage)
            {
                var left = Math.Min(renderedTextRect == Rectangle.Empty ? Int32.MaxValue : renderedTextRect.X,
                    renderedImageRect == Rectangle.Empty ? Int32.MaxValue : renderedImageRect.X);
                var top = Math.Min(renderedTextRect == Rectangle.Empty ? Int32.MaxValue : renderedTextRect.Y,
                    renderedImageRect == Rectangle.Empty ? Int32.MaxValue : renderedImageRect.Y);
                var right = Math.Max(renderedTextRect == Rectangle.Empty ? Int32.MinValue : renderedTextRect.Right,
                    renderedImageRect == Rectangle.Empty ? Int32.MinValue : renderedImageRect.Right) - left;
                var bottom = Math.Max(renderedTextRect == Rectangle.Empty ? Int32.MinValue : renderedTextRect.Bottom,
                    renderedImageRect == Rectangle.Empty ? Int32.MinValue : renderedImageRect.Bottom) - top;
                return new Rectangle(left, top, right, bottom);
            }

            if (measureText)
            {
                return renderedTextRect;
            }

            if (measureImage)
            {
                return renderedImageRect;
            }

            // With no measurement requested, this is the top-left of the bounds after any
            // narrowing for the image, with zero size.
            return new Rectangle(bounds.X, bounds.Y, 0, 0);
        }


        /// <summary>
        /// Must stay sorted from smallest to largest, because both step methods depend on that
        /// order.
        /// </summary>
        private static readonly float[] s_fontSizes =
            new[] { 7f, 8.25f, 9f, 9.75f, 11.25f, 12f, 14.25f, 15.75f, 18f, 20.25f, 21.75f };


        /// <summary>
        /// RowImage is a clone made by RenderRowsToFloatingImages. RowHeight leaves out the
        /// one-pixel inflation above and below, and RowsDistanceFromFocusRow is negative for rows
        /// before the focus row.
        /// </summary>
        public class FloatingRowImageDetails
        {
            public Bitmap RowImage { get; set; }
            public int RowHeight { get; set; }

            public int RowsDistanceFromFocusRow { get; set; }
        }
    }
}
