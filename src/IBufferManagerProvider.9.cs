/*
 * Factory for WCF BufferManager pools, sized by total pool bytes and maximum buffer size.
 */
using System.ServiceModel.Channels;
using Gardalor.Logger;

#pragma warning disable 612

public interface IBufferManagerProvider
{
    BufferManager CreateBufferManager(long maxBufferPoolSize, int maxBufferSize);
}
