/*
 * A gradient header strip that draws an optional ImageList image and a single-line, ellipsized
 * caption, with a close button pinned to its top-right corner. Layout, resize and paint all
 * measure against that button: its position, its height and its left edge. A press followed by a
 * move beyond the system drag size raises BeforeDragAndDrop so subscribers can fill the data
 * object, pick effects or cancel before DoDragDrop starts. Tooltip text, taken from ToolTipText or
 * else Text, is pushed into an external ToolTip provider.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Drawing.Drawing2D;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    [
        // Provide a default event for the control.
        DefaultEvent("CloseButtonClicked")
    ]
    public class HeaderBar : System.Windows.Forms.UserControl
    {
        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// OnLayout places this button, OnResize keeps the header at least as tall as it, and
        /// OnPaint stops the caption at its left edge.
        /// </summary>
        private CloseButton buttonClose;

        // Member Variables
        private Padding _margins = new Padding(2, 1, 2, 2);
        private ImageList _imageList = null;
        /// <summary>
        /// -1 means no image; OnPaint draws only when the index is inside the list's range.
        /// </summary>
        private int _imageIndex = -1;

        /// <summary>
        /// Text with Environment.NewLine sequences removed, because the caption is drawn on a
        /// single line.
        /// </summary>
        String _displayText = "";

        /// <summary>
        /// Setting either gradient color to Color.Empty makes OnPaintBackground fall back to the
        /// default background.
        /// </summary>
        private Color _gradientStartColor = SystemColors.ControlDark;
        private Color _gradientStopColor = SystemColors.ControlLight;
        private LinearGradientMode _gradientMode = LinearGradientMode.Vertical;

        /// <summary>
        /// An external provider that this control never disposes; Dispose only clears the entries
        /// it set.
        /// </summary>
        private ToolTip _toolTip = null;
        private String _toolTipText = "";

        /// <summary>
        /// Press position captured on mouse down; later moves are measured against it to decide
        /// when a drag begins.
        /// </summary>
        private Point _dragDropStartPoint;
        /// <summary>
        /// Armed on mouse down and cleared on mouse up or when a drag starts, so each press starts
        /// at most one drag.
        /// </summary>
        private bool _mouseFootStepsBeingCounted;

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public HeaderBar() : base()
        {
            // The styles set next include ResizeRedraw, which repaints the whole control on
            // resize, so the gradient and caption are redrawn rather than only the newly exposed
            // area.
            this.InitializeComponent();

            // Set the control styles to enable double buffering and
            // transparency.
            this.SetStyle(
                ControlStyles.ContainerControl |
                ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.Selectable, true
            );

            // Make the control double buffered to reduce flicker when
            // redrawing.
            this.DoubleBuffered = true;

            return;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// On Layout
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);

            // The button is right-aligned inside the right margin and sits at the top margin. For
            // example, width 361, button 17 and right margin 2 give x = 342 and y = 1.
            int x = this.ClientRectangle.Right - (this.buttonClose.Width + _margins.Right);
            int y = _margins.Top;
                
            this.buttonClose.Location = new Point(x, y);
            return;
        }

        /// <summary>
        /// On Resize
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Minimum height is the button height plus the top and bottom margins: 17 + 1 + 2 =
            // 20. Setting Height re-enters OnResize, which then passes this check.
            int minHeight = this.buttonClose.Height + _margins.Vertical;
            if (this.Height < minHeight)
                this.Height = minHeight;
            return;
        }

        /// <summary>
        /// On Mouse Down
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            _dragDropStartPoint = e.Location;
            _mouseFootStepsBeingCounted = true;
            base.OnMouseDown(e);
        }

        /// <summary>
        /// On Mouse Move
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_mouseFootStepsBeingCounted)
            {
                int xDiff = Math.Abs(_dragDropStartPoint.X - e.Location.X);
                int yDiff = Math.Abs(_dragDropStartPoint.Y - e.Location.Y);

                // The move must exceed the system drag size on either axis; the strict comparison
                // means a move of exactly that size does not start a drag.
                if (xDiff > SystemInformation.DragSize.Width ||
                    yDiff > SystemInformation.DragSize.Height)
                {
                    // Disarm before starting the drag, because DoDragDrop runs its own loop and
                    // further moves must not trigger it again.
                    _mouseFootStepsBeingCounted = false;
                    this.OnBeforeDragAndDrop();
                }

            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// On Mouse Up
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Releasing the button without enough movement leaves the press as a plain click.
            _mouseFootStepsBeingCounted = false;

            base.OnMouseUp(e);
        }

        /// <summary>
        /// On Before Drag and Drop
        /// </summary>
        private void OnBeforeDragAndDrop()
        {
            IDataObject data = new DataObject();
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot clear it.
            EventHandler<BeforeDragAndDropEventArgs> handler = this.BeforeDragAndDrop;
            // With no subscriber no drag happens at all, because the data object would stay empty.
            if (handler != null)
            {
                BeforeDragAndDropEventArgs e = new BeforeDragAndDropEventArgs(data);
                handler(this, e);
                // Subscribers may set Cancel to suppress the drag, and they choose the allowed
                // effects through DragDropEffects.
                if (!e.Cancel)
                    this.DoDragDrop(data, e.DragDropEffects);
            }
        }


        /// <summary>
        /// Paint Background
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Invoke the base method 
            if (_gradientStartColor == Color.Empty || _gradientStopColor == Color.Empty)
            {
                base.OnPaintBackground(e);
                return;
            }

            // Set up the painting environment.
            Graphics g = e.Graphics;
            Rectangle rc = this.ClientRectangle;

            // LinearGradientBrush rejects an empty rectangle, so a zero-width or zero-height
            // control paints nothing here.
            if (rc.Height > 0 && rc.Width > 0)
            {
                // Create the interpolation gradient.
                using (LinearGradientBrush gb =
                    new LinearGradientBrush(rc, _gradientStartColor, _gradientStopColor, _gradientMode))
                {
                    g.FillRectangle(gb, rc);
                }

                // Draw the appropriate border.
                using (Pen p = new Pen(_gradientStopColor))
                {
                    using (Pen p2 = new Pen(_gradientStartColor))
                    {
                        // A one-pixel line in the start color along the bottom row acts as the
                        // lower border; Bottom - 1 keeps it inside the client area.
                        g.DrawLine(p2, rc.Left, rc.Bottom - 1, rc.Right, rc.Bottom - 1);
                    }
                }

            }

            return;
        }

        /// <summary>
        /// On Paint
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Invoke the base method
            base.OnPaint(e);

            // Set up the painting environment.
            Graphics g = e.Graphics;
            Rectangle rc = this.ClientRectangle;

            // Same empty-size guard as the background, so nothing is drawn while the control has
            // no area.
            if (rc.Height > 0 && rc.Width > 0)
            {
                // Draw the image.
                int imageLeft = _margins.Left;
                int textStart = _margins.Left;

                if (this._imageList != null && this._imageIndex >= 0 && this._imageIndex < this._imageList.Images.Count)
                {
                    // The image is vertically centered but never above the top margin. For
                    // example, height 28 and a 16-pixel image give max(1, 6) = 6.
                    int imageTopCenter = Math.Max(_margins.Top, (rc.Height - _imageList.ImageSize.Height) / 2);
                    _imageList.Draw(g, imageLeft, imageTopCenter, this._imageIndex);
                    // The caption starts after the image plus a one-pixel gap; with left margin 2
                    // and a 16-pixel image, textStart becomes 19.
                    textStart += _imageList.ImageSize.Width + 1;
                }

                // The caption may extend only up to the close button. With the button at 342 and
                // text starting at 19, 323 pixels are available; if the button overlaps the start,
                // no text is drawn.
                int textLen = buttonClose.Left - textStart;
                if (textLen > 0)
                {
                    // Draw the text.
                    Rectangle textBounds = new Rectangle(textStart, 1, textLen, rc.Height - 2);
                    // EndEllipsis trims long captions with "...", and NoPrefix shows '&' literally
                    // instead of as a mnemonic underline.
                    TextFormatFlags flags =
                        TextFormatFlags.EndEllipsis |
                        TextFormatFlags.NoPrefix |
                        TextFormatFlags.SingleLine |
                        TextFormatFlags.VerticalCenter;
                    TextRenderer.DrawText(g, this._displayText, this.Font, textBounds, this.ForeColor, flags);
                }
            }

            return;
        }

        /// <summary>
        /// On Close button clicked
        /// </summary>
        private void closeButton_Click(object sender, EventArgs e)
        {
            // Forwards the close button's Click as CloseButtonClicked, with this header as the
            // sender.
            EventsHandlerExtensions.SafeInvoke(this.CloseButtonClicked, this, EventArgs.Empty);
            return;
        }

        /// <summary>
        /// On Disposed
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Tooltip entries are cleared for both this control and the close button on every
            // Dispose call, whether or not disposing is true, and before base disposal.
            if (_toolTip != null)
            {
                UIHelper.SetToolTip(_toolTip, this, null);
                UIHelper.SetToolTip(_toolTip, this.buttonClose, null);
            }

            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Text
        /// </summary>
        [
            Category("Appearance"),
            Browsable(true),
            EditorBrowsable(EditorBrowsableState.Always),
            Localizable(true),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
        ]
        public override String Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Only a real change rebuilds the caption, repaints, and refreshes the tooltip,
                // since the tooltip falls back to Text.
                if (base.Text != value)
                {
                    base.Text = value;
                    // Only the exact Environment.NewLine sequence is removed; other line-break
                    // characters remain in the drawn caption.
                    _displayText = this.Text.Replace(Environment.NewLine, "");
                    this.Invalidate();
                    this.UpdateTooltips();
                }
            }
        }
        
        /// <summary>
        /// Tooltip text
        /// </summary>
        [
            Category("Appearance"),
            Browsable(true),
            Localizable(true),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
        ]
        public String ToolTipText
        {
            get
            {
                return this._toolTipText;
            }
            set
            {
                // An empty value makes UpdateTooltips fall back to Text.
                if (this._toolTipText != value)
                {
                    this._toolTipText = value;
                    this.UpdateTooltips();
                }
            }
        }

        /// <summary>
        /// Foreground Color
        /// </summary>
        [
            Category("Appearance"),
            DefaultValue(typeof(Color), "ControlText"),
            Browsable(true)
        ]
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
            }
        }

        /// <summary>
        /// Gradient Start Color
        /// </summary>
        [
            Category("Appearance"),
            DefaultValue(typeof(Color), "ControlDark"),
            Browsable(true)
        ]
        public Color GradientStartColor
        {
            get
            {
                return _gradientStartColor;
            }
            set
            {
                // The gradient setters repaint on every assignment, even when the value is
                // unchanged.
                _gradientStartColor = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gradient Stop Color
        /// </summary>
        [
            Category("Appearance"),
            DefaultValue(typeof(Color), "ControlLight"),
            Browsable(true)
        ]
        public Color GradientStopColor
        {
            get
            {
                return _gradientStopColor;
            }
            set
            {
                _gradientStopColor = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gradient Mode
        /// </summary>
        [
            Category("Appearance"),
            DefaultValue(typeof(LinearGradientMode), "Vertical"),
            Browsable(true)
        ]
        public LinearGradientMode GradientMode
        {
            get
            {
                return _gradientMode;
            }
            set
            {
                _gradientMode = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Image List
        /// </summary>
        [
            Category("Appearance"),
            DefaultValue(null),
            Browsable(true)
        ]
        public ImageList ImageList
        {
            get
            {
                return _imageList;
            }
            set
            {
                // Compared by reference, so assigning the same list again does not repaint.
                if (!Object.ReferenceEquals(_imageList, value))
                {
                    _imageList = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Selected Image
        /// </summary>
        [
            Category("Appearance"),
            DefaultValue(-1),
            TypeConverter(typeof(ImageIndexConverter)),
            Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor)),
            Browsable(true)
        ]
        public int ImageIndex
        {
            get
            {
                return _imageIndex;
            }
            set
            {
                // No range check here; an index outside the list simply draws no image.
                if (_imageIndex != value)
                {
                    _imageIndex = value;
                    this.Invalidate();
                }
            }
        }
        /// <summary>
        /// ToolTip
        /// </summary>
        [
            DefaultValue(null),
            Browsable(true),
            Description("Tooltip provider to use")
        ]
        public ToolTip ToolTipProvider
        {
            get
            {
                return this._toolTip;
            }
            set
            {
                // Assigns the current text in the new provider; the text is not pushed into any
                // earlier provider.
                this._toolTip = value;
                this.UpdateTooltips();
            }
        }

        private void UpdateTooltips()
        {
            // Skipped at design time and when no provider is set.
            if (_toolTip != null && !DesignMode)
            {
                // ToolTipText wins when it is non-empty; otherwise Text is used, with null turned
                // into an empty string.
                String toolTipText = !String.IsNullOrEmpty(_toolTipText) ? this._toolTipText : this.Text;
                if (toolTipText == null)
                    toolTipText = "";
                // Only this control's own tooltip is set here; the close button's entry is touched
                // only in Dispose.
                UIHelper.SetToolTip(_toolTip, this, toolTipText);
            }
        }

        /// <summary>
        /// Auto Scroll Display Area
        /// </summary>
        [
            Browsable(false),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public override bool AutoScroll
        {
            get
            {
                // This and the following overrides only hide scrolling and background-image
                // members from the designer; they pass values straight through.
                return base.AutoScroll;
            }
            set
            {
                base.AutoScroll = value;
            }
        }

        /// <summary>
        /// Auto Scroll Minimum Display Area
        /// </summary>
        [
            Browsable(false),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public Size AutoScrollMinSize
        {
            get
            {
                return base.AutoScrollMinSize;
            }
            set
            {
                base.AutoScrollMinSize = value;
            }
        }

        /// <summary>
        /// Auto Scroll Margin
        /// </summary>
        [
            Browsable(false),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public Size AutoScrollMargin
        {
            get
            {
                return base.AutoScrollMargin;
            }
            set
            {
                base.AutoScrollMargin = value;
            }
        }

        /// <summary>
        /// Background Image
        /// </summary>
        [
            Browsable(false),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public override Image BackgroundImage
        {
            get
            {
                return base.BackgroundImage;
            }
            set
            {
                base.BackgroundImage = value;
            }
        }

        #endregion

        #region Public Events
    
        /// <summary>
        /// Raised from the close button's Click.
        /// </summary>
        public event EventHandler CloseButtonClicked;
        /// <summary>
        /// Must have a subscriber for dragging to happen; see OnBeforeDragAndDrop.
        /// </summary>
        public event EventHandler<BeforeDragAndDropEventArgs> BeforeDragAndDrop;

        #endregion

        #region Private

        /// <summary>
        /// Initialize Component
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonClose = new CloseButton();
            this.SuspendLayout();
            // 
            // buttonClose
            // 
            this.buttonClose.BackColor = Color.Transparent;
            this.buttonClose.Location = new Point(340, 5);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new Size(17, 17);
            this.buttonClose.TabIndex = 0;
            this.buttonClose.Click += new EventHandler(this.closeButton_Click);
            // 
            // HeaderBar
            // 
            this.Controls.Add(this.buttonClose);
            this.Name = "HeaderBar";
            this.Size = new Size(361, 28);
            this.ResumeLayout(false);

        }

        #endregion




    }
}
