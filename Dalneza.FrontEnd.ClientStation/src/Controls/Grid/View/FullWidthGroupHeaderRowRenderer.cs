/*
 * Draws a group header row across the full grid width and turns clicks on it into actions. Render
 * paints the background, border and focus rectangle over the whole row. It then draws nested group
 * headers, the bold group text and the row count in parentheses, right of the expand/collapse
 * column. MouseClick hit-tests the nested headers to forward sorting clicks, and MouseDoubleClick
 * either renames the group or toggles whether it is collapsed.
 */
using System.Drawing;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class FullWidthGroupHeaderRowRenderer : BaseGroupHeaderRowRenderer
    {
        public override void Render(Graphics graphics, Rectangle rowBounds, IGridGroupItem groupItem, GridView gridView, GridViewGroupHeaderStyle style, Point mouseLocation, bool rowHasFocus)
        {
            bool onMouse = rowBounds.Contains(mouseLocation);

            DrawBackground(graphics, rowBounds, style.BackColor, style.GradientBackColor);
            DrawBorder(graphics, rowBounds, gridView.GridColor, style.BorderStyle);

            // The focus rectangle starts one pixel lower and is one pixel shorter, so a row at
            // Y=40 with height 22 gets one at Y=41 with height 21.
            Rectangle focusRowBounds = new Rectangle(rowBounds.X, rowBounds.Y + 1, rowBounds.Width, rowBounds.Height - 1);
            DrawFocusRectangle(graphics, focusRowBounds, gridView, style.BorderStyle, rowHasFocus);

            // Column selection will not draw over the expand collapse column
            int w = GridViewExpandCollapseColumn.WidthWithOneLevel;
            rowBounds.Width -= w;
            rowBounds.X += w;

            using (Font boldFont = new Font(style.Font, UIHelper.GetBoldStyle(style.Font)))
            {
                Rectangle renderBounds = new Rectangle(rowBounds.X, rowBounds.Y, rowBounds.Width, rowBounds.Height);
                Rectangle nestedGroupHeadersRect = DrawNestedGroupHeaders(gridView, renderBounds, graphics, groupItem);
                // When nested headers were drawn, the text area is cut to end where they begin,
                // e.g. an area from x=20 with headers at x=300 leaves 280 pixels.
                if (nestedGroupHeadersRect != Rectangle.Empty)
                {
                    renderBounds.Width = nestedGroupHeadersRect.X - renderBounds.X;
                }

                string text = gridView.GetTextForGroupHeader(groupItem, style);
                Rectangle boundsUsed = GridUtils.TextAndImageRenderAndMeasure(graphics, text, boldFont, renderBounds, style, 2, null, true, true, true, true);

                // The count starts 2 pixels before the end of the drawn text and the remaining
                // width drops by the text's width: 280 pixels with 100 used leaves 180 for the
                // count.
                renderBounds.X = boundsUsed.Right - 2;
                renderBounds.Width = renderBounds.Width - boundsUsed.Width;
                if (renderBounds.Width >= 0)
                {
                    int count = groupItem.DisplayRowCount;
                    text = $"({count})";
                    boundsUsed.Width = GridUtils.TextAndImageRenderAndMeasure(graphics, text, boldFont, renderBounds, style, 2, null, true, true, true, true).Right - boundsUsed.Left;
                }
            }
        }

        public override void MouseDoubleClick(Rectangle rowBounds, IGridGroupItem groupItem, GridView gridView,
            GridViewGroupHeaderStyle style, Point mouseLocation)
        {
            // The hit test uses the bold font style that Render draws the text with.
            if (IsInUserGroupTextArea(rowBounds, groupItem, gridView, style, UIHelper.GetBoldStyle(style.Font), mouseLocation))
            {
                EditGroupName(rowBounds, groupItem, gridView, style);
            }
            else
            {
                // A double-click anywhere else in the row flips the group between collapsed and
                // expanded.
                groupItem.Collapsed = !groupItem.Collapsed;
            }
        }

        public override void MouseClick(Rectangle rowBounds, IGridGroupItem groupItem, GridView gridView, GridViewGroupHeaderStyle style, Point mouseLocation)
        {
            // Check if headers of nested columns were clicked - to perform the column sorting
            foreach (GridViewColumn gridViewColumn in gridView.Columns)
            {
                if (gridViewColumn is GridViewGroupedColumn groupedColumn)
                {
                    if (!groupedColumn.RenderNestedColumnHeading || !groupedColumn.Visible)
                        continue;
                    bool isExpandCollapse = groupedColumn.DisplayIndex == 1;
                    if (isExpandCollapse)
                        continue; // Expand collapse handled by DataGridView itself
                    GridViewColumnHeaderStyle headerStyle = gridView.ComputeHeaderCellStyle(groupedColumn.DataGridViewColumn.Index);

                    foreach (GridViewColumn nestedColumn in groupedColumn.VisibleColumns)
                    {
                        if (!groupedColumn.IsNestedColumnEmpty(groupItem, nestedColumn))
                        {
                            Rectangle nestedColumnBounds = groupedColumn.GetNestedColumnDisplayRectangle(nestedColumn);
                            Rectangle intersection = rowBounds;
                            intersection.Intersect(nestedColumnBounds);
                            // The hit area is the nested column's share of the row, raised to at
                            // least the row's height, so a nested rectangle shorter than the row
                            // still catches clicks.
                            if (intersection.Height < rowBounds.Height)
                            {
                                intersection.Height = rowBounds.Height;
                            }
                            if (intersection.Contains(mouseLocation))
                            {
                                // The nested column is mapped back to a grid column for this
                                // group, and the grid handles the click as a click on that
                                // column's header.
                                GridViewColumn column = groupedColumn.GetMappedColumn(groupItem, nestedColumn);
                                gridView.HandleColumnHeaderClick(column);
                            }
                        }
                    }
                }
            }
        }

        public override void EditGroupName(Rectangle rowBounds, IGridGroupItem groupItem, GridView gridView, GridViewGroupHeaderStyle style)
        {
            GroupHeaderEditHandler editHandler = new GroupHeaderEditHandler(rowBounds, gridView, groupItem, style,
                UIHelper.GetBoldStyle(style.Font));
            editHandler.EditGroupName();
        }
    }
}
