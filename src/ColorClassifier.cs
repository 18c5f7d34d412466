/// <summary>
/// Assigns coarse colour categories to an RGB value from lookup flags and HSV thresholds.
/// IsNeutralOrDark accepts lookup matches or a dim, desaturated bluish hue band. Classify keeps a
/// fine-lookup white flag and adds one gray or hue decision.
/// </summary>
public static class ColorClassifier
{
    public static bool IsNeutralOrDark(byte r, byte g, byte b)
    {
        var tc = ColorLookup.LookupCoarseSample(r, g, b);
        if (tc.black || tc.gray || tc.dark || tc.pale)
            return true;
        double h, s, v;
        ColorConverter.RgbToHsv(r, g, b, out h, out s, out v);
        return (h >= 200) && (h <= 235) && (s <= 0.2) && (v <= 0.5);
    }

    public static ColorClassification Classify(byte r, byte g, byte b)
    {
        var tc = new ColorClassification();
        if (ColorLookup.LookupFineSample(r, g, b).white) tc.white = true;

        double h, s, v; ColorConverter.RgbToHsv(r, g, b, out h, out s, out v);
        // Saturation and value are scaled by 100 so the thresholds below read as percentages,
        // unlike the unscaled 0.2 and 0.5 in IsNeutralOrDark.
        s *= 100; v *= 100;

        if (s < 30 || v < 10) { tc.gray = true; return tc; }
        if (h <= 10) { tc.red = true; return tc; }
        // Narrow hue bands between the main ranges set two flags; for example h = 28 gives red and
        // yellow.
        if (h < 30) { tc.red = tc.yellow = true; return tc; }
        if (h <= 70) { tc.yellow = true; return tc; }
        if (h < 75) { tc.yellow = tc.green = true; return tc; }
        if (h <= 165) { tc.green = true; return tc; }
        if (h < 170) { tc.green = tc.blue = true; return tc; }
        if (h <= 260) { tc.blue = true; return tc; }
        if (h < 270) { tc.blue = tc.purple = true; return tc; }
        if (h <= 310) { tc.purple = true; return tc; }
        if (h <= 320) { tc.red = tc.purple = true; return tc; }
        // Hues above 320 wrap back to red.
        tc.red = true; return tc;
    }
}
