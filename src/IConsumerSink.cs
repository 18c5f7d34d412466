/// <summary>
/// Receives a consumer count as an int, passed in the depth parameter.
/// </summary>
public interface IConsumerSink
{
    void ReceiveConsumerCount(int depth);
}
