/*
 * Bundles a LibChannelParam with the full image width and height.
 */
namespace Gardalor.Analysis.TrackerNS
{
    public class LibChannelParamWrapper
    {
        public LibChannelParam param;
        public int imageFullWidth;
        public int imageFullHeight;
    }
}
