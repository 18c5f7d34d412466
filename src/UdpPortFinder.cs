/*
 * Picks the lowest UDP port in a fixed range that has no active listener.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

public static class UdpPortFinder
{
    public static bool TryFindFreePort(out int port)
    {
        var activeListeners = IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners();
        // Start 5000 with count 6000 covers ports 5000 through 10999. FirstOrDefault yields 0 when
        // none is free, which the check below turns into false.
        var candidatePorts = Enumerable.Range(5000, 6000);
        port = candidatePorts.FirstOrDefault(IsPortFree);

        return port > 0;

        bool IsPortFree(int candidatePort)
        {
            return activeListeners.All(IsNotUsingPort);

            bool IsNotUsingPort(IPEndPoint endPoint)
            {
                return endPoint.Port != candidatePort;
            }
        }
    }
}
