/*
 * Supplies CollapsiblePanelBase with the header look chosen by HeaderStyle through three
 * overrides: whether collapsing is allowed, the header font and the header background. Both
 * property setters invalidate the panel so the next paint uses the new setting.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Collapsible panel whose header is drawn in one of the PanelHeaderStyle looks: shaded,
    /// underlined or caption only.
    /// </summary>
    public class CollapsiblePanel : CollapsiblePanelBase
    {
        private PanelHeaderStyle _headerStyle = PanelHeaderStyle.Shaded;
        private bool _interactive = true;
        private Font _boldFont;

        [DefaultValue(PanelHeaderStyle.Shaded)]
        public PanelHeaderStyle HeaderStyle
        {
            get { return _headerStyle; }
            set
            {
                _headerStyle = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Whether the user can collapse and expand the panel by clicking its header.
        /// </summary>
        [DefaultValue(true)]
        public bool Interactive
        {
            get { return _interactive; }
            set
            {
                _interactive = value;
                Invalidate();
            }
        }

        /// <summary>
        /// When Interactive is false the base is told collapsing is not allowed.
        /// </summary>
        protected override bool CanCollapse
        {
            get { return _interactive; }
        }

        protected override Font HeaderFont
        {
            get
            {
                // Only the Bold style gets a bold font; every other style uses the panel's Font.
                if (_headerStyle != PanelHeaderStyle.Bold)
                {
                    return Font;
                }
                // The bold copy is rebuilt when the family or size of Font differs from it; a
                // change to Font from 8.25 to 9 points, for example, builds a new one on the next
                // read.
                if (_boldFont == null || !_boldFont.FontFamily.Equals(Font.FontFamily) || _boldFont.Size != Font.Size)
                {
                    _boldFont = new Font(Font, FontStyle.Bold);
                }
                return _boldFont;
            }
        }

        protected override void PaintHeaderBackground(Graphics graphics, Rectangle header)
        {
            // Styles not listed, Bold among them, paint no background here.
            switch (_headerStyle)
            {
                case PanelHeaderStyle.Shaded:
                case PanelHeaderStyle.Flat:
                case PanelHeaderStyle.Header:
                case PanelHeaderStyle.HeaderFooter:
                case PanelHeaderStyle.Popup:
                case PanelHeaderStyle.WindowsXp:
                    // A new brush is made and disposed on every paint.
                    using (Brush brush = new SolidBrush(SystemColors.ControlLight))
                    {
                        graphics.FillRectangle(brush, header);
                    }
                    break;
                case PanelHeaderStyle.Divider:
                case PanelHeaderStyle.Collapsible:
                case PanelHeaderStyle.LabelAndArrow:
                case PanelHeaderStyle.Secondary:
                    // Bottom is exclusive, so the line is drawn on the last pixel row of the
                    // header, from its left to its right edge.
                    graphics.DrawLine(SystemPens.ControlDark, header.Left, header.Bottom - 1, header.Right, header.Bottom - 1);
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _boldFont != null)
            {
                _boldFont.Dispose();
                _boldFont = null;
            }
            base.Dispose(disposing);
        }
    }
}
