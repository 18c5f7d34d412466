using System.ServiceModel.Channels;

/// <summary>
/// The pool size is a long, while a single buffer size is an int.
/// </summary>
public interface IBufferManagerFactory
{
    BufferManager CreateBufferManager(long maxBufferPoolSize, int maxBufferSize);
}
