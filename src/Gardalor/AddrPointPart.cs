/*
 * Numbers the parts of an address point from 0: IP address, port, media path, key option.
 */
using System.Net.NetworkInformation;

using Gardalor.Config;


namespace Gardalor
{
    public enum AddrPointPart
    {
        IpAddress = 0,
        Port,
        MediaPath,
        KeyOption,
    };
}
