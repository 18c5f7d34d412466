using System.Threading.Tasks;

public interface ICommandResult
{
    /// <summary>
    /// Выполнить инициализацию данных
    /// </summary>
    void Initialize();
    /// <summary>
    /// Обработать команду сервера в JSON формате
    /// </summary>
    Task ProcessCommandAsync(string commandJsonStr);
    /// <summary>
    /// Initialize is synchronous, while processing and release return tasks that must be awaited.
    /// </summary>
    Task ReleaseAsync();
}
