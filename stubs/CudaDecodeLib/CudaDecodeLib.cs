// Stand-in for CudaDecodeLib, the maker's NVIDIA (CUDA) video decoder, which no registry serves
// and which needs a GPU this machine does not have. The first commit only names the namespace (a
// using line in RawFrameData.cs) and calls none of its members, so this file declares the
// namespace and nothing more; decoding runs on the CPU paths, as it does where no GPU is present.
namespace CudaDecodeLib
{
    internal static class CudaDecodeNamespace
    {
    }
}
