/*
 * Platform OS: Windows 0, Linux 1, and Unknown at 10, apart from the rest.
 */
namespace Gardalor.PlatformDependent.PlatformInfo
{
    public enum PlatformOperatingSystem
    {
        Windows = 0,
        Linux   = 1,
        Unknown = 10
    }
}
