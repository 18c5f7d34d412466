namespace Gardalor.Archiving.ArchiveExport
{
	/// <summary>
	/// Качество сжатия при экспорте.
	/// </summary>
	public enum CompressionQuality
	{
		/// <summary>
		/// Ordered from fastest to slowest; the names match the x264 presets from ultrafast to
		/// placebo.
		/// </summary>
		UltraFast,
		SuperFast,
		VeryFast,
		Faster,
		Fast,
		Medium,
		Slow,
		Slower,
		VerySlow,
		Placebo
	}

	/// <summary>
	/// Тип ошибки экспорта архива.
	/// </summary>
	public enum ExportArchiveErrorType
	{
		/// <summary>
		/// При конвертации.
		/// </summary>
		WhenConvertation,

		/// <summary>
		/// При создании AVI-файла.
		/// </summary>
		WhenCreatingAviFile,

		/// <summary>
		/// При нехватке места.
		/// </summary>
		WhenNotEnoughSpace,

		/// <summary>
		/// При блокировке файла.
		/// </summary>
		WhenFileIsLocked
	}

	/// <summary>
	/// Формат кадра.
	/// </summary>
	public enum FrameFormat
	{
		/// <summary>
		/// Bmp is 0; this is a different list from FrameEncodingFormats and its values do not match
		/// it.
		/// </summary>
		Bmp,
		H264,
		Mjpeg,
		Mpeg4,
		H265,
		MxPeg,
		Yuv12
	}

	/// <summary>
	/// Статус сохранения кадра.
	/// </summary>
	public enum SaveFrameStatus
	{
		/// <summary>
		/// EndProcessing follows the failure codes.
		/// </summary>
		Success,
		Error,
		NotEnoughSpace,
		EndProcessing
	}
}
