/*
 * Holds three decoding switches, given either directly or derived from two settings and a
 * device-type id.
 */
using System;
using System.Xml.Serialization;
using Gardalor.Decoders.PlatformInvoke;

namespace Gardalor.DecodingProviding
{
    [Serializable, GardalorSerializable]
    public class AdditionalDecodingInfo
    {
        public static readonly AdditionalDecodingInfo Empty = new AdditionalDecodingInfo(false, false, IppDeinterlacingMethod.None);

        public bool IsUseFFmpegMpeg4 { get; }
        public bool IsUseIpp61H264 { get; }
        public IppDeinterlacingMethod IppDeinterlacingMethod { get; }

        public AdditionalDecodingInfo(bool isUseFFmpegMpeg4, bool isUseIpp61H264, IppDeinterlacingMethod ippDeinterlacingMethod)
        {
            IsUseFFmpegMpeg4 = isUseFFmpegMpeg4;
            IsUseIpp61H264 = isUseIpp61H264;
            IppDeinterlacingMethod = ippDeinterlacingMethod;
        }

        /// <summary>
        /// Derives the switches, then inverts some of them for specific device types. For example,
        /// useAlternativeDecoder false and useDeinterlacing true give IsUseIpp61H264 true with
        /// Blend, and an id matching isRetail then flips IsUseIpp61H264 to false.
        /// </summary>
        internal AdditionalDecodingInfo(Guid devTypeId, bool useAlternativeDecoder, bool useDeinterlacing)
        {
            IsUseFFmpegMpeg4 = useAlternativeDecoder;
            IsUseIpp61H264 = useAlternativeDecoder || useDeinterlacing;
            IppDeinterlacingMethod = useDeinterlacing ? IppDeinterlacingMethod.Blend : IppDeinterlacingMethod.None;
            var isRetail = devTypeId == Guid.Parse("A7CCEE9A-3F74-4A05-80B4-75D91CE221FF") || devTypeId == Guid.Parse("746BA61B-FA53-4EF8-BD07-35E8FBDA0E16");
            var isVectorX = devTypeId == Guid.Parse("E2D68434-4F9D-4C5E-99F1-029846141CC3");
            var isVectorXO = devTypeId == Guid.Parse("7115FB0D-95E1-41E4-A001-5B28E11CD7C4");
            if (isVectorX)
                IsUseFFmpegMpeg4 = !IsUseFFmpegMpeg4;
            if (isRetail)
                IsUseIpp61H264 = !IsUseIpp61H264;
            // This runs after the isRetail flip, so it sees the final IsUseIpp61H264 value. It
            // forces Blend even when deinterlacing was not requested.
            if (IsUseIpp61H264 && isVectorXO)
                IppDeinterlacingMethod = IppDeinterlacingMethod.Blend;
        }
    }
}
