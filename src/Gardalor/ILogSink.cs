/*
 * Named sink that accepts any object as info log data.
 */
namespace Gardalor
{
    public interface ILogSink
    {
        string Name { get; }
        void LogInfo(object data);
    }
}
