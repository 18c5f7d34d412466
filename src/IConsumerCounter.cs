/// <summary>
/// Counter contract that is raised or lowered by a given number of consumers.
/// </summary>
public interface IConsumerCounter
{
    void AddConsumers(int cnt);
    void DelConsumers(int cnt);
}
