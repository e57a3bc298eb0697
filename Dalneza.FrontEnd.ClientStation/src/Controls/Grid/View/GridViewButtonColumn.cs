/*
 * Puts a custom-drawn button in each cell of a grid column and raises the column's ButtonClicked
 * event when a mouse click or the Enter key activates it. The column wrapper owns an inner
 * DataGridView column whose cell template is DGVButtonCell, and links the two through the inner
 * column's Tag. Per row, the optional state provider returns ButtonCellState flags that decide
 * whether the button, the value and the image are shown and whether clicks are passed on. The
 * color provider supplies the button colors, a split between them and the text color. The cell
 * tracks the hovered row, the focused row and the mouse and key press flags, and reads them when
 * painting to choose the hot, pressed and enabled looks.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using System.Drawing;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary/>
    public class GridViewButtonColumn : GridViewColumn
    {
        /// <summary/>
        public FlatStyle FlatStyle
        {
            get { return _flatStyle; }
            set { _flatStyle = value; }
        }
        /// <summary>
        /// Backing field for FlatStyle. Popup makes PaintInternal draw the button as enabled only
        /// on the hovered or focused row, while any other style draws it enabled on every row.
        /// </summary>
        private FlatStyle _flatStyle = FlatStyle.Standard;

        /// <summary/>
        public bool PaintColorSpot { get; set; }

        /// <summary/>
        public IButtonCellStateProvider CellStateProvider { get; set; }

        /// <summary/>
        public IButtonCellColorProvider CellColorProvider { get; set; }

        /// <summary/>
        public interface IButtonCellStateProvider
        {
            /// <summary/>
            ButtonCellState GetButtonState(object value, IGridRowItem gridItem);
        }

        /// <summary/>
        public interface IButtonCellColorProvider
        {
            /// <summary/>
            Color GetButtonColor(object value, IGridRowItem gridItem);
            /// <summary/>
            Color GetRightButtonColor(object value, IGridRowItem gridItem);
            /// <summary/>
            float GetButtonColorSplit(object value, IGridRowItem gridItem);
            /// <summary/>
            Color GetButtonTextColor(object value, IGridRowItem gridItem);
        }

        /// <summary/>
        [Flags()]
        public enum ButtonCellState
        {
            /// <summary/>
            None = 0,
            /// <summary/>
            UseButton = 1,
            /// <summary/>
            ShowValue = 2,
            /// <summary/>
            ShowImage = 4,
            /// <summary/>
            All = 7,
            /// <summary>Names the module grids use.</summary>
            HasButton = UseButton, CanActOn = UseButton, Split = ShowValue, Hidden = None, Normal = All,
            /// <summary>Value and image without a button.</summary>
            Enabled = ShowValue | ShowImage, Disabled = Enabled, NoEntry = Enabled
        }

        /// <summary/>
        public GridViewButtonColumn() : base(new DGVButtonColumn())
        {
            // The cell reaches this wrapper through the inner column's Tag (see
            // DGVButtonCell.OwningColumn), so this must be set before any cell looks up its owning
            // column.
            DataGridColumn.Tag = this;
        }

        /// <summary/>
        protected GridViewButtonColumn(DataGridViewColumn columnType) : base(columnType)
        {
            // Subclasses that pass their own DataGridView column still need the Tag link, or
            // OwningColumn returns null.
            DataGridColumn.Tag = this;
        }

        /// <inheritdoc/>
        public override GridViewColumn.CellDragMode GetCellDragMode(int rowIndex)
        {
            // Dragging never starts from a button cell.
            return GridViewColumn.CellDragMode.Never;
        }

        /// <summary/>
        public event EventHandler<CellEventArgs> ButtonClicked;

        /// <summary/>
        protected void OnButtonClicked(CellEventArgs args)
        {
            // The event fires only when it has subscribers and the row's state includes UseButton.
            // With no state provider every row counts as clickable, so a row whose state lacks
            // UseButton swallows the click.
            if (ButtonClicked != null)
            {
                if (CellStateProvider == null || (CellStateProvider.
                    GetButtonState(GridView.GetCellValueFromObjectModel(args.GridItem, this), args.GridItem as IGridRowItem)
                    & ButtonCellState.UseButton) > 0)
                {
                    ButtonClicked(this, args);
                }
            }
        }

        /// <summary/>
        internal class DGVButtonColumn : DataGridViewButtonColumn
        {
            /// <summary/>
            internal DGVButtonColumn() : this(new DGVButtonCell()) { }

            /// <summary/>
            internal DGVButtonColumn(DGVButtonCell cellType)
            {
                // Each new row's cell is cloned from this template, so every cell in the column is
                // a DGVButtonCell.
                CellTemplate = cellType;
            }
        }

        /// <summary/>
        internal class DGVButtonCell : DataGridViewButtonCell, IPaintableCell
        {
            /// <summary/>
            private GridViewButtonColumn OwningColumn
            {
                // Returns null unless the inner column's Tag holds a GridViewButtonColumn, which
                // both constructors set.
                get { return base.OwningColumn.Tag as GridViewButtonColumn; }
            }

            /// <summary/>
            internal void SimulateMouseDown(DataGridViewCellMouseEventArgs e)
            {
                // These wrappers let code inside the assembly drive the protected mouse and click
                // handlers without real input.
                OnMouseDown(e);
            }

            /// <summary/>
            internal void SimulateMouseUp(DataGridViewCellMouseEventArgs e)
            {
                OnMouseUp(e);
            }

            /// <summary/>
            internal void SimulateContentClick(DataGridViewCellEventArgs e)
            {
                OnContentClick(e);
            }

            #region Fields

            /// <summary/>
            protected static readonly int ImageMargin = 2;

            /// <summary/>
            protected static readonly int ButtonPadding = 2;

            #endregion

            #region DataGridViewButtonCell overrides

            /// <summary/>
            protected override void OnEnter(int rowIndex, bool throughMouseClick)
            {
                // Remembering the focused row lets PaintInternal draw the keyboard pressed state
                // only on that row.
                _focusRow = rowIndex;
                base.OnEnter(rowIndex, throughMouseClick);

                InvalidateCell(rowIndex);
            }

            /// <summary/>
            protected override void OnLeave(int rowIndex, bool throughMouseClick)
            {
                if (rowIndex == _focusRow)
                {
                    // -2 matches no row, not even the header row at -1, so after this no row
                    // counts as focused.
                    _focusRow = -2;
                }
                base.OnLeave(rowIndex, throughMouseClick);

                InvalidateCell(rowIndex);
            }

            /// <summary/>
            protected override void OnKeyPress(KeyPressEventArgs e, int rowIndex)
            {
                // Enter and Space both show the pressed look through _keyDown, but only Enter is
                // marked to raise the click on key up.
                if (e.KeyChar == '\r' || e.KeyChar == ' ')
                {
                    _enterKeyPressed = e.KeyChar == '\r';
                    _keyDown = true;
                }
                base.OnKeyPress(e, rowIndex);

                InvalidateCell(rowIndex);
            }

            /// <summary/>
            protected override void OnKeyUp(KeyEventArgs e, int rowIndex)
            {
                // Any key release clears both flags, so the pressed look ends even when the
                // released key was not the one pressed.
                if (_enterKeyPressed)
                {
                    RaiseClickEvent(rowIndex);
                }

                _keyDown = _enterKeyPressed = false;
                base.OnKeyUp(e, rowIndex);

                InvalidateCell(rowIndex);
            }

            /// <summary/>
            protected override void OnMouseEnter(int rowIndex)
            {
                // Recorded before the state check so hovering is tracked on every row. The repaint
                // only happens for rows whose state includes UseButton, because only those draw a
                // hot look.
                this._mouseOverRow = rowIndex;
                base.OnMouseEnter(rowIndex);

                // Rows that are not IGridRowItem, such as the add row, are skipped with no
                // repaint.
                IGridRowItem gridItem = OwningColumn.GridView.ViewModel.DisplayList[rowIndex] as IGridRowItem;
                if (gridItem != null)
                {
                    ButtonCellState state = OwningColumn.CellStateProvider == null ? ButtonCellState.All
                        : OwningColumn.CellStateProvider.GetButtonState(
                        OwningColumn.GridView.GetCellValueFromObjectModel(gridItem, OwningColumn), gridItem);
                    if ((state & ButtonCellState.UseButton) > 0)
                    {
                        InvalidateCell(rowIndex);
                    }
                }
            }

            private void InvalidateCell(int rowIndex)
            {
                // Redraws only this column's cell in the given row.
                this.DataGridView.InvalidateCell(this.ColumnIndex, rowIndex);
            }

            /// <summary/>
            protected override void OnMouseLeave(int rowIndex)
            {
                if (this._mouseOverRow == rowIndex)
                {
                    this._mouseOverRow = -2;
                }

                // Leaving the cell cancels a mouse press, so dragging off a held button does not
                // keep it drawn pressed.
                _mouseDown = false;
                base.OnMouseLeave(rowIndex);

                IGridRowItem gridItem = OwningColumn.GridView.ViewModel.DisplayList[rowIndex] as IGridRowItem;
                if (gridItem != null)
                {
                    ButtonCellState state = OwningColumn.CellStateProvider == null ? ButtonCellState.All
                        : OwningColumn.CellStateProvider.GetButtonState(
                        OwningColumn.GridView.GetCellValueFromObjectModel(gridItem, OwningColumn), gridItem);
                    if ((state & ButtonCellState.UseButton) > 0)
                    {
                        InvalidateCell(rowIndex);
                    }
                }
            }

            /// <summary/>
            protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
            {
                // The pressed look is shown only while the pointer is also over the same row; see
                // Pressed in PaintInternal.
                _mouseDown = true;
                base.OnMouseDown(e);
            }

            /// <summary/>
            protected override void OnMouseUp(DataGridViewCellMouseEventArgs e)
            {
                _mouseDown = false;
                base.OnMouseUp(e);
                // Repaints so the button loses its pressed look right after release.
                InvalidateCell(e.RowIndex);
            }

            /// <summary/>
            public virtual object GetClipboardContentForCellInternal(int rowIndex, bool firstCell, bool lastCell, bool inFirstRow, bool inLastRow, string format)
            {
                // Public pass-through so shared grid code can reach the protected clipboard
                // method.
                return GetClipboardContent(rowIndex, firstCell, lastCell, inFirstRow, inLastRow, format);
            }

            /// <summary/>
            public virtual Size GetPreferredSizeInternal(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
            {
                return GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
            }

            /// <summary/>
            protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
            {
                // do not compute anything for add row
                IGridRowItem gridItem = OwningColumn.GridView.ViewModel.DisplayList[rowIndex] as IGridRowItem;
                if (gridItem == null)
                {
                    return Size.Empty;
                }

                // With no state provider the row is treated as All, so the size covers both value
                // and image.
                ButtonCellState state = OwningColumn.CellStateProvider == null ?
                    ButtonCellState.All : OwningColumn.CellStateProvider.GetButtonState(
                    OwningColumn.GridView.GetCellValueFromObjectModel(gridItem, OwningColumn), gridItem);

                GridViewCellStyle style = cellStyle.Tag as GridViewCellStyle;

                // The image is looked up with state None for sizing, which can differ from the
                // state used when painting.
                Image image = OwningColumn.GridView.GetImageForCell(rowIndex, ColumnIndex, style,
                    ButtonCellState.None);

                // Example: if the base size is 40 wide, adding 2 * ButtonPadding gives 44 before
                // the branches below.
                Size grahpicsSize = base.GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);

                // add left and right button margins
                grahpicsSize.Width += 2 * ButtonPadding;

                // ShowValue takes precedence: a cell that shows its value is sized by GridUtils
                // even if it also shows an image. Only an image-only cell gets the width of its
                // reserved image space, and a cell with neither flag asks for no space.
                if ((state & ButtonCellState.ShowValue) > 0)
                {
                    return GridUtils.AdjustPreferredSize(grahpicsSize, DataGridView, rowIndex, ColumnIndex, ImageMargin,
                        cellStyle.Tag as GridViewCellStyle);
                }
                else if ((state & ButtonCellState.ShowImage) > 0)
                {
                    // For a 16-pixel image at scale 1 this is 16 + 2 * 2 = 20. With no image it is
                    // 0.
                    grahpicsSize.Width = GetImageReservedSpace(image, grahpicsSize);
                    return grahpicsSize;
                }

                return System.Drawing.Size.Empty;
            }

            private void RaiseClickEvent(int rowIndex)
            {
                // Builds the event data from the displayed item at this row. OnButtonClicked then
                // decides whether the event actually fires.
                GridView gridView = this.DataGridView.Tag as GridView;
                IGridItem model = gridView.ViewModel.DisplayList[rowIndex];
                OwningColumn.OnButtonClicked(new CellEventArgs { ColumnName = OwningColumn.Name, GridItem = model, RowIndex = rowIndex });
            }

            /// <summary/>
            protected override void OnContentClick(DataGridViewCellEventArgs e)
            {
                // Mouse clicks on the content reach the column here, and Enter reaches it through
                // OnKeyUp.
                RaiseClickEvent(e.RowIndex);
                base.OnContentClick(e);
            }


            protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState,
                object value, object formattedValue, string errorText, DataGridViewCellStyle dgvCellStyle, DataGridViewAdvancedBorderStyle dgvAdvancedBorderStyle,
                DataGridViewPaintParts paintParts)
            {
                // Painting goes through the shared GridUtils.CellPaint, with this cell passed as
                // the paintable cell. PaintInternal is this cell's own drawing routine.
                GridUtils.CellPaint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, dgvCellStyle,
                    dgvAdvancedBorderStyle, paintParts, this, this, true);
            }

            /// <summary/>
            public virtual void PaintInternal(CellPaintMethodArgs args)
            {
                GridView gridView = this.DataGridView.Tag as GridView;

                GridViewCellStyle style = args.DgvCellStyle.Tag as GridViewCellStyle;

                args.DgvAdvancedBorderStyle = GridUtils.GetDGVBorderStyle(style, args.DgvAdvancedBorderStyle);
                // Only the background, border and focus parts go to the base painter. The base
                // button face and text are left out, because the renderer and the text calls below
                // draw them.
                base.Paint(args.Graphics, args.ClipBounds, args.CellBounds, args.RowIndex, args.CellState, args.Value,
                    args.FormattedValue, args.ErrorText, args.DgvCellStyle, args.DgvAdvancedBorderStyle,
                    (args.PaintParts & (DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.Focus)));

                // These defaults are used for the header row and for rows with no color provider.
                // A split of 0 means the background is painted in a single color.
                Color buttonColor = SystemColors.Control;
                Color rightButtonColor = SystemColors.Control;
                float colorSpit = 0;

                // Stays None for the header row and for non-IGridRowItem rows, so those get no
                // button, no image flag and no value.
                ButtonCellState buttonState = ButtonCellState.None;
                object modelObject = null;
                IGridRowItem gridItem = null;
                if (args.RowIndex >= 0)
                {
                    gridItem = gridView.ViewModel.DisplayList[args.RowIndex] as IGridRowItem;
                    if (gridItem != null)
                    {
                        if (OwningColumn.CellStateProvider != null)
                        {
                            buttonState = OwningColumn.CellStateProvider.GetButtonState(args.Value, gridItem);
                        }
                        else
                        {
                            buttonState = ButtonCellState.All;
                        }


                        modelObject = gridItem.WrappedObject;

                        if (OwningColumn.CellColorProvider != null)
                        {
                            buttonColor = OwningColumn.CellColorProvider.GetButtonColor(args.Value, gridItem);
                            rightButtonColor = OwningColumn.CellColorProvider.GetRightButtonColor(args.Value, gridItem);
                            colorSpit = OwningColumn.CellColorProvider.GetButtonColorSplit(args.Value, gridItem);
                        }
                    }
                }

                // special handling for 0 padding
                if (args.DgvAdvancedBorderStyle.Top == DataGridViewAdvancedCellBorderStyle.Single)
                {
                    // With a single top border, the area is moved down one pixel and shortened by
                    // one so the button sits below the border line.
                    Rectangle r = args.CellBounds;
                    r.Height -= 1;
                    r.Y += 1;
                    args.CellBounds = r;
                }

                if ((buttonState & ButtonCellState.UseButton) > 0)
                {
                    if (OwningColumn.CellColorProvider != null)
                    {
                        // The text color is written into the shared GridViewCellStyle, which is
                        // then passed to GetImageForCell and the text rendering further down.
                        style.ForeColor = OwningColumn.CellColorProvider.GetButtonTextColor(args.Value, gridItem);
                    }
                    else
                    {
                        style.ForeColor = OwningColumn.CellStyle.ForeColor;
                    }

                    PriceControlRenderer renderer = PriceControlRenderer;

                    // Hot follows the hovered row. Pressed needs either focus with a key held or
                    // hover with the mouse held, so a press on one row never shows on another.
                    PriceButtonDrawInfo drawInfo = new PriceButtonDrawInfo
                    {
                        Color = buttonColor,
                        Enabled = OwningColumn.FlatStyle == FlatStyle.Popup ? _mouseOverRow == args.RowIndex
                            || _focusRow == args.RowIndex : true,
                        Hot = _mouseOverRow == args.RowIndex,
                        Pressed = (_focusRow == args.RowIndex && _keyDown) || (_mouseOverRow == args.RowIndex && _mouseDown)
                    };

                    if (args.DgvAdvancedBorderStyle.Left != DataGridViewAdvancedCellBorderStyle.None ||
                        args.DgvAdvancedBorderStyle.Right != DataGridViewAdvancedCellBorderStyle.None)
                    {
                        args.CellBounds.Inflate(-ButtonPadding, 0);
                    }

                    if ((args.PaintParts & DataGridViewPaintParts.Background) > 0)
                    {
                        // Two passes with different clip regions split the face. Example: width
                        // 100 and split 0.25 give 25 pixels in the button color, and the rest from
                        // x + 25 in the right color. Both passes draw the full button, and each is
                        // clipped to its part.
                        if (rightButtonColor == buttonColor || colorSpit == 0)
                        {
                            renderer.PaintButtonBackground(args.Graphics, args.CellBounds, drawInfo);
                        }
                        else
                        {
                            Rectangle r = args.CellBounds;
                            RectangleF left = new RectangleF(r.X, r.Y, r.Width * colorSpit, r.Height);
                            RectangleF right = new RectangleF(r.X + r.Width * colorSpit, r.Y, r.Width, r.Height);

                            Region oldClip = args.Graphics.Clip;
                            try
                            {
                                args.Graphics.Clip = new Region(left);
                                renderer.PaintButtonBackground(args.Graphics, args.CellBounds, drawInfo);
                                args.Graphics.Clip = new Region(right);
                                drawInfo.Color = rightButtonColor;
                                renderer.PaintButtonBackground(args.Graphics, args.CellBounds, drawInfo);
                            }
                            finally
                            {
                                // The caller's clip is restored even if the renderer throws, so
                                // later painting is not limited to one half.
                                args.Graphics.Clip = oldClip;
                            }
                        }
                    }

                    // Moving the content one pixel right and down while a press is held makes the
                    // text and image look pushed in.
                    if (_mouseDown || _keyDown)
                    {
                        Rectangle r = args.CellBounds;
                        r.Location = new Point(args.CellBounds.X + 1, args.CellBounds.Y + 1);
                        args.CellBounds = r;
                    }
                }
                else
                {
                    // Rows without a button reset the text to the column's color, except on
                    // selected rows, which keep the color from their style.
                    bool isRowSelected = gridItem != null && gridItem.IsSelected;
                    if (!isRowSelected)
                    {
                        style.ForeColor = OwningColumn.CellStyle.ForeColor;
                    }
                }

                args.CellBounds.Inflate(-ButtonPadding, -ButtonPadding);


                Image image = gridView.GetImageForCell(args.RowIndex, ColumnIndex, style,
                    buttonState);

                // Example: a 24-pixel-high area and a 16-pixel image give an offset of 4. Dividing
                // by the scale factor then gives a y of Y + 4 at scale 1.
                int vertOffset = (args.CellBounds.Height - (image != null ? image.Height : 0)) / 2;

                double iconScaleFactor = GetIconScaleFactor(args.CellBounds.Size);

                Point iconLocation = new Point(
                    args.CellBounds.X + ImageMargin,
                    args.CellBounds.Y + (int)(vertOffset / iconScaleFactor ));

                // The color spot is filled where the icon goes before the image is rendered below,
                // so the image ends up on top of it.
                if (OwningColumn.PaintColorSpot && gridItem != null && image != null && OwningColumn.CellColorProvider != null)
                {
                    PaintSpot(args.Graphics, new Rectangle(iconLocation, image.Size),
                        OwningColumn.CellColorProvider.GetButtonColor(args.Value, gridItem));
                }

                int iconSpace = GetImageReservedSpace(image, args.CellBounds.Size);

                if (image != null && (buttonState & ButtonCellState.ShowImage) > 0)
                {
                    // An image shows only with ShowImage. The value text beside it shows only with
                    // ShowValue, and is otherwise empty.
                    string content = (buttonState & ButtonCellState.ShowValue) > 0 ? args.FormattedValue as string : string.Empty;

                    if ((buttonState & ButtonCellState.ShowValue) == 0)
                    {
                        // Image-only cells center the reserved icon space. Example: width 60 and
                        // iconSpace 20 give xOffset 20, so the bounds start 20 pixels in and are
                        // 20 wide.
                        int xOffset = (args.CellBounds.Width - iconSpace) / 2;
                        if (xOffset > 0)
                        {
                            args.CellBounds = new Rectangle(args.CellBounds.X + xOffset,
                                args.CellBounds.Y, Math.Min(iconSpace, args.CellBounds.Width - 2 * ButtonPadding),
                                args.CellBounds.Height);
                        }
                    }

                    GridUtils.TextAndImageRenderAndMeasure(args.Graphics, content, args.DgvCellStyle.Font,
                        args.CellBounds, OwningColumn.CellStyle, ImageMargin, image, false, true, false, false);

                    // After the image is drawn, the bounds are narrowed to start past the icon
                    // space, so the text below does not overlap it.
                    Rectangle rect = args.CellBounds;
                    rect.X = args.CellBounds.X + iconSpace;
                    rect.Width = args.CellBounds.Width - iconSpace;
                    args.CellBounds = rect;
                }

                if ((args.PaintParts & DataGridViewPaintParts.ContentForeground) > 0)
                {
                    string content = (buttonState & ButtonCellState.ShowValue) > 0 ? args.FormattedValue as string : string.Empty;

                    // center image in cell
                    if (image != null && (buttonState & ButtonCellState.ShowImage) > 0 && (buttonState & ButtonCellState.ShowValue) == 0)
                    {
                        int xOffset = (args.CellBounds.Width - image.Width) / 2;
                        args.CellBounds = new Rectangle(args.CellBounds.X + xOffset, args.CellBounds.Y,
                            image.Width, args.CellBounds.Height);
                    }

                    GridUtils.TextAndImageRender(args.Graphics, content,
                        args.DgvCellStyle.Font, args.CellBounds, style, 0, null);
                }

            }

            private PriceControlRenderer _priceControlRenderer;

            private PriceControlRenderer PriceControlRenderer
            {
                get
                {
                    // Created on first use and then reused for every later paint of this cell.
                    if (_priceControlRenderer == null)
                    {
                        _priceControlRenderer = UIHelper.GetPriceControlRenderer();
                    }
                    return _priceControlRenderer;
                }
            }

            /// <summary/>
            protected int GetImageReservedSpace(Image image, Size cellSize)
            {
                if (image == null)
                {
                    return 0;
                }
                // The reserved width is the scaled image width plus ImageMargin on each side.
                // Example: scale 2 and a 16-pixel image give 32 + 4 = 36.
                return (int)(GetIconScaleFactor(cellSize) * image.Width) + 2 * ImageMargin;
            }

            private void PaintSpot(Graphics graphics, Rectangle rect, Color color)
            {
                System.Drawing.Drawing2D.SmoothingMode oldSmoothingMode = graphics.SmoothingMode;
                // The smoothing mode is saved and restored around a high-quality ellipse fill. The
                // ellipse is inset by one pixel inside the image rectangle.
                using (Brush fillBrush = new SolidBrush(color))
                {
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

                    rect.Inflate(-1, -1);

                    graphics.FillEllipse(fillBrush, rect);
                }
                graphics.SmoothingMode = oldSmoothingMode;
            }



            /// <summary/>
            protected double GetIconScaleFactor(Size cellSize)
            {
                switch (OwningColumn.CellStyle.ImageScalingMode)
                {
                    case ImageScalingMode.Proportional:
                        // The usable height is the cell height minus both margins, measured
                        // against a 16-pixel base. Example: height 36 gives 32 / 16 = 2. Height 26
                        // gives 1.375, which is under 1.5 and becomes 1.
                        double scale = (double)(cellSize.Height - ImageMargin * 2) / 16;
                        // don't scale below 1.5
                        if (scale < 1.5) { scale = 1; }
                        return scale;
                    case ImageScalingMode.ProportionalIntegerScale:
                        // Integer division gives whole steps with a floor of 1. Example: height 40
                        // gives 36 / 16 = 2, and height 30 gives 26 / 16 = 1.
                        return Math.Max(1, (int)(cellSize.Height - ImageMargin * 2) / 16);
                    default:
                        return 1;
                }
            }

            /// <summary/>
            public override DataGridViewCellStyle GetInheritedStyle(DataGridViewCellStyle inheritedCellStyle, int rowIndex, bool includeColors)
            {
                // The base inherited style is computed first and then passed to GridUtils, which
                // returns the style actually used.
                DataGridViewCellStyle inhStyle = base.GetInheritedStyle(inheritedCellStyle, rowIndex, includeColors);
                return GridUtils.GetInheritedStyle(inhStyle, rowIndex, DataGridView, ColumnIndex);
            }

            #endregion

            /// <summary>
            /// Interaction state shared by the event handlers and PaintInternal. -2 marks "no row"
            /// because it cannot equal any real row or the header row at -1.
            /// </summary>
            private int _mouseOverRow = -2;
            private int _focusRow = -2;
            /// <summary>
            /// Set by an Enter or Space press and cleared on any key up. _enterKeyPressed is set
            /// only for Enter and makes the key up raise a click.
            /// </summary>
            private bool _keyDown;
            private bool _enterKeyPressed;
            /// <summary>
            /// Set on mouse down and cleared on mouse up or on leaving the cell.
            /// </summary>
            private bool _mouseDown;
        }
    }
}
