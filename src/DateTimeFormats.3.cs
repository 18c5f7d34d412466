/*
 * Shared format strings for DateTime formatting. They are mutable static fields rather than
 * constants, so any code can reassign a pattern at runtime.
 */
using Gardalor;

public static class DateTimeFormats
{
  public static string TimeOnlyFormat = "HH:mm:ss";
  public static string DateTimeWithSecondsFormat = "dd.MM.yyyy HH:mm:ss";
  public static string TimeDayMonthFormat = "HH:mm:ss dd MMM";
  public static string DayMonthYearTimeFormat = "dd MMM yyyy HH:mm";
  public static string ShortTimeFormat = "HH:mm";
  public static string DateTimeMillisecondsFormat = "dd.MM.yyyy HH:mm:ss.fff";
  public static string LongDateTimeMillisecondsFormat = "dd MMMM yyyy, HH:mm:ss.fff";
}
