/*
 * Represents a colour as hue, saturation and brightness, each in [0..1], with hue stored as a
 * fraction of a full turn, and converts to and from System.Drawing.Color. FromColor also projects
 * the colour into two coordinate vectors. The distance helpers compare colours either through
 * those vectors or directly in RGB. The ColorDifference overloads end in Recommended, which
 * returns 0 for a match and 1 for a mismatch.
 */
using System;
using System.Drawing;
using System.Linq;

public class HsbColor
{
    private const double MinS = 0.2;
    private const double MinV = 0.2;

    private double hue;
    public double Hue
    {
        get { return hue; }
        set
        {
            if (0.0f > value || value > 1.0f)
            {
                throw new Exception("hue must be from [0..1]");
            }
            hue = value;
        }
    }

    private double saturation;
    public double Saturation
    {
        get { return saturation; }
        set
        {
            if (0.0f > value || value > 1.0f)
            {
                throw new Exception("saturaction must be from [0..1]");
            }
            saturation = value;
        }
    }

    private double brightness;
    public double Brightness
    {
        get { return brightness; }
        set
        {
            if (0.0f > value || value > 1.0f)
            {
                throw new Exception("brightness must be from [0..1]");
            }
            brightness = value;
        }
    }

    /// <summary>
    /// RVector is set only by FromColor; instances built any other way leave it null, and
    /// CartesianDistance cannot use them.
    /// </summary>
    private double[] RVector;
    public double[] UVVector;

    public static Color ToColor(HsbColor c)
    {
        return ToColor(c.Hue * 360, c.Saturation, c.Brightness);
    }

    /// <summary>
    /// Expects h in degrees: hi picks one of six 60-degree sectors and f is the position within it.
    /// For h=90, s=1, v=1 this gives hi=1, f=0.5, p=0 and q=t=128 (127.5 rounds to even), so the
    /// result is RGB (128, 255, 0). h=360 wraps through % 6 to sector 0.
    /// </summary>
    public static Color ToColor(double h, double s, double v)
    {
        int hi = Convert.ToInt32(Math.Floor(h / 60)) % 6;
        double f = (h / 60) - Math.Floor(h / 60);
        v *= 255;
        int Vi = Convert.ToInt32(v);
        int p = Convert.ToInt32(v * (1 - s));
        int q = Convert.ToInt32(v * (1 - f * s));
        int t = Convert.ToInt32(v * (1 - (1 - f) * s));
        switch (hi)
        {
            case 0:
                return Color.FromArgb(255, (byte)Vi, (byte)t, (byte)p);
            case 1:
                return Color.FromArgb(255, (byte)q, (byte)Vi, (byte)p);
            case 2:
                return Color.FromArgb(255, (byte)p, (byte)Vi, (byte)t);
            case 3:
                return Color.FromArgb(255, (byte)p, (byte)q, (byte)Vi);
            case 4:
                return Color.FromArgb(255, (byte)t, (byte)p, (byte)Vi);
            default:
                return Color.FromArgb(255, (byte)Vi, (byte)p, (byte)q);
        }
    }

    public static HsbColor FromColor(Color color)
    {
        return FromColor(color.R, color.G, color.B);
    }

    private static void ColorToHSV(Color color, out double hue, out double saturation, out double value)
    {
        byte max = Math.Max(color.R, Math.Max(color.G, color.B));
        byte min = Math.Min(color.R, Math.Min(color.G, color.B));

        hue = color.GetHue();
        // Black is given saturation 0 to avoid dividing by zero; GetHue yields degrees, which
        // FromColor divides by 360.
        saturation = max == 0 ? 0 : 1d - (1d * min / max);
        value = max / 255d;
    }

    public static HsbColor FromColor(int r, int g, int b)
    {
        var c = new HsbColor();

        double h, s, v;
        ColorToHSV(Color.FromArgb(r, g, b), out h, out s, out v);

        c.Hue = h / 360;
        c.Saturation = s;
        c.Brightness = v;
        // RVector places the colour in a cone: hue is the angle, saturation times brightness is
        // the radius, and brightness is the height. UVVector uses the same angle with saturation
        // alone as the radius, so it ignores brightness.
        c.RVector = new[] { c.Brightness * c.Saturation * Math.Cos(2 * Math.PI * c.Hue), c.Brightness * c.Saturation * Math.Sin(2 * Math.PI * c.Hue), c.Brightness };
        c.UVVector = new[] { c.Saturation * Math.Cos(2 * Math.PI * c.Hue), c.Saturation * Math.Sin(2 * Math.PI * c.Hue) };
        return c;
    }

    public static double MultiplicationComposition(double[] x1, double[] x2)
    {
        // Sums squared differences over the length of x1, which is the squared Euclidean distance
        // with no square root; x2 must be at least as long.
        return x1.Select((t, i) => (t - x2[i]) * (t - x2[i])).Sum();
    }

    public static double CartesianDistance(HsbColor c1, HsbColor c2)
    {
        return MultiplicationComposition(c1.RVector, c2.RVector);
    }
    public static double ChromaDistance(HsbColor c1, HsbColor c2)
    {
        return MultiplicationComposition(c1.UVVector, c2.UVVector);
    }
    public static double MultiplicationHComposition(HsbColor c1, HsbColor c2)
    {
        return MultiplicationComposition(new[] { c1.Hue }, new[] { c2.Hue });
    }
    public static double CombinedDistance(HsbColor c1, HsbColor c2)
    {
        // Takes the larger of the squared chroma distance and the squared brightness difference.
        return Math.Max(ChromaDistance(c1, c2), MultiplicationComposition(new[] { c1.Brightness }, new[] { c2.Brightness }));
    }

