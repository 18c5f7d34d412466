/// <summary>
/// Holder of an integer counter that can be read and set.
/// </summary>
public interface ICounter
{
	int GetCounter();
	void SetCounter(int value);
}
