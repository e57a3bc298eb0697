/*
 * Non-selectable label that shows the spread between a bid and an ask PriceControl in pips,
 * centred and with an optional one-pixel border. UpdateData sets the text from both prices and
 * then adjusts the width, and UpdateUI copies or overrides colours from the price controls. The
 * size seen at the first instrument change is restored on each later change. The label is widened
 * around its centre whenever the text does not fit.
 */
using System.Windows.Forms;
using Dalneza.Mits2.Communication.Clients;
using System.Drawing;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class SpreadLabel : Control
    {
        /// <summary>
        /// Extra pixels added to the measured text width when the label grows.
        /// </summary>
        private const int MinimumPadding = 6;
        private Color _borderColor; 
        private IContainer components;
        private Dalneza.Mits2.Communication.Clients.InstrumentData Instrument { get; set; }
        /// <summary>
        /// Width and location recorded at the first instrument change; a width of 0 means nothing
        /// has been recorded yet.
        /// </summary>
        private int OriginalWidth {get;set;}
        private Point OriginalLocation { get; set; }

        public SpreadLabel()
            : base()
        {
            InitializeComponent();
            // Not selectable, so the label takes no focus; double buffering keeps frequent
            // repaints from flickering.
            SetStyle(ControlStyles.Selectable, false);
            DoubleBuffered = true;
        }

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Repaints only when the text actually changes.
                if (base.Text != value)
                {
                    base.Text = value;
                    Invalidate();
                }
            }
        }

        [Browsable(false), 
         DefaultValue(typeof(Color), "Empty"), 
         Category("Appearance"), 
         Description("Gets and sets control's border color")]
        public Color BorderColor
        {
            get
            {
                return _borderColor;
            }
            set
            {
                if (_borderColor != value)
                {
                    _borderColor = value;
                    Invalidate();
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;

            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, flags);

            // An empty BorderColor, the default, draws no border.
            if (!_borderColor.IsEmpty)
            {
                Rectangle rect = ClientRectangle;
                if (rect.Width > 1 && rect.Height > 1)
                {
                    // DrawRectangle puts the right and bottom edges at x + width and y + height,
                    // so shrinking by one keeps the border inside the client area.
                    rect.Width -= 1; 
                    rect.Height -= 1;
                    using (Pen p = new Pen(_borderColor))
                    {
                        e.Graphics.DrawRectangle(p, rect);
                    }
                }
            }
        }

        public void UpdateData(PriceControl priceControlBid, PriceControl priceControlAsk, Dalneza.Mits2.Communication.Clients.InstrumentData instrument)
        {
            string spread = GetSpread(priceControlBid, priceControlAsk, instrument);
            Text = spread;
            // Runs after Text is set, because the width check measures the new text.
            CheckWidth(instrument);
        }

        public void UpdateUI(PriceControl priceControlBid, PriceControl priceControlAsk)
        {
            // When both sides use the same back colour the label copies the ask side; otherwise it
            // takes the modified-price colours.
            if (priceControlBid.PriceBackColor == priceControlAsk.PriceBackColor)
            {
                BackColor = priceControlAsk.PriceBackColor;
                ForeColor = priceControlAsk.PriceTextColor;
            }
            else
            {
                BackColor = ClientStation.Resources.GetColor(ColorType.ModifiedPrice);
                ForeColor = ClientStation.Resources.GetColor(ColorType.ModifiedPriceText);
            }
            // The border is derived from the final back colour by the ask control's renderer.
            BorderColor = priceControlAsk.Renderer.GetBorderColor(BackColor);
        }

        private static string GetSpread(PriceControl priceControlBid, PriceControl priceControlAsk, Mits2.Communication.Clients.InstrumentData instrument)
        {
            string spread;

            // A missing instrument, a NaN price or an invalid side shows a dash instead of a
            // number.
            if (instrument == null || double.IsNaN(priceControlAsk.Price) || double.IsNaN(priceControlBid.Price) || !priceControlBid.IsValid || !priceControlAsk.IsValid)
            {
                spread = "-";
            }
            else
            {
                double spreadValue = PriceHelper.GetSpreadInPips(priceControlBid.Price, priceControlAsk.Price, instrument.Decimals);
                spread = Formatting.FormatSpread(spreadValue, instrument.AllowDecimalPips);
            }
            return spread;
        }

        private void CheckWidth(Mits2.Communication.Clients.InstrumentData instrument)
        {
            if (Instrument != instrument)
            {
                Instrument = instrument;
                // The first change records the size; later changes restore it, which undoes any
                // widening made for a previous instrument's text.
                if (OriginalWidth != 0)
                {
                    Width = OriginalWidth;
                    Location = OriginalLocation;
                }
                else
                {
                    OriginalWidth = Width;
                    OriginalLocation = Location;
                }
            }
            Size textSize = TextRenderer.MeasureText(Text, Font, ClientRectangle.Size, 
                TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
            // The label only grows: width 50 with text measuring 60 becomes 66, and X moves left
            // by (66 - 50) / 2 = 8 to keep the centre. Narrower text keeps the current width until
            // the instrument changes.
            if (textSize.Width > ClientRectangle.Width)
            {
                int oldWidth = Width;
                Width = textSize.Width + MinimumPadding;
                Location = new Point(Location.X - (Width - oldWidth) / 2, Location.Y);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            Name = "SpreadLabel";
            ResumeLayout(false);
        }
    }
}