    ///<summary>
    ///http://www.compuphase.com/cmetric.htm
    ///</summary>
    public static double RedmeanDistance(Color e1, Color e2)
    {
        // Weights red and blue by the mean red level, and >> 8 divides by 256. Black against white
        // gives about 764.8.
        long rmean = ((long)e1.R + e2.R) / 2;
        long r = (long)e1.R - e2.R;
        long g = (long)e1.G - e2.G;
        long b = (long)e1.B - e2.B;
        return Math.Sqrt((((512 + rmean) * r * r) >> 8) + 4 * g * g + (((767 - rmean) * b * b) >> 8));
    }
    ///<summary>
    ///http://www.compuphase.com/cmetric.htm
    ///</summary>
    public static double NormalizedRgbDistance(Color e1, Color e2)
    {
        // Divides the plain RGB Euclidean distance by 255·√3/2, so black against white yields 2.
        return Math.Sqrt(Math.Pow(e1.R - e2.R, 2) + Math.Pow(e1.G - e2.G, 2) + Math.Pow(e1.B - e2.B, 2)) / ((255d * Math.Sqrt(3)) / 2d);
    }

    public static double ScaledRedmeanDistance(Color e1, Color e2)
    {
        // With black against white near 765 before scaling, this gives about 2.04 for that pair.
        return RedmeanDistance(e1, e2) / 750d * 2;
    }
    public static double HybridColorDistance(Color o1, Color o2)
    {
        var r1 = o1.R;
        var g1 = o1.G;
        var b1 = o1.B;
        var r2 = o2.R;
        var g2 = o2.G;
        var b2 = o2.B;

        // Colours within a Euclidean RGB distance of 10 (squared 100) count as identical.
        // Otherwise the result is the sum of the squared cone and chroma distances.
        if ((r1 - r2) * (r1 - r2) + (g1 - g2) * (g1 - g2) + (b1 - b2) * (b1 - b2) <= 100)
        {
            return 0;
        }
        var c1 = HsbColor.FromColor(o1);
        var c2 = HsbColor.FromColor(o2);

        var rc = HsbColor.CartesianDistance(c1, c2);
        var uvc = HsbColor.ChromaDistance(c1, c2);
        return rc + uvc;
    }
    public static double ColorMismatch(Color color1, Color color2)
    {
        long rmean = ((long)color1.R + color2.R) / 2;
        long r = (long)color1.R - color2.R;
        long g = (long)color1.G - color2.G;
        long b = (long)color1.B - color2.B;
        // Uses the same redmean formula as RedmeanDistance, reduced to 0 at a distance of 120 or
        // less and to 1 above it.
        return Math.Sqrt((((512 + rmean) * r * r) >> 8) + 4 * g * g + (((767 - rmean) * b * b) >> 8)) <= 120 ? 0 : 1;
    }

    public static double RedmeanDistance(HsbColor c1, HsbColor c2)
    {
        return RedmeanDistance(ToColor(c1), ToColor(c2));
    }
    public static double ColorMismatch(HsbColor c1, HsbColor c2)
    {
        return ColorMismatch(ToColor(c1), ToColor(c2));
    }

    public static double ColorDifference(int r1, int g1, int b1, int r2, int g2, int b2)
    {
        return ColorDifference(FromColor(r1, g1, b1), FromColor(r2, g2, b2));
    }

    public static double ColorDifference(Color color1, Color color2)
    {
        return ColorDifference(FromColor(color1), FromColor(color2));
    }

    public static double ColorDifference(HsbColor c1, HsbColor c2)
    {
        return Recommended(c1, c2);
    }

    private static double Recommended(HsbColor c1, HsbColor c2)
    {
        // A brightness gap of 0.4 or more is a mismatch whatever the hue.
        if (Math.Abs(c1.Brightness - c2.Brightness) >= 0.4)
        {
            return 1;
        }

        var h1 = c1.Hue;
        var h2 = c2.Hue;
        if (h1 > h2)
        {
            var h = h1;
            h1 = h2;
            h2 = h;
        }
        // Hue is circular, so after ordering the gap is the shorter way round. For 0.95 and 0.05
        // it is min(0.9, 0.1) = 0.1.
        var deltaHue = Math.Min(Math.Abs(h2 - h1), Math.Abs((h1 + 1) - h2));
        // Two hues both within 0.05 of 0.5 (162 to 198 degrees) match regardless of saturation.
        if (Math.Abs(c1.Hue - 0.5) < 0.05 && Math.Abs(c2.Hue - 0.5) < 0.05 && deltaHue <= MinS)
        {
            return 0;
        }

        return !IsSimilar(c1, c2) ? 1 : 0;
    }

    private static bool IsSimilar(HsbColor c1, HsbColor c2)
    {
        // Both squared distances must be at most 0.2 for a match.
        return CartesianDistance(c1, c2) <= MinS && ChromaDistance(c1, c2) <= MinV;
    }
}
