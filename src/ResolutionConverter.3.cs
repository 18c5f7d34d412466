/*
 * Converts Resolution values to and from text such as "1920 x 1080"; FormatResolution's output
 * parses back to the same width and height.
 */
using Gardalor.IpDevices.Util;

public static class ResolutionConverter {
    public static string FormatResolution(Resolution resolution) {
        return $"{resolution.Width} x {resolution.Height}";
    }

    public static Resolution ParseResolution(string text) {
        // Null or empty text yields 640 x 480; text the pattern cannot match leaves the groups
        // empty, and int.Parse then throws FormatException.
        if (!string.IsNullOrEmpty(text)) {
            var match = System.Text.RegularExpressions.Regex.Match(text,
                @"(?<w>\d+)\s*\w\s*(?<h>\d+)", System.Text.RegularExpressions.RegexOptions.Compiled);
            return new Resolution(int.Parse(match.Groups["w"].Value), int.Parse(match.Groups["h"].Value));
        }

        return new Resolution(640, 480);
    }
}
