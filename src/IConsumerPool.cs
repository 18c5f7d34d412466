/// <summary>
/// Contract to add or remove a given count of consumers.
/// </summary>
public interface IConsumerPool
{
    void AddConsumers(int cnt);

    void DelConsumers(int cnt);
}
