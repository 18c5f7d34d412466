/// <summary>
/// Minimal lifecycle pair: Start and Stop, both parameterless and void.
/// </summary>
public interface IStartStoppable
{
    void Start();
    void Stop();
}
