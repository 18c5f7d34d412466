/*
 * Result of SpsParser: a copy of the SPS NAL unit bytes, header included, plus the fields decoded
 * from it. The limit constants are checked by the parser, and the properties hold final values,
 * such as bit depths already offset by 8 and PicSizeInCtbsY computed from the picture size.
 */
using Gardalor.Util;
namespace Gardalor.RealTimeFrameProviding.Statistics
{
    class Sps : NalUnitBase
    {
        public const int MaxSpsCount = 32;
        public const int MaxLog2PictureOrder = 16;
        public const int MaxLog2CtbSize = 6;
        public const int MaxSubLayers = 7;

        public int VpsId { get; set; }
        public int SpsMaxSubLayers { get; set; }
        public bool TemporalIdNestingFlag { get; set; }
        public ProfileTierLevel ProfileTierLevel { get; set; }
        public int SpsId { get; set; }
        public int ChromaFormatIdc { get; set; }
        public bool SeparateColourPlaneFlag { get; set; }
        public int PicWidthInLumaSamples { get; set; }
        public int PicHeigthInLumaSamples { get; set; }
        public bool ConformanceWindowFlag { get; set; }
        public int ConfWinLeftOffset { get; set; }
        public int ConfWinRightOffset { get; set; }
        public int ConfWinTopOffset { get; set; }
        public int ConfWinBottomOffset { get; set; }
        public int BitDepthLuma { get; set; }
        public int BitDepthChroma { get; set; }
        public int Log2MaxPicOrderCntLsb { get; set; }
        public bool SubLayersOrderingInfoPresentFlag { get; set; }
        public int Log2MinLumaCodingBlockSize { get; set; }
        public int Log2DiffMaxMinLumaCodingBlockSize { get; set; }
        /// <summary>
        /// Number of coding tree blocks covering the picture, with partial blocks at the right and
        /// bottom edges counted as whole.
        /// </summary>
        public long PicSizeInCtbsY { get; set; }

        public Sps(byte[] spsBytes, int offset, int count) : base(spsBytes, offset, count)
        {
        }
    }
}
