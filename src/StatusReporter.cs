/// <summary>
/// Cостояния камеры
/// </summary>
public interface StatusReporter
{
    /// <summary>
    /// Получить состояния камеры
    /// </summary>
    IReadWriteCounters GetCounters();
}
