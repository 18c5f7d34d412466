using Gardalor;
using Gardalor.Config;
using Gardalor.Util;
using System;

/// <summary>
/// Address formatting helpers
/// </summary>
public static class AddressFormatter
{
    /// <summary>
    /// Returns ip and port of the address; if port not defined remove its
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static string FormatIpAndPort(string url)
    {
        // Both parts fall back to an empty string when absent from the url.
        string ip = Gardalor.Util.UrlHelper.GetAddrPointPart(url, Gardalor.Util.AddrPointPart.IpAddress, string.Empty);
        string port = Gardalor.Util.UrlHelper.GetAddrPointPart(url, Gardalor.Util.AddrPointPart.Port, string.Empty);
        if (!String.IsNullOrEmpty(port))
            return $"{ip}:{port}";
        else
            return ip; // can be null
    }
}
