/// <summary>
/// Contract with parameterless Pause and Resume calls.
/// </summary>
public interface IWorkerControl
{
    void Pause();

    void Resume();
}
