/// <summary>
/// Named sink that accepts any object as info log data.
/// </summary>
public interface ILogSink
{
    string Name { get; }
    void LogInfo(object data);
}
