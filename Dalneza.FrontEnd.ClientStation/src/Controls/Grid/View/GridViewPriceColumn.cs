/*
 * Displays IPrice values in a grid column of button-style cells and decides, price by price, what
 * each cell shows: the value, a movement image, a delay marker or a no-access marker. The default
 * constructor attaches a state provider, a colour provider, a tooltip formatter and a movement
 * image source, and each of them reads the column's flags whenever it is asked. The nested
 * DGVPriceCell finds the column through its WinForms column's Tag and finds the view through the
 * DataGridView's Tag. It uses these to measure its preferred size, to paint the main price part
 * with the decipips in a smaller font, and to produce clipboard text. The movement images are held
 * in static fields, so every column of this type shares them.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Grid column whose cells are drawn as buttons holding a price; IsPriceDisplayable,
    /// IsValueDisplayable and IsTooltipDisplayable form three nested levels of visibility used by
    /// the providers and the cell painter.
    /// </summary>
    public class GridViewPriceColumn : GridViewButtonColumn
    {
        /// <summary>
        /// Shortcuts to the application-wide resource handler and string table, used by the nested
        /// tooltip formatter, the cell painter and the image source.
        /// </summary>
        private static ResourceHandler Resources => ClientStation.Resources;
        private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
        #region Properties

        /// <summary>
        /// Determines whether the movement indicator is shown
        /// </summary>
        public bool ShowPriceMovement { get; set; }

        /// <summary>
        /// Determines whether the delay indicator is shown
        /// </summary>
        public bool ShowPriceDelay { get; set; }

        /// <summary>
        /// Determines whether the no access indicator is shown
        /// </summary>
        public bool ShowPriceNoAccessMarker { get; set; }

        /// <summary>
        /// Determines how the price image is rendered
        /// </summary>
        public PriceRenderProps PriceRenderProperties { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// Creates a new GridViewPriceColumn object with default properties.
        /// </summary>
        public GridViewPriceColumn() : this(new DGVPriceColumn())
        {
            // Right alignment for both cell and header puts the default style on the painter's
            // right-aligned branch, where decipips are measured first and drawn at the right end
            // of the cell.
            this.CellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.HeaderStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            // Clearing NullValue on the wrapped WinForms column leaves a null cell value with no
            // default placeholder to format.
            DataGridColumn.DefaultCellStyle.NullValue = null;
            // Each provider keeps a reference to this column and reads its flags at call time, so
            // changing ShowPriceDelay, OnlyShowValidPrices or similar after construction affects
            // the next paint or query.
            this.CellStateProvider = new DefaultButtonStateProvider(this);
            this.ReadOnly = true;
            // Delay and no-access markers default to on and decipip alignment is reserved;
            // ShowPriceMovement stays false, so MovementImageSource returns no image until it is
            // set.
            this.ShowPriceDelay = true;
            this.ShowPriceNoAccessMarker = true;
            this.PriceRenderProperties = PriceRenderProps.AlignOnDecipips;
            this.CellColorProvider = new DefaultButtonColorProvider(this);
            this.TooltipTextFormatter = new TooltipFormatter(this);
            // Created with allowAlternativeImages left at false, so this column always gets the
            // plain up/down images.
            this.ImageSource = new MovementImageSource(this);
        }

        /// <summary>
        /// Used by the default constructor to hand the base a DGVPriceColumn, whose cell template
        /// is a DGVPriceCell.
        /// </summary>
        internal GridViewPriceColumn(DGVPriceColumn dgvColumn) : base(dgvColumn)
        {
        }
        #endregion

        /// <summary>
        /// Looks up the row's IGridRowItem and asks the cell state provider for the price's state;
        /// a cell is draggable only when the UseButton bit is absent. The default state provider
        /// never sets UseButton, so while it is installed every row holding an IGridRowItem returns
        /// Always.
        /// </summary>
        public override CellDragMode GetCellDragMode(Int32 rowIndex)
        {
            IGridRowItem gridItem = this.GridView.ViewModel.DisplayList[rowIndex] as IGridRowItem;
            if (null == gridItem)
                return CellDragMode.Never;

            ButtonCellState state = base.CellStateProvider.GetButtonState(this.GridView.GetCellValueFromObjectModel(gridItem, this), gridItem);
            // UseButton clear means the cell is not acting as a clickable button, so dragging it
            // is allowed.
            if ((state & ButtonCellState.UseButton) <= 0)
                return CellDragMode.Always;

            return CellDragMode.Never;
        }

        #region Private methods
        /// <summary>
        /// Determines whether the column is allowed to show only valid prices
        /// </summary>
        public bool OnlyShowValidPrices { get; set; }

        /// <summary>
        /// Determines whether the given price is considered as fit to be displayed
        /// </summary>
        /// <param name="price"></param>
        /// <returns></returns>
        protected bool IsPriceDisplayable(IPrice price)
        {
            if (null == price)
                return false;
            if (!price.IsValidValue)
                return false;
            // A price with no market side short-circuits to displayable even for types that would
            // otherwise be rejected below.
            if (price.MarketSide == MarketSide.None)
                return true;

            if (price.PriceType == PriceType.Trade ||
                (price.PriceType == PriceType.Realtime && price.Delay == 0))
            {
                return true;
            }

            // Everything past this point is a delayed or secondary price, which is hidden under
            // the valid-only setting.
            if (OnlyShowValidPrices)
                return false;

            if (price.PriceType == PriceType.Realtime ||
                price.PriceType == PriceType.Closing)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines whether the given price is fit to be shown as a button (price itself or NP or SA)
        /// </summary>
        /// <param name="price"></param>
        /// <returns></returns>
        protected bool IsValueDisplayable(IPrice price)
        {
            // These guards repeat the ones in IsPriceDisplayable because the extra type checks
            // below would otherwise accept an invalid NoPrice or NoTickets price.
            if (null == price)
                return false;
            if (!price.IsValidValue)
                return false;

            return (IsPriceDisplayable(price) ||
                    price.PriceType == PriceType.NoPrice ||
                    price.PriceType == PriceType.NoTickets);
        }

        /// <summary>
        /// Determines whether the given price is fit to show a description in a tooltip
        /// </summary>
        /// <param name="price"></param>
        /// <returns></returns>
        protected bool IsTooltipDisplayable(IPrice price)
        {
            if (null == price)
                return false;
            if (!price.IsValidValue)
                return false;
            return (IsPriceDisplayable(price) ||
                    price.PriceType == PriceType.NoPrice ||
                    price.PriceType == PriceType.NoTickets ||
                    price.PriceType == PriceType.NoAccess);
        }
        #endregion Private methods

        /// <summary>
        /// Tooltip formatter that builds the tooltip from the column's display rules rather than
        /// from the cell's formatted text.
        /// </summary>
        class TooltipFormatter : IGridItemPropertyFormatter
        {
            readonly GridViewPriceColumn _column;

            public TooltipFormatter(GridViewPriceColumn col)
            {
                _column = col;
            }

            public object FormatValue(object propertyValue, object modelObject)
            {
                IPrice price = propertyValue as IPrice;
                // Non-prices, and invalid prices other than NoAccess, get an empty tooltip.
                if ((null == price) || (!price.IsValidValue && price.PriceType != PriceType.NoAccess))
                    return string.Empty;

                // The delay alone decides the Delayed attribute here; the price's own
                // PriceAttributes are not passed on.
                var priceAttrs = price.Delay > 0 ? PriceAttributes.Delayed : PriceAttributes.Normal;
                string toolTip;
                if (_column.IsTooltipDisplayable(price))
                {
                    // Trading state is fixed to Normal, and only TooltipText is used from the
                    // computed fields.
                    var priceFields = UIHelper.CalculatePriceFields(
                        price.MarketSide, price.PriceType, price.Value, price.Movement,
                        priceAttrs, null, price.DisplayExchangeId,
                        TradingState.Normal, price.Delay, false);
                    toolTip = priceFields.TooltipText;
                }
                else
                {
                    // Prices that are not tooltip-displayable still report a positive delay by
                    // formatting the delay resource string with the Delay value; otherwise the
                    // tooltip is empty.
                    toolTip = price.Delay > 0 ? string.Format(Strings.TooltipPriceControlDelayedPrice1, price.Delay) : string.Empty;
                }
                return toolTip;
            }
        }

        /// <summary>
        /// WinForms column type whose default template is a DGVPriceCell, so new rows are created
        /// with the price cell painter.
        /// </summary>
        internal class DGVPriceColumn : DGVButtonColumn
        {
            internal DGVPriceColumn() : this(new DGVPriceCell())
            {
            }

            internal DGVPriceColumn(DGVPriceCell dgvCellTemplate) : base(dgvCellTemplate)
            {
            }

            public override DataGridViewCell CellTemplate
            {
                get { return base.CellTemplate; }
                set
                {  // Ensure that the cell used for the template is a DGVPriceCell.
                    // A null template is passed through to the base; otherwise the template's
                    // runtime type is compared with DGVPriceCell through IsAssignableFrom, and
                    // InvalidCastException is thrown when that check fails.
                    if (value != null &&
                        !value.GetType().IsAssignableFrom(typeof(DGVPriceCell)))
                    {
                        throw new InvalidCastException("Must be a DGVPriceCell");
                    }
                    base.CellTemplate = value;
                }
            }
        }


        /// <summary>
        /// WinForms cell that measures and paints an IPrice, splitting it into main part and
        /// decipips and adding delay and no-access markers.
        /// </summary>
        internal class DGVPriceCell : DGVButtonCell, IPaintableCell
        {
            public override Type ValueType
            {
                get
                {
                    //type of value is a potentially mutable IPrice interface
                    return typeof(object);
                }
            }

            /// <summary>
            /// The formatted value may be a string from the column formatter or the IPrice itself,
            /// which is why PaintInternal and GetClipboardContent test for both.
            /// </summary>
            public override Type FormattedValueType
            {
                get
                {
                    return typeof(object);
                }
            }

            public override Type EditType
            {
                get
                {
                    return typeof(IPrice);
                }
            }

            /// <summary>
            /// Resolves the owning GridViewPriceColumn through the WinForms column's Tag; the
            /// result is null if the Tag holds anything else.
            /// </summary>
            GridViewPriceColumn OwningColumn
            {
                get { return base.OwningColumn.Tag as GridViewPriceColumn; }
            }

            /// <summary>
            /// The view is taken from the DataGridView's Tag and is needed to reach the view
            /// model's DisplayList and the cell value lookup.
            /// </summary>
            GridView GridView
            {
                get
                {
                    GridView view = this.DataGridView.Tag as GridView;
                    return view;
                }
            }

            /// <summary>
            /// Public entry that forwards to the protected GetClipboardContent override, so grid
            /// utilities can request clipboard text for this cell.
            /// </summary>
            public override Object GetClipboardContentForCellInternal(
                Int32 rowIndex,
                Boolean firstCell,
                Boolean lastCell,
                Boolean inFirstRow,
                Boolean inLastRow,
                String format)
            {
                return this.GetClipboardContent(
                    rowIndex,
                    firstCell,
                    lastCell,
                    inFirstRow,
                    inLastRow,
                    format);
            }

            /// <summary>
            /// Public entry that forwards to the protected GetPreferredSize override.
            /// </summary>
            public override Size GetPreferredSizeInternal(
                Graphics graphics,
                DataGridViewCellStyle cellStyle,
                int rowIndex,
                Size constraintSize)
            {
                return this.GetPreferredSize(
                    graphics,
                    cellStyle,
                    rowIndex,
                    constraintSize);
            }

            /// <summary>
            /// Width is built up step by step: text measured in the style's font, bold if
            /// MainPriceComponentBold is set, then button padding on both sides, then one image
            /// slot if ShowImage is set and a second slot for the delay marker. It returns
            /// Size.Empty when the row has no IGridRowItem or its value is not an IPrice, so such
            /// rows do not widen the column.
            /// </summary>
            protected override Size GetPreferredSize(
                Graphics graphics,
                DataGridViewCellStyle cellStyle,
                int rowIndex,
                Size constraintSize)
            {
                GridViewCellStyle style = cellStyle.Tag as GridViewCellStyle;
                IGridRowItem gridItem = this.GridView.ViewModel.DisplayList[rowIndex] as IGridRowItem;
                if (null == gridItem)
                {
                    return Size.Empty;
                }

                IPrice price = this.GridView.GetCellValueFromObjectModel(gridItem, this.OwningColumn) as IPrice;
                if (null == price)
                {
                    return Size.Empty;
                }

                String formattedValue = null;
                // A column formatter takes precedence; its result is measured only if it is a
                // string.
                if (this.OwningColumn.Formatter != null)
                {
                    object modelObject = gridItem.WrappedObject;
                    formattedValue = this.OwningColumn.Formatter.FormatValue(price, modelObject) as String;
                }

                // With AlignOnDecipips set and an instrument without decimal pips, a "0" is
                // appended, so "1.2345" is measured as "1.23450". This reserves the width of a
                // decipip digit, so prices with and without decipips get the same width.
                if (null == formattedValue)
                {
                    formattedValue = Formatting.FormatPrice(price);
                    if ((PriceRenderProps.AlignOnDecipips & this.OwningColumn.PriceRenderProperties) > 0 &&
                        !price.InstrumentData.AllowDecimalPips)
                    {
                        formattedValue += "0";
                    }
                }

                Size retSize;

                // The temporary bold font is disposed right after measuring; the style font itself
                // is left untouched.
                if ((PriceRenderProps.MainPriceComponentBold & this.OwningColumn.PriceRenderProperties) > 0)
                {
                    using (Font tmpFont = new Font(style.Font, UIHelper.GetBoldStyle(style.Font)))
                    {
                        retSize = TextRenderer.MeasureText(formattedValue, tmpFont);
                    }
                }
                else
                {
                    retSize = TextRenderer.MeasureText(formattedValue, style.Font);
                }

                // The image is fetched with ButtonCellState.None and only its size is used,
                // through GetImageReservedSpace.
                var image = this.OwningColumn.GridView.GetImageForCell(
                    rowIndex, this.ColumnIndex, style, ButtonCellState.None); 
                retSize.Width += (2 * ButtonPadding);

                ButtonCellState buttonState = OwningColumn.CellStateProvider.GetButtonState(
                    OwningColumn.GridView.GetCellValueFromObjectModel(gridItem, this.OwningColumn), gridItem);
                if ((buttonState & ButtonCellState.ShowImage) > 0)
                    retSize.Width += GetImageReservedSpace(image, retSize);

                // Space for the delay marker is reserved whenever delay markers are on and the
                // valid-only setting is off, whether or not this price is delayed. With ShowImage
                // also set, two image slots are added.
                if (OwningColumn.ShowPriceDelay && !OwningColumn.OnlyShowValidPrices)
                    retSize.Width += GetImageReservedSpace(image, retSize);
                
                return retSize;
            }

            /// <summary>
            /// Hands all painting to GridUtils.CellPaint, passing this cell in both cell roles;
            /// being sealed, it cannot be overridden, and PaintInternal is the overridable step.
            /// </summary>
            protected sealed override void Paint(
                Graphics graphics,
                Rectangle clipBounds,
                Rectangle cellBounds,
                int rowIndex,
                DataGridViewElementStates cellState,
                object value,
                object formattedValue,
                string errorText,
                DataGridViewCellStyle dgvCellStyle,
                DataGridViewAdvancedBorderStyle dgvAdvancedBorderStyle,
                DataGridViewPaintParts paintParts)
            {
                GridUtils.CellPaint(graphics,
                    clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText,
                    dgvCellStyle, dgvAdvancedBorderStyle, paintParts,
                    this, this, true);
            }


            /// <summary>
            /// Paints in two passes: the base paints everything except the content foreground on a
            /// clone of the arguments, then this method draws the price text, decipips and markers
            /// into the bounds the base pass left behind. The delay marker is drawn last, over or
            /// beside the text, depending on the bounds chosen for it.
            /// </summary>
            public override void PaintInternal(CellPaintMethodArgs args)
            {
                var view = this.DataGridView.Tag as GridView;
                var style = args.DgvCellStyle.Tag as GridViewCellStyle;
                var column = this.OwningColumn;

                // The border style is adjusted from the grid style before cloning, so both passes
                // share it.
                args.DgvAdvancedBorderStyle = GridUtils.GetDGVBorderStyle(style, args.DgvAdvancedBorderStyle);
                
                // A clone is used so that removing ContentForeground for the base pass does not
                // change the paint parts checked below.
                CellPaintMethodArgs calcArgs = (CellPaintMethodArgs)args.Clone();
                calcArgs.PaintParts &= ~DataGridViewPaintParts.ContentForeground;
                base.PaintInternal(calcArgs);

                if (!GridUtils.IsRenderingContent(args.PaintParts))
                {
                    return;
                }

                // Takes the CellBounds as they stand in the clone after the base pass, so the
                // price is drawn inside the same area as the button.
                args.CellBounds = calcArgs.CellBounds;

                // A non-price formatted value, such as a formatter string, falls back to the raw
                // value as the price. A null formatted value leaves price null and ends painting.
                IPrice price = args.FormattedValue as IPrice;
                if (null == price && args.FormattedValue != null)
                    price = args.Value as IPrice;
                if (null == price)
                    return;

                Color foreColor = GridUtils.TextColor(style);
                Rectangle priceBounds = args.CellBounds;
                var validity = Prices.PriceAid.PriceTypeToPriceValidity(price.PriceType);

                // Marker bounds are computed only when a no-access marker or a delay marker will
                // be drawn. The icon size comes from the cell's image, or from the no-access icon
                // when there is none.
                Rectangle actualSupplementaryImageBounds = Rectangle.Empty;
                if ((price.PriceType == PriceType.NoAccess && column.ShowPriceNoAccessMarker) ||
                    (price.Delay > 0 && column.ShowPriceDelay && validity == PriceValidity.PriceOk))
                {
                    var cellImage = view.GetImageForCell(args.RowIndex, this.ColumnIndex, style, ButtonCellState.None);
                    var iconSize = cellImage != null ? cellImage.Size : Resources.GetIcon((int)OtherIcon.NoAccess).Size;
                    actualSupplementaryImageBounds = GetSupplementaryIconLocation(args, price, iconSize);

                    // A delayed valid price shifts the text to start right of the marker. For
                    // example, with a cell at X 100 and width 80 and a marker whose right edge is
                    // 118, the price bounds become X 118 and width 62.
                    if (price.Delay > 0 && column.ShowPriceDelay && validity == PriceValidity.PriceOk)
                    {
                        priceBounds = new Rectangle(
                            actualSupplementaryImageBounds.Right,
                            args.CellBounds.Y,
                            args.CellBounds.Right - actualSupplementaryImageBounds.Right,
                            args.CellBounds.Height);
                    }
                }

                // Row indexes below zero skip value drawing entirely. Otherwise ShowValue from the
                // state provider decides between drawing the value and drawing the no-access
                // marker alone.
                if (args.RowIndex >= 0 &&
                    (column.CellStateProvider.GetButtonState(price, view.ViewModel.DisplayList[args.RowIndex] as IGridRowItem) & ButtonCellState.ShowValue) > 0)
                {
                    // A string formatted value came from the column formatter and is drawn as-is,
                    // with no decipip split.
                    String s = args.FormattedValue as String;

                    if (null != s)
                    {
                        GridUtils.TextAndImageRender(args.Graphics,
                            s, args.DgvCellStyle.Font, priceBounds, style,
                            GridViewButtonColumn.DGVButtonCell.ImageMargin, null);
                    }
                    else
                    {
                        TextFormatFlags textAlign = GridUtils.MapToTextAlignment(style.Alignment) |
                            TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.EndEllipsis;
                        // Used as a mask to remove VerticalCenter from the alignment flags, so
                        // vertical placement comes from the bounds given to DrawText.
                        const TextFormatFlags hPad = ~TextFormatFlags.VerticalCenter; 

                        // FormatPrice fills priceParts with First, Pips and DeciPips alongside the
                        // full string.
                        PriceParts priceParts = new PriceParts();
                        s = Formatting.FormatPrice(price, priceParts);

                        // Prices whose validity is not PriceOk, such as placeholders, are drawn
                        // whole and centred horizontally in the original bounds.
                        if (validity != PriceValidity.PriceOk)
                        {
                            TextRenderer.DrawText(args.Graphics, s, style.Font, priceBounds, foreColor,
                                (textAlign & hPad) |
                                TextFormatFlags.Default |
                                TextFormatFlags.HorizontalCenter);
                        }
                        else
                        {
                            // Bounds are tightened to the digit height, so the main and small
                            // fonts can share a baseline-like placement.
                            priceBounds = ShrinkBoundsToTextHeight(args, style, priceBounds, priceParts);

                            // On right-aligned styles the decipip gap is carved off the right end
                            // before the main part is drawn. This also happens without decipips
                            // when AlignOnDecipips is set, so main parts line up across rows.
                            if (!String.IsNullOrEmpty(priceParts.DeciPips) || ((PriceRenderProps.AlignOnDecipips & this.OwningColumn.PriceRenderProperties) > 0))
                            {
                                // display digipips in smaller font
                                if (style.Alignment == DataGridViewContentAlignment.BottomRight ||
                                    style.Alignment == DataGridViewContentAlignment.MiddleRight ||
                                    style.Alignment == DataGridViewContentAlignment.TopRight)
                                {
                                    // Small font size: when GetLargerFontSize does not shrink the
                                    // size, GetSmallerFontSize with 2 is used; otherwise the size
                                    // is scaled by 0.8, so 10pt becomes 8pt.
                                    float fontSize = GridUtils.GetLargerFontSize(style.Font.Size, 1) >= style.Font.Size ?
                                        GridUtils.GetSmallerFontSize(style.Font.Size, 2) : style.Font.Size * 0.8f;
                                    using (var smallFont = new Font(style.Font.FontFamily, fontSize, style.Font.Style))
                                    {
                                        Rectangle decipipsBounds;
                                        // Narrows priceBounds by the decipip gap and returns the
                                        // separate bounds the small text is drawn in.
                                        priceBounds = this.MeasureDeciPips(args.Graphics, style, smallFont, priceBounds, priceParts, out decipipsBounds);

                                        if (!String.IsNullOrEmpty(priceParts.DeciPips))
                                        {
                                            s = priceParts.First + priceParts.Pips;
                                            String leftText = priceParts.First + priceParts.Pips;
                                            // ModifyString lets the measurement rewrite s when the
                                            // text would be shortened with an ellipsis. Comparing
                                            // it with the separately built leftText shows whether
                                            // the main part fits, and decipips are drawn only when
                                            // it does.
                                            TextRenderer.MeasureText(s, style.Font, priceBounds.Size, textAlign | TextFormatFlags.ModifyString);
                                            if (s == leftText)
                                            {
                                                TextRenderer.DrawText(args.Graphics, priceParts.DeciPips,
                                                    smallFont, decipipsBounds, foreColor,
                                                    (textAlign & hPad) |
                                                    TextFormatFlags.Default |
                                                    TextFormatFlags.NoPadding);
                                            }
                                        }
                                    }
                                }
                            }

                            // The main part is First plus Pips, drawn bold or regular, and always
                            // without the decipips.
                            if ((PriceRenderProps.MainPriceComponentBold & this.OwningColumn.PriceRenderProperties) > 0)
                            {
                                using (Font boldFont = new Font(style.Font, UIHelper.GetBoldStyle(style.Font)))
                                {
                                    TextRenderer.DrawText(args.Graphics, priceParts.First + priceParts.Pips,
                                        boldFont, priceBounds, foreColor,
                                        (textAlign & hPad) |
                                        TextFormatFlags.Default |
                                        TextFormatFlags.NoPadding);
                                }
                            }
                            else
                            {   // draw main part
                                TextRenderer.DrawText(args.Graphics, priceParts.First + priceParts.Pips,
                                    style.Font, priceBounds, foreColor,
                                    (textAlign & hPad) |
                                    TextFormatFlags.Default |
                                    TextFormatFlags.NoPadding);
                            }

                            // For left and centre alignments the decipips are drawn after the main
                            // part. Its width is measured, and for centre alignment the bounds
                            // first move by half the free width. For example, width 80 and main
                            // text 50 gives an offset of 15, and after moving past the text the
                            // decipips start 65 in.
                            if (!String.IsNullOrEmpty(priceParts.DeciPips) &&
                                style.Alignment != DataGridViewContentAlignment.BottomRight &&
                                style.Alignment != DataGridViewContentAlignment.TopRight &&
                                style.Alignment != DataGridViewContentAlignment.MiddleRight)
                            {
                                s = priceParts.First + priceParts.Pips;
                                String fullText = priceParts.First + priceParts.Pips;
                                Size dipipsSize = TextRenderer.MeasureText(s, style.Font, priceBounds.Size, textAlign | TextFormatFlags.ModifyString);
                                // As above, decipips are drawn only when the main part was not
                                // truncated.
                                if (s == fullText)
                                {
                                    if (style.Alignment == DataGridViewContentAlignment.MiddleCenter ||
                                        style.Alignment == DataGridViewContentAlignment.BottomCenter ||
                                        style.Alignment == DataGridViewContentAlignment.TopCenter)
                                    {
                                        int offset = (priceBounds.Width - dipipsSize.Width)/2;
                                        priceBounds.X += offset;
                                        priceBounds.Width -= offset;
                                    }

                                    priceBounds.X += dipipsSize.Width;
                                    priceBounds.Width -= dipipsSize.Width;

                                    float fontSize = GridUtils.GetLargerFontSize(style.Font.Size, 1) >= style.Font.Size ?
                                        GridUtils.GetSmallerFontSize(style.Font.Size, 2) : style.Font.Size * 0.8f;
                                    using (var smallFont = new Font(style.Font.FontFamily, fontSize, style.Font.Style))
                                    {
                                        Rectangle decipipsBounds;
                                        priceBounds = this.MeasureDeciPips(args.Graphics, style, smallFont, priceBounds, priceParts, out decipipsBounds);
                                        TextRenderer.DrawText(args.Graphics, priceParts.DeciPips,
                                            smallFont, decipipsBounds, foreColor,
                                            (textAlign & hPad) |
                                            TextFormatFlags.Default |
                                            TextFormatFlags.NoPadding);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (price.PriceType == PriceType.NoAccess && column.ShowPriceNoAccessMarker)
                {
                    PriceDrawHelper.DrawPriceNoAccessMarker(args.Graphics, actualSupplementaryImageBounds, Color.Black);
                }

                // Drawn after the text, in the bounds left of the shifted price text.
                if (price.Delay > 0 && column.ShowPriceDelay && validity == PriceValidity.PriceOk)
                {
                    PriceDrawHelper.DrawPriceDelayMarker(args.Graphics, actualSupplementaryImageBounds, Color.Black);
                }
            }

            /// <summary>
            /// Places the marker at the left margin, vertically centred, with the margin divided by
            /// the icon scale factor. The size is scaled only when the factor exceeds 1, so a
            /// factor of 1.5 turns 16x16 into 24x24. When the value is not displayable the marker
            /// is centred in the whole cell. A non-empty rectangle is then shrunk on every side by
            /// twice ImageMargin times the factor.
            /// </summary>
            private Rectangle GetSupplementaryIconLocation(CellPaintMethodArgs args, IPrice price, Size cellIconSize)
            {
                double factor = GetIconScaleFactor(args.CellBounds.Size);
                int margin = (args.CellBounds.Height - cellIconSize.Height) / 2;
                var p = new Point(args.CellBounds.X + GridViewButtonColumn.DGVButtonCell.ImageMargin,
                    args.CellBounds.Y + (int)(margin / factor));
                var size = cellIconSize;
                if (factor > 1 && !size.IsEmpty)
                {
                    size = new Size((int)(cellIconSize.Width * factor), (int)(cellIconSize.Height * factor));
                }
                if (!OwningColumn.IsValueDisplayable(price))
                {
                    p = new Point(args.CellBounds.X + (args.CellBounds.Width - size.Width) / 2,
                                    args.CellBounds.Y + (args.CellBounds.Height - size.Height) / 2);
                }
                var rect = new Rectangle(p, size);
                if (!size.IsEmpty)
                {
                    var marg = (int)(-(GridViewButtonColumn.DGVButtonCell.ImageMargin * 2) * factor);
                    rect.Inflate(marg, marg);
                }
                return rect;
            }

            /// <summary>
            /// Measures the first character of the main part with a typographic, far-aligned
            /// format. The gap between the bounds height and that glyph's height is removed
            /// according to vertical alignment. For example, height 20 and glyph 12 give a gain of
            /// 8: bottom moves Y by 8 and sets height 12, middle moves Y by 4 and sets height 16,
            /// top keeps Y and sets height 12. Other alignment values leave the bounds unchanged.
            /// </summary>
            static Rectangle ShrinkBoundsToTextHeight(CellPaintMethodArgs args, GridViewCellStyle csStyle, Rectangle textBounds, PriceParts priceParts)
            {
                var sf = new StringFormat(StringFormat.GenericTypographic);
                sf.FormatFlags &= ~StringFormatFlags.LineLimit;
                sf.Alignment = StringAlignment.Far;
                sf.LineAlignment = StringAlignment.Far;
                sf.SetMeasurableCharacterRanges(new[] { new CharacterRange(0, 1) });
                Region[] posRegions = args.Graphics.MeasureCharacterRanges(priceParts.First + priceParts.Pips, csStyle.Font,
                    new RectangleF(textBounds.X, textBounds.Y, textBounds.Width, textBounds.Height), sf);
                RectangleF digitBounds = posRegions[0].GetBounds(args.Graphics);
                int heightGain = textBounds.Height - (int)digitBounds.Height;

                DataGridViewContentAlignment colAlign = csStyle.Alignment;

                switch (colAlign)
                {
                    case DataGridViewContentAlignment.BottomLeft:
                    case DataGridViewContentAlignment.BottomCenter:
                    case DataGridViewContentAlignment.BottomRight:
                        {
                            textBounds.Height -= heightGain;
                            textBounds.Y += heightGain;
                            break;
                        }
                    case DataGridViewContentAlignment.MiddleLeft:
                    case DataGridViewContentAlignment.MiddleCenter:
                    case DataGridViewContentAlignment.MiddleRight:
                        {
                            textBounds.Height -= heightGain / 2;
                            textBounds.Y += heightGain / 2;
                            break;
                        }
                    case DataGridViewContentAlignment.TopLeft:
                    case DataGridViewContentAlignment.TopCenter:
                    case DataGridViewContentAlignment.TopRight:
                        {
                            textBounds.Height -= heightGain;
                            break;
                        }
                }

                return textBounds;
            }

            /// <summary>
            /// Returns the main bounds narrowed by the decipip gap and outputs decipipsBounds,
            /// which keep the same X, start lower by the top offset, and are narrower by the
            /// separator width when needed. The gap is one "0" wide, or the decipips width plus the
            /// separator width when that is larger. For example, DeciPips "5" measuring 6, a zero
            /// measuring 6 and a separator measuring 3 give a gap of 9.
            /// </summary>
            Rectangle MeasureDeciPips(Graphics graphics, GridViewCellStyle csStyle, Font smallFont, Rectangle textBounds, PriceParts priceParts, out Rectangle decipipsBounds)
            {
                //calculating small font top offset - it's different from the main font, so we can't rely on simple alignment method
                FontFamily fontFamily = csStyle.Font.FontFamily;
                //total size of font minus smallfont size = space above and below smallfont
                //then times actual line height = actual vertical gap available for diff. between largefont and smallfont
                //then times the ration of line height between ascent and actual font line height = ascent/space between baselines
                //then divided by actual font size to isolate single-font-based variables so it can be used with smallfont
                float offsetTopRatio = ((csStyle.Font.Size - smallFont.Size) * csStyle.Font.GetHeight(graphics) *
                    fontFamily.GetCellAscent(csStyle.Font.Style) / fontFamily.GetLineSpacing(csStyle.Font.Style)) /
                    csStyle.Font.Size;
                //texts to measure: decipoint part minus 0, 0, whole decipips minus 0
                Size decipointsSize = TextRenderer.MeasureText(graphics, CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "0",
                    smallFont, textBounds.Size, (GridUtils.MapToTextAlignment(csStyle.Alignment) | TextFormatFlags.NoPrefix |
                        TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.EndEllipsis) &
                            ~TextFormatFlags.VerticalCenter | TextFormatFlags.Default | TextFormatFlags.NoPadding);
                // The separator width is derived as the width of separator plus "0" minus the
                // width of "0", since the separator is not measured on its own.
                Size zeroSize = TextRenderer.MeasureText(graphics, "0", smallFont, textBounds.Size,
                    (GridUtils.MapToTextAlignment(csStyle.Alignment) | TextFormatFlags.NoPrefix |
                        TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.EndEllipsis) &
                            ~TextFormatFlags.VerticalCenter | TextFormatFlags.Default | TextFormatFlags.NoPadding);
                Size allDigitsSize = TextRenderer.MeasureText(graphics, priceParts.DeciPips,
                    smallFont, textBounds.Size, (GridUtils.MapToTextAlignment(csStyle.Alignment) | TextFormatFlags.NoPrefix |
                        TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.EndEllipsis) &
                            ~TextFormatFlags.VerticalCenter | TextFormatFlags.Default | TextFormatFlags.NoPadding);
                // The separator width is counted only when the decipips do not already begin with
                // the culture's decimal separator.
                int decipointGapSize = 0;
                if (!string.IsNullOrEmpty(priceParts.DeciPips) &&
                    (string.CompareOrdinal(priceParts.DeciPips[0].ToString(CultureInfo.CurrentCulture),
                        CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) != 0))
                {
                    decipointGapSize = decipointsSize.Width - zeroSize.Width;
                }
                int gapSize = zeroSize.Width;
                if (!string.IsNullOrEmpty(priceParts.DeciPips) && (gapSize < allDigitsSize.Width + decipointGapSize))
                {
                    gapSize = allDigitsSize.Width + decipointGapSize;
                }

                // With main font 10, small font 8, a 15px line height and an
                // ascent-to-line-spacing ratio of 0.8, the offset is 2*15*0.8/10 = 2.4, truncated
                // to 2px.
                decipipsBounds = new Rectangle(textBounds.X,
                    textBounds.Y + (int)offsetTopRatio,
                    textBounds.Width - decipointGapSize, textBounds.Height - (int)offsetTopRatio);
                //reduce total width of the textbounds by decipips space
                textBounds.Width -= gapSize;
                return textBounds;
            }

            /// <summary>
            /// Copies the plain formatted price, with no decipip split and no extra "0", or the
            /// formatter's string, or an empty string for anything else. ExportUtils then wraps it
            /// using the row and cell position flags.
            /// </summary>
            protected override object GetClipboardContent(
                Int32 rowIndex, Boolean firstCell, Boolean lastCell, Boolean inFirstRow, Boolean inLastRow, String format)
            {
                var view = this.DataGridView.Tag as GridView;
                object priceOrText = this.GetEditedFormattedValue(rowIndex, DataGridViewDataErrorContexts.Formatting | DataGridViewDataErrorContexts.ClipboardContent);
                IPrice price = priceOrText as IPrice;
                String content = String.Empty;
                if (price != null)
                {
                    content = Formatting.FormatPrice(price);
                }
                else
                {
                    String text = priceOrText as String;
                    if (text != null)
                    {
                        content = text;
                    }
                }

                return ExportUtils.GetClipboardContentForCell(view, this, content,
                    rowIndex, firstCell, lastCell, inFirstRow, inLastRow, format);
            }
        }

        #region IconProvider

        /// <summary>
        /// Defines what parts of a price need to be rendered
        /// </summary>
        [Flags]
        public enum PriceRenderProps
        {
            /// <summary>
            /// when set, currency-specific space is left when trailer is absent
            /// </summary>
            AlignOnDecipips = 1,
            /// <summary>
            /// is set, main part of price is rendered with bold style
            /// </summary>
            MainPriceComponentBold = 2
        }

        /// <summary>
        /// Maps a price to button flags: ShowValue from IsValueDisplayable and ShowImage from
        /// IsPriceDisplayable. A trade price gets both, a valid NoPrice price with a market side
        /// gets only ShowValue, and null gets None. UseButton is never set.
        /// </summary>
        class DefaultButtonStateProvider : IButtonCellStateProvider
        {
            readonly GridViewPriceColumn _column;

            public DefaultButtonStateProvider(GridViewPriceColumn column)
            {
                this._column = column;
            }

            public ButtonCellState GetButtonState(object value, IGridRowItem gridItem)
            {
                IPrice price = value as IPrice;

                ButtonCellState state = ButtonCellState.None;

                if (_column.IsValueDisplayable(price))
                {
                    state |= ButtonCellState.ShowValue;
                }

                if (_column.IsPriceDisplayable(price))
                {
                    state |= ButtonCellState.ShowImage;
                }
                return state;
            }
        }

        /// <summary>
        /// Supplies button and text colours from UIHelper's price colour rules, with the trading
        /// state fixed to Normal.
        /// </summary>
        class DefaultButtonColorProvider : IButtonCellColorProvider
        {
            readonly GridViewPriceColumn _column;

            public DefaultButtonColorProvider(GridViewPriceColumn column)
            {
                this._column = column;
            }

            public Color GetButtonColor(object value, IGridRowItem gridItem)
            {
                IPrice price = value as IPrice;
                if (null == price)
                {
                    return Color.Transparent;
                }
                // Without the valid-only setting every non-null price is coloured; with it, only
                // displayable prices are, and the rest are transparent.
                if (!_column.OnlyShowValidPrices || _column.IsPriceDisplayable(price))
                {
                    // A price without InstrumentData is coloured as FuturesCFD; otherwise
                    // InstrumentData is cast to Instrument for its type.
                    return UIHelper.GetPriceColor(price.PriceType, TradingState.Normal, price.PriceAttributes, price.MarketSide,
                                                  price.InstrumentData != null ? ((Instrument)price.InstrumentData).Type : InstrumentTypes.FuturesCFD);
                }
                return Color.Transparent;
            }

            /// <summary>
            /// Returning the same colour for the right side with a split of zero gives a
            /// single-coloured button.
            /// </summary>
            public Color GetRightButtonColor(object value, IGridRowItem gridItem)
            {
                return this.GetButtonColor(value, gridItem);
            }

            public float GetButtonColorSplit(object value, IGridRowItem gridItem)
            {
                return 0;
            }

            /// <summary>
            /// Text colour follows the same rules as the button colour, falling back to the
            /// column's cell style fore colour.
            /// </summary>
            public Color GetButtonTextColor(object value, IGridRowItem gridItem)
            {
                IPrice price = value as IPrice;
                if (null == price)
                {
                    return _column.CellStyle.ForeColor;
                }
                if (!_column.OnlyShowValidPrices || _column.IsPriceDisplayable(price))
                {
                    return UIHelper.GetPriceTextColor(price.PriceType, TradingState.Normal, price.PriceAttributes, price.MarketSide,
                                                  price.InstrumentData != null ? ((Instrument)price.InstrumentData).Type : InstrumentTypes.FuturesCFD);
                }
                return _column.CellStyle.ForeColor;
            }
        }

        /// <summary>
        /// Helper class to get a marked image depending on a price
        /// </summary>
        public class MovementImageSource : IGridItemImageSource
        {
            readonly GridViewPriceColumn _column;
            /// <summary>
            /// When true, up and down movements may use the alternative images, but only for cells
            /// whose state has UseButton set.
            /// </summary>
            readonly bool _allowAlternativeImages;

            /// <summary>
            /// Shared by all instances and loaded lazily by the first constructor; each slot is
            /// filled only while it is null. An exception stops the loading, leaves later slots
            /// null, and is swallowed, so a later construction retries the null slots and
            /// ProvideImage may return null.
            /// </summary>
            static Image s_movementNoneImage;
            static Image s_movementUpImage;
            static Image s_movementDownImage;

            static Image s_movementAlternativeUpImage;
            static Image s_movementAlternativeDownImage;

            /// <summary>
            /// General constructor
            /// </summary>
            /// <param name="column">Column</param>
            /// <param name="allowAlternativeImages">Determines whether the alternative color icons should be used in certain situations</param>
            public MovementImageSource(GridViewPriceColumn column, bool allowAlternativeImages = false)
            {
                this._column = column;
                this._allowAlternativeImages = allowAlternativeImages;
                try
                {
                    // Initialize the icons
                    if (s_movementNoneImage == null)
                    {
                        int iconId = UIHelper.GetMovementIconId(PriceMovement.None, false);
                        s_movementNoneImage = Resources.Icons.Images[iconId];
                    }

                    if (s_movementUpImage == null)
                    {
                        int iconId = UIHelper.GetMovementIconId(PriceMovement.Up, false);
                        s_movementUpImage = Resources.Icons.Images[iconId];
                    }

                    if (s_movementDownImage == null)
                    {
                        int iconId = UIHelper.GetMovementIconId(PriceMovement.Down, false);
                        s_movementDownImage = Resources.Icons.Images[iconId];
                    }

                    if (s_movementAlternativeUpImage == null)
                    {
                        int iconId = UIHelper.GetMovementIconId(PriceMovement.Up, true);
                        s_movementAlternativeUpImage = Resources.Icons.Images[iconId];
                    }

                    if (s_movementAlternativeDownImage == null)
                    {
                        int iconId = UIHelper.GetMovementIconId(PriceMovement.Down, true);
                        s_movementAlternativeDownImage = Resources.Icons.Images[iconId];
                    }
                }
                catch
                { }
            }

            /// <summary>
            /// Provides image
            /// </summary>
            /// <param name="propertyValue"></param>
            /// <param name="modelObject"></param>
            /// <param name="buttonCellState"></param>
            /// <returns></returns>
            public Image ProvideImage(object propertyValue, object modelObject, ButtonCellState buttonCellState = ButtonCellState.None)
            {
                // No image at all unless the owning column has ShowPriceMovement turned on.
                if (!_column.ShowPriceMovement)
                    return null;

                IPrice price = propertyValue as IPrice;
                if (price != null)
                {
                    switch (price.Movement)
                    {
                        case PriceMovement.Up:
                            {
                                // The alternative image needs three things: the option is enabled,
                                // the UseButton bit is present, and UIHelper's alternative-colour
                                // rule holds for the price's attributes, market side and
                                // instrument type.
                                if (_allowAlternativeImages && ((buttonCellState & ButtonCellState.UseButton) == ButtonCellState.UseButton) &&
                                    UIHelper.UseAlternativeColors(price.PriceAttributes, price.MarketSide, ((Instrument)price.InstrumentData).Type))
                                {
                                    return s_movementAlternativeUpImage;
                                }
                                else
                                {
                                    return s_movementUpImage;
                                }
                            }
                        case PriceMovement.Down:
                            {
                                if (_allowAlternativeImages && ((buttonCellState & ButtonCellState.UseButton) == ButtonCellState.UseButton) &&
                                    UIHelper.UseAlternativeColors(price.PriceAttributes, price.MarketSide, ((Instrument)price.InstrumentData).Type))
                                {
                                    return s_movementAlternativeDownImage;
                                }
                                else
                                {
                                    return s_movementDownImage;
                                }
                            }
                    }
                }
                // Non-price values, and movements other than Up and Down, get the neutral image.
                return s_movementNoneImage;
            }
        }
        #endregion IconProvider
    }
}
