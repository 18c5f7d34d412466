/// <summary>
/// A single sink that takes one message string per call.
/// </summary>
public interface IMessageWriter
{
    void WriteMessage(string message);
}
