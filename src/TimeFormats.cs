/// <summary>
/// Shared custom date and time patterns; the fields are static but not readonly, so assigning one
/// changes formatting wherever it is read.
/// </summary>
public static class TimeFormats
{
	public static string TimeFormat = "HH:mm:ss";

	public static string DateTimeFormat = "dd.MM.yyyy HH:mm:ss";

	/// <summary>
	/// MMM and MMMM take month names from the current culture.
	/// </summary>
	public static string TimeDayMonthFormat = "HH:mm:ss dd MMM";

	public static string DayMonthYearTimeFormat = "dd MMM yyyy HH:mm";

	public static string ShortTimeFormat = "HH:mm";

	public static string DateTimeMillisFormat = "dd.MM.yyyy HH:mm:ss.fff";

	public static string LongDateTimeMillisFormat = "dd MMMM yyyy, HH:mm:ss.fff";
}
