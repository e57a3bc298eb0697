/*
 * A Windows Forms button that paints an optional caption line above a formatted price, plus an
 * optional up/down movement marker. Property setters store a value, repaint and, for most display
 * settings, raise PropertyChanged. OnPaint reads those fields, asks Renderer for the background,
 * draws the caption, and then draws the price. When Validity is not Valid it draws centered text
 * from Formatting.FormatPrice; otherwise it hands a PriceDrawInfo to PriceDrawHelper.DrawPrice.
 * Pips and deci-pips fonts fall back to the price font, which falls back to the control Font. When
 * a pips font's family differs from PriceFont's, the setter creates and owns a copy in PriceFont's
 * family, which the control later disposes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// A simple button control that displays a price.
    /// </summary>
    [DefaultEvent("Click")]
    public class PriceButton : ButtonBase, INotifyPropertyChanged
    {
        #region Constants
        /// <summary>
        /// Inset in pixels applied on every side of the paint area before the caption and price are
        /// laid out; a 75x23 client area yields a 71x19 text rectangle.
        /// </summary>
        private const int FocusMargin = 2;
        /// <summary>
        /// Counted twice in PreferredHeight, once for the top edge and once for the bottom.
        /// </summary>
        private const int TextMargin = 2;
        #endregion
        #region Fields
        /// <summary>
        /// Passed to both Formatting.FormatPrice and PriceDrawInfo as the number of decimals of the
        /// price.
        /// </summary>
        private int _decimals = 4;
        /// <summary>
        /// Passed along with the decimals to the formatting and drawing helpers; the property
        /// exposes it as the denominator setting for fractional notation.
        /// </summary>
        private int _displayDecimals = 5;
        private ContentAlignment _priceMovementAlignment = ContentAlignment.TopRight;
        /// <summary>
        /// Used for the movement marker only when both image indices below point to existing
        /// images; otherwise a drawn triangle is used.
        /// </summary>
        private ImageList _imageList;
        /// <summary>
        /// A value of -1 means no image is chosen, which makes DrawPriceMovement fall back to the
        /// triangle.
        /// </summary>
        private int _imageIndexUp = -1;
        private int _imageIndexDown = -1;
        private ContentAlignment _priceAlignment = ContentAlignment.MiddleCenter;
        private ContentAlignment _textAlignment = ContentAlignment.TopCenter;
        /// <summary>
        /// Holds the enum's default until set. Only Valid lets OnPaint take the detailed price path
        /// and lets DrawPriceMovement draw anything.
        /// </summary>
        private PriceValidity _validity;
        private double _price;
        private PriceFormatFlags _priceFormatFlags;
        /// <summary>
        /// Null means GetPriceFont returns the control Font.
        /// </summary>
        private Font _priceFont;
        private Font _pipsFont;
        /// <summary>
        /// True only when the PipsFont setter created _pipsFont itself. In that case Dispose and
        /// the next assignment dispose it. A font supplied by the caller is stored with this flag
        /// false and is never disposed here.
        /// </summary>
        private bool _pipsFontOwner;
        private Font _deciPipsFont;
        /// <summary>
        /// Same ownership rule as _pipsFontOwner, applied to _deciPipsFont.
        /// </summary>
        private bool _deciPipsFontOwner;
        private PriceDisplayMode _displayMode;
        /// <summary>
        /// Color.Empty acts as "not set": GetPriceColor then returns ForeColor.
        /// </summary>
        private Color _priceTextColor = Color.Empty;
        /// <summary>
        /// Color.Empty means GetButtonColor returns BackColor.
        /// </summary>
        private Color _buttonColor = Color.Empty;
        /// <summary>
        /// Color.Empty means GetTextColor returns ForeColor.
        /// </summary>
        private Color _textColor = Color.Empty;
        private PriceMovement _priceMovement;
        /// <summary>
        /// Created on first use by the Renderer getter when null.
        /// </summary>
        private PriceControlRenderer _renderer;
        private bool _useSimpleTextMeasurement;
        #endregion
        #region Constructor/dispose
        /// <summary>
        /// Initializes a new instance of the <see cref="PriceButton"/> class.
        /// </summary>
        public PriceButton()
        {
            // UserPaint with AllPaintingInWmPaint means OnPaint does all drawing, background
            // included, and DoubleBuffer avoids flicker. ResizeRedraw repaints everything on
            // resize, because every layout rectangle is derived from ClientRectangle.
            // SupportsTransparentBackColor permits a transparent BackColor, with ButtonColor
            // giving the painted button colour.
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.Selectable |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer,
                true);
        }
        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="PriceButton"/> control and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Fonts are managed objects, so they are released only on explicit disposal and not
            // from a finalizer.
            if (disposing)
            {
                // Only a font this control created is disposed. The flag is cleared and the field
                // nulled so a second Dispose call does nothing.
                if (_pipsFontOwner && _pipsFont != null)
                {
                    _pipsFontOwner = false;
                    _pipsFont.Dispose();
                    _pipsFont = null;
                }

                if (_deciPipsFontOwner && _deciPipsFont != null)
                {
                    _deciPipsFontOwner = false;
                    _deciPipsFont.Dispose();
                    _deciPipsFont = null;
                }
            }

            // Base disposal runs in both paths so ButtonBase releases its own resources.
            base.Dispose(disposing);
        }
        #endregion
        #region Events/Delegates
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        [Category("Property Changed")]
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Methods
        /// <summary>
        /// Retrieves the size of a rectangular area into which a control can be fitted.
        /// </summary>
        /// <param name="proposedSize">The custom-sized area for a control.</param>
        /// <returns>
        /// An ordered pair of type <see cref="T:System.Drawing.Size"/> representing the width and height of a rectangle.
        /// </returns>
        public override Size GetPreferredSize(Size proposedSize)
        {
            // The proposed width passes through unchanged; only the height is computed, from
            // PreferredHeight, so auto-sizing layouts adjust height alone.
            return new Size(proposedSize.Width,this.PreferredHeight);
        }
        /// <summary>
        /// First link of the font fallback chain: PriceFont if set, otherwise the control Font.
        /// </summary>
        private Font GetPriceFont()
        {
            return _priceFont ?? Font;
        }

        /// <summary>
        /// With neither PipsFont nor PriceFont set, this resolves to the control Font, so all three
        /// price fonts match by default.
        /// </summary>
        private Font GetPipsFont()
        {
            return _pipsFont ?? GetPriceFont();
        }

        /// <summary>
        /// Same fallback as the pips font, through GetPriceFont.
        /// </summary>
        private Font GetDeciPipsFont()
        {
            return _deciPipsFont ?? GetPriceFont();
        }

        /// <summary>
        /// ButtonColor wins when set; otherwise the inherited BackColor is used.
        /// </summary>
        private Color GetButtonColor()
        {
            if (_buttonColor == Color.Empty)
            {
                return BackColor;
            }

            return _buttonColor;
        }

        /// <summary>
        /// Price text and caption text both default to ForeColor until their own colours are set.
        /// </summary>
        private Color GetPriceColor()
        {
            if (_priceTextColor == Color.Empty)
            {
                return ForeColor;
            }

            return _priceTextColor;
        }

        private Color GetTextColor()
        {
            if (_textColor == Color.Empty)
            {
                return ForeColor;
            }

            return _textColor;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.FontChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);

            // reset these properties, so they get updated if they are based
            // on base font
            this.PriceFont = this.PriceFont;
            // Self-assignment reruns the setter. It changes something only when the stored font's
            // family no longer matches PriceFont's, in which case a copy in the price family is
            // made; otherwise Equals holds and no event is raised.
            this.PipsFont = this.PipsFont;
            this.DeciPipsFont = this.DeciPipsFont;
        }
        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.Paint"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs"/> that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Drawing order is background, caption, price, movement marker and focus cue, so each
            // later step paints over the earlier ones.
            Graphics g = e.Graphics;

            // Pressed state comes from ButtonBase mouse and keyboard state; it drives both the
            // renderer's pressed look and the 1-pixel content shift below.
            bool pushed = (MouseIsDown || KeyIsDown);

            PriceButtonDrawInfo info = new PriceButtonDrawInfo();
            info.Enabled = Enabled;
            info.Color = GetButtonColor();
            info.Pressed = pushed;
            info.Hot = MouseIsOver;

            // Reading Renderer creates the default renderer if none has been assigned.
            this.Renderer.PaintButtonBackground(g, ClientRectangle, info);

            // paint interior
            // set up the basic format
            StringFormatFlags flags = (StringFormatFlags.MeasureTrailingSpaces |
                StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
            // Text runs right-to-left when this control says Yes, or when it inherits and the
            // parent says Yes.
            if (RightToLeft == RightToLeft.Yes ||
                (RightToLeft == RightToLeft.Inherit && Parent.RightToLeft ==
                RightToLeft.Yes))
            {
                flags |= StringFormatFlags.DirectionRightToLeft;
            }

            // the area
            RectangleF pos = ClientRectangle;
            // Shifts the content down-right while pressed without changing its size; 0,0,75,23
            // becomes 1,1,75,23.
            if (pushed)
            {
                pos.Offset(1, 1);
            }

            RectangleF focusRect=RectangleF.Empty;
            // The format is tied to the current culture's LCID and disposed at the end of the
            // block, after both the caption and the price have used it.
            using (StringFormat format = new StringFormat(flags, CultureInfo.CurrentCulture.LCID))
            {
                 // A value-adjusted variant of the button colour, used for the caption and price
                 // when the control is disabled.
                 Color shadow = ColorHelper.AdjustHsvValue(this.GetButtonColor(), -110);

                // Turns off native digit substitution, so the price digits are drawn as given by
                // the current culture's LCID without replacement.
                format.SetDigitSubstitution(CultureInfo.CurrentCulture.LCID, StringDigitSubstitute.None);
                format.Trimming = StringTrimming.None;
                RectangleF textRect=pos;
                // The caption and price share this rectangle; the caption may later shrink it from
                // the top.
                textRect.Inflate(-FocusMargin,-FocusMargin);
                // draw text (if any)
                if (!string.IsNullOrEmpty(Text))
                {
                    // place it appropriately
                    if (this._textAlignment == ContentAlignment.TopLeft ||
                        this._textAlignment == ContentAlignment.MiddleLeft ||
                        this._textAlignment == ContentAlignment.BottomLeft)
                    {
                        // With DirectionRightToLeft set, Near places the text on the right-hand
                        // side.
                        format.Alignment = StringAlignment.Near;
                    }
                    else if (
                        this._textAlignment == ContentAlignment.TopRight ||
                        this._textAlignment == ContentAlignment.MiddleRight || 
                        this._textAlignment == ContentAlignment.BottomRight)
                    {
                        format.Alignment = StringAlignment.Far;
                    }
                    else
                    {
                        format.Alignment = StringAlignment.Center;
                    }

                    // Vertical placement treats Middle like Top: both draw the caption on the
                    // first line. Only the Bottom alignments push it to the bottom.
                    switch (this._textAlignment)
                    {
                        case ContentAlignment.TopLeft:
                        case ContentAlignment.TopCenter:
                        case ContentAlignment.TopRight:
                        case ContentAlignment.MiddleLeft:
                        case ContentAlignment.MiddleCenter:
                        case ContentAlignment.MiddleRight:
                            format.LineAlignment = StringAlignment.Near;
                            break;
                        case ContentAlignment.BottomLeft:
                        case ContentAlignment.BottomCenter:
                        case ContentAlignment.BottomRight:
                            format.LineAlignment = StringAlignment.Far;
                            break;
                    }

                    // Disabled buttons draw the caption in the shadow colour instead of TextColor
                    // or ForeColor.
                    Color pen = (Enabled ? this.GetTextColor() : shadow);

                    using (var textBrush = new SolidBrush(pen))
                    {
                        // The caption always uses the control Font, never the price fonts.
                        g.DrawString(Text, Font, textBrush, textRect, format);
                    }

                    // A top-placed caption consumes one rounded-up line of height, so the price is
                    // laid out below it. For example, a font height of 15.3 rounds to 16 and turns
                    // 2,2,71,19 into 2,18,71,3. A bottom caption leaves the rectangle whole, and
                    // the price shares it.
                    if (format.LineAlignment != StringAlignment.Far)
                    {
                        float height = (float) Math.Ceiling(Font.GetHeight(g));
                        textRect.Y +=height;
                        textRect.Height -= height;
                    }
                }

                Color col = GetPriceColor();
                // Disabled buttons draw the price in the same shadow colour as the caption.
                col = (Enabled ? col : shadow);

                // draw text
                using (SolidBrush brushLines = new SolidBrush(col))
                {
                    // When not Valid, one centered string from Formatting.FormatPrice, which is
                    // given the validity, is drawn in the price font. PriceAlignment, DisplayMode
                    // and the pips fonts do not apply on this path.
                    if (!IsValid)
                    {
                        format.Alignment = StringAlignment.Center;
                        format.LineAlignment = StringAlignment.Center;

                        Font font = this.GetPriceFont();
                        string description = Formatting.FormatPrice(this._price, this._decimals, this._displayDecimals, this._priceFormatFlags, this._validity);
                        g.DrawString(description, font, brushLines, textRect, format);
                    }
                    else
                    {
                        // yack, formatting: the actual price
                        PriceDrawInfo drawInfo = new PriceDrawInfo(this._decimals, this._displayDecimals, this._priceFormatFlags, this._priceAlignment, format, this.GetPriceFont(), this.GetPipsFont(), this.GetDeciPipsFont(), brushLines);
                        // The constructor takes decimals, alignment, the shared format, all three
                        // resolved fonts and the brush; display mode and measurement choice are
                        // set afterwards.
                        drawInfo.DisplayMode = this._displayMode;
                        drawInfo.UseSimpleTextMeasurement = this.UseSimpleTextMeasurement;
                        // A fixed limit of 3 handed to PriceDrawHelper for its font fallback.
                        drawInfo.MaxFontFallbackCount = 3;
                        // The price is drawn into the rectangle left after any caption line was
                        // removed.
                        PriceDrawHelper.DrawPrice(g, textRect, this._price, drawInfo);
                    }
                }
            }

            // The marker area starts from pos, so it includes the pressed offset.
            RectangleF newRect=focusRect=pos;
            // Buttons under 32 pixels tall let the marker area grow 1 pixel on each side, while
            // taller ones shrink it by 1. For example, a pressed 23-high button turns 1,1,75,23
            // into 0,0,77,25.
            if (focusRect.Height < 32)
                newRect.Inflate(1, 1);
            else
                newRect.Inflate(-1, -1);

            // The marker is drawn after the price, so it overlaps the price text if they meet.
            DrawPriceMovement(g, newRect);

            // The focus cue is only drawn when the control has focus and Windows wants focus cues
            // shown.
            if (Focused && ShowFocusCues)
            {
                // Based on ClientRectangle rather than pos, so the focus frame does not move when
                // pressed.
                Rectangle focusRectangle = ClientRectangle;
                focusRectangle.Inflate(-3, -3);
                // Colours come from ForeColor and the resolved button colour.
                ControlPaint.DrawFocusRectangle(e.Graphics, focusRectangle, ForeColor, GetButtonColor());
            }
        }
        /// <summary>
        /// Draws the price movement indicator.
        /// </summary>
        private void DrawPriceMovement(Graphics g, RectangleF rectBounds)
        {
            // Nothing is drawn for an invalid price or for PriceMovement.None.
            if (IsValid && _priceMovement != PriceMovement.None)
            {
                // check image list first
                bool useImageList = (this._imageList != null && this._imageIndexDown >= 0
                    && this._imageIndexDown < this._imageList.Images.Count && this._imageIndexUp >= 0
                    && this._imageIndexUp < this._imageList.Images.Count);

                // The image list is used only when both the up and the down index fall inside it;
                // with one valid index and one invalid, the 8x8 triangle is drawn instead.
                Size size = (useImageList
                    ? this._imageList.ImageSize
                    : new Size(8, 8));

                // Images sit flush against the aligned edge; the drawn triangle keeps 2 pixels
                // away.
                float margin = (useImageList ? 0 : 2);

                RectangleF rectImage = new RectangleF(new PointF(), size);
                // LayoutHelper positions the marker rectangle inside the bounds according to
                // PriceMovementAlignment and the margin.
                rectImage = LayoutHelper.GetAlignedRectangle(rectImage, rectBounds, this._priceMovementAlignment, (int)margin);
                float x = rectImage.Location.X;
                float y = rectImage.Location.Y;

                if (useImageList)
                {
                    // Down selects the down image; every other non-None movement uses the up
                    // image.
                    this._imageList.Draw(g, (int)x, (int)y, (this._priceMovement == PriceMovement.Down ? this._imageIndexDown : this._imageIndexUp));
                }
                else
                {
                    // Antialiases the triangle edges; the mode is set on the shared Graphics of
                    // this paint.
                    g.SmoothingMode = SmoothingMode.HighQuality;

                    // Up is drawn green; any other non-None movement is drawn red as a downward
                    // triangle.
                    bool up = (_priceMovement == PriceMovement.Up);
                    Color col = (up ? Color.Lime : Color.Red);
                    Color frame = (up ? Color.DarkGreen : Color.DarkRed);

                    using (Pen p = new Pen(frame))
                    {
                        using (SolidBrush b = new SolidBrush(col))
                        {
                            // The triangle is 8 wide and 6 tall. An up triangle at x=60, y=4 has
                            // points (60,10), (64,4) and (68,10); a down triangle swaps the apex
                            // to y+6 and the base to y.
                            float top = (up ? y : y + 6);
                            float bottom = (up ? y + 6 : y);

                            PointF[] pts = new PointF[3];
                            pts[0] = new PointF(x + 0, bottom);
                            pts[1] = new PointF(x + 4, top);
                            pts[2] = new PointF(x + 8, bottom);

                            // Fill first, then outline, so the darker frame stays visible over the
                            // fill.
                            g.FillPolygon(b, pts);
                            g.DrawPolygon(p, pts);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raised the <see cref="PropertyChanged"/> event if needed.
        /// </summary>
        /// <param name="propertyName">The name of the property</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot null it.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler!=null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #region enabled/text changed stuff

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.EnabledChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);

            // Repaints because the caption and price switch to the shadow colour when disabled.
            this.Invalidate();
        }
        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.TextChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            // Repaints so the caption shows, vanishes or changes and the price moves below it.
            // PreferredHeight also depends on Text, but only a repaint is requested here.
            this.Invalidate();
        }
        #endregion

        #endregion
        #region Public properties
        /// <summary>
        /// Gets or sets a Boolean value indicating whether to use a simpler text measurement routine
        /// </summary>
        [DefaultValue(false), Category("Appearance")]
        public bool UseSimpleTextMeasurement
        {
            get
            {
                return _useSimpleTextMeasurement;
            }
            set
            {
                // Always repaints, even when the value is unchanged, and raises no
                // PropertyChanged.
                _useSimpleTextMeasurement = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets the default size of the control.
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                return new Size(75, 23);
            }
        }
        /// <summary>
        /// Gets the Valid state of the control.
        /// </summary>
        /// <value></value>
        [Browsable(true), DefaultValue(true), EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsValid
        {
            // True only for PriceValidity.Valid; every other value counts as invalid.
            get { return _validity == PriceValidity.Valid; }
        }
        /// <summary>
        /// Gets or sets the validity.
        /// </summary>
        [Browsable(true), DefaultValue(PriceValidity.Valid), Category("Appearance"),
        Description("Price Validity")]
        public PriceValidity Validity
        {
            get
            {

                return _validity;
            }
            set
            {
                // Repaints on change but raises no PropertyChanged.
                if (_validity != value)
                {
                    _validity = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Gets or sets the price.
        /// </summary>
        [Browsable(true),Category("Appearance"),
        Description("The price to display")]
        public double Price
        {
            get
            {
                return _price;
            }
            set
            {
                // MathHelper.DoublesDiffer decides whether the value changed. Only the renderer's
                // text rectangle is repainted, not the whole control, before PropertyChanged is
                // raised.
                if (MathHelper.DoublesDiffer(_price, value))
                {
                    _price = value;
                    this.Invalidate(Renderer.GetTextRectangle(ClientRectangle));
                    OnPropertyChanged("Price");
                }
            }
        }
        /// <summary>
        /// Gets or sets the decimals.
        /// </summary>
        [Browsable(true),Category("Appearance"),
        DefaultValue(4),
        Description("Number of decimals to use for the price")]
        public int Decimals
        {
            get
            {
                return _decimals;
            }
            set
            {
                // Like most setters here, it compares first, so assigning the current value
                // neither repaints nor raises PropertyChanged.
                if (_decimals != value)
                {
                    _decimals = value;
                    Invalidate();
                    OnPropertyChanged("Decimals");
                }
            }
        }
        /// <summary>
        /// Gets or sets the display decimals.
        /// </summary>
        [Browsable(true), Category("Appearance"), DefaultValue(4),
         Description("Controls the denominator for fractional notation")]
        public int DisplayDecimals
        {
            get
            {
                return _displayDecimals;
            }
            set
            {
                // Compared and stored like Decimals; the new value reaches the helpers on the next
                // paint.
                if (_displayDecimals != value)
                {
                    _displayDecimals = value;
                    Invalidate();
                    OnPropertyChanged("DisplayDecimals");
                }
            }
        }
        /// <summary>
        /// Gets or sets the price format.
        /// </summary>
        [Browsable(true), Category("Appearance"), DefaultValue(PriceFormatFlags.None),
        Description("Formatting options for the price")]
        public PriceFormatFlags PriceFormat
        {
            get
            {
                return _priceFormatFlags;
            }
            set
            {
                // Formatting flags are read only during painting, so the repaint is what makes the
                // change visible.
                if (_priceFormatFlags != value)
                {
                    _priceFormatFlags = value;
                    Invalidate();
                    OnPropertyChanged("PriceFormat");
                }
            }
        }
        /// <summary>
        /// Gets or sets the price alignment.
        /// </summary>
        [Browsable(true), Category("Appearance"),
        DefaultValue(ContentAlignment.MiddleCenter),
        Description("Alignment of the price within the control")]
        public ContentAlignment PriceAlignment
        {
            get
            {
                return _priceAlignment;
            }
            set
            {
                // Affects only the valid-price path; the invalid description stays centered.
                if (_priceAlignment != value)
                {
                    _priceAlignment = value;
                    Invalidate();
                    OnPropertyChanged("PriceAlignment");
                }
            }
        }
        /// <summary>
        /// Gets or sets the text alignment.
        /// </summary>
        [Browsable(true), Category("Appearance"),
        DefaultValue(ContentAlignment.TopCenter),
        Description("Alignment of the button action text in the control.")]
        public ContentAlignment TextAlignment
        {
            get
            {
                return _textAlignment;
            }
            set
            {
                // Changes the caption placement and, through the vertical rule in OnPaint, whether
                // the price is moved below it.
                if (_textAlignment != value)
                {
                    _textAlignment = value;
                    Invalidate();
                    OnPropertyChanged("TextAlignment");
                }
            }
        }       
       
        
        /// <summary>
        /// Gets the prefered height.
        /// </summary>
        /// <value>The prefered height.</value>
        [Browsable(false), Category("Layout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Advanced)]
        public int PreferredHeight
        {
            get
            {
                // The larger of the price and pips font heights, plus one control-font line when
                // there is a caption, plus 2 * TextMargin. For example, 20 and 16 with a 13-high
                // caption give 20 + 13 + 4 = 37. The deci-pips font is not counted.
                int height = Math.Max(this.GetPriceFont().Height, this.GetPipsFont().Height);

                if (!String.IsNullOrEmpty(this.Text))
                    height += this.Font.Height;

                height += 2 * TextMargin;

                return height;
            }
        }
        /// <summary>
        /// Gets or sets the price movement.
        /// </summary>
        [Browsable(true), Category("Appearance"),
        DefaultValue(PriceMovement.None),
        Description("Price movement icon/arrow up, down or hidden")]
        public PriceMovement PriceMovement
        {
            get
            {
                return _priceMovement;
            }
            set
            {
                // Switching to or from None shows or hides the marker on the next paint.
                if (_priceMovement != value)
                {
                    _priceMovement = value;
                    Invalidate();
                    OnPropertyChanged("PriceMovement");
                }
            }
        }
        /// <summary>
        /// Gets or sets the price movement alignment.
        /// </summary>
        [Browsable(true), Category("Appearance"), DefaultValue(ContentAlignment.TopRight),
        Description("Location of price movement icon/arrow.")]
        public ContentAlignment PriceMovementAlignment
        {
            get
            {
                return _priceMovementAlignment;
            }
            set
            {
                // Read by LayoutHelper.GetAlignedRectangle when the marker is placed.
                if (_priceMovementAlignment != value)
                {
                    _priceMovementAlignment = value;
                    Invalidate();
                    OnPropertyChanged("PriceMovementAlignment");
                }
            }
        }

        /// <summary>
        /// Gets the minimum height.
        /// </summary>
        [Browsable(false), Category("Layout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Advanced)]
        public int MinHeight
        {
            get
            {
                // Fixed at 5 regardless of fonts or caption.
                return 5;
            }
        }

        /// <summary>
        /// Gets or sets the display mode.
        /// </summary>
        [Browsable(true), Category("Appearance"), DefaultValue(PriceDisplayMode.Normal),
        Description("Display mode - normal/pips only.")]
        public PriceDisplayMode DisplayMode
        {
            get
            {
                return _displayMode;
            }
            set
            {
                // Passed to PriceDrawInfo only on the valid-price path.
                if (_displayMode != value)
                {
                    _displayMode = value;
                    Invalidate();
                    OnPropertyChanged("DisplayMode");
                }
            }
        }

        /// <summary>
        /// Gets or sets a PriceTextColor.
        /// </summary>
        [Browsable(true), Category("Appearance"), DefaultValue(typeof (Color), ""),
        Description("Price color.")]
        public Color PriceTextColor
        {
            get
            {
                return this._priceTextColor;
            }
            set
            {
                // Color.Empty restores the ForeColor fallback.
                if (_priceTextColor != value)
                {
                    _priceTextColor = value;
                    this.Invalidate();
                    OnPropertyChanged("PriceTextColor");
                }
            }
        }

        /// <summary>
        /// Gets or sets a TextColor.
        /// </summary>
        [Browsable(true), Category("Appearance"), DefaultValue(typeof (Color), ""),
        Description("Text color.")]
        public Color TextColor
        {
            get
            {
                return this._textColor;
            }
            set
            {
                if (_textColor != value)
                {
                    _textColor = value;
                    this.Invalidate();
                    OnPropertyChanged("TextColor");
                }
            }
        }

        /// <summary>
        /// Gets or sets a ButtonColor for the control.
        /// Defaults to BackColor if not set. Use this somewhat unintuitive way
        /// of setting the BackColor to allow transparent control backgrounds. Note
        /// that the price text color defaults to the ForeColor if not set.
        /// </summary>
        [Browsable(true), Category("Appearance"), DefaultValue(typeof (Color), ""),
        Description("Button color - default to BackColor if not specified. Use this to get transparent background support.")]
        public Color ButtonColor
        {
            get
            {
                return this._buttonColor;
            }
            set
            {
                // Color.Empty restores the BackColor fallback used by the renderer, the shadow
                // colour and the focus rectangle.
                if (_buttonColor != value)
                {
                    _buttonColor = value;
                    this.Invalidate();
                    OnPropertyChanged("ButtonColor");
                }
            }
        }
        /// <summary>
        /// Gets or sets the image index used for the 'Down' price movement.
        /// Must use together with <see cref="ImageList"/>.
        /// </summary>
        [Browsable(true),
         Category("Appearance"),
         DefaultValue(-1),
         TypeConverter(typeof (ImageIndexConverter)),
         Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
                typeof (UITypeEditor)),
         Description("Image index for 'Down' price movement")]
        public int ImageIndexDown
        {
            get
            {
                return _imageIndexDown;
            }
            set
            {
                // Repaints on change but raises no PropertyChanged; the index is checked against
                // the image list only while painting.
                if (_imageIndexDown != value)
                {
                    _imageIndexDown = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the image index used for the 'Up' price movement.
        /// Must use together with <see cref="ImageList"/>.
        /// </summary>
        [Browsable(true),
         Category("Appearance"),
         DefaultValue(-1),
         TypeConverter(typeof (ImageIndexConverter)),
         Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
                typeof (UITypeEditor)),
         Description("Image index for 'Up' price movement")]
        public int ImageIndexUp
        {
            get
            {
                return _imageIndexUp;
            }
            set
            {
                // Same behaviour as ImageIndexDown: no range check here, and no PropertyChanged.
                if (_imageIndexUp != value)
                {
                    _imageIndexUp = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the image list to use for e.g., price movement icons.
        /// </summary>
        [Browsable(true),
         Category("Appearance"),
         DefaultValue(null),
         Description("ImageList to use for e.g., price movement icons")]
        public ImageList ImageList
        {
            get
            {
                return _imageList;
            }
            set
            {
                // The list is held by reference and not disposed by this control.
                if (_imageList != value)
                {
                    _imageList = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Gets the font for the price.
        /// </summary>
        [Browsable(true), Category("Appearance"), DefaultValue(null),
        Description("Base font (size) for the price")]
        public Font PriceFont
        {
            get
            {
                return _priceFont;
            }
            set
            {
                bool invalidate = false;
                // Fonts are compared with Equals. On a change the pips and deci-pips setters are
                // rerun, so an owned copy follows the new family; their PropertyChanged events
                // fire before this one.
                if (!System.Object.Equals(value, _priceFont))
                {
                    _priceFont = value;
                    //reset others if needed
                    PipsFont = PipsFont;
                    DeciPipsFont = DeciPipsFont;
                    invalidate = true;
                }
                if (invalidate)
                {
                    Invalidate();
                    OnPropertyChanged("PriceFont");
                }
            }
        }
        /// <summary>
        /// Gets the font for pips.
        /// </summary>
        [Browsable(true), Category("Appearance"), DefaultValue(null),
        Description("Pips font (size) for the price")]
        public Font PipsFont
        {
            get
            {
                return _pipsFont;
            }
            set
            {
                bool invalidate = false;

                // Acts when the font differs, or when it keeps a family other than PriceFont's, so
                // an assignment of an equal font can still produce a re-familied copy.
                if (!System.Object.Equals(value, _pipsFont) ||
                    (value != null && this.PriceFont != null && !object.Equals(value.FontFamily, this.PriceFont.FontFamily)))
                {
                    // The previously owned copy is released before the field is replaced; a
                    // caller-supplied font is left alone.
                    if (_pipsFontOwner && _pipsFont != null)
                    {
                        _pipsFont.Dispose();
                    }

                    // A mismatched family yields a new font in PriceFont's family with the given
                    // size and style. For example, PriceFont Arial 12 with PipsFont Tahoma 16 Bold
                    // stores Arial 16 Bold, owned by the control.
                    if (value != null && this.PriceFont != null && !object.Equals(value.FontFamily, this.PriceFont.FontFamily))
                    {
                        _pipsFont = new Font(this.PriceFont.FontFamily, value.SizeInPoints, value.Style);
                        _pipsFontOwner = true;
                    }
                    else
                    {
                        // A matching family, or a null PriceFont, stores the given font as is
                        // without taking ownership; null clears it back to the fallback.
                        _pipsFont = value;
                        _pipsFontOwner = false;
                    }

                    invalidate = true;
                }
                if (invalidate)
                {
                    Invalidate();
                    OnPropertyChanged("PipsFont");
                }
            }
        }
        /// <summary>
        /// Gets the font for deci pips.
        /// </summary>
        [Browsable(true), Category("Appearance"), DefaultValue(null),
        Description("DeciPips font (size) for the price")]
        public Font DeciPipsFont
        {
            get
            {
                return _deciPipsFont;
            }
            set
            {
                bool invalidate = false;
                // Same rule as PipsFont: act on a different font or on a family that differs from
                // PriceFont's.
                if (!System.Object.Equals(value, _deciPipsFont) ||
                    (value != null && this.PriceFont != null && !object.Equals(value.FontFamily, this.PriceFont.FontFamily)))
                {
                    // Releases only a copy this control created earlier.
                    if (_deciPipsFontOwner && _deciPipsFont != null)
                    {
                        _deciPipsFont.Dispose();
                    }

                    // Re-creates the font in PriceFont's family at the requested size and style,
                    // and marks it as owned.
                    if (value != null && this.PriceFont != null && !object.Equals(value.FontFamily, this.PriceFont.FontFamily))
                    {
                        _deciPipsFont = new Font(this.PriceFont.FontFamily, value.SizeInPoints, value.Style);
                        _deciPipsFontOwner = true;
                    }
                    else
                    {
                        // Stored by reference and not owned; null returns to the GetPriceFont
                        // fallback.
                        _deciPipsFont = value;
                        _deciPipsFontOwner = false;
                    }

                    invalidate = true;
                }
                if (invalidate)
                {
                    Invalidate();
                    OnPropertyChanged("DeciPipsFont");
                }
            }
        }

        /// <summary>
        /// Gets or sets the control renderer.
        /// </summary>
        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PriceControlRenderer Renderer
        {
            get
            {
                // A DefaultPriceControlRenderer is created on first read, and again after null is
                // assigned.
                if (_renderer == null)
                {
                    _renderer = new DefaultPriceControlRenderer();
                }

                return _renderer;
            }
            set
            {
                // Repaints with the new renderer; no PropertyChanged is raised.
                if (_renderer != value)
                {
                    _renderer = value;
                    Invalidate();
                }
            }
        }

        #endregion
    }
}
