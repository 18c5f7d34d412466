// Stand-in for ImageProcessNS, the maker's image-processing library, which no registry serves.
// The first commit only names the namespace (a using line in
// Gardalor/Analysis/TrackerNS/AlertContext.cs) and calls none of its members, so this file
// declares the namespace and nothing more.
namespace ImageProcessNS
{
    internal static class ImageProcessNamespace
    {
    }
}
