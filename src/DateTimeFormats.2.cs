/// <summary>
/// Определения для хранения дат в удобных форматах 
/// </summary>
public static class DateTimeFormats
{
    /// <summary>
    /// часы, минуты, секунды
    /// </summary>
    public static string TimeOnlyFormat = "HH:mm:ss";

    /// <summary>
    /// коороткий дата и время
    /// </summary>
    public static string ShortDateTime = "dd.MM.yyyy HH:mm:ss";

    /// <summary>
    /// часы, минуты, секунды, дата
    /// </summary>
    public static string TimeDateShortMonthFormat = "HH:mm:ss dd MMM";

    /// <summary>
    /// полная дата и время но без секунд 
    /// </summary>
    public static string DateShortMonthFormat = "dd MMM yyyy HH:mm";

    /// <summary>
    /// These formats are public mutable statics, so a change made anywhere applies to every later
    /// caller.
    /// </summary>
    public static string ShortTimeFormat = "HH:mm";

    public static string DateTimeMillisFormat = "dd.MM.yyyy HH:mm:ss.fff";
    /// <summary>
    /// MMMM and MMM depend on the current culture, so these two give month names in the user's
    /// language.
    /// </summary>
    public static string LongDateTimeMillisFormat = "dd MMMM yyyy, HH:mm:ss.fff";

    public static string DateFormat = "dd.MM.yyyy";
}
