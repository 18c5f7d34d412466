/// <summary>
/// Contract with one method that takes a text message and returns nothing.
/// </summary>
public interface IMessageSink
{
	void Post(string message);
}
