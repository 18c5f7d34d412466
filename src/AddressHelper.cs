using Gardalor.Util;

public static class AddressHelper
{
    /// <summary>
    /// Возвращает адрес точки подключения к серверу в строковой форме ip:port. Порт не указывается, если он не задан.
    /// </summary>
    public static string FormatAddress(string serverAddr)
    {
        // A missing part comes back as the empty string, so an address with no port yields only
        // the IP.
        var ipAddr = Gardalor.Util.UrlHelper.GetAddrPointPart(serverAddr, AddrPointPart.IpAddress, string.Empty);
        var port = Gardalor.Util.UrlHelper.GetAddrPointPart(serverAddr, AddrPointPart.Port, string.Empty);

        if (!string.IsNullOrEmpty(port))
        {
            return ipAddr + ":" + port;
        }
        else
        {
            return ipAddr;
        }
    }
}
