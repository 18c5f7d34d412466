/*
 * Installation kinds with fixed values: Server is 0 and Standalone is 1.
 */
namespace Gardalor.Server
{
    public enum InstallationTypes
    {
        Server = 0,
        Standalone = 1
    }
}
