/*
 * Gives the grid an Aero-like look. The constructor sets light cell, gridline and alternating-row
 * colors, and installs an indented, custom-drawn renderer for the group headers at
 * GroupHeaderStyles[1]. While the theme is applied to a GridView, it listens to that grid's
 * CellPaintingInternal event. The handler paints selected and hovered row cells itself with a
 * gradient band through RenderVistaBackground, then lets the cell paint only its content and marks
 * the event handled. Cells of other rows, and paint calls that leave out the background, fall
 * through to the grid's normal painting. ThemeApplied and ThemeRemoved are paired per grid so the
 * handler is detached again.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class GridViewAeroTheme : GridViewTheme
    {
        public GridViewAeroTheme() : base()
        {
            DefaultCellStyle.BackColor = Color.White;
            GroupHeaderStyles[1].BackColor = Color.White;
            GroupHeaderStyles[1].HeaderType = GroupHeaderType.CustomDrawnIndented;
            GroupHeaderStyles[1].HeaderRowRenderer = new AeroIndentedGroupHeader();
            // Only the left side of each cell gets a single border.
            DefaultCellStyle.BorderStyle = new GridViewBorderStyle() { Left = CellBorderStyle.Single };
            GridColor = Color.FromArgb(239, 239, 239);
            AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(245, 245, 245);


        }

        protected internal override void ThemeApplied(GridView gridView)
        {
            // Each call adds one subscription and ThemeRemoved takes one away, so the two calls
            // have to be balanced for each grid.
            gridView.CellPaintingInternal += new EventHandler<CellPaintingInternalEventArgs>(GridView_CellPaintingInternal);
        }

        protected internal override void ThemeRemoved(GridView gridView)
        {
            // A newly built delegate still detaches the earlier one, because delegates for the
            // same instance method on the same object compare equal.
            gridView.CellPaintingInternal -= new EventHandler<CellPaintingInternalEventArgs>(GridView_CellPaintingInternal);
        }

        void GridView_CellPaintingInternal(object sender, CellPaintingInternalEventArgs e)
        {
            // Only calls that include the background are taken over; without it, the grid paints
            // the cell unchanged.
            if ((e.PaintParts & System.Windows.Forms.DataGridViewPaintParts.Background) != System.Windows.Forms.DataGridViewPaintParts.Background)
            {
                return;
            }

            GridView thisGrid = sender as GridView;

            // Only row items are themed; any other item type keeps the default painting.
            if (e.GridItem is IGridRowItem)
            {
                IGridRowItem row = e.GridItem as IGridRowItem;

                // These flags make RenderVistaBackground inset the band and draw a side cap on the
                // cell at index 0 and on a cell whose index equals the column count; cells between
                // them get no side lines.
                bool leftEnd = e.ColumnIndex == 0;
                bool rightEnd = e.ColumnIndex == thisGrid.Columns.Count;

                if (row.IsSelected)
                {

                    // Focus decides between the blue palette and a grey one, so a selection in a
                    // grid without focus is drawn muted.
                    if (thisGrid.Focused)
                    {
                        // Hovering over a selected row uses slightly deeper blues than a selected
                        // row that is not hovered.
                        if (e.RowIndex == thisGrid.MouseOverRowIndex)
                        {
                            Color fadeTop1 = Color.FromArgb(198, 239, 255);
                            Color fadeBottom1 = Color.FromArgb(239, 247, 255);
                            Color border1 = Color.FromArgb(181, 231, 255);
                            RenderVistaBackground(e.Graphics, e.CellBounds, border1, fadeTop1, fadeBottom1, leftEnd, rightEnd);
                        }
                        else
                        {
                            Color fadeTop = Color.FromArgb(214, 247, 255);
                            Color fadeBottom = Color.FromArgb(247, 255, 255);
                            Color border = Color.FromArgb(156, 222, 255);
                            RenderVistaBackground(e.Graphics, e.CellBounds, border, fadeTop, fadeBottom, leftEnd, rightEnd);
                        }

                        // Text is forced to black so it stays readable on the light gradient.
                        e.Style.ForeColor = Color.Black;
                        // Only the content parts are painted now, because the background is
                        // already drawn; Handled then keeps the default painting from covering it.
                        e.Paint(System.Windows.Forms.DataGridViewPaintParts.ContentBackground | System.Windows.Forms.DataGridViewPaintParts.ContentForeground);

                        e.Handled = true;
                    }
                    else
                    {
                        Color fadeTop = Color.FromArgb(231, 231, 231);
                        Color fadeBottom = Color.White;
                        Color border = Color.FromArgb(222, 222, 222);
                        RenderVistaBackground(e.Graphics, e.CellBounds, border, fadeTop, fadeBottom, leftEnd, rightEnd);

                        e.Style.ForeColor = Color.Black;
                        e.Paint(System.Windows.Forms.DataGridViewPaintParts.ContentBackground | System.Windows.Forms.DataGridViewPaintParts.ContentForeground);

                        e.Handled = true;
                    }

                }
                else if (e.RowIndex == thisGrid.MouseOverRowIndex)
                {
                    Color fadeTop = Color.FromArgb(214, 247, 255);
                    Color fadeBottom = Color.FromArgb(247, 255, 255);
                    Color border = Color.FromArgb(156, 222, 255);

                    // The colors match a selected row in a focused grid, but at alpha 120 of 255
                    // over the white base, so a hovered row shows a paler version. Fore color is
                    // left as the style gives it, unlike in the selected cases.
                    int alpha = 120;
                    RenderVistaBackground(e.Graphics, e.CellBounds, Color.FromArgb(alpha, border), Color.FromArgb(alpha, fadeTop), Color.FromArgb(alpha, fadeBottom), leftEnd, rightEnd);
                    e.Paint(System.Windows.Forms.DataGridViewPaintParts.ContentBackground | System.Windows.Forms.DataGridViewPaintParts.ContentForeground);

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Draws one cell's slice of a row band: a white base, a vertical gradient, top and bottom
        /// lines and, at the row ends, a 3-pixel inset with a side cap. Callers pass their top
        /// color first, so it lands in fadeBottom. Inside this method, fadeTop holds the caller's
        /// second color; it is used at the gradient's top point and for the inner highlight lines.
        /// </summary>
        private void RenderVistaBackground(Graphics graphics, Rectangle clientArea, Color borderColor, Color fadeBottom, Color fadeTop, bool leftEnd, bool rightEnd)
        {
            // The whole cell is made opaque white first, so translucent hover colors blend against
            // white, and the 3-pixel margins at the ends stay white.
            graphics.FillRectangle(Brushes.White, clientArea);

            // Example: a cell at X=100, Width=80 at the left end becomes X=103, Width=77. If it is
            // also the right end, Width drops to 74 and Right becomes 177.
            if (leftEnd)
            {
                clientArea.X += 3;
                clientArea.Width -= 3;
            }
            if (rightEnd)
            {
                clientArea.Width -= 3;
            }

            Point loc1 = new Point(clientArea.Left, clientArea.Top + 1);
            Point loc2 = new Point(clientArea.Left, clientArea.Bottom - 1);
            using (System.Drawing.Drawing2D.LinearGradientBrush fill = new System.Drawing.Drawing2D.LinearGradientBrush(loc1, loc2, fadeTop, fadeBottom))
            {
                graphics.FillRectangle(fill, clientArea.X, clientArea.Y + 1, clientArea.Width, clientArea.Bottom - 1);
            }

            using (Pen pen = new Pen(borderColor))
            {
                // Border lines run the full width of the shrunk area, on its first pixel row and
                // its last.
                graphics.DrawLine(pen, clientArea.X, clientArea.Y, clientArea.X + clientArea.Width, clientArea.Y);
                graphics.DrawLine(pen, clientArea.X, clientArea.Bottom - 1, clientArea.X + clientArea.Width, clientArea.Bottom - 1);
            }
            using (Pen fadePen = new Pen(fadeTop))
            {
                // A line in fadeTop just above the bottom border gives an inner highlight.
                graphics.DrawLine(fadePen, clientArea.X, clientArea.Bottom - 2, clientArea.X + clientArea.Width, clientArea.Bottom - 2);
            }

            if (leftEnd)
            {
                using (Pen fadePen = new Pen(fadeTop))
                {
                    graphics.DrawLine(fadePen, clientArea.X, clientArea.Top + 2, clientArea.X, clientArea.Bottom - 2);
                }
                using (Pen bPen = new Pen(borderColor))
                {
                    // The cap sits one pixel outside the shrunk area, inside the 3-pixel inset,
                    // and starts one pixel below the top line.
                    graphics.DrawLine(bPen, clientArea.X - 1, clientArea.Top + 1, clientArea.X - 1, clientArea.Bottom - 1);
                }
            }

            if (rightEnd)
            {
                using (Pen fadePen = new Pen(fadeTop))
                {
                    // The highlight sits on Right and the border cap one pixel further out, both
                    // inside the 3 pixels taken off the width.
                    graphics.DrawLine(fadePen, clientArea.Right, clientArea.Top + 2, clientArea.Right, clientArea.Bottom - 2);
                }
                using (Pen bPen = new Pen(borderColor))
                {
                    graphics.DrawLine(bPen, clientArea.Right + 1, clientArea.Top + 1, clientArea.Right + 1, clientArea.Bottom - 1);
                }
            }


        }

        /// <summary>
        /// Group header renderer that ignores single clicks and starts name editing on a double
        /// click for items flagged IsNonNullUserGroupItem. It draws a bold caption over the
        /// background with an underline in SystemColors.HotTrack.
        /// </summary>
        class AeroIndentedGroupHeader : BaseGroupHeaderRowRenderer
        {
            public AeroIndentedGroupHeader() : base()
            {
            }

            /// <summary>
            /// Width of the underline pen, also used to lift the line above the row's bottom edge.
            /// </summary>
            private static readonly int s_bottomBorderThickness = 2;

            public override void MouseClick(System.Drawing.Rectangle rowBounds, Grid.ViewModel.IGridGroupItem groupItem, GridView gridView, GridViewGroupHeaderStyle style, Point mouseLocation)
            {
                // Single clicks are ignored by this renderer.
                return;
            }

            public override void MouseDoubleClick(System.Drawing.Rectangle rowBounds, Grid.ViewModel.IGridGroupItem groupItem, GridView gridView, GridViewGroupHeaderStyle style, Point mouseLocation)
            {
                if (groupItem.IsNonNullUserGroupItem)
                {
                    EditGroupName(rowBounds, groupItem, gridView, style);
                }
            }

            public override void EditGroupName(System.Drawing.Rectangle rowBounds, Grid.ViewModel.IGridGroupItem groupItem, GridView gridView, GridViewGroupHeaderStyle style)
            {
                GroupHeaderEditHandler editHandler = new GroupHeaderEditHandler(rowBounds, gridView, groupItem, style, style.Font.Style);
                editHandler.EditGroupName();
            }

            public override void Render(System.Drawing.Graphics graphics, System.Drawing.Rectangle rowBounds, Grid.ViewModel.IGridGroupItem groupItem, GridView gridView, GridViewGroupHeaderStyle style, System.Drawing.Point mouseLocation, bool rowHasFocus)
            {
                DrawBackground(graphics, rowBounds, style.BackColor, style.GradientBackColor);

                using (Pen borderColor = new Pen(SystemColors.HotTrack, s_bottomBorderThickness))
                {
                    // The line runs from X to Right - 1 at Bottom - 2, so it stays within the row
                    // bounds.
                    graphics.DrawLine(borderColor, rowBounds.X, rowBounds.Bottom - s_bottomBorderThickness, rowBounds.Right - 1, rowBounds.Bottom - s_bottomBorderThickness);
                }

                System.Drawing.Font originalFont = style.Font;
                using (System.Drawing.Font boldFont = new System.Drawing.Font(style.Font, UIHelper.GetBoldStyle(style.Font)))
                {
                    // style.Font is set to a font disposed at the end of this block, so the
                    // original font is put back before the block ends.
                    style.Font = boldFont;
                    try
                    {
                    // Text and the focus rectangle start to the right of the column named
                    // "Expand/Collapse", which must exist. With a 20-pixel column and a row at
                    // X=0, Width=500, they are drawn in X=20, Width=480.
                    int width = gridView.DataGridView.Columns["Expand/Collapse"].Width;
                    rowBounds.Width -= width;
                    rowBounds.X += width;
                    DrawTextAndImage(graphics, rowBounds, style, groupItem, gridView);
                    DrawFocusRectangle(graphics, rowBounds, gridView, style.BorderStyle, rowHasFocus);
                    }
                    finally
                    {
                        style.Font = originalFont;
                    }
                }
            }
        }
    }
}
