/// <summary>
/// Contract for types that expose a parameterless Flush method.
/// </summary>
public interface IFlushable
{
    void Flush();
}
