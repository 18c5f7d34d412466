using System;

/// <summary>
/// RGB and HSV conversions for the colour analysis: hue in degrees 0..360, saturation and value
/// in 0..1, colour channels as bytes.
/// </summary>
public static class ColorConverter
{
    public static void RgbToHsv(byte r, byte g, byte b, out double h, out double s, out double v)
    {
        double red = r / 255.0, green = g / 255.0, blue = b / 255.0;
        double max = Math.Max(red, Math.Max(green, blue));
        double min = Math.Min(red, Math.Min(green, blue));
        double delta = max - min;

        v = max;
        s = max > 0 ? delta / max : 0;
        if (delta <= 0)
        {
            h = 0;
            return;
        }

        if (max == red)
            h = 60 * ((green - blue) / delta);
        else if (max == green)
            h = 60 * ((blue - red) / delta + 2);
        else
            h = 60 * ((red - green) / delta + 4);
        if (h < 0)
            h += 360;
    }

    public static void HsvToRgb(double h, double s, double v, ref byte r, ref byte g, ref byte b)
    {
        h = h % 360;
        if (h < 0)
            h += 360;
        double c = v * s;
        double x = c * (1 - Math.Abs(h / 60 % 2 - 1));
        double m = v - c;
        double red, green, blue;
        if (h < 60) { red = c; green = x; blue = 0; }
        else if (h < 120) { red = x; green = c; blue = 0; }
        else if (h < 180) { red = 0; green = c; blue = x; }
        else if (h < 240) { red = 0; green = x; blue = c; }
        else if (h < 300) { red = x; green = 0; blue = c; }
        else { red = c; green = 0; blue = x; }
        r = ToByte(red + m);
        g = ToByte(green + m);
        b = ToByte(blue + m);
    }

    private static byte ToByte(double value)
    {
        return (byte)Math.Max(0, Math.Min(255, Math.Round(value * 255)));
    }
}
