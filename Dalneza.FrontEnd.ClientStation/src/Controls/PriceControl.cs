/*
 * Draws a price panel almost entirely in OnPaint: an optional label line at the top, a button area
 * holding the price, an optional footer, and a bottom link line hosting a LinkLabel and a cancel
 * button as real child controls. ButtonBounds and FooterBounds divide the client area using
 * Font.Height per text line, and LayoutChildren places the two child controls on the bottom line;
 * properties that change this geometry rerun LayoutChildren before Invalidate. Backgrounds go
 * through the Renderer, and the digits go through PriceDrawHelper. The mouse handlers track hover
 * and press over ButtonBounds, which drive the button's painted state, the tooltip choice and
 * which click event fires.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Shows one side of a price: a label line (Label, InfoText), the price in a button area, a
    /// footer and a link line with a cancel button. While PriceButtonVisible the price area is a
    /// button (PriceButtonClicked); any other click on the control raises PriceControlClicked.
    /// </summary>
    [DefaultEvent("PriceButtonClicked")]
    public class PriceControl : Control
    {
        /// <summary>
        /// Inset applied on every side of the client rectangle, between the button and the price
        /// markers, and around the movement image.
        /// </summary>
        private const int Margin2 = 2;
        /// <summary>
        /// Side length of the square no-access or delay marker drawn in the button's top-left
        /// corner.
        /// </summary>
        private const int MarkerSize = 10;

        private readonly LinkLabel _linkLabel;
        private readonly CloseButton _cancelButton;

        private string _label;
        private string _infoText;
        private string _footer;
        private string _priceButtonText;
        private HorizontalAlignment _labelAlignment = HorizontalAlignment.Left;
        private ContentAlignment _infoTextAlignment = ContentAlignment.TopRight;
        private ContentAlignment _priceAlignment = ContentAlignment.MiddleCenter;
        private ContentAlignment _priceButtonPriceAlignment = ContentAlignment.MiddleCenter;
        private ContentAlignment _priceButtonTextAlignment = ContentAlignment.TopCenter;
        private ContentAlignment _priceMovementAlignment = ContentAlignment.TopRight;
        private bool _priceButtonVisible = true;
        private bool _priceButtonFill;
        private bool _alignPriceToButtonBounds = true;
        private bool _showPriceMovementInButton = true;
        private bool _reserveLinkLabelSpace = true;
        private bool _priceDelayed;
        private bool _priceNoAccess;
        private double _price = double.NaN;
        private int _decimals = 4;
        private int _displayDecimals = 5;
        private PriceFormatFlags _priceFormat;
        private PriceValidity _validity = PriceValidity.Valid;
        private PriceMovement _priceMovement;
        private PriceDisplayMode _displayMode;
        private Font _priceFont;
        private Font _pipsFont;
        private Font _deciPipsFont;
        private Color _priceBackColor = SystemColors.Control;
        private Color _priceTextColor = Color.Empty;
        private Color _priceButtonTextColor = Color.Empty;
        private ImageList _imageList;
        private int _imageIndexUp = -1;
        private int _imageIndexDown = -1;
        private PriceControlRenderer _renderer;
        private ToolTip _toolTip;
        private string _priceControlTooltip;
        private string _priceButtonTooltip;
        /// <summary>
        /// Hover state over ButtonBounds. It is tracked even while the price button is hidden, so
        /// UpdateToolTip and OnMouseDown also check _priceButtonVisible.
        /// </summary>
        private bool _mouseOverButton;
        /// <summary>
        /// Set only by a left press inside a visible button. OnMouseUp or OnMouseLeave clears it,
        /// and it is combined with hover to paint the pressed state.
        /// </summary>
        private bool _mouseDownOnButton;

        public event EventHandler PriceButtonClicked;
        public event EventHandler PriceControlClicked;
        public event EventHandler LinkLabelClicked;
        public event EventHandler CancelButtonClicked;

        public PriceControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.SupportsTransparentBackColor, true);

            _linkLabel = new LinkLabel();
            _linkLabel.AutoSize = false;
            _linkLabel.BackColor = Color.Transparent;
            _linkLabel.Visible = false;
            // Child clicks are re-raised with this control as sender, so handlers never see the
            // inner LinkLabel or CloseButton.
            _linkLabel.LinkClicked += (sender, e) => LinkLabelClicked.SafeInvoke(this, EventArgs.Empty);

            _cancelButton = new CloseButton();
            _cancelButton.Visible = false;
            _cancelButton.Click += (sender, e) => CancelButtonClicked.SafeInvoke(this, EventArgs.Empty);

            Controls.Add(_linkLabel);
            Controls.Add(_cancelButton);
        }

        protected override Size DefaultSize
        {
            // 100 by 70 leaves room for a label line, the button area, and the reserved link line
            // at typical font heights.
            get { return new Size(100, 70); }
        }

        #region Texts

        [DefaultValue(null)]
        public string Label
        {
            get { return _label; }
            set { SetText(ref _label, value); }
        }

        [DefaultValue(null)]
        public string InfoText
        {
            get { return _infoText; }
            set { SetText(ref _infoText, value); }
        }

        [DefaultValue(null)]
        public string Footer
        {
            get { return _footer; }
            set { SetText(ref _footer, value); }
        }

        /// <summary>
        /// Caption drawn inside the price button, beside the price.
        /// </summary>
        [DefaultValue(null)]
        public string PriceButtonText
        {
            get { return _priceButtonText; }
            set { SetText(ref _priceButtonText, value); }
        }

        [DefaultValue(HorizontalAlignment.Left)]
        public HorizontalAlignment LabelAlignment
        {
            get { return _labelAlignment; }
            set { _labelAlignment = value; Invalidate(); }
        }

        [DefaultValue(ContentAlignment.TopRight)]
        public ContentAlignment InfoTextAlignment
        {
            get { return _infoTextAlignment; }
            set { _infoTextAlignment = value; Invalidate(); }
        }

        [DefaultValue(ContentAlignment.TopCenter)]
        public ContentAlignment PriceButtonTextAlignment
        {
            get { return _priceButtonTextAlignment; }
            set { _priceButtonTextAlignment = value; Invalidate(); }
        }

        public Color PriceButtonTextColor
        {
            get { return _priceButtonTextColor; }
            set { _priceButtonTextColor = value; Invalidate(); }
        }

        #endregion

        #region Link label and cancel button

        [DefaultValue("")]
        public string LinkLabelText
        {
            // Stored on the child LinkLabel itself rather than in a field, so it is read back from
            // the same child.
            get { return _linkLabel.Text; }
            set { _linkLabel.Text = value; }
        }

        [DefaultValue(false)]
        public bool LinkLabelVisible
        {
            get { return _linkLabel.Visible; }
            set
            {
                _linkLabel.Visible = value;
                // Showing or hiding the link changes HasLinkLine only when ReserveLinkLabelSpace
                // is false, but the child bounds are recomputed anyway.
                LayoutChildren();
                Invalidate();
            }
        }

        [DefaultValue(HorizontalAlignment.Left)]
        public HorizontalAlignment LinkLabelAlignment
        {
            // Every value other than Right maps to MiddleLeft. For example, setting Center reads
            // back as Left.
            get { return _linkLabel.TextAlign == ContentAlignment.MiddleRight ? HorizontalAlignment.Right : HorizontalAlignment.Left; }
            set { _linkLabel.TextAlign = value == HorizontalAlignment.Right ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft; }
        }

        public Color LinkLabelTextColor
        {
            get { return _linkLabel.LinkColor; }
            set
            {
                _linkLabel.LinkColor = value;
                // Setting the active color too keeps the link the same color while it is being
                // clicked.
                _linkLabel.ActiveLinkColor = value;
            }
        }

        /// <summary>
        /// Keeps the link line even while no link is shown, so the price does not move when one
        /// appears.
        /// </summary>
        [DefaultValue(true)]
        public bool ReserveLinkLabelSpace
        {
            get { return _reserveLinkLabelSpace; }
            set
            {
                _reserveLinkLabelSpace = value;
                LayoutChildren();
                Invalidate();
            }
        }

        [DefaultValue(false)]
        public bool CancelButtonVisible
        {
            get { return _cancelButton.Visible; }
            set
            {
                _cancelButton.Visible = value;
                // The cancel button's bounds are always set, but LayoutChildren narrows the link
                // label by the button width only while the button is visible.
                LayoutChildren();
            }
        }

        [DefaultValue(null)]
        public string CancelButtonTooltip
        {
            // Returns null while no ToolTipProvider is set. Replacing the provider later does not
            // carry this text over, because UpdateToolTip reapplies only the control's own
            // tooltip.
            get { return _toolTip == null ? null : _toolTip.GetToolTip(_cancelButton); }
            set { UIHelper.SetToolTip(_toolTip, _cancelButton, value); }
        }

        #endregion

        #region Price

        [DefaultValue(double.NaN)]
        public double Price
        {
            get { return _price; }
            set
            {
                // Repaints only when MathHelper.DoublesDiffer reports a change, so repeated
                // updates with the same value cause no redraw.
                if (MathHelper.DoublesDiffer(_price, value))
                {
                    _price = value;
                    Invalidate();
                }
            }
        }

        [DefaultValue(4)]
        public int Decimals
        {
            get { return _decimals; }
            set { _decimals = value; Invalidate(); }
        }

        [DefaultValue(5)]
        public int DisplayDecimals
        {
            get { return _displayDecimals; }
            set { _displayDecimals = value; Invalidate(); }
        }

        public PriceFormatFlags PriceFormat
        {
            get { return _priceFormat; }
            set { _priceFormat = value; Invalidate(); }
        }

        [DefaultValue(PriceValidity.Valid)]
        public PriceValidity Validity
        {
            get { return _validity; }
            set { _validity = value; Invalidate(); }
        }

        /// <summary>
        /// Only a Valid price is drawn as digits; other validities show their description.
        /// </summary>
        [Browsable(false)]
        public bool IsValid
        {
            get { return _validity == PriceValidity.Valid; }
        }

        public PriceMovement PriceMovement
        {
            get { return _priceMovement; }
            set { _priceMovement = value; Invalidate(); }
        }

        [DefaultValue(false)]
        public bool PriceDelayed
        {
            get { return _priceDelayed; }
            set { _priceDelayed = value; Invalidate(); }
        }

        [DefaultValue(false)]
        public bool PriceNoAccess
        {
            get { return _priceNoAccess; }
            set { _priceNoAccess = value; Invalidate(); }
        }

        [DefaultValue(PriceDisplayMode.Normal)]
        public PriceDisplayMode DisplayMode
        {
            get { return _displayMode; }
            set { _displayMode = value; Invalidate(); }
        }

        #endregion

        #region Price layout and look

        /// <summary>
        /// Where the price sits while there is no price button.
        /// </summary>
        [DefaultValue(ContentAlignment.MiddleCenter)]
        public ContentAlignment PriceAlignment
        {
            get { return _priceAlignment; }
            set { _priceAlignment = value; Invalidate(); }
        }

        /// <summary>
        /// Where the price sits inside the price button.
        /// </summary>
        [DefaultValue(ContentAlignment.MiddleCenter)]
        public ContentAlignment PriceButtonPriceAlignment
        {
            get { return _priceButtonPriceAlignment; }
            set { _priceButtonPriceAlignment = value; Invalidate(); }
        }

        [DefaultValue(ContentAlignment.TopRight)]
        public ContentAlignment PriceMovementAlignment
        {
            get { return _priceMovementAlignment; }
            set { _priceMovementAlignment = value; Invalidate(); }
        }

        /// <summary>
        /// Aligns the price within the button area (true) or within the whole control (false).
        /// </summary>
        [DefaultValue(true)]
        public bool AlignPriceToButtonBounds
        {
            get { return _alignPriceToButtonBounds; }
            set { _alignPriceToButtonBounds = value; Invalidate(); }
        }

        /// <summary>
        /// Draws the movement arrow inside the button area (true) or in the control's corner.
        /// </summary>
        [DefaultValue(true)]
        public bool ShowPriceMovementInButton
        {
            get { return _showPriceMovementInButton; }
            set { _showPriceMovementInButton = value; Invalidate(); }
        }

        [DefaultValue(true)]
        public bool PriceButtonVisible
        {
            get { return _priceButtonVisible; }
            set
            {
                _priceButtonVisible = value;
                UpdateToolTip();
                Invalidate();
            }
        }

        /// <summary>
        /// Lets the price button take the whole control, with the texts drawn over it.
        /// </summary>
        [DefaultValue(false)]
        public bool PriceButtonFill
        {
            get { return _priceButtonFill; }
            set
            {
                _priceButtonFill = value;
                LayoutChildren();
                Invalidate();
            }
        }

        public Color PriceBackColor
        {
            get { return _priceBackColor; }
            set { _priceBackColor = value; Invalidate(); }
        }

        public Color PriceTextColor
        {
            get { return _priceTextColor; }
            set { _priceTextColor = value; Invalidate(); }
        }

        [DefaultValue(null)]
        public Font PriceFont
        {
            get { return _priceFont; }
            set { _priceFont = value; Invalidate(); }
        }

        [DefaultValue(null)]
        public Font PipsFont
        {
            get { return _pipsFont; }
            set { _pipsFont = value; Invalidate(); }
        }

        [DefaultValue(null)]
        public Font DeciPipsFont
        {
            get { return _deciPipsFont; }
            set { _deciPipsFont = value; Invalidate(); }
        }

        [DefaultValue(null)]
        public ImageList ImageList
        {
            get { return _imageList; }
            set { _imageList = value; Invalidate(); }
        }

        [DefaultValue(-1)]
        public int ImageIndexUp
        {
            get { return _imageIndexUp; }
            set { _imageIndexUp = value; Invalidate(); }
        }

        [DefaultValue(-1)]
        public int ImageIndexDown
        {
            get { return _imageIndexDown; }
            set { _imageIndexDown = value; Invalidate(); }
        }

        /// <summary>
        /// Hidden from the designer and not serialized, because the getter always supplies a
        /// renderer.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PriceControlRenderer Renderer
        {
            get
            {
                // Created lazily. Setting null brings the default renderer back on the next read
                // rather than leaving painting without one.
                if (_renderer == null)
                {
                    _renderer = new DefaultPriceControlRenderer();
                }
                return _renderer;
            }
            set
            {
                _renderer = value;
                Invalidate();
            }
        }

        #endregion

        #region Tooltips

        [DefaultValue(null)]
        public ToolTip ToolTipProvider
        {
            get { return _toolTip; }
            set
            {
                _toolTip = value;
                UpdateToolTip();
            }
        }

        /// <summary>
        /// Tooltip of the control outside the price button.
        /// </summary>
        [DefaultValue(null)]
        public string PriceControlTooltip
        {
            get { return _priceControlTooltip; }
            set
            {
                _priceControlTooltip = value;
                UpdateToolTip();
            }
        }

        /// <summary>
        /// Tooltip while the pointer is over the price button.
        /// </summary>
        [DefaultValue(null)]
        public string PriceButtonTooltip
        {
            get { return _priceButtonTooltip; }
            set
            {
                _priceButtonTooltip = value;
                UpdateToolTip();
            }
        }

        private void UpdateToolTip()
        {
            // The button tooltip is used only while the pointer is over a visible button. A hidden
            // button's area falls back to the control tooltip.
            bool overButton = _mouseOverButton && _priceButtonVisible;
            UIHelper.SetToolTip(_toolTip, this, overButton ? _priceButtonTooltip : _priceControlTooltip);
        }

        #endregion

        #region Layout

        /// <summary>
        /// Every text line (label, footer, price button caption, cancel button size) is one
        /// Font.Height tall, so changing Font rescales the whole layout.
        /// </summary>
        private int LineHeight
        {
            get { return Font.Height; }
        }

        /// <summary>The link line is as tall as its label needs to draw its text (Mono draws none in less).</summary>
        private int LinkLineHeight
        {
            get { return Math.Max(LineHeight, _linkLabel.PreferredHeight); }
        }

        private bool HasLabelLine
        {
            get { return !String.IsNullOrEmpty(_label) || !String.IsNullOrEmpty(_infoText); }
        }

        private bool HasLinkLine
        {
            // With ReserveLinkLabelSpace true, the bottom line is always subtracted, even when
            // both the link and the cancel button are hidden.
            get { return _linkLabel.Visible || _cancelButton.Visible || _reserveLinkLabelSpace; }
        }

        /// <summary>
        /// The button area: the whole control when PriceButtonFill, else what the label line on
        /// top and the footer and link lines below leave.
        /// </summary>
        private Rectangle ButtonBounds
        {
            get
            {
                // Example: a 100x70 client with Font.Height 13, a LinkLineHeight of 15, a label,
                // and a footer gives top 13 and bottom 13 + 15 = 28. The 96x66 inset area then
                // becomes the rectangle (2, 15, 96, 25).
                Rectangle bounds = ClientRectangle;
                bounds.Inflate(-Margin2, -Margin2);
                if (_priceButtonFill)
                {
                    return bounds;
                }
                int top = HasLabelLine ? LineHeight : 0;
                int bottom = (String.IsNullOrEmpty(_footer) ? 0 : LineHeight) + (HasLinkLine ? LinkLineHeight : 0);
                // Clamped at zero so a control too short for its text lines yields an empty button
                // area instead of a negative height.
                return new Rectangle(bounds.X, bounds.Y + top, bounds.Width, Math.Max(0, bounds.Height - top - bottom));
            }
        }

        private Rectangle FooterBounds
        {
            get
            {
                // The footer sits directly above the link line. With the numbers from
                // ButtonBounds, y = 70 - 2 - 13 - 15 = 40. The footer ignores PriceButtonFill, so
                // in fill mode it is drawn over the button.
                int y = ClientRectangle.Bottom - Margin2 - LineHeight - (HasLinkLine ? LinkLineHeight : 0);
                return new Rectangle(Margin2, y, ClientRectangle.Width - 2 * Margin2, LineHeight);
            }
        }

        private void LayoutChildren()
        {
            // The link line is always placed at the bottom, even when HasLinkLine is false, so
            // showing a child later only needs a relayout.
            Rectangle line = new Rectangle(Margin2, ClientRectangle.Bottom - Margin2 - LinkLineHeight, ClientRectangle.Width - 2 * Margin2, LinkLineHeight);
            int buttonSize = LineHeight;
            // The cancel button is a square one text line high, placed at the line's right end.
            // With a 96-wide line starting at x 2 and size 13, it lands at x 85.
            _cancelButton.Bounds = new Rectangle(line.Right - buttonSize, line.Y, buttonSize, buttonSize);
            if (_cancelButton.Visible)
            {
                // Example: the link label shrinks from 96 to 83 so its text never runs under the
                // visible cancel button.
                line.Width -= buttonSize;
            }
            _linkLabel.Bounds = line;
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // Children must follow every resize, because their bounds come from ClientRectangle.
            LayoutChildren();
        }

        #endregion

        #region Painting

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Rectangle buttonBounds = ButtonBounds;

            PriceControlDrawInfo controlInfo = new PriceControlDrawInfo();
            // A transparent BackColor gives the renderer PriceBackColor to paint with instead.
            controlInfo.BackColor = BackColor == Color.Transparent ? _priceBackColor : BackColor;
            controlInfo.BorderColor = Color.Empty;
            controlInfo.ButtonVisible = _priceButtonVisible;
            controlInfo.ButtonBounds = buttonBounds;
            // The order matters: control background, then button background, then texts, price,
            // movement image and marker, each drawn over the previous layers.
            Renderer.PaintControlBackground(g, ClientRectangle, controlInfo);

            if (_priceButtonVisible)
            {
                PriceButtonDrawInfo buttonInfo = new PriceButtonDrawInfo();
                buttonInfo.Color = _priceBackColor;
                buttonInfo.Enabled = Enabled;
                buttonInfo.Hot = _mouseOverButton;
                // The button shows as pressed only while the pointer is still over it, so dragging
                // off a held button paints it unpressed.
                buttonInfo.Pressed = _mouseDownOnButton && _mouseOverButton;
                Renderer.PaintButtonBackground(g, buttonBounds, buttonInfo);
            }

            // Disabled controls draw every text in GrayText regardless of the configured colors.
            Color textColor = Enabled ? ForeColor : SystemColors.GrayText;
            Rectangle textArea = ClientRectangle;
            textArea.Inflate(-Margin2, -Margin2);
            if (HasLabelLine)
            {
                Rectangle labelLine = new Rectangle(textArea.X, textArea.Y, textArea.Width, LineHeight);
                // LabelAlignment is mapped to the middle row. The label and the info text share
                // the same line, so with default alignments the label sits at the left and the
                // info text at the right.
                DrawText(g, _label, labelLine, _labelAlignment == HorizontalAlignment.Right ? ContentAlignment.MiddleRight
                    : _labelAlignment == HorizontalAlignment.Center ? ContentAlignment.MiddleCenter : ContentAlignment.MiddleLeft, textColor);
                DrawText(g, _infoText, labelLine, _infoTextAlignment, textColor);
            }
            if (!String.IsNullOrEmpty(_footer))
            {
                DrawText(g, _footer, FooterBounds, ContentAlignment.MiddleCenter, textColor);
            }

            // The price area starts as the renderer's text rectangle inside the button, then is
            // adjusted for the caption and for AlignPriceToButtonBounds.
            Rectangle priceArea = Renderer.GetTextRectangle(buttonBounds);
            if (!String.IsNullOrEmpty(_priceButtonText))
            {
                Color captionColor = _priceButtonTextColor == Color.Empty ? textColor : _priceButtonTextColor;
                DrawText(g, _priceButtonText, priceArea, _priceButtonTextAlignment, captionColor);
                // A caption that is not bottom-aligned takes the top text line, so the price area
                // is moved down and shortened by one line. A bottom caption leaves the price area
                // unchanged.
                if (!IsBottom(_priceButtonTextAlignment))
                {
                    priceArea.Y += LineHeight;
                    priceArea.Height -= LineHeight;
                }
            }
            if (!_alignPriceToButtonBounds)
            {
                // Keeps the vertical extent computed above but widens the area to the full inset
                // control width, so the price centers on the control rather than on the button.
                priceArea = new Rectangle(textArea.X, priceArea.Y, textArea.Width, priceArea.Height);
            }
            DrawPrice(g, priceArea);

            DrawPriceMovement(g, _showPriceMovementInButton ? buttonBounds : textArea);

            // The marker position is taken from the button bounds whether or not the button is
            // visible.
            Rectangle marker = new Rectangle(buttonBounds.X + Margin2, buttonBounds.Y + Margin2, MarkerSize, MarkerSize);
            // No-access takes precedence: when both flags are set, only the no-access marker is
            // drawn.
            if (_priceNoAccess)
            {
                PriceDrawHelper.DrawPriceNoAccessMarker(g, marker, textColor);
            }
            else if (_priceDelayed)
            {
                PriceDrawHelper.DrawPriceDelayMarker(g, marker, textColor);
            }
        }

        private void DrawPrice(Graphics g, Rectangle priceArea)
        {
            // Precedence: a disabled control uses GrayText, then PriceTextColor if set, and
            // ForeColor otherwise.
            Color priceColor = !Enabled ? SystemColors.GrayText : _priceTextColor == Color.Empty ? ForeColor : _priceTextColor;
            Font priceFont = _priceFont ?? Font;
            StringFormatFlags flags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
            // The StringFormat and brush are created per paint and disposed at the end of this
            // block, including the early return.
            using (StringFormat format = new StringFormat(flags, CultureInfo.CurrentCulture.LCID))
            using (SolidBrush brush = new SolidBrush(priceColor))
            {
                // Digit substitution is turned off so the price digits are not replaced with the
                // culture's native digits.
                format.SetDigitSubstitution(CultureInfo.CurrentCulture.LCID, StringDigitSubstitute.None);
                format.Trimming = StringTrimming.None;
                // A Valid price that is NaN draws an empty string, so a price that has not yet
                // arrived leaves the area blank instead of showing text.
                if (!IsValid || double.IsNaN(_price))
                {
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;
                    string description = IsValid ? string.Empty : Formatting.FormatPrice(_price, _decimals, _displayDecimals, _priceFormat, _validity);
                    g.DrawString(description, priceFont, brush, priceArea, format);
                    return;
                }

                // The price is aligned by PriceButtonPriceAlignment while the button is shown and
                // by PriceAlignment otherwise.
                ContentAlignment alignment = _priceButtonVisible ? _priceButtonPriceAlignment : _priceAlignment;
                PriceDrawInfo drawInfo = new PriceDrawInfo(_decimals, _displayDecimals, _priceFormat, alignment, format,
                    priceFont, _pipsFont ?? priceFont, _deciPipsFont ?? priceFont, brush);
                drawInfo.DisplayMode = _displayMode;
                drawInfo.MaxFontFallbackCount = PriceDrawHelper.DefaultMaxFontFallbackCount;
                PriceDrawHelper.DrawPrice(g, priceArea, _price, drawInfo);
            }
        }

        private void DrawPriceMovement(Graphics g, Rectangle bounds)
        {
            // Nothing is drawn for an invalid price, no movement, or no image list.
            if (!IsValid || _priceMovement == PriceMovement.None || _imageList == null)
            {
                return;
            }
            // Any movement other than Down uses the up image.
            int index = _priceMovement == PriceMovement.Down ? _imageIndexDown : _imageIndexUp;
            // An index of -1 (the default) or an index past the list's end draws nothing instead
            // of failing.
            if (index < 0 || index >= _imageList.Images.Count)
            {
                return;
            }
            RectangleF image = LayoutHelper.GetAlignedRectangle(new RectangleF(PointF.Empty, _imageList.ImageSize), bounds, _priceMovementAlignment, Margin2);
            // The aligned position is truncated to whole pixels, because ImageList.Draw takes
            // integer coordinates.
            _imageList.Draw(g, (int)image.X, (int)image.Y, index);
        }

        private void DrawText(Graphics g, string text, Rectangle bounds, ContentAlignment alignment, Color color)
        {
            if (String.IsNullOrEmpty(text))
            {
                return;
            }
            // NoPrefix keeps '&' characters literal, and EndEllipsis cuts long texts on their
            // single line.
            TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis;
            // Left alignments add no horizontal flag, because left is the TextRenderer default.
            switch (alignment)
            {
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    flags |= TextFormatFlags.HorizontalCenter;
                    break;
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    flags |= TextFormatFlags.Right;
                    break;
            }
            // Middle alignments render at the top. Every text rectangle here except the price area
            // is exactly one line tall, so top and middle coincide there.
            flags |= IsBottom(alignment) ? TextFormatFlags.Bottom : TextFormatFlags.Top;
            TextRenderer.DrawText(g, text, Font, bounds, color, flags);
        }

        private static bool IsBottom(ContentAlignment alignment)
        {
            return alignment == ContentAlignment.BottomLeft || alignment == ContentAlignment.BottomCenter || alignment == ContentAlignment.BottomRight;
        }

        #endregion

        #region Mouse

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // The button area is only invalidated when hover actually changes, not on every move.
            bool over = ButtonBounds.Contains(e.Location);
            if (over != _mouseOverButton)
            {
                _mouseOverButton = over;
                UpdateToolTip();
                // Only the button rectangle is repainted, which is enough for the hot look.
                Invalidate(ButtonBounds);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _mouseOverButton = false;
            // Clearing the press here means a release after the pointer has left the control
            // raises no button click.
            _mouseDownOnButton = false;
            Invalidate(ButtonBounds);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only a left press inside a visible button arms the button click. Other presses leave
            // the state for OnMouseUp to treat as a control click.
            if (e.Button == MouseButtons.Left && _priceButtonVisible && ButtonBounds.Contains(e.Location))
            {
                _mouseDownOnButton = true;
                Invalidate(ButtonBounds);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            // A button click needs both press and release inside the button. For example, pressing
            // the button, dragging onto the label line and releasing raises PriceControlClicked
            // instead.
            bool onButton = _mouseDownOnButton && ButtonBounds.Contains(e.Location);
            _mouseDownOnButton = false;
            Invalidate(ButtonBounds);
            if (onButton)
            {
                PriceButtonClicked.SafeInvoke(this, EventArgs.Empty);
            }
            else if (ClientRectangle.Contains(e.Location))
            {
                PriceControlClicked.SafeInvoke(this, EventArgs.Empty);
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            // Repaints so every text switches between its configured colors and GrayText.
            Invalidate();
        }

        #endregion

        private void SetText(ref string field, string value)
        {
            // Used by all text properties so that each change reruns the child layout and the
            // repaint.
            field = value;
            LayoutChildren();
            Invalidate();
        }
    }
}
