/// <summary>
/// Contract with parameterless start and stop calls, both returning nothing.
/// </summary>
public interface IStartStoppable
{
	void Start();
	void Stop();
}
