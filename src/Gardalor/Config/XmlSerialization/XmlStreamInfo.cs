/*
 * Describes one stream of a channel by its type, video format and rotation, stored as attributes.
 * The three-argument constructor may replace the format with MJPEG. Deserialization uses the empty
 * constructor and the setters instead, so formats read from XML are kept as written.
 */
using System;
using System.Xml.Serialization;
using Gardalor;

namespace Gardalor.Config.XmlSerialization
{
	[Serializable]
	[GardalorSerializable]
	[XmlType("StreamInfo")]
	public class XmlStreamInfo
	{
		public XmlStreamInfo()
		{
		}

		public XmlStreamInfo(StreamTypes streamType, VideoStreamFormats streamFormat, RotationModes rotationMode)
		{
			_streamType = streamType;
			_streamFormat = AdjustStreamFormat(streamFormat);
			_rotationMode = rotationMode;
		}

		private StreamTypes _streamType;
		[XmlAttribute("StreamType")]
		public StreamTypes StreamType { get { return _streamType; } set { _streamType = value; } }

		private VideoStreamFormats _streamFormat;
		[XmlAttribute("StreamFormat")]
		public VideoStreamFormats StreamFormat { get { return _streamFormat; } set { _streamFormat = value; } }

		private RotationModes _rotationMode;
		[XmlAttribute("RotationMode")]
		public RotationModes RotationMode { get { return _rotationMode; } set { _rotationMode = value; } }

		/// <summary>
		/// Returns MJPEG for HDH264 or HDJPEG when both AppEnvironment flags are false, so HDH264
		/// becomes MJPEG. If either flag is true, or the format is any other value, the input comes
		/// back unchanged.
		/// </summary>
		private static VideoStreamFormats AdjustStreamFormat(VideoStreamFormats streamFormat)
		{
			if (!(global::AppEnvironment.HasBrirarelName || global::AppEnvironment.HasLornelioName) && (streamFormat == VideoStreamFormats.HDH264 || streamFormat == VideoStreamFormats.HDJPEG))
				return VideoStreamFormats.MJPEG;

			return streamFormat;
		}
	}
}
