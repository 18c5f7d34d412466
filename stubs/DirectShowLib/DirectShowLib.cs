// Stand-in for DirectShowLib, the Windows DirectShow capture-device package, which no registry
// here serves and which has no devices to find outside Windows. The first commit only names the
// namespace (a using line in RawFrameData.cs) and calls none of its members, so this file
// declares the namespace and nothing more.
namespace DirectShowLib
{
    internal static class DirectShowNamespace
    {
    }
}
