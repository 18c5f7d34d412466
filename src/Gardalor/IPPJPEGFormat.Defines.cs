namespace Gardalor
{
	/// <summary>
	/// Доступные алгоритмы сжатия JPEG потоков.
	/// </summary>
	public enum Ipp_JPEG_MODE : int
	{
		/// <summary>
		/// Неизвестный JPEG алгоритм сжатия.
		/// </summary>
		JPEG_UNKNOWN,

		/// <summary>
		/// Базовый JPEG алгоритм сжатия.
		/// </summary>
		JPEG_BASELINE,

		/// <summary>
		/// Расширенный JPEG алгоритм сжатия.
		/// </summary>
		JPEG_EXTENDED,

		/// <summary>
		/// Прогрессивный JPEG алгоритм сжатия.
		/// </summary>
		JPEG_PROGRESSIVE,

		/// <summary>
		/// JPEG lossless алгоритм сжатия.
		/// </summary>
		JPEG_LOSSLESS
	}

	/// <summary>
	/// Доступные алгоритмы семплинга JPEG потоков.
	/// </summary>
	public enum Ipp_JPEG_SAMPLING : int
	{
		/// <summary>
		/// Чистый RGB с одинаковым охватом всех каналов.
		/// </summary>
		JS_444,

		/// <summary>
		/// Семплинг с охватом 50%.
		/// </summary>
		JS_422,

		/// <summary>
		/// Семплинг с охватом 25%.
		/// </summary>
		JS_244,

		/// <summary>
		/// Семплинг с охватом 50%.
		/// </summary>
		JS_411,

		/// <summary>
		/// Other unknown frame sampling.
		/// </summary>
		JS_OTHER
	}

	/// <summary>
	/// Доступные схемы цветов JPEG библиотеки.
	/// </summary>
	public enum Ipp_JPEG_COLOR : int
	{
		/// <summary>
		/// Неизвестная схема цветов.
		/// </summary>
		JC_UNKNOWN,

		/// <summary>
		/// Оттенки серого.
		/// </summary>
		JC_GRAY,

		/// <summary>
		/// Чистый RGB.
		/// </summary>
		JC_RGB,

		/// <summary>
		/// Чистый BGR.
		/// </summary>
		JC_BGR,

		/// <summary>
		/// YCbCr.
		/// </summary>
		JC_YCBCR,

		/// <summary>
		/// CMYK.
		/// </summary>
		JC_CMYK,

		/// <summary>
		/// YCCK.
		/// </summary>
		JC_YCCK,

		/// <summary>
		/// BGRA.
		/// </summary>
		JC_BGRA,

		/// <summary>
		/// PNG_RGBA.
		/// </summary>
		JC_RGBA
	}
}
