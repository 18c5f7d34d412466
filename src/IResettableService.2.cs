/// <summary>
/// Service with a single Reset method.
/// </summary>
public interface IResettableService : Gardalor.IService
{
    void Reset();
}
