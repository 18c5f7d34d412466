// Stand-in for the outside licence-key library (namespace BrirarelLics). The program only names the
// namespace (src/Gardalor/Config/ServerLicsUsageDistribution.cs; the CountedLicElements it counts are the
// program's own, in Gardalor.Config) and calls nothing in it, so the stand-in holds no members: there is no
// key and no licence, and nothing here can make a licence check pass.
namespace BrirarelLics
{
    public static class LicenseKey
    {
    }
}
