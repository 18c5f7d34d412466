/*
 * Lists network adapter info and details, and prepares a camera with IP, mask, DHCP flag, and DNS
 * and WINS arrays.
 */
using System.Collections.Generic;
using Gardalor;

public interface INetworkAdapterService
{
    List<NetworkAdapterInfo> GetAdaptersInfo();
    IEnumerable<NetworkAdapterDetails> EnumerateAdapterDetails();
    void PrepareCamera(string camIp, string camMask, bool isDhcp,
        string[] dns1, string[] dns2, string[] wins1, string[] wins2);
}
