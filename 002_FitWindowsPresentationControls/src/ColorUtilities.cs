using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Fit.Windows.Presentation.Controls
{
    /// <summary>
    /// HSV and RGB conversions and the colour rows of the pickers.
    /// </summary>
    public static class ColorUtilities
    {
        /// <summary>
        /// One row of the spectrum list: the hues 0, 60 … 300 at saturation w and value l.
        /// </summary>
        public static List<Color> GenerateSpectrum(double w, double l)
        {
            var colors = new List<Color>();
            for (int h = 0; h < 360; h += 60)
            {
                colors.Add(ConvertHsvToRgb(h, w, l));
            }
            return colors;
        }

        /// <summary>
        /// The stops of the hue bar, full saturation and value, hue 0 to 360 in steps of 60 (red
        /// again at the end).
        /// </summary>
        public static List<Color> GenerateHsvSpectrum()
        {
            var colors = new List<Color>();
            for (int h = 0; h <= 360; h += 60)
            {
                colors.Add(ConvertHsvToRgb(h, 1, 1));
            }
            return colors;
        }

        /// <summary>
        /// An opaque colour from hue h (degrees; 360 is 0 again), saturation s and value v (0 to 1).
        /// </summary>
        public static Color ConvertHsvToRgb(double h, double s, double v)
        {
            double r, g, b;
            if (s == 0)
            {
                r = v;
                g = v;
                b = v;
            }
            else
            {
                h = h % 360;
                if (h < 0)
                {
                    h += 360;
                }
                h = h / 60;
                int sector = (int)Math.Floor(h);
                double f = h - sector;
                double p = v * (1 - s);
                double q = v * (1 - s * f);
                double t = v * (1 - s * (1 - f));
                switch (sector)
                {
                    case 0:
                        r = v; g = t; b = p;
                        break;
                    case 1:
                        r = q; g = v; b = p;
                        break;
                    case 2:
                        r = p; g = v; b = t;
                        break;
                    case 3:
                        r = p; g = q; b = v;
                        break;
                    case 4:
                        r = t; g = p; b = v;
                        break;
                    default:
                        r = v; g = p; b = q;
                        break;
                }
            }
            return Color.FromArgb(255, ToByte(r), ToByte(g), ToByte(b));
        }

        /// <summary>
        /// Hue 0 to 360 (0 for greys), saturation and value 0 to 1, from 0 to 255 components.
        /// </summary>
        public static HsvColor ConvertRgbToHsv(int r, int g, int b)
        {
            double red = r / 255.0, green = g / 255.0, blue = b / 255.0;
            double max = Math.Max(red, Math.Max(green, blue));
            double min = Math.Min(red, Math.Min(green, blue));
            double delta = max - min;

            double h = 0;
            if (delta > 0)
            {
                if (max == red)
                {
                    h = 60 * ((green - blue) / delta);
                }
                else if (max == green)
                {
                    h = 60 * ((blue - red) / delta + 2);
                }
                else
                {
                    h = 60 * ((red - green) / delta + 4);
                }
                if (h < 0)
                {
                    h += 360;
                }
            }
            double s = max == 0 ? 0 : delta / max;
            return new HsvColor(h, s, max);
        }

        private static byte ToByte(double component)
        {
            return (byte)Math.Round(component * 255);
        }
    }
}
