/*
 * Target platforms with fixed values: x86 is 0 and x64 is 1.
 */
namespace Gardalor.Server
{
    public enum Platforms
    {
        IntelX86 = 0,
        IntelX64 = 1,
    }
}
