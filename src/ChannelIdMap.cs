/*
 * Gives each channel GUID a small sequential number, counting from 0 in order of first request. It
 * increments version on every addition so a saver can tell the map changed. All dictionary access
 * goes through one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal class ChannelIdMap
{
    public int version;

    public ushort GetOrAddId(Guid channelId)
    {
        lock (_syncRoot)
        {
            ushort id;
            if (_ids.TryGetValue(channelId, out id))
            {
                return id;
            }

            // The count before insertion is the next number, so the third new GUID gets 2.
            // Convert.ToUInt16 throws OverflowException once there are more than 65535 entries.
            _ids[channelId] = Convert.ToUInt16(_ids.Count);
            System.Threading.Interlocked.Increment(ref version);
            return _ids[channelId];
        }
    }

    public List<Guid> GetAllGuids()
    {
        lock (_syncRoot)
        {
            // The keys are copied while the lock is held, so callers enumerate a stable list.
            return _ids.Keys.ToList();
        }
    }

    private readonly object _syncRoot = new object();
    private readonly Dictionary<Guid, ushort> _ids = new Dictionary<Guid, ushort>();
}
