/// <summary>
/// Service whose state can be reset.
/// </summary>
public interface IResettableService : Gardalor.IService
{
	void ResetState();
}
