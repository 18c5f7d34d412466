/// <summary>
/// Сервис, позволяющий назначать диск каналу по категориям.
/// </summary>
public interface AlarmManager
{
    /// <summary>
    /// Получить словарь дисков по категориям.
    /// </summary>
    ProcessingResult GetResult();
}
