/*
 * Holds the decoded profile, tier and level fields of an HEVC parameter set: one CommonPtl for the
 * general layer and, per sub-layer, present flags and its own CommonPtl.
 */
namespace Gardalor.RealTimeFrameProviding.Statistics
{
    class CommonPtl
    {
        public int ProfileSpace { get; set; }
        public bool TierFlag { get; set; }
        public int ProfileIdc { get; set; }
        public bool[] ProfileCompatibilityFlags { get; set; } = new bool[32];
        public bool ProgressiveSourceFlag { get; set; }
        public bool InterlacedSourceFlag { get; set; }
        public bool NonPackedConstraintFlag { get; set; }
        public bool FrameOnlyContraintFlag { get; set; }
        public int LevelIdc { get; set; }
    }

    class ProfileTierLevel
    {
        public CommonPtl GeneralPtl { get; set; }
        public bool[] SubLayerProfilePresentFlag { get; set; }
        public bool[] SubLayerLevelPresentFlag { get; set; }
        public CommonPtl[] SubLayerPtls { get; set; }

        /// <summary>
        /// Arrays hold maxSubLayers - 1 entries, one per sub-layer above the general one;
        /// maxSubLayers 1 gives empty arrays, and below 1 array creation throws. Each sub-layer
        /// entry is pre-created so the parser can fill it in place.
        /// </summary>
        public ProfileTierLevel(int maxSubLayers)
        {
            GeneralPtl = new CommonPtl();
            SubLayerProfilePresentFlag = new bool[maxSubLayers - 1];
            SubLayerLevelPresentFlag = new bool[maxSubLayers - 1];
            SubLayerPtls = new CommonPtl[maxSubLayers - 1];
            for (int i = 0; i < SubLayerPtls.Length; ++i)
                SubLayerPtls[i] = new CommonPtl();
        }
    }
}
