/*
 * Lays out and draws a price split into three runs (leading part, pips, deci-pips), each of which
 * may use its own font, and draws two small status markers. DrawPrice formats the price into parts
 * and measures a copy with MeasurePriceText to get one rectangle per part. It then draws each part
 * into its rectangle with the fonts the measurement settled on. MeasurePriceText places each run
 * after the previous one by measuring where a trailing digit template would begin, lines up
 * baselines, applies the display-mode layouts, and on overflow shrinks the pips or price font one
 * standard size and measures again. Shrunk fonts live in a FontFallbackInfo that DrawPrice
 * disposes after drawing, and the StringFormat held by PriceDrawInfo is changed in place during
 * both measuring and drawing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Bundles the format settings, fonts, brush and StringFormat for one price draw;
    /// MeasurePriceText sets the StringFormat's alignments in place, so every measurement changes
    /// this same instance.
    /// </summary>
    public sealed class PriceDrawInfo
    {
        public PriceDrawInfo(int decimals, int displayDecimals, PriceFormatFlags priceFormatFlags,
                             ContentAlignment priceAlignment, StringFormat stringFormat,
                             Font priceFont, Font pipsFont, Font deciPipsFont, Brush textBrush)
        {
            this.Decimals = decimals;
            this.DisplayDecimals = displayDecimals;
            this.PriceFormatFlags = priceFormatFlags;
            this.PriceAlignment = priceAlignment;
            this.StringFormat = stringFormat;
            this.PriceFont = priceFont;
            this.PipsFont = pipsFont;
            this.DeciPipsFont = deciPipsFont;
            this.TextBrush = textBrush;
            // Only DisplayMode gets a value here; MaxFontFallbackCount stays 0, which turns font
            // shrinking off, and UseSimpleTextMeasurement stays false until a caller sets them.
            this.DisplayMode = PriceDisplayMode.Normal;
        }

        public int Decimals { get; private set; }
        public int DisplayDecimals { get; private set; }
        public PriceFormatFlags PriceFormatFlags { get; private set; }
        public ContentAlignment PriceAlignment { get; private set; }

        /// <summary>
        /// Tested bit by bit (PipsOnly, PipsFirst, DeciPipsHigh, PipsOnNextLine), so several
        /// layouts can be combined.
        /// </summary>
        public PriceDisplayMode DisplayMode { get; set; }
        public StringFormat StringFormat { get; private set; }
        public Font PriceFont { get; private set; }
        public Font PipsFont { get; private set; }
        public Font DeciPipsFont { get; private set; }
        public Brush TextBrush { get; private set; }
        /// <summary>
        /// Cap on shrink steps, counted separately for the price font and the pips font.
        /// </summary>
        public int MaxFontFallbackCount { get; set; }

        /// <summary>
        /// When true and the price has no pips or deci-pips, the single run is measured with
        /// MeasureString instead of character ranges.
        /// </summary>
        public bool UseSimpleTextMeasurement { get; set; }
    }

    public static class PriceDrawHelper
    {
        public const int DefaultMaxFontFallbackCount = 3;

        /// <summary>
        /// Holds the smaller fonts created by fallback plus a shrink count per font; a null slot
        /// means the PriceDrawInfo font is used. Each setter disposes the replaced font unless
        /// another slot still refers to the same instance, so a font shared by several slots
        /// survives until its last slot lets go.
        /// </summary>
        internal class FontFallbackInfo : IDisposable
        {
            private Font _priceFont;
            private Font _pipsFont;
            private Font _deciPipsFont;

            public int PriceFontFallbackCount { get; set; }
            public int PipsFontFallbackCount { get; set; }
            public int DeciPipsFontFallbackCount { get; set; }
            public Font PriceFont
            {
                get { return _priceFont; }
                set
                {
                    if (_priceFont != null && !ReferenceEquals(_priceFont, _pipsFont) && !ReferenceEquals(_priceFont, _deciPipsFont))
                    {
                        _priceFont.Dispose();
                    }
                    _priceFont = value;
                }
            }
            public Font PipsFont
            {
                get { return _pipsFont; }
                set
                {
                    if (_pipsFont != null && !ReferenceEquals(_pipsFont, _priceFont) && !ReferenceEquals(_pipsFont, _deciPipsFont))
                    {
                        _pipsFont.Dispose();
                    }
                    _pipsFont = value;
                }
            }
            public Font DeciPipsFont
            {
                get { return _deciPipsFont; }
                set
                {
                    // Fallback may share the deci-pips font with the price and pips slots, so a
                    // shared instance is left alive.
                    if (_deciPipsFont != null && !ReferenceEquals(_deciPipsFont, _priceFont) && !ReferenceEquals(_deciPipsFont, _pipsFont))
                    {
                        _deciPipsFont.Dispose();
                    }
                    _deciPipsFont = value;
                }
            }
            /// <summary>
            /// Clearing in this order disposes each distinct font once: once the price slot is null
            /// it no longer shields a font it shared with pips, and so on down to deci-pips. Only
            /// fonts created by fallback are ever stored here, so the caller's fonts are never
            /// disposed.
            /// </summary>
            public void Dispose()
            {
                this.PriceFont = null;
                this.PipsFont = null;
                this.DeciPipsFont = null;
            }
        }

        /// <summary>
        /// Ten digits appended after a measured run; the left edge of their measured region marks
        /// where the next run starts, and their width scales the trailing gap.
        /// </summary>
        const string NextPartTemplate = "0123456789";
        const float FigureSpaceFactor = 0.1f;
        /// <summary>
        /// Gap after each run as a fraction of the template width: a template 60 pixels wide adds 2
        /// pixels.
        /// </summary>
        const float TrailingSpaceFactor = 1.0f / 30.0f;

        /// <summary>
        /// Fills locations with one rectangle per part inside rectBounds and may merge parts of
        /// priceParts in place, so callers pass a copy. Text is bottom-aligned (LineAlignment Far),
        /// which is why heights are changed with AdjustToHeight keeping the bottom edge. It calls
        /// itself after each font shrink; the recursion ends because each font's shrink count is
        /// capped and every step needs a strictly smaller size.
        /// </summary>
        internal static void MeasurePriceText(Graphics g, RectangleF rectBounds, PriceParts priceParts, PricePartLocations locations, PriceDrawInfo drawInfo, FontFallbackInfo fallbackInfo)
        {
            var sf = drawInfo.StringFormat;
            sf.Alignment = StringAlignment.Near;
            sf.LineAlignment = StringAlignment.Far;
            RectangleF rect = rectBounds;
            // Fonts created by an earlier fallback pass replace the configured ones for this pass.
            var priceFont = fallbackInfo.PriceFont ?? drawInfo.PriceFont;
            var pipsFont = fallbackInfo.PipsFont ?? drawInfo.PipsFont;
            var deciPipsFont = fallbackInfo.DeciPipsFont ?? drawInfo.DeciPipsFont;

            bool pipsOnly = (drawInfo.DisplayMode & PriceDisplayMode.PipsOnly) != 0;
            // Runs that use an equal font are drawn as one string, so pips and then deci-pips are
            // appended to the first part. Font equality compares family, size, style and unit, so
            // separate instances can match. On a repeated pass the parts are already merged and
            // appending null changes nothing.
            if (!pipsOnly && object.Equals(priceFont, pipsFont))
            {
                priceParts.First = priceParts.First + priceParts.Pips;
                priceParts.Pips = null;
                if (object.Equals(priceFont, deciPipsFont))
                {
                    priceParts.First = priceParts.First + priceParts.DeciPips;
                    priceParts.DeciPips = null;
                }
            }
            // A baseline offset is the space below a font's baseline. Example: price offset 3 and
            // pips offset 5 give 2; the shared rectangle rises 2, the pips rectangle later gets
            // the 2 back, and both baselines sit 5 pixels above the pips bottom.
            float offsetInPixels = BaseLineOffsetInPixels(pipsFont, g) - BaseLineOffsetInPixels(priceFont, g);
            if (offsetInPixels > 0) rect.Y -= offsetInPixels;
            // Starting height fits the taller of the two fonts, rounded up to whole pixels.
            rect.Height = (float)Math.Ceiling(Math.Max(priceFont.GetHeight(g), pipsFont.GetHeight(g)));
            if (string.IsNullOrEmpty(priceParts.Pips) && string.IsNullOrEmpty(priceParts.DeciPips))
            {
                if (drawInfo.UseSimpleTextMeasurement)
                {
                    // GenericTypographic leaves out GDI+'s extra padding, so only the trailing gap
                    // is added to the rounded width.
                    var size = g.MeasureString(priceParts.First, priceFont, new PointF(0, 0), StringFormat.GenericTypographic);

                    locations.First = rect;
                    locations.First.Width = (float)Math.Ceiling(size.Width) + GetTrailingSpace(g, priceFont);
                }
                else
                {
                    // The measured range is the template after the text, so its left edge is where
                    // a following run would start.
                    var ranges = new CharacterRange[]
                             {
                                 new CharacterRange(priceParts.First.Length, NextPartTemplate.Length)
                             };
                    sf.SetMeasurableCharacterRanges(ranges);
                    string measureStr = priceParts.First + NextPartTemplate;

                    var regions = g.MeasureCharacterRanges(measureStr, priceFont, rect, sf);
                    var bounds = regions[0].GetBounds(g);
                    locations.First = rect;
                    // Example: rect X 10 and a template starting at 58 and 60 wide give 48 + 2 =
                    // 50. In pips-only mode the first run takes no width.
                    locations.First.Width = pipsOnly ? 0 : bounds.X - locations.First.X + bounds.Width*TrailingSpaceFactor;
                }
                locations.First = AdjustToHeight(locations.First, (float)Math.Ceiling(priceFont.GetHeight(g)));

                // With nothing after the first run, pips and deci-pips get zero-size rectangles at
                // its right end.
                locations.Pips = new RectangleF(locations.First.X + locations.First.Width, locations.First.Y, 0, 0);
                locations.DeciPips = new RectangleF(locations.First.X + locations.First.Width, locations.First.Y, 0, 0);
            }
            else
            {
                string measureStr = priceParts.First + NextPartTemplate;
                var ranges = new CharacterRange[]
                                 {
                                     new CharacterRange(priceParts.First.Length, NextPartTemplate.Length)
                                 };
                sf.SetMeasurableCharacterRanges(ranges);
                var regions = g.MeasureCharacterRanges(measureStr, priceFont, rect, sf);
                var bounds = regions[0].GetBounds(g);
                locations.First = rect;
                locations.First.Width = pipsOnly ? 0 : bounds.X - locations.First.X + bounds.Width*TrailingSpaceFactor;
                locations.First = AdjustToHeight(locations.First, (float)Math.Ceiling(priceFont.GetHeight(g)));

                var pipsRect = rect;
                // In pips-only mode the pips start at the left of the bounds because the first run
                // takes no width.
                float x = pipsOnly ? rect.X : bounds.X;
                // Adding the offset back lines the pips baseline up with the price baseline, as in
                // the example above.
                pipsRect.Location = new PointF(x, rect.Y + offsetInPixels);
                // A hair space stands in when only deci-pips exist, giving the measurement a
                // non-empty, narrow range.
                string pipsStr = string.IsNullOrEmpty(priceParts.Pips) ? "\u200A" : priceParts.Pips;
                ranges[0] = new CharacterRange(0, pipsStr.Length);
                sf.SetMeasurableCharacterRanges(ranges);
                regions = g.MeasureCharacterRanges(pipsStr, pipsFont, pipsRect, sf);
                var pipsBasicBounds = regions[0].GetBounds(g);
                // Measuring the pips alone shows where GDI+ puts their first glyph; if it lies
                // right of where the first run ended, the rectangle is pulled left by that gap so
                // the runs meet.
                if (pipsBasicBounds.X > bounds.X)
                {
                    pipsRect.X -= (pipsBasicBounds.X - bounds.X);
                }
                measureStr = pipsStr + NextPartTemplate;
                ranges[0] = new CharacterRange(pipsStr.Length, NextPartTemplate.Length);
                sf.SetMeasurableCharacterRanges(ranges);

                regions = g.MeasureCharacterRanges(measureStr, pipsFont, pipsRect, sf);
                bounds = regions[0].GetBounds(g);
                locations.Pips = pipsRect;
                locations.Pips.Width = bounds.X - locations.Pips.X  + bounds.Width * TrailingSpaceFactor;
                locations.Pips = AdjustToHeight(locations.Pips, (float)Math.Ceiling(pipsFont.GetHeight(g)));
                // In PipsFirst mode deci-pips are measured even when empty, because that layout
                // places the first run at the deci-pips right edge.
                if (string.IsNullOrEmpty(priceParts.DeciPips) && (drawInfo.DisplayMode & PriceDisplayMode.PipsFirst) == 0)
                {
                    locations.DeciPips = new RectangleF(locations.Pips.X + locations.Pips.Width, locations.Pips.Y, 0, 0);
                }
                else
                {
                    var deciPipsRect = pipsRect;
                    string deciPipsStr = string.IsNullOrEmpty(priceParts.DeciPips) ? "\u200A" : priceParts.DeciPips;
                    // bounds now marks the end of the pips run, so deci-pips start there.
                    deciPipsRect.Location = new PointF(bounds.X, pipsRect.Y);
                    // When the pips font reaches further below its baseline, the deci-pips
                    // rectangle rises by the difference so both baselines match; otherwise it
                    // keeps the pips position.
                    offsetInPixels = BaseLineOffsetInPixels(pipsFont, g) - BaseLineOffsetInPixels(deciPipsFont, g);
                    if (offsetInPixels > 0) deciPipsRect.Y -= offsetInPixels;
                    ranges[0] = new CharacterRange(0, deciPipsStr.Length);
                    sf.SetMeasurableCharacterRanges(ranges);
                    regions = g.MeasureCharacterRanges(deciPipsStr, deciPipsFont, deciPipsRect, sf);
                    var deciPipsBasicBounds = regions[0].GetBounds(g);
                    if (deciPipsBasicBounds.X > bounds.X)
                        deciPipsRect.X -= (deciPipsBasicBounds.X - bounds.X);
                    measureStr = deciPipsStr + NextPartTemplate;
                    ranges[0] = new CharacterRange(deciPipsStr.Length, NextPartTemplate.Length);
                    sf.SetMeasurableCharacterRanges(ranges);

                    regions = g.MeasureCharacterRanges(measureStr, deciPipsFont, deciPipsRect, sf);
                    bounds = regions[0].GetBounds(g);
                    locations.DeciPips = deciPipsRect;
                    locations.DeciPips.Width = bounds.X - locations.DeciPips.X + bounds.Width*TrailingSpaceFactor;
                    locations.DeciPips = AdjustToHeight(locations.DeciPips, (float)Math.Ceiling(deciPipsFont.GetHeight(g)));

                    // DeciPipsHigh raises the deci-pips by how far the pips top (ascent minus
                    // baseline offset) exceeds the deci-pips top; it never lowers them.
                    if ((drawInfo.DisplayMode & PriceDisplayMode.DeciPipsHigh) != 0)
                    {
                        float pipTop = AscentInPixels(pipsFont, g) - BaseLineOffsetInPixels(pipsFont, g);
                        float deciTop = AscentInPixels(deciPipsFont, g) - BaseLineOffsetInPixels(deciPipsFont, g);
                        float oadjust = pipTop - deciTop;
                        if (oadjust > 0)
                        {
                            locations.DeciPips.Location = new PointF(locations.DeciPips.Left, locations.DeciPips.Top - oadjust);
                        }
                    }
                }
                if (!string.IsNullOrEmpty(priceParts.Pips))
                {
                    // Moves pips and deci-pips down by the same amount so the pips top lands on
                    // the first run's baseline: Pips.Top + baseOfs equals First.Bottom minus the
                    // price baseline offset. AdjustPips is then called with center alignment.
                    if ((drawInfo.DisplayMode & PriceDisplayMode.PipsOnNextLine) != 0)
                    {
                        float baseFirst = BaseLineOffsetInPixels(priceFont, g);
                        float baseOfs = (locations.First.Top - locations.Pips.Top) + locations.First.Height - baseFirst;
                        locations.Pips.Location = new PointF(locations.Pips.Left, locations.Pips.Top + baseOfs);
                        locations.DeciPips.Location = new PointF(locations.DeciPips.Left, locations.DeciPips.Top + baseOfs);
                        locations.AdjustPips(rectBounds, HorizontalAlignment.Center);
                    }

                    // Pips and deci-pips shift left so the pips start where the first run did, and
                    // the first run follows the deci-pips. With empty deci-pips only the hair
                    // space was measured, so half its width is taken back.
                    if ((drawInfo.DisplayMode & PriceDisplayMode.PipsFirst) != 0)
                    {
                        float xofs = locations.Pips.Left - locations.First.Left;
                        if (xofs > 0)
                        {
                            locations.Pips.Location = new PointF(locations.Pips.Left - xofs, locations.Pips.Top);
                            locations.DeciPips.Location = new PointF(locations.DeciPips.Left - xofs, locations.DeciPips.Top);
                            float fofs = string.IsNullOrEmpty(priceParts.DeciPips) ? locations.DeciPips.Width/2 : 0;
                            locations.First.Location = new PointF(locations.DeciPips.Right - fofs, locations.First.Top);
                        }
                    }
                }
            }

            // Shrinking is off when MaxFontFallbackCount is 0, the PriceDrawInfo default.
            if (drawInfo.MaxFontFallbackCount > 0)
            {
                var outRect = locations.Union;

                bool didFallback = false;
                // Fallback is tried only when the union of the part rectangles is taller or wider
                // than the bounds.
                if (outRect.Height > rectBounds.Height || outRect.Width > rectBounds.Width)
                {
                    float currentPriceSizePt = priceFont.SizeInPoints;
                    float currentPipsSizePt = pipsFont.SizeInPoints;
                    // True while the price font is above the smallest table size, 7 pt, so it
                    // could still shrink.
                    bool priceFontTooBig = currentPriceSizePt > s_fontSizes[0];
                    // Pips of the same point size as the price are treated as one font and shrink
                    // with it in the price branch.
                    bool onlyPriceIsFont = pipsFont == null || pipsFont.SizeInPoints == priceFont.SizeInPoints;
                    // Pips shrink first, then the fonts take turns. Example: price 12 pt, pips 18
                    // pt, counts 0: pass one gives pips 15.75, pass two price 11.25, pass three
                    // pips 14.25. If the chosen branch finds no smaller size, nothing shrinks and
                    // measuring stops with the overflow.
                    if (fallbackInfo.PipsFontFallbackCount < drawInfo.MaxFontFallbackCount && !onlyPriceIsFont && (!priceFontTooBig || fallbackInfo.PipsFontFallbackCount <= fallbackInfo.PriceFontFallbackCount))
                    {
                        float newSize = GetFallBackFontSize(currentPipsSizePt);
                        // GetFallBackFontSize returns -1 when nothing is smaller, which fails the
                        // 7 pt minimum here.
                        if (newSize >= s_fontSizes[0] && newSize < currentPipsSizePt)
                        {
                            didFallback = true;
                            fallbackInfo.PipsFontFallbackCount++;
                            fallbackInfo.PipsFont = new Font(pipsFont.FontFamily, newSize, pipsFont.Style, GraphicsUnit.Point);
                        }
                    }
                    else
                    {
                        if (fallbackInfo.PriceFontFallbackCount < drawInfo.MaxFontFallbackCount && (onlyPriceIsFont || fallbackInfo.PriceFontFallbackCount <= fallbackInfo.PipsFontFallbackCount))
                        {
                            float newSize = GetFallBackFontSize(currentPriceSizePt);
                            if (newSize >= s_fontSizes[0] && newSize < currentPriceSizePt)
                            {
                                didFallback = true;
                                fallbackInfo.PriceFontFallbackCount++;
                                fallbackInfo.PriceFont = new Font(priceFont.FontFamily, newSize, priceFont.Style, GraphicsUnit.Point);
                                // Same-size pips, and deci-pips whose font equalled the old price
                                // font, take the same new instance; the setters keep it alive
                                // until its last slot is cleared.
                                if (onlyPriceIsFont)
                                {
                                    fallbackInfo.PipsFont = fallbackInfo.PriceFont;
                                    if (object.Equals(deciPipsFont, priceFont))
                                    {
                                        fallbackInfo.DeciPipsFont = fallbackInfo.PriceFont;
                                    }
                                }
                            }
                        }
                    }
                }
                if (didFallback)
                {
                    // Measures again from the start with the smaller font; already merged parts
                    // stay merged.
                    MeasurePriceText(g, rectBounds, priceParts, locations, drawInfo, fallbackInfo);
                }
            }
            // Runs at every level of the recursion, the outermost call last.
            locations.Adjust(rectBounds, drawInfo.PriceAlignment);
        }

        /// <summary>
        /// Gap after a run measured by MeasureString: 1/30 of the template's width in the same
        /// font.
        /// </summary>
        private static float GetTrailingSpace(Graphics g, Font font)
        {
            var size = g.MeasureString(NextPartTemplate, font, new PointF(0, 0), StringFormat.GenericTypographic);
            var trailingSpace = size.Width * TrailingSpaceFactor;

            return trailingSpace;
        }

        /// <summary>
        /// Standard point sizes in ascending order; the first entry is the smallest size fallback
        /// will use.
        /// </summary>
        private static readonly float[] s_fontSizes =
            new float[] { 7f, 8.25f, 9f, 9.75f, 11.25f, 12f, 14.25f, 15.75f, 18f, 20.25f, 21.75f, 24f, 26.25f, 27.75f, 36f };
        /// <summary>
        /// Scans from the top for the largest size strictly below currentSize: 12 gives 11.25, 40
        /// gives 36, and 7 or less gives -1.
        /// </summary>
        private static float GetFallBackFontSize(float currentSize)
        {
            for (int i = s_fontSizes.Length - 1; i >= 0; i--)
            {
                float size = s_fontSizes[i];
                if (size < currentSize)
                {
                    return size;
                }
            }
            return -1;
        }

        /// <summary>
        /// Parts are formatted once and a copy is measured, because measuring may merge or pad it.
        /// The original parts are then merged the same way so each drawn string matches its
        /// measured rectangle.
        /// </summary>
        public static void DrawPrice(Graphics g, RectangleF rectBounds, double price, PriceDrawInfo drawInfo)
        {
            var priceParts = new PriceParts();
            // With negative Decimals and ShowPips, pips are laid out from a fixed placeholder and
            // drawn right-aligned inside it; ShowPips itself is stripped before FormatPrice.
            bool centerPips = drawInfo.Decimals < 0 && (drawInfo.PriceFormatFlags & PriceFormatFlags.ShowPips) != 0;
            var flags = drawInfo.PriceFormatFlags;
            flags &= ~PriceFormatFlags.ShowPips;
            Formatting.FormatPrice(price, drawInfo.Decimals, drawInfo.DisplayDecimals,
                                   flags,
                                   priceParts, null);
            var measureParts = priceParts.Clone();
            if (centerPips)
            {
                // The placeholder sizes the pips rectangle, so the layout does not depend on the
                // actual pips text.
                measureParts.Pips = GetMeasureFraction(drawInfo.Decimals);
            }
            var locations = new PricePartLocations();
            FontFallbackInfo fallbackInfo = new FontFallbackInfo();
            PriceDrawHelper.MeasurePriceText(g, rectBounds, measureParts, locations, drawInfo, fallbackInfo);

            // Fonts are read after measuring because fallback may have replaced them.
            var priceFont = fallbackInfo.PriceFont ?? drawInfo.PriceFont;
            var pipsFont = fallbackInfo.PipsFont ?? drawInfo.PipsFont;
            var deciPipsFont = fallbackInfo.DeciPipsFont ?? drawInfo.DeciPipsFont;

            if ((drawInfo.DisplayMode & PriceDisplayMode.PipsOnly) == 0)
            {
                // Same merge as in MeasurePriceText, applied to the unmeasured parts.
                if (object.Equals(priceFont, pipsFont))
                {
                    priceParts.First = priceParts.First + priceParts.Pips;
                    priceParts.Pips = null;
                    if (object.Equals(priceFont, deciPipsFont))
                    {
                        priceParts.First = priceParts.First + priceParts.DeciPips;
                        priceParts.DeciPips = null;
                    }
                }
                g.DrawString(priceParts.First, priceFont, drawInfo.TextBrush, locations.First, drawInfo.StringFormat);
            }
            if (!string.IsNullOrEmpty(priceParts.Pips))
            {
                if (centerPips)
                {
                    // Far alignment right-aligns the real pips in the placeholder-sized rectangle;
                    // Near is put back afterwards because the StringFormat is shared.
                    drawInfo.StringFormat.Alignment = StringAlignment.Far;
                }

                g.DrawString(priceParts.Pips, pipsFont, drawInfo.TextBrush, locations.Pips, drawInfo.StringFormat);
                if (centerPips)
                {
                    drawInfo.StringFormat.Alignment = StringAlignment.Near;
                }
            }
            if (!string.IsNullOrEmpty(priceParts.DeciPips))
            {
                g.DrawString(priceParts.DeciPips, deciPipsFont, drawInfo.TextBrush, locations.DeciPips, drawInfo.StringFormat);
            }

            // Fallback fonts are disposed only after every DrawString call has used them.
            fallbackInfo.Dispose();
        }

        /// <summary>
        /// Draws a translucent white circle with a red quarter from 270° sweeping 90° (top to
        /// right, as GDI+ angles run clockwise), outlined in foreColor at alpha 150. The height
        /// grows one pixel before the pie and outline, and the caller's smoothing mode is restored.
        /// </summary>
        public static void DrawPriceDelayMarker(Graphics g, Rectangle r, Color foreColor)
        {
            var oldSm = g.SmoothingMode;
            using (Pen p = new Pen(Color.FromArgb(150, foreColor)))
            {
                using (Brush whiteB = new SolidBrush(Color.FromArgb(160, Color.White)))
                {
                    using (Brush redB = new SolidBrush(Color.FromArgb(150, Color.Red)))
                    {
                        g.SmoothingMode = SmoothingMode.HighQuality;
                        g.FillEllipse(whiteB, r);
                        r.Height += 1;
                        g.FillPie(redB, r, 270, 90);
                        g.DrawEllipse(p, r);
                    }
                }
            }
            g.SmoothingMode = oldSm;
        }

        /// <summary>
        /// Red circle with a white horizontal bar across its middle and a translucent foreColor
        /// outline; the smoothing mode is restored.
        /// </summary>
        public static void DrawPriceNoAccessMarker(Graphics g, Rectangle r, Color foreColor)
        {
            var oldSm = g.SmoothingMode;
            Brush whiteB = Brushes.White;
            Brush redB = Brushes.Red;
            using (Pen p = new Pen(Color.FromArgb(150, foreColor)))
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.FillEllipse(redB, r);
                var r2 = r;
                // The bar is inset 12.5% of the width, rounded up, on each side and is a quarter
                // of the height, trimmed a pixel when its parity differs from the circle's so the
                // margins above and below are equal. Example: a 14-pixel circle gives inset 2,
                // width 10, height 3 trimmed to 2, placed 6 pixels down.
                int xo = (int)Math.Ceiling(0.125 * r2.Width);
                r2.X += xo;
                r2.Width -= xo * 2;
                r2.Height = r.Height / 4;
                if (r2.Height % 2 != r.Height % 2) r2.Height -= 1;
                r2.Y += (r.Height - r2.Height) / 2;
                g.FillRectangle(whiteB, r2);
                g.DrawEllipse(p, r);
            }
            g.SmoothingMode = oldSm;
        }

        /// <summary>
        /// Measuring placeholder for centered pips: a no-break space and a fraction with one, two
        /// or three digits a side for Decimals -1 to -3, -4 to -6, and any other value.
        /// </summary>
        private static string GetMeasureFraction(int decimals)
        {
            switch (decimals)
            {
                case -3:
                case -2:
                case -1:
                    return "\u00A00/0";
                case -6:
                case -5:
                case -4:
                    return "\u00A000/00";
                case -7:
                default:
                    return "\u00A0000/000";
            }
        }

        /// <summary>
        /// Sets the height while keeping the bottom edge, to suit bottom-aligned text: Y 10, height
        /// 20 and new height 16 give Y 14, bottom still 30.
        /// </summary>
        private static RectangleF AdjustToHeight(RectangleF source, float height)
        {
            return new RectangleF(source.X, source.Y - (height - source.Height), source.Width, height);
        }

        /// <summary>
        /// Cell ascent in design units, scaled by the font's line height over its em height.
        /// </summary>
        private static float AscentInPixels(Font font, Graphics g)
        {
            var fam = font.FontFamily;
            float emHeight = fam.GetCellAscent(font.Style);
            float multiplyBy = font.GetHeight(g) / fam.GetEmHeight(font.Style);
            float val = emHeight * multiplyBy;
            return val;
        }

        /// <summary>
        /// Line spacing minus cell ascent in design units, scaled by line height over em height;
        /// fonts above 8.25 pt add size / 8.25 − 1 pixels, so 16.5 pt adds 1.
        /// </summary>
        private static float BaseLineOffsetInPixels(Font font, Graphics g)
        {
            var fam = font.FontFamily;
            float emHeight = fam.GetLineSpacing(font.Style) - fam.GetCellAscent(font.Style);
            float multiplyBy = font.GetHeight(g);
            float val = emHeight * multiplyBy / fam.GetEmHeight(font.Style);
            float pointsAdjustAdd = (font.SizeInPoints / 8.25f) - 1;
            if (pointsAdjustAdd > 0) val = val + pointsAdjustAdd;
            return val;
        }

    }
}
