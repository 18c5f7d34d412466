/// <summary>
/// Adjusts a consumer count up or down by a given amount.
/// </summary>
public interface IConsumerRegistry
{
    void AddConsumers(int cnt);

    void DelConsumers(int cnt);
}
