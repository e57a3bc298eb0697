/*
 * Paints a price control's background, frame and button with GDI+, using settings passed in for
 * each paint. PriceButtonDrawInfo carries a button's color and its state flags, and
 * PriceControlDrawInfo carries the control's colors and the button rectangle. PriceControlRenderer
 * fixes the painting contract, and DefaultPriceControlRenderer implements it with linear gradients
 * and bevelled one-pixel borders. Every shade is derived from a base color through AdjustColor.
 * The shades for one button color are computed once and kept in a small first-in, first-out cache
 * that subclasses reach through TryGetFromCache and AddToColorCache. Static helpers build the
 * rounded-rectangle paths that the themed renderer strokes and fills.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using Maths = System.Math;
using Control = System.Windows.Forms.Control;

namespace Dalneza.FrontEnd.ClientStation.Controls
{

    /// <summary>
    /// Holds a button's base color and its Hot, Pressed and Enabled state as flags in one
    /// ButtonStates value. A new instance has no flags set, so it reads as enabled, not hot and not
    /// pressed.
    /// </summary>
    public class PriceButtonDrawInfo
    {
        private ButtonStates _state;
        public Color Color { get; set; }
        public bool Hot
        {
            get { return 0 != (_state & ButtonStates.Hot); }
            // Sets or clears only the Hot bit, leaving the other flags as they are; Pressed below
            // works the same way.
            set { _state = value ? _state | ButtonStates.Hot : _state & ~ButtonStates.Hot; }
        }
        public bool Pressed
        {
            get { return 0 != (_state & ButtonStates.Pressed); }
            set { _state = value ? _state | ButtonStates.Pressed : _state & ~ButtonStates.Pressed; }
        }
        public bool Enabled
        {
            get { return 0 == (_state & ButtonStates.Disabled); }
            // Inverted: true clears the Disabled bit and false sets it, so the default zero state
            // means enabled.
            set { _state = value ? _state & ~ButtonStates.Disabled : _state | ButtonStates.Disabled; }
        }
    }

    /// <summary>
    /// Settings for one paint of the control background: fill and border colors, an ambient color
    /// the themed renderer checks, and where the button sits and whether it is shown.
    /// </summary>
    public class PriceControlDrawInfo
    {
        public Color BackColor { get; set; }
        public Color BorderColor { get; set; }
        public Color AmbientColor { get; set; }
        public bool ButtonVisible { get; set; }
        public Rectangle ButtonBounds { get; set; }

    }

    /// <summary>
    /// Contract for painting: callers get the border color and the inner text rectangle, then paint
    /// the control background and the button background. Subclasses supply AdjustColor, and every
    /// derived shade is built from it.
    /// </summary>
    public abstract class PriceControlRenderer
    {

        public abstract Color GetBorderColor(Color baseColor);
        public abstract Rectangle GetTextRectangle(Rectangle bounds);

        public abstract Padding ButtonMargin { get; }

        public abstract void PaintControlBackground(Graphics g, Rectangle bounds, PriceControlDrawInfo drawInfo);
        public abstract void PaintButtonBackground(Graphics g, Rectangle rectBounds, PriceButtonDrawInfo drawInfo);

        /// <summary>
        /// Shifts a color's shade by value; in the default renderer a positive value darkens and a
        /// negative one lightens.
        /// </summary>
        protected abstract Color AdjustColor(Color color, int value);

        /// <summary>
        /// Draws the system focus rectangle inset by margin pixels on every side; e.g. a 40x20
        /// rectangle with margin 2 becomes 36x16, offset by 2,2.
        /// </summary>
        protected void DrawFocusRectangle(Graphics g, Rectangle rectBounds, int margin, Color foreColor, Color backColor)
        {
            var r = rectBounds;
            r.Inflate(-margin, -margin);
            ControlPaint.DrawFocusRectangle(g, r, foreColor, backColor);
        }

        /// <summary>
        /// True when the clip area reaches past the text rectangle on any side, meaning the repaint
        /// touches the margin where the button border lies. A clip wholly inside the text rectangle
        /// returns false, and the painters then skip the border work.
        /// </summary>
        protected bool IsButtonInView(Rectangle textRect, RectangleF clipRectangle)
        {
            return clipRectangle.Top < textRect.Top
                   || clipRectangle.Bottom > textRect.Bottom
                   || clipRectangle.Left < textRect.Left
                   || clipRectangle.Right > textRect.Right;
        }

    }

    /// <summary>
    /// Non-themed renderer: a diagonal gradient for the control, and for the button a vertical
    /// gradient with a two-ring bevel.
    /// </summary>
    public class DefaultPriceControlRenderer : PriceControlRenderer
    {
        /// <summary>
        /// The cache holds at most this many base colors; adding an eleventh evicts the oldest.
        /// </summary>
        protected const int MaxColorCacheSize = 10;
        /// <summary>
        /// Shade offsets passed to AdjustColor; positive values darken and negative ones lighten.
        /// HotAdjust is added to both gradient ends, so a hot button is one step darker than a
        /// normal one.
        /// </summary>
        private const int GradientStartAdjust = -5;
        private const int GradientStopAdjust = 35;
        private const int OuterBorderAdjust = 120;
        private const int LightBorderAdjust = -70;
        private const int DarkBorderAdjust = 80;
        private const int HotAdjust = 10;


        #region ColorInfo class

        /// <summary>
        /// All shades derived from one button base color, computed together in GetPaintColors. This
        /// renderer leaves the Pressed gradient entries unset and flips the normal gradient
        /// instead.
        /// </summary>
        protected class ColorInfo
        {
            public Color GradientStart { get; set; }
            public Color GradientStartHot { get; set; }
            public Color GradientStartPressed { get; set; }
            public Color GradientStop { get; set; }
            public Color GradientStopHot { get; set; }
            public Color GradientStopPressed { get; set; }
            public Color OuterBorder { get; set; }
            public Color LightBorder { get; set; }
            public Color DarkBorder { get; set; }
        }

        #endregion

        /// <summary>
        /// Maps a base color to its shades; together with _colorList it forms a first-in, first-out
        /// cache, and both always hold the same set of colors.
        /// </summary>
        private readonly Dictionary<Color, ColorInfo> _colorCache = new Dictionary<Color, ColorInfo>();

        /// <summary>
        /// Base colors in insertion order; index 0 is the next one to be evicted.
        /// </summary>
        private readonly List<Color> _colorList = new List<Color>();

        #region Implementation of PriceControlRenderer

        public override Padding ButtonMargin
        {
            // Four pixels on every side separate the text area from the control edge.
            get { return new Padding(4); }
        }

        /// <summary>
        /// Example: bounds (10,10,100,30) with the 4-pixel margin give (14,14,92,22).
        /// </summary>
        public override Rectangle GetTextRectangle(Rectangle bounds)
        {
            var margin = ButtonMargin;
            return new Rectangle(bounds.X + margin.Left, bounds.Y + margin.Top, bounds.Width - margin.Horizontal,
                bounds.Height - margin.Vertical);
        }

        public override void PaintControlBackground(Graphics g, Rectangle bounds, PriceControlDrawInfo drawInfo)
        {
            // The fill runs from slightly lighter (-5) at the top-left to darker (15) at the
            // bottom-right.
            var startColor = AdjustColor(drawInfo.BackColor, GradientStartAdjust);
            var stopColor = AdjustColor(drawInfo.BackColor, 15);
            using (Brush brush = new LinearGradientBrush(bounds, startColor, stopColor, LinearGradientMode.ForwardDiagonal))
            {
                g.FillRectangle(brush, bounds);
            }

            // A hidden button that still has non-empty bounds is drawn as a plain outline 40
            // shades darker than the background.
            if (!drawInfo.ButtonVisible && drawInfo.ButtonBounds != Rectangle.Empty)
            {
                // Width and Height drop by one because DrawRectangle strokes one pixel past the
                // right and bottom edges; this keeps the outline inside the button bounds.
                var buttonBounds = new Rectangle(drawInfo.ButtonBounds.Location, new Size(drawInfo.ButtonBounds.Width - 1, drawInfo.ButtonBounds.Height - 1));
                var frameColor = AdjustColor(drawInfo.BackColor, 40);
                using (var pen = new Pen(frameColor))
                {
                    g.DrawRectangle(pen, buttonBounds);
                }
            }

            // Paint border of the whole control
            if (drawInfo.BorderColor != Color.Empty)
            {
                using (var pen = new Pen(drawInfo.BorderColor))
                {
                    var r = bounds;
                    r.Width -= 1;
                    r.Height -= 1;
                    g.DrawRectangle(pen, r);
                }
            }
        }

        /// <summary>
        /// Uses the same 120 offset as a button's OuterBorder, so control and button borders match
        /// for the same base color.
        /// </summary>
        public override Color GetBorderColor(Color baseColor)
        {
            return AdjustColor(baseColor, OuterBorderAdjust);
        }

        /// <summary>
        /// Fills the button with a gradient. When the repaint reaches past the text rectangle, it
        /// also draws an outer border and a bevel inside it.
        /// </summary>
        public override void PaintButtonBackground(Graphics g, Rectangle rectBounds, PriceButtonDrawInfo drawInfo)
        {
            // Set to true, so the second ring one pixel further in is drawn in both bevel branches
            // below.
            var alertHot = true;
            var textRectangle = GetTextRectangle(rectBounds);
            var clipRectangle = g.ClipBounds;
            var buttonInView = IsButtonInView(textRectangle, clipRectangle);

            // Paint center of the control
            var cs = GetPaintColors(drawInfo.Color);
            if (drawInfo.Enabled)
            {
                // Hot picks the pair that was pre-darkened with HotAdjust.
                var start = drawInfo.Hot ? cs.GradientStartHot : cs.GradientStart;
                var stop = drawInfo.Hot ? cs.GradientStopHot : cs.GradientStop;
                // Pressed swaps the ends, which puts the darker GradientStop on top and turns the
                // gradient upside down.
                if (drawInfo.Pressed)
                {
                    var swap = start;
                    start = stop;
                    stop = swap;
                }

                var r = rectBounds;
                using (Brush brush = new LinearGradientBrush(r, start, stop, LinearGradientMode.Vertical))
                {
                    g.FillRectangle(brush, r);
                }
            }
            else
            {
                // A disabled button fades diagonally from the lighter start shade to its
                // unadjusted base color, with no hot or pressed variants.
                var start = cs.GradientStart;
                var stop = drawInfo.Color;
                using (Brush brush = new LinearGradientBrush(rectBounds, start, stop, LinearGradientMode.ForwardDiagonal))
                {
                    g.FillRectangle(brush, rectBounds);
                }
            }

            if (buttonInView)
            {
                var borderRect = rectBounds;
                // The outer ring uses OuterBorder when enabled and DarkBorder when disabled;
                // disabled buttons get no bevel.
                using (var pen = new Pen(drawInfo.Enabled ? cs.OuterBorder : cs.DarkBorder))
                {
                    g.DrawRectangle(pen, borderRect.Left, borderRect.Top, borderRect.Width - 1, borderRect.Height - 1);
                }

                // Moving one pixel in puts the bevel just inside the outer ring. Right and Bottom
                // are exclusive, which is why the lines use -1 on those coordinates.
                borderRect.Inflate(-1, -1);
                if (drawInfo.Enabled)
                {
                    using (var darkPen = new Pen(cs.DarkBorder))
                    using (var lightPen = new Pen(cs.LightBorder))
                    {
                        // Raised look: dark on the bottom and right, light on the top and left.
                        if(!drawInfo.Pressed)
                        {
                            // Bottom right
                            g.DrawLine(darkPen, borderRect.Left, borderRect.Bottom - 1, borderRect.Right - 1, borderRect.Bottom - 1);
                            g.DrawLine(darkPen, borderRect.Right - 1, borderRect.Bottom - 1, borderRect.Right - 1, borderRect.Top);

                            // Top left
                            g.DrawLine(lightPen, borderRect.Left, borderRect.Bottom - 1, borderRect.Left, borderRect.Top);
                            g.DrawLine(lightPen, borderRect.Left, borderRect.Top, borderRect.Right - 1, borderRect.Top);

                            // Second ring, one pixel further in: a darker shade (40) on the bottom
                            // and right, and a lighter one (-35) on the top and left.
                            if(alertHot)
                            {
                                var alertHotPenColor = AdjustColor(drawInfo.Color, 40);
                                var alertHotPenDarkColor = AdjustColor(drawInfo.Color, -35);
                                using (var alertHotPen = new Pen(alertHotPenColor))
                                using (var alertHotPenDark = new Pen(alertHotPenDarkColor))
                                {
                                    // Bottom right
                                    g.DrawLine(alertHotPen, borderRect.Left + 1, borderRect.Bottom - 2, borderRect.Right - 2, borderRect.Bottom - 2);
                                    g.DrawLine(alertHotPen, borderRect.Right - 2, borderRect.Bottom - 2, borderRect.Right - 2, borderRect.Top + 1);

                                    // Top left
                                    g.DrawLine(alertHotPenDark, borderRect.Left + 1, borderRect.Bottom - 2, borderRect.Left + 1, borderRect.Top + 1);
                                    g.DrawLine(alertHotPenDark, borderRect.Left + 1, borderRect.Top + 1, borderRect.Right - 2, borderRect.Top + 1);
                                }
                            }
                        }
                        else
                        {
                            // Top left
                            g.DrawLine(darkPen, borderRect.Left, borderRect.Bottom - 1, borderRect.Left, borderRect.Top);
                            g.DrawLine(darkPen, borderRect.Left, borderRect.Top, borderRect.Right - 1, borderRect.Top);

                            // Bottom right
                            g.DrawLine(lightPen, borderRect.Left, borderRect.Bottom - 1, borderRect.Right - 1, borderRect.Bottom - 1);
                            g.DrawLine(lightPen, borderRect.Right - 1, borderRect.Bottom - 1, borderRect.Right - 1, borderRect.Top);

                            // In the pressed state the second ring repeats the same dark and light
                            // pens one pixel further in, keeping the sunken look.
                            if (alertHot)
                            {
                                var outerColor = AdjustColor(drawInfo.Color, 40);
                                var innerColor = AdjustColor(drawInfo.Color, -35);
                                using (Pen outerPen = new Pen(outerColor))
                                using (Pen innerPen = new Pen(innerColor))
                                {
                                    // Top left
                                    g.DrawLine(darkPen, borderRect.Left + 1, borderRect.Bottom - 2, borderRect.Left + 1, borderRect.Top + 1);
                                    g.DrawLine(darkPen, borderRect.Left + 1, borderRect.Top + 1, borderRect.Right - 2, borderRect.Top + 1);

                                    // Bottom right
                                    g.DrawLine(lightPen, borderRect.Left + 1, borderRect.Bottom - 2, borderRect.Right - 2, borderRect.Bottom - 2);
                                    g.DrawLine(lightPen, borderRect.Right - 2, borderRect.Bottom - 2, borderRect.Right - 2, borderRect.Top + 1);
                                }
                            }
                        }
                    }

                }
            }
        }

        #endregion

        /// <summary>
        /// Protected so subclasses keep their own shade sets in this same cache.
        /// </summary>
        protected bool TryGetFromCache(Color baseColor, out ColorInfo ci)
        {
            return _colorCache.TryGetValue(baseColor, out ci);
        }
        /// <summary>
        /// Dictionary.Add throws on a key that is already present, so callers check TryGetFromCache
        /// first. Once the list holds more than MaxColorCacheSize colors, the oldest is removed
        /// from both collections.
        /// </summary>
        protected void AddToColorCache(Color baseColor, ColorInfo ci)
        {
            _colorCache.Add(baseColor, ci);
            _colorList.Add(baseColor);
            if(_colorList.Count > MaxColorCacheSize)
            {
                _colorCache.Remove(_colorList[0]);
                _colorList.RemoveAt(0);
            }
        }
        /// <summary>
        /// Returns the cached shades for baseColor, or builds all seven and caches them. Example: a
        /// grey 128 base gives GradientStart 133, GradientStop 93, GradientStartHot 123,
        /// GradientStopHot 83, OuterBorder 8, DarkBorder 48 and LightBorder 198 per channel.
        /// </summary>
        private ColorInfo GetPaintColors(Color baseColor)
        {
            var result = TryGetFromCache(baseColor, out var ci);
            if(!result)
            {
                ci = new ColorInfo();
                ci.GradientStart = AdjustColor(baseColor, GradientStartAdjust);
                ci.GradientStartHot = AdjustColor(baseColor, GradientStartAdjust + HotAdjust);
                ci.GradientStop = AdjustColor(baseColor, GradientStopAdjust);
                ci.GradientStopHot = AdjustColor(baseColor, GradientStopAdjust + HotAdjust);
                ci.OuterBorder = AdjustColor(baseColor, OuterBorderAdjust);
                ci.DarkBorder = AdjustColor(baseColor, DarkBorderAdjust);
                ci.LightBorder = AdjustColor(baseColor, LightBorderAdjust);
                AddToColorCache(baseColor, ci);
            }
            return ci;
        }

        #region Path drawing methods

        /// <summary>
        /// Caps the radius at half the shorter side so opposite corners cannot overlap, and treats
        /// anything under one pixel as square. Example: 20x6 bounds with radius 5 give 3, and
        /// radius 0.6 gives 0.
        /// </summary>
        internal static float AdjustCornerRadius(RectangleF bounds, float cornerRadius)
        {
            var adjustedCornerRadius = Maths.Min(cornerRadius, Maths.Min(bounds.Width, bounds.Height) / 2.0f);
            if (adjustedCornerRadius < 1.0f)
            {
                adjustedCornerRadius = 0f;
            }
            return adjustedCornerRadius;
        }

        /// <summary>
        /// Builds a closed outline with quarter-circle corners. When the adjusted radius is 0 the
        /// arcs are skipped, so the result is a plain rectangle.
        /// </summary>
        internal static GraphicsPath GetRoundedRect(RectangleF bounds, float cornerRadius)
        {
            var adjustedCornerRadius = AdjustCornerRadius(bounds, cornerRadius);

            var r = bounds;
            // Shrinking by one pixel keeps a stroked path inside bounds, for the same reason as
            // with DrawRectangle.
            r.Size = new SizeF(r.Width - 1, r.Height - 1);
            var gp = new GraphicsPath();
            gp.StartFigure();
            gp.AddLine(r.Left, r.Bottom - adjustedCornerRadius, r.Left, r.Top + adjustedCornerRadius);
            if (adjustedCornerRadius > 0.0f)
            {
                gp.AddArc(r.Left, r.Top, adjustedCornerRadius * 2, adjustedCornerRadius * 2, 180, 90);
            }
            gp.AddLine(r.Left + adjustedCornerRadius, r.Top, r.Right - adjustedCornerRadius, r.Top);
            if (adjustedCornerRadius > 0.0f)
            {
                gp.AddArc(r.Right - adjustedCornerRadius * 2, r.Top, adjustedCornerRadius * 2, adjustedCornerRadius * 2, -90, 90);
            }
            gp.AddLine(r.Right, r.Top + adjustedCornerRadius, r.Right, r.Bottom - adjustedCornerRadius);
            if (adjustedCornerRadius > 0.0f)
            {
                gp.AddArc(r.Right - adjustedCornerRadius * 2, r.Bottom - adjustedCornerRadius * 2, adjustedCornerRadius * 2, adjustedCornerRadius * 2, 0, 90);
            }
            gp.AddLine(r.Left + adjustedCornerRadius, r.Bottom, r.Right - adjustedCornerRadius, r.Bottom);
            if (adjustedCornerRadius > 0.0f)
            {
                gp.AddArc(r.Left, r.Bottom - adjustedCornerRadius * 2, adjustedCornerRadius * 2, adjustedCornerRadius * 2, 90, 90);
            }
            gp.CloseFigure();

            return gp;
        }

        /// <summary>
        /// Builds an open stroke along the upper-left half. It starts at the midpoint of the
        /// bottom-left corner arc (135°), runs up the left side and across the top, and ends at the
        /// midpoint of the top-right arc (-45°). The figure is not closed.
        /// </summary>
        internal static GraphicsPath GetTopLeftPath(RectangleF bounds, float cornerRadius)
        {
            var adjustedCornerRadius = AdjustCornerRadius(bounds, cornerRadius);

            var r = bounds;
            r.Size = new SizeF(r.Width - 1, r.Height - 1);
            var gp = new GraphicsPath();
            gp.StartFigure();
            if (adjustedCornerRadius > 0.0f)
            {
                gp.AddArc(r.Left, r.Bottom - adjustedCornerRadius * 2, adjustedCornerRadius * 2, adjustedCornerRadius * 2, 135, 45);
            }
            gp.AddLine(r.Left, r.Bottom - adjustedCornerRadius, r.Left, r.Top + adjustedCornerRadius);
            if (adjustedCornerRadius > 0.0f)
            {
                gp.AddArc(r.Left, r.Top, adjustedCornerRadius * 2, adjustedCornerRadius * 2, 180, 90);
            }
            gp.AddLine(r.Left + adjustedCornerRadius, r.Top, r.Right - adjustedCornerRadius, r.Top);
            if (adjustedCornerRadius > 0.0f)
            {
                gp.AddArc(r.Right - adjustedCornerRadius * 2, r.Top, adjustedCornerRadius * 2, adjustedCornerRadius * 2, -90, 45);
            }
            return gp;
        }

        /// <summary>
        /// Counterpart of GetTopLeftPath for the lower-right half, running from the top-right arc
        /// midpoint (-45°) to the bottom-left arc midpoint (135°), also left open.
        /// </summary>
        internal static GraphicsPath GetBottomRightPath(RectangleF bounds, float cornerRadius)
        {
            var adjustedCornerRadius = AdjustCornerRadius(bounds, cornerRadius);

            var r = bounds;
            r.Size = new SizeF(r.Width - 1, r.Height - 1);
            var gp = new GraphicsPath();
            gp.StartFigure();
            if (adjustedCornerRadius > 0.0f)
            {
                gp.AddArc(r.Right - adjustedCornerRadius * 2, r.Top, adjustedCornerRadius * 2, adjustedCornerRadius * 2, -45, 45);
            }
            gp.AddLine(r.Right, r.Top + adjustedCornerRadius, r.Right, r.Bottom - adjustedCornerRadius);
            if (adjustedCornerRadius > 0.0f)
            {
                gp.AddArc(r.Right - adjustedCornerRadius * 2, r.Bottom - adjustedCornerRadius * 2, adjustedCornerRadius * 2, adjustedCornerRadius * 2, 0, 90);
            }
            gp.AddLine(r.Left + adjustedCornerRadius, r.Bottom, r.Right - adjustedCornerRadius, r.Bottom);
            if (adjustedCornerRadius > 0.0f)
            {
                gp.AddArc(r.Left, r.Bottom - adjustedCornerRadius * 2, adjustedCornerRadius * 2, adjustedCornerRadius * 2, 90, 45);
            }
            return gp;
        }

        #endregion

        /// <summary>
        /// Greys (R = G = B) shift all three channels by the same amount and so stay grey; e.g. 128
        /// with value 40 gives 88, and with -70 gives 198. Other colors go through HSV: Value drops
        /// by value and Saturation rises by it, both clamped to 0..255, so a positive value gives a
        /// darker, more saturated color. Alpha is kept.
        /// </summary>
        protected override Color AdjustColor(Color color, int value)
        {
            if (color.R == color.G && color.R == color.B)
            {
                return Color.FromArgb(color.A, MathHelper.Clamp(color.R - value, 0, 255), MathHelper.Clamp(color.G - value, 0, 255), MathHelper.Clamp(color.B - value, 0, 255));
            }
            else
            {
                var hsv = ColorHelper.ColorToHsv(color);
                hsv.Value = MathHelper.Clamp(hsv.Value - value, 0, 255);
                hsv.Saturation = MathHelper.Clamp(hsv.Saturation + value, 0, 255);
                return ColorHelper.HsvToColor(hsv, color.A);
            }
        }

    }

}
