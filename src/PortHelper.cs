/*
 * Picks the first UDP port from 5000 to 10999 that no active UDP listener uses.
 */
using System;
using System.Diagnostics.CodeAnalysis;

public static class PortHelper
{
    /// <summary>
    /// Свободный порт
    /// </summary>
    /// <param name="locPort">Полученный порт</param>
    public static bool TryFindFreePort(out int locPort)
    {
        System.Net.IPEndPoint[] activeUdpListeners =
                System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners();

        System.Collections.Generic.IEnumerable<int> range = System.Linq.Enumerable.Range(5000, 6000);

        // FirstOrDefault yields 0 when every port in the range is taken, and the check below turns
        // that into false.
        locPort = System.Linq.Enumerable.FirstOrDefault(range, port => System.Linq.Enumerable.All(activeUdpListeners, endPoint => endPoint.Port != port));

        return locPort > 0;
    }
}
