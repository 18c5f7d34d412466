/*
 * Converts between Resolution values and text such as "1920 x 1080". FormatResolution writes that
 * form, and ParseResolution reads it back.
 */
using System.Text.RegularExpressions;
using Gardalor.IpDevices.Util;

public static class ResolutionConverter
{
    public static string FormatResolution(Resolution res)
    {
        return res.Width + " x " + res.Height;
    }

    public static Resolution ParseResolution(string s)
    {
        if (!string.IsNullOrEmpty(s))
        {
            // For "1920x1080", w takes 1920, \w consumes the x, and h takes 1080. If the text does
            // not match, the groups are empty and int.Parse throws FormatException.
            Match m = Regex.Match(s, @"(?<w>\d+)\s*\w\s*(?<h>\d+)", RegexOptions.Compiled);
            return new Resolution(int.Parse(m.Groups["w"].Value), int.Parse(m.Groups["h"].Value));
        }
        // Null or empty text gives 640 by 480.
        return new Resolution(640, 480);
    }
}
