/*
 * Converts camera resolutions to and from text of the form "W x H", and exposes the
 * LocalizationManager singleton through the ILocalizationManager interface.
 */
using Localization;

public static class ResolutionConverter
{
    public static string FormatResolution(Gardalor.IpDevices.Util.Resolution resolution) {
        return resolution.Width + " x " + resolution.Height;
    }

    public static Gardalor.IpDevices.Util.Resolution ParseResolution(string resolutionStr) {
        if(!string.IsNullOrEmpty(resolutionStr)) {
            // The separator may be any single word character (letter, digit or underscore), such
            // as the x in "1920x1080". Text that does not match leaves both groups empty, so
            // int.Parse throws.
            var match = System.Text.RegularExpressions.Regex.Match(resolutionStr, @"(?<w>\d+)\s*\w\s*(?<h>\d+)",
                System.Text.RegularExpressions.RegexOptions.Compiled);
            return new Gardalor.IpDevices.Util.Resolution(int.Parse(match.Groups["w"].Value),
                int.Parse(match.Groups["h"].Value));
        } else {
            // Null or empty input does not throw; it falls back to 640 x 480.
            return new Gardalor.IpDevices.Util.Resolution(640, 480);
        }
    }
}


public class LocalizationManagerAdapter : ILocalizationManager
{
    public string Translate(string key) {
        return LocalizationManager.Instance.Translate(key);
    }
}
