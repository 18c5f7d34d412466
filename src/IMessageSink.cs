/// <summary>
/// Destination that accepts text messages one at a time through Write.
/// </summary>
public interface IMessageSink {
	void Write(string message);
}
