/*
 * Collects frames from camera channels into one bounded queue per channel and stream type, then
 * drains them all at once as multiplexed frames. Attaching registers each queue with the channel
 * under this manager's id, and detaching unregisters and drops it. All access to the nested
 * dictionary goes through syncRoot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;

public class ChannelStreamManager
{
    public const Int32 DefaultQueueDepth = 3;
    private Int32 maxItemsSize;
    /// <summary>
    /// Only queues created after a change use the new value, because each queue receives the
    /// integer when it is built.
    /// </summary>
    public Int32 MaxItemsSize { get { return maxItemsSize; } set { this.maxItemsSize = value; } }

    private readonly Guid managerId;
    /// <summary>
    /// Maps channel id to stream type to queue. Every path that adds a channel entry also adds a
    /// stream to it, and DetachStream removes the entry when its last stream goes.
    /// </summary>
    private Dictionary<Guid, Dictionary<ChannelStreamTypes, DependentFrameQueue>> streamQueues;

    private readonly Object syncRoot = new Object();

    private readonly FrameOrderComparer frameOrderComparer = new FrameOrderComparer();

    public ChannelStreamManager()
    {
        managerId = Guid.NewGuid();
        this.streamQueues = new Dictionary<Guid, Dictionary<ChannelStreamTypes, DependentFrameQueue>>();
        this.MaxItemsSize = DefaultQueueDepth;
    }

    public ChannelStreamManager(RealTimeCameraChannel channel)
        : this()
    {
        AttachStream(channel);
    }

    public ChannelStreamManager( List<RealTimeCameraChannel> channels )
        : this()
    {
        foreach (RealTimeCameraChannel channel in channels)
        {
            AttachStream(channel);
        }
    }

    public void AttachStream(RealTimeCameraChannel channel)
    {
        lock (syncRoot)
        {
            if (channel == null)
            {
                return;
            }

            // A channel that is already present is skipped entirely, even if only some stream
            // types are attached. The two-argument overload adds the missing types.
            if (this.streamQueues.ContainsKey(channel.ChannelId))
            {
                return;
            }
            // The nested AttachStream takes syncRoot again, which works because C# locks are
            // reentrant on the same thread.
            foreach (ChannelStreamTypes streamType in Enum.GetValues(typeof(ChannelStreamTypes)))
            {
                AttachStream(channel, streamType);
            }
        }
    }

    public void AttachStream(RealTimeCameraChannel channel, ChannelStreamTypes streamType)
    {
        lock (syncRoot)
        {
            if (channel == null)
            {
                return;
            }

            if (!this.streamQueues.ContainsKey(channel.ChannelId))
            {
                this.streamQueues.Add(channel.ChannelId, new Dictionary<ChannelStreamTypes, DependentFrameQueue>());
            }

            if (this.streamQueues[channel.ChannelId].ContainsKey(streamType))
            {
                return;
            }
            this.streamQueues[channel.ChannelId].Add(streamType, new DependentFrameQueue(this.MaxItemsSize));
            channel.AttachFrameQueue(streamType, this.managerId, this.streamQueues[channel.ChannelId][streamType]);
        }
    }

    public void DetachStream(RealTimeCameraChannel channel)
    {
        lock (syncRoot)
        {
            if (channel == null)
            {
                return;
            }

            // The channel must already be attached, or the indexer throws. ToList copies the keys
            // first because each DetachStream call removes entries from this dictionary.
            foreach (ChannelStreamTypes streamType in this.streamQueues[channel.ChannelId].Keys.ToList())
            {
                DetachStream(channel, streamType);
            }
        }
    }

    public void DetachStream(RealTimeCameraChannel channel, ChannelStreamTypes streamType)
    {
        lock (syncRoot)
        {
            if (channel == null)
            {
                return;
            }

            channel.DetachFrameQueue(streamType, this.managerId);
            this.streamQueues[channel.ChannelId].Remove(streamType);
            // Removing the last stream type also removes the channel, so AttachStream(channel) can
            // attach it afresh later.
            if (this.streamQueues[channel.ChannelId].Keys.Count == 0)
            {
                this.streamQueues.Remove(channel.ChannelId);
            }
        }
    }

    #region Comparers

    public class FrameOrderComparer : IComparer<MultiplexedFrame>
    {
        public int Compare(MultiplexedFrame x, MultiplexedFrame y)
        {
            // Frames from a different channel or stream type are ordered by wrapper timestamp.
            // Frames from the same channel and stream compare equal, and the stable OrderBy keeps
            // them in the order they were drained.
            if (x.ChannelId != y.ChannelId || x.StreamType != y.StreamType)
            {
                return DateTime.Compare(x.FrameWrapper.TimeStamp, y.FrameWrapper.TimeStamp);
            }
            else
                return 0;
        }
    }
    #endregion Comparers

    public List<MultiplexedFrame> DequeueAllFrames()
    {
        List<MultiplexedFrame> multiplexedFrames = new List<MultiplexedFrame>();
        lock (syncRoot)
        {
            foreach (Guid channelGuid in this.streamQueues.Keys)
            {
                foreach (ChannelStreamTypes channelStreamType in this.streamQueues[channelGuid].Keys)
                {
                    List<FrameRef> frames = this.streamQueues[channelGuid][channelStreamType].DequeueAll();
                    if (frames != null)
                    {
                        // Null batches and null entries are skipped, so an empty queue adds
                        // nothing.
                        frames = frames.Where(x => x != null).ToList();

                        if (frames.Any())
                        {
                            multiplexedFrames.AddRange(
                                frames.Select(x => new MultiplexedFrame(x.FrameWrapper, channelStreamType, channelGuid))
                                );
                        }
                    }
                }
            }
        }
        // Sorting runs on the local list outside the lock, so the lock is held only while the
        // queues are drained.
        multiplexedFrames = multiplexedFrames.OrderBy(x => x, frameOrderComparer).ToList<MultiplexedFrame>();
        return multiplexedFrames;
    }

    /// <summary>
    /// When createIfNotExist is false, a missing channel or stream returns null and nothing is
    /// added. When it is true, missing levels are created, but no channel attachment is made.
    /// </summary>
    public IQueueWriter<FrameRef> GetInput(Guid channelId, ChannelStreamTypes streamType, Boolean createIfNotExist)
    {
        lock (syncRoot)
        {
        if (!this.streamQueues.ContainsKey(channelId))
        {
            if (createIfNotExist)
            {
                this.streamQueues[channelId] = new Dictionary<ChannelStreamTypes, DependentFrameQueue>();
            }
            else
            {
                return null;
            }
        }

        if (!this.streamQueues[channelId].ContainsKey(streamType))
        {
            if (createIfNotExist)
            {
                this.streamQueues[channelId][streamType] = new DependentFrameQueue(this.MaxItemsSize);
            }
            else
            {
                return null;
            }
        }

        return this.streamQueues[channelId][streamType];
        }
    }
}
