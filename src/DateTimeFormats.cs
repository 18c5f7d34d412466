/// <summary>
/// Holds shared custom date and time format strings with day-first dates and 24-hour clocks. The
/// fields are public and not readonly, so any code can reassign them, and that changes formatting
/// wherever they are read.
/// </summary>
public static class DateTimeFormats
{
    public static string FullDateTimeFormat = "dd.MM.yyyy HH:mm:ss";
    public static string ShortTimeFormat = "HH:mm";
    public static string LongTimeFormat = "HH:mm:ss";
    public static string DateTimeMillisFormat = "dd.MM.yyyy HH:mm:ss.fff";
    public static string LongDateTimeMillisFormat = "dd MMMM yyyy, HH:mm:ss.fff";
    public static string DateFormat = "dd.MM.yyyy";
    public static string DateTimeMillisZoneFormat = "dd.MM.yyyy HH:mm:ss.fff K";
    public static string FileSafeDateTimeFormat = "dd_MM_yyyy HH.mm.ss";
    public static string TimeDayMonthFormat = "HH:mm:ss dd MMM";
}
