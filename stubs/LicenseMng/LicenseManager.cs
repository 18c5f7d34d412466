// Stand-in for the outside licence-manager library (namespace LicenseMng). The program only names the
// namespace (src/RawFrameData.cs) and calls nothing in it, so the stand-in holds no members: it finds no
// key and grants no licence, and nothing here can make a licence check pass.
namespace LicenseMng
{
    public static class LicenseManager
    {
    }
}
