/// <summary>
/// Получает сведения о ходе выполнения.
/// </summary>
public interface IProgressListener
{
    /// <summary>
    /// Receives a progress value from a running operation.
    /// </summary>
    void ReportProgress(int paramValue);
}
