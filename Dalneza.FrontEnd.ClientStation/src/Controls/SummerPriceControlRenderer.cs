/*
 * Paints price buttons and the price control background in a gradient style derived from one base
 * color. Each base color is turned once into gradient and border colors through AdjustColor's HSV
 * shifts and cached. Both painters fill rounded paths with vertical gradients shaped by two static
 * blends; buttons pick the hot or pressed gradient from their state, and enabled buttons get a
 * light and dark bevel inside the outline. The button margin equals the corner radius, keeping the
 * text rectangle clear of the rounded corners.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class SummerPriceControlRenderer : DefaultPriceControlRenderer
    {
        private const float ButtonCornerRadius = 4f;
        private const int ButtonCornerRadiusInt = 4;
        /// <summary>
        /// Button blend: the color changes slowly, steps from 0.4 to 0.5 between positions 0.495
        /// and 0.505, then rises to the end, giving a sharp band at mid-height.
        /// </summary>
        private static readonly Blend s_blend;
        /// <summary>
        /// Background blend with the same mid-height step over fewer points.
        /// </summary>
        private static readonly Blend s_blend2;
        /// <summary>
        /// Passed to AdjustColor, where positive values darken and negative ones lighten, so
        /// gradients run from lighter at the top to darker at the bottom; hot lightens both ends by
        /// 15 and pressed darkens them by 20.
        /// </summary>
        private const int GradientStartAdjust = -50;
        private const int GradientStopAdjust = 45;
        private const int OuterBorderAdjust = 120;
        private const int LightBorderAdjust = -110;
        private const int DarkBorderAdjust = 80;
        private const int HotAdjust = -15;
        private const int PressedAdjust = 20;

        static SummerPriceControlRenderer()
        {
            s_blend = new Blend(6);
            s_blend.Positions = new float[] { 0f, 0.15f, 0.495f, 0.505f, 0.85f, 1f };
            s_blend.Factors = new float[] { 0f, 0.1f, 0.4f, 0.5f, 0.75f, 1f };
            s_blend2 = new Blend(4);
            s_blend2.Positions = new float[] { 0f, 0.49f, 0.505f, 1f };
            s_blend2.Factors = new float[] { 0f, 0.42f, 0.5f, 1f };
        }

        public override Padding ButtonMargin
        {
            get
            {
                // Margin equal to the corner radius on all four sides.
                return new Padding(ButtonCornerRadiusInt);
            }
        }

        public override Rectangle GetTextRectangle(Rectangle bounds)
        {
            var margin = this.ButtonMargin;
            // Deflates bounds by the margin: a 100×30 button gives a 92×22 text rectangle at
            // offset 4,4.
            return new Rectangle(bounds.X + margin.Left, bounds.Y + margin.Top, bounds.Width - margin.Horizontal,
                                 bounds.Height - margin.Vertical);
        }

        public override void PaintButtonBackground(Graphics g, Rectangle rectBounds, PriceButtonDrawInfo drawInfo)
        {
            var colors = GetSummerPaintColors(drawInfo.Color) as SummerColorInfo;
            var textBounds = this.GetTextRectangle(rectBounds);
            var clipBounds = g.ClipBounds;
            // When IsButtonInView is false for the text rectangle against the clip, only a plain
            // gradient rectangle is drawn, without rounding, bevel or outline.
            bool fillRect = IsButtonInView(textBounds, clipBounds);

            var gradStart = colors.GradientStart;
            // Pressed takes precedence over hot for both gradient ends.
            if (drawInfo.Pressed) gradStart = colors.GradientStartPressed;
            else if (drawInfo.Hot) gradStart = colors.GradientStartHot;

            var gradStop = colors.GradientStop;
            if (drawInfo.Pressed) gradStop = colors.GradientStopPressed;
            else if (drawInfo.Hot) gradStop = colors.GradientStopHot;
            if (!fillRect)
            {
                using (var brush = new LinearGradientBrush(rectBounds, gradStart, gradStop,
                                                           LinearGradientMode.Vertical))
                {
                    brush.Blend = s_blend;
                    g.FillRectangle(brush, rectBounds);
                }
            }
            else
            {
                float rad = ButtonCornerRadius;
                using (var path = GetRoundedRect(rectBounds, rad))
                {
                    using (var brush = new LinearGradientBrush(rectBounds, gradStart, gradStop,
                                                               LinearGradientMode.Vertical))
                    {
                        brush.Blend = s_blend;
                        g.FillPath(brush, path);
                    }
                    var oldSm = g.SmoothingMode;
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    if (drawInfo.Enabled)
                    {
                        // Bevel lines sit one pixel inside the outline: light on the top-left and
                        // dark on the bottom-right, then a fainter pair with a radius one smaller.
                        var r2 = rectBounds;
                        r2.Inflate(-1, -1);
                        using (var topPath = GetTopLeftPath(r2, rad - 1))
                        {
                            using (var bottomPath = GetBottomRightPath(r2, rad - 1))
                            {
                                using (var topPathFaint = GetTopLeftPath(r2, rad - 2))
                                {
                                    using (var bottomPathFaint = GetBottomRightPath(r2, rad - 2))
                                    {
                                        using (var topBrush = new Pen(colors.LightBorderAlpha))
                                        {
                                            using (var bottomBrush = new Pen(colors.DarkBorderAlpha))
                                            {
                                                using (var topBrushFaint = new Pen(colors.LightBorderAlphaFaint))
                                                {
                                                    using (var bottomBrushFaint = new Pen(colors.DarkBorderAlphaFaint))
                                                    {
                                                        g.DrawPath(topBrush, topPath);
                                                        g.DrawPath(bottomBrush, bottomPath);
                                                        r2.Inflate(-1, -1);
                                                        g.DrawPath(topBrushFaint, topPathFaint);
                                                        g.DrawPath(bottomBrushFaint, bottomPathFaint);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Outline drawn last so it covers the gradient edge.
                    using (var pen = new Pen(colors.OuterBorder))
                        g.DrawPath(pen, path);
                    
                    g.SmoothingMode = oldSm;
                }
            }
        }


        public override void PaintControlBackground(Graphics g, Rectangle bounds, PriceControlDrawInfo drawInfo)
        {
            // The background uses the cached gradient colors but takes its border color from
            // drawInfo.
            var colors = GetSummerPaintColors(drawInfo.BackColor);
            var gradStart = colors.GradientStart;
            var gradStop = colors.GradientStop;
            using (var path = GetRoundedRect(bounds, ButtonCornerRadius))
            {
                using (var brush = new LinearGradientBrush(bounds, gradStart, gradStop, LinearGradientMode.Vertical))
                {
                    brush.Blend = s_blend2;
                    g.FillPath(brush, path);
                }
                var oldSm = g.SmoothingMode;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                using (var pen = new Pen(drawInfo.BorderColor))
                    g.DrawPath(pen, path);
                
                g.SmoothingMode = oldSm;
            }
        }

        public override Color GetBorderColor(Color baseColor)
        {
            // Same shift as the buttons' outer border, so control borders match button outlines.
            return this.AdjustColor(baseColor, OuterBorderAdjust);
        }

        private DefaultPriceControlRenderer.ColorInfo GetSummerPaintColors(Color baseColor)
        {
            // Builds every derived color once per base color and stores it in the base renderer's
            // cache; later calls return that entry. PaintButtonBackground casts the entry to
            // SummerColorInfo.
            DefaultPriceControlRenderer.ColorInfo cachedColors;
            if (!TryGetFromCache(baseColor, out cachedColors))
            {
                var colors = new SummerColorInfo();
                colors.GradientStart = AdjustColor(baseColor, GradientStartAdjust);
                colors.GradientStop = AdjustColor(baseColor, GradientStopAdjust);
                colors.GradientStartHot = AdjustColor(baseColor, GradientStartAdjust + HotAdjust);
                colors.GradientStopHot = AdjustColor(baseColor, GradientStopAdjust + HotAdjust);
                colors.GradientStartPressed = AdjustColor(baseColor, GradientStartAdjust + PressedAdjust);
                colors.GradientStopPressed = AdjustColor(baseColor, GradientStopAdjust + PressedAdjust);
                colors.OuterBorder = AdjustColor(baseColor, OuterBorderAdjust);
                colors.DarkBorder = AdjustColor(baseColor, DarkBorderAdjust);
                colors.LightBorder = AdjustColor(baseColor, LightBorderAdjust);
                // Alpha variants for the bevel: light at 192 and 128, dark at 128 and 64.
                colors.LightBorderAlpha = Color.FromArgb(192, colors.LightBorder);
                colors.LightBorderAlphaFaint = Color.FromArgb(128, colors.LightBorder);
                colors.DarkBorderAlpha = Color.FromArgb(128, colors.DarkBorder);
                colors.DarkBorderAlphaFaint = Color.FromArgb(64, colors.DarkBorder);
                ColorHelper.AdjustHsvValue(baseColor, GradientStartAdjust);
                cachedColors = colors;
                AddToColorCache(baseColor, cachedColors);
            }
            return cachedColors;
        }

        //Anything that adjusts the value downwards will be added to saturation.
        protected override Color AdjustColor(Color color, int value)
        {
            // Value drops by value, clamped to 0–255. At saturation 2 or less the shift is scaled
            // by 1.5 and saturation left alone; otherwise saturation rises by value when positive
            // and falls by three times its size when negative. Example: -110 on a saturated color
            // raises value by 110 and lowers saturation by 330, clamped to 0.
            ColorHelper.HSV hsv = ColorHelper.ColorToHsv(color);
            bool smallSat = hsv.Saturation <= 2;
            if (smallSat)
            {
                unchecked
                {
                    value = (int)(value * 1.5);
                }
            }
            hsv.Value = MathHelper.Clamp(hsv.Value - value, 0, 255);
            if (!smallSat) hsv.Saturation = MathHelper.Clamp(hsv.Saturation + (int)(value * (value > 0 ? 1.0 : 3.0)), 0, 255);
            return ColorHelper.HsvToColor(hsv, color.A);
        }

        /// <summary>
        /// Adds the translucent border colors used for the button bevel.
        /// </summary>
        private class SummerColorInfo : ColorInfo
        {
            public Color LightBorderAlpha { get; set; }
            public Color DarkBorderAlpha { get; set; }
            public Color LightBorderAlphaFaint { get; set; }
            public Color DarkBorderAlphaFaint { get; set; }
        }
    }
}
