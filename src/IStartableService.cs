/// <summary>
/// Service with a start call.
/// </summary>
public interface IStartableService : Gardalor.IService
{
	void Start();
}
