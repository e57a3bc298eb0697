/*
 * Collapsible panel that paints its header with a configurable color, can have collapsing switched
 * off through the CanCollapse override, and mirrors its Text as a tooltip on itself. The tooltip
 * is written whenever Text changes or a provider is assigned.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Collapsible panel whose header is filled with SummaryBackColor; its text is also shown as
    /// the header's tooltip, since a narrow panel cuts it off.
    /// </summary>
    public class SummaryPanel : CollapsiblePanelBase
    {
        private Color _summaryBackColor = SystemColors.ControlLight;
        private bool _enableCollapse = true;
        /// <summary>
        /// Optional provider. Without it, text changes set no tooltip.
        /// </summary>
        private ToolTip _toolTipProvider;

        public Color SummaryBackColor
        {
            get { return _summaryBackColor; }
            set
            {
                // Repaints so the header is filled with the new color.
                _summaryBackColor = value;
                Invalidate();
            }
        }

        [DefaultValue(true)]
        public bool EnableCollapse
        {
            get { return _enableCollapse; }
            set
            {
                _enableCollapse = value;
                Invalidate();
            }
        }

        [DefaultValue(null)]
        public ToolTip ToolTipProvider
        {
            get { return _toolTipProvider; }
            set
            {
                _toolTipProvider = value;
                // Assigning a provider immediately applies the current Text, so the order of
                // setting Text and the provider does not matter.
                UpdateToolTip();
            }
        }

        protected override bool CanCollapse
        {
            // The base reads this to decide whether collapsing is allowed, so EnableCollapse false
            // disables it.
            get { return _enableCollapse; }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            UpdateToolTip();
        }

        private void UpdateToolTip()
        {
            if (_toolTipProvider != null)
            {
                // The tooltip is set on the whole panel, not on the header alone.
                _toolTipProvider.SetToolTip(this, Text);
            }
        }

        protected override void PaintHeaderBackground(Graphics graphics, Rectangle header)
        {
            // A new brush is created and disposed on every header paint, so the color always
            // matches SummaryBackColor.
            using (Brush brush = new SolidBrush(_summaryBackColor))
            {
                graphics.FillRectangle(brush, header);
            }
        }
    }
}
