using System;

namespace Gardalor
{
	/// <summary>
	/// Форматы кодирования кадров.
	/// </summary>
	public enum FrameEncodingFormats
	{
		/// <summary>
		/// Values are explicit and not in declared order: audio codes 8 to 18 sit between the video
		/// ones, and H264_B (19), Hevc (26–28) and MxPeg (36–37) were added later. Keep every
		/// number unchanged.
		/// </summary>
		Undefined = 0,
		MJPEG = 1,
		MPEG4_I = 2,
		MPEG4_P = 3,
		AAC = 4,
		BMP = 5,
		H264_I = 6,
		H264_P = 7,
		H264_B = 19,
		HevcI = 26,
		HevcP = 27,
		HevcB = 28,
		MxPegI = 36,
		MxPegP = 37,
		PCM = 8,
		G711A = 9,
		G711U = 10,
		G7221 = 11,
		G726 = 12,
		G729A = 13,
		GSMAMR = 14,
		IMA = 15,
		MSADPCM = 16,
		RTPAAC = 17,
		MPEGAudio = 18
	}

	/// <summary>
	/// Типы кадров.
	/// </summary>
	public enum FrameTypes
	{
		/// <summary>
		/// Undefined is 0 and so is the default frame type.
		/// </summary>
		Undefined,
		Picture,
		Sound
	}

	/// <summary>
	/// Качество масштабирования.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public enum IppScaleQuality
	{
		/// <summary>
		/// Low is 0 and so is the default scale quality.
		/// </summary>
		Low,
		Middle,
		High
	}

	/// <summary>
	/// Форматы пикселей.
	/// </summary>
	public enum McPixelFormats
	{
		/// <summary>
		/// Gray8 is 0 and so is the default format.
		/// </summary>
		Gray8,
		Bgr24,
		Bgr32,
		Yuv12,
		Yuv24
	}

	/// <summary>
	/// Типы разрешения.
	/// </summary>
	public enum ResolutionTypes
	{
		/// <summary>
		/// Original comes after High in this order.
		/// </summary>
		Low,
		Middle,
		High,
		Original
	}

	/// <summary>
	/// Режимы пропуска кадров видео.
	/// </summary>
	public enum VideoRequiredFramesSkippingModes
	{
		/// <summary>
		/// Standart is 0 and so is the default mode.
		/// </summary>
		Standart,
		OptimizedSpeed,
		OptimizedSpeedPreferOnlyIndependent
	}

	/// <summary>
	/// Требуемые типы изображения.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	[Flags]
	public enum VideoRequiredTypes
	{
		/// <summary>
		/// Bit flags that can be combined, for example SmallImage | OriginalImage = 3; None (0)
		/// requests nothing.
		/// </summary>
		None = 0,
		SmallImage = 1,
		OriginalImage = 2,
		GpuImage = 4
	}

	/// <summary>
	/// Тип информации в заголовке просмотрщика.
	/// </summary>
	public enum ViewerTitleInfoType
	{
		/// <summary>
		/// None is 0 and so shows no title info by default.
		/// </summary>
		None,
		OnlyChannelName,
		ChannelNameWithStatistic,
		OnlyStatistic,
		ChannelNameWithDebugInfo,
		OnlyDebugInfo
	}
}
