/*
 * Draws group header rows of a grid and handles mouse input on them, as a base that concrete
 * renderers extend with their own Render and EditGroupName. Static helpers paint the background,
 * the borders, the focus rectangle, text with an image, nested column headings and expand/collapse
 * icons, which come from two image lists loaded once per class. A double-click on a user group's
 * rendered text opens an inline rename box through the nested edit handler; a double-click
 * anywhere else flips the group's collapsed flag. The handler puts a TextBox on the grid, sizes it
 * to the measured header text, and on Enter or loss of focus moves the group's rows into a user
 * group named by the typed text before removing the box; Escape discards it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public abstract class BaseGroupHeaderRowRenderer : IGroupHeaderRowRenderer
    {
        private const int SCellPadding = 3;

        /// <summary>
        /// Both lists are loaded once, when the class is initialised, and shared by every renderer.
        /// The icon methods below index them 0 to 3, adding 2 when the mouse is over the icon and 1
        /// when the group is collapsed, so each list must hold at least four images.
        /// </summary>
        private static readonly ImageList s_largeExpandCollapseImageList = GridUtils.LoadImageList("grid-exp-col-large.png", new Size(16, 16));
        private static readonly ImageList s_smallExpandCollapseImageList = GridUtils.LoadImageList("grid-exp-col-small.png", new Size(10, 10));

        public BaseGroupHeaderRowRenderer()
        {
        }

        public static ImageList LargeExpandCollapseImageList
        {
            get
            {
                return s_largeExpandCollapseImageList;
            }
        }

        /// <summary>
        /// Subclasses paint the whole row here, using the protected helpers below as building
        /// blocks.
        /// </summary>
        public abstract void Render(Graphics graphics, Rectangle rowBounds, IGridGroupItem groupItem,
            GridView gridView, GridViewGroupHeaderStyle style, Point mouseLocation, bool rowHasFocus);

        /// <summary>
        /// Does nothing by default, so single clicks have no effect unless a subclass overrides
        /// this.
        /// </summary>
        public virtual void MouseClick(Rectangle rowBounds, IGridGroupItem groupItem,
            GridView gridView, GridViewGroupHeaderStyle style, Point mouseLocation)
        {	
        }

        /// <summary>
        /// Hit-tests the header text with the style's own font style. For a non-null user group, a
        /// double-click on its rendered text or image starts a rename. Any other double-click
        /// toggles collapse, and so does every double-click on a group that is not a non-null user
        /// group.
        /// </summary>
        public virtual void MouseDoubleClick(Rectangle rowBounds, IGridGroupItem groupItem,
            GridView gridView, GridViewGroupHeaderStyle style, Point mouseLocation)
        {
            if(IsInUserGroupTextArea(rowBounds, groupItem, gridView, style, style.Font.Style, mouseLocation))
            {
                EditGroupName(rowBounds, groupItem, gridView, style);
            }
            else
            {
                // Toggle expanded/collapsed state
                groupItem.Collapsed = !groupItem.Collapsed;
            }
        }

        /// <summary>
        /// Subclasses supply the rename; GroupHeaderEditHandler is a ready implementation they can
        /// construct and call.
        /// </summary>
        public abstract void EditGroupName(Rectangle rowBounds, IGridGroupItem groupItem,
            GridView gridView, GridViewGroupHeaderStyle style);

        /// <summary>
        /// Holds the row bounds, grid, group and style captured when the edit starts. EditGroupName
        /// creates the box, and the event lambdas keep the instance alive until the box is closed.
        /// </summary>
        public class GroupHeaderEditHandler
        {
            private Rectangle _rowBounds;
            private readonly GridView _gridView;
            private readonly IGridGroupItem _groupItem;
            private readonly GridViewGroupHeaderStyle _style;
            /// <summary>
            /// Used only to measure the starting width, so the box first opens as wide as the
            /// header text would be drawn in this style.
            /// </summary>
            private readonly FontStyle _fontStyle;

            public GroupHeaderEditHandler(Rectangle rowBounds, GridView gridView,
                IGridGroupItem groupItem, GridViewGroupHeaderStyle style, FontStyle fontStyle)
            {
                _rowBounds = rowBounds;
                _gridView = gridView;
                _groupItem = groupItem;
                _style = style;
                _fontStyle = fontStyle;
            }

            public void EditGroupName()
            {
                TextBox editBox = new TextBox();
                editBox.Font = _style.Font;
                // Aligns the box with the row's left edge and centres it vertically: a 24-pixel
                // row with a 20-pixel box gives Y + 2.
                editBox.Location = new Point(_rowBounds.Location.X,
                    _rowBounds.Location.Y + ((_rowBounds.Height - (editBox.Height)) / 2));
                // GroupInstanceValue.Value must not be null here, because ToString is called on
                // it.
                editBox.Text = _groupItem.GroupInstanceValue.Value.ToString();
                // Reserves room for a row-count suffix such as " (12) ", so the box starts about
                // as wide as the header text.
                string extraText = " (" + _groupItem.DisplayRowCount + ") ";
                int width = 0;
                using (Graphics graphics = _gridView.CreateGraphics())
                {
                    // A temporary font is built only when the requested style differs from the
                    // box's font, and it is disposed right after measuring.
                    if (_fontStyle != editBox.Font.Style)
                    {
                        using (Font f = new Font(editBox.Font, _fontStyle))
                        {
                            width = (int)graphics.MeasureString(editBox.Text + extraText, f).Width + 3; // 3 is the padding of a datagridviewcell
                        }
                    }
                    else
                    {
                        width = (int)graphics.MeasureString(editBox.Text + extraText, editBox.Font).Width + 3; // 3 is the padding of a datagridviewcell
                    }
                }
                // Example: with a 300-pixel row and text measuring 120, the width is 123. That
                // becomes the minimum, and the row width becomes the maximum, so typing can grow
                // the box up to 300 but never shrink it below 123.
                editBox.Width = Math.Min(_rowBounds.Width, width);
                editBox.MinimumSize = new Size(editBox.Width, editBox.MinimumSize.Height);
                editBox.MaximumSize = new Size(_rowBounds.Width, editBox.MaximumSize.Height);
                _gridView.Controls.Add(editBox);
                // The handler is kept in a variable so that Enter and Escape can detach it before
                // closing the box, which keeps Leave from running GroupName_Edited again as focus
                // moves away.
                EventHandler leaveEventHandler = (sender, e) => GroupName_Edited(sender, e);
                editBox.Leave += leaveEventHandler;
                editBox.KeyPress += (sender, e) =>
                {
                    // Enter commits and Escape discards without touching the group; any other key
                    // is simply typed into the box.
                    if (e.KeyChar == (char)13)//Enter
                    {
                        var tb = sender as TextBox;
                        tb.Leave -= leaveEventHandler;
                        GroupName_Edited(sender, e);
                    }
                    else if (e.KeyChar == (char)27) //escape
                    {
                        var tb = sender as TextBox;
                        tb.Leave -= leaveEventHandler;
                        _gridView.Controls.Remove(tb);
                        tb.Dispose();
                    }
                };
                // Re-measures the text on every change with the box's own font and clamps the
                // width between the minimum and maximum. Unlike the starting width, this
                // measurement adds no 3-pixel padding and ignores _fontStyle.
                editBox.TextChanged += (sender, e) =>
                {
                    var tb = sender as TextBox;
                    using (Graphics graphics = _gridView.CreateGraphics())
                    {
                        tb.Width = Math.Min(editBox.MaximumSize.Width, Math.Max(editBox.MinimumSize.Width,
                            (int)graphics.MeasureString(tb.Text + extraText, tb.Font).Width));
                    }
                };
                editBox.Visible = true;
                editBox.BringToFront();
                // The box must take focus so that clicking elsewhere raises Leave, which commits
                // the edit.
                editBox.Focus();
            }

            /// <summary>
            /// Collects the group's rows first, then moves them only when the text is usable. The
            /// box is removed and disposed, and focus returns to the group row, whether or not
            /// anything changed.
            /// </summary>
            private void GroupName_Edited(object sender, EventArgs e)
            {
                TextBox groupTextbox = sender as TextBox;
                // Rows are looked up by the header text the grid shows for this group, not by the
                // group item itself.
                List<object> rows = _gridView.ViewModel.GetAllItemsInGroup(_gridView.GetTextForGroupHeader(_groupItem,_style));

                // An empty entry, or one equal to the group description's null display value,
                // leaves the rows where they are.
                if (groupTextbox.Text.Length > 0 && groupTextbox.Text != _groupItem.GroupInstanceValue.GroupDescription.DisplayValueIfNull)
                {
                    _gridView.ViewModel.AddItemsToUserGroup(rows, groupTextbox.Text);
                }
                _gridView.Controls.Remove(groupTextbox);
                groupTextbox.Dispose();
                _gridView.SetFocusAt(_groupItem);
            }
        }

        /// <summary>
        /// Only a non-null user group can match. The text is laid out the same way as for drawing,
        /// with the style's font style combined with fontStyle, and the result is true when the
        /// mouse falls inside the measured text-and-image bounds.
        /// </summary>
        protected static bool IsInUserGroupTextArea(Rectangle rowBounds, IGridGroupItem groupItem,
            GridView gridView, GridViewGroupHeaderStyle style, FontStyle fontStyle, Point mouseLocation)
        {
            bool inIt = false;
            if(groupItem.IsNonNullUserGroupItem)
            {
                // Keeps the rightmost 40 pixels out of the text area: a 300-pixel row gives a
                // 260-pixel area.
                Rectangle textBounds = new Rectangle(rowBounds.X, rowBounds.Y, rowBounds.Width - 40, rowBounds.Height);
                Image groupImage = gridView.GetImageForGroupHeader(groupItem, style);
                string text = gridView.GetTextForGroupHeader(groupItem, style);

                using(Font f = new Font(style.Font, style.Font.Style | fontStyle))
                {
                    using(Graphics graphics = gridView.CreateGraphics())
                    {
                        Rectangle renderedBounds = GridUtils.TextAndImageRenderAndMeasure(
                            graphics, text, f, textBounds, style, 2, groupImage, false, false, true, true);

                        inIt = renderedBounds.Contains(mouseLocation);
                    }
                }
            }
            return inIt;
        }

        public static void DrawBackground(Graphics graphics, Rectangle rowBounds, Color backColour, Color gradientBackColour)
        {
            // Without visual styles the row gets a flat fill of backColour. With them it gets a
            // vertical gradient from gradientBackColour at the top to backColour at the bottom. On
            // that path rowBounds needs a nonzero width and height, because LinearGradientBrush
            // rejects an empty rectangle.
            if(!Application.RenderWithVisualStyles)
            {
                using(Brush backColourBrush = new SolidBrush(backColour))
                {
                    graphics.FillRectangle(backColourBrush, rowBounds);
                }
            }
            else
            {
                
                using(LinearGradientBrush backGroundGradientBrush = new LinearGradientBrush(rowBounds, gradientBackColour, backColour, LinearGradientMode.Vertical))
                {
                    graphics.FillRectangle(backGroundGradientBrush, rowBounds);
                }

            }
        }

        /// <summary>
        /// Used to draw the borders for group header
        /// </summary>
        protected void DrawBorder(Graphics graphics, Rectangle rowBounds, Color gridColor, GridViewBorderStyle borderStyle)
        {
            using(Pen borderPen = new Pen(gridColor, 1.0f))
            {
                // Right and Bottom are exclusive edges, so the corners take -1 to keep lines
                // inside the row: for X 0 and width 100 the right line is at x 99. Each side is
                // drawn independently according to its own border style.
                Point topLeft = new Point(rowBounds.Left, rowBounds.Top);
                Point topRight = new Point(rowBounds.Right - 1, rowBounds.Top);
                Point bottomLeft = new Point(rowBounds.Left, rowBounds.Bottom - 1);
                Point bottomRight = new Point(rowBounds.Right - 1, rowBounds.Bottom - 1);
    			
                if(borderStyle.Top == CellBorderStyle.Single)
                {
                    graphics.DrawLine(borderPen, topLeft, topRight);
                }
                if(borderStyle.Bottom == CellBorderStyle.Single)
                {
                    graphics.DrawLine(borderPen, bottomLeft, bottomRight);
                }
                if(borderStyle.Right == CellBorderStyle.Single)
                {
                    graphics.DrawLine(borderPen, topRight, bottomRight);
                }
                if(borderStyle.Left == CellBorderStyle.Single)
                {
                    graphics.DrawLine(borderPen, topLeft, bottomLeft);
                }
            }
        }

        /// <summary>
        /// For each visible grouped column with nested headings enabled, paints the non-empty
        /// nested column headings clipped to the row. Returns the bounding rectangle of the painted
        /// headings, or Rectangle.Empty when none overlap the row.
        /// </summary>
        protected Rectangle DrawNestedGroupHeaders(GridView gridView, Rectangle rowBounds, Graphics graphics, IGridGroupItem groupItem)
        {
            Rectangle unionRect = Rectangle.Empty;

            // render headings for nested columns
            foreach (GridViewColumn column in gridView.Columns)
            {
                GridViewGroupedColumn groupedColumn = column as GridViewGroupedColumn;
                if (groupedColumn != null && groupedColumn.RenderNestedColumnHeading && groupedColumn.Visible)
                {
                    // A grouped column at display index 1 is skipped.
                    bool frozenColumns = groupedColumn.DisplayIndex== 1;
                    if (!frozenColumns)
                    {
                        GridViewColumnHeaderStyle cs = gridView.ComputeHeaderCellStyle(groupedColumn.DataGridViewColumn.Index);

                        foreach (GridViewColumn nc in groupedColumn.VisibleColumns)
                        {
                            if (!groupedColumn.IsNestedColumnEmpty(groupItem, nc))
                            {
                                Rectangle colRect = groupedColumn.GetNestedColumnDisplayRectangle(nc);
                                Rectangle rect = rowBounds;

                                // consider heading sub columns within the group header row...
                                rect.Intersect(colRect);

                                // ...but ensure that the resulting height doesn't shrink when a sub column header is empty
                                if (!rect.Equals(Rectangle.Empty) && rect.Height < rowBounds.Height)
                                    rect.Height = rowBounds.Height;

                                // Builds the union by hand. Example: (10,0,50,20) joined with
                                // (80,0,40,20) gives left 10 and right 120, so the result is
                                // (10,0,110,20). The variable named height holds the bottom edge.
                                if (unionRect.Equals(Rectangle.Empty))
                                {
                                    unionRect = rect;
                                }
                                else if (!rect.Equals(Rectangle.Empty))
                                {
                                    int right = unionRect.Right > rect.Right ? unionRect.Right : rect.Right;
                                    int height = unionRect.Bottom > rect.Bottom ? unionRect.Bottom : rect.Bottom;
                                    int left = unionRect.Left < rect.Left ? unionRect.Left : rect.Left;
                                    int top = unionRect.Top < rect.Top ? unionRect.Top : rect.Top;
                                    unionRect = new Rectangle(left, top, right - left, height - top);
                                }

                                // The nested column's header style is merged over the grouped
                                // column's computed header style, then converted into a
                                // DataGridViewCellStyle seeded from the grid's default cell style.
                                GridViewColumnHeaderStyle headerStyle = cs.Clone() as GridViewColumnHeaderStyle;
                                headerStyle.Merge(nc.HeaderStyle);
                                DoubleBufferedDataGridView dgv = gridView.DataGridView;

                                DataGridViewCellStyle dgvStyle = new DataGridViewCellStyle(dgv.DefaultCellStyle);
                                dgvStyle = headerStyle.CreateDGVCellStyle(dgvStyle);

                                // Text and painting come from the column mapped for this group, so
                                // headings can differ from group to group. The mapped header cell
                                // must implement IPaintableCell, since ipc is used without a
                                // check.
                                GridViewColumn mappedColumn = groupedColumn.GetMappedColumn(groupItem, nc);
                                DataGridViewCell cell = mappedColumn.HeaderCell;
                                IPaintableCell ipc = cell as IPaintableCell;

                                // A nested column outside the row intersects to an empty rectangle
                                // and is neither painted nor counted toward the area above.
                                if (!rect.Equals(Rectangle.Empty))
                                {
                                    // Row index -1 and the ContentForeground part mean only the
                                    // heading text is painted, over the background the row already
                                    // has.
                                    CellPaintMethodArgs args = new CellPaintMethodArgs(
                                        graphics,
                                        rect,
                                        rect,
                                        -1,
                                        DataGridViewElementStates.Visible,
                                        mappedColumn.HeaderText,
                                        mappedColumn.HeaderText,
                                        "",
                                        dgvStyle,
                                        dgv.AdvancedCellBorderStyle,
                                        System.Windows.Forms.DataGridViewPaintParts.ContentForeground);

                                    ipc.PaintInternal(args);
                                }
                            }
                        }
                    }
                }
            }

            // A zero-width result is normalised to Rectangle.Empty, so callers have a single value
            // to test.
            if (unionRect.Width == 0)
            {
                unionRect = Rectangle.Empty;
            }
            return unionRect;
        }

        private void DrawVerticalSeparator(Graphics graphics, Rectangle bounds, int x)
        {
            graphics.DrawLine(Pens.DarkGray, x - 1, bounds.Top + 1, x - 1, bounds.Bottom - 3);
            graphics.DrawLine(Pens.White, x, bounds.Top + 1, x, bounds.Bottom - 3);
        }

        /// <summary>
        /// Draws only when the row has focus and the grid shows focus cues. The rectangle first
        /// shrinks by one for the exclusive right and bottom edges, then by one more on each side
        /// that has a single border. Example: a 100 by 20 row with top and bottom borders gives Y +
        /// 1, width 99 and height 17, which keeps the dotted line inside both border lines.
        /// </summary>
        protected static void DrawFocusRectangle(Graphics graphics, Rectangle rowBounds,
            GridView gridView, GridViewBorderStyle borderStyle, bool rowHasFocus)
        {
            DoubleBufferedDataGridView dataGridView = gridView.DataGridView;
            if(rowHasFocus && dataGridView.ShowFocusCuesPublic)
            {
                Rectangle rectangle = rowBounds;
                rectangle.Height--;
                rectangle.Width--;

                if(borderStyle.Top == CellBorderStyle.Single)
                {
                    rectangle.Y++;
                    rectangle.Height--;
                }
                if(borderStyle.Bottom == CellBorderStyle.Single)
                {
                    rectangle.Height--;
                }
                if(borderStyle.Left == CellBorderStyle.Single)
                {
                    rectangle.X++;
                    rectangle.Width--;
                }
                if(borderStyle.Right == CellBorderStyle.Single)
                {
                    rectangle.Width--;
                }

                using(Pen focusPen = new Pen(Color.Black, 1.0f))
                {
                    focusPen.DashStyle = DashStyle.Dot;
                    graphics.DrawRectangle(focusPen, rectangle);
                }
            }
        }

        /// <summary>
        /// Gets the image and text from the grid and delegates. The text is drawn with the style's
        /// font as it is, while the hit test may add an extra font style.
        /// </summary>
        protected static void DrawTextAndImage(Graphics graphics, Rectangle textBounds,
            GridViewGroupHeaderStyle style, IGridGroupItem groupItem, GridView gridView)
        {
            Image groupImage = gridView.GetImageForGroupHeader(groupItem, style);
            string text = gridView.GetTextForGroupHeader(groupItem, style);
            DrawTextAndImage(graphics, textBounds, style, text, groupImage);
        }

        protected static void DrawTextAndImage(Graphics graphics, Rectangle textBounds, GridViewGroupHeaderStyle style, string text, Image image)
        {
            GridUtils.TextAndImageRender(graphics, text, style.Font, textBounds, style, 2, image);
        }

        /// <summary>
        /// Example: collapsed and hovered picks index 3, expanded and not hovered picks index 0.
        /// The image is drawn at its own size at location.
        /// </summary>
        public static void DrawLargeExpandCollapseIcon(Graphics graphics, Point location, bool collapsed, bool mouseOver)
        {
            int extra = 0;
            if(mouseOver)
            {
                extra = 2;
            }
            Image largeExpandCollapse;
            if(collapsed)
            {
                largeExpandCollapse = s_largeExpandCollapseImageList.Images[extra+1];
            }
            else
            {
                largeExpandCollapse = s_largeExpandCollapseImageList.Images[extra];
            }
            graphics.DrawImageUnscaled(largeExpandCollapse, location);
        }

        /// <summary>
        /// Uses the same indexing as the large icon, over the small list.
        /// </summary>
        public static void DrawSmallExpandCollapseIcon(Graphics graphics, Point location, bool collapsed, bool mouseOver)
        {
            int extra = 0;
            if(mouseOver)
            {
                extra = 2;
            }
            Image smallExpandCollapse;
            if(collapsed)
            {
                smallExpandCollapse = s_smallExpandCollapseImageList.Images[extra+1];
            }
            else
            {
                smallExpandCollapse = s_smallExpandCollapseImageList.Images[extra];
            }
            graphics.DrawImageUnscaled(smallExpandCollapse, location);
        }

        /// <summary>
        /// Renderers can use these sizes to lay out space for an icon before drawing it.
        /// </summary>
        public static Size GetLargeExpandCollapseIconSize()
        {
            return LargeExpandCollapseImageList.ImageSize;
        }

        public static Size GetSmallExpandCollapseIconSize()
        {
            return s_smallExpandCollapseImageList.ImageSize;
        }

        /// <summary>
        /// rowBounds is a struct passed by value, so intersecting it leaves the caller's rectangle
        /// unchanged. Returns Rectangle.Empty when the column is not found or does not overlap the
        /// row.
        /// </summary>
        protected Rectangle GetColumnWithinHeaderBounds(
            GridView gridView,
            Rectangle rowBounds,
            string columnName)
        {
            GridViewColumn column = gridView.GetColumnByName(columnName);
            if(column != null)
            {
                rowBounds.Intersect(column.DisplayRectangle);
                return rowBounds;
            }
            return Rectangle.Empty;
        }
    }
}
