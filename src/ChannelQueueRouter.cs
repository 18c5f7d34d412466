/*
 * Routes multiplexed frames into one bounded queue per channel id, creating each queue lazily on
 * the first frame for that channel. Writers call Enqueue or EnqueueFrame, and readers fetch a
 * channel's queue through GetQueue, which returns null until a frame for that channel has arrived.
 */
using System;
using System.Collections.Generic;
using Gardalor.ClientServer;

public class ChannelQueueRouter : Gardalor.IQueueWriter<MultiplexedFrame>
{
    public const int DefaultQueueSize = 10;
    private Int32 maxItemsSize;
    public Int32 MaxItemsSize { get { return maxItemsSize; } private set { this.maxItemsSize = value; } }

    private Guid routerId;

    private readonly Dictionary<Guid, DependentMultiplexedFrameQueue> queues;

    /// <summary>
    /// Builds a new list from the keys, so changing the returned list does not affect the router.
    /// </summary>
    public List<Guid> Channels { get { return new List<Guid>(queues.Keys); } }

    public ChannelQueueRouter()
    {
        this.routerId = Guid.NewGuid();
        this.queues = new Dictionary<Guid, DependentMultiplexedFrameQueue>();

        this.MaxItemsSize = DefaultQueueSize;
    }
    public ChannelQueueRouter(Int32 maxItemsSize)
    {
        this.routerId = Guid.NewGuid();
        this.queues = new Dictionary<Guid, DependentMultiplexedFrameQueue>();

        this.MaxItemsSize = maxItemsSize;
    }

    public Gardalor.IQueueReader<MultiplexedFrame> GetQueue( Guid channelId )
    {
        if (this.queues.ContainsKey(channelId) == false)
        {
            return null;
        }
        return this.queues[ channelId ];
    }

    public void EnqueueFrame(MultiplexedFrame frame)
    {
        if( queues.ContainsKey( frame.ChannelId ) == false )
        {
            // New queues use the router's MaxItemsSize as the shrink limit, and 5000 is passed as
            // the base queue's denyToEnqueueSize.
            queues.Add( frame.ChannelId, new DependentMultiplexedFrameQueue( MaxItemsSize , 5000 ) );
        }
        queues[frame.ChannelId].Enqueue( frame );
    }
    public void Enqueue(MultiplexedFrame data)
    {
        this.EnqueueFrame(data);
    }

    public bool IsDisposed
    {
        get { return queues == null; }
    }
}
