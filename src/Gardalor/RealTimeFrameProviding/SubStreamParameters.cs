using System;
using Gardalor.Config;
using Gardalor.IpDevices.Util;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The settings of one stream of a channel (main, alternative, ...): which stream of the
    /// device it is, its format and how much of the device's own settings it keeps. Saved with
    /// the channel's configuration.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SubStreamParameters
    {
        private StreamTypes _streamType;
        private VideoStreamFormats _streamFormat;
        private string _additionalParams;
        private int _compressionLevel;
        private bool _isUsingCamCompressionSetting;
        private bool _isUsingCamFrameRateSetting;
        private bool _isUsingCamResolutionSetting;
        private int _liveFrameRate;
        private Resolution _videoResolution;

        public SubStreamParameters(StreamTypes streamType)
        {
            _streamType = streamType;
        }

        public StreamTypes StreamType
        {
            get { return _streamType; }
        }

        public VideoStreamFormats StreamFormat
        {
            get { return _streamFormat; }
            set { _streamFormat = value; }
        }

        public string AdditionalParams
        {
            get { return _additionalParams; }
            set { _additionalParams = value; }
        }

        public int CompressionLevel
        {
            get { return _compressionLevel; }
            set { _compressionLevel = value; }
        }

        public bool IsUsingCamCompressionSetting
        {
            get { return _isUsingCamCompressionSetting; }
            set { _isUsingCamCompressionSetting = value; }
        }

        public bool IsUsingCamFrameRateSetting
        {
            get { return _isUsingCamFrameRateSetting; }
            set { _isUsingCamFrameRateSetting = value; }
        }

        public bool IsUsingCamResolutionSetting
        {
            get { return _isUsingCamResolutionSetting; }
            set { _isUsingCamResolutionSetting = value; }
        }

        public int LiveFrameRate
        {
            get { return _liveFrameRate; }
            set { _liveFrameRate = value; }
        }

        public Resolution VideoResolution
        {
            get { return _videoResolution; }
            set { _videoResolution = value; }
        }
    }
}
