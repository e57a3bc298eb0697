/*
 * Color utilities built on an HSV struct whose hue, saturation and value all use a 0–255 scale.
 * ColorToHsv and HsvToColor convert between that form and System.Drawing colors, truncating at
 * every step. The adjust and dim helpers do their work through that round trip, and GetDimmedImage
 * applies GetDimmedColor pixel by pixel. Separate helpers blend or step between two colors channel
 * by channel in plain RGB.
 */
using System;
using System.Drawing;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Color transform routines
    /// </summary>
    public static class ColorHelper
    {
        /// <summary>
        /// Hue is stored as 0–255 for 0–360 degrees, not in degrees, so 128 means about 181
        /// degrees.
        /// </summary>
        public struct HSV
        {
            public int Hue;
            public int Saturation;
            public int Value;
            public HSV(int h, int s, int v)
            {
                Hue = h;
                Saturation = s;
                Value = v;
            }
            public override string ToString()
            {
                return string.Format("({0}, {1}, {2})", Hue, Saturation, Value);
            }
        }

        public static Color AdjustHsvValue(Color color, int value)
        {
            HSV hsv = ColorToHsv(color);
            // The value is clamped to 0–255. The result comes back opaque, so the input's alpha is
            // lost.
            hsv.Value = Math.Min(255, Math.Max(0, hsv.Value + value));
            return HsvToColor(hsv);
        }

        public static Color AdjustHsvSaturation(Color color, int value)
        {
            HSV hsv = ColorToHsv(color);
            hsv.Saturation = Math.Min(255, Math.Max(0, hsv.Saturation + value));
            return HsvToColor(hsv);
        }

        /// <summary>
        /// Standard six-sector HSV-to-RGB. For example, HSV(0,255,255) gives saturation 1,
        /// brightness 1, sector 0 and f 0, so p and t are 0 and the result is (255,0,0).
        /// </summary>
        public static Color HsvToColor(HSV hsv)
        {
            double r = 0;
            double g = 0;
            double b = 0;

            double hue;
            double saturation;
            double brightness;

            // The modulo maps Hue 255 to 0 degrees, so both ends of the range give the same hue.
            hue = (double)hsv.Hue / 0xFF * 360 % 360;
            saturation = (double)hsv.Saturation / 0xFF;
            brightness = (double)hsv.Value / 0xFF;

            

            // With no saturation the hue is ignored and the color is a gray of the given
            // brightness.
            if (saturation == 0)
            {
                r = brightness;
                g = brightness;
                b = brightness;
            }
            else
            {
                double p, q, t, f;
                int i;

                var sectorPos = hue / 60.0;
                // Sectors run 0–5 for hue below 360. A negative Hue gives a negative sector that
                // no case matches, and the channels stay 0, giving black.
                i = (int) Math.Floor(sectorPos);
                f = sectorPos - i;

                p = brightness * (1.0 - saturation);
                q = brightness * (1.0 - (saturation * f));
                t = brightness * (1.0 - (saturation * (1.0 - f)));

                switch(i)
                {
                    case 0:
                        r = brightness;
                        g = t;
                        b = p;
                        break;

                    case 1:
                        r = q;
                        g = brightness;
                        b = p;
                        break;

                    case 2:
                        r = p;
                        g = brightness;
                        b = t;
                        break;

                    case 3:
                        r = p;
                        g = q;
                        b = brightness;
                        break;

                    case 4:
                        r = t;
                        g = p;
                        b = brightness;
                        break;

                    case 5:
                        r = brightness;
                        g = p;
                        b = q;
                        break;
                }
            }

            // Truncates rather than rounds: 0.5 becomes 127. Saturation or Value outside 0–255
            // push channels out of range, and Color.FromArgb then throws ArgumentException.
            int red = (int)(r * 255.0);
            int green = (int)(g * 255.0);
            int blue = (int)(b * 255.0);
            return Color.FromArgb(red, green, blue);
        }

        /// <summary>
        /// Alpha is applied after conversion; Color.FromArgb throws if alpha is outside 0–255.
        /// </summary>
        public static Color HsvToColor(HSV hsv, int alpha)
        {
            Color c = HsvToColor(hsv);
            return Color.FromArgb(alpha, c);
        }

        public static Color HsvToColor(int h, int s, int v)
        {
            return HsvToColor(new HSV(h, s, v));
        }

        /// <summary>
        /// Inverse conversion that ignores alpha. Pure red (255,0,0) has max 1 and delta 1, so s is
        /// 1 and h is 0, giving HSV(0,255,255).
        /// </summary>
        public static HSV ColorToHsv(Color color)
        {
            double h;
            double s;
            double r = color.R / 255.0;
            double gValue = color.G / 255.0;
            double bValue = color.B / 255.0;

            double min = Math.Min(Math.Min(r, gValue), bValue);
            double v;
            double max = Math.Max(Math.Max(r, gValue), bValue);

            v = max;

            double delta = max - min;

            // max == 0 implies delta == 0, but both are checked, so the division by max below is
            // never reached with zero.
            if (max == 0 || delta == 0)
            {
                // R, G, and B must be 0, or all the same.
                // In this case, S is 0, and H is undefined.
                // Using H = 0 is as good as any...
                s = 0;
                h = 0;
            }
            else
            {
                s = delta / max;
                if (r == max)
                {
                    h = (gValue - bValue) / delta;
                }
                else if (gValue == max)
                {
                    h = 2 + (bValue - r) / delta;
                }
                else
                {
                    h = 4 + (r - gValue) / delta;
                }
            }
            // Sector offsets become degrees. Blue (0,0,255) gives 4, which becomes 240 degrees and
            // is later stored as 170.
            h *= 60;

            // Only the red-max branch can go negative: (255,0,255) gives -1, which is -60 and
            // becomes 300.
            if (h < 0)
            {
                h += 360;
            }

            return new HSV((int)(h / 360.0 * 255.0), (int)(s * 255.0), (int)(v * 255.0));
        }

        /// <summary>
        /// Moves a color toward white, keeping the original alpha.
        /// </summary>
        public static Color GetDimmedColor(Color color)
        {
            int a = color.A;
            HSV hsv = ColorToHsv(color);

            Color rgb;

            // Near-grays become true grays: value 100 becomes 100 + (int)(155 × 0.45) = 169,
            // giving (169,169,169).
            if(hsv.Saturation < 20)
            {
                int value = hsv.Value + (int)((255 - hsv.Value) * 0.45);
                rgb = Color.FromArgb(value, value, value);
            }
            else
            {
                // Saturated colors move half way to full brightness and lose half their
                // saturation.
                int value = hsv.Value + (int)((255 - hsv.Value) * 0.5);
                hsv.Saturation = (int)(0.5 * hsv.Saturation);
                hsv.Value = value;
                rgb = ColorHelper.HsvToColor(hsv);
            }

            return Color.FromArgb(a, rgb);
        }

        public static Image GetDimmedImage(Image source)
        {
            // The working copy lets any Image type be read with GetPixel.
            Bitmap sourceBitmap = new Bitmap(source);

            Bitmap retVal = new Bitmap(sourceBitmap.Width, sourceBitmap.Height);
            // Each pixel goes through GetDimmedColor on its own, so per-pixel alpha is kept.
            for(int x = 0; x < sourceBitmap.Width; x++)
            {
                for(int y = 0; y < sourceBitmap.Height; y++)
                {
                    retVal.SetPixel(x, y, GetDimmedColor(sourceBitmap.GetPixel(x, y)));
                }
            }

            return retVal;
        }

        /// <summary>
        /// Weight 1 returns c1 and weight 0 returns c2; 0.25 takes a quarter of c1. Channels are
        /// truncated, and weights outside 0–1 can give out-of-range channels that make FromArgb
        /// throw.
        /// </summary>
        internal static Color GetAverage(Color c1, Color c2, double weight)
        {
            double a = c1.A * weight + c2.A * (1 - weight);
            double r = c1.R * weight + c2.R * (1 - weight);
            double g = c1.G * weight + c2.G * (1 - weight);
            double b = c1.B * weight + c2.B * (1 - weight);
            return Color.FromArgb((int)a, (int)r, (int)g, (int)b);
        }

        public static Color InterpolateColor(Color fromColor, Color toColor, int steps, int position)
        {
            // The result is opaque regardless of either input's alpha.
            return Color.FromArgb(Interpolate(fromColor.R, toColor.R, steps, position),
                Interpolate(fromColor.G, toColor.G, steps, position),
                Interpolate(fromColor.B, toColor.B, steps, position));
        }

        public static int Interpolate(int fromColor, int toColor, int steps, int position)
        {
            // Position 0 yields toColor and position == steps yields fromColor. From 0 to 200 with
            // 4 steps at position 1: 200 − 200×1/4 = 150. Integer division comes after the
            // multiply, and steps 0 throws DivideByZeroException.
            int result = toColor - ((toColor-fromColor) * position/steps);
            if(result > 255)
                result = 255;
            if(result < 0)
                result = 0;

            return result;
        }

        /// <summary>
        /// Alpha 0 yields fromColor and 1 yields toColor, with no clamping: (100, 200, 0.25) gives
        /// 75 + 50 = 125.
        /// </summary>
        public static int Interpolate(int fromColor, int toColor, double alpha)
        {
            return (int)(fromColor*(1-alpha) + toColor*alpha);
        }
    }
}
