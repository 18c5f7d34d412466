/// <summary>
/// Anything that can be run through one parameterless method.
/// </summary>
public interface IRunnable
{
    void Run();
}
