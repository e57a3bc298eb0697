/*
 * Paints the price control and its button in a rounded, two-band style when the user has visual
 * styles enabled, and defers to the default renderer otherwise. The choice is read on first use
 * and kept for the life of the instance. Button shades come from GetThemePaintColors, which stores
 * a ThemeColorInfo in the base renderer's shared color cache. PaintButtonBackground casts that
 * entry back to read the extra shades. Shapes use the base class's rounded-rectangle helpers with
 * a radius from GetCornerRadius, and the button face is split into an upper and a lower band at
 * its middle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using Maths = System.Math;

namespace Dalneza.FrontEnd.ClientStation.Controls
{

    public class ThemePriceControlRenderer : DefaultPriceControlRenderer
    {
        /// <summary>
        /// Shade offsets for AdjustColor; positive values darken.
        /// </summary>
        private const int FrameAdjust = 25;
        private const int BorderAdjust = 70;
        private const int BaseAdjust = 20;
        private const int MidAdjust = 15;

        /// <summary>
        /// Blends shared by all instances. s_blend2 keeps the intensity change gentle except for a
        /// steeper step between 0.49 and 0.51, which marks the middle of the control background.
        /// </summary>
        private static readonly Blend s_blend;
        private static readonly Blend s_blend2;

        /// <summary>
        /// These two fields cache IsThemed so that VisualStyleInformation is queried only once;
        /// later changes to the setting are not seen by this instance.
        /// </summary>
        private bool _initialized;
        private bool _themed;

        /// <summary>
        /// The value cannot change after the first read, so in one instance only the themed path or
        /// only the default path fills the shared cache. As a result, every entry the themed path
        /// reads is a ThemeColorInfo.
        /// </summary>
        private bool IsThemed
        {
            get
            {
                if(!_initialized)
                {
                    _themed = VisualStyleInformation.IsEnabledByUser;
                    _initialized = true;
                }
                return _themed;
            }
        }

        /// <summary>
        /// Extends ColorInfo with the shades of the two-band button face: the top and middle of the
        /// upper band for the normal, hot and pressed states, and the dimmed color those are mixed
        /// from. It also adds the disabled gradient and the pressed inner-border shade.
        /// </summary>
        private class ThemeColorInfo : ColorInfo
        {
            public Color ButtonAlphaTop { get; set; }
            public Color ButtonAlphaMiddle { get; set; }
            public Color ButtonAlphaTopPressed { get; set; }
            public Color ButtonAlphaMiddlePressed { get; set; }
            public Color ButtonAlphaTopHot { get; set; }
            public Color ButtonAlphaMiddleHot { get; set; }
            public Color ButtonAlphaBrush { get; set; }
            public Color LightBorderPressed { get; set; }
            public Color GradientStartDisabled { get; set; }
            public Color GradientStopDisabled { get; set; }
        }

        /// <summary>
        /// The blends are built once for the type.
        /// </summary>
        static ThemePriceControlRenderer()
        {
            s_blend = new Blend(6);
            s_blend.Factors = new[] { 0.0f, 0.45f, 0.5f, 0.55f, 1.0f };
            s_blend.Positions = new[] { 0.0f, 0.2f, 0.5f, 0.8f, 1.0f };
            s_blend2 = new Blend(4);
            s_blend2.Factors = new[] { 0.0f, 0.45f, 0.55f, 1.0f };
            s_blend2.Positions = new[] { 0.0f, 0.49f, 0.51f, 1.0f };
        }

        /// <summary>
        /// Builds every themed shade for baseColor and caches it. Each state's gradient stop is the
        /// base darkened by its own offset (20 normal, 10 disabled, 35 pressed, 30 hot), and its
        /// start is that stop darkened by a further 15. The upper-band colors mix the stop with the
        /// dimmed color through ColorHelper.InterpolateColor, using 96 and 224 for the normal state
        /// and 146 and 234 for pressed and hot.
        /// </summary>
        private ColorInfo GetThemePaintColors(Color baseColor)
        {
            var result = TryGetFromCache(baseColor, out var ci);
            if (!result)
            {
                var tci = new ThemeColorInfo();
                var adjust = BaseAdjust;
                tci.ButtonAlphaBrush = ColorHelper.GetDimmedColor(baseColor);
                tci.GradientStop = AdjustColor(baseColor, adjust);
                tci.GradientStart = AdjustColor(tci.GradientStop, MidAdjust);
                tci.ButtonAlphaTop = ColorHelper.InterpolateColor(tci.GradientStop, tci.ButtonAlphaBrush, 256, 96);
                tci.ButtonAlphaMiddle = ColorHelper.InterpolateColor(tci.GradientStop, tci.ButtonAlphaBrush, 256, 224);

                adjust = 10;
                tci.GradientStopDisabled = AdjustColor(baseColor, adjust);
                tci.GradientStartDisabled = AdjustColor(tci.GradientStopDisabled, MidAdjust);

                adjust = 35;
                tci.GradientStopPressed = AdjustColor(baseColor, adjust);
                tci.GradientStartPressed = AdjustColor(tci.GradientStopPressed, MidAdjust);
                tci.ButtonAlphaTopPressed = ColorHelper.InterpolateColor(tci.GradientStopPressed, tci.ButtonAlphaBrush, 256, 146);
                tci.ButtonAlphaMiddlePressed = ColorHelper.InterpolateColor(tci.GradientStopPressed, tci.ButtonAlphaBrush, 256, 234);

                adjust = 30;
                tci.GradientStopHot = AdjustColor(baseColor, adjust);
                tci.GradientStartHot = AdjustColor(tci.GradientStopHot, MidAdjust);
                tci.ButtonAlphaTopHot = ColorHelper.InterpolateColor(tci.GradientStopHot, tci.ButtonAlphaBrush, 256, 146);
                tci.ButtonAlphaMiddleHot = ColorHelper.InterpolateColor(tci.GradientStopHot, tci.ButtonAlphaBrush, 256, 234);

                // LightBorderPressed is darker than the base while LightBorder is lighter, so the
                // inner ring dims while the button is pressed.
                tci.LightBorderPressed = AdjustColor(baseColor, 30);
                tci.LightBorder = AdjustColor(baseColor, -40);
                tci.OuterBorder = AdjustColor(baseColor, BorderAdjust);

                ci = tci;

                AddToColorCache(baseColor, ci);
            }
            return ci;
        }
        
        /// <summary>
        /// Fills a vertical gradient from lighter (-10) to darker (20). When the button is shown
        /// and an ambient color is set, the range narrows to -5 to 5.
        /// </summary>
        public override void PaintControlBackground(Graphics g, Rectangle rectBounds, PriceControlDrawInfo drawInfo)
        {
            if(!IsThemed)
            {
                base.PaintControlBackground(g, rectBounds, drawInfo);
                return;
            }

            var backColor = drawInfo.BackColor;
            var startColor = AdjustColor(backColor, -10);
            var stopColor = AdjustColor(backColor, BaseAdjust);
            if (drawInfo.ButtonVisible && drawInfo.AmbientColor != Color.Empty)
            {
                startColor = AdjustColor(backColor, -5);
                stopColor = AdjustColor(backColor, 5);
            }
            using (var brush = new LinearGradientBrush(rectBounds, startColor, stopColor, LinearGradientMode.Vertical))
            {
                brush.Blend = s_blend2;
                g.FillRectangle(brush, rectBounds);
            }

            // A hidden button that still has bounds is outlined as a rounded rectangle using
            // offset 25 from the background.
            if (!drawInfo.ButtonVisible && drawInfo.ButtonBounds != Rectangle.Empty)
            {
                var frameColor = AdjustColor(drawInfo.BackColor, FrameAdjust);
                var cornerRadius = GetCornerRadius(drawInfo.ButtonBounds);
                using (var path = GetRoundedRect(drawInfo.ButtonBounds, cornerRadius))
                using (var pen = new Pen(frameColor))
                {
                    g.DrawPath(pen, path);
                }
            }

            // Paint border of the whole control
            if (drawInfo.BorderColor != Color.Empty)
            {
                using (var pen = new Pen(drawInfo.BorderColor))
                {
                    var r = rectBounds;
                    r.Width -= 1;
                    r.Height -= 1;
                    g.DrawRectangle(pen, r);
                }
            }
        }

        /// <summary>
        /// Uses the same offset as OuterBorder in GetThemePaintColors, so the control border
        /// matches the button's outer border.
        /// </summary>
        public override Color GetBorderColor(Color baseColor)
        {
            return AdjustColor(baseColor, BorderAdjust);
        }

        /// <summary>
        /// Fills a rounded two-band face. When the repaint reaches past the text rectangle, it also
        /// draws an anti-aliased outer border and an inner ring.
        /// </summary>
        public override void PaintButtonBackground(Graphics g, Rectangle rectBounds, PriceButtonDrawInfo drawInfo)
        {

            if (!IsThemed)
            {
                base.PaintButtonBackground(g, rectBounds, drawInfo);
                return;
            }

            var tci = GetThemePaintColors(drawInfo.Color) as ThemeColorInfo;
            var cornerRadius = GetCornerRadius(rectBounds);

            var startG = tci.GradientStart;
            var stopG = tci.GradientStop;
            var brTop = tci.ButtonAlphaTop;
            var brMiddle = tci.ButtonAlphaMiddle;

            // Disabled takes precedence over Pressed, and Pressed over Hot. A disabled button is
            // filled with one solid color, so only its stop shade is used.
            if (!drawInfo.Enabled)
            {
                startG = tci.GradientStartDisabled;
                stopG = tci.GradientStopDisabled;
            }
            else if (drawInfo.Pressed)
            {
                startG = tci.GradientStartPressed;
                stopG = tci.GradientStopPressed;
                brTop = tci.ButtonAlphaTopPressed;
                brMiddle = tci.ButtonAlphaMiddlePressed;
            }
            else if (drawInfo.Hot)
            {
                startG = tci.GradientStartHot;
                stopG = tci.GradientStopHot;
                brTop = tci.ButtonAlphaTopHot;
                brMiddle = tci.ButtonAlphaMiddleHot;
            }

            var textRectangle = GetTextRectangle(rectBounds);
            var clipRectangle = g.ClipBounds;
            var buttonInView = IsButtonInView(textRectangle, clipRectangle);

            var oldMode = g.SmoothingMode;
            // When the repaint lies inside the text rectangle, the path is an empty placeholder
            // and the fills below cover the whole rectangle instead.
            using (var path = buttonInView ? GetRoundedRect(rectBounds, buttonInView ? cornerRadius : 0f) :  new GraphicsPath())
            {
                if (drawInfo.Enabled)
                {
                    using (var brush = new LinearGradientBrush(rectBounds, tci.ButtonAlphaBrush, stopG, LinearGradientMode.Vertical))
                    {
                        brush.Blend = s_blend;
                        // The four stops give two bands: brTop to brMiddle over the upper half,
                        // then a step at the middle to startG fading to stopG over the lower half.
                        // For a 20-pixel-high button the step falls about 10 pixels down.
                        var colorBlend = new ColorBlend(4);
                        colorBlend.Colors = new[] { brTop, brMiddle, startG, stopG };
                        colorBlend.Positions = new[] { 0.0f, 0.499f, 0.501f, 1.0f };
                        brush.InterpolationColors = colorBlend;
                        if(buttonInView)
                        {
                            g.FillPath(brush, path);
                        }
                        else
                        {
                            g.FillRectangle(brush, rectBounds);
                        }
                    }
                }
                else
                {
                    using (Brush brush = new SolidBrush(stopG))
                    {
                        if(buttonInView)
                        {
                            g.FillPath(brush, path);
                        }
                        else
                        {
                            g.FillRectangle(brush, rectBounds);
                        }
                    }
                }

                if(buttonInView)
                {
                    // Anti-aliasing is turned on only here and restored after the inner ring, both
                    // under the same buttonInView condition.
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    using (var pen = new Pen(tci.OuterBorder))
                    {
                        g.DrawPath(pen, path);
                    }
                }
            }

            if (buttonInView)
            {
                var rect = rectBounds;
                // The inner ring sits one pixel inside with a radius one smaller. For a 24x24
                // button the radius is 3 outside and 2 inside; a radius that drops below 1 gives
                // square corners.
                rect.Inflate(-1, -1);
                cornerRadius--;
                var borderColor = drawInfo.Pressed ? tci.LightBorderPressed : tci.LightBorder;
                using (var pen = new Pen(borderColor))
                using (var path = GetRoundedRect(rect, cornerRadius))
                {
                    g.DrawPath(pen, path);
                }
                g.SmoothingMode = oldMode;
            }
        }

        /// <summary>
        /// One eighth of the shorter side, capped at 3 pixels; e.g. 60x16 gives 2 and 60x40 gives
        /// 3.
        /// </summary>
        private static float GetCornerRadius(Rectangle rectBounds)
        {
            float cornerRadius = Maths.Min(3.0f, Maths.Min(rectBounds.Width, rectBounds.Height) / 8.0f);
            return cornerRadius;
        }

        /// <summary>
        /// Creates a closed path for the given half of a rounded rectangle.
        /// </summary>
        /// <param name="bounds">Rectangle to size the path to</param>
        /// <param name="cornerRadius">Radius in pixels of the rounded corners</param>
        /// <param name="half">Which half of the rectangle to return</param>
        /// <returns>The GraphicsPath of the half rectangle</returns>
        internal static GraphicsPath GetRoundedRectHalf(RectangleF bounds, float cornerRadius, Side half)
        {
            // The upper half ends at 48% of the height and the lower half starts at 52%, with
            // offsets truncated to whole pixels. For a path height of 25, the top half stops 12
            // pixels down and the bottom half starts 13 pixels down.
            var theMiddle = .48;
            var theMiddleBottom = 1 - theMiddle;
            
            var adjustedCornerRadius = AdjustCornerRadius(bounds, cornerRadius);

            var r = bounds;
            r.Size = new SizeF(r.Width - 1, r.Height - 1);
            var gp = new GraphicsPath();
            gp.StartFigure();

            switch (half)
            {
                case Side.Top:
                    gp.AddLine(r.Left, r.Top + (int)(r.Height * theMiddle), r.Left, r.Top + adjustedCornerRadius);
                    gp.AddArc(r.Left, r.Top, adjustedCornerRadius * 2, adjustedCornerRadius * 2, 180, 90);
                    gp.AddLine(r.Left + adjustedCornerRadius, r.Top, r.Right - adjustedCornerRadius, r.Top);
                    gp.AddArc(r.Right - adjustedCornerRadius * 2, r.Top, adjustedCornerRadius * 2, adjustedCornerRadius * 2, -90, 90);
                    gp.AddLine(r.Right, r.Top + adjustedCornerRadius, r.Right, r.Top + (int)(r.Height * theMiddle));
                    break;
                case Side.Bottom:
                    gp.AddLine(r.Right, r.Top + (int)(r.Height * theMiddleBottom), r.Right, r.Bottom - adjustedCornerRadius);
                    gp.AddArc(r.Right - adjustedCornerRadius * 2, r.Bottom - adjustedCornerRadius * 2, adjustedCornerRadius * 2, adjustedCornerRadius * 2, 0, 90);
                    gp.AddLine(r.Left + adjustedCornerRadius, r.Bottom, r.Right - adjustedCornerRadius, r.Bottom);
                    gp.AddArc(r.Left, r.Bottom - adjustedCornerRadius * 2, adjustedCornerRadius * 2, adjustedCornerRadius * 2, 90, 90);
                    gp.AddLine(r.Left, r.Bottom - adjustedCornerRadius, r.Left, r.Top + (int)(r.Height * theMiddleBottom));
                    break;
                default:
                    // Only Top and Bottom are accepted; Left and Right throw.
                    throw new ArgumentOutOfRangeException("half");
            }

            gp.CloseFigure();

            return gp;
        }

       /// <summary>
       /// Side of a rectangle, as passed to GetRoundedRectHalf.
       /// </summary>
       internal enum Side
       {
          Left,
          Right,
          Top,
          Bottom,
       }
    }

}
