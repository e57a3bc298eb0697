using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Panel with a header line showing its Text and an arrow. A click on the header, when the
    /// panel allows it, collapses the panel to its header or expands it again; the content keeps
    /// its height (ExpandHeight) meanwhile.
    /// </summary>
    [DefaultEvent("CollapsedChanged")]
    public abstract class CollapsiblePanelBase : MinSizePanel
    {
        private const int HeaderPadding = 6;
        private const int ArrowSize = 8;

        private bool _collapsed;
        private int _expandHeight;

        public event EventHandler CollapsedChanged;

        protected CollapsiblePanelBase()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        [DefaultValue(false)]
        public bool Collapsed
        {
            get { return _collapsed; }
            set
            {
                if (_collapsed == value)
                {
                    return;
                }
                if (value)
                {
                    _expandHeight = Height - HeaderHeight;
                    _collapsed = true;
                    Height = HeaderHeight;
                }
                else
                {
                    _collapsed = false;
                    Height = HeaderHeight + _expandHeight;
                }
                OnCollapsedChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Height of the content below the header when expanded: what the panel gains on
        /// expanding and loses on collapsing.
        /// </summary>
        [Browsable(false)]
        public int ExpandHeight
        {
            get { return _collapsed ? _expandHeight : Height - HeaderHeight; }
        }

        /// <summary>
        /// The header, plus the content's minimum height while expanded. Setting it sets the
        /// content's minimum height and, like MinimumSize, grows an expanded panel to it.
        /// </summary>
        public override int MinimumHeight
        {
            get { return HeaderHeight + (_collapsed ? 0 : MinimumPanelHeight); }
            set
            {
                MinimumPanelHeight = Math.Max(0, value);
                Height = Math.Max(Height, MinimumHeight);
            }
        }

        /// <summary>
        /// Children lay out below the header.
        /// </summary>
        public override Rectangle DisplayRectangle
        {
            get
            {
                Rectangle rectangle = base.DisplayRectangle;
                rectangle.Y += HeaderHeight;
                rectangle.Height -= HeaderHeight;
                return rectangle;
            }
        }

        protected int HeaderHeight
        {
            get { return Font.Height + HeaderPadding; }
        }

        /// <summary>
        /// Whether a click on the header collapses or expands the panel.
        /// </summary>
        protected abstract bool CanCollapse { get; }

        /// <summary>
        /// Changes the content height by delta; an expanded panel grows or shrinks at once.
        /// </summary>
        public void IncreaseExpandedHeight(int delta)
        {
            if (_collapsed)
            {
                _expandHeight += delta;
            }
            else
            {
                Height += delta;
            }
        }

        protected virtual void OnCollapsedChanged(EventArgs e)
        {
            CollapsedChanged.SafeInvoke(this, e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (CanCollapse && e.Button == MouseButtons.Left && e.Y < HeaderHeight)
            {
                Collapsed = !Collapsed;
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            PerformLayout();
        }

        /// <summary>
        /// A row shown or hidden changes the content's height: an auto-sized parent sizes to it again.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            if (e.AffectedProperty == "Visible" && e.AffectedControl != this && Parent != null && Parent.AutoSize)
            {
                Parent.PerformLayout();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle header = new Rectangle(0, 0, Width, HeaderHeight);
            PaintHeaderBackground(e.Graphics, header);

            int textLeft = HeaderPadding / 2;
            if (CanCollapse)
            {
                // The arrow points down while expanded and right while collapsed.
                int x = textLeft;
                int y = (HeaderHeight - ArrowSize) / 2;
                Point[] arrow = _collapsed
                    ? new[] { new Point(x + 2, y), new Point(x + 2, y + ArrowSize), new Point(x + 2 + ArrowSize / 2, y + ArrowSize / 2) }
                    : new[] { new Point(x, y + 2), new Point(x + ArrowSize, y + 2), new Point(x + ArrowSize / 2, y + 2 + ArrowSize / 2) };
                using (Brush brush = new SolidBrush(ForeColor))
                {
                    e.Graphics.FillPolygon(brush, arrow);
                }
                textLeft += ArrowSize + HeaderPadding / 2;
            }

            Rectangle textBounds = new Rectangle(textLeft, 0, Width - textLeft, HeaderHeight);
            TextRenderer.DrawText(e.Graphics, Text, HeaderFont, textBounds, ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }

        protected virtual Font HeaderFont
        {
            get { return Font; }
        }

        protected abstract void PaintHeaderBackground(Graphics graphics, Rectangle header);
    }
}
