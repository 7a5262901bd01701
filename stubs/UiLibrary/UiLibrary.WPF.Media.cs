// Stand-in for the toolkit: UiLibrary's HSL colour conversions.
namespace UiLibrary.WPF.Media
{
    public static class HslColor
    {
        public static void RgbToHls(byte r, byte g, byte b, out double hue, out double luminance, out double saturation)
        {
            double red = r / 255.0;
            double green = g / 255.0;
            double blue = b / 255.0;
            double max = Math.Max(red, Math.Max(green, blue));
            double min = Math.Min(red, Math.Min(green, blue));
            luminance = (max + min) / 2;
            if (max == min)
            {
                hue = 0;
                saturation = 0;
                return;
            }
            double delta = max - min;
            saturation = luminance > 0.5 ? delta / (2 - max - min) : delta / (max + min);
            if (max == red)
            {
                hue = (green - blue) / delta + (green < blue ? 6 : 0);
            }
            else if (max == green)
            {
                hue = (blue - red) / delta + 2;
            }
            else
            {
                hue = (red - green) / delta + 4;
            }
            hue *= 60;
        }

        public static void HlsToRgb(double hue, double luminance, double saturation, out byte r, out byte g, out byte b)
        {
            saturation = Math.Max(0, Math.Min(1, saturation));
            luminance = Math.Max(0, Math.Min(1, luminance));
            if (saturation == 0)
            {
                r = g = b = (byte)Math.Round(luminance * 255);
                return;
            }
            double q = luminance < 0.5 ? luminance * (1 + saturation) : luminance + saturation - luminance * saturation;
            double p = 2 * luminance - q;
            double h = hue / 360;
            r = ToByte(HueToRgb(p, q, h + 1.0 / 3));
            g = ToByte(HueToRgb(p, q, h));
            b = ToByte(HueToRgb(p, q, h - 1.0 / 3));
        }

        private static double HueToRgb(double p, double q, double t)
        {
            if (t < 0)
            {
                t += 1;
            }
            if (t > 1)
            {
                t -= 1;
            }
            if (t < 1.0 / 6)
            {
                return p + (q - p) * 6 * t;
            }
            if (t < 1.0 / 2)
            {
                return q;
            }
            if (t < 2.0 / 3)
            {
                return p + (q - p) * (2.0 / 3 - t) * 6;
            }
            return p;
        }

        private static byte ToByte(double value) => (byte)Math.Round(Math.Max(0, Math.Min(1, value)) * 255);
    }
}
