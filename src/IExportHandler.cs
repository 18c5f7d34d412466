using System;

/// <summary>
/// Интерфейс обработчика команды экспорта
/// </summary>
public interface IExportHandler : IDisposable
{
    /// <summary>
    /// Запустить экспорт
    /// </summary>
	void Start();

    /// <summary>
    /// Остановить экспорт
    /// </summary>
	void Stop();
}
