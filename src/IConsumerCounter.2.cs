/// <summary>
/// Contract that adds or removes a given number of consumers.
/// </summary>
public interface IConsumerCounter
{
	void AddConsumers(int cnt);
	void DelConsumers(int cnt);
}
