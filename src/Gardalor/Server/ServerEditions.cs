/*
 * Server editions with explicit numeric values from 0 to 3.
 */
namespace Gardalor.Server
{
    public enum ServerEditions
    {
        Lite = 0,
        Ultra = 1,
        Universal = 2,
        Universalx64 = 3,
    }
}
