/*
 * Reads the profile_tier_level structure bit by bit from a shared BitStreamReader, which it
 * advances; the caller must position the reader at the structure's start and goes on reading after
 * it. The read order mirrors the bitstream layout, so reordering any read shifts every later
 * field.
 */
namespace Gardalor.RealTimeFrameProviding.Statistics
{
    class ProfileTierLevelParser
    {
        private readonly BitStreamReader _bitStreamReader;

        public ProfileTierLevelParser(BitStreamReader bitStreamReader)
        {
            _bitStreamReader = bitStreamReader;
        }

        public ProfileTierLevel Parse(int maxSubLayers)
        {
            var res = new ProfileTierLevel(maxSubLayers);
            ParseCommonPart(res.GeneralPtl);
            res.GeneralPtl.LevelIdc = _bitStreamReader.ReadUn(8);
            // Two present-flag bits per sub-layer come first, before any sub-layer data.
            for (int i = 0; i < maxSubLayers - 1; ++i)
            {
                res.SubLayerProfilePresentFlag[i] = _bitStreamReader.ReadU1() != 0;
                res.SubLayerLevelPresentFlag[i] = _bitStreamReader.ReadU1() != 0;
            }

            // When at least one sub-layer exists, two padding bits per unused slot up to eight are
            // skipped; e.g. maxSubLayers 3 reads slots 2 to 7, twelve bits.
            if (maxSubLayers - 1 > 0)
            {
                for (int i = maxSubLayers - 1; i < 8; ++i)
                    _bitStreamReader.ReadUn(2);
            }

            for (var i = 0; i < maxSubLayers - 1; i++)
            {
                if (res.SubLayerProfilePresentFlag[i])
                    ParseCommonPart(res.SubLayerPtls[i]);

                if (res.SubLayerLevelPresentFlag[i])
                    res.SubLayerPtls[i].LevelIdc = _bitStreamReader.ReadU8();
            }
            return res;
        }

        private void ParseCommonPart(CommonPtl commonPtl)
        {
            commonPtl.ProfileSpace = _bitStreamReader.ReadUn(2);
            commonPtl.TierFlag = _bitStreamReader.ReadU1() != 0;
            commonPtl.ProfileIdc = _bitStreamReader.ReadUn(5);
            for (int i = 0; i < 32; ++i)
                commonPtl.ProfileCompatibilityFlags[i] = _bitStreamReader.ReadU1() != 0;
            commonPtl.ProgressiveSourceFlag = _bitStreamReader.ReadU1() != 0;
            commonPtl.InterlacedSourceFlag = _bitStreamReader.ReadU1() != 0;
            commonPtl.NonPackedConstraintFlag = _bitStreamReader.ReadU1() != 0;
            commonPtl.FrameOnlyContraintFlag = _bitStreamReader.ReadU1() != 0;
            // Skips the 44 remaining constraint and reserved bits, making the common part 88 bits
            // in all.
            _bitStreamReader.ReadUn(44);
        }
    }
}
