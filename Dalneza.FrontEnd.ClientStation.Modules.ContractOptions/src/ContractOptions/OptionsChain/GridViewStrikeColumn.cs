/*
 * Shows strike prices in an option chain grid and draws a scroll arrow at the right edge of the
 * strike cell on the first or last visible row of a windowed group. The public column wraps a
 * DGVTextBoxColumnEx, which supplies DGVTextBoxCellEx as its cell template, and that cell does all
 * the custom work. Each cell finds its row's position by comparing the row with the first and last
 * visible children of its parent group. On mouse enter and mouse leave it invalidates edge cells
 * so the arrow can switch to its hover image. It also widens its preferred size by the icon width.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.ContractOptions.OptionsChain
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
    using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
    using Dalneza.FrontEnd.ClientStation.Controls.Grid.Windowed;

    public class GridViewStrikeColumn : GridViewTextBoxColumn
    {
        public GridViewStrikeColumn()
            : this(new DGVTextBoxColumnEx())
        {
        }

        internal GridViewStrikeColumn(DGVTextBoxColumnEx dgvColumn)
            : base(dgvColumn)
        {
        }

        #region DGVTextBoxColumnEx

        /// <summary>
        /// Exists only so the column creates DGVTextBoxCellEx cells; the protected constructor
        /// accepts any template derived from that cell type.
        /// </summary>
        internal class DGVTextBoxColumnEx : DGVTextBoxColumn
        {
            internal DGVTextBoxColumnEx()
                : this(new DGVTextBoxCellEx())
            {
            }

            protected DGVTextBoxColumnEx(DGVTextBoxCellEx dgvCellTemplateEx)
                : base(dgvCellTemplateEx)
            {
            }
        }

        #endregion

        #region DGVTextBoxCellEx

        internal class DGVTextBoxCellEx : DGVTextBoxCell
        {
            /// <summary>
            /// The row's position among its group's visible children; a lone visible row counts as
            /// First.
            /// </summary>
            private enum GroupWindowLocation
            {
                First = 0,
                Last = 1,
                Middle = 2,
            }

            protected override void OnMouseEnter(int rowIndex)
            {
                base.OnMouseEnter(rowIndex);
                this.InvalidateIfCellTopOrBottomWindow(rowIndex);
            }

            protected override void OnMouseLeave(int rowIndex)
            {
                base.OnMouseLeave(rowIndex);
                this.InvalidateIfCellTopOrBottomWindow(rowIndex);
            }

            /// <summary>
            /// Only First and Last rows can show an arrow, so Middle rows are not repainted on
            /// hover. Display list entries that are not IGridRowItem are ignored.
            /// </summary>
            private void InvalidateIfCellTopOrBottomWindow(int rowIndex)
            {
                GridView gv = this.DataGridView.Tag as GridView;
                IGridRowItem gridRowItem = gv.ViewModel.DisplayList[rowIndex] as IGridRowItem;

                if (gridRowItem == null)
                {
                    return;
                }

                if (this.GetItemWindowLocation(gridRowItem) != GroupWindowLocation.Middle)
                {
                    gv.InvalidateCell(this.ColumnIndex, rowIndex);
                }
            }

            public override void PaintInternal(CellPaintMethodArgs args)
            {
                GridViewColumn column = this.OwningColumn.Tag as GridViewColumn;
                GridView gv = this.DataGridView.Tag as GridView;
                GridViewCellStyle gvcs = args.DgvCellStyle.Tag as GridViewCellStyle;
                OptionChainExpiryGridViewModel vm = gv.ViewModel as OptionChainExpiryGridViewModel;

                // The base paints only the background and the borders taken from the grid style,
                // because the content and selection parts are removed. The text and the icon are
                // then drawn by this method.
                args.DgvAdvancedBorderStyle = GridUtils.GetDGVBorderStyle(gvcs, args.DgvAdvancedBorderStyle);
                args.PaintParts = GridUtils.RemoveContentAndSelectionPaintParts(args.PaintParts);
                base.PaintInternal(args);

                const int CenterAlignment = (int)DataGridViewContentAlignment.MiddleCenter
                                            | (int)DataGridViewContentAlignment.TopCenter
                                            | (int)DataGridViewContentAlignment.BottomCenter;

                // If any centre alignment flag is set, the text uses the full cell width;
                // otherwise 16 pixels are kept free on the right for the icon. For example, a
                // left-aligned cell 80 pixels wide renders its text in 64 pixels.
                int iconSpace = (((int)gvcs.Alignment & CenterAlignment) != 0)
                    ? 0
                    : s_imageSize.Width;

                Rectangle cellBounds = new Rectangle(
                    args.CellBounds.X,
                    args.CellBounds.Y,
                    args.CellBounds.Width - iconSpace,
                    args.CellBounds.Height);

                GridUtils.TextAndImageRender(
                    args.Graphics,
                    (string)args.FormattedValue,
                    gvcs.Font,
                    cellBounds,
                    gvcs,
                    0,
                    null);

                IGridRowItem gridRowItem = vm.DisplayList[args.RowIndex] as IGridRowItem;

                if (gridRowItem != null)
                {
                    IWindowedGroupItem windowedParent = gridRowItem.ParentItem as IWindowedGroupItem;
                    GroupWindowLocation groupWindowLocation = this.GetItemWindowLocation(gridRowItem);

                    // The hover image is used only when the hit test reports this same row and
                    // this column.
                    GridViewHitTestInfo info = gv.HitTest();
                    bool isMouseOver = (info.RowIndex == args.RowIndex)
                                       && (info.Column == column);

                    Image imageScroll = null;

                    // The image list holds the plain arrows at index 0 (group can scroll up) and
                    // index 1 (group can scroll down), with their hover versions four slots later
                    // at 4 and 5.
                    int idxOffset = isMouseOver ? 4 : 0;

                    // A row has a single location, so at most one arrow is drawn. A lone visible
                    // row is First and can only get the up arrow.
                    if ((groupWindowLocation == GroupWindowLocation.First) && windowedParent.CanScrollUp)
                    {
                        imageScroll = s_largeExpandCollapseImageList.Images[0 + idxOffset];
                    }
                    if ((groupWindowLocation == GroupWindowLocation.Last) && windowedParent.CanScrollDown)
                    {
                        imageScroll = s_largeExpandCollapseImageList.Images[1 + idxOffset];
                    }

                    if (imageScroll != null)
                    {
                        // Centres the icon vertically and places it flush with the right edge; a
                        // cell 20 pixels high with a 16-pixel icon gives top = CellBounds.Top + 2.
                        int top = args.CellBounds.Top + ((args.CellBounds.Height - imageScroll.Height) / 2);
                        args.Graphics.DrawImage(imageScroll, args.CellBounds.Right - imageScroll.Width, top, imageScroll.Width, imageScroll.Height);
                    }
                }
            }

            /// <summary>
            /// Adds the icon width whatever the alignment, so auto-sizing always leaves room for an
            /// arrow.
            /// </summary>
            protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
            {
                Size textSize = base.GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
                textSize.Width += s_imageSize.Width;
                return textSize;
            }

            /// <summary>
            /// Shared by all cells; the same size sets the reserved text space, the preferred-width
            /// padding and the size of the loaded images.
            /// </summary>
            private readonly static Size s_imageSize = new Size(16, 16);
            private readonly static ImageList s_largeExpandCollapseImageList = GridUtils.LoadImageList("grid-exp-col-large.png", s_imageSize);

            /// <summary>
            /// Hidden children are filtered out, so a hidden row at either end never holds the
            /// arrow. Cast throws if a visible child is not an IGridRowItem.
            /// </summary>
            private List<IGridRowItem> GetVisibleChildRows(IGridGroupItem parentGroup)
            {
                // Enumerable.ToList() has been called to create a copy of the child row items.
                // This is to prevent the enumerator of the child items from being modified while
                // we search for the often show first and last child rows.
                return parentGroup.ChildItems.Where(row => row.Visible).Cast<IGridRowItem>().ToList();
            }

            /// <summary>
            /// First is checked before Last, so with visible rows A, B and C, A is First, C is Last
            /// and B is Middle. Any row that matches neither end, including one missing from the
            /// list, is Middle.
            /// </summary>
            private GroupWindowLocation GetItemWindowLocation(IGridRowItem rowItem)
            {
                IGridGroupItem group = rowItem.ParentItem as IGridGroupItem;
                List<IGridRowItem> visibleChildRows = this.GetVisibleChildRows(group);

                bool isFirstRow = visibleChildRows[0] == rowItem;

                if (isFirstRow)
                {
                    return GroupWindowLocation.First;
                }

                bool isLastRow = visibleChildRows[visibleChildRows.Count - 1] == rowItem;

                if (isLastRow)
                {
                    return GroupWindowLocation.Last;
                }

                return GroupWindowLocation.Middle;
            }
        }

        #endregion
    }
}
