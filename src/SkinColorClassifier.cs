/*
 * Heuristic skin-color tests on a single RGB color, combining a hue angle with bounds on
 * normalized red and green chromaticity.
 */
using System;
using System.Drawing;

public static class SkinColorClassifier
{
    public static bool IsSkinTone(Color clr)
    {
        double meanRGB = (clr.R + clr.G + clr.B) / 3.0;
        double h = GetHue(clr);
        // Because && binds tighter than ||, this is true for a dark color (mean below 80) whose
        // blue is not 15 or more above both green and red, or for any hue in (20, 40].
        return ((meanRGB < 80) && ((clr.B - clr.G < 15) || (clr.B - clr.R < 15)) || (h > 20 && h <= 40));
    }

    public static bool IsNormalizedSkin(Color clr)
    {
        double r = clr.R * 1.0 / (clr.R + clr.G + clr.B);
        double g = clr.G * 1.0 / (clr.R + clr.G + clr.B);
        double pythogoras = Math.Pow((r - 0.33), 2.0) + Math.Pow((g - 0.33), 2.0);
        double h = GetHue(clr);
        // For example, (200, 120, 90) gives r 0.488 and g 0.293, which lies between the bounds
        // 0.268 and 0.397; its distance is 0.026 and its hue is about 15, so it counts as skin.
        return ((g < UpperBound(r)) &&
            (g > LowerBound(r)) &&
            (pythogoras > 0.001) && (h > 240 || h <= 20));
    }

    private static double UpperBound(double x)
    {
        return (-1.376 * x * x + 1.0743 * x + 0.2);
    }

    private static double LowerBound(double x)
    {
        return (-0.776 * x * x + 0.5601 * x + 0.18);
    }

    private static double GetHue(Color clr)
    {
        double h = Math.Acos(0.5 * ((2 * clr.R - clr.G - clr.B) / Math.Sqrt(Math.Pow((clr.R - clr.G), 2.0) + (clr.R - clr.B) * (clr.G - clr.B))));
        h = h / (Math.PI * 2) * 360;
        // if B > G then H = 360 - theta
        if (clr.B > clr.G)
        {
            return 360.0 - h;
        }
        else
        {
            return h;
        }
    }

    public static bool IsSkinRgb(byte red, byte green, byte blue)
    {
        // The FromArgb call is given red first and blue last, matching the parameter names.
        return IsNormalizedSkin(Color.FromArgb(red, green, blue));
    }
}
