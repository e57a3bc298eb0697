/*
 * Draws a single line of text in two fonts, Prefix bold and Suffix in the control's Font. Setting
 * either part rebuilds Text and repaints; GetPreferredSize and OnPaint both measure the prefix
 * with a lazily created bold copy of Font and the suffix with Font itself. The bold copy is
 * dropped when Font changes and disposed with the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Label that shows Prefix in bold followed by Suffix in the label's own font. Text is the two
    /// joined, so copying and accessibility see the whole line.
    /// </summary>
    public class BoldPrefixLabel : Label
    {
        /// <summary>
        /// Measuring and drawing use the same flags, so the measured prefix width is where the
        /// drawn prefix ends; NoPadding keeps the suffix directly against the prefix.
        /// </summary>
        private const TextFormatFlags DrawFlags = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding | TextFormatFlags.SingleLine;

        private string _prefix = string.Empty;
        private string _suffix = string.Empty;
        private Font _boldFont;

        [DefaultValue("")]
        public string Prefix
        {
            get { return _prefix; }
            set
            {
                // Null becomes empty, so Text and the measuring calls always get a string.
                _prefix = value ?? string.Empty;
                UpdateText();
            }
        }

        [DefaultValue("")]
        public string Suffix
        {
            get { return _suffix; }
            set
            {
                _suffix = value ?? string.Empty;
                UpdateText();
            }
        }

        /// <summary>
        /// Makes the protected GetAutoSizeMode and SetAutoSizeMode of Control available as a public
        /// property.
        /// </summary>
        [DefaultValue(AutoSizeMode.GrowOnly)]
        public AutoSizeMode AutoSizeMode
        {
            get { return GetAutoSizeMode(); }
            set { SetAutoSizeMode(value); }
        }

        private Font BoldFont
        {
            get
            {
                if (_boldFont == null)
                {
                    // Built from the Font current at first use; OnFontChanged clears it so it
                    // follows Font.
                    _boldFont = new Font(Font, FontStyle.Bold);
                }
                return _boldFont;
            }
        }

        private void UpdateText()
        {
            Text = _prefix + _suffix;
            Invalidate();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            // Dropped before the base raises the change, so the next BoldFont read builds from the
            // new Font.
            if (_boldFont != null)
            {
                _boldFont.Dispose();
                _boldFont = null;
            }
            base.OnFontChanged(e);
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            Size prefix = TextRenderer.MeasureText(_prefix, BoldFont, Size.Empty, DrawFlags);
            Size suffix = TextRenderer.MeasureText(_suffix, Font, Size.Empty, DrawFlags);
            // Widths add up and the height is the taller part: a prefix 40 wide and a suffix 60
            // wide with 2 pixels of padding on each side give 104.
            Size size = new Size(prefix.Width + suffix.Width + Padding.Horizontal, Math.Max(prefix.Height, suffix.Height) + Padding.Vertical);
            // The result is only ever raised to MinimumSize; proposedSize plays no part.
            return new Size(Math.Max(size.Width, MinimumSize.Width), Math.Max(size.Height, MinimumSize.Height));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle bounds = new Rectangle(Padding.Left, Padding.Top, ClientSize.Width - Padding.Horizontal, ClientSize.Height - Padding.Vertical);
            // A disabled label paints both parts in the system gray text colour.
            Color color = Enabled ? ForeColor : SystemColors.GrayText;
            int prefixWidth = TextRenderer.MeasureText(e.Graphics, _prefix, BoldFont, Size.Empty, DrawFlags).Width;
            TextRenderer.DrawText(e.Graphics, _prefix, BoldFont, bounds, color, DrawFlags | TextFormatFlags.EndEllipsis);
            // The suffix starts where the prefix ends: with bounds at X 2 and width 100 and a
            // prefix 40 wide, the suffix gets X 42 and width 60.
            bounds.X += prefixWidth;
            bounds.Width -= prefixWidth;
            TextRenderer.DrawText(e.Graphics, _suffix, Font, bounds, color, DrawFlags | TextFormatFlags.EndEllipsis);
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
