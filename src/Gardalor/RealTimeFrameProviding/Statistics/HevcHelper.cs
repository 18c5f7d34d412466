/*
 * Scans an HEVC byte stream for four-byte 0 0 0 1 start codes and classifies each NAL unit by its
 * header. The first SPS unit, from its header to just before the next start code, goes to
 * SpsParser; null is returned when none is found.
 */
namespace Gardalor.RealTimeFrameProviding.Statistics
{
    /// <summary>
    /// https://developer.android.com/guide/topics/media/platform/hevc-playback.html.
    /// </summary>
    class HevcHelper
    {
        private static readonly byte[] HevcStartMarker = new byte[] { 0, 0, 0, 1 };
        public const int HevcNalUnitHeaderLength = 2;

        public enum HevcNaluType
        {
            NAL_SPS = 33
        };

        public static Sps GetSpsOrDefault(byte[] buff)
        {
            int i = 0;
            while (i < buff.Length)
            {
                var start = Gardalor.Util.BinaryHelper.FindArray(buff, HevcStartMarker, i, buff.Length - i);
                if (start < 0)
                    break;

                // The unit ends one byte before the next start code found after this one; when
                // none follows, it runs to the buffer's end.
                var end = Gardalor.Util.BinaryHelper.FindArray(buff, HevcStartMarker, start + 1, buff.Length - start) - 1;

                if (end < 0)
                    end = buff.Length - 1;

                var headerStart = start + HevcStartMarker.Length;
                var spsType = GetNalUnitType(buff[headerStart]);
                if (spsType == HevcNaluType.NAL_SPS)
                {
                    var count = end + 1 - headerStart;
                    return SpsParser.Parse(buff, headerStart, count);
                }
                else
                    i = end + 1;
            }

            return null;
        }

        public static HevcNaluType GetNalUnitType(int headerByte)
        {
            // The type is bits 1 to 6 of the first header byte, e.g. 0x42 >> 1 = 33, an SPS.
            return (HevcNaluType)((headerByte >> 1) & 0x3F);
        }
    }
}
