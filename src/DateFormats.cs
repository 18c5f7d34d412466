// DateTimeFormats.cs

/// <summary>
/// Класс для определения распространённых форматов дат.
/// </summary>
public static class DateFormats
{
	/// <summary>
	/// Формат даты, которая содержит дату и время с точностью до секунды.
	/// </summary>
	public static string FullDateTimeFormat = "dd.MM.yyyy HH:mm:ss";

	/// <summary>
	/// Формат времени, которое содержит часы и минуты.
	/// </summary>
	public static string TimeFormat = "HH:mm";

	/// <summary>
	/// Формат даты, которая содержит дату и время с точностью до миллисекунды.
	/// </summary>
	public static string FullDateTimeMillisFormat = "dd.MM.yyyy HH:mm:ss.fff";

	/// <summary>
	/// Формат даты, которая содержит дату и время с точностью до миллисекунды.
	/// </summary>
	public static string LongDateTimeFormat = "dd MMMM yyyy, HH:mm:ss.fff";

	/// <summary>
	/// Формат даты, которая содержит только дату.
	/// </summary>
	public static string FormatForDateWithoutTime = "dd.MM.yyyy";

	/// <summary>
	/// Формат даты, который дополнен информацией о таймзоне.
	/// </summary>
	public static string DateTimeZoneFormat = "dd.MM.yyyy HH:mm:ss.fff K";

	/// <summary>
	/// "dd_MM_yyyy HH.mm.ss"
	/// </summary>
	public static string FileStampFormat = "dd_MM_yyyy HH.mm.ss";
}
