/*
 * Immutable pair of a video stream format and the number of cameras using that format, kept as a
 * telemetry record.
 */
using System;
using Gardalor.Config;

namespace Gardalor.Telemetry.Models
{
    [Serializable]
    [GardalorSerializable]
    internal class StreamFormatInfo
    {
        public VideoStreamFormats Format { get; }
        public int CamerasCountWithThisFormat { get; }

        public StreamFormatInfo(VideoStreamFormats format, int camerasCount)
        {
            Format = format;
            CamerasCountWithThisFormat = camerasCount;
        }
    }
}
