/*
 * HTTP or HTTPS, with Http at 0 as the default.
 */
namespace Gardalor.Network
{
    public enum NetworkProtocol
    {
        Http = 0,
        Https = 1
    }
}
