/*
 * Decodes the leading fields of an HEVC sequence parameter set, stopping once the coding tree
 * block size is known. A BitStreamReader with the video strategy starts after the two-byte NAL
 * header and skips emulation-prevention bytes while reading, while the Sps object copies the whole
 * unit. Range checks throw ValueOutOfRangeException, which StreamResolutionFetcher catches through
 * its HEVC path.
 */
using System;
using Gardalor.Util;

namespace Gardalor.RealTimeFrameProviding.Statistics
{
    class ValueOutOfRangeException : Exception
    {
        public ValueOutOfRangeException(string message) : base(message)
        { }
    }

    /// <summary>
    /// See H265 spec 7.3.2.2 Sequence parameter set RBSP syntax.
    /// </summary>
    static class SpsParser
    {
        private const int MaxVpsCount = 16;

        public static Sps Parse(byte[] spsBytes, int offset, int count)
        {
            var videoBitReaderStrategy = new VideoBitReaderStrategy();
            var bitStreamReader = new BitStreamReader(spsBytes, offset + HevcHelper.HevcNalUnitHeaderLength, count, videoBitReaderStrategy);
            var sps = new Sps(spsBytes, offset, count)
            {
                VpsId = bitStreamReader.ReadUn(4)
            };

            if (sps.VpsId > MaxVpsCount)
                throw new ValueOutOfRangeException($"sps_video_parameter_set_id out of range {sps.VpsId}");

            // Coded as count minus one, so the 3-bit field yields 1 to 8 and the check rejects 8.
            sps.SpsMaxSubLayers = bitStreamReader.ReadUn(3) + 1;

            if (sps.SpsMaxSubLayers > Sps.MaxSubLayers)
                throw new ValueOutOfRangeException($"sps_max_sub_laylers out of range {sps.SpsMaxSubLayers}");

            sps.TemporalIdNestingFlag = bitStreamReader.ReadU1() != 0;
            var ptlParser = new ProfileTierLevelParser(bitStreamReader);
            sps.ProfileTierLevel = ptlParser.Parse(sps.SpsMaxSubLayers);
            sps.SpsId = bitStreamReader.ReadUe();

            if (sps.SpsId > Sps.MaxSpsCount)
                throw new ValueOutOfRangeException($"sps_seq_parameter_set_id id out of range {sps.SpsId}");

            sps.ChromaFormatIdc = bitStreamReader.ReadUe();

            // The separate-colour-plane bit exists only for chroma format 3; when set, chroma is
            // then treated as format 0.
            if (sps.ChromaFormatIdc == 3)
                sps.SeparateColourPlaneFlag = (bitStreamReader.ReadU1() != 0);

            if (sps.SeparateColourPlaneFlag)
                sps.ChromaFormatIdc = 0;

            sps.PicWidthInLumaSamples = bitStreamReader.ReadUe();
            sps.PicHeigthInLumaSamples = bitStreamReader.ReadUe();
            sps.ConformanceWindowFlag = bitStreamReader.ReadU1() != 0;

            if (sps.ConformanceWindowFlag)
            {
                sps.ConfWinLeftOffset = bitStreamReader.ReadUe();
                sps.ConfWinRightOffset = bitStreamReader.ReadUe();
                sps.ConfWinTopOffset = bitStreamReader.ReadUe();
                sps.ConfWinBottomOffset = bitStreamReader.ReadUe();
            }

            // Bit depths and the picture-order-count width are coded minus 8, 8 and 4, and the
            // minimum coding block size below minus 3, so the offsets restore real values.
            sps.BitDepthLuma = bitStreamReader.ReadUe() + 8;
            sps.BitDepthChroma = bitStreamReader.ReadUe() + 8;
            sps.Log2MaxPicOrderCntLsb = bitStreamReader.ReadUe() + 4;

            if (sps.Log2MaxPicOrderCntLsb > Sps.MaxLog2PictureOrder)
                throw new ValueOutOfRangeException($"log2_max_pic_order_cnt_lsb_minus4 out range {sps.Log2MaxPicOrderCntLsb - 4}");

            sps.SubLayersOrderingInfoPresentFlag = bitStreamReader.ReadU1() != 0;
            // Without per-sub-layer ordering info only the highest sub-layer's entry is present;
            // e.g. 3 sub-layers start i at 2, one pass. The three values are read only to advance
            // the reader.
            var i = sps.SubLayersOrderingInfoPresentFlag ? 0 : sps.SpsMaxSubLayers - 1;

            for (; i < sps.SpsMaxSubLayers; ++i)
            {
                var max_dec_pic_buffering = bitStreamReader.ReadUe();
                var num_reorder_picts = bitStreamReader.ReadUe();
                var max_latency_increase = bitStreamReader.ReadUe();
            }

            sps.Log2MinLumaCodingBlockSize = bitStreamReader.ReadUe() + 3;
            sps.Log2DiffMaxMinLumaCodingBlockSize = bitStreamReader.ReadUe();
            var log2CtbSize = sps.Log2MinLumaCodingBlockSize + sps.Log2DiffMaxMinLumaCodingBlockSize;

            // Coding tree blocks must be 16 to 64 samples square, that is log2 4 to 6.
            if (log2CtbSize > Sps.MaxLog2CtbSize || log2CtbSize < 4)
                throw new ValueOutOfRangeException($"CTB size out of range 2^{log2CtbSize}");

            // Rounds up: width 1920 with log2CtbSize 6 gives (1920 + 63) >> 6 = 30, height 1080
            // gives 17, so PicSizeInCtbsY is 510.
            var picWidthInCtbsY = (sps.PicWidthInLumaSamples + ((1 << log2CtbSize) - 1)) >> log2CtbSize;
            var picHeightInCtbsY = (sps.PicHeigthInLumaSamples + ((1 << log2CtbSize) - 1)) >> log2CtbSize;
            sps.PicSizeInCtbsY = picHeightInCtbsY * picWidthInCtbsY;

            return sps;
        }
    }
}
